using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace Dalnerel
{
//    public class Bio_Frame
//--------------------------
    public partial class Bio_Frame : Form
    {

        #region Hilfsfunktionen für BMP, BMPRead und DAS-Import

        // Muß während langer Bildauswertungen laufen, damit das Fenster weiter gezeichnet wird
        public void DoEvents()
        {
            Application.DoEvents();
        }

        /// <summary>
        /// Shows the message, sets AbortFlag and ends the program as Menu_Datei_Beenden does.
        /// With AbortFlag set, CloseDataSet drops unsaved changes without asking. The method
        /// returns normally, so callers such as BMPRead go on after it; BMP_auswerten and
        /// ImportDAS48 stop at the next AbortFlag check.
        /// </summary>
        public void Abort(string message)
        {
            MessageBox.Show(message);
            AbortFlag = true;
            Menu_Datei_Beenden_Click(this, EventArgs.Empty);
        }

        // Zeitmessung für Scan und DAS-Import starten (treibt den Fortschrittsbalken)
        public void StartScanzeitUhr()
        {
            ScanZeitUhr.Start();
        }

        // Felder der Panel-ID-Erkennung (OCR) einblenden
        private void EnableOCR()
        {
            pbOCR.Visible = true;
            lblOCRPanelID.Visible = true;
            btOCRUpdate.Visible = true;
            tbOCRPanelID.Visible = true;
        }

        // Felder der Panel-ID-Erkennung (OCR) ausblenden
        private void DisableOCR()
        {
            pbOCR.Visible = false;
            lblOCRText.Visible = false;
            lblOCRPanelID.Visible = false;
            lblOCRKitID.Visible = false;
            lblOCRLotNumber.Visible = false;
            btOCRUpdate.Visible = false;
            tbOCRPanelID.Visible = false;
        }

        /// <summary>
        /// Returns 0 when the text fits into limit characters. Otherwise it returns the index of
        /// the last blank at or before limit, where the line is broken; the blank itself is
        /// dropped. A text without such a blank gives 0 and stays on one line.
        /// </summary>
        private int SplitString(string text, int limit)
        {
            if (text.Length <= limit) return 0;
            return Math.Max(0, text.LastIndexOf(' ', limit));
        }

        #endregion

        #region Auswertung der Streifen

        /// <summary>
        /// Evaluates every strip position 0..47 of the images held by b_in. A found strip goes
        /// into record i+1 if that record already exists (DAS import, typed patient list);
        /// otherwise a new record is appended, except for a DAS import, whose positions come
        /// from the HostOut file only. LfdNr is set to i+1, because BMPRead reads its strip data
        /// by LfdNr-1. The order follows the data each step needs: the chip bitmap and profile,
        /// the panel ID (OCR) for the kit, the kit for the chip type, the smoothed profile for
        /// the bands, the bands for the white balance, then the evaluation.
        /// </summary>
        private void BMP_auswerten(ref BMPRead b_in, string source, int das_snr, double ocrCorrection)
        {
            Monitoring monitor = new Monitoring();
            int gefunden = 0;

            for (int i = 0; i < 48; i++)
            {
                if (AbortFlag) return;
                if (!b_in.ChipFind(i, source, das_snr)) continue;

                Bio_Chip chip = null;
                if (i < Data_Set.GetTotalRecords())
                    chip = Data_Set.GetSpecRecord(i + 1);               // vorhandener Datensatz
                else if (Data_Set.Zustand != Bio_DataSet.Zustand_DasImport)
                    chip = Data_Set.AddNewRecord();                     // neuer Datensatz für den Scan
                if (chip == null) continue;

                chip.LfdNr = i + 1;
                chip.SetSource(source);
                b_in.SetChipBitmap(chip, source, das_snr);
                if (AbortFlag) return;
                b_in.ReadPanelNumber(b_in.akt_BMP.AktBitmap, chip, this, ocrCorrection);
                chip.SetTestfromColor(source, DASOverwriteAssayType);
                chip.Smooth();
                chip.LokalisiereAlleMessstreifen(source, monitor);
                chip.Weissabgleich(source);
                chip.Evaluate(source);
                b_in.WriteChipFile(chip);
                gefunden++;
            }

            SetScanWaitsicht(false);

            if (gefunden > 0)
            {
                Data_Set.SetState(Bio_DataSet.Zustand_Gescannt);
                Data_Set.m_modified = true;
            }

            if (Data_Set.DataSetExists())
            {
                // Ohne Dateinamen wird ein Temp-Name vergeben, damit CloseDataSet nach dem Namen fragt.
                if (Data_Set.CurrentFilename == string.Empty)
                    Data_Set.SetCurrentFilename(Ini.FileRoot + "Datenbanken\\Temp." + Ini.m_DefaultExtension);
                NewDataSet();
                SetFormularsicht(true);
                Data_Set.GetFirstRecord();                           // erst in der Formularsicht füllt sie die Felder
            }
            else
                NewDataSet();

            if (gefunden == 0)
                MessageBox.Show("Warning: No strip found!");
        }

        /// <summary>
        /// Evaluates the plate images DAS_Import48 wrote to TempRoot (Scan_in_0..3.jpg). A plate
        /// is loaded only if this import filled it, i.e. record 12*p+1 names a blot image, so an
        /// older plate file is not read again. With changeFilename the HostOut file is renamed to
        /// "..._processed.xml", which is how DAS_Import48 recognises an import already done.
        /// </summary>
        private void ImportDAS48(DAS_Import48 import, bool changeFilename)
        {
            if (AbortFlag) return;

            BMP[] platte = new BMP[4];
            for (int p = 0; p < 4; p++)
            {
                Bio_Chip ersterStreifen = Data_Set.ReadSpecRecord(12 * p + 1);
                if (ersterStreifen == null || string.IsNullOrEmpty(ersterStreifen.DAS_ImageFile)) continue;
                BMP bmp = new BMP(Ini.TempRoot + "Scan_in_" + p.ToString() + ".jpg");
                if (bmp.AktBitmap != null) platte[p] = bmp;
            }
            if (platte[0] == null)
            {
                Abort("unable to open DAS-Bitmap");
                return;
            }

            BMP tr_0 = platte[0], tr_1 = platte[1], tr_2 = platte[2], tr_3 = platte[3];
            BMPRead b_in = new BMPRead(ref tr_0, ref tr_1, ref tr_2, ref tr_3);
            BMP_auswerten(ref b_in, "APEX48", import.DAS_snr, 1D);

            // Die Plattenbilder freigeben, damit der nächste Import sie überschreiben kann
            for (int p = 0; p < 4; p++)
                if (platte[p] != null) platte[p].AktBitmap.Dispose();

            if (changeFilename && !AbortFlag)
            {
                string verarbeitet = Path.ChangeExtension(import.import_file, null) + "_processed.xml";
                try { File.Move(import.import_file, verarbeitet); }
                catch { }
            }
        }

        #endregion

        #region Druck Vet

        /// <summary>
        /// Printed counterpart of OnPaintGrafikSchleifeVet: the same columns and log scale from
        /// 0.15 to 100 kU/l, drawn into ergebnisrahmen with the print fonts and a row height of
        /// 4.8 mm like the other PrintSchleife methods. The quality warning is left out here,
        /// because printDocument_Print_one_Page prints it for every kit.
        /// </summary>
        private void PrintSchleifeVet(Graphics pg, Rectangle ergebnisrahmen, Rectangle druckrahmen)
        {
            Bio_Chip myChip = Data_Set.GetCurRecord();
            if (myChip.TestKit == -1)
                return;

            int Zeilenhoehe = (int)(4.8 * mmhoehe);
            int Zeilenabstand = 1;

            // Positionen innerhalb des Grafiktestfeldes
            int b_Allergen = 28;		// Breiten in Prozent
            int b_Menge = 8;
            int b_Saeule = 4;
            b_Allergen = b_Allergen * ergebnisrahmen.Width / 100;
            b_Menge = b_Menge * ergebnisrahmen.Width / 100;
            b_Saeule = b_Saeule * ergebnisrahmen.Width / 100;
            int b_Test = ergebnisrahmen.Left + b_Allergen + b_Menge + b_Saeule;
            b_Menge = ergebnisrahmen.Left + b_Allergen + b_Saeule;
            b_Saeule = ergebnisrahmen.Left + b_Allergen;
            b_Allergen = ergebnisrahmen.Left;

            // Ausdehnung des Testfeldes
            Rectangle rc = ergebnisrahmen;

            // Rows 0..7 are skipped in normal mode, as on screen.
            int startStreifen = 8;
            if (Ini.m_Testversion)
                startStreifen = 0;
            int myright = ergebnisrahmen.Right - b_Test;

            bool VetDilution = myChip.TestKit == 3;					// Haben wir das EuroVet-Testkit ???
            int x_3i = b_Test + (int)(myright * Math.Log10(0.5 / 0.15) / Math.Log10(100 / 0.15));				// 0.5/0.15 = 3.3
            int x_7i = b_Test + (int)(myright * Math.Log10(1.0 / 0.15) / Math.Log10(100 / 0.15));				// 1.0/0.15 = 6.6
            int x_13i = b_Test + (int)(myright * Math.Log10(2.0 / 0.15) / Math.Log10(100 / 0.15));				// 2.0/0.15 = 13.3
            int x_133i = b_Test + (int)(myright * Math.Log10(20 / 0.15) / Math.Log10(100 / 0.15));			// 20/0.15 = 133.3

            // Beschriftung der Grafikspalte
            rc.Y = rc.Y + Zeilenabstand;
            rc.Height = Zeilenhoehe + Zeilenhoehe / 2;
            rc.Width = b_Saeule - ergebnisrahmen.Left;
            pg.DrawString(Ini.m_Formtext[12], pfettfont, BlackBrush, rc, Linksbuendig);
            rc.Width = b_Menge - b_Saeule;
            rc.X = b_Saeule - rc.Width;
            rc.Width = rc.Width * 2;
            pg.DrawString(Ini.m_Formtext[13], pfettfont, BlackBrush, rc, Zentriert);
            rc.X = b_Menge;
            rc.Width = b_Test - ergebnisrahmen.Left;
            pg.DrawString("[kU/l]", pfettfont, BlackBrush, rc, Linksbuendig);

            // Werte in der Flipline ausgeben
            string gTxt = "0.15 ";
            int w = 2 * (int)pg.MeasureString(gTxt, pkleinfont).Width;
            rc.Y = rc.Top + Zeilenhoehe;
            rc.Height = Zeilenhoehe;
            rc.X = b_Test - w / 3;
            rc.Width = w;
            pg.DrawString(gTxt, pkleinfont, BlackBrush, rc, Zentriert);
            if (VetDilution)
            {
                gTxt = "1.0 ";
                w = 2 * (int)pg.MeasureString(gTxt, pkleinfont).Width;
                rc.X = x_7i - w / 2;
                rc.Width = w;
                pg.DrawString(gTxt, pkleinfont, BlackBrush, rc, Zentriert);
            }
            else
            {
                gTxt = "0.5 ";
                w = 2 * (int)pg.MeasureString(gTxt, pkleinfont).Width;
                rc.X = x_3i - w / 2;
                rc.Width = w;
                pg.DrawString(gTxt, pkleinfont, BlackBrush, rc, Zentriert);
            }
            gTxt = "  2.0";
            w = 2 * (int)pg.MeasureString(gTxt, pkleinfont).Width;
            rc.X = x_13i - w / 2;
            rc.Width = w;
            pg.DrawString(gTxt, pkleinfont, BlackBrush, rc, Zentriert);
            gTxt = "20";
            w = 2 * (int)pg.MeasureString(gTxt, pkleinfont).Width;
            rc.X = x_133i - w / 2;
            rc.Width = w;
            pg.DrawString(gTxt, pkleinfont, BlackBrush, rc, Zentriert);
            gTxt = "100";
            w = 5 * (int)pg.MeasureString(gTxt, pkleinfont).Width;
            rc.Width = w;
            rc.X = ergebnisrahmen.Right - w;
            pg.DrawString(gTxt, pkleinfont, BlackBrush, rc, Rechtsbuendig);

            // Schleife über alle Allergene
            rc.Y = rc.Bottom;
            rc.Height = Zeilenabstand;
            int tempTop = rc.Top;

            double dw;
            int iw;
            string oTxt;
            string sTxt;
            int _testkit = myChip.TestKit;
            int _numStreifen = 33;
            if (_testkit >= 0)
                _numStreifen = Ini.m_Kits[_testkit].Streifenzahl;
            for (int i = startStreifen; i < _numStreifen; i++)
            {
                rc.Y = rc.Bottom + Zeilenabstand;				// Aktuelle Zeile
                rc.Height = Zeilenhoehe;

                rc.X = b_Allergen;									// Allergen ausgeben
                rc.Width = b_Menge - b_Allergen;
                gTxt = string.Empty;
                if (_testkit >= 0)
                    gTxt = Ini.m_Kits[_testkit].Allergen[i];
                pg.DrawString(gTxt, pstdfont, BlackBrush, rc);

                rc.X = b_Saeule;									// Säulenspalte ausgeben
                rc.Width = b_Menge - b_Saeule;
                dw = myChip.GetUwert(i);							// Absolutwert
                oTxt = "0 ";										// Testwert in ./. 
                if (dw >= 1.00)
                    oTxt = "1 ";
                if (dw >= 0.50 && !VetDilution)
                    oTxt = "1 ";
                if (dw >= 2.00)
                    oTxt = "2 ";
                if (dw >= 20.00)
                    oTxt = "3 ";
                if (dw >= 100.00)
                    oTxt = "4 ";
                pg.DrawString(oTxt, pstdfont, BlackBrush, rc);

                rc.X = b_Menge;										// Werte ausgeben
                rc.Width = b_Test - b_Menge;
                if (dw > 100.00)
                    sTxt = ">100 ";
                else if (dw >= 10.00)
                    sTxt = string.Format("{0:F0}", dw);
                else
                {
                    if (dw >= 1.00)
                        sTxt = string.Format("{0:f1}", dw);
                    else if (dw < 0.15)
                        sTxt = "<0.15";
                    else
                        sTxt = string.Format(" {0:f2}", dw);
                    sTxt = sTxt.Replace(',', '.');
                }
                pg.DrawString(sTxt, pstdfont, BlackBrush, rc, Zentriert);

                if (dw > 100.00)
                    dw = 100.00;							// Abschneiden auf 100 kU/l
                if (dw < 0.15)
                    dw = 0.15;						// Abschneiden auf 0.15 kU/l
                dw = Math.Log10(dw / 0.15);					// nicht Log10 (dw+0.15)

                Rectangle fl_rc = rc;
                fl_rc.X = b_Test;
                fl_rc.Width = (int)((myright) * dw / Math.Log10(100 / 0.15));
                fl_rc.Y = rc.Top + 1;
                fl_rc.Height = rc.Height - 2;

                // Same colour ramp as on screen, from grey towards orange-red past the 2.0 mark.
                iw = fl_rc.Right - x_13i;
                if (iw < 0)
                    iw = 0;
                if (x_13i != 0)
                    iw = (63 * iw) / (ergebnisrahmen.Right - x_13i);
                Color fillcol = Color.FromArgb(192 + iw, 192 - iw * 2, 192 - iw * 3);	// maximal 63 + 2*63 + 3*63 < 255
                SolidBrush sb = new SolidBrush(fillcol);
                pg.FillRectangle(sb, fl_rc);
                pg.DrawRectangle(BlackPen, fl_rc);
            }
            ergebnisrahmen.Height = rc.Bottom - ergebnisrahmen.Top;

            // Vertical lines of the flipline
            if (VetDilution)
                pg.DrawLine(BlackPen, x_7i, tempTop, x_7i, ergebnisrahmen.Bottom);
            else
                pg.DrawLine(BlackPen, x_3i, tempTop, x_3i, ergebnisrahmen.Bottom);
            pg.DrawLine(BlackPen, x_13i, tempTop, x_13i, ergebnisrahmen.Bottom);
            pg.DrawLine(BlackPen, x_133i, tempTop, x_133i, ergebnisrahmen.Bottom);
        }

        #endregion

        #region Menü Datei

        private void Menu_Datei_Neu_Click(object sender, System.EventArgs e)
        {
            // Neue, leere Patientenliste zum Eintippen. Der Temp-Name erzwingt beim Schliessen
            // "Speichern unter"; im Zustand Halbfertig hängt "vor" am Ende neue Sätze an.
            Data_Set.SetCurrentFilename(Ini.FileRoot + "Datenbanken\\Temp." + Ini.m_DefaultExtension);
            Data_Set.SetState(Bio_DataSet.Zustand_Halbfertig);
            Data_Set.AddNewRecord();
            NewDataSet();
            SetFormularsicht(true);
            // SetFormularsicht setzt m_Formularsicht erst danach; die Felder wie beim Doppelklick füllen
            OnChangeAktRecord();
        }

        private void Menu_Datei_Anfuegen_Click(object sender, System.EventArgs e)
        {
            Data_Set.Append_from_File();

            if (!Data_Set.DataSetExists()) return;

            this.firstAnalysis = false;
            SetListensicht(true);
            Data_Set.GetFirstRecord();
        }

        private void Menu_Datei_Import_Click(object sender, System.EventArgs e)
        {
        }

        private void Menu_Datei_Import_DAS_Click(object sender, EventArgs e)
        {
            // Das alte DAS-Menü führt denselben Import wie "DAS 48" aus.
            mnFileDAS48_Click(sender, e);
        }

        private void vonDateiToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Patientenliste (Auftragsnummer, Vorname, Name; Tab-getrennt) in die Datensätze übernehmen
            Data_Set.Datei_Import();

            if (!Data_Set.DataSetExists()) return;

            SetListensicht(true);
            Data_Set.GetFirstRecord();
        }

        #endregion

        #region Menü Datensatz

        private void Menu_Datensatz_Loeschen_Click(object sender, System.EventArgs e)
        {
            Data_Set.DeleteCurrentRecord();

            // Without records left the data set is closed as by the menu.
            if (Data_Set.GetTotalRecords() == 0)
            {
                Menu_Datei_Schliessen_Click(sender, e);
                // Cancel keeps the empty data set open; its empty list replaces the form fields.
                if (Data_Set.DataSetExists()) SetListensicht(true);
                return;
            }

            // Deleting the last record does not notify the frame, so the views are refreshed here.
            if (m_Listensicht)
                SetListensicht(true);
            else
                Data_Set.GetSpecRecord(Data_Set.GetCurRecordNbr());
        }

        private void Menu_Datensatz_SchreibschutzAufheben_Click(object sender, System.EventArgs e)
        {
            Data_Set.GetCurRecord().Clear_Schreibschutz();
            // OnChangeAktRecord sets the ReadOnly state of the form fields from the record again.
            OnChangeAktRecord();
        }

        #endregion

        #region Menü Scanner

        private void Menu_Scanner_Messen_Click(object sender, System.EventArgs e)
        {
            string scannerId = (string)rkDalnerel.GetValue("ScannerID", string.Empty);
            // Ohne gespeicherten Scanner zuerst den Scanner auswählen lassen
            if (scannerId == string.Empty)
            {
                Menu_Scanner_Auswaehlen_Click(sender, e);
                scannerId = (string)rkDalnerel.GetValue("ScannerID", string.Empty);
                if (scannerId == string.Empty) return;
            }
            string manufacturer = (string)rkDalnerel.GetValue("ScannerManufacturer", string.Empty);
            string description = (string)rkDalnerel.GetValue("ScannerDescription", string.Empty);
            string scannerName = manufacturer + " | " + description;
            if (manufacturer == string.Empty)
                scannerName = "unknown scanner";

            checkForValidScanner(manufacturer, description);

            // A scanner chosen in the Expert menu gives the OCR correction; otherwise the ini
            // value is used, or 1 when the ini has none (-1).
            double ocrCorrection;
            int scannerIndex = GetSelectedScannerFromExpertMenu();
            if (scannerIndex != -1)
                ocrCorrection = Ini.KnownScannersList[scannerIndex].OCRCorrection;
            else
                ocrCorrection = GetOCRCorrectionFromIni(1D);

            // WIA: den gespeicherten Scanner suchen und die Vorlage als Bitmap holen
            string sOutTempPath = Ini.TempRoot + "scan_in.bmp";
            try { File.Delete(sOutTempPath); }
            catch { }
            bool gescannt = false;
            try
            {
                WIA.Device wiaDevice = null;
                foreach (WIA.DeviceInfo info in new WIA.DeviceManager().DeviceInfos)
                {
                    if (info.DeviceID == scannerId)
                    {
                        wiaDevice = info.Connect();
                        break;
                    }
                }
                if (wiaDevice != null)
                {
                    WIA.Item wiaItem = wiaDevice.Items[1];
                    WIA.ImageFile wiaImage = (WIA.ImageFile)wiaItem.Transfer(WIA.FormatID.wiaFormatBMP);
                    wiaImage.SaveFile(sOutTempPath);
                    gescannt = true;
                }
            }
            catch
            {
                gescannt = false;
            }
            if (!gescannt)
            {
                System.Windows.Forms.MessageBox.Show(Ini.m_MsgBoxText[4] /* Kein Image-Aquisition-Dienst vorhanden! */,
                                            Ini.m_MsgBoxCaption[4] /* Warnung! */,
                                            MessageBoxButtons.OK,
                                            System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }

            BMP b_out;
            BMPRead b_in;
            ScanZeitUhr.Start();
            SetScanWaitsicht(true);

            b_out = new BMP(sOutTempPath);
            b_in = new BMPRead(ref b_out);
            BMP_auswerten(ref b_in, scannerName, 0, ocrCorrection);
            // The bitmap is released so scan_in.bmp is not locked for the next scan.
            b_out.AktBitmap.Dispose();
            b_out = null;

            firstAnalysis = true;
        }

        // Fortschrittsbalken während der Scan-Warteansicht nach der Scanzeit weiterschieben
        private void SekundenTicker_Tick(object sender, EventArgs e)
        {
            if (!m_ScanWaitsicht) return;
            ScanProgressBar.Value = ScanZeitUhr.Sekunden % ScanProgressBar.Maximum;
        }

        #endregion

        #region Menü Hilfe

        private void aboutDalnerelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            About aboutForm = new About();
            aboutForm.ShowDialog();
            // Closing the About window with Alt pressed shows the Expert menu.
            if (aboutForm.closedWithAlt)
                mnuExpert.Visible = true;
            aboutWindowUsed = true;
        }

        #endregion

        #region Formularfelder

        private void checkBoxMale_MouseClick(object sender, MouseEventArgs e) {
            Data_Set.GetCurRecord().Sex_Male = true;
            Data_Set.m_modified = true;
            checkBoxMale.CheckState = CheckState.Checked;
            checkBoxFemale.CheckState = CheckState.Unchecked;
        }

        private void Box_Test_Enter(object sender, EventArgs e)
        {
            // Das Testfeld ist immer schreibgeschützt; der Fokus geht gleich weiter.
            Box_AuftrNr.Focus();
        }

        #endregion
    }
}
