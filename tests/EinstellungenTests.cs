/*
 * Checks the settings and expert menus: each test starts the program, triggers a handler, and
 * checks registry values, menu states or what the next start reads. Modal dialogs are answered by
 * Bediene, whose timer fires inside the modal loop that the handler runs. Alt is held through
 * AltTaste, which posts an X key event so Control.ModifierKeys reports it. Several handlers close
 * the program, so tests restart it and check IsDisposed before Beenden. Finally blocks remove the
 * registry values, ini edits and global flags a test changed, so the next test starts from
 * defaults.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

namespace Dalnerel.Tests
{
    /// <summary>
    /// Bedient das nächste modale Fenster vom Typ T einmal, während der Menühandler es modal zeigt.
    /// </summary>
    sealed class Bediene<T> : IDisposable where T : Form
    {
        /// <summary>
        /// A Windows Forms timer ticks on the UI thread, so it keeps firing while a modal dialog
        /// runs its message loop; 200 ms gives the dialog time to appear.
        /// </summary>
        readonly Timer timer = new Timer { Interval = 200 };

        /// <summary>
        /// Must be created before the click that shows the dialog, because the handler blocks until
        /// the dialog closes.
        /// </summary>
        public Bediene(Action<T> aktion)
        {
            timer.Tick += delegate
            {
                // Only a visible modal form of the type counts, so the main window and hidden
                // forms are skipped; with T as Form, the first such form found is taken.
                T f = Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible && x.Modal);
                if (f == null) return;
                // Stopping before the action makes it run only once, even if it takes longer than
                // a tick or opens further dialogs.
                timer.Stop();
                aktion(f);
            };
            timer.Start();
        }

        /// <summary>
        /// Stops the timer even when no dialog appeared, so a leftover action cannot hit a later
        /// test's dialog.
        /// </summary>
        public void Dispose() { timer.Stop(); timer.Dispose(); }
    }

    /// <summary>
    /// Die Alt-Taste als X-Tastenereignis an ein Fenster. Mono führt daraus den Tastenzustand, den
    /// Control.ModifierKeys liefert, wie bei einer echten Taste.
    /// </summary>
    static class AltTaste
    {
        [DllImport("libX11")] static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11")] static extern int XCloseDisplay(IntPtr d);
        [DllImport("libX11")] static extern byte XKeysymToKeycode(IntPtr d, IntPtr keysym);
        [DllImport("libX11")] static extern int XSendEvent(IntPtr d, IntPtr w, bool weiter, IntPtr maske, byte[] ereignis);
        [DllImport("libX11")] static extern int XFlush(IntPtr d);

        public static void Senden(Control fenster, bool gedrueckt)
        {
            // Opens a separate display connection just for sending this event and closes it at the
            // end.
            IntPtr d = XOpenDisplay(IntPtr.Zero);
            // XKeyEvent (64 Bit): type 0, display 24, window 32, state 80, keycode 84, same_screen 88
            byte[] e = new byte[192];
            // The event type at offset 0 differs for press and release.
            BitConverter.GetBytes(gedrueckt ? 2 : 3).CopyTo(e, 0);
            BitConverter.GetBytes(d.ToInt64()).CopyTo(e, 24);
            BitConverter.GetBytes(fenster.Handle.ToInt64()).CopyTo(e, 32);
            // The state field is 0 on press and 8 on release; it is the modifier state the event
            // carries.
            BitConverter.GetBytes(gedrueckt ? 0 : 8).CopyTo(e, 80);
            // The keycode is looked up from the keysym on this display rather than fixed, since
            // keycodes depend on the keyboard mapping.
            BitConverter.GetBytes((int)XKeysymToKeycode(d, (IntPtr)0xffe9)).CopyTo(e, 84);
            BitConverter.GetBytes(1).CopyTo(e, 88);
            // Propagation is on, and the event mask differs for press and release.
            XSendEvent(d, fenster.Handle, true, (IntPtr)(gedrueckt ? 1 : 2), e);
            XFlush(d);
            XCloseDisplay(d);
            // Pumps messages for about 250 ms, so the window handles the event before the caller
            // goes on.
            for (int i = 0; i < 5; i++) { System.Threading.Thread.Sleep(50); Application.DoEvents(); }
        }
    }

    public class EinstellungenTests
    {
        // Werte, die das Beenden des Programms für den nächsten Start merkt
        static readonly string[] Fensterwerte = { "Fullscreen", "Window_Width", "Window_Height", "Window_Left", "Window_Top" };

        static void Entferne(params string[] namen)
        {
            // Window values are always removed too, because ending the program in these tests
            // stores them; DeleteValue with false ignores missing ones.
            foreach (string n in namen.Concat(Fensterwerte)) Bio_Frame.Ini.rkDalnerel.DeleteValue(n, false);
        }

        static string DebugText(Bio_Frame frame)
        {
            // Reads the text box inside the debug form that the frame holds in debugForm.
            return Programm.Feld<RichTextBox>(Programm.Feld<DebugInformation>(frame, "debugForm"), "rtbDebugInformation").Text;
        }

        [Fact]
        public void Customize_Aenderung_beendet_das_Programm_und_gilt_beim_naechsten_Start()
        {
            Bio_Frame frame = Programm.Starten();
            try
            {
                // The action picks the language ending in EUR, sets the doctor and the fifth
                // address line, and then confirms.
                using (new Bediene<Customize>(f =>
                {
                    ComboBox sprache = Programm.Feld<ComboBox>(f, "cbSprache");
                    sprache.SelectedItem = sprache.Items.Cast<string>().Single(s => s.EndsWith("EUR"));
                    Programm.Feld<TextBox>(f, "tbArzt").Text = "Dr. Probe";
                    Programm.Feld<TextBox[]>(f, "tbAdresse")[4].Text = "Probeweg 5";
                    Programm.Feld<Button>(f, "btOK").PerformClick();
                }))
                    Programm.Klick(frame, "Menu_Customize_StartCustomize_Click");
                Assert.True(frame.IsDisposed);

                frame = Programm.Starten();
                // The new start reads the values back; the address line at index 4 is stored as
                // Adresse4.
                Assert.Equal("EUR", Bio_Frame.Ini.m_Sprache);
                Assert.Equal("Dr. Probe", Bio_Frame.Ini.m_Arzt);
                Assert.Equal("Probeweg 5", Bio_Frame.Ini.m_Adresse[4]);
                // nur die EuroBio-Sprache zeigt den PDF-Export nach 6 Klassen
                Assert.True(Programm.Feld<ToolStripMenuItem>(frame, "mnuPDFEuroBioClasse6").Available);
            }
            finally
            {
                // Removes the values the dialog stored, before a possible Beenden.
                Entferne("Sprache", "Arzt", "Adresse4");
                if (!frame.IsDisposed) Programm.Beenden(frame);
            }
        }

        [Fact]
        public void Customize_ohne_Aenderung_schreibt_nichts_und_laesst_das_Programm_laufen()
        {
            Bio_Frame frame = Programm.Starten();
            try
            {
                // Confirming without changes leaves the program running and stores none of these
                // values, not even the logo and address graphic paths.
                using (new Bediene<Customize>(f => Programm.Feld<Button>(f, "btOK").PerformClick()))
                    Programm.Klick(frame, "Menu_Customize_StartCustomize_Click");
                Assert.False(frame.IsDisposed);
                // auch Logo und Adressgrafik, die der Dialog mit aufgelöstem Pfad zeigt, bleiben ungeschrieben
                foreach (string n in new[] { "Sprache", "Arzt", "Adresse0", "Adresse4", "AdrGrafik", "LogoFile" })
                    Assert.Null(Bio_Frame.Ini.rkDalnerel.GetValue(n));
            }
            finally { if (!frame.IsDisposed) Programm.Beenden(frame); }
        }

        [Fact]
        public void UseDASAssay_entscheidet_ob_der_DAS_Assay_das_gelesene_Kit_ersetzt()
        {
            Bio_Frame frame = Programm.Starten();
            try
            {
                // A strip whose OCR kit ID is 05 but whose DAS assay name belongs to kit 0. With
                // the override on, the DAS assay decides and TestKit becomes 0.
                Bio_Chip streifen = new Bio_Chip();
                streifen.OCRKitID = "05";
                streifen.SetDAS_AssayName("INH33 IgE");         // DAS_short von Kit 0
                streifen.SetTestfromColor("APEX48", Bio_Frame.DASOverwriteAssayType);
                Assert.Equal(0, streifen.TestKit);

                // Toggling unchecks the item and stores "False"; the same strip then takes kit 5
                // from its OCR ID.
                Programm.Klick(frame, "Menu_Customize_UseDASAssay_Click");
                Assert.False(Programm.Feld<ToolStripMenuItem>(frame, "Menu_Customize_UseDASAssay").Checked);
                Assert.Equal("False", Bio_Frame.Ini.rkDalnerel.GetValue("DASOverwrite"));
                streifen.SetTestfromColor("APEX48", Bio_Frame.DASOverwriteAssayType);
                Assert.Equal(5, streifen.TestKit);

                // A second toggle turns the override back on.
                Programm.Klick(frame, "Menu_Customize_UseDASAssay_Click");
                Assert.True(Bio_Frame.DASOverwriteAssayType);
            }
            finally { Programm.Beenden(frame); }
        }

        [Fact]
        public void Systemcheck_erzwingt_Kit21_und_eine_Systemcheck_Datei_schaltet_ihn_ein()
        {
            Bio_Frame frame = Programm.Starten();
            ToolStripMenuItem systemcheck = Programm.Feld<ToolStripMenuItem>(frame, "Menu_Customize_PerformSystemcheck");
            try
            {
                // With the system check on, an OCR ID of 01 still yields kit 21, and kit 21 shares
                // allergen 10 with kit 26. Switching the check off gives kit 1 and undoes that
                // match.
                Programm.Klick(frame, "Menu_Customize_PerformSystemcheck_Click");
                Assert.True(systemcheck.Checked);
                Bio_Chip streifen = new Bio_Chip();
                streifen.OCRKitID = "01";
                streifen.SetTestfromColor("Scanner", true);
                Assert.Equal(21, streifen.TestKit);
                Assert.Equal(Bio_Frame.Ini.m_Kits[26].Allergen[10], Bio_Frame.Ini.m_Kits[21].Allergen[10]);

                Programm.Klick(frame, "Menu_Customize_PerformSystemcheck_Click");
                Assert.False(systemcheck.Checked);
                streifen.SetTestfromColor("Scanner", true);
                Assert.Equal(1, streifen.TestKit);
                Assert.NotEqual(Bio_Frame.Ini.m_Kits[26].Allergen[10], Bio_Frame.Ini.m_Kits[21].Allergen[10]);

                // Öffnen: die Herkunft des ersten Satzes schaltet den Systemcheck
                foreach (string herkunft in new[] { "Systemcheck", "Praxis" })
                {
                    // Path.Combine builds the path here, in the same Datenbanken folder that Datei
                    // uses in the other tests.
                    string datei = Path.Combine(Bio_Frame.Ini.FileRoot + "Datenbanken", herkunft + ".xml");
                    // A minimal export with only a name and an origin; the origin alone decides
                    // the system check.
                    File.WriteAllText(datei, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<dalnerel_image_software_export>\n<patient ID=\"\"><name>Muster</name><from>"
                        + herkunft + "</from></patient>\n</dalnerel_image_software_export>\n");
                    // Here the real file dialog appears, so Bediene fills it in; any visible modal
                    // form counts.
                    using (new Bediene<Form>(f =>
                    {
                        // Monos Dateidialog: Name eintragen, Öffnen drücken
                        var alle = Dialoge.Alle(f).ToList();
                        // The file name box is taken as the first plain ComboBox in DropDown
                        // style, so subclasses are excluded.
                        alle.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = datei;
                        alle.OfType<Button>().First(b => b.Text == "Open").PerformClick();
                    }))
                        Programm.Klick(frame, "Menu_Datei_Oeffnen_Click");
                    // Origin Systemcheck switches the check on and sets b_KalibIndex1 to 21; any
                    // other origin leaves the check off, with 9999.
                    Assert.Equal(herkunft == "Systemcheck", systemcheck.Checked);
                    Assert.Equal(herkunft == "Systemcheck" ? 21 : 9999, Globals.b_KalibIndex1);
                    Programm.Klick(frame, "Menu_Datei_Schliessen_Click");
                }
            }
            finally { frame.disableSystemcheck(); Programm.Beenden(frame); }
        }

        [Fact]
        public void About_mit_Alt_geschlossen_zeigt_das_Expertenmenue()
        {
            Bio_Frame frame = Programm.Starten();
            ToolStripMenuItem expert = Programm.Feld<ToolStripMenuItem>(frame, "mnuExpert");
            try
            {
                // Closing About without Alt leaves the expert menu hidden.
                using (new Bediene<About>(f => Programm.Feld<Button>(f, "btClose").PerformClick()))
                    Programm.Klick(frame, "aboutDalnerelToolStripMenuItem_Click");
                Assert.False(expert.Available);

                using (new Bediene<About>(f =>
                {
                    // Alt is pressed on the About window and the close happens while it is held.
                    // The release goes to the main window, which is active again by then.
                    AltTaste.Senden(f, true);
                    Programm.Feld<Button>(f, "btClose").PerformClick();
                    AltTaste.Senden(frame, false);
                }))
                    Programm.Klick(frame, "aboutDalnerelToolStripMenuItem_Click");
                Assert.True(expert.Available);
                // Confirms the release was processed, so no modifier stays held for later tests.
                Assert.Equal(Keys.None, Control.ModifierKeys);
            }
            finally { Programm.Beenden(frame); }
        }

        [Fact]
        public void LatestChanges_zeigt_die_Aenderungen()
        {
            Bio_Frame frame = Programm.Starten();
            try
            {
                using (Dialoge d = new Dialoge())
                {
                    // The change list appears as a message box that Dialoge records.
                    Programm.Klick(frame, "tsmLatestChanges_Click");
                    Assert.Contains(d.Texte, t => t.Contains("These changes, modifications, or additions have been applied"));
                }
            }
            finally { Programm.Beenden(frame); }
        }

        [Fact]
        public void Testversion_gilt_nach_Aktivieren_beim_naechsten_Start_und_nach_Deaktivieren_nicht_mehr()
        {
            Bio_Frame frame = Programm.Starten();
            try
            {
                Assert.False(Bio_Frame.Ini.m_Testversion);
                // Activating stores the flag and closes the program; the Ini value changes only on
                // the next start.
                Programm.Klick(frame, "mnuActivateTestversion_Click");
                Assert.True(frame.IsDisposed);
                Assert.False(Bio_Frame.Ini.m_Testversion);       // erst der nächste Start liest den Wert

                frame = Programm.Starten();
                Assert.True(Bio_Frame.Ini.m_Testversion);
                // The test version shows as a suffix in the title and as a checked status item.
                Assert.EndsWith(" Testversion", frame.Text);
                Assert.True(Programm.Feld<ToolStripMenuItem>(frame, "mnuStatusTestversion").Checked);

                // After deactivating, a new start reads the flag as off.
                Programm.Klick(frame, "mnuDeactivateTestversion_Click");
                frame = Programm.Starten();
                Assert.False(Bio_Frame.Ini.m_Testversion);
                Assert.False(Programm.Feld<ToolStripMenuItem>(frame, "mnuStatusTestversion").Checked);
            }
            finally
            {
                Entferne("Testversion");
                if (!frame.IsDisposed) Programm.Beenden(frame);
            }
        }

        [Fact]
        public void Bildladen_erlauben_zeigt_die_Bildimporte_und_die_Warnfarbe()
        {
            Bio_Frame frame = Programm.Starten();
            ToolStripMenuItem archiv = Programm.Feld<ToolStripMenuItem>(frame, "mnFileOpenArchive");
            try
            {
                // The archive import stays hidden until loading images is allowed.
                Assert.False(archiv.Available);
                // Each click toggles the global flag, shows or hides the archive and DAS48 expert
                // items, and colors the version label red while the flag is on.
                Programm.Feld<ToolStripMenuItem>(frame, "mnuAllowImageLoad").PerformClick();
                Assert.True(Globals.allowLoadingOfImagesInUserVersion);
                Assert.True(archiv.Available);
                Assert.True(Programm.Feld<ToolStripMenuItem>(frame, "mnFileDAS48Expert").Available);
                Assert.Equal(Color.Red, Programm.Feld<Label>(frame, "lblVersion").ForeColor);

                Programm.Feld<ToolStripMenuItem>(frame, "mnuAllowImageLoad").PerformClick();
                Assert.False(archiv.Available);
                Assert.NotEqual(Color.Red, Programm.Feld<Label>(frame, "lblVersion").ForeColor);
            }
            finally { Globals.allowLoadingOfImagesInUserVersion = false; Programm.Beenden(frame); }
        }

        [Fact]
        public void Debugfenster_listet_was_der_Einstellungsdatei_fehlt_und_kommt_nach_Schliessen_wieder()
        {
            Bio_Frame frame = Programm.Starten();
            try
            {
                // The debug window has to be open for the ini check to write into it; the
                // installed file passes the check.
                Programm.Klick(frame, "mnuShowDebugInformation_Click");
                Programm.Klick(frame, "checkINIfileToolStripMenuItem_Click");
                Assert.Contains("No problems found.", DebugText(frame));

                // der Datei fehlt ein Menütext der EuroBio-Sprache
                string ini = Path.Combine(Programm.Ordner, "Dalnerel.ini");
                // Drops every line equal to "3=&New" after the EUR command section header, then
                // reloads the ini.
                string[] zeilen = File.ReadAllLines(ini);
                int eur = Array.IndexOf(zeilen, "[EUR.Kommandos]");
                File.WriteAllLines(ini, zeilen.Where((z, i) => !(i > eur && z == "3=&New")));
                Bio_Frame.Ini.Initialize();

                // After the debug form is closed, choosing the item again must show it again.
                Programm.Feld<DebugInformation>(frame, "debugForm").Close();
                Programm.Klick(frame, "mnuShowDebugInformation_Click");
                Assert.True(Programm.Feld<DebugInformation>(frame, "debugForm").Visible);
                Programm.Klick(frame, "checkINIfileToolStripMenuItem_Click");
                Assert.Contains("[EUR.Kommandos] 3 is missing.", DebugText(frame));
                // Exactly one missing entry is reported.
                Assert.Contains("1 problem(s) found.", DebugText(frame));

                // Sprachprüfung aus der Auswahl im Expertenmenü: nur die gewählte Sprache
                ToolStripComboBox sprache = Programm.Feld<ToolStripComboBox>(frame, "mnuCheckIniLanguageDepending");
                // Choosing a language in the combo box runs the check for that language only;
                // DoEvents lets the selection handler run before the text is read.
                sprache.SelectedIndex = sprache.Items.Cast<string>().ToList().FindIndex(s => s.EndsWith("en-"));
                Application.DoEvents();
                Assert.Contains("Language en-: no problems found.", DebugText(frame));
                sprache.SelectedIndex = sprache.Items.Cast<string>().ToList().FindIndex(s => s.EndsWith("EUR"));
                Application.DoEvents();
                Assert.Contains("[EUR.Kommandos] 3 is missing.", DebugText(frame));
                // The EUR check replaces the earlier en- output rather than adding to it.
                Assert.DoesNotContain("en-", DebugText(frame));
            }
            finally
            {
                // Restores the ini from the copy in the test's base directory and reloads it.
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Dalnerel.ini"), Path.Combine(Programm.Ordner, "Dalnerel.ini"), true);
                Bio_Frame.Ini.Initialize();
                Programm.Beenden(frame);
            }
        }

        [Fact]
        public void Druck2x5_und_einfacher_Bericht_setzen_den_Registrywert_und_den_Status()
        {
            Bio_Frame frame = Programm.Starten();
            ToolStripMenuItem status2x5 = Programm.Feld<ToolStripMenuItem>(frame, "mnuStatus2x5");
            ToolStripMenuItem statusEinfach = Programm.Feld<ToolStripMenuItem>(frame, "mnuStatusSimpleReport");
            try
            {
                // Enable, disable and reset store 2, 1 and 0 under Print2x5, and the status item
                // is checked only for 2.
                Programm.Klick(frame, "mnuEnable2x5_Click");
                Assert.Equal(2, Bio_Frame.Ini.rkDalnerel.GetValue("Print2x5"));
                Assert.True(status2x5.Checked);
                Programm.Klick(frame, "mnuDisable2x5_Click");
                Assert.Equal(1, Bio_Frame.Ini.rkDalnerel.GetValue("Print2x5"));
                Assert.False(status2x5.Checked);
                Programm.Klick(frame, "mnuReset2x5_Click");
                Assert.Equal(0, Bio_Frame.Ini.rkDalnerel.GetValue("Print2x5"));

                // The simple report uses the same values under SimpleReport.
                Programm.Klick(frame, "mnuEnableSimpleReport_Click");
                Assert.Equal(2, Bio_Frame.Ini.rkDalnerel.GetValue("SimpleReport"));
                Assert.True(statusEinfach.Checked);
                Programm.Klick(frame, "mnuDisableSimpleReport_Click");
                Assert.False(statusEinfach.Checked);

                // der Status liest den Wert, den ein Druck gespeichert hat
                Bio_Frame.Ini.rkDalnerel.SetValue("Print2x5", 2);
                // The status handler reads the registry again, so a value set outside the menu is
                // shown.
                Programm.Klick(frame, "mnuStatus2x5_Click");
                Assert.True(status2x5.Checked);
            }
            finally { Entferne("Print2x5", "SimpleReport"); Programm.Beenden(frame); }
        }

        [Fact]
        public void Scannerkorrektur_des_Expertenmenues_geht_in_die_OCR()
        {
            Bio_Frame frame = Programm.Starten();
            try
            {
                // blasses Etikett (Grau 150): erst die Korrektur 0.80 macht die Schrift schwarz
                Bitmap etikett = new Bitmap(170, 80);
                using (Graphics g = Graphics.FromImage(etikett))
                using (Font f = new Font("DejaVu Sans", 24, GraphicsUnit.Pixel))
                using (Brush grau = new SolidBrush(Color.FromArgb(150, 150, 150)))
                {
                    g.Clear(Color.White);
                    g.DrawString("1001 L123", f, grau, 6, 21);
                }
                etikett.SetResolution(600, 600);

                Func<string> lies = () =>
                {
                    // Takes the correction of the scanner chosen in the expert menu. With none
                    // chosen (-1), it falls back to the ini value, with 1.0 as the default.
                    int scanner = (int)Programm.Rufe(frame, "GetSelectedScannerFromExpertMenu");
                    double korrektur = scanner != -1 ? Bio_Frame.Ini.KnownScannersList[scanner].OCRCorrection : (double)Programm.Rufe(frame, "GetOCRCorrectionFromIni", 1D);
                    Bio_Chip streifen = new Bio_Chip();
                    // A fresh strip for each read, so only this call's OCR result is returned.
                    new OCR(etikett, 0, streifen, korrektur).GetIDs();
                    return streifen.OCRKitID;
                };
                // Without a scanner correction the kit ID reads as -01; after the 0.80 scanner
                // item is chosen, it reads 00.
                Assert.Equal("-01", lies());
                Programm.Feld<ToolStripMenuItem>(frame, "tsmScanner080").PerformClick();
                Assert.Equal("00", lies());
            }
            finally { Programm.Beenden(frame); }
        }
    }
}
