/*
 * Handles the main form's menu and control events and builds the kit legend texts the form shows.
 * The export handlers save the current record number, call a Data_Set export and then pass that
 * number to GetSpecRecord so the same record is current again. Option toggles write a value under
 * the current user's registry key and then call their status handler, which reads the value back
 * and sets the checkmark. The legend helpers walk a kit's allergen slots in Ini.m_Kits and match
 * their ids against Ini.m_mixTexts. The camera code needs OpenCam to fill g_ModIndexCam before
 * StartCam reads its first entry.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using System.Reflection;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using TCD;
using PdfSharp.Pdf.IO;
using System.Reflection.Emit;


namespace Dalnerel
{
    public partial class Bio_Frame : Form
    {

        #region globals


        #endregion

        #region Standard Variables from VisualStudio Designer
        /// <summary>
        /// Marks the current record as female and flags the data set as modified. Both checkboxes
        /// are set explicitly, so the pair stays mutually exclusive whatever state the click itself
        /// left on the clicked box.
        /// </summary>
        private void checkBoxFemale_MouseClick(object sender, MouseEventArgs e) {
            Data_Set.GetCurRecord().Sex_Male = false;
            Data_Set.m_modified = true;
            checkBoxMale.CheckState = CheckState.Unchecked;
            checkBoxFemale.CheckState = CheckState.Checked;
        }


        /// <summary>
        /// Does nothing on an empty data set. Otherwise it saves the current record number, runs
        /// the ASTM export and hands that number back to GetSpecRecord, so the record that was
        /// current before the export is current again afterwards.
        /// </summary>
        private void Click_Export_ASTM(object sender, EventArgs e)
		{
			if (Data_Set.GetTotalRecords() == 0)
				return;
			int recordNbr = Data_Set.GetCurRecordNbr();
			Data_Set.Export_ASTM();
			Data_Set.GetSpecRecord(recordNbr);
		}

		/// <summary>
		/// Uses the same guard and the same save, export and restore order as Click_Export_ASTM,
		/// but runs the XLS export.
		/// </summary>
		private void Click_Export_XLS(object sender, EventArgs e)
		{
			if (Data_Set.GetTotalRecords() == 0)
				return;
            int recordNbr = Data_Set.GetCurRecordNbr();
			Data_Set.Export_XLS();
			Data_Set.GetSpecRecord(recordNbr);
		}

		/// <summary>
		/// Uses the same guard and the same save, export and restore order as Click_Export_ASTM,
		/// but runs the XML export.
		/// </summary>
		private void Click_Export_XML(object sender, EventArgs e)
		{
			if (Data_Set.GetTotalRecords() == 0)
				return;
			int recordNbr = Data_Set.GetCurRecordNbr();
			Data_Set.Export_XML();
			Data_Set.GetSpecRecord(recordNbr);
		}

        /// <summary>
        /// Shows a fixed warning box. Click_Export_PDF calls it whenever the language setting is
        /// anything other than "EUR".
        /// </summary>
        private void ShowPDFWarning()
        { 
             MessageBox.Show("The pdf-export function has been removed from the software.\n" +
                             "Please use a pdf-converter like PDF24Creator (https://de.pdf24.org/).\n" +
                             "Windows 10 has a build in pdf-printer called \"Microsoft Print to PDF\".", @"Warning");
        }

        /// <summary>
        /// The language check comes first. For any Ini.m_Sprache other than "EUR" the warning is
        /// shown and the method returns, before the record count is even checked. For "EUR" it goes
        /// on to the usual save, export and restore sequence, passing false to Export_PDF.
        /// mnuPDFEuroBioClasse6_Click passes true and has no language check.
        /// </summary>
        private void Click_Export_PDF(object sender, EventArgs e)
        {
            if (Ini.m_Sprache == "EUR")
            {
            }
            else
            {
                ShowPDFWarning();
                return;
            }
            
            if (Data_Set.GetTotalRecords() == 0)
				return;
			int recordNbr = Data_Set.GetCurRecordNbr();
			Data_Set.Export_PDF(false);
			Data_Set.GetSpecRecord(recordNbr);
		}

		private void Click_Export_TXT(object sender, EventArgs e)
		{
			if (Data_Set.GetTotalRecords() == 0)
				return;
			int recordNbr = Data_Set.GetCurRecordNbr();
			Data_Set.Export_TXT();
			Data_Set.GetSpecRecord(recordNbr);
		}



		/// <summary>
		/// Shows the DAS notice first, then the expert dialog. After OK it reads the file name,
		/// image directory and rename flag from DASExpertDialog's static members. If the import
		/// result is 0, the method returns early, and that early return also skips the DPI label
		/// refresh at the end. Cancelling the dialog still refreshes the label.
		/// </summary>
		private void Menu_Datei_Import_DAS_Expert_Click(object sender, EventArgs e) {
            ShowDasMessageBoard();
            using (Form imageDlg = new DASExpertDialog())
            {
                var dr = imageDlg.ShowDialog(this);
                if (dr == DialogResult.OK)
                {
                    string XOutFullFilename = DASExpertDialog.XOutFilename;
                    string imageDirectory = DASExpertDialog.imageDirectory;
                    DAS_Import48 import = new DAS_Import48(XOutFullFilename, imageDirectory);
                    bool changeFilename = DASExpertDialog.changeFilename;
                    if (import.result == 0)
                        return;

                    ImportDAS48(import, changeFilename);
                }
            }

            // GetValue returns 0 when "DAS_dpi" is missing. The unboxing cast to int requires the
            // value to be stored as a DWORD.
            int regDPI = (int)rkDalnerel.GetValue("DAS_dpi", 0);
            mnExpertDPI.Text = "Registry DPI-value: " + regDPI;
        }

        /// <summary>
        /// Reads the stored state and writes its opposite to both the menu checkmark and the
        /// registry, so the checkmark follows the stored value rather than its own earlier state.
        /// </summary>
        private void Menu_Customize_UseDASAssay_Click(object sender, System.EventArgs e)
        {
            bool checkMarker = GetOverrideDASAssay();

            if (checkMarker)
			{
				this.Menu_Customize_UseDASAssay.Checked = false;
                SetOverrideDASAssay(false);
            }
			else
			{
				this.Menu_Customize_UseDASAssay.Checked = true;
                SetOverrideDASAssay(true);
            }
        }

        /// <summary>
        /// Copies the stored override flag into both the menu checkmark and the
        /// DASOverwriteAssayType field, so the two start out in agreement with the registry.
        /// </summary>
        void checkForDASOverwrite()
        {
            bool check = GetOverrideDASAssay();
            Menu_Customize_UseDASAssay.Checked = check;
            DASOverwriteAssayType = check;
        }

        /// <summary>
        /// Writes true as the default. GetOverrideDASAssay calls this when reading the stored value
        /// throws.
        /// </summary>
        public void InitOverrideDASAssay()
        {
            rkDalnerel.SetValue("DASOverwrite", true);
            Menu_Customize_UseDASAssay.Checked = true;
            DASOverwriteAssayType = true;
        }

        /// <summary>
        /// RegistryKey.SetValue stores a bool as its string form, "True" or "False". That is why
        /// GetOverrideDASAssay compares against the string "True".
        /// </summary>
        public void SetOverrideDASAssay(bool value)
        {
            rkDalnerel.SetValue("DASOverwrite", value);
            DASOverwriteAssayType = value;
        }

        /// <summary>
        /// Returns false when the value is missing, because GetValue then gives null, the cast
        /// gives null, and null does not equal "True". If the stored value is not a string, the
        /// cast throws. The catch then rewrites it as true, but this call still returns false; only
        /// the next read sees true.
        /// </summary>
        public bool GetOverrideDASAssay()
        {
            bool check = false;
            try
            {
                string value = (string)rkDalnerel.GetValue("DASOverwrite");
                if (value == "True")
                    check = true;
            }
            catch
            {
                InitOverrideDASAssay();
            }
            return check;
        }


        /// <summary>
        /// Acts on the checkmark's current state: a checked item is disabled and an unchecked one
        /// is enabled. Each branch then sets the checkmark itself.
        /// </summary>
        private void Menu_Customize_PerformSystemcheck_Click(object sender, EventArgs e)
        {
            if (this.Menu_Customize_PerformSystemcheck.Checked)
            {
                disableSystemcheck();
            }
            else
            {
                enableSystemcheck();
            }
        }

        /// <summary>
        /// Sets Globals.b_KalibIndex1 to 21 and lets Ini.SetKit21AsSystemCheck apply that kit.
        /// </summary>
        public void enableSystemcheck()
        {
            this.Menu_Customize_PerformSystemcheck.Checked = true;
            Globals.b_KalibIndex1 = 21;
            Ini.SetKit21AsSystemCheck();
        }

        /// <summary>
        /// Sets Globals.b_KalibIndex1 to 9999 and re-runs Ini.Initialize, which undoes what
        /// enableSystemcheck applied through Ini.
        /// </summary>
        public void disableSystemcheck()
        {
            this.Menu_Customize_PerformSystemcheck.Checked = false;
            Globals.b_KalibIndex1 = 9999;
            Ini.Initialize();
        }


        /// <summary>
        /// Centres the version label, then shifts it right by 7.5% of the client width and up by 2%
        /// of the client height. Example: a 1000x800 client area and a 100x20 label give Left = 450
        /// + 75 = 525 and Top = 390 − 16 = 374. Colour and text depend on Ini.Version_Vet.
        /// ActivateWarning runs after them so that its red can override them.
        /// </summary>
        private void Bio_Frame_SizeChanged(object sender, EventArgs e)
        {
            if (!Ini.Version_Vet)
            {
                this.lblVersion.Left = (ClientSize.Width - lblVersion.Size.Width) / 2 + (int)(ClientSize.Width * 0.075);
                this.lblVersion.Top = (ClientSize.Height - lblVersion.Size.Height) / 2 - (int)(ClientSize.Height * 0.02);
                lblVersion.ForeColor = Color.FromArgb(13, 130, 201);
                lblVersion.Text = "6.03.03 Human";
            }
            else
            {
                this.lblVersion.Left = (ClientSize.Width - lblVersion.Size.Width) / 2 + (int)(ClientSize.Width * 0.075);
                this.lblVersion.Top = (ClientSize.Height - lblVersion.Size.Height) / 2 - (int)(ClientSize.Height * 0.02);
                lblVersion.ForeColor = Color.FromArgb(0, 172, 168);
                lblVersion.Text = "6.03.03 Veterinary";
            }

            ActivateWarning();

            // The first call only clears firstStartForUpdate. Every later call runs
            // Control.Update, which paints any invalidated area at once.
            if (firstStartForUpdate)
                firstStartForUpdate = false;
            else
                Update();
        }

        /// <summary>
        /// Turns the label red when temporary DAS results are written or image loading is allowed.
        /// Otherwise it leaves whatever colour the caller set.
        /// </summary>
        public void ActivateWarning()
        {
            if (DAS_Import48.writeTempResults || Globals.allowLoadingOfImagesInUserVersion)
                this.lblVersion.ForeColor = Color.Red;
        }

        /// <summary>
        /// Estimates how many lines the kit's legend takes in the given text box. A kit number of
        /// −1 gives 0. The slot range starts at 8, or at StreifenStart if that is nonzero, or at 1
        /// for a Chip33 record. The count is Streifenzahl minus 3 for Chip33, or minus the start
        /// otherwise. In the test version the start is 0 and the count stays at the full
        /// Streifenzahl. Example: Streifenzahl 20 and StreifenStart 0 on a normal record give slots
        /// 8 to 19.
        /// </summary>
        public static int numberOfLegendsForKit(int kitNumber, TextBox boxToRenderIn)
        {
            if (kitNumber == -1)
            {
                return 0;
            }
            else
            {



                int counter = 0;

                Bio_Chip strip = Data_Set.GetCurRecord();
                int from = 8;
                if (Ini.m_Kits[kitNumber].StreifenStart != 0) from = Ini.m_Kits[kitNumber].StreifenStart;
                if (strip.Is_Chip33) from = 1;

                int count = Ini.m_Kits[kitNumber].Streifenzahl;
                if (Ini.m_Testversion)
                {
                    from = 0;
                }
                else
                {
                    if (strip.Is_Chip33)
                        count = count - 3;
                    else
                        count = count - from;
                }

                int width = boxToRenderIn.Width;
                Font font = boxToRenderIn.Font;

                // iterate over allergene reacting to the ini/panel
                for (int j = from; j < from + count; j++)
                {
                    // find out what belongs to the allergenetext
                    String allergeneTextID = Ini.m_Kits[kitNumber].Allergen[j];
                    // Only allergen texts that contain a space take part. The id is the part
                    // before the first space, so a text with no space, or one that starts with a
                    // space (which gives an empty id), adds nothing.
                    int indexOfLineShift = allergeneTextID.IndexOf(' ');

                    if (indexOfLineShift == -1)
                    {
                        // no shift to the left
                        ;
                    }
                    else
                    {
                        allergeneTextID = allergeneTextID.Substring(0, indexOfLineShift);

                        if (allergeneTextID.Length > 0)
                        {
                            // Scans all 99 slots from 0 to 98 without stopping at the first match.
                            // Duplicate ids in m_mixTexts are therefore each counted, and the
                            // comparison ignores case.
                            for (int idxText = 0; idxText < 99; idxText++)
                            {
                                if (Ini.m_mixTexts[idxText] != null)
                                {
                                    if (Ini.m_mixTexts[idxText].Id.ToLower() == allergeneTextID.ToLower())
                                    {
                                        String textToRender = Ini.m_mixTexts[idxText].Id + '\t' + Ini.m_mixTexts[idxText].Legend + System.Environment.NewLine;
                                        // The rendered width is compared with the box width. A
                                        // line wider than the box counts as exactly two lines,
                                        // whether it is slightly or several times wider.
                                        var renderSize = TextRenderer.MeasureText(textToRender, font).Width;
                                        counter++;
                                        if (renderSize > width) counter++;
                                    }
                                }
                            }
                        }
                    }
                }
                return counter;
            }
        }

        /// <summary>
        /// Counts non-overlapping matches, because each search resumes after the previous match.
        /// Example: "aaaa" with "aa" gives 2. An empty substring gives 0, because it would match at
        /// every offset and the offset would never advance.
        /// </summary>
        public static int NumberOfOccurences(string source, string substring)
        {
            int count = 0;
            int offset = 0;

            if (substring != "")
            {
                while ((offset = source.IndexOf(substring, offset, StringComparison.InvariantCulture)) != -1)
                {
                    offset += substring.Length;
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Uses the same slot range and id matching as the text-box overload, but counts lines by
        /// "&lt;BREAK&gt;" markers: each match adds its marker count plus one. Example:
        /// "a&lt;BREAK&gt;b&lt;BREAK&gt;c" adds 3. There is no −1 check, so kitNumber must be a
        /// valid index into Ini.m_Kits.
        /// </summary>
        public static int numberOfLegendsForKit(int kitNumber)
        {
            int counter = 0;

            Bio_Chip strip = Data_Set.GetCurRecord();
            int from = 8;
            if (Ini.m_Kits[kitNumber].StreifenStart != 0) from = Ini.m_Kits[kitNumber].StreifenStart;
            if (strip.Is_Chip33) from = 1;

            int count = Ini.m_Kits[kitNumber].Streifenzahl;
            if (Ini.m_Testversion)
            {
                from = 0;
            }
            else
            {
                if (strip.Is_Chip33)
                    count = count - 3;
                else
                    count = count - from;
            }

            // iterate over allergene reacting to the ini/panel
            for (int j = from; j < from + count; j++)
            {
                // find out what belongs to the allergenetext
                String allergeneTextID = Ini.m_Kits[kitNumber].Allergen[j];
                int indexOfLineShift = allergeneTextID.IndexOf(' ');

                if (indexOfLineShift == -1)
                {
                    // no shift to the left
                    ;
                }
                else
                {
                    allergeneTextID = allergeneTextID.Substring(0, indexOfLineShift);

                    if (allergeneTextID.Length > 0)
                    {
                        for (int idxText = 0; idxText < 99; idxText++)
                        {
                            if (Ini.m_mixTexts[idxText] != null)
                            {
                                if (Ini.m_mixTexts[idxText].Id.ToLower() == allergeneTextID.ToLower())
                                {
                                    counter += NumberOfOccurences(Ini.m_mixTexts[idxText].Legend, "<BREAK>") + 1;
                                }
                            }
                        }
                    }
                }
            }

            return counter;
        }

        /// <summary>
        /// The count depends only on Ini.m_mixTexts. Every entry whose id is "drugs", ignoring
        /// case, adds its "&lt;BREAK&gt;" count plus one. This matches the number of lines
        /// getDrugLegendsForKit produces.
        /// </summary>
        public static int numberOfDrugLegendsForKit(int kitNumber)
        {
            int counter = 0;

            Bio_Chip strip = Data_Set.GetCurRecord();

            for (int idxText = 0; idxText < 99; idxText++)
            {
                if (Ini.m_mixTexts[idxText] != null)
                {
                    if (Ini.m_mixTexts[idxText].Id.ToLower() == "drugs")
                    {
                        counter += NumberOfOccurences(Ini.m_mixTexts[idxText].Legend, "<BREAK>") + 1;
                    }
                }
            }

            return counter;
        }

        /// <summary>
        /// Joins every "drugs" legend. Each "&lt;BREAK&gt;" becomes a new line followed by seven
        /// spaces and a tab, so continuation lines line up under the text column. Each entry ends
        /// with a new line, and the result is empty when no entry matches.
        /// </summary>
        public static String getDrugLegendsForKit(int kitNumber)
        {
            String drugString = string.Empty;

            Bio_Chip strip = Data_Set.GetCurRecord();

            for (int idxText = 0; idxText < 99; idxText++)
            {
                if (Ini.m_mixTexts[idxText] != null)
                {
                    if (Ini.m_mixTexts[idxText].Id.ToLower() == "drugs")
                    {
                        drugString += Ini.m_mixTexts[idxText].Legend.Replace("<BREAK>", System.Environment.NewLine + "       \t") + System.Environment.NewLine;
                    }
                }
            }

            return drugString;
        }

        /// <summary>
        /// Builds the legend text whose lines numberOfLegendsForKit(int) counts. It uses the same
        /// slot range, and a kit number of −1 gives an empty string. Each match writes the id as it
        /// appears in the allergen text, not in m_mixTexts' casing, followed by two spaces, a tab
        /// and the legend with the same "&lt;BREAK&gt;" indentation as the drug legends.
        /// </summary>
        public static String getLegendsForKit(int kitNumber)
        {
            String allergenitString = string.Empty;

            if (kitNumber == -1)
            {
                return string.Empty;
            }
            else
            {
                Bio_Chip strip = Data_Set.GetCurRecord();
                int from = 8;
                if (Ini.m_Kits[kitNumber].StreifenStart != 0) from = Ini.m_Kits[kitNumber].StreifenStart;
                if (strip.Is_Chip33) from = 1;

                int count = Ini.m_Kits[kitNumber].Streifenzahl;
                if (Ini.m_Testversion)
                {
                    from = 0;
                }
                else
                {
                    if (strip.Is_Chip33)
                        count = count - 3;
                    else
                        count = count - from;
                }

                // iterate over allergene reacting to the ini/panel
                for (int j = from; j < from + count; j++)
                {
                    // find out what belongs to the allergenetext
                    String allergeneTextID = Ini.m_Kits[kitNumber].Allergen[j];
                    int indexOfLineShift = allergeneTextID.IndexOf(' ');

                    if (indexOfLineShift == -1)
                    {
                        // no shift to the left
                        ;
                    }
                    else
                    {
                        allergeneTextID = allergeneTextID.Substring(0, indexOfLineShift);

                        if (allergeneTextID.Length > 0)
                        {
                            for (int idxText = 0; idxText < 99; idxText++)
                            {
                                if (Ini.m_mixTexts[idxText] != null)
                                {
                                    if (Ini.m_mixTexts[idxText].Id.ToLower() == allergeneTextID.ToLower())
                                    {
                                        allergenitString +=
                                            allergeneTextID + "  \t" +
                                            Ini.m_mixTexts[idxText].Legend.Replace("<BREAK>", System.Environment.NewLine + "       \t") + System.Environment.NewLine;
                                    }
                                }
                            }
                        }
                    }
                }
                return allergenitString;
            }
        }

        /// <summary>
        /// An invalid panel id clears the text box and changes nothing else. A valid id that maps
        /// to kit −1 leaves the record unchanged, but the form is still invalidated and
        /// OnChangeAktRecord still runs. For any other kit, the kit, OCR id and strip count are all
        /// set before ReEvaluate runs, and then the record is flagged as changed.
        /// </summary>
        private void btOCRUpdate_Click(object sender, EventArgs e)
        {
			String newPanelId = tbOCRPanelID.Text;
			if (panels.IsValidPanelID(newPanelId))
			{
				Bio_Chip thisStrip = Data_Set.GetCurRecord();
                int newKit = Convert.ToInt32(panels.MapPanelID2KitNr(newPanelId));
                if (newKit != -1)
                {
                    thisStrip.SetTestKit(newKit);
                    thisStrip.OCRPanelID = newPanelId;
                    thisStrip.SetStreifenZahl(Ini.m_Kits[newKit].Streifenzahl);
                    // Only a strip count of exactly 33 selects the Chip33 layout. Any other count
                    // calls UnsetChip33 with 8, the same value the legend helpers use as the
                    // default first slot.
                    if (thisStrip.StreifenZahl == 33)
                    {
                        thisStrip.SetChip33();
                    }
                    else
                    {
                        thisStrip.UnsetChip33(8);
                    }

                    thisStrip.ReEvaluate();
                    Data_Set.m_modified = true;
                    thisStrip.OCRChanged = true;
                }
                Invalidate();
				OnChangeAktRecord();
			}
			else
				tbOCRPanelID.Text = string.Empty;
		}

        /// <summary>
        /// Does nothing in the test version. The static FlexibleMessageBox.FONT is set to 12-point
        /// bold before every Show. checkForValidScanner sets the same static to a regular-weight
        /// font, so whichever method runs last decides the font.
        /// </summary>
        private void ShowDasMessageBoard()
        {
            if (Ini.m_Testversion) return;

            string hit = Ini.m_Meldungen[31] + System.Environment.NewLine;   // Use the new DAS import only with the assay version 03.01.05 or higher!
            hit += Ini.m_Meldungen[32] + System.Environment.NewLine; // It has options for changed file names, scaling and the possibility to import images
            hit += Ini.m_Meldungen[33] + System.Environment.NewLine;
            string hitCaption = Ini.m_Meldungen[30];
            System.Drawing.FontFamily hitFont = new FontFamily("Microsoft Sans Serif");
            System.Drawing.Font font = new Font(hitFont, 12, FontStyle.Bold);
            FlexibleMessageBox.FONT = font;
            FlexibleMessageBox.Show(hit, hitCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void mnFileDAS48_Click(object sender, EventArgs e)
        {
            ShowDasMessageBoard();

            // The parameterless import is used here, and its result is passed on with the rename
            // flag fixed at true. A result of 0 returns early and also skips the DPI label refresh
            // below.
            DAS_Import48 import = new DAS_Import48();
            if (import.result == 0)
                return;

            ImportDAS48(import, true);

            // show currently used DPI-value
            int regDPI = (int)rkDalnerel.GetValue("DAS_dpi", 0);
            mnExpertDPI.Text = "Registry DPI-value: " + regDPI;
        }

        /// <summary>
        /// Follows the same flow as Menu_Datei_Import_DAS_Expert_Click, for the second menu entry
        /// that offers the expert import.
        /// </summary>
        private void mnFileDAS48Expert_Click(object sender, EventArgs e)
        {
            ShowDasMessageBoard();

            using (Form imageDlg = new DASExpertDialog())
            {
                var dr = imageDlg.ShowDialog(this);
                if (dr == DialogResult.OK)
                {
                    string XOutFullFilename = DASExpertDialog.XOutFilename;
                    string imageDirectory = DASExpertDialog.imageDirectory;
                    DAS_Import48 import = new DAS_Import48(XOutFullFilename, imageDirectory);
                    bool changeFilename = DASExpertDialog.changeFilename;
                    if (import.result == 0)
                        return;

                    ImportDAS48(import, changeFilename);
                }
            }

            int regDPI = (int)rkDalnerel.GetValue("DAS_dpi", 0);
            mnExpertDPI.Text = "Registry DPI-value: " + regDPI;
        }


        private void mnuActivateTestversion_Click(object sender, EventArgs e)
        {
            // Writes "ja" and quits the application right away. mnuStatusTestversion_Click
            // compares against this exact string.
            Registry.SetValue("HKEY_CURRENT_USER\\Software\\Dalnerel Image Software Version 4\\Dalnerel", "Testversion", "ja", RegistryValueKind.String);
            mnuStatusTestversion.Checked = true;
            Application.Exit();
        }

        private void mnuDeactivateTestversion_Click(object sender, EventArgs e)
        {
            // Writes "nein" and quits the application right away.
            Registry.SetValue("HKEY_CURRENT_USER\\Software\\Dalnerel Image Software Version 4\\Dalnerel", "Testversion", "nein", RegistryValueKind.String);
            mnuStatusTestversion.Checked = false;
            Application.Exit();
        }

        private void mnuStatusTestversion_Click(object sender, EventArgs e)
        {
            // Registry.GetValue returns "nein" when the value is missing and null when the key is
            // missing. Anything other than exactly "ja" leaves the item unchecked.
            string val = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\Dalnerel Image Software Version 4\\Dalnerel", "Testversion", "nein");
            if (val == "ja")
                mnuStatusTestversion.Checked = true;
            else
                mnuStatusTestversion.Checked = false;
        }

        private void mnuAllowImageLoad_Click(object sender, EventArgs e)
        {
            if (mnuAllowImageLoad.Checked)
                Globals.allowLoadingOfImagesInUserVersion = true;
            else
                Globals.allowLoadingOfImagesInUserVersion = false;

            // The image imports follow the switch at once, by the rule Bio_Frame_Load applies at
            // start; the size handler sets the version colour (red while loading is allowed).
            bool bilder = Ini.m_Testversion || Globals.allowLoadingOfImagesInUserVersion;
            Menu_Datei_Import_DAS_Expert.Visible = bilder;
            mnFileDAS48Expert.Visible = bilder;
            mnFileOpenArchive.Visible = bilder;
            // Passes nulls, which the size handler never reads. The call repositions and recolours
            // the version label and, after the first start, forces a repaint.
            Bio_Frame_SizeChanged(null, null);
        }

        /// <summary>
        /// Draws debug overlays straight onto the picture box through CreateGraphics, so the next
        /// normal repaint erases them. The event arguments are treated as mouse arguments to tell
        /// the buttons apart.
        /// </summary>
        private void BitmapGrafik_Click(object sender, EventArgs e)
        {
            if (BitmapGrafik.Image != null)
            {
                Bio_Chip strip = Data_Set.GetCurRecord();

                Graphics g = BitmapGrafik.CreateGraphics();

                if (((MouseEventArgs)e).Button == MouseButtons.Left)
                {
                    // Draws segments from row i to row i+1 for i from 0 to 1030, covering rows 0
                    // to 1031. In red, x is the row's grey value divided by 256 times the width.
                    // In blue, it is the first derivative plus 100, scaled the same way. Example:
                    // width 256, grey value 128, height 516 and row 500 give the point (128, 250).
                    for (int i = 0; ; i++)
                    {
                        if (i > 1030) break;
                        int li1 = (int)((strip.GetZeilenGrauwert(i) / 256.0) * BitmapGrafik.Width);
                        int lk1 = (int)((double)i / 1032 * BitmapGrafik.Height);
                        int li2 = (int)((strip.GetZeilenGrauwert(i + 1) / 256.0) * BitmapGrafik.Width);
                        int lk2 = (int)((double)(i + 1) / 1032 * BitmapGrafik.Height);
                        g.DrawLine(Pens.Red, new Point(li1, lk1), new Point(li2, lk2));
                        li1 = (int)(((strip.GetAbleitung1(i) + 100) / 256.0) * BitmapGrafik.Width);
                        lk1 = (int)((double)i / 1032 * BitmapGrafik.Height);
                        li2 = (int)(((strip.GetAbleitung1(i + 1) + 100) / 256.0) * BitmapGrafik.Width);
                        lk2 = (int)((double)(i + 1) / 1032 * BitmapGrafik.Height);
                        g.DrawLine(Pens.Blue, new Point(li1, lk1), new Point(li2, lk2));

                    }
                }

                // Whites out each strip's rows, from von to bis, scaled by height/1032. The
                // rectangles span the full width minus one pixel.
                if (((MouseEventArgs)e).Button == MouseButtons.Right)
                {
                    int li = 0;
                    int wi = BitmapGrafik.Width - 1;
                    for (int i = 0; i < strip.StreifenZahl; i++)
                    {
                        int von = (int)((strip.MessStreifen[i].von / 1032.0) * BitmapGrafik.Height);
                        int bis = (int)((strip.MessStreifen[i].bis / 1032.0) * BitmapGrafik.Height);
                        g.FillRectangle(Brushes.White, new Rectangle(li, von, wi, bis - von));
                    }
                }
                // The Graphics is disposed only at the end of the normal path; an exception while
                // drawing skips this call.
                g.Dispose();
            }

        }

        /// <summary>
        /// Tries to show the existing form. Any exception, such as the one from a null field or a
        /// form disposed after closing, leads to a new DebugInformation being created and shown.
        /// </summary>
        private void mnuShowDebugInformation_Click(object sender, EventArgs e)
        {
            try
            {
                debugForm.Show();
            }
            catch
            {
                debugForm = new DebugInformation();
                debugForm.Show();
            }
        }

        /// <summary>
        /// Runs the same save, export and restore sequence, but passes true to Export_PDF and skips
        /// the language check of Click_Export_PDF.
        /// </summary>
        private void mnuPDFEuroBioClasse6_Click(object sender, EventArgs e)
        {
            if (Data_Set.GetTotalRecords() == 0)
                return;
            int recordNbr = Data_Set.GetCurRecordNbr();
            Data_Set.Export_PDF(true);
            Data_Set.GetSpecRecord(recordNbr);
        }


        /// <summary>
        /// Uses debugForm as the output target of SimpleCheckIni, after clearing it. Unlike
        /// mnuShowDebugInformation_Click, this method creates no form, so debugForm must already
        /// hold one.
        /// </summary>
        private void checkINIfileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            debugForm.ClearText();
            Ini.SimpleCheckIni(debugForm);
        }
        #endregion

        #region CSV - Export of current datset
        /// <summary>
        /// Returns when no data set exists. The dialog starts in FileRoot\Exports, which
        /// CreateDirectory makes if it is missing and leaves alone if it exists. Overwriting asks
        /// for confirmation, and cancelling writes nothing. The file is written as UTF-8 and
        /// replaced entirely, not appended to.
        /// </summary>
        private void exportCurrentDataSetToCsvToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!Data_Set.DataSetExists())
                return;
            SaveFileDialog fd = new SaveFileDialog();
            fd.Filter = "CSV-File(*.csv)|*.csv";
            fd.FileName = "Export";
            fd.InitialDirectory = Ini.FileRoot + "Exports\\";
            Directory.CreateDirectory(fd.InitialDirectory);
            fd.OverwritePrompt = true;
            if (fd.ShowDialog() != DialogResult.OK) return;

            int numberOfRecords = Data_Set.Count;
            // Invariant culture keeps the decimal point as '.', so numbers never bring in a comma
            // and no number can contain the ';' separator.
            System.Globalization.CultureInfo inv = System.Globalization.CultureInfo.InvariantCulture;
            // Records are read 1-based, from 1 to Count. Each record gives one line: its fields
            // separated by ';', then the grey value of each of its strips.
            using (StreamWriter csv = new StreamWriter(fd.FileName, false, System.Text.Encoding.UTF8))
            for (int Index = 1; Index <= numberOfRecords; Index++)
            {
                Bio_Chip strip = Data_Set.ReadSpecRecord(Index);

                float background = strip.hintergrund;
                float overrideBackground = strip.korrigierterHintergrund;
                int lfdNr = strip.LfdNr;
                int invalid = strip.Invalid;
                int testKit = strip.TestKit;
                bool isChip33 = strip.Is_Chip33;
                Bio_Chip.Graustreifen[] stripes = strip.MessStreifen;

                // Example line: "12.5;10;3;0;7;False", followed by one grey value per strip. The
                // bool is written as "True" or "False".
                string zeile = string.Join(";", background.ToString(inv), overrideBackground.ToString(inv), lfdNr, invalid, testKit, isChip33);
                // The column count follows each record's StreifenZahl, so lines in the same file
                // can differ in length.
                for (int i = 0; i < strip.StreifenZahl; i++)
                    zeile += ";" + stripes[i].Grauwert.ToString(inv);
                csv.WriteLine(zeile);
            }
        }
        #endregion


        /********************
         * 
         *  Europe - Datumsformate:

            tt.MM.jj
            yyyy-MM-dd

            [English (United Kingdom)]
            dd/MM/yyyy

            [German (Germany)]
            dd.MM.yyyy

         * 
         * */
        #region dateformats
        private string GetDateFormatExample()
        {
            // Finds the ShortDatePattern property of the current culture by reflection, using a
            // name-contains test, and returns it in lower case. Example: "dd.MM.yyyy" becomes
            // "dd.mm.yyyy". If no property matches, the result is an empty string.
            String result = string.Empty;

            System.Globalization.DateTimeFormatInfo dateTimeFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat;

            Type t = dateTimeFormat.GetType();

            PropertyInfo[] pi = t.GetProperties();
            foreach (PropertyInfo p in pi)
            {
                if (p.Name.Contains("ShortDatePattern"))
                    result = p.GetValue(dateTimeFormat, null).ToString();
            }
            return result.ToLower();
        }
        #endregion

        #region 2x5 option
        private void mnuEnable2x5_Click(object sender, EventArgs e)
        {
            // Stores 2. mnuStatus2x5_Click treats only 2 as enabled.
            Registry.SetValue("HKEY_CURRENT_USER\\Software\\Dalnerel Image Software Version 4\\Dalnerel", "Print2x5", 2, RegistryValueKind.DWord);
            mnuStatus2x5_Click(null, null);
        }

        private void mnuDisable2x5_Click(object sender, EventArgs e)
        {
            // Stores 1. The checkmark then shows off, the same as after a reset.
            Registry.SetValue("HKEY_CURRENT_USER\\Software\\Dalnerel Image Software Version 4\\Dalnerel", "Print2x5", 1, RegistryValueKind.DWord);
            mnuStatus2x5_Click(null, null);
        }

        private void mnuReset2x5_Click(object sender, EventArgs e)
        {
            // Stores 0, the same value the status read uses as its default when the entry is
            // missing.
            Registry.SetValue("HKEY_CURRENT_USER\\Software\\Dalnerel Image Software Version 4\\Dalnerel", "Print2x5", 0, RegistryValueKind.DWord);
            mnuStatus2x5_Click(null, null);
        }

        private void mnuStatus2x5_Click(object sender, EventArgs e)
        {
            // The unboxing cast requires a DWORD value. Values 0 and 1 both leave the item
            // unchecked, so the menu cannot tell "disabled" from "reset".
            int val = (int)Registry.GetValue("HKEY_CURRENT_USER\\Software\\Dalnerel Image Software Version 4\\Dalnerel", "Print2x5", 0);
            if (val == 2)
                mnuStatus2x5.Checked = true;
            else
                mnuStatus2x5.Checked = false;
        }
        #endregion

        #region simpleReport
        private void mnuEnableSimpleReport_Click(object sender, EventArgs e)
        {
            // Stores 2. mnuStatusSimpleReport_Click treats only 2 as enabled.
            Registry.SetValue("HKEY_CURRENT_USER\\Software\\Dalnerel Image Software Version 4\\Dalnerel", "SimpleReport", 2, RegistryValueKind.DWord);
            mnuStatusSimpleReport_Click(null, null);
        }

        private void mnuDisableSimpleReport_Click(object sender, EventArgs e)
        {
            // Stores 1. The checkmark then shows off, just as it does after a reset.
            Registry.SetValue("HKEY_CURRENT_USER\\Software\\Dalnerel Image Software Version 4\\Dalnerel", "SimpleReport", 1, RegistryValueKind.DWord);
            mnuStatusSimpleReport_Click(null, null);
        }

        private void mnuResetSimpleReport_Click(object sender, EventArgs e)
        {
            // Stores 0, the same value the status read falls back to when the entry is missing.
            Registry.SetValue("HKEY_CURRENT_USER\\Software\\Dalnerel Image Software Version 4\\Dalnerel", "SimpleReport", 0, RegistryValueKind.DWord);
            mnuStatusSimpleReport_Click(null, null);
        }

        private void mnuStatusSimpleReport_Click(object sender, EventArgs e)
        {
            // Needs a DWORD value. As with the 2x5 option, only 2 sets the checkmark.
            int val = (int)Registry.GetValue("HKEY_CURRENT_USER\\Software\\Dalnerel Image Software Version 4\\Dalnerel", "SimpleReport", 0);
            if (val == 2)
                mnuStatusSimpleReport.Checked = true;
            else
                mnuStatusSimpleReport.Checked = false;
        }
        #endregion



        #region file dropdown
        private void mnFileOpenArchive_Click(object sender, EventArgs e)
        {
            // Appends "Archive" directly to FileRoot, as the CSV export appends "Exports\\", so
            // FileRoot is expected to end with a path separator.
            Process.Start("explorer.exe", Ini.FileRoot + "Archive");
        }
        #endregion



        #region scanner
        /// <summary>
        /// The search starts at index 1, so entry 0 of KnownScannersList is never compared. A
        /// scanner matches only when both its manufacturer and its description contain the list
        /// entry's text, ignoring case. Example: the description "X Scanner 300" matches the type
        /// "scanner 300". A match returns without any message.
        /// </summary>
        private void checkForValidScanner(String manufacturer, String description)
        {
            bool found = false;

            for (int i = 1; i < Ini.KnownScannersList.Length; i++)
            {
                if (manufacturer.ToUpper().Contains(Ini.KnownScannersList[i].Manufacturer.ToUpper()))
                    if (description.ToUpper().Contains(Ini.KnownScannersList[i].Type.ToUpper()))
                    {
                        found = true;
                        break;
                    }
            }

            if (found) return;

            string hit = Ini.m_Meldungen[35] + System.Environment.NewLine; // Your scanner seems not to be validated!
            hit += Ini.m_Meldungen[36] + System.Environment.NewLine; // Please use only those scanners mentioned in the manual!
            hit += Ini.m_Meldungen[37] + System.Environment.NewLine; // Otherwise there is no guarantee of reliable results!

            hit += System.Environment.NewLine;
            // The listed model names are fixed text and are not built from Ini.KnownScannersList.
            hit += "HP Scanjet 2400 \t\t HP Scanjet 3800" + System.Environment.NewLine;
            hit += "HP Scanjet 4500 \t\t HP Scanjet G2410" + System.Environment.NewLine;
            hit += "HP Scanjet G2710 \t\t HP Scanjet G3110" + System.Environment.NewLine;
            hit += "HP Scanjet G4010" + System.Environment.NewLine;
            hit += "Epson Perfection V37 \t Epson Perfection V370" + System.Environment.NewLine;
            hit += "Epson Perfection V600" + System.Environment.NewLine;
            hit += "Microtek ScanMaker i450" + System.Environment.NewLine;
            hit += "Plustek OpticPro St640" + System.Environment.NewLine;

            hit += System.Environment.NewLine;
            // The detected manufacturer and description are shown in angle brackets, separated by
            // a comma.
            hit += Ini.m_Meldungen[38] + '<' + manufacturer + ", " + description + ">" + System.Environment.NewLine; // Current scanner
            hit += System.Environment.NewLine;

            hit += Ini.m_Meldungen[39] + System.Environment.NewLine; // Please clean the scanner plate!

            string hitCaption = Ini.m_Meldungen[34]; // Warning!
            System.Drawing.FontFamily hitFont = new FontFamily("Microsoft Sans Serif");
            // Uses regular weight here, unlike the bold font ShowDasMessageBoard sets on the same
            // static.
            System.Drawing.Font font = new Font(hitFont, 12, FontStyle.Regular);
            FlexibleMessageBox.FONT = font;
            FlexibleMessageBox.Show(hit, hitCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        #endregion

        #region kamera-code




        /// <summary>
        /// Called from native code through the function pointer StartCam registers. When bSaveRaw
        /// is set, the flag is cleared first, so only one buffer is saved per request. The
        /// lBufferSize bytes are copied from native memory into a managed array and written to
        /// "test.raw" in the working directory, replacing any earlier file. The constant 42 is
        /// returned in every case.
        /// </summary>
        private static int KameraCallbackFunc(IntPtr pBuf, int lBufferSize, int pCBContext)
        {
            if (bSaveRaw)
            {
                bSaveRaw = false;
                byte[] pRaw = new byte[lBufferSize];
                Marshal.Copy(pBuf, pRaw, 0, lBufferSize);
                System.IO.FileStream outFile = new System.IO.FileStream("test.raw", System.IO.FileMode.Create);
                outFile.Write(pRaw, 0, lBufferSize);
                outFile.Close();
            }
            return 42;
        }

        /// <summary>
        /// Starts the camera in the mode stored first in g_ModIndexCam, which OpenCam fills. Each
        /// SDK call signals success with 0; a failure shows a box, but the following steps still
        /// run. The region of interest is disabled and set to 640x480 with binning and skipping at
        /// 0.
        /// </summary>
        private void StartCam()
        {
            g_iCurrentFormat = g_ModIndexCam[0];
            // The delegate is kept in a field so it stays reachable for as long as native code
            // holds the pointer made from it. Otherwise the garbage collector could reclaim it.
            kameraCallback = new KameraCallback(KameraCallbackFunc);
            IntPtr cbptr = Marshal.GetFunctionPointerForDelegate(kameraCallback);
            int Result = ICube.ICubeSDK_SetCallback(g_iCurrentCam, 0, cbptr, 0);
            if (Result != 0) { MessageBox.Show("Error: Set callback"); }
            Result = ICube.ICubeSDK_SetMode(g_iCurrentCam, g_iCurrentFormat);
            if (Result != 0) { MessageBox.Show("Error: ICubeSDK_SetMode"); }
            int nBinX = 0;
            int nBinY = 0;
            Result = ICube.ICubeSDK_SetBinSkip(g_iCurrentCam, nBinX, nBinY);
            if (Result != 0) { MessageBox.Show("Error: ICubeSDK_SetBinSkip"); }
            ICube.ROI_PROPERTY pROI = new ICube.ROI_PROPERTY();
            pROI.bEnabled = 0;
            pROI.nXPos = 0;
            pROI.nYPos = 0;
            pROI.nXRes = 640;
            pROI.nYRes = 480;
            Result = ICube.ICubeSDK_SetResolution(g_iCurrentCam, ref pROI);
            if (Result != 0) { MessageBox.Show("Error: ICubeSDK_SetResolution"); }
            Result = ICube.ICubeSDK_Start(g_iCurrentCam, IntPtr.Zero, 1, 1);
            if (Result != 0) { MessageBox.Show("Error: ICubeSDK_Start"); }
        }

        /// <summary>
        /// Reads the parameter's range first and then its current value, returning after showing an
        /// error if either call fails. The auto setting is read only when the parameter is enabled
        /// and supports auto.
        /// </summary>
        private void InitParameterControl(int nType)
        {
            uint pValue = 0;
            ICube.PARAM_PROPERTY ParaProp = new ICube.PARAM_PROPERTY();
            int Result = ICube.ICubeSDK_GetCamParameterRange(g_iCurrentCam, nType, ref ParaProp);
            if (Result != 0) { MessageBox.Show("Error: ICubeSDK_GetCamParameterRange"); return; }
            Result = ICube.ICubeSDK_GetCamParameter(g_iCurrentCam, nType, ref pValue);
            if (Result != 0) { MessageBox.Show("Error: ICubeSDK_GetCamParameter"); return; }
            string strVal = Convert.ToString(pValue);
            if (ParaProp.bEnabled == 1)
            {
                if (ParaProp.bAuto == 1)
                {
                    int bSetting = 0;
                    Result = ICube.ICubeSDK_GetParamAuto(g_iCurrentCam, nType, ref bSetting);
                    if (Result != 0) { MessageBox.Show("Error: ICubeSDK_GetParamAuto"); return; }
                }
                if (ParaProp.bOnePush == 1)
                {
                }
            }
        }

        /// <summary>
        /// Maps each known mode constant to its text. Any other value gives "0x0".
        /// </summary>
        private string GetModString(int nFormat)
        {
            switch (nFormat)
            {
                case ICube.MODE_320x240:
                    return "320x240";
                case ICube.MODE_640x480:
                    return "640x480";
                case ICube.MODE_752x480:
                    return "752x480";
                case ICube.MODE_800x600:
                    return "800x600";
                case ICube.MODE_1024x768:
                    return "1024x768";
                case ICube.MODE_1280x1024:
                    return "1280x1024";
                case ICube.MODE_1600x1200:
                    return "1600x1200";
                case ICube.MODE_2048x1536:
                    return "2048x1536";
                case ICube.MODE_2592x1944:
                    return "2592x1944";
                case ICube.MODE_3840x2748:
                    return "3840x2748";
                case ICube.MODE_1920x1200:
                    return "1920x1200";
            }
            return "0x0";
        }

        /// <summary>
        /// Result codes 0 and ICube.IC_CONFIG_DATA both count as a successful open; any other code
        /// shows it and stops. Next the mode list fills g_ModIndexCam, with nModListNum (starting
        /// at 10) passed by reference. After that come the current mode, the parameter
        /// g_iCurrentParam and the colour-processing value.
        /// </summary>
        private void OpenCam()
        {
            int nModListNum = 10;
            int Result = ICube.ICubeSDK_Open(g_iCurrentCam);
            if (Result != 0 && Result != ICube.IC_CONFIG_DATA)
            {
                MessageBox.Show("Error: ICubeSDK_Open " + Result);
                return;
            }
            if (ICube.ICubeSDK_GetModeList(g_iCurrentCam, ref nModListNum, g_ModIndexCam) != 0) { MessageBox.Show("Error: ICubeSDK_GetModeList"); }
            if (ICube.ICubeSDK_GetMode(g_iCurrentCam, ref g_iCurrentFormat) != 0) { MessageBox.Show("Error: ICubeSDK_GetMode"); }
            InitParameterControl(g_iCurrentParam);
            uint pValue = 0;
            if (ICube.ICubeSDK_GetCamParameter(g_iCurrentCam, ICube.REG_COLOR_PROCESSING, ref pValue) != 0) { MessageBox.Show("Error: ICubeSDK_GetCamParameter"); }
        }
        #endregion
    }

}
