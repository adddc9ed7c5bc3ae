/*
 * Renders one chip's report as a single A4 PDF page with PdfSharp and saves it under the given
 * path. Print_pdf first sets millimetre scale factors, fonts, string formats and pens, and stores
 * them in class fields rather than locals, so other members of the partial class can use them. It
 * then draws the address block or address graphic, the logo, and a four-column header of labels
 * and chip data. The area below the header goes to exactly one results printer, chosen by settings
 * and kit. Last, it builds a filename, replaces any existing file and saves; XBild converts
 * System.Drawing images to XImage for drawing.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Drawing;

namespace Dalnerel
{
    public partial class Bio_DataSet
    {
        //========================================
        private void Print_pdf(Bio_Chip chip, string path, bool ZaldeVio6Classes)
        //========================================
        {
            // Everything is drawn on this one page; the results printers receive the same
            // XGraphics, so their output lands here too.
            PdfDocument pdfdok = new PdfDocument();
            PdfPage pdfseite = pdfdok.AddPage();
            XGraphics gr = XGraphics.FromPdfPage(pdfseite);
            XRect MainRect = new XRect(0, 0, pdfseite.Width, pdfseite.Height);

            // Page size in points divided by the A4 size in millimetres gives points per
            // millimetre; for a 595 x 842 point page, mmbreite is about 2.83.
            mmbreite = MainRect.Width / 210;
            mmhoehe = MainRect.Height / 297;

            // Margins are 20 mm left, 15 mm right (35 minus the 20 already shifted), and 10 mm top
            // and bottom.
            MainRect.X += 20 * mmbreite;
            MainRect.Width -= 35 * mmbreite;
            MainRect.Y += 10 * mmhoehe;
            MainRect.Height -= 20 * mmhoehe;

            // Every header line advances by this 5 mm pitch, except where a 1.1x gap is used
            // before the small-font lines.
            double rowheight = 5 * mmhoehe;

            // All fonts derive from the 2.7 mm standard height, so they scale together: large is
            // 1.5x, small 0.7x, the perkl pair 0.85x, and each bold variant copies its partner's
            // height.
            pstdfont = new XFont(Bio_Frame.Ini.m_Font.FontFamily.Name, (float)(2.7 * mmhoehe), XFontStyleEx.Regular);
            pfettfont = new XFont(Bio_Frame.Ini.m_Font.FontFamily.Name, pstdfont.GetHeight(), XFontStyleEx.Bold);
            pgrossfont = new XFont(Bio_Frame.Ini.m_Font.FontFamily.Name, 1.5 * pstdfont.GetHeight(), XFontStyleEx.Regular);
            pgrossfettfont = new XFont(Bio_Frame.Ini.m_Font.FontFamily.Name, pgrossfont.GetHeight(), XFontStyleEx.Bold);
            pkleinfont = new XFont(Bio_Frame.Ini.m_Font.FontFamily.Name, 0.7 * pstdfont.GetHeight(), XFontStyleEx.Regular);
            pkleinfettfont = new XFont(Bio_Frame.Ini.m_Font.FontFamily.Name, pkleinfont.GetHeight(), XFontStyleEx.Bold);
            perklfont = new XFont(Bio_Frame.Ini.m_Font.FontFamily.Name, 0.85 * pstdfont.GetHeight(), XFontStyleEx.Regular);
            perklfettfont = new XFont(Bio_Frame.Ini.m_Font.FontFamily.Name, perklfont.GetHeight(), XFontStyleEx.Bold);


            // These formats centre text vertically in the target rectangle, so each row's text
            // sits in the middle of its arect height; only LinksObenbuendig aligns to the top.
            Rechtsbuendig = new XStringFormat();
            Rechtsbuendig.Alignment = XStringAlignment.Far;
            Rechtsbuendig.LineAlignment = XLineAlignment.Center;
            Zentriert = new XStringFormat();
            Zentriert.Alignment = XStringAlignment.Center;
            Zentriert.LineAlignment = XLineAlignment.Center;
            Linksbuendig = new XStringFormat();
            Linksbuendig.Alignment = XStringAlignment.Near;
            Linksbuendig.LineAlignment = XLineAlignment.Center;
            LinksObenbuendig = new XStringFormat();
            LinksObenbuendig.Alignment = XStringAlignment.Near;
            LinksObenbuendig.LineAlignment = XLineAlignment.Near;

            Stift = new XPen(XColor.FromKnownColor(XKnownColor.Black), 1);
            Stift_duenn = new XPen(XColor.FromKnownColor(XKnownColor.Black), 0.5);

            //***** Rahmen festlegen *****

            XRect jrect = MainRect;

            string assaystr = string.Empty;

            // The assay label is appended later to the header label from Formtext 8; autoimmune
            // panel kits get text 22, all others text 21.
            if (Globals.AutoImmunPanels.Contains(chip.TestKit)) assaystr = Bio_Frame.Ini.m_Formtext[22];
            else assaystr = Bio_Frame.Ini.m_Formtext[21];


            // crect is the left half, 43 mm tall, for the address; brect fills the right half for
            // the logo; mrect is a 27 mm header band 4 mm below; xrect has zero height and marks
            // where the results section starts.
            XRect crect = new XRect(jrect.Left, jrect.Top, jrect.Width * 0.5, 43 * mmhoehe);
            XRect brect = new XRect(crect.Right, jrect.Top, jrect.Right - crect.Right, crect.Height);
            XRect mrect = new XRect(jrect.Left, brect.Bottom + 4*mmhoehe, jrect.Width, 27 * mmhoehe);
            XRect xrect = new XRect(jrect.Left, mrect.Bottom, jrect.Width, 0 * mmhoehe);

            // Column starts, truncated to whole points: labels at the left edge, values at xmitte1
            // (35 mm in), labels at the centre, values 35 mm right of centre.
            int xmitte1 = (int)(xrect.Left + 35 * mmbreite);
            int xmitte2 = (int)((jrect.Left + jrect.Right) / 2);
            int xmitte3 = xmitte2 + (int)(35 * mmbreite);

            string w;
            XRect arect = new XRect();

            if (!string.IsNullOrEmpty(Bio_Frame.Ini.m_AdrGrafik))
            {
                // A configured address graphic replaces the text address and is stretched to fill
                // crect, without keeping its aspect ratio.
                Bitmap bm = new Bitmap(Bio_Frame.Ini.m_AdrGrafik);

                gr.DrawImage(XBild(bm), crect);
                bm.Dispose();
            }
            else
            {
                // The text address starts 3 mm in from the left and about 2 mm down, using the
                // horizontal mm factor for the vertical offset as well.
                arect = new XRect(crect.Left + 3 * mmbreite, crect.Top + 2 * mmbreite, 0, 0);
                arect.Width = crect.Right - arect.Left;
                arect.Height = crect.Bottom - arect.Top;

                // Up to eight address lines; each line box is one row plus half a millimetre tall
                // before any style adjustment.
                for (int d = 0; d < 8; d++)
                {
                    string wstr = Bio_Frame.Ini.m_Adresse[d];
                    XFont schrift = pstdfont;
                    arect.Height = rowheight + mmhoehe / 2;

                    // A leading '/' plus a style character sets the style from that character's
                    // two low bits: "/3Lab" gives '3' (0x33) & 3 = 3, so "Lab" is drawn large and
                    // bold. Value 1 is large, 2 bold, 0 standard; large styles add 1 mm of height.
                    if ((!string.IsNullOrEmpty(wstr)) && (wstr.Length > 1) && (wstr[0] == '/'))
                    {
                        int stil = wstr[1] & 3;
                        wstr = wstr.Substring(2);
                        switch (stil)
                        {
                            case 1:
                                schrift = pgrossfont;
                                arect.Height += mmhoehe;
                                break;
                            case 2:
                                schrift = pfettfont;
                                break;
                            case 3:
                                schrift = pgrossfettfont;
                                arect.Height += mmhoehe;
                                break;
                        };
                    };
                    // An empty line, including one that held only a style prefix, adds a half-row
                    // spacer. Otherwise the next line starts at the bottom of this line's box, so
                    // taller styles push the following lines down.
                    if (string.IsNullOrEmpty(wstr))
                    {
                        arect.Y += rowheight / 2;
                    }
                    else
                    {
                        gr.DrawString(wstr, schrift, XBrushes.Black, arect, Linksbuendig);
                        arect.Y = arect.Bottom;
                    }
                }
            }

            //***** Logo *****

            Bitmap logoBild = null;
            
            // An unreadable logo aborts the whole print, and no PDF is saved.
            try { logoBild = new Bitmap(Bio_Frame.Ini.m_LogoFile); }
            catch { Bio_Frame.m_MainFrame.Abort("Logo file " + Bio_Frame.Ini.m_LogoFile + " missing!"); return; }

            // Keeps the logo's aspect ratio: when the image is relatively wider than the box, only
            // the height shrinks; e.g. a 60 x 43 mm box with a 2:1 logo becomes 60 x 30 mm.
            // Otherwise only the width shrinks.
            double scale = (double)logoBild.Width / (double) logoBild.Height;
            if (brect.Width / brect.Height < scale)
            {
                brect.Height = brect.Width / scale;
            }
            else brect.Width = brect.Height * scale;

            // The logo is anchored at brect's top-left corner after the shrink above.
            gr.DrawImage(XBild(logoBild), brect);
            logoBild.Dispose();

            //***** Rahmen 1 gefuellt *****

            arect.Y = mrect.Top;
            arect.Height = 5 * mmhoehe;
            arect.X = mrect.Left;
            arect.Width = xmitte1;

            // Each label drops its first '&', so "Na&me:" is drawn as "Name:".
            int woffs = Bio_Frame.Ini.m_Formtext[3].IndexOf('&');
            if (woffs < 0) w = Bio_Frame.Ini.m_Formtext[3];
            else w = Bio_Frame.Ini.m_Formtext[3].Substring(0, woffs) + Bio_Frame.Ini.m_Formtext[3].Substring(woffs + 1);
            
            gr.DrawString(w, pfettfont, XBrushes.Black, arect, Linksbuendig);
            arect.Y += rowheight;

            woffs = Bio_Frame.Ini.m_Formtext[4].IndexOf('&');
            if (woffs < 0) w = Bio_Frame.Ini.m_Formtext[4];
            else w =w = Bio_Frame.Ini.m_Formtext[4].Substring(0, woffs) + Bio_Frame.Ini.m_Formtext[4].Substring(woffs + 1);
            
            gr.DrawString(w, pfettfont, XBrushes.Black, arect, Linksbuendig);
            arect.Y += rowheight;

            if (Bio_Frame.Ini.Version_Vet)
                woffs = Bio_Frame.Ini.m_Listtext[2].IndexOf('&');
            else woffs = Bio_Frame.Ini.m_Formtext[5].IndexOf('&');

            if (woffs < 0)
            {
                if (Bio_Frame.Ini.Version_Vet) w = Bio_Frame.Ini.m_Listtext[2];
                else w = Bio_Frame.Ini.m_Formtext[5];
            }
            else
            {
                if (Bio_Frame.Ini.Version_Vet) w = Bio_Frame.Ini.m_Listtext[2].Substring(0, woffs) + Bio_Frame.Ini.m_Listtext[2].Substring(woffs + 1);
                else w = Bio_Frame.Ini.m_Formtext[5].Substring(0, woffs) + Bio_Frame.Ini.m_Formtext[5].Substring(woffs + 1);
            }

            gr.DrawString(w, pfettfont, XBrushes.Black, arect, Linksbuendig);
            arect.Y += rowheight;

            // EuroBio chips leave out several items: Printtext 0, the data filename, the timestamp
            // line and the bitmap filename.
            if (chip.Is_EuroBio){}
            else
            {
                gr.DrawString(Bio_Frame.Ini.m_Printtext[0], pfettfont, XBrushes.Black, arect, Linksbuendig);
            }

            arect.Y = mrect.Top;
            arect.X = xmitte2;
            arect.Width = xmitte3 - arect.Left;

            woffs = Bio_Frame.Ini.m_Formtext[8].IndexOf('&');
            if (woffs < 0) w = Bio_Frame.Ini.m_Formtext[8];
            else w =w = Bio_Frame.Ini.m_Formtext[8].Substring(0, woffs) + Bio_Frame.Ini.m_Formtext[8].Substring(woffs + 1);

            // For non-EuroBio chips, the label's last character (e.g. a colon) is replaced by the
            // assay text: "Result:" becomes "Result (" + assaystr + "):".
            if (!chip.Is_EuroBio)
            {
                w = w.Substring(0, w.Length - 1);
                w += " (" + assaystr + "):";
            }
            gr.DrawString(w, pfettfont, XBrushes.Black, arect, Linksbuendig);
            arect.Y += rowheight;

            woffs = Bio_Frame.Ini.m_Formtext[6].IndexOf('&');
            if (woffs < 0) w = Bio_Frame.Ini.m_Formtext[6];
            else w = Bio_Frame.Ini.m_Formtext[6].Substring(0, woffs) + Bio_Frame.Ini.m_Formtext[6].Substring(woffs + 1);

            // Formtext 18 is joined after a slash, and the first '&' in the combined text is
            // removed at any position but the first.
            w += " / " + Bio_Frame.Ini.m_Formtext[18];
            woffs = w.IndexOf('&');
            if (woffs > 0) w = w.Substring(0, woffs) + w.Substring(woffs + 1);
            
            gr.DrawString(w, pfettfont, XBrushes.Black, arect, Linksbuendig);
            arect.Y += rowheight;

            woffs = Bio_Frame.Ini.m_Formtext[7].IndexOf('&');
            if (woffs < 0) w = Bio_Frame.Ini.m_Formtext[7];
            else w = Bio_Frame.Ini.m_Formtext[7].Substring(0, woffs) + Bio_Frame.Ini.m_Formtext[7].Substring(woffs + 1);
            
            gr.DrawString(w, pfettfont, XBrushes.Black, arect, Linksbuendig);
            arect.Y += rowheight;

            gr.DrawString(Bio_Frame.Ini.m_Printtext[1]??"", pfettfont, XBrushes.Black, arect, Linksbuendig);
            
            // Second column: patient name, first name, then birth data, all in the standard font.
            arect.Y = mrect.Top;
            arect.X = xmitte1;
            arect.Width = xmitte2 - xmitte1;

            gr.DrawString(chip.Name, pstdfont, XBrushes.Black, arect, Linksbuendig);
            arect.Y += rowheight;

            gr.DrawString(chip.Vorname, pstdfont, XBrushes.Black, arect, Linksbuendig);
            arect.Y += rowheight;

            DateTime dt = chip.GeburtsDatum;

            // The veterinary setting prints the birth year minus 1980 and a sex letter; a 1985
            // male gives "5(m)". Otherwise it prints the birth date, or PatID when the date is
            // unset (MinValue).
            if (Bio_Frame.Ini.Version_Vet)
            {
                int years = chip.GeburtsDatum.Year - 1980;
                string s;
                if (chip.Sex_Male) s = "m"; else s = "f";
                gr.DrawString(string.Format("{0:D}(", years) + s + ")", pstdfont, XBrushes.Black, arect, Linksbuendig);
            }
            else 
            {
                if (dt != DateTime.MinValue)
                    gr.DrawString(chip.GeburtsDatum.ToShortDateString(), pstdfont, XBrushes.Black, arect, Linksbuendig);
                else gr.DrawString(chip.PatID, pstdfont, XBrushes.Black, arect, Linksbuendig);
            }
            arect.Y += rowheight * 1.1;

            w = CurrentFilename;
            // Long filenames keep only their last 31 characters behind "...": a 40-character name
            // is shown from its ninth character on.
            if (w.Length > 32) w = "..." + w.Substring(w.Length-31);

            if (chip.Is_EuroBio) { }
            else
            {
                gr.DrawString(w, pkleinfont, XBrushes.Black, arect, Linksbuendig);
            }

            // The timestamp line spans from the left edge to the centre, under both left columns,
            // and reads "<Formtext 0> date, cass. # n (Vversion) ".
            arect.Y += rowheight;
            arect.X = mrect.Left;
            arect.Width = xmitte2 - arect.Left;

            w= Bio_Frame.Ini.m_Formtext[0] + " ";
            if (chip.ZeitStempel != DateTime.MinValue)
                w += chip.ZeitStempel.ToShortDateString();
            else w += "---";
            w += string.Format(", cass. # {0:D}", chip.LfdNr);
            w += " (V" + chip.ProgrammVersion + ") ";

            if (chip.Is_EuroBio) { }
            else
            {
                gr.DrawString(w, pkleinfont, XBrushes.Black, arect, Linksbuendig);
            }

            // Fourth column: kit name, order number / origin, order date (or the Formtext 9
            // placeholder), then today's date with a fixed version tag.
            arect.Y = mrect.Top;
            arect.X = xmitte3;
            arect.Width = mrect.Right - xmitte3;
            
            int testkit = chip.TestKit;

            // A negative kit index skips the kit name, but the row still advances, so the lines
            // below keep their positions.
            if (testkit >= 0)
            gr.DrawString(Bio_Frame.Ini.m_Kits[testkit].Bezeichnung, pstdfont, XBrushes.Black, arect, Linksbuendig);
            arect.Y += rowheight;

            gr.DrawString(chip.AuftragsNummer + " / " + chip.Herkunft, pstdfont, XBrushes.Black, arect, Linksbuendig);
            arect.Y += rowheight;

            DateTime dta = chip.AuftragsDatum;
            if (dta != DateTime.MinValue)
                gr.DrawString(dta.ToShortDateString(), pstdfont, XBrushes.Black, arect, Linksbuendig);
            else gr.DrawString(Bio_Frame.Ini.m_Formtext[9], pstdfont, XBrushes.Black, arect, Linksbuendig);
            arect.Y += rowheight;

            dta = DateTime.Now;
            gr.DrawString(dta.ToShortDateString() + " (V. 6.03.03 )", pstdfont, XBrushes.Black, arect, Linksbuendig);
            arect.Y += rowheight * 1.1;
            arect.X = xmitte2;
            arect.Width = mrect.Right - xmitte2;

            // The bitmap filename sits below the right half, spanning from the centre to the right
            // edge in the small font.
            if (chip.Is_EuroBio) { }
            else
            {
                gr.DrawString(chip.BitmapFilename, pkleinfont, XBrushes.Black, arect, Linksbuendig);
            }
            
            // Results section selection; the order matters, since the veterinary setting and the
            // IgA-total panels take precedence over the autoimmune/infectology and ZaldeVio
            // checks.
            if (Bio_Frame.Ini.Version_Vet) PrintSchleifeVet(chip, gr, xrect, MainRect);

            else if (Globals.AutoImmunPanelsIGATotal.Contains(chip.TestKit))
                PDFPrintSchleifeIGATotal(chip, gr, xrect, MainRect);
            else if (chip.Is_AutoimmunOrInfectology) PrintSchleifeAutoimmun(chip, gr, xrect, MainRect);
            else if (ZaldeVio6Classes) PDFPrintSchleifeEuroBioClasse6(chip, gr, xrect, MainRect);
            else PDFPrintSchleifeStd(chip, gr, xrect, MainRect);

            //***** PDF-Dok speichern *****

            string filename = string.Empty;

            if (Bio_Frame.Ini.m_UseZaldeVioFilenames)
            {
                // ZaldeVio naming gives "<kit short>_<order>", so repeated reports for the same
                // order overwrite each other.
                string kurzname = Bio_Frame.Ini.GetDasShort(chip.TestKit);
                string trenner = "_";
                string auftrag = chip.AuftragsNummer;
                filename = kurzname + trenner + auftrag;
            }
            else
            {
                // Default naming is kit short, order, zero-padded timestamp yyyyMMddHHmm and
                // two-digit LfdNr, each followed by '_'. Order "123", kit "K1" and LfdNr 7 give
                // "K1_123_<12 digits>_07_". A blank order is left out together with its
                // underscore.
                filename = chip.AuftragsNummer;
                if (!string.IsNullOrWhiteSpace(filename)) filename += "_";
                filename = Bio_Frame.Ini.GetDasShort(chip.TestKit) + "_" + filename;
                filename += string.Format("{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}_", chip.ZeitStempel.Year, chip.ZeitStempel.Month, chip.ZeitStempel.Day, chip.ZeitStempel.Hour,
                    chip.ZeitStempel.Minute);
                filename += string.Format("{0:D2}_", chip.LfdNr);
            }
            // path is joined by plain concatenation, so it must already end with a directory
            // separator.
            filename = path + filename + ".pdf";

            // An existing report is deleted first; a failed delete is ignored here, and a failing
            // save is reported below.
            if (File.Exists(filename))
            {
                try { File.Delete(filename); }
                catch {}
            }

            // A failed save is reported through Abort, and the method ends either way.
            try
            {
                pdfdok.Save(filename);
            }
            catch
            {
                Bio_Frame.m_MainFrame.Abort("couldn't save pdf-file " + filename);
            }
        }

        // PDFsharp 6 nimmt keine System.Drawing-Objekte mehr an: Pinsel und Bilder werden hier umgesetzt.
        private static XBrush XPinsel(Brush pinsel) { return new XSolidBrush(XColor.FromArgb(((SolidBrush)pinsel).Color.ToArgb())); }

        /// <summary>
        /// Converts the image by writing it as PNG into memory and letting XImage read it back.
        /// </summary>
        private static XImage XBild(Image bild)
        {
            MemoryStream ms = new MemoryStream();
            bild.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            // Save leaves the stream at its end, so it must be rewound for XImage to read the PNG
            // data from the start.
            ms.Position = 0;
            return XImage.FromStream(ms);
        }
    }
}
