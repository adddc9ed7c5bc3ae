/*
 * Prints one stored measurement record per page and serves the print preview, as a partial of the
 * Bio_Frame form. printDocument_Print_one_Page scales the page and builds the fonts. It draws the
 * laboratory address, the logo and the patient/order block, then picks a results-table routine by
 * the record's test kit and finally lays a quality warning over the page. It stores the millimetre
 * scale (mmbreite, mmhoehe) and the fonts in fields, and the PrintSchleife* routines read them, so
 * the page handler must run before any of them. Menu_Datei_Seitenansicht_Click narrows the page
 * range to the current record and opens the preview. PrintSchleifeSystemCheck draws the
 * system-check table with log-scaled range bars.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;


namespace Dalnerel
{
	public partial class Bio_Frame:System.Windows.Forms.Form
	{

        /// <summary>
        /// druckt die angegebene Seite
        /// </summary>
        private void printDocument_Print_one_Page(object sender, PrintPageEventArgs e)
        {
            // All drawing for the page, including the table routines called further down, goes
            // through this one Graphics object.
            Graphics pg = e.Graphics;
            // On a printer page (PostScript) libgdiplus lays text out in the wrong unit and clips
            // it away; laid out in points (1/100 inch = 0.72 pt) it prints as the preview shows
            // it. Mono hands the same Graphics to every page, hence the check.
            if (!printDocument.PrintController.IsPreview && pg.PageUnit != GraphicsUnit.Point)
            {
                pg.PageUnit = GraphicsUnit.Point;
                pg.ScaleTransform(0.72f, 0.72f);
            }
            // The page bounds are shrunk by margins of 20 mm on the left, 15 mm on the right and
            // 10 mm at top and bottom. The width loses 35 mm in total, 20 of which the X shift has
            // already taken.
            Rectangle pbounds =  e.PageBounds;
            // Page units per unit of the DINA4 constants. Every later distance is written as a
            // count times mmbreite or mmhoehe, so the layout scales with the reported page size.
            // For example, at 4 units per mm the 20 mm left margin becomes 80 units.
            mmbreite = pbounds.Width / (float)DINA4_Breite;
            mmhoehe = pbounds.Height / (float)DINA4_Hoehe;
            pbounds.X += (int)(20f * mmbreite);
            pbounds.Width -= (int)(35f * mmbreite);
            pbounds.Y += (int)(10f * mmhoehe);
            pbounds.Height -= (int)(20f * mmhoehe);
            int PrintDev_Height = pbounds.Height;
            int PrintDev_Width = pbounds.Width;

            // Base line pitch of 5 mm in page units. The header, the address block and the
            // SystemCheck table all step by it.
            double Zeilenabstand = 5f * mmhoehe;

            // The fonts of the previous page are released before this page's fonts replace them.
            if (pstdfont != null) { fntWarning.Dispose(); pstdfont.Dispose(); pfettfont.Dispose(); pgrossfont.Dispose(); pgrossfettfont.Dispose(); pkleinfont.Dispose(); pkleinfettfont.Dispose(); perklfont.Dispose(); perklfettfont.Dispose(); Pmittelfont.Dispose(); PmittelfettFont.Dispose(); }
            // The warning font has a fixed 30 pt size. All other fonts derive from pstdfont (2.5 ×
            // mmhoehe): large 1.5×, small 0.7×, erkl 0.65×, medium 0.85×, each with a bold twin.
            // They are kept in fields because the table routines draw with them.
            fntWarning = new System.Drawing.Font(Ini.m_Font.FontFamily, 30f, FontStyle.Bold | FontStyle.Italic);
            pstdfont = new System.Drawing.Font(Ini.m_Font.FontFamily, (float) (2.5*mmhoehe));
            pfettfont = new System.Drawing.Font(pstdfont, FontStyle.Bold);

            pgrossfont = new Font(pstdfont.FontFamily, (float) (pstdfont.Size * 1.5));
            pgrossfettfont = new Font(pgrossfont, FontStyle.Bold);

            pkleinfont = new Font(pstdfont.FontFamily, (float) (pstdfont.Size * 0.7));
            pkleinfettfont = new Font(pkleinfont, FontStyle.Bold);

            perklfont = new Font(pstdfont.FontFamily, (float) (pstdfont.Size * 0.65));
            perklfettfont = new Font(perklfont, FontStyle.Bold);

            Pmittelfont = new Font(pstdfont.FontFamily, (float) (pstdfont.Size * 0.85));
            PmittelfettFont = new Font(Pmittelfont, FontStyle.Bold);

            Rectangle pdevrect = pbounds;
            Bio_Chip Record;
            // CurrentPrintPage is used as a record number, so each printed page is one record.
            Record = Data_Set.GetSpecRecord(CurrentPrintPage);
            // With no test kit the handler stops before drawing anything. The fonts have already
            // been built, and e.HasMorePages is not set anywhere in this handler.
            if (Record.TestKit == -1) return;

            string tempstr = string.Empty;
            string paneltyp = string.Empty;
            int additionalleft = 0;
            // paneltyp holds the panel-type label appended to the test heading. Infectology panels
            // also push the third column 10 mm further right.
            if (Globals.AutoImmunPanels.Contains(Record.TestKit)) paneltyp = Ini.m_Formtext[22];
            else if (Globals.InfectologyPanels.Contains(Record.TestKit)) { paneltyp = Ini.m_Formtext[23]; additionalleft = 10; }
            else paneltyp = Ini.m_Formtext[21];

            //Kalkulation der Druckbereiche
            Rectangle DRaddress, DRLogo, DRPatinfo, DRTestinfo;
            // The address takes the left half and the logo the right half, both 43 mm high. The
            // patient block is 27 mm high and sits 4 mm below them. The test area starts with
            // height 0, and the table routine extends it.
            DRaddress = new Rectangle(pbounds.Left, pbounds.Top, (int)(PrintDev_Width * .5F), (int)(43f * mmhoehe));
            DRLogo = new Rectangle(DRaddress.Right, pbounds.Top, pbounds.Right - DRaddress.Right, DRaddress.Height);
            DRPatinfo = new Rectangle(pbounds.Left, DRLogo.Bottom + (int)(4f * mmhoehe), pbounds.Width, (int)(27f * mmhoehe));
            DRTestinfo = new Rectangle(pbounds.Left, DRPatinfo.Bottom, pbounds.Width, 0);
            // Four header columns: labels at the left edge, values at +35 mm, labels at the page
            // middle, values 35 mm after the middle. The last column moves 10 mm further right for
            // infectology panels.
            int ColumnX1 = DRTestinfo.Left + (int)(35f* mmbreite);
            int ColumnX2 = (pbounds.Left + pbounds.Right) / 2;
            int ColumnX3 = ColumnX2 + (int)(35f * mmbreite) + (int)(additionalleft * mmbreite);

            //Adressblock
            string addrgrafilename = Ini.m_AdrGrafik;
            Rectangle RectangleI = new Rectangle();
            // A configured address image replaces the text address and is stretched into
            // DRaddress. If it cannot be loaded, Abort is called and the page ends with only what
            // has been drawn so far.
            if (!string.IsNullOrEmpty(addrgrafilename))
            {
                try
                {
                    Bitmap Grafik = new Bitmap(addrgrafilename);
                    pg.DrawImage(Grafik, DRaddress);
                    Grafik.Dispose();
                }
                catch
                {
                    Abort("Addressimage: file " + addrgrafilename + " missing!");
                    return;
                }
            }
            else
            {
                // Text address: eight configured lines are drawn downward from 3 mm in and 2 mm
                // down inside DRaddress. Each drawn line moves Y to the bottom of the rectangle it
                // used.
                RectangleI = new Rectangle(DRaddress.Left + (int) (3f*mmbreite), DRaddress.Top + (int) (2f*mmbreite), 0, 0);
                RectangleI.Width = DRaddress.Right - RectangleI.Left;
                RectangleI.Height = DRaddress.Bottom - RectangleI.Top;
                for (int i =0; i< 8; i++)
                {
                    tempstr = Ini.m_Adresse[i];
                    Font laborfont = pstdfont;
                    // Line height is 5.5 mm. Large styles add 1 mm so that their taller glyphs are
                    // not clipped.
                    RectangleI.Height = (int)(Zeilenabstand + mmhoehe / 2);
                    // A line of the form "/<c><text>" picks its style from the low two bits of
                    // character c. "/1" gives large, "/2" bold, "/3" large bold, and "/0" keeps
                    // the standard font. The two prefix characters are stripped before drawing.
                    if (!string.IsNullOrEmpty(tempstr) && tempstr.Length > 1 && tempstr[0] == '/')
                    {
                        int stil = tempstr[1] & 3;
                        tempstr = tempstr.Substring(2);
                        switch (stil)
                        {
                            case 1:
                                laborfont = pgrossfont;
                                RectangleI.Height += (int)(1* mmhoehe);
                                break;
                            case 2:
                                laborfont = pfettfont;
                                break;
                            case 3:
                                laborfont = pgrossfettfont;
                                RectangleI.Height += (int)(1 * mmhoehe);
                                break;
                        }
                    }
                    // An empty address line, or one that was only a style prefix, draws nothing
                    // and only advances Y by half a line, making a small gap.
                    if (string.IsNullOrEmpty(tempstr)) RectangleI.Y += (int)(Zeilenabstand / 2);
                    else
                    {
                        pg.DrawString(tempstr, laborfont, BlackBrush, RectangleI, Linksbuendig);
                        RectangleI.Y = RectangleI.Bottom;
                    }
                }
            }

            // The logo file is required. A load failure aborts the page at this point, after the
            // address block has been drawn.
            Bitmap LogoB = null;
            //Logo laden
            try { LogoB = new Bitmap(Ini.m_LogoFile); }
            catch { Abort("Logo file " + Ini.m_LogoFile + " missing!"); return; }

            // If the logo is relatively wider than DRLogo, the height is cut to keep its aspect
            // ratio. For example, a 600×100 logo in a 400×100 box has ratio 6 against 4, so the
            // height becomes 400/6 = 66. Otherwise the box is kept as it is.
            double imageratio = ((double)LogoB.Width) / LogoB.Height;
            double whratio = (double)DRLogo.Width / DRLogo.Height;
            if (whratio < imageratio) { DRLogo.Height = (int)(DRLogo.Width / imageratio); }
            // printSimpleReport == 2 selects a reduced report. Here and below it leaves out the
            // logo and several secondary lines: the second label, the first name, the file name,
            // the stamp line, the origin and the bitmap name.
            if (!(printSimpleReport == 2)) pg.DrawImage(LogoB, DRLogo);
            LogoB.Dispose();

            //Labordaten
            RectangleI.Y = DRPatinfo.Top;
            RectangleI.Height = (int)(5 * mmhoehe);
            RectangleI.X = DRPatinfo.Left;
            RectangleI.Width = ColumnX1;
            // The first '&' is removed from each configured label before printing, for example
            // "Na&me:" prints as "Name:".
            int indexP = Ini.m_Formtext[3].IndexOf('&'); if (indexP < 0) tempstr = Ini.m_Formtext[3]; else tempstr = Ini.m_Formtext[3].Substring(0, indexP) + Ini.m_Formtext[3].Substring(indexP + 1);
            pg.DrawString(tempstr, pfettfont, BlackBrush, RectangleI, Linksbuendig);
            if (!(printSimpleReport == 2))
            {
                RectangleI.Y += (int)(Zeilenabstand);
                indexP = Ini.m_Formtext[4].IndexOf('&'); if (indexP < 0) tempstr = Ini.m_Formtext[4]; else tempstr = tempstr = Ini.m_Formtext[4].Substring(0, indexP) + Ini.m_Formtext[4].Substring(indexP + 1);
                pg.DrawString(tempstr, pfettfont, BlackBrush, RectangleI, Linksbuendig);
            }

            RectangleI.Y += (int)(Zeilenabstand);
            if (Ini.Version_Vet)
            {
                indexP = Ini.m_Listtext[2].IndexOf('&'); if (indexP < 0) tempstr = Ini.m_Listtext[2]; else tempstr = Ini.m_Listtext[2].Substring(0, indexP) + Ini.m_Listtext[2].Substring(indexP + 1);
            }
            else
            {
                indexP = Ini.m_Formtext[5].IndexOf('&'); if (indexP < 0) tempstr = Ini.m_Formtext[5]; else tempstr = Ini.m_Formtext[5].Substring(0, indexP) + Ini.m_Formtext[5].Substring(indexP + 1);
            }
            pg.DrawString(tempstr, pfettfont, BlackBrush, RectangleI, Linksbuendig);
            if (!(printSimpleReport == 2))
            {
                RectangleI.Y += (int)(Zeilenabstand);
                pg.DrawString(Ini.m_Printtext[0], pfettfont, BlackBrush, RectangleI, Linksbuendig);
            }

            RectangleI.Y = DRPatinfo.Top;
            RectangleI.X = ColumnX2;
            RectangleI.Width = ColumnX3 - RectangleI.Left;
            indexP = Ini.m_Formtext[8].IndexOf('&'); if (indexP < 0) tempstr = Ini.m_Formtext[8]; else tempstr = tempstr = Ini.m_Formtext[8].Substring(0, indexP) + Ini.m_Formtext[8].Substring(indexP + 1);
            if (!Record.Is_EuroBio) 
            { 
                // Without the EuroBio flag, the label's last character, taken to be a colon, is
                // replaced by " (<panel type>):".
                tempstr = tempstr.Substring(0, tempstr.Length - 1);  //remove colon
                tempstr = tempstr + " (" + paneltyp + "):"; 
            }
            pg.DrawString(tempstr, pfettfont, BlackBrush, RectangleI, Linksbuendig);
            RectangleI.Y += (int)(Zeilenabstand);
            indexP = Ini.m_Formtext[6].IndexOf('&'); if (indexP < 0) tempstr = Ini.m_Formtext[6]; else tempstr = Ini.m_Formtext[6].Substring(0, indexP) + Ini.m_Formtext[6].Substring(indexP + 1);
            // After joining label 6 with label 18, an '&' brought in by label 18 is removed as
            // well. The check uses indexP > 0, so an '&' at the very start is kept.
            if (!(printSimpleReport == 2)) tempstr = tempstr + " / " + Ini.m_Formtext[18];
            indexP = tempstr.IndexOf('&'); if (indexP > 0) tempstr = tempstr.Substring(0, indexP) + tempstr.Substring(indexP + 1);
            pg.DrawString(tempstr, pfettfont, BlackBrush, RectangleI, Linksbuendig);
            RectangleI.Y += (int)(Zeilenabstand);
            indexP = Ini.m_Formtext[7].IndexOf('&'); if (indexP < 0) tempstr = Ini.m_Formtext[7]; else tempstr = tempstr = Ini.m_Formtext[7].Substring(0, indexP) + Ini.m_Formtext[7].Substring(indexP + 1);
            pg.DrawString(tempstr, pfettfont, BlackBrush, RectangleI, Linksbuendig);
            RectangleI.Y += (int)(Zeilenabstand);
            pg.DrawString(Ini.m_Printtext[1], pfettfont, BlackBrush, RectangleI, Linksbuendig);

            RectangleI.Y = DRPatinfo.Top;
            RectangleI.X = ColumnX1;
            RectangleI.Width = ColumnX2 - ColumnX1;
            // The value column starts at ColumnX1, and each value line lines up with the label
            // drawn at the same Y in the left column.
            pg.DrawString(Record.Name, pstdfont, BlackBrush, RectangleI, Linksbuendig);
            if (!(printSimpleReport == 2))
            {
                RectangleI.Y += (int)(Zeilenabstand);
                pg.DrawString(Record.Vorname, pstdfont, BlackBrush, RectangleI, Linksbuendig);
            }

            RectangleI.Y += (int)(Zeilenabstand);
            DateTime gebdate;
            gebdate = Record.GeburtsDatum;
            if (Ini.Version_Vet)
            {
                // The veterinary version prints a number and sex instead of a date. A birth year
                // of 1985 for a male prints "5(m)".
                int nummer = Record.GeburtsDatum.Year - 1980;
                string geschlecht; if (Record.Sex_Male) geschlecht = "m"; else geschlecht = "f";
                pg.DrawString(string.Format("{0:D}(", nummer) + geschlecht + ")", pstdfont, BlackBrush, RectangleI, Linksbuendig);
            }
            else
            {
                // The date stamps are printed in the culture's short date format, without the time.
                if (gebdate != DateTime.MinValue) pg.DrawString(Record.GeburtsDatum.ToShortDateString(), pstdfont, BlackBrush, RectangleI, Linksbuendig);
                else pg.DrawString(Record.PatID, pstdfont, BlackBrush, RectangleI, Linksbuendig);
            }
            if (!(printSimpleReport == 2))
            {
                RectangleI.Y += (int)(Zeilenabstand*1.1F);
                tempstr = Data_Set.CurrentFilename;
                // Long file names keep only their last 31 characters behind "...". A 40-character
                // name therefore prints as 34 characters.
                if (tempstr.Length > 32)
                    tempstr = "..." + tempstr.Substring(tempstr.Length - 31);
                pg.DrawString(tempstr, pkleinfont, BlackBrush, RectangleI, Linksbuendig);
            }
            if (!(printSimpleReport == 2))
            {
                RectangleI.Y += (int) (Zeilenabstand);
                RectangleI.X = DRPatinfo.Left;
                RectangleI.Width = ColumnX2 - RectangleI.Left;
                tempstr = Ini.m_Formtext[0] + " ";
                if (Record.ZeitStempel != DateTime.MinValue) 
                    tempstr += Record.ZeitStempel.ToShortDateString();
                else tempstr += "---";
                // The stamp line reads: label, timestamp date (or "---"), the record number as
                // cassette number and the program version stored in the record.
                tempstr += string.Format(", cass. # {0:D}", CurrentPrintPage);
                tempstr = tempstr + " (V" + (Record.ProgrammVersion) + ") ";
                pg.DrawString(tempstr, pkleinfont, BlackBrush, RectangleI, Linksbuendig);
            }

            RectangleI.Y = DRPatinfo.Top;
            RectangleI.X = ColumnX3;
            RectangleI.Width = DRPatinfo.Right - ColumnX3;
            int tk;
            tk = Record.TestKit;

            if (tk >= 0)
            {
                string tempString = getBezeichnung(tk);
                // Test names longer than 30 characters switch to the small font to fit the value
                // column.
                if (tempString.Length > 30) pg.DrawString(tempString, pkleinfont, BlackBrush, RectangleI, Linksbuendig);
                else pg.DrawString(tempString, pstdfont, BlackBrush, RectangleI, Linksbuendig);
            }
            RectangleI.Y += (int)(Zeilenabstand);
            if (!(printSimpleReport == 2)) pg.DrawString(Record.AuftragsNummer + " / " + Record.Herkunft, pkleinfont, BlackBrush, RectangleI, Linksbuendig);
            else pg.DrawString(Record.AuftragsNummer, pkleinfont, BlackBrush, RectangleI, Linksbuendig);
            RectangleI.Y += (int)(Zeilenabstand);
            DateTime myDate;
            myDate = Record.AuftragsDatum;
            if (myDate != DateTime.MinValue)
                pg.DrawString(myDate.ToShortDateString(), pstdfont, BlackBrush, RectangleI, Linksbuendig);
            else
                pg.DrawString(Ini.m_Formtext[9], pstdfont, BlackBrush, RectangleI, Linksbuendig);
            RectangleI.Y += (int)(Zeilenabstand);
            myDate = DateTime.Now;
            // The print date is always today's date, followed by a fixed version text.
            pg.DrawString(myDate.ToShortDateString() + " (V. 6.03.03 )", pstdfont, BlackBrush, RectangleI, Linksbuendig);
            if (!(printSimpleReport == 2))
            {
                RectangleI.Y += (int)(Zeilenabstand*1.1F);
                RectangleI.X = ColumnX2;
                RectangleI.Width = DRPatinfo.Right - ColumnX2;
                pg.DrawString(Record.BitmapFilename, pkleinfont, BlackBrush, RectangleI, Linksbuendig);
            }

            if (!Ini.Version_Vet)
            {
                //Schleife
                string kalibkitbz = string.Empty;
                if (!(Record.TestKit < 0)) kalibkitbz = Ini.m_Kits[Record.TestKit].Bezeichnung.Substring(0, 3);

                // The first matching test wins. An IgA-total autoimmune kit is caught before the
                // general autoimmune check, so it never gets the plain autoimmune table. Every kit
                // not matched falls through to the standard table.
                if (Globals.AutoImmunPanelsIGATotal.Contains(Record.TestKit)) PrintSchleifeIGATotal(pg, DRTestinfo, pbounds);
                else if (Globals.InfectologyPanels.Contains(Record.TestKit)) PrintSchleifeInfectology(pg, DRTestinfo, pbounds);
                else if (Record.TestKit == Globals.b_KalibIndex1 || Record.TestKit == 26) PrintSchleifeSystemCheck(pg, DRTestinfo, pbounds);
                else if (Globals.AutoImmunPanels.Contains(Record.TestKit)) PrintSchleifeAutoimmun(pg, DRTestinfo, pbounds);
                else PrintSchleifeStd(pg, DRTestinfo, pbounds);
            }
            else
            {
                PrintSchleifeVet(pg, DRTestinfo, pbounds);
            }

            //Gültigkeit prüfen
            Rectangle RectangleA = new Rectangle(pbounds.Left + 100, DRPatinfo.Bottom, pbounds.Width - 100, (int)(100 * mmhoehe));
            // Invalid is compared with two configured limits. Above qualityLimitGood a red warning
            // is printed, and above qualityLimitFair the other text pair is used. It is drawn last
            // over RectangleA, which starts at the patient block's bottom, so it lies on top of
            // the results table.
            int fehler = Record.Invalid;
            if (fehler > Ini.qualityLimitGood)
            {
                string warningText = string.Empty;
                if (fehler > Ini.qualityLimitFair) warningText = Ini.m_Formtext[14] + "\n\n" + Ini.m_Formtext[15];
                else warningText = Ini.m_Formtext[16] + "\n\n" + Ini.m_Formtext[17];
                pg.DrawString(warningText, fntWarning, Brushes.Red, RectangleA, Zentriert);
            }

        } //Print_one_Page

        private void printDocument_EndPrint(object sender, PrintEventArgs e)
        {
            Bio_Chip Record = Data_Set.GetSpecRecord(RecordNrBeforePrinting); //restore current record after printing/preview
        }

        private void Menu_Datei_Seitenansicht_Click(object sender, System.EventArgs e)
        {
            // Preview shows only the record currently selected: first, last and current page are
            // all set to its number. The same number is kept in RecordNrBeforePrinting for
            // printDocument_EndPrint.
            FirstPrintPage = RecordNrBeforePrinting = Data_Set.GetCurRecordNbr();
            LastPrintPage = FirstPrintPage;
            CurrentPrintPage = FirstPrintPage;
            isPreview = true;
            // Mono's preview leaves its own print controller on the document; it is put back so
            // that Drucken prints to the printer again.
            PrintController druckController = printDocument.PrintController;
            // ShowDialog is modal, so isPreview stays true exactly while the preview window is
            // open.
            PreviewDialog.ShowDialog();
            printDocument.PrintController = druckController;
            isPreview = false;
        }

        /// <summary>
        /// Draws the system-check table into ergebnisrahmen, whose Height is recomputed here. Below
        /// the table it draws the calibration footer within druckrahmen. It depends on mmbreite,
        /// mmhoehe and the fonts set by the page handler.
        /// </summary>
        private void PrintSchleifeSystemCheck(Graphics pg, Rectangle ergebnisrahmen, Rectangle druckrahmen)
        {
            Bio_Chip Record;
            // The record comes from GetCurRecord, not from CurrentPrintPage. The table therefore
            // shows the current record, which is the printed one in preview because the range is
            // set to it.
            Record = Data_Set.GetCurRecord();
            int tk = Record.TestKit;
            string kalibkitbz = string.Empty;
            if (!(tk < 0)) kalibkitbz = Ini.m_Kits[tk].Bezeichnung.Substring(0, 3);

            double Zeilenabstand = 5f * mmhoehe;
            // Columns: names from 2 mm, values from 65 mm, the scale area from the page middle.
            // The log axis itself starts 4 mm after the middle (SpaltenPosX4).
            int SpaltenPosX1 = ergebnisrahmen.Left + (int)(2 * mmbreite);
            int SpaltenPosX2 = ergebnisrahmen.Left + (int)(65 * mmbreite);
            int SpaltenPosX3 = (druckrahmen.Left + druckrahmen.Right) / 2;
            int SpaltenPosX4 = SpaltenPosX3 + (int)(4 * mmbreite);

            Rectangle RectangleI;
            RectangleI = new Rectangle();
            RectangleI.Y = ergebnisrahmen.Top + 1;
            RectangleI.Height = (int)(5 * mmhoehe);
            RectangleI.X = SpaltenPosX1;
            RectangleI.Width = SpaltenPosX2 - ergebnisrahmen.Left;
            pg.DrawString(Ini.m_Kalibtext[0], pfettfont, BlackBrush, RectangleI, Linksbuendig);
            RectangleI.X = SpaltenPosX2;
            RectangleI.Width = SpaltenPosX3 - SpaltenPosX2;
            pg.DrawString(Ini.m_Printtext[2], pfettfont, BlackBrush, RectangleI, Zentriert);
            RectangleI.X = SpaltenPosX3;
            RectangleI.Width = ergebnisrahmen.Right - SpaltenPosX3;
            pg.DrawString(" [kU/l]", pfettfont, BlackBrush, RectangleI, Zentriert);
            RectangleI.Y = RectangleI.Y + (int)(2.0 * Zeilenabstand / 3);
            RectangleI.Height = (int)(5 * mmhoehe);
            RectangleI.X = SpaltenPosX2;
            RectangleI.Width = SpaltenPosX3 - SpaltenPosX2;
            pg.DrawString("[kU/l]", pfettfont, BlackBrush, RectangleI, Zentriert);
            RectangleI.Y = RectangleI.Y + (int)mmhoehe;
            RectangleI.X = SpaltenPosX3 + (int)mmbreite;
            RectangleI.Width = ergebnisrahmen.Right - RectangleI.Left;
            pg.DrawString("0.15", pkleinfont, BlackBrush, RectangleI, Linksbuendig);

            // Values are clamped into about 0.135 to 113 before they are plotted, so the log of
            // every value stays finite.
            double maxuwert = 113;
            double minwert = 0.135;
            int plotwidth = ergebnisrahmen.Right - SpaltenPosX4;
            // The log axis maps 0.15 to SpaltenPosX4 and 100 to the right edge, with
            // log10(100/0.15) = log10(666.67) ≈ 2.824 across plotwidth. Each gridline is at
            // log10(v/0.15) over that span. For 0.35 the ratio is 2.333, giving 0.368/2.824 ≈
            // 0.13, or 39 units on a 300-unit axis. The others are 0.7, 3.5 and 17.5.
            int plot23 = SpaltenPosX4 + (int)(plotwidth * (Math.Log10(2.33333333) / Math.Log10(666.666666666)));
            int plot47 = SpaltenPosX4 + (int)(plotwidth * (Math.Log10(4.6666666666) / Math.Log10(666.666666666))); ;
            int plot235 = SpaltenPosX4 + (int)(plotwidth * (Math.Log10(23.3333333333) / Math.Log10(666.666666666)));
            int plot1175 = SpaltenPosX4 + (int)(plotwidth * (Math.Log10(116.6666666666) / Math.Log10(666.666666666)));

            // Tick labels start 2 mm left of their gridline so the text sits roughly over it.
            RectangleI.X = plot23 - (int)(2 * mmbreite);
            RectangleI.Width = ergebnisrahmen.Right - RectangleI.Left;
            pg.DrawString("0.35", pkleinfont, BlackBrush, RectangleI, Linksbuendig);
            RectangleI.X = plot47 - (int)(2 * mmbreite);
            RectangleI.Width = ergebnisrahmen.Right - RectangleI.Left;
            pg.DrawString("0.7", pkleinfont, BlackBrush, RectangleI, Linksbuendig);
            RectangleI.X = plot235 - (int)(2 * mmbreite);
            RectangleI.Width = ergebnisrahmen.Right - RectangleI.Left;
            pg.DrawString("3.5", pkleinfont, BlackBrush, RectangleI, Linksbuendig);
            RectangleI.X = plot1175 - (int)(2 * mmbreite);
            RectangleI.Width = ergebnisrahmen.Right - RectangleI.Left;
            pg.DrawString("17.5", pkleinfont, BlackBrush, RectangleI, Linksbuendig);
            RectangleI.X = ergebnisrahmen.Right - (int)(4 * mmbreite);
            RectangleI.Width = (int)(7 * mmbreite);
            pg.DrawString("100", pkleinfont, BlackBrush, RectangleI, Linksbuendig);

            pg.DrawLine(BlackPen, ergebnisrahmen.Left, RectangleI.Bottom, ergebnisrahmen.Right, RectangleI.Bottom);
            RectangleI.Height += ((int)(0.5 * mmhoehe));
            pg.DrawLine(BlackPen, ergebnisrahmen.Left, RectangleI.Bottom, ergebnisrahmen.Right, RectangleI.Bottom);
            int newtop = RectangleI.Bottom;
            RectangleI.Height += (int)(2 * mmhoehe);
            int testtop = RectangleI.Bottom;
            // Rows run from strip index 8 up to the kit's Streifenzahl, exclusive; 33 is the
            // fallback when there is no kit. The name pass and the value pass use the same range.
            int lastline = 33;
            if (!(tk < 0)) lastline = Ini.m_Kits[tk].Streifenzahl;
            // First pass: only the names are drawn. Its purpose is to find the final row bottom,
            // so that the frame and gridlines can be drawn before the bars.
            for (int i = 8; i < lastline; i++)
            {
                RectangleI.Y = RectangleI.Bottom + 1;
                RectangleI.Height = (int)Zeilenabstand;
                RectangleI.X = SpaltenPosX1;
                RectangleI.Width = ergebnisrahmen.Right - SpaltenPosX1;
                if (!(tk < 0)) pg.DrawString(Ini.m_Kits[tk].Allergen[i], pstdfont, BlackBrush, RectangleI, Linksbuendig);
            }
            // The results frame grows to the last row, and the caller's rectangle is a copy, so
            // only this method sees the new height.
            ergebnisrahmen.Height = RectangleI.Bottom - ergebnisrahmen.Top;
            pg.DrawLine(BlackPen, ergebnisrahmen.Left, ergebnisrahmen.Top, ergebnisrahmen.Left, ergebnisrahmen.Bottom);
            pg.DrawLine(BlackPen, ergebnisrahmen.Left, ergebnisrahmen.Bottom, ergebnisrahmen.Right, ergebnisrahmen.Bottom);
            pg.DrawLine(BlackPen, ergebnisrahmen.Left, ergebnisrahmen.Top, ergebnisrahmen.Right, ergebnisrahmen.Top);
            pg.DrawLine(BlackPen, SpaltenPosX2, ergebnisrahmen.Top, SpaltenPosX2, ergebnisrahmen.Bottom);
            pg.DrawLine(BlackPen, SpaltenPosX3, ergebnisrahmen.Top, SpaltenPosX3, ergebnisrahmen.Bottom);
            pg.DrawLine(BlackPen, SpaltenPosX4, newtop, SpaltenPosX4, ergebnisrahmen.Bottom);
            pg.DrawLine(BlackPen, plot23, newtop, plot23, ergebnisrahmen.Bottom);
            pg.DrawLine(BlackPen, plot47, newtop, plot47, ergebnisrahmen.Bottom);
            pg.DrawLine(BlackPen, plot235, newtop, plot235, ergebnisrahmen.Bottom);
            pg.DrawLine(BlackPen, plot1175, newtop, plot1175, ergebnisrahmen.Bottom);
            pg.DrawLine(BlackPen, ergebnisrahmen.Right, newtop, ergebnisrahmen.Right, ergebnisrahmen.Bottom);

            // The calibration footer begins 4 mm below the finished table.
            Rectangle kalib_rect = new Rectangle(druckrahmen.Left, ergebnisrahmen.Bottom + (int)(4 * mmhoehe), druckrahmen.Width, 0);

            //Ergebnisse
            RectangleI.Height = testtop - RectangleI.Top;
            string tempstr = string.Empty;
            // Just before this loop the height was set so that RectangleI.Bottom equals testtop.
            // The second pass therefore lands on the same rows as the first.
            for (int i = 8; i < lastline; i++)
            {
                RectangleI.Y = RectangleI.Bottom + 1;
                RectangleI.Height = (int)Zeilenabstand;
                RectangleI.X = SpaltenPosX2;
                RectangleI.Width = SpaltenPosX3 - SpaltenPosX2;
                // Each row compares the measured value with the configured calibration range
                // stored for the same strip index.
                double uwert = Record.GetUwert(i);
                double untergrenze = Ini.m_KalibUntergrenze[i];
                double obergrenze = Ini.m_KalibObergrenze[i];
                // Display rules: above 100 prints ">100". Above 10 prints an integer that rounds
                // up only from .6, since 12.6 gives 13 and 12.5 gives 12. Above 1 uses one
                // decimal, below 0.15 prints "<0.15", and otherwise two decimals are used.
                if (uwert > 100)
                {
                    tempstr = ">100 ";
                    RectangleI.Width = 3 * RectangleI.Width / 5;
                    pg.DrawString(tempstr, pstdfont, BlackBrush, RectangleI, Rechtsbuendig);
                }
                else
                    if (uwert > 10)
                    {
                        tempstr = string.Format("{0:D}", (int)(uwert + 0.4));
                        RectangleI.Width = 3 * RectangleI.Width / 5;
                        pg.DrawString(tempstr, pstdfont, BlackBrush, RectangleI, Rechtsbuendig);
                    }
                    else
                    {
                        if (uwert > 1) tempstr = string.Format("{0:F1}", uwert);
                        else if (uwert < 0.15) tempstr = "<0.15"; else tempstr = string.Format("{0:F2}", uwert);
                        // Splitting at '.' or ',' handles either decimal separator produced by the
                        // current culture. The integer part is right-aligned in the first 3/5 of
                        // the column, and "." plus the decimals follow left-aligned. This lines up
                        // the points and always prints '.'. For example, 3.47 becomes "3.5", drawn
                        // as "3" and ".5".
                        int indexP = tempstr.IndexOf('.'); if (indexP < 0) indexP = tempstr.IndexOf(',');
                        string vorkomma = tempstr.Substring(0, indexP);
                        tempstr = "." + tempstr.Substring(indexP + 1);
                        RectangleI.Width = 3 * RectangleI.Width / 5;
                        pg.DrawString(vorkomma, pstdfont, BlackBrush, RectangleI, Rechtsbuendig);
                        RectangleI.X = RectangleI.Right - 2;
                        RectangleI.Width = SpaltenPosX3 - RectangleI.Left;
                        pg.DrawString(tempstr, pstdfont, BlackBrush, RectangleI, Linksbuendig);
                    }

                // Row separators stop at the scale column. The last row gets none because the
                // frame's bottom line closes it.
                if (i != lastline - 1) pg.DrawLine(BlackPen, ergebnisrahmen.Left, RectangleI.Bottom - (int)(0.5 * mmhoehe), SpaltenPosX3, RectangleI.Bottom - (int)(0.5 * mmhoehe));
                // The clamping below only affects plotting and colour; the text has already been
                // drawn. Limits are bounded to 0.15…100 (lower) and 0.15…113 (upper).
                if (uwert > maxuwert) uwert = maxuwert * 0.99;
                if (uwert < 0.15) uwert = minwert * 1.01;
                if (untergrenze > 100) untergrenze = 100;
                if (untergrenze < 0.15) untergrenze = minwert;
                if (obergrenze > maxuwert) obergrenze = maxuwert;
                if (obergrenze < 0.15) obergrenze = 0.15;

                // Colour classes: 1 is inside the range. 2 and 3 lie more than 6 % beyond the
                // lower or upper limit. 4 and 5 are within that 6 % band below or above. With
                // limits 1.0–2.0, a value of 0.95 is class 4 and 0.9 is class 2.
                int zeigerfarbe = 0;
                if (untergrenze <= uwert && uwert <= obergrenze) zeigerfarbe = 1;  //gruen
                else if (uwert < untergrenze * 0.94) zeigerfarbe = 2; //rot
                else if (uwert > obergrenze * 1.06) zeigerfarbe = 3; //rot
                else if (uwert <= untergrenze) zeigerfarbe = 4; //gelb
                else zeigerfarbe = 5; //gelb

                // Values become decades above 0.15, the axis origin. Multiplied by pixelProDekade,
                // this gives the offset from SpaltenPosX4.
                uwert = Math.Log10(uwert / 0.15);
                untergrenze = Math.Log10(untergrenze / 0.15);
                obergrenze = Math.Log10(obergrenze / 0.15);
                double pixelProDekade = plotwidth / Math.Log10(666.666666666);
                Rectangle zeiger = RectangleI;
                zeiger.Height = zeiger.Height - (int)mmhoehe;
                Rectangle ref_rect = new Rectangle();
                // The green bar spans the reference range in every row and is slightly shorter
                // than the row. Out-of-range classes add a red or yellow bar from the value to the
                // nearer limit.
                ref_rect.X = SpaltenPosX4 + (int)(untergrenze * pixelProDekade); ref_rect.Width = (int)((obergrenze - untergrenze) * pixelProDekade);
                ref_rect.Y = zeiger.Top + 1; ref_rect.Height = zeiger.Bottom - ref_rect.Top - 1;
                pg.FillRectangle(GreenBrush, ref_rect); pg.DrawRectangle(GreenPen, ref_rect);
                switch (zeigerfarbe)
                {
                    case 2: ref_rect.X = SpaltenPosX4 + (int)(uwert * pixelProDekade); ref_rect.Width = (int)((untergrenze - uwert) * pixelProDekade); pg.FillRectangle(Redbrush, ref_rect); pg.DrawRectangle(RedPen, ref_rect); break;
                    case 3: ref_rect.X = SpaltenPosX4 + (int)(obergrenze * pixelProDekade); ref_rect.Width = (int)((uwert - obergrenze) * pixelProDekade); pg.FillRectangle(Redbrush, ref_rect); pg.DrawRectangle(RedPen, ref_rect); break;
                    case 4: ref_rect.X = SpaltenPosX4 + (int)(uwert * pixelProDekade); ref_rect.Width = (int)((untergrenze - uwert) * pixelProDekade); pg.FillRectangle(YellowBrush, ref_rect); pg.DrawRectangle(YellowPen, ref_rect); break;
                    case 5: ref_rect.X = SpaltenPosX4 + (int)(obergrenze * pixelProDekade); ref_rect.Width = (int)((uwert - obergrenze) * pixelProDekade); pg.FillRectangle(YellowBrush, ref_rect); pg.DrawRectangle(YellowPen, ref_rect); break;

                }
                // The value marker is a 4-unit-wide box centred on the value. It has two blue
                // outlines with a white interior and sits 1 unit taller than the bars at top and
                // bottom.
                ref_rect.X = SpaltenPosX4 + (int)(uwert * pixelProDekade) - 2; ref_rect.Width = 4; ref_rect.Y -= 1; ref_rect.Height += 2;
                pg.DrawRectangle(BluePen, ref_rect);
                ref_rect.X += 1; ref_rect.Width -= 2; ref_rect.Y += 1; ref_rect.Height -= 2;
                pg.DrawRectangle(BluePen, ref_rect);
                pg.FillRectangle(WhiteBrush, ref_rect);
            }

            //Kalibrierung am Ende des Ausdrucks
            RectangleI.Y = kalib_rect.Top + (int)Zeilenabstand + 2;
            // Two check boxes, each with a double outline, are each followed by a calibration text
            // one line apart, starting one line below kal_rect's top.
            RectangleI.Height = (int)Zeilenabstand - 2;
            RectangleI.X = kalib_rect.Left + (int)Zeilenabstand + 2;
            RectangleI.Width = RectangleI.Height;
            pg.DrawRectangle(BlackPen, RectangleI);
            RectangleI.Y -= 1; RectangleI.Height += 2; RectangleI.X -= 1; RectangleI.Width += 2;
            pg.DrawRectangle(BlackPen, RectangleI);
            RectangleI.X = RectangleI.Right + 15;
            RectangleI.Width = kalib_rect.Right - 5 - RectangleI.Left;
            pg.DrawString(Ini.m_Kalibtext[1], pstdfont, BlackBrush, RectangleI, Linksbuendig);
            RectangleI.Y = RectangleI.Bottom + (int)Zeilenabstand;
            RectangleI.Height = (int)Zeilenabstand - 2;
            RectangleI.X = kalib_rect.Left + (int)Zeilenabstand + 2;
            RectangleI.Width = RectangleI.Height;
            pg.DrawRectangle(BlackPen, RectangleI);
            RectangleI.Y -= 1; RectangleI.Height += 2; RectangleI.X -= 1; RectangleI.Width += 2;
            pg.DrawRectangle(BlackPen, RectangleI);
            RectangleI.X = RectangleI.Right + 15;
            RectangleI.Width = kalib_rect.Right - 5 - RectangleI.Left;
            pg.DrawString(Ini.m_Kalibtext[2], pstdfont, BlackBrush, RectangleI, Linksbuendig);

            RectangleI.Y = RectangleI.Bottom + (int)Zeilenabstand;
            RectangleI.Height = (int)Zeilenabstand;
            RectangleI.X = kalib_rect.Left + (int)Zeilenabstand;
            RectangleI.Width = kalib_rect.Right - 5 - RectangleI.Left;
            // A SplitString result of 0 prints the text on one line. Otherwise it is split at that
            // index and the character there is dropped. The first part moves up 2 mm and the
            // second is drawn 4 mm below it.
            int indexS = SplitString(Ini.m_Kalibtext[3], 80);
            if (indexS == 0) pg.DrawString(Ini.m_Kalibtext[3], pstdfont, BlackBrush, RectangleI, Linksbuendig);
            else
            {
                RectangleI.Y -= (int)(2 * mmhoehe);
                pg.DrawString(Ini.m_Kalibtext[3].Substring(0, indexS), pstdfont, BlackBrush, RectangleI, Linksbuendig);
                Rectangle zeileL4 = RectangleI; zeileL4.Y += (int)(4 * mmhoehe);
                pg.DrawString(Ini.m_Kalibtext[3].Substring(indexS + 1), pstdfont, BlackBrush, zeileL4, Linksbuendig);
            }
        }
    }
}
