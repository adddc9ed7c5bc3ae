/*
 * Tests drive the running program through its menu handlers and check what exports, page previews
 * and prints produce. Each test builds an XML data set of evaluated findings from the kit table,
 * writes it under the program's data folder and opens it through the File > Open handler. Only
 * then can the export, preview and print handlers run, because they all work on the static
 * Bio_Frame.Data_Set that opening fills. The helpers Seiten, Tinte, Text and Drucke turn the
 * output into page images, ink ratios or extracted strings that can be asserted. Settings are
 * shared through the static Bio_Frame.Ini and its registry key. Every test removes the values it
 * set and calls Programm.Beenden in a finally block.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;
using Xunit;

namespace Dalnerel.Tests
{
    /// <summary>
    /// Exporte (TXT, ASTM, XML, XLS, PDF, CSV), Seitenansicht und Drucken mit einem geöffneten Datensatz
    /// ausgewerteter Befunde der mitgelieferten Kits.
    /// </summary>
    public class ExportTests
    {
        // Konzentration eines Analysebands für Klasse 0..6; die Bänder gehen reihum durch die Klassen
        static readonly double[] Konz = { 0.12, 0.55, 1.7, 5.5, 22, 60, 130 };

        /// <summary>Ein Datensatz im XML-Format des Programms, ein ausgewerteter Befund je Kit (Kit -1: ein Patient ohne Befund).</summary>
        static string Datensatz(params int[] kits)
        {
            StringBuilder x = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<dalnerel_image_software_export>\n<softwareinfo>6.03.01</softwareinfo>\n");
            // The record number nr is 1-based and also forms the name suffix (Muster1…) and the
            // order number, so the tests can address patients by their record number.
            for (int nr = 1; nr <= kits.Length; nr++)
            {
                x.AppendFormat("<patient ID=\"\"><name>Muster{0}</name><firstname>Anna</firstname><from>Praxis</from><ordernumber>A{0}</ordernumber><date_of_order>20240105</date_of_order>\n", nr);
                // A negative kit writes a patient without an assay element, giving a record with
                // no finding that the exports must leave out.
                if (kits[nr - 1] < 0) { x.Append("</patient>\n"); continue; }
                // The kit index must exist in m_Kits, otherwise the indexer throws before anything
                // is written.
                Kit k = Bio_Frame.Ini.m_Kits[kits[nr - 1]];
                bool chip33 = k.Streifenzahl == 33;
                // 33-strip chips use bands 1 to 30. Other kits start at StreifenStart, or at 8
                // when it is 0, and end before Streifenzahl. For example, 28 strips with
                // StreifenStart 0 gives bands 8 to 27.
                int start = chip33 ? 1 : (k.StreifenStart != 0 ? k.StreifenStart : 8), ende = chip33 ? 31 : k.Streifenzahl;
                // The values attribute is the band count ende - start, which is 30 for a 33-strip
                // chip.
                x.AppendFormat("<assay kit=\"{0}\" values=\"{1}\"><timestamp>20240105103000</timestamp><softwareinfo>6.03.01</softwareinfo><source>Scanner</source><bardistance>301</bardistance><backgnd>20</backgnd><backgnd_c>20</backgnd_c><feed>30</feed>\n", kits[nr - 1], ende - start);
                // 33-strip chips get standards 3, 4 and 5; other kits get standards 1 up to start.
                // Gray is 60 + 20·s, so standards 3, 4 and 5 give 120, 140 and 160, the values the
                // TXT test expects after the background.
                foreach (int s in chip33 ? new[] { 3, 4, 5 } : Enumerable.Range(1, start).ToArray())
                    x.AppendFormat("<standard number=\"{0}\"><gray>{1}</gray><gray_c>{1}</gray_c><backgnd>20</backgnd><concentration>1.0</concentration></standard>\n", s, 60 + 20 * s);
                for (int b = start; b < ende; b++)
                {
                    // Adding nr shifts the class pattern by one per record, so each patient starts
                    // at a different class while neighbouring bands still differ.
                    int kl = (b + nr) % 7;
                    // Location is renumbered from 1 for the first band. Concentrations are written
                    // with the invariant culture so the XML always has a decimal point, whatever
                    // the test machine's culture is.
                    x.AppendFormat("<allergen location=\"{0}\"><gray>{1}</gray><gray_c>{1}</gray_c><backgnd>20</backgnd><concentration>{2}</concentration><class>{3}</class></allergen>\n",
                        b - start + 1, 20 + 30 * kl, Konz[kl].ToString(CultureInfo.InvariantCulture), kl);
                }
                x.Append("</assay></patient>\n");
            }
            return x.Append("</dalnerel_image_software_export>\n").ToString();
        }

        /// <summary>Startet das Programm und öffnet den Datensatz über Datei > Öffnen.</summary>
        static Bio_Frame Starten(params int[] kits)
        {
            // Every call writes to the same file name under FileRoot, so an earlier data set is
            // overwritten.
            Bio_Frame frame = Programm.Starten();
            string datei = Bio_Frame.Ini.FileRoot + "Datenbanken\\satz.xml";
            File.WriteAllText(datei, Datensatz(kits));
            Oeffnen(frame, datei);
            // The count includes patients without a finding, so those become records too.
            Assert.Equal(kits.Length, Bio_Frame.Data_Set.Count);
            return frame;
        }

        static void Oeffnen(Bio_Frame frame, string datei)
        {
            // The open handler runs inside a Dialoge scope that carries the path, and the scope is
            // disposed right after the click.
            using (new Dialoge { Datei = datei })
                Programm.Klick(frame, "Menu_Datei_Oeffnen_Click");
        }

        /// <summary>
        /// Export("") gives the export folder itself, which the PDF tests use for
        /// Directory.GetFiles.
        /// </summary>
        static string Export(string name) { return Bio_Frame.Ini.FileRoot + "Exports\\" + name; }

        /// <summary>Der Text einer PDF-Seite, aus den Zeichenketten ihres Inhalts.</summary>
        static string Text(PdfPage seite)
        {
            StringBuilder sb = new StringBuilder();
            // ContentReader parses the page's content stream into a tree of objects that Sammle
            // walks.
            Sammle(ContentReader.ReadContent(seite), sb);
            return sb.ToString();
        }

        static void Sammle(CObject o, StringBuilder sb)
        {
            // Recursion appends only string operands, each followed by a space. Numbers and names
            // are ignored. The space separator lets the tests match sequences such as allergen,
            // class and value.
            if (o is CString) sb.Append(((CString)o).Value).Append(' ');
            else if (o is COperator) Sammle(((COperator)o).Operands, sb);
            else if (o is CSequence) foreach (CObject k in (CSequence)o) Sammle(k, sb);
        }

        /// <summary>
        /// Die Druckseiten eines Befunds, gezeichnet durch den PrintPage-Handler des Programms wie in der
        /// Seitenansicht (PreviewPrintController), als Bilder.
        /// </summary>
        static Image[] Seiten(Bio_Frame frame, int satz)
        {
            // Both private fields are set by reflection to the same record number, so one print
            // run covers just that record.
            foreach (string feld in new[] { "CurrentPrintPage", "LastPrintPage" })
                typeof(Bio_Frame).GetField(feld, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(frame, satz);
            PrintDocument doc = Programm.Feld<PrintDocument>(frame, "printDocument");
            // The controller is swapped for a preview controller so Print draws to images instead
            // of a printer. It is put back afterwards so later real prints use the original
            // controller.
            PrintController drucker = doc.PrintController;
            PreviewPrintController vorschau = new PreviewPrintController();
            doc.PrintController = vorschau;
            doc.Print();
            doc.PrintController = drucker;
            // One image per printed page, so the array length is the page count checked in the 2x5
            // test.
            return vorschau.GetPreviewPageInfo().Select(p => p.Image).ToArray();
        }

        /// <summary>Anteil dunkler Bildpunkte zwischen zwei Höhen (und Breiten), als Anteile der Seite.</summary>
        static double Tinte(Image seite, double oben, double unten, double links = 0, double rechts = 1)
        {
            // Every second pixel is sampled in both directions; a pixel with brightness below 0.5
            // counts as ink.
            Bitmap bmp = (Bitmap)seite;
            int n = 0, alle = 0;
            // Bounds are fractions of the page. On a 1100-pixel-high page, 0.03 to 0.17 scans rows
            // 33 to 186.
            for (int y = (int)(oben * bmp.Height); y < unten * bmp.Height; y += 2)
                for (int x = (int)(links * bmp.Width); x < rechts * bmp.Width; x += 2, alle++)
                    if (bmp.GetPixel(x, y).GetBrightness() < 0.5f) n++;
            // An empty region leaves alle at 0, which gives 0/0 = NaN, and any > comparison on NaN
            // is false.
            return (double)n / alle;
        }

        /// <summary>Kit, Name und Konzentration/Klasse jedes Bands aller Befunde des geöffneten Datensatzes.</summary>
        static string[] Werte()
        {
            // Records are read from 1 to Count. The "R" format round-trips each double, so
            // comparing before and after reopening tests exact values, not rounded ones.
            return Enumerable.Range(1, Bio_Frame.Data_Set.Count).Select(r => Bio_Frame.Data_Set.ReadSpecRecord(r)).Select(c => c.TestKit + " " + c.Name + ": " +
                string.Join(" ", Enumerable.Range(0, c.StreifenZahl).Select(b => c.GetUwert(b).ToString("R") + "/" + c.GetKlasse(b)))).ToArray();
        }

        [Fact]
        public void Export_TXT_ASTM_XML_schreiben_die_Werte_und_XML_oeffnet_wieder()
        {
            // als zweiter ein Patient ohne Befund: die Exporte lassen ihn aus
            Bio_Frame frame = Starten(0, -1, 1, 5, 6, 7, 10, 12, 21, 26);
            try
            {
                // The patient without a finding is filtered out by its kit prefix, because the
                // reopened XML export no longer contains that record.
                string[] vorher = Werte().Where(w => !w.StartsWith("-1 ")).ToArray();
                using (new Dialoge())
                    foreach (string handler in new[] { "Click_Export_TXT", "Click_Export_ASTM", "Click_Export_XML" })
                        Programm.Klick(frame, handler);
                // TXT: je Kit eine Kopfzeile, dann je Befund eine Zeile mit Patient, Kit und Werten (Band 1: Klasse 2)
                string[] txt = File.ReadAllLines(Export("Export.txt"));
                // Nine distinct kits give nine header lines and nine finding lines. Muster1's line
                // therefore sits at index 9, after all headers.
                Assert.Equal(18, txt.Length);
                Assert.Contains("\tMuster1\tAnna\t", txt[9]);
                Assert.Contains("\tAllergy Inhalation 33 IgE\t1.7\t5.5\t22\t60\t", txt[9]);
                // am Ende Hintergrund und die Standards S3, S2, S1 (Streifen 32, 31, 0) wie in der Kopfzeile
                Assert.EndsWith("\tBckg\tS3\tS2\tS1\t", txt[0]);
                // Background 20 followed by the standard grays 160, 140 and 120 that Datensatz
                // wrote for standards 5, 4 and 3.
                Assert.EndsWith("\t20.0\t160.0\t140.0\t120.0\t", txt[9]);
                // ASTM: Patient, Auftrag und ein Ergebnissatz je Band
                string astm = File.ReadAllText(Export("Export.dat"));
                Assert.Contains("P|1||||Muster1^Anna||", astm);
                Assert.Contains("O|1|A1|1^01|^^^Allergy Inhalation 33 IgE|R|20240105", astm);
                // Band 1 of the first record has class 2, which gives 1.7.
                Assert.Contains("R|1|^^^" + Bio_Frame.Ini.m_Kits[0].Allergen[1] + "|1.7|kU/l", astm);
                // Muster2 is the patient without a finding.
                Assert.DoesNotContain("Muster2", astm);
                // XML: schließen und über Datei > Öffnen wieder lesen gibt dieselben Befunde
                Programm.Klick(frame, "Menu_Datei_Schliessen_Click");
                // Closing must empty the data set, so the next assertion proves that the data came
                // from the exported file.
                Assert.Equal(0, Bio_Frame.Data_Set.Count);
                // The same open path is used for the exported file, so the export has to be
                // readable as the program's own input format.
                Oeffnen(frame, Export("Export.xml"));
                Assert.Equal(vorher, Werte());
            }
            finally { Programm.Beenden(frame); }
        }

        [Fact]
        public void Export_XLS_schreibt_die_Werte_durch_Excel()
        {
            // The trailing -1 checks that a patient without a finding does not break the sheet.
            Bio_Frame frame = Starten(0, 5, 10, -1);
            try
            {
                using (new Dialoge())
                    Programm.Klick(frame, "Click_Export_XLS");
                using (FileStream fs = File.OpenRead(Export("Export.xls")))
                {
                    // NPOI reads the binary .xls file that the export produced, and only the first
                    // sheet is examined.
                    NPOI.SS.UserModel.ISheet blatt = new NPOI.HSSF.UserModel.HSSFWorkbook(fs).GetSheetAt(0);
                    // drei Kopfzeilen, dann je Befund eine Zeile
                    Assert.Equal("ANA Profile IgG", blatt.GetRow(1).GetCell(7).StringCellValue);
                    // Rows 0 to 2 are headers, so row 3 is the first finding and row 5 is the
                    // third (kit 10).
                    NPOI.SS.UserModel.IRow zeile = blatt.GetRow(3);
                    Assert.Equal("Muster1", zeile.GetCell(2).StringCellValue);
                    Assert.Equal("Allergy Inhalation 33 IgE", zeile.GetCell(7).StringCellValue);
                    // Cells 8 to 11 hold the first four band concentrations as strings, not
                    // numbers.
                    Assert.Equal(new[] { "1.7", "5.5", "22", "60" }, Enumerable.Range(8, 4).Select(i => zeile.GetCell(i).StringCellValue));
                    Assert.Equal("Borrelia IgG", blatt.GetRow(5).GetCell(7).StringCellValue);
                }
            }
            finally { Programm.Beenden(frame); }
        }

        [Fact]
        public void Export_PDF_eine_Seite_je_Befund_nur_mit_Sprache_EUR()
        {
            Bio_Frame frame = Starten(0, 5, 7, 10);
            try
            {
                // andere Sprache: der Hinweis des Programms, keine Datei
                using (Dialoge d = new Dialoge())
                {
                    // Under the default language the handler only shows its message and writes no
                    // file.
                    Programm.Klick(frame, "Click_Export_PDF");
                    Assert.Contains(d.Texte, t => t.Contains("The pdf-export function has been removed"));
                }
                Assert.Empty(Directory.GetFiles(Export(""), "*.pdf"));

                // The language is set in the registry and Initialize is called again so the
                // settings are reread before exporting.
                Bio_Frame.Ini.rkDalnerel.SetValue("Sprache", "EUR");
                Bio_Frame.Ini.Initialize();
                // wie Program.Main unter Linux
                if (PdfSharp.Fonts.GlobalFontSettings.FallbackFontResolver == null)
                    PdfSharp.Fonts.GlobalFontSettings.FallbackFontResolver = new PdfSharp.Snippets.Font.FailsafeFontResolver();
                foreach (string handler in new[] { "Click_Export_PDF", "mnuPDFEuroBioClasse6_Click" })
                {
                    // Old PDFs are deleted so that the count of four reflects only this handler's
                    // output.
                    foreach (string alt in Directory.GetFiles(Export(""), "*.pdf")) File.Delete(alt);
                    using (new Dialoge())
                        Programm.Klick(frame, handler);
                    // Files are sorted by the second '_'-separated part of the name, so that
                    // pdfs[r-1] is checked against record r.
                    string[] pdfs = Directory.GetFiles(Export(""), "*.pdf").OrderBy(p => Path.GetFileName(p).Split('_')[1]).ToArray();
                    Assert.Equal(4, pdfs.Length);
                    for (int r = 1; r <= 4; r++)
                    {
                        PdfDocument pdf = PdfReader.Open(pdfs[r - 1], PdfDocumentOpenMode.Import);
                        Assert.Equal(1, pdf.PageCount);
                        string text = Text(pdf.Pages[0]);
                        Bio_Chip befund = Bio_Frame.Data_Set.ReadSpecRecord(r);
                        Assert.Contains("Laboratory for Allergy and Immunology", text);
                        Assert.Contains("Muster" + r, text);
                        Assert.Contains(Bio_Frame.Ini.m_Kits[befund.TestKit].Bezeichnung, text);
                        Assert.Contains(Bio_Frame.Ini.m_Kits[befund.TestKit].Allergen[8], text);
                        // das Logo ist als Bild eingebettet
                        Assert.NotEmpty(pdf.Pages[0].Resources.Elements.GetDictionary("/XObject").Elements);
                    }
                    // die Allergieseite: Klassen 4 und 5 zusammen, EuroBio classe 6 einzeln
                    Assert.Equal(handler == "Click_Export_PDF", Text(PdfReader.Open(pdfs[0], PdfDocumentOpenMode.Import).Pages[0]).Contains("4 + 5"));
                }
            }
            finally
            {
                // The language value is removed even when an assertion fails, so later tests start
                // with the default language.
                Bio_Frame.Ini.rkDalnerel.DeleteValue("Sprache", false);
                Programm.Beenden(frame);
            }
        }

        [Fact]
        public void Export_csv_schreibt_eine_Zeile_je_Befund()
        {
            Bio_Frame frame = Starten(0, 5, 26);
            try
            {
                using (new Dialoge())
                    Programm.Klick(frame, "exportCurrentDataSetToCsvToolStripMenuItem_Click");
                string[] zeilen = File.ReadAllLines(Export("Export.csv"));
                // Three findings give three lines; there is no header line.
                Assert.Equal(3, zeilen.Length);
                // Hintergrund, korrigierter Hintergrund, Kassette, Qualität, Kit, 33er-Chip, dann die Grauwerte der Streifen
                Assert.Equal("20;20;1;0;0;True;120;80;110", string.Join(";", zeilen[0].Split(';').Take(9)));
                // Six fixed fields plus 33 strip grays for the 33-strip kit 0.
                Assert.Equal(6 + 33, zeilen[0].Split(';').Length);
                Assert.Equal("20;20;2;0;5;False;80;100", string.Join(";", zeilen[1].Split(';').Take(8)));
                // Kit 26 gives six fixed fields plus 28 strip grays.
                Assert.Equal(6 + 28, zeilen[2].Split(';').Length);
            }
            finally { Programm.Beenden(frame); }
        }

        [Fact]
        public void Druckseite_jeder_Panelart_hat_Kopf_und_Ergebnisse()
        {
            // Standard, IgA total, Autoimmun, Infektiologie, Systemcheck/Kalibration
            Bio_Frame frame = Starten(0, 7, 5, 10, 26);
            try
            {
                // ein Kommentar mit mehr Zeilen, als der Rahmen fasst, wird zusammengedrängt und bleibt im Rahmen
                string kommentar = string.Join("\r\n", Enumerable.Range(1, 24).Select(i => "Kommentarzeile " + i));
                for (int r = 1; r <= 5; r++)
                {
                    // Single also asserts that each of these panel types prints on exactly one
                    // page.
                    Image seite = Seiten(frame, r).Single();
                    // Ink must appear both in the address band at the top and in the results area.
                    Assert.True(Tinte(seite, 0.03, 0.17) > 0.01, "Adresse, Satz " + r);
                    Assert.True(Tinte(seite, 0.26, 0.94) > 0.02, "Ergebnisse, Satz " + r);
                    // IgA total: die Legende zeigt Klasse 3 rechts mit ihrer Erklärung in der Erklärungsspalte
                    if (r == 2) Assert.True(Tinte(seite, 0.499, 0.507, 0.71, 0.80) > 0, "Legende Klasse 3");
                    Bio_Frame.Data_Set.ReadSpecRecord(r).Comment.SetText(kommentar);
                    // After the long comment is set, the bottom 2.5% of the page must stay free of
                    // ink, so the comment did not run past its frame.
                    Assert.Equal(0, Tinte(Seiten(frame, r).Single(), 0.975, 1));
                }
            }
            finally { Programm.Beenden(frame); }
        }

        [Fact]
        public void Veterinaerversion_startet_zeigt_druckt_und_exportiert_PDF_mit_Ergebnissen()
        {
            // The program is started with the veterinary option; the start image and the form-view
            // checkbox then confirm it took effect.
            Bio_Frame frame = Programm.Starten("Version_Vet=ja");
            try
            {
                Assert.True(Bio_Frame.Ini.Version_Vet);
                Assert.EndsWith("Startgrafik3Vet.bmp", Programm.Feld<PictureBox>(frame, "Startgrafik").ImageLocation);
                string datei = Bio_Frame.Ini.FileRoot + "Datenbanken\\vet.xml";
                // Kit 40 with one record: with start 8, band 8 gets class (8+1)%7 = 2, which is
                // 1.7, and band 26 gets class 6, which is 130.
                File.WriteAllText(datei, Datensatz(40));
                Oeffnen(frame, datei);
                Programm.Klick(frame, "Menu_Ansicht_Formularsicht_Click");
                Assert.True(Programm.Feld<CheckBox>(frame, "checkBoxMale").Visible);
                Assert.True(Tinte(Seiten(frame, 1).Single(), 0.26, 0.94) > 0.02);

                Bio_Frame.Ini.rkDalnerel.SetValue("Sprache", "EUR");
                Bio_Frame.Ini.Initialize();
                if (PdfSharp.Fonts.GlobalFontSettings.FallbackFontResolver == null)
                    PdfSharp.Fonts.GlobalFontSettings.FallbackFontResolver = new PdfSharp.Snippets.Font.FailsafeFontResolver();
                using (new Dialoge())
                    Programm.Klick(frame, "Click_Export_PDF");
                string text = Text(PdfReader.Open(Directory.GetFiles(Export(""), "*.pdf").Single(), PdfDocumentOpenMode.Import).Pages[0]);
                // Zeilen aus Allergen, Klasse und Wert: Band 8 hat 1.7 kU/l, Band 26 130 kU/l
                Kit vet = Bio_Frame.Ini.m_Kits[40];
                // The PDF prints class 1 for 1.7 and, on the next line, ">100" with class 4 for
                // 130. It uses its own scale, not the class stored in the data.
                Assert.Contains(vet.Allergen[8] + " 1 1.7 ", text);
                Assert.Contains(vet.Allergen[26] + " 4 >100 ", text);
            }
            finally
            {
                Bio_Frame.Ini.rkDalnerel.DeleteValue("Sprache", false);
                Programm.Beenden(frame);
            }
        }

        /// <summary>
        /// Datei > Drucken mit dem Drucker des Dialogs (Standard: die CUPS-Warteschlange PDF), der seine PostScript-Seiten
        /// mit "Print to file" in eine Datei schreibt; gibt das PostScript und seine Zeichenketten zurück.
        /// </summary>
        static string Drucke(Bio_Frame frame, out string text)
        {
            PrintDialog dialog = Programm.Feld<PrintDialog>(frame, "printDialog");
            // The print-to-file checkbox of the dialog is ticked, so output goes to PrintFileName
            // instead of a real queue.
            Programm.Feld<CheckBox>(dialog, "chkbox_print").Checked = true;
            dialog.PrinterSettings.PrintFileName = Path.Combine(Programm.Ordner, "druck.ps");
            // The old file is deleted so that the read below cannot pick up output from an earlier
            // run.
            File.Delete(dialog.PrinterSettings.PrintFileName);
            using (new Dialoge { Datei = dialog.PrinterSettings.PrintFileName })
                Programm.Klick(frame, "Menu_Datei_Drucken_Click");
            // The assertion checks that the dialog left its default printer in place.
            Assert.Equal("PDF", dialog.PrinterSettings.PrinterName);
            // PrintToFile is reset so that later prints in the same test do not write to the file.
            dialog.PrinterSettings.PrintToFile = false;
            string ps = File.ReadAllText(dialog.PrinterSettings.PrintFileName);
            // Each parenthesized PostScript string literal is captured lazily and all of them are
            // joined without separators, so assertions match substrings within one run of text.
            text = string.Concat(System.Text.RegularExpressions.Regex.Matches(ps, @"\((.*?)\)").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value));
            return ps;
        }

        [Fact]
        public void Seitenansicht_zeigt_die_Seite_des_aktuellen_Befunds_und_laesst_ihn_aktuell()
        {
            Bio_Frame frame = Starten(0, 5, 10);
            try
            {
                // zuvor ein Druck des ersten Befunds
                string text;
                // A real print of the first record comes first, to check that the preview is not
                // stuck on the record printed before.
                Drucke(frame, out text);
                PrintDocument doc = Programm.Feld<PrintDocument>(frame, "printDocument");
                int seiten = 0;
                // Every previewed page must come from a preview controller and must see record 2
                // as current; seiten counts the pages drawn.
                doc.PrintPage += (s, e) => { Assert.True(doc.PrintController.IsPreview); Assert.Equal(2, Bio_Frame.Data_Set.GetCurRecordNbr()); seiten++; };
                Bio_Frame.Data_Set.GetSpecRecord(2);
                using (Dialoge d = new Dialoge())
                {
                    Programm.Klick(frame, "Menu_Datei_Seitenansicht_Click");
                    // The preview must not report missing printers after the file print above.
                    Assert.DoesNotContain(d.Texte, t => t.Contains("No printers"));
                }
                Assert.Equal(1, seiten);
                // The preview must leave the current record where it was.
                Assert.Equal(2, Bio_Frame.Data_Set.GetCurRecordNbr());
            }
            finally { Programm.Beenden(frame); }
        }

        [Fact]
        public void Drucken_nach_der_Seitenansicht_druckt_die_Seite_mit_Text()
        {
            Bio_Frame frame = Starten(0, 5, 10);
            try
            {
                // Record 3 (kit 10) is selected and previewed first, so the print must still
                // produce its page with text afterwards.
                Bio_Frame.Data_Set.GetSpecRecord(3);
                using (new Dialoge())
                    Programm.Klick(frame, "Menu_Datei_Seitenansicht_Click");
                string text;
                string ps = Drucke(frame, out text);
                foreach (string t in new[] { "Dr. med. Anna Example", "Muster3", "Borrelia IgG", "p100", "Lipid B. burgdorferi", "Remarks:" })
                    Assert.Contains(t, text);
                // The PostScript header must announce exactly one page.
                Assert.Contains("%%Pages: 1", ps);
            }
            finally { Programm.Beenden(frame); }
        }

        [Fact]
        public void Zwei_mal_fuenf_und_einfacher_Bericht_wirken_auf_den_Druck()
        {
            // Kit 2 (18 Streifen) druckt auf Wunsch in zwei Blöcken zu je 5 Streifen, je Block eine Seite
            Bio_Frame frame = Starten(2, 1);
            try
            {
                // With 2x5 enabled, the kit 2 record is split across two pages.
                Programm.Klick(frame, "mnuEnable2x5_Click");
                Assert.Equal(2, Seiten(frame, 1).Length);
                string text;
                // Record 1 is selected before the menu print, because the print covers the current
                // record.
                Bio_Frame.Data_Set.GetSpecRecord(1);
                Assert.Contains("%%Pages: 2", Drucke(frame, out text));
                // Bands 8 to 17 of kit 2 must all appear somewhere across the two printed pages.
                foreach (int band in Enumerable.Range(8, 10))
                    Assert.Contains(Bio_Frame.Ini.m_Kits[2].Allergen[band], text);
                // Kit 1 (28 Streifen) druckt alle Ergebnisse auf einer Seite
                Assert.Single(Seiten(frame, 2));
                Programm.Klick(frame, "mnuDisable2x5_Click");
                Assert.Single(Seiten(frame, 1));
                // ohne Einstellung fragt der Druck ("alles auf einer Seite?"); Nein heißt zwei Blöcke und gilt weiter
                Programm.Klick(frame, "mnuReset2x5_Click");
                // Answering No to the question gives two pages, and the choice is saved as
                // Print2x5 = 2 for later prints.
                using (new Dialoge { Antwort = DialogResult.No })
                    Assert.Equal(2, Seiten(frame, 1).Length);
                Assert.Equal(2, Bio_Frame.Ini.rkDalnerel.GetValue("Print2x5"));

                // der einfache Bericht lässt Vorname, Datei und Herkunft weg
                Programm.Klick(frame, "mnuDisableSimpleReport_Click");
                // The same page strip is measured with the full and with the simple report; the
                // simple one must have at least 20% less ink.
                double voll = Tinte(Seiten(frame, 2).Single(), 0.18, 0.28);
                Programm.Klick(frame, "mnuEnableSimpleReport_Click");
                double einfach = Tinte(Seiten(frame, 2).Single(), 0.18, 0.28);
                Assert.True(einfach < voll * 0.8, einfach + " / " + voll);
            }
            finally
            {
                // Both registry values are removed so later tests do not inherit the print
                // settings.
                Bio_Frame.Ini.rkDalnerel.DeleteValue("Print2x5", false);
                Bio_Frame.Ini.rkDalnerel.DeleteValue("SimpleReport", false);
                Programm.Beenden(frame);
            }
        }
    }
}
