/*
 * Sets up the main window and its File menu. On load it restores window placement from the
 * registry key rkDalnerel, initialises Ini (which supplies every menu and label text used
 * afterwards), lays out the start graphic and progress bar, and ends with NewDataSet. NewDataSet
 * enables menu entries from whether Data_Set holds data and from its Zustand, and
 * OnChangeAktRecord copies the current Bio_Chip into the form controls. The open, save, close and
 * exit handlers delegate to Data_Set and then reset the views; exit writes back the window
 * placement that the next load reads. OnPaint draws the caption and then hands off to the form
 * view, list view or empty painter.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Microsoft.Win32;
using Dalnerel.Properties;

namespace Dalnerel
{
    public partial class Bio_Frame : System.Windows.Forms.Form
    {

        /********************************************************************/
        private void Bio_Frame_Load(object sender, System.EventArgs e)
        {
            // Maximales Fenster, wenn es noch im Ursprungszustand ist, d.h. Beenden noch keine
            // Maße in der Registry gemerkt hat (das Fenster selbst ist beim Laden immer Normal)
            if (rkDalnerel.GetValue("Fullscreen") == null)
            {
			// The "Fullscreen" value is written only by the exit handler, so a missing value means
			// the program has never been closed through that handler.
			m_MainFrame.WindowState = FormWindowState.Maximized;
            }
            else
            {
                // die gemerkten Maße des Fensters übernehmen
                string fullscreen = (string)rkDalnerel.GetValue("Fullscreen", "N");
                // Only an exact, case-sensitive "Y" counts as maximized; any other stored text, or
                // the default "N", takes the normal-window branch.
                string temp = "Y";

                if (String.Compare(fullscreen, temp) == 0)
                {
                    m_MainFrame.WindowState = FormWindowState.Maximized;
                    // The exit handler writes only "Y" when the window is maximized, so these
                    // sizes are the ones stored by an earlier normal-window exit, or 800 x 450 if
                    // none was ever stored.
                    m_MainFrame.Width = (int)rkDalnerel.GetValue("Window_Width", 800);
                    m_MainFrame.Height = (int)rkDalnerel.GetValue("Window_Height", 450);
                }
                else
                {
                    // Manual start position is required; otherwise Windows places the form itself
                    // and ignores the Location assigned a few lines below.
                    m_MainFrame.StartPosition = FormStartPosition.Manual;
                    m_MainFrame.WindowState = FormWindowState.Normal;
                    m_MainFrame.Width = (int)rkDalnerel.GetValue("Window_Width", 800);
                    m_MainFrame.Height = (int)rkDalnerel.GetValue("Window_Height", 450);
                    Point p = new Point((int)rkDalnerel.GetValue("Window_Left", 0),
                        (int)rkDalnerel.GetValue("Window_Top", 0));
                    m_MainFrame.Location = p;
                }
            }

            // Must run before anything below, because the panels, the start graphic path, the menu
            // visibility flags and all the Kommtext/Formtext strings are read from Ini.
            Ini.Initialize();
            panels = new Panels(Ini.Version_Vet);

            if (Ini.Version_Vet)
            {
                Startgrafik.Load(Ini.ProgramRoot + "Startgrafik3Vet.bmp");
                // Called directly with null arguments so the newly loaded veterinary bitmap is
                // laid out at once, without waiting for a real resize.
                Bio_Frame_SizeChanged(null, null);
            }

            // Hidden first and shown only for test builds or when Globals allows image loading, so
            // the entry's visibility never depends on the designer setting.
            Menu_Datei_Import_DAS_Expert.Visible = false;
            if (Ini.m_Testversion || Globals.allowLoadingOfImagesInUserVersion)
            {
                Menu_Datei_Import_DAS_Expert.Visible = true;
            }

            mnFileDAS48Expert.Visible = false;
            mnFileOpenArchive.Visible = false;
            if (Ini.m_Testversion || Globals.allowLoadingOfImagesInUserVersion)
            {
                mnFileDAS48Expert.Visible = true;
                mnFileOpenArchive.Visible = true;
            }


            // The Euro-class PDF entry appears only when the configured language code is exactly
            // "EUR".
            if (Ini.m_Sprache == "EUR")
            {
                mnuPDFEuroBioClasse6.Visible = true;
            }
            else
            {
                mnuPDFEuroBioClasse6.Visible = false;
            }

            // A missing "DAS_dpi" value shows as 0 in the menu text.
            int dpi = (int)rkDalnerel.GetValue("DAS_dpi", 0);
            mnExpertDPI.Text = "Registry DPI-value: " + dpi.ToString();

            // Menüeinträge mit den eingelesenen Werten aufbauen
            Menu_Datei.Text = Ini.m_Kommtext[0];
            // The Kommtext indices are fixed positions in the language data and are not
            // contiguous; changing one requires the matching entry on the Ini side.
            Menu_Datei_Oeffnen.Text = Ini.m_Kommtext[1];
            Menu_Datei_Schliessen.Text = Ini.m_Kommtext[2];
            Menu_Datei_Neu.Text = Ini.m_Kommtext[3];
            Menu_Datei_Anfuegen.Text = Ini.m_Kommtext[4];
            Menu_Datei_Speichern.Text = Ini.m_Kommtext[5];
            Menu_Datei_SpeichernUnter.Text = Ini.m_Kommtext[6];
            Menu_Datei_Drucken.Text = Ini.m_Kommtext[8];
            Menu_Datei_Seitenansicht.Text = Ini.m_Kommtext[9];
            Menu_Datei_Beenden.Text = Ini.m_Kommtext[12];
            Menu_Datensatz.Text = Ini.m_Kommtext[40];
            Menu_Datensatz_Loeschen.Text = Ini.m_Kommtext[41];
            Menu_Datensatz_SchreibschutzAufheben.Text = Ini.m_Kommtext[42];
            Menu_Ansicht.Text = Ini.m_Kommtext[14];
            Menu_Ansicht_Formularsicht.Text = Ini.m_Kommtext[15];
            Menu_Ansicht_Listensicht.Text = Ini.m_Kommtext[16];
            Menu_Ansicht_ErsterSatz.Text = Ini.m_Kommtext[17];
            Menu_Ansicht_VorigerSatz.Text = Ini.m_Kommtext[18];
            Menu_Ansicht_NaechsterSatz.Text = Ini.m_Kommtext[19];
            Menu_Ansicht_LetzterSatz.Text = Ini.m_Kommtext[20];
            Menu_Ansicht_Seite_Vor.Text = Ini.m_Kommtext[21];
            Menu_Ansicht_SeiteZurueck.Text = Ini.m_Kommtext[22];
            Menu_Sortieren.Text = Ini.m_Kommtext[24];
            Menu_Sortieren_NachQualitaet.Text = Ini.m_Kommtext[25];
            Menu_Sortieren_NachScanZeitAufsteigend.Text = Ini.m_Kommtext[26];
            Menu_SortierenNachScanZeitAbsteigend.Text = Ini.m_Kommtext[27];
            Menu_Sortieren_NachNamen.Text = Ini.m_Kommtext[28];
            Menu_Sortieren_NachHerkunft.Text = Ini.m_Kommtext[29];
            Menu_Sortieren_NachAuftrNummer.Text = Ini.m_Kommtext[30];
            Menu_Sortieren_NachGebDat.Text = Ini.m_Kommtext[31];
            Menu_Scanner.Text = Ini.m_Kommtext[32];
            Menu_Scanner_Messen.Text = Ini.m_Kommtext[33];
            Menu_Scanner_Auswaehlen.Text = Ini.m_Kommtext[34];
            Menu_Hilfe.Text = Ini.m_Kommtext[36];

            // Bezeichnungen der Ein-/Ausgabefelder aus dem Registry-File übernehmen
            Label_Name.Text = Ini.m_Formtext[3];
            Label_Vorname.Text = Ini.m_Formtext[4];
            Label_GebDatum.Text = Ini.m_Formtext[5];
            checkBoxMale.Text = Ini.m_Formtext[19];
            checkBoxFemale.Text = Ini.m_Formtext[20];
            Label_AuftrNr.Text = Ini.m_Formtext[6];
            Label_AuftrDatum.Text = Ini.m_Formtext[7];
            Label_Test.Text = Ini.m_Formtext[8];
            Label_Herkunft.Text = Ini.m_Formtext[18];
            // The date-format label is generated rather than read from Formtext.
            Label_Datumsformat.Text = GetDateFormatExample();

            // The timer is started here and runs from load onward; each tick fires about every 1.1
            // seconds.
            SekundenTicker.Interval = 1100;  // msec
            SekundenTicker.Enabled = true;   // startet den Timer

            // Both views start off, so the first paint goes to OnPaintLeer.
            SetFormularsicht(false);
            SetListensicht(false);

            Startgrafik.Top = menuStrip1.Bottom;
            Rectangle rectFrame = m_MainFrame.ClientRectangle;
            // The start graphic fills the client area below the menu bar. ClientRectangle always
            // begins at 0, so Right is also the full client width.
            Startgrafik.Height = rectFrame.Bottom - Startgrafik.Top;
            Startgrafik.Left = rectFrame.Left;
            Startgrafik.Width = rectFrame.Right;

            // Example: with a 1000 px wide graphic the bar is 750 px wide and starts at 200,
            // ending at 950.
            ScanProgressBar.Width = (int)(Startgrafik.Width * 0.75);
            ScanProgressBar.Left = (int)(Startgrafik.Left + Startgrafik.Width * 0.2);

            mnuCheckIniLanguageDepending.Items.AddRange(Ini.getAllLanguagesForMenu().ToArray());

            // Sets the initial menu enablement and the window title for the state in which no data
            // set is loaded.
            NewDataSet();
        } // Bio_Frame_Load()
          //---------------------------------------------------------

        private void Menu_Customize_StartCustomize_Click(object sender, System.EventArgs e)
        {
            //Einstellungen aufrufen
            using (Customize Dialog = new Customize())
            {
                // The result value is not inspected; only the dialog's own ok and modified flags
                // decide whether to exit.
                DialogResult result = Dialog.ShowDialog();

                // wegen der Spracheinstellung muss ein restart erfolgen, da sonst die geladene Sprache noch evtl aus dem Speicher gelöscht wird
                // es wird die neue Sprache immer angezeigt, aber es wird nach einem erneuten Aufruf ein exeption ausgeworfen

                if (Dialog.ok && Dialog.modified)
                {
                    // Exits instead of restarting; the user has to start the program again for the
                    // new settings to take effect.
                    Application.Exit();
                }
            }
        } // Menu_Customize_StartCustomize_Click()

        //--------------------------------------------------------------

        // Initialisiert die Menüleiste
        public void NewDataSet()
        {
            // Zustand 1 and 4 are the only states that change enablement here. With no data set,
            // Open, New, Import, the scanner entries and Customize are enabled, and everything
            // else except File and Exit is disabled.
            bool dataset = Data_Set.DataSetExists();
            bool zustand1 = (Data_Set.Zustand == 1);
            bool zustand4 = (Data_Set.Zustand == 4);
            Menu_Datei.Enabled = true;
            Menu_Datei_Oeffnen.Enabled = !dataset;
            Menu_Datei_Schliessen.Enabled = dataset;
            Menu_Datei_Neu.Enabled = !dataset;
            // In Zustand 4, Append, Export, Print, Page View and the standard curve stay disabled
            // even though data exists, while the scanner entries become enabled.
            Menu_Datei_Anfuegen.Enabled = dataset && !zustand4;
            Menu_Datei_Speichern.Enabled = dataset;
            Menu_Datei_SpeichernUnter.Enabled = dataset;
            // Import is allowed before any data is loaded, or on top of a data set that is in
            // Zustand 1.
            Menu_Datei_Import.Enabled = !dataset || zustand1;
            Menu_Datei_Export.Enabled = dataset && !zustand4;
            Menu_Datei_Drucken.Enabled = dataset && !zustand4;
            Menu_Datei_Seitenansicht.Enabled = dataset && !zustand4;
            Menu_Datei_Beenden.Enabled = true;

            Menu_Sortieren.Enabled = dataset;
            Menu_Sortieren_NachQualitaet.Enabled = dataset;
            Menu_Sortieren_NachScanZeitAufsteigend.Enabled = dataset;
            Menu_SortierenNachScanZeitAbsteigend.Enabled = dataset;
            Menu_Sortieren_NachNamen.Enabled = dataset;
            Menu_Sortieren_NachHerkunft.Enabled = dataset;
            Menu_Sortieren_NachAuftrNummer.Enabled = dataset;
            Menu_Sortieren_NachGebDat.Enabled = dataset;
            Menu_Ansicht.Enabled = dataset;
            Menu_Ansicht_Formularsicht.Enabled = dataset;
            Menu_Ansicht_Stdkurve.Enabled = dataset && !zustand4;
            Menu_Ansicht_Listensicht.Enabled = dataset;
            Menu_Ansicht_ErsterSatz.Enabled = dataset;
            Menu_Ansicht_VorigerSatz.Enabled = dataset;
            Menu_Ansicht_NaechsterSatz.Enabled = dataset;
            Menu_Ansicht_LetzterSatz.Enabled = dataset;
            Menu_Ansicht_Seite_Vor.Enabled = dataset;
            Menu_Ansicht_SeiteZurueck.Enabled = dataset;
            Menu_Datensatz.Enabled = dataset;
            Menu_Datensatz_Loeschen.Enabled = dataset;
            Menu_Datensatz_SchreibschutzAufheben.Enabled = dataset;

            bool scanner = !dataset || zustand4;

            Menu_Scanner.Enabled = scanner;
            Menu_Scanner_Messen.Enabled = scanner;
            Menu_Scanner_Auswaehlen.Enabled = scanner;

            // Settings can be changed only while no data set is loaded, which matches the program
            // exit that a modified Customize dialog triggers.
            Menu_Customize_StartCustomize.Enabled = !dataset;

            Menu_Icon_first.Enabled = dataset;
            Menu_Icon_last.Enabled = dataset;
            Menu_Icon_vor.Enabled = dataset;
            Menu_Icon_zurueck.Enabled = dataset;

            // Any progress bar left visible by a scan is hidden whenever the menus are rebuilt.
            ScanProgressBar.Visible = false;

            string version = " V. 6.03.03";
            string testversion = string.Empty;
            if (Ini.m_Testversion) testversion = " Testversion";

            // The title shows the current file name, so this method must run again after anything
            // that changes the file name, as Save As does.
            this.Text = Data_Set.CurrentFilename + " - Dalnerel" + version + testversion;
        } // NewDataSet()
          //--------------------------------------------------------------

        public void OnChangeAktRecord()
        {
            // When neither view is active, nothing is shown, so the record is not even fetched.
            if (!(m_Formularsicht || m_Listensicht)) return;

            // Only the form view is filled here; in list view the record is fetched but not used
            // in this method.
            Bio_Chip c = Data_Set.GetCurRecord();
            if (m_Formularsicht)
            {
                // trick to not enable a save button, if only the screen is repainted
                bool modifiedPrior = Data_Set.m_modified;

                // A MinValue timestamp counts as missing and leaves the time text empty; the
                // program-version suffix is still appended.
                DateTime ts = c.ZeitStempel;
                string time = String.Empty;
                if (ts != DateTime.MinValue) time = ts.ToString();

                time = time + " (V" + c.ProgrammVersion + ") ";

                string conntext = Ini.m_Formtext[0] + " " + time + " " + Ini.m_Formtext[1] + " ";
                // The whole connecting text is used as the format string, so LfdNr is inserted by
                // the trailing {0:d}.
                Ueberschrift_Messung_vom.Text = String.Format
                  (conntext + "{0:d}", c.LfdNr);

                // The limits are tested in ascending order and the first match wins. With limits
                // of 5, 10 and 20, an Invalid count of 7 gives Qualtext[1] and 25 gives
                // Qualtext[3].
                int fehler = c.Invalid;
                string qtext;
                if (fehler < Ini.qualityLimitVeryGood)
                    qtext = Ini.m_Qualtext[0];
                else if (fehler < Ini.qualityLimitGood)
                    qtext = Ini.m_Qualtext[1];
                else if (fehler < Ini.qualityLimitFair)
                    qtext = Ini.m_Qualtext[2];
                else
                    qtext = Ini.m_Qualtext[3];
                Ueberschrift_Qualitaet.Text = Ini.m_Formtext[2] + "  " + qtext;

                Box_Name.Text = c.Name;
                Box_Vorname.Text = c.Vorname;

                if (Ini.Version_Vet)
                {
                    // The veterinary version shows the birth year minus 1980 as a number; a year
                    // of 1983 displays as "3".
                    Box_GebDatum.Text = string.Format("{0:D}", c.GeburtsDatum.Year - 1980);
                }
                else
                {
                    // Without a real birth date, the patient ID is shown in the same box instead.
                    if (c.GeburtsDatum == DateTime.MinValue)
                        Box_GebDatum.Text = c.PatID;
                    else
                        Box_GebDatum.Text = c.GeburtsDatum.ToShortDateString();
                }

                // Exactly one box is always checked; a record that is not marked male is shown as
                // female.
                if (c.Sex_Male)
                {
                    checkBoxMale.CheckState = CheckState.Checked;
                    checkBoxFemale.CheckState = CheckState.Unchecked;
                }
                else
                {
                    checkBoxMale.CheckState = CheckState.Unchecked;
                    checkBoxFemale.CheckState = CheckState.Checked;
                }

                int tn = c.TestKit;
                // A negative kit number means no test is assigned. The quality heading is then
                // overwritten with "--" and OCR is turned off.
                if (tn < 0)
                {
                    Box_Test.Text = String.Empty;
                    Box_Test.BackColor = Color.White;
                    Ueberschrift_Qualitaet.Text = Ini.m_Formtext[2] + "  --";
                    DisableOCR();
                }
                else
                {
                    Box_Test.Text = getBezeichnung(tn);
                    Color col = Ini.GetColorForTest(tn);
                    // Alpha is forced to 255, so the test colour always fills the box opaquely
                    // whatever alpha Ini returns.
                    Box_Test.BackColor = Color.FromArgb(255, col.R, col.G, col.B);

                    EnableOCR();
                }
                // The test name is read-only regardless of write protection, since it is derived
                // from the kit number.
                Box_Test.ReadOnly = true;

                Box_AuftrNr.Text = c.AuftragsNummer;
                Box_Herkunft.Text = c.Herkunft;

                if (c.AuftragsDatum == DateTime.MinValue)
                    Box_AuftrDatum.Text = "";
                else
                    Box_AuftrDatum.Text = c.AuftragsDatum.ToShortDateString();

                tbComment.Text = c.Comment.Text;

                // Write protection of the record locks all editable fields together; the test box
                // is handled separately above.
                bool readonlyValue = c.Is_Schreibschutz;
                Box_Name.ReadOnly = readonlyValue;
                Box_Vorname.ReadOnly = readonlyValue;
                Box_GebDatum.ReadOnly = readonlyValue;
                Box_AuftrNr.ReadOnly = readonlyValue;
                Box_Herkunft.ReadOnly = readonlyValue;
                Box_AuftrDatum.ReadOnly = readonlyValue;
                tbComment.ReadOnly = readonlyValue;

                Box_Name.Focus();
                // Requests a repaint, which OnPaint routes to OnPaintFormularsicht.
                Invalidate();

                // Restoring the flag makes filling the controls, which may fire their change
                // handlers, not count as an edit.
                Data_Set.m_modified = modifiedPrior;
            }
        } // OnChangeAktRecord()

        /// <summary>
        /// kitNumber must be a valid index into Ini.m_Kits; the only caller passes a non-negative
        /// TestKit value.
        /// </summary>
        private string getBezeichnung(int kitNumber)
        {
            string res = Ini.m_Kits[kitNumber].Bezeichnung;
            // The English name is appended only when it exists and differs. For example,
            // Bezeichnung "A" with English "B" gives "A (B)", while "A" with "A" stays "A".
            if (Ini.m_Kits[kitNumber].BezeichnungEnglisch != null)
            {
                if (res != Ini.m_Kits[kitNumber].BezeichnungEnglisch)
                    res = res + " (" + Ini.m_Kits[kitNumber].BezeichnungEnglisch + ")";
            }
            return res;
        }

        //=================== Button-Funktionen des Menüs ====================

        private void Menu_Datei_Click(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Read_from_File does its own file handling; the check below covers the case where it
        /// leaves no data set behind.
        /// </summary>
        private void Menu_Datei_Oeffnen_Click(object sender, System.EventArgs e)
        {
            Data_Set.Read_from_File();

            if (!Data_Set.DataSetExists()) return;

            // Opening a file switches straight to the list view, positioned at the first record.
            this.firstAnalysis = false;
            SetListensicht(true);
            Data_Set.GetFirstRecord();
        } // Menu_Datei_Oeffnen_Click
          //------------------------------------------------------------

        //----------------------------------------------------------------
        private void Menu_Datei_Speichern_Click(object sender, System.EventArgs e)
        {
            // false keeps the current file name; the Systemcheck menu tick is passed through on
            // every write and close.
            Data_Set.Write_to_File(false, Menu_Customize_PerformSystemcheck.Checked);
        } // Menu_Datei_Speichern_Click()
          //------------------------------------------------------------

        private void Menu_Datei_SpeichernUnter_Click(object sender, System.EventArgs e)
        {
            // true asks for a new name, so NewDataSet then refreshes the title with it.
            Data_Set.Write_to_File(true, Menu_Customize_PerformSystemcheck.Checked);
            NewDataSet();
        } // Menu_Datei_SpeichernUnter_Click()
          //------------------------------------------------------------

        private void Menu_Datei_Schliessen_Click(object sender, System.EventArgs e)
        {
            // CloseDataSet can leave the data set in place; in that case the window is left
            // untouched.
            Data_Set.CloseDataSet(Menu_Customize_PerformSystemcheck.Checked);

            if (Data_Set.DataSetExists())
                return;

            // A fresh, empty Bio_DataSet replaces the closed one, so later calls on Data_Set still
            // have an object to work with.
            Data_Set = new Bio_DataSet();
            SetFormularsicht(false);
            SetListensicht(false);
            this.firstAnalysis = true;
            // Every OCR control is hidden and the panel ID text cleared, so nothing from the
            // closed data shows on the start screen.
            pbOCR.Visible = false;
            lblOCRText.Visible = false;
            lblOCRPanelID.Visible = false;
            lblOCRKitID.Visible = false;
            lblOCRLotNumber.Visible = false;
            btOCRUpdate.Visible = false;
            tbOCRPanelID.Visible = false;
            tbOCRPanelID.Text = string.Empty;
            // Repaints the start graphic that becomes visible again once both views are off.
            Startgrafik.Invalidate();
        } // Menu_Datei_Schliessen_Click()
          //--------------------------------------------------------------

        private void Menu_Datei_Beenden_Click(object sender, System.EventArgs e)
        {
            // The views are switched off before closing, so exit starts from the start-screen
            // state.
            SetFormularsicht(false);
            SetListensicht(false);

            if (Data_Set.DataSetExists())
            {
                // OCR is turned off before the data set is closed.
                DisableOCR();
                Data_Set.CloseDataSet(Menu_Customize_PerformSystemcheck.Checked);
            }
            // If the data set is still there after closing, exit is abandoned and the window stays
            // open.
            if (Data_Set.DataSetExists()) return;

            // Maximized exits store only the flag, keeping the last normal size and position for
            // the next load.
            if (m_MainFrame.WindowState == FormWindowState.Maximized)
                rkDalnerel.SetValue("Fullscreen", "Y");
            else
            {
                // Size and location are stored as integers, matching the int casts that the load
                // handler applies when reading them.
                rkDalnerel.SetValue("Window_Height", m_MainFrame.Size.Height);
                rkDalnerel.SetValue("Window_Width", m_MainFrame.Size.Width);
                rkDalnerel.SetValue("Window_Left", m_MainFrame.Location.X);
                rkDalnerel.SetValue("Window_Top", m_MainFrame.Location.Y);
                rkDalnerel.SetValue("Fullscreen", "N");
            }
            // Placement must be written before Close and Exit, because the load handler reads it
            // at the next start.
            this.Close();
            Application.Exit();
        } // Menu_Datei_Beenden_Click()

        //------------------------------------------------------------

        //====================================================================
        protected override void OnPaint(PaintEventArgs e)
        {
            // The base call runs first, so the caption and the view drawing are painted over it.
            base.OnPaint(e);

            // Kopfzeile zeichnen
            SolidBrush textBrush = new SolidBrush(this.ForeColor);
            // The form's Text, which holds the title built in NewDataSet, is drawn from the
            // top-left of the client area.
            e.Graphics.DrawString(Text, Font, textBrush,
                      this.ClientRectangle);
            textBrush.Dispose();

            // Form view takes priority if both flags are set; the list view branch turns OCR off
            // on every paint.
            if (m_Formularsicht)
            {
                OnPaintFormularsicht(e);
            }
            else if (m_Listensicht)
            {
                DisableOCR();
                OnPaintListensicht();
            }
            else
            {
                OnPaintLeer();
            }
        } // OnPaint()
          //--------------------------------------------------------

        private void FormularWarnung(Graphics graphics, string header, string warnung)
        {
            // All positions come from the outer form size, not the client size. Example: for a
            // 1000 x 900 form the headline box is at (100, 50), 800 x 300, and the warning box is
            // at (100, 250), 800 x 500. The warning box begins 200 px below the headline and
            // covers its lower 100 px.
            int fheight = this.Height;
            int fwidth = this.Width;

            int gdeltaX = fwidth - 200;  // X-Range
            int gdeltaY = 300;           // Y-Range
            int gX = 100;                // Start x
            // On forms under 800 px high this start value is negative, and the headline box begins
            // above the top edge.
            int gY = fheight / 2 - 400;  // Start y
            int wdeltaX = fwidth - 200;  // X-Range
            int wdeltaY = 500;           // Y-Range
            int wX = 100;                // Start x
            int wY = fheight / 2 - 200;  // Start y

            Font fm = new Font(Ini.m_Font.FontFamily, 14);
            // The bold and regular sizes are twice the pixel line spacing of the 14-point font,
            // passed to the constructor as a point size.
            Font fg = new Font(fm.FontFamily, 2 * fm.GetHeight(), FontStyle.Bold);
            Font fs = new Font(fm.FontFamily, 2 * fm.GetHeight(), FontStyle.Regular);

            Rectangle warning = new Rectangle(new Point(wX, wY), new Size(wdeltaX, wdeltaY));
            Rectangle headline = new Rectangle(new Point(gX, gY), new Size(gdeltaX, gdeltaY));

            graphics.DrawString(header, fg, Brushes.Red, headline, Linksbuendig);
            graphics.DrawString(warnung, fs, Brushes.Red, warning, Linksbuendig);
            // All three fonts are created on each call and released here.
            fm.Dispose(); fg.Dispose(); fs.Dispose();
        }
    } // class  Bio_Frame
} // namespace Dalnerel
