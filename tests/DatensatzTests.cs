/*
 * Drives the main window through its menu and control handlers the way a user would, then checks
 * the shared data set and the list and form views after each step. Most tests first write an
 * export built by Xml into the database folder and open it through Starten, which uses the same
 * file-dialog path as a user. Menue wraps each handler call in a Dialoge scope, so file and
 * message boxes get scripted answers and their texts are recorded for later asserts. Every test
 * ends in a finally block with Programm.Beenden, because the data set is reached statically and
 * outlives one window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace Dalnerel.Tests
{
    /// <summary>
    /// Die Datensatz-Aufgaben aus dem Datei-, Datensatz-, Ansicht- und Sortieren-Menü: Neu, Öffnen,
    /// Anfügen, Speichern, Schließen, Beenden, Import von Datei, Löschen, Schreibschutz, Ansichten.
    /// </summary>
    public class DatensatzTests
    {
        /// <summary>
        /// Reaches the data set through a static member of Bio_Frame, so it always points to
        /// whatever set the last menu action opened, created or closed. For that reason the tests
        /// re-read records after each step instead of keeping them.
        /// </summary>
        static Bio_DataSet Satz { get { return Bio_Frame.Data_Set; } }

        /// <summary>
        /// Builds the path by plain concatenation, so FileRoot has to end in a separator; every
        /// file a test writes or opens through a dialog lives in the Datenbanken folder below it.
        /// </summary>
        static string Datei(string name) { return Bio_Frame.Ini.FileRoot + "Datenbanken\\" + name; }

        /// <summary>
        /// Befunde im XML-Format des Programms (Kit 1, 28 Streifen), je Patient
        /// "Name;Herkunft;Auftragsnr;Geburtsdatum (oder PatID);Zeitstempel;Qualität;U-Wert des 1. Allergens".
        /// </summary>
        static string Xml(params string[] patienten)
        {
            // Each call builds a complete export: one header plus one patient element per
            // argument, with the same order date for every patient.
            StringBuilder x = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<dalnerel_image_software_export>\n<softwareinfo>6.03.03</softwareinfo>\n");
            foreach (string p in patienten)
            {
                // Fields are taken by position, so every argument needs at least seven
                // semicolon-separated parts or the indexing below throws.
                string[] f = p.Split(';');
                // Any hyphen in the fourth field makes it a birth date, written to d.o.b. with an
                // empty ID attribute; without a hyphen the field becomes the patient ID. So
                // "1970-05-06" goes to d.o.b., while a value like "P17" would go to ID.
                bool datum = f[3].Contains("-");
                x.AppendFormat("<patient ID=\"{0}\"><name>{1}</name><firstname>Vorname {1}</firstname>", datum ? "" : f[3], f[0]);
                if (datum) x.AppendFormat("<d.o.b.>{0}</d.o.b.>", f[3]);
                x.AppendFormat("<from>{0}</from><ordernumber>{1}</ordernumber><date_of_order>20261201</date_of_order>\n", f[1], f[2]);
                x.AppendFormat("<assay kit=\"1\" values=\"20\"><timestamp>{0}</timestamp><softwareinfo>6.03.03</softwareinfo><source>unknown</source>", f[4]);
                // The quality comes from the sixth field, and the comment holds a line break, so
                // the round trips in the tests also carry a multi-line comment.
                x.AppendFormat("<bardistance>301</bardistance><quality>{0}</quality><comment>erste Zeile\nzweite</comment><backgnd>30</backgnd><backgnd_c>20</backgnd_c><feed>30</feed>\n", f[5]);
                x.Append("<standard number=\"1\"><gray>200</gray><gray_c>200</gray_c><backgnd>30</backgnd><concentration>70</concentration></standard>\n");
                // Only one allergen row is written, and it carries the U value from the seventh
                // field; the tests read that value back with GetUwert(8).
                x.AppendFormat("<allergen location=\"1\"><gray>120</gray><gray_c>118</gray_c><backgnd>31</backgnd><concentration>{0}</concentration></allergen>\n", f[6]);
                x.Append("</assay></patient>\n");
            }
            return x.Append("</dalnerel_image_software_export>\n").ToString();
        }

        /// <summary>Startet das Programm und öffnet die Befunde über Datei > Öffnen.</summary>
        static Bio_Frame Starten(params string[] patienten)
        {
            // The export overwrites befunde.xml on each call, so a test does not depend on files
            // left by other tests.
            Bio_Frame frame = Programm.Starten();
            File.WriteAllText(Datei("befunde.xml"), Xml(patienten));
            // Opening goes through the file dialog that Menue answers, the same path a user takes.
            Menue(frame, "Menu_Datei_Oeffnen_Click", "befunde.xml");
            // Fails early if the reader dropped or added records, before the test's own checks
            // run.
            Assert.Equal(patienten.Length, Satz.Count);
            return frame;
        }

        /// <summary>Ein Menüpunkt, dessen Dateidialog der Benutzer mit dem Namen beantwortet.</summary>
        static Dialoge Menue(Bio_Frame frame, string handler, string datei, DialogResult antwort = DialogResult.Yes)
        {
            // The scope spans only the handler call, so scripted answers never reach dialogs shown
            // later. The returned object is already disposed, and callers only read what it
            // recorded, such as Texte and Dateidialoge. The default answer is Yes.
            using (Dialoge b = new Dialoge { Datei = datei, Antwort = antwort })
            {
                Programm.Klick(frame, handler);
                return b;
            }
        }

        /// <summary>
        /// Reads names from the data set itself, whose records are numbered from 1 to Count, to
        /// compare the model with what the list view shows.
        /// </summary>
        static string[] Namen() { return Enumerable.Range(1, Satz.Count).Select(r => Satz.ReadSpecRecord(r).Name).ToArray(); }

        static string[] Liste(Bio_Frame frame)
        {
            // Takes the second column of each row, in the order the view currently shows; the
            // tests compare this column with record names.
            return Programm.Feld<ListView>(frame, "Tabelle_Listensicht").Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray();
        }

        static TextBox Feld(Bio_Frame frame, string name) { return Programm.Feld<TextBox>(frame, name); }

        /// <summary>Die Werte eines Satzes, die Speichern und Öffnen erhalten.</summary>
        static string Werte(Bio_Chip c)
        {
            // Timestamps and birth dates use the sortable "s" pattern, so hour and seconds must
            // survive. The order date uses "d", so only its date part counts. Strip values are
            // sampled at index 8 and index 0.
            return string.Join("|", c.Name, c.Vorname, c.GeburtsDatum.ToString("s"), c.PatID, c.Herkunft, c.AuftragsNummer, c.AuftragsDatum.ToString("d"),
                c.TestKit, c.StreifenZahl, c.ZeitStempel.ToString("s"), c.Invalid, c.GetUwert(8), c.GetGrauwert(8), c.GetKorrGrauwert(8), c.GetHintwert(8), c.GetKlasse(8), c.GetGrauwert(0), c.Comment.Text);
        }

        [Fact]
        public void Neu_legt_eine_Liste_zum_Eintippen_an_und_die_Felder_pruefen_die_Eingaben()
        {
            Bio_Frame frame = Programm.Starten();
            try
            {
                // Neu creates a half-finished set holding one empty record under a Temp file name,
                // and switches to the form view with editable fields.
                Programm.Klick(frame, "Menu_Datei_Neu_Click");
                frame.Refresh();   // die Formularsicht eines Satzes ohne Kit zeichnen

                Assert.Equal(Bio_DataSet.Zustand_Halbfertig, Satz.Zustand);
                Assert.Equal(1, Satz.Count);
                Assert.EndsWith("Temp." + Bio_Frame.Ini.m_DefaultExtension, Satz.CurrentFilename);
                Assert.True(Programm.Feld<bool>(frame, "m_Formularsicht"));
                Assert.Equal("", Feld(frame, "Box_Name").Text);      // die Felder zeigen den neuen Satz
                Assert.False(Feld(frame, "Box_Name").ReadOnly);

                Feld(frame, "Box_Name").Text = "Muster ";
                // The Leave handler trims the name, so "Muster " is stored as "Muster".
                Programm.Rufe(frame, "Box_Name_Leave", frame, EventArgs.Empty);
                Feld(frame, "Box_AuftrNr").Text = "A7";
                // Characters are inserted one at a time through SelectedText to imitate typing.
                // The asserted result shows '<' stored as '(' while '>' stays unchanged.
                foreach (char c in "eilig <pruefen> Probe") Feld(frame, "tbComment").SelectedText = c.ToString();   // getippt
                Feld(frame, "Box_GebDatum").Text = "1980-02-03";
                Programm.Rufe(frame, "Box_GebDatum_Leave", frame, EventArgs.Empty);
                // The form edits the current record directly, so the values are checked on the
                // record object rather than on the text boxes.
                Bio_Chip satz = Satz.GetCurRecord();
                Assert.Equal("Muster", satz.Name);
                Assert.Equal("A7", satz.AuftragsNummer);
                Assert.Equal("eilig (pruefen> Probe", satz.Comment.Text);
                // ein kürzerer Kommentar ersetzt alle Zeilen des längeren, auch mit einem CR am Ende
                Feld(frame, "tbComment").Text = "eins\r\nzwei\r\ndrei";
                Feld(frame, "tbComment").Text = "neu\r";
                // The trailing CR yields a second, empty line; none of the three older lines
                // remain.
                Assert.Equal(new[] { "neu", "" }, satz.Comment.Lines);
                Assert.Equal(new DateTime(1980, 2, 3), satz.GeburtsDatum);

                // ein falsches Geburts- und Auftragsdatum wird nicht übernommen, der Text bleibt als Patienten-ID
                DateTime auftrag = satz.AuftragsDatum;
                // Month 31 cannot be parsed. Leave then resets the birth date to DateTime.MinValue
                // and keeps the raw text as PatID.
                Feld(frame, "Box_GebDatum").Text = "31.31.1980";
                Programm.Rufe(frame, "Box_GebDatum_Leave", frame, EventArgs.Empty);
                // No Leave follows this text, and the order date must still equal the value
                // captured before.
                Feld(frame, "Box_AuftrDatum").Text = "morgen";
                Assert.Equal(DateTime.MinValue, satz.GeburtsDatum);
                Assert.Equal("31.31.1980", satz.PatID);
                Assert.Equal(auftrag, satz.AuftragsDatum);

                // Enter im Auftragsdatum legt den nächsten Satz an
                Programm.Rufe(frame, "Box_AuftrDatum_KeyPress", frame, new KeyPressEventArgs('\r'));
                // Leave after the Enter key must not add a further record: the count stays 2 and
                // the new record is current.
                Programm.Rufe(frame, "Box_AuftrDatum_Leave", frame, EventArgs.Empty);
                Assert.Equal(2, Satz.Count);
                Assert.Equal(2, Satz.GetCurRecordNbr());
            }
            finally { Programm.Beenden(frame); }
        }

        [Fact]
        public void Oeffnen_zeigt_die_Befunde_schreibgeschuetzt_in_der_Listensicht()
        {
            Bio_Frame frame = Starten("Kraus;Nord;B7;1970-05-06;20261201153012;45;8.5", "Adler;Sued;B3;P-17;20261130091500;0;2.5");
            try
            {
                // A file read from disk opens in the list view with every record write-protected,
                // unlike a typed list.
                Assert.Equal(Bio_DataSet.Zustand_Gelesen_von_Datei, Satz.Zustand);
                Assert.True(Programm.Feld<bool>(frame, "m_Listensicht"));
                Assert.Equal(new[] { "Kraus", "Adler" }, Liste(frame));
                Assert.True(Satz.ReadSpecRecord(1).Is_Schreibschutz && Satz.ReadSpecRecord(2).Is_Schreibschutz);
                Assert.Equal(8.5, Satz.ReadSpecRecord(1).GetUwert(8));

                // eine mitten in einem Tag abgeschnittene Datei bricht das Lesen mit einer Meldung ab
                Programm.Klick(frame, "Menu_Datei_Schliessen_Click");
                string xml = Xml("Kraus;Nord;B7;1970-05-06;20261201153012;45;8.5");
                // The cut ends five characters into "<allergen", so the file stops with "<alle"
                // and the reader fails inside a tag.
                File.WriteAllText(Datei("kaputt.xml"), xml.Substring(0, xml.IndexOf("<allergen") + 5));
                Dialoge d = Menue(frame, "Menu_Datei_Oeffnen_Click", "kaputt.xml");
                // The error appears as a message box that Dialoge recorded, and the failed read
                // leaves no data set open.
                Assert.Contains(d.Texte, t => t.Contains("Error Reading XML"));
                Assert.False(Satz.DataSetExists());
            }
            finally { Programm.Beenden(frame); }
        }

        [Fact]
        public void Speichern_als_bio_und_xml_liest_dieselben_Saetze_und_Werte_zurueck()
        {
            // Zeitstempel am Nachmittag: das XML-Format muss die Stunde 15 behalten
            Bio_Frame frame = Starten("Kraus;Nord;B7;1970-05-06;20261201153012;45;8.5", "Adler;Sued;B3;P-17;20261130091500;0;2.5");
            try
            {
                // Captures the two records in Werte form before any save; this string is the
                // reference for both formats.
                string vorher = string.Join("\n", Enumerable.Range(1, 2).Select(r => Werte(Satz.ReadSpecRecord(r))));
                Assert.Equal(15, Satz.ReadSpecRecord(1).ZeitStempel.Hour);
                // Each pass saves under a new name, closes, reopens and compares. After the loop,
                // kopie.xml is the file last opened, which the plain Speichern below writes to.
                foreach (string name in new[] { "kopie.bio", "kopie.xml" })
                {
                    Menue(frame, "Menu_Datei_SpeichernUnter_Click", name);
                    Programm.Klick(frame, "Menu_Datei_Schliessen_Click");
                    // Closing right after a save leaves no set open.
                    Assert.False(Satz.DataSetExists());
                    Menue(frame, "Menu_Datei_Oeffnen_Click", name);
                    Assert.Equal(vorher, string.Join("\n", Enumerable.Range(1, Satz.Count).Select(r => Werte(Satz.ReadSpecRecord(r)))));
                }

                // Speichern schreibt in die geöffnete Datei
                Satz.ReadSpecRecord(2).SetHerkunft("West");
                Programm.Klick(frame, "Menu_Datei_Speichern_Click");
                Programm.Klick(frame, "Menu_Datei_Schliessen_Click");
                Menue(frame, "Menu_Datei_Oeffnen_Click", "kopie.xml");
                Assert.Equal("West", Satz.ReadSpecRecord(2).Herkunft);

                // scheitert das Speichern beim Schließen, bleibt der geänderte Satz offen
                Satz.ReadSpecRecord(2).SetHerkunft("Ost");
                // SetHerkunft bypasses the form, so the modified flag is set by hand to make
                // Schliessen offer to save.
                Satz.m_modified = true;
                File.Delete(Datei("kopie.xml"));
                // A directory at the file's path makes the write fail.
                Directory.CreateDirectory(Datei("kopie.xml"));
                // The default Yes answer saves to the open name, so no file name is needed. The
                // failure shows "Error Writing File", and the close stops with the edit still in
                // place.
                Dialoge d = Menue(frame, "Menu_Datei_Schliessen_Click", null);
                Assert.Contains(d.Texte, t => t.Contains("Error Writing File"));
                Assert.Equal("Ost", Satz.ReadSpecRecord(2).Herkunft);
            }
            finally { Programm.Beenden(frame); }
        }

        [Fact]
        public void Anfuegen_setzt_die_Saetze_einer_zweiten_Datei_vor_die_offene_Liste()
        {
            Bio_Frame frame = Starten("Berg;Nord;B1;1960-01-01;20261201100000;0;1.5", "Cohn;Nord;B2;1975-01-01;20261201100500;0;2.5");
            try
            {
                // Saves the two records in the program's own .bio format, which the next lines
                // edit as UTF-16 text with tab-separated fields.
                Menue(frame, "Menu_Datei_SpeichernUnter_Click", "zwei.bio");
                Programm.Klick(frame, "Menu_Datei_Schliessen_Click");
                // ein dritter Satz mit einem Kit außerhalb der Kittabelle wird nicht angefügt
                string[] zeilen = File.ReadAllLines(Datei("zwei.bio"), Encoding.Unicode);
                // The first record line is copied and changed: field 3 becomes the name Dorn, and
                // field 9 gets 999, which the test uses as a kit number outside the kit table.
                string[] felder = zeilen[0].Split('\t');
                felder[3] = "Dorn";
                felder[9] = "999";
                // The changed copy goes before all original lines, so the file now holds three
                // records.
                File.WriteAllLines(Datei("zwei.bio"), new[] { string.Join("\t", felder) }.Concat(zeilen), Encoding.Unicode);
                File.WriteAllText(Datei("eins.xml"), Xml("Adam;Sued;A1;1990-01-01;20261130080000;0;3.5"));
                Menue(frame, "Menu_Datei_Oeffnen_Click", "eins.xml");

                // The appended records go in front of the open one and the Dorn record is dropped.
                // Model and view both give Berg, Cohn, Adam, and appending marks the set modified.
                Menue(frame, "Menu_Datei_Anfuegen_Click", "zwei.bio");
                Assert.Equal(new[] { "Berg", "Cohn", "Adam" }, Namen());
                Assert.Equal(new[] { "Berg", "Cohn", "Adam" }, Liste(frame));
                Assert.Equal(2.5, Satz.ReadSpecRecord(2).GetUwert(8));
                Assert.True(Satz.m_modified);
            }
            finally { Programm.Beenden(frame); }
        }

        [Fact]
        public void Schliessen_fragt_nach_dem_Speichern_und_eine_getippte_Liste_wird_unter_neuem_Namen_gespeichert()
        {
            Bio_Frame frame = Programm.Starten();
            try
            {
                Programm.Klick(frame, "Menu_Datei_Neu_Click");
                Feld(frame, "Box_Name").Text = "Muster";
                Feld(frame, "Box_AuftrNr").Text = "A7";

                // Cancel in the save question keeps the typed list open; the recorded text shows
                // the question was asked.
                Dialoge b = Menue(frame, "Menu_Datei_Schliessen_Click", null, DialogResult.Cancel);
                Assert.Contains(b.Texte, m => m.Contains("save"));
                Assert.True(Satz.DataSetExists());

                // Ja: der Temp-Name lässt nach einem neuen Namen fragen
                b = Menue(frame, "Menu_Datei_Schliessen_Click", "liste.bio");
                Assert.Equal(1, b.Dateidialoge);
                Assert.False(Satz.DataSetExists());

                Menue(frame, "Menu_Datei_Oeffnen_Click", "liste.bio");
                // A saved typed list reopens as half-finished, not as read from file, so it stays
                // editable.
                Assert.Equal(Bio_DataSet.Zustand_Halbfertig, Satz.Zustand);
                Assert.Equal(new[] { "Muster" }, Namen());
                Assert.Equal("A7", Satz.ReadSpecRecord(1).AuftragsNummer);

                // dieselbe Liste, von einer Programmversion 3.3 mit alter Kitnummerierung geschrieben
                Programm.Klick(frame, "Menu_Datei_Schliessen_Click");
                string datei = Datei("liste.bio");
                // Every run from a V up to the next tab is replaced with V3.3.01 and written back
                // in UTF-16; the record must still load with the same name.
                File.WriteAllText(datei, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(datei, Encoding.Unicode), "V[^\t]*\t", "V3.3.01\t"), Encoding.Unicode);
                Menue(frame, "Menu_Datei_Oeffnen_Click", "liste.bio");
                Assert.Equal(new[] { "Muster" }, Namen());
            }
            finally { Programm.Beenden(frame); }
        }

        /// <summary>Löscht die gemerkten Fenstermaße, wie vor dem ersten Start.</summary>
        static void FensterVergessen()
        {
            // CreateSubKey opens the key or creates it, and DeleteValue with false ignores values
            // that are already missing, so this also works when nothing was stored yet.
            using (var schluessel = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\" + Bio_Frame.Ini.RegSubkey + "\\Dalnerel"))
                foreach (string wert in new[] { "Fullscreen", "Window_Width", "Window_Height", "Window_Left", "Window_Top" })
                    schluessel.DeleteValue(wert, false);
        }

        [Fact]
        public void Beenden_merkt_die_Fenstermasse_fuer_den_naechsten_Start()
        {
            // Clearing first makes the stored values come only from this test's Beenden.
            FensterVergessen();
            Bio_Frame frame = Programm.Starten();
            try
            {
                // Beenden must record exactly these bounds together with a non-fullscreen flag.
                frame.WindowState = FormWindowState.Normal;
                frame.Bounds = new Rectangle(120, 90, 900, 600);
                Programm.Klick(frame, "Menu_Datei_Beenden_Click");
                // N marks the window as not full screen.
                Assert.Equal("N", Bio_Frame.rkDalnerel.GetValue("Fullscreen"));

                // The second start reads the stored values back and restores both state and
                // bounds.
                frame = Programm.Starten();
                Assert.Equal(FormWindowState.Normal, frame.WindowState);
                Assert.Equal(new Rectangle(120, 90, 900, 600), frame.Bounds);
            }
            finally
            {
                Programm.Beenden(frame);
                // Clearing again keeps later tests from starting with these window bounds.
                FensterVergessen();
            }
        }

        [Fact]
        public void Import_von_Datei_fuellt_Saetze_aus_einer_Patientenliste()
        {
            Bio_Frame frame = Programm.Starten();
            try
            {
                // Each line holds order number, first name and name, separated by tabs; the import
                // makes one record per line, in file order.
                File.WriteAllText(Datei("patienten.txt"), "A200\tErika\tMuster\r\nA201\tHans\tBeispiel\r\n");
                Menue(frame, "vonDateiToolStripMenuItem_Click", "patienten.txt");

                Assert.Equal(new[] { "Muster", "Beispiel" }, Liste(frame));
                Assert.Equal("Hans", Satz.ReadSpecRecord(2).Vorname);
                Assert.Equal("A201", Satz.ReadSpecRecord(2).AuftragsNummer);
                // The set takes the list's base name with the .bio extension, so the text file
                // stays apart from the saved set.
                Assert.EndsWith("patienten.bio", Satz.CurrentFilename);   // Speichern überschreibt die Liste nicht
            }
            finally { Programm.Beenden(frame); }
        }

        [Fact]
        public void Loeschen_nimmt_den_aktuellen_Satz_aus_Liste_und_Formular()
        {
            Bio_Frame frame = Starten("Adam;A;A1;1990-01-01;20261201100000;0;1.5", "Berg;B;A2;1960-01-01;20261201100000;0;1.5", "Cohn;C;A3;1975-01-01;20261201100000;0;1.5");
            try
            {
                // Selecting the second row makes Berg current, so deleting in the list view
                // removes Berg.
                Programm.Feld<ListView>(frame, "Tabelle_Listensicht").Items[1].Selected = true;
                Programm.Klick(frame, "Menu_Datensatz_Loeschen_Click");
                Assert.Equal(new[] { "Adam", "Cohn" }, Liste(frame));

                // In the form view the current record is Cohn, the last one; after it is deleted
                // the form shows Adam.
                Programm.Klick(frame, "Menu_Ansicht_Formularsicht_Click");
                Programm.Klick(frame, "Menu_Datensatz_Loeschen_Click");   // der letzte Satz
                Assert.Equal(new[] { "Adam" }, Namen());
                Assert.Equal("Adam", Feld(frame, "Box_Name").Text);

                // der einzige Satz, dann Abbrechen beim Schließen: die leere Liste bleibt offen, ohne Formular
                using (new Dialoge { Antwort = DialogResult.Cancel })
                    Programm.Klick(frame, "Menu_Datensatz_Loeschen_Click");
                Assert.True(Satz.DataSetExists());
                Assert.Equal(0, Satz.Count);
                Assert.False(Programm.Feld<bool>(frame, "m_Formularsicht"));
                // Leaving the name box with no record must not throw.
                Programm.Rufe(frame, "Box_Name_Leave", frame, EventArgs.Empty);
            }
            finally { Programm.Beenden(frame); }
        }

        [Fact]
        public void Schreibschutz_aufheben_gibt_die_Formularfelder_frei()
        {
            Bio_Frame frame = Starten("Adam;A;A1;1990-01-01;20261201100000;0;1.5");
            try
            {
                // A record opened from a file shows read-only fields in the form view.
                Programm.Klick(frame, "Menu_Ansicht_Formularsicht_Click");
                Assert.True(Feld(frame, "Box_Name").ReadOnly);
                // Lifting the write protection makes name and order date editable, and edits go
                // straight into the current record.
                Programm.Klick(frame, "Menu_Datensatz_SchreibschutzAufheben_Click");
                Assert.False(Feld(frame, "Box_Name").ReadOnly);
                Assert.False(Feld(frame, "Box_AuftrDatum").ReadOnly);
                Feld(frame, "Box_Herkunft").Text = "Neu";
                Assert.Equal("Neu", Satz.GetCurRecord().Herkunft);
            }
            finally { Programm.Beenden(frame); }
        }

        [Fact]
        public void Ansicht_blaettert_mit_Menue_und_Symbolen_satzweise_und_seitenweise()
        {
            // Fourteen records, P01 to P14, are more than one page, which makes both page items
            // available.
            Bio_Frame frame = Starten(Enumerable.Range(1, 14).Select(i => string.Format("P{0:D2};A;A{0};1990-01-01;20261201100000;0;1.5", i)).ToArray());
            try
            {
                Assert.True(Programm.Feld<ToolStripMenuItem>(frame, "Menu_Ansicht_Seite_Vor").Available);
                Assert.True(Programm.Feld<ToolStripMenuItem>(frame, "Menu_Ansicht_SeiteZurueck").Available);
                Programm.Klick(frame, "Menu_Ansicht_Formularsicht_Click");
                // Each step names a handler and the record expected afterwards, and each step
                // starts where the previous one ended. Page moves jump by twelve and stop at the
                // ends: 1 goes to 13, 13 goes to 14, and 14 goes back to 2. Moving forward at 14
                // stays at 14.
                var schritte = new[] {
                    Tuple.Create("Menu_Ansicht_NaechsterSatz_Click", 2), Tuple.Create("Menu_Icon_zurueck_Click", 1),
                    Tuple.Create("Menu_Ansicht_Seite_Vor_Click", 13), Tuple.Create("Menu_Ansicht_Seite_Vor_Click", 14),
                    Tuple.Create("Menu_Icon_vor_Click", 14), Tuple.Create("Menu_Ansicht_SeiteZurueck_Click", 2),
                    Tuple.Create("Menu_Icon_vor_Click", 3), Tuple.Create("Menu_Icon_last_Click", 14), Tuple.Create("Menu_Ansicht_VorigerSatz_Click", 13),
                    Tuple.Create("Menu_Icon_first_Click", 1), Tuple.Create("Menu_Ansicht_LetzterSatz_Click", 14),
                    Tuple.Create("Menu_Ansicht_ErsterSatz_Click", 1) };
                foreach (var s in schritte)
                {
                    Programm.Klick(frame, s.Item1);
                    Assert.Equal(string.Format("P{0:D2}", s.Item2), Feld(frame, "Box_Name").Text);
                }
                // Switching back to the list view shows all fourteen records.
                Programm.Klick(frame, "Menu_Ansicht_Listensicht_Click");
                Assert.True(Programm.Feld<bool>(frame, "m_Listensicht"));
                Assert.Equal(14, Liste(frame).Length);
            }
            finally { Programm.Beenden(frame); }
        }

        [Fact]
        public void Listensicht_sortiert_per_Spaltenklick_und_oeffnet_per_Doppelklick_das_Formular()
        {
            Bio_Frame frame = Starten("Berg;C;A2;1960-01-01;20261201100000;0;1.5", "Adam;A;A3;1990-01-01;20261201100000;0;1.5", "Cohn;B;A1;1975-01-01;20261201100000;0;1.5");
            try
            {
                ListView liste = Programm.Feld<ListView>(frame, "Tabelle_Listensicht");
                // Column 1 holds the names. The first click sorts descending, and a second click
                // on the same column sorts ascending.
                Programm.Rufe(frame, "Tabelle_Listensicht_ColumnClick", liste, new ColumnClickEventArgs(1));
                Assert.Equal(new[] { "Cohn", "Berg", "Adam" }, Liste(frame));   // erster Klick: absteigend
                Programm.Rufe(frame, "Tabelle_Listensicht_ColumnClick", liste, new ColumnClickEventArgs(1));
                Assert.Equal(new[] { "Adam", "Berg", "Cohn" }, Liste(frame));
                // A click on another column, Herkunft, starts descending again: C, B, A.
                Programm.Rufe(frame, "Tabelle_Listensicht_ColumnClick", liste, new ColumnClickEventArgs(5));
                Assert.Equal(new[] { "Berg", "Cohn", "Adam" }, Liste(frame));   // Herkunft C, B, A

                liste.Items[2].Selected = true;
                // A double click opens the form for the selected row, here Adam in the third row.
                Programm.Rufe(frame, "Tabelle_Listensicht_MouseDoubleClick", liste, new MouseEventArgs(MouseButtons.Left, 2, 5, 5, 0));
                Assert.True(Programm.Feld<bool>(frame, "m_Formularsicht"));
                Assert.Equal("Adam", Feld(frame, "Box_Name").Text);

                // eine Taste in der Listensicht zeigt den gewählten Satz; das Verlassen des Namens ändert ihn nicht
                Programm.Klick(frame, "Menu_Ansicht_Listensicht_Click");
                liste.Items[0].Selected = true;
                // Any key shows the selected first row, Berg, in the form fields.
                Programm.Rufe(frame, "Tabelle_Listensicht_KeyPress", liste, new KeyPressEventArgs('x'));
                Assert.Equal("Berg", Feld(frame, "Box_Name").Text);
                Programm.Rufe(frame, "Box_Name_Leave", frame, EventArgs.Empty);
                Assert.Equal("Berg", Satz.GetCurRecord().Name);
            }
            finally { Programm.Beenden(frame); }
        }

        [Fact]
        public void Sortieren_ordnet_nach_allen_sieben_Menuepunkten()
        {
            // Berg: Herkunft C, A2, 1960, 10:00, Qualität 150; Adam: B, A3, 1990, 15:00, 0; Cohn: A, A1, 1975, 9:00, 40
            Bio_Frame frame = Starten("Berg;C;A2;1960-01-01;20261201100000;150;1.5", "Adam;B;A3;1990-01-01;20261201150000;0;1.5", "Cohn;A;A1;1975-01-01;20261201090000;40;1.5");
            try
            {
                // Quality sorts ascending (0, 40, 150), scan time both ways (9:00, 10:00, 15:00),
                // and origin, name, order number and birth date ascending. Each sort starts from
                // the order the previous one left.
                var sortierungen = new[] {
                    Tuple.Create("Menu_Sortieren_NachQualitaet_Click", "Adam Cohn Berg"),
                    Tuple.Create("MenuSortieren_NachScanZeitAufsteigend_Click", "Cohn Berg Adam"),
                    Tuple.Create("MenuSortierenNachScanZeitAbsteigend_Click", "Adam Berg Cohn"),
                    Tuple.Create("Menu_Sortieren_NachHerkunft_Click", "Cohn Adam Berg"),
                    Tuple.Create("Menu_Sortieren_NachNamen_Click", "Adam Berg Cohn"),
                    Tuple.Create("Menu_Sortieren_NachAuftrNummer_Click", "Cohn Berg Adam"),
                    Tuple.Create("Menu_Sortieren_NachGebDat_Click", "Berg Cohn Adam") };
                foreach (var s in sortierungen)
                {
                    Programm.Klick(frame, s.Item1);
                    Assert.Equal(s.Item2, string.Join(" ", Liste(frame)));
                }
            }
            finally { Programm.Beenden(frame); }
        }
    }
}
