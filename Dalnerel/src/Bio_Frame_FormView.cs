/*
 * Draws the form view of the current record and handles its controls. The paint routine first
 * decides what the OCR panel check shows: a warning, a label text, or nothing. It then lays out
 * the chart below the order-date box, hands drawing to one of several loops, and sizes the chip
 * bitmap to match the first and last chart rows. The view methods switch between form view, list
 * view and a scan-wait state, and remember which view was active before a scan so it can be
 * restored afterwards. The menu, icon and text-box handlers move through Data_Set, sort it, and
 * write each edited field straight into the current record, setting Data_Set.m_modified. Pressing
 * Enter moves focus from box to box, and Enter in the order-date box advances to the next record
 * through that box's Leave handler.
 */
using System;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Xml.Serialization;

namespace Dalnerel
{
    #region class Bio_Frame : Form ./. Anwendung: Hauptprogramm
    public partial class Bio_Frame : Form
    {
        #region Overrides

        #region void OnPaintFormularsicht(PaintEventArgs e) ./. Formularansicht zeichnen

        /// <summary>
        /// Two paths draw nothing past the OCR warning. One is normal mode with a record that has
        /// no kit and no panel ID. The other is an APEX/APEX48 warning branch that returns early.
        /// In both, the chart, legends and bitmap scaling are skipped for this paint. When there is
        /// no current record the method returns at once, and every control keeps the state set by
        /// the previous paint.
        /// </summary>
        private void OnPaintFormularsicht(PaintEventArgs e)
        {
            // Pixel height of one legend line, used only to size tbMixTexte. For example, 5
            // legends need 5 * 22 = 110 pixels.
            int lineheight = 22;

            Graphics g = e.Graphics;
            PointF pnt = new PointF(20, 20);

            // A null record returns before any control is moved or hidden.
            Bio_Chip bc = Data_Set.GetCurRecord();
            if (bc == null)
                return;
            // The OCR controls are placed relative to this point: 100 px right of Box_AuftrDatum
            // and 20 px below its top. For example, a box at X=300 with width 120 gives
            // x_left=520, so lblOCRPanelID sits at X=630, Y=y_top-100.
            int x_left = Box_AuftrDatum.Location.X + Box_AuftrDatum.Width + 100;
            int y_top = Box_AuftrDatum.Location.Y + 20;

            lblOCRPanelID.Location = new Point(x_left + 110, y_top - 100);

            #region no OCR 48-Panel ID found - we don't DISPLAY A RECORD WHICH CHIP_TEST 
            // This applies in normal mode to a record with no kit (-1) whose OCR found no panel
            // ID. Only the warning is drawn and the bitmap and text boxes are hidden. Because the
            // drawing code sits in the else branch, nothing else is laid out in this paint.
            // APEX48/APEX sources use messages 19 and 17+18; all other sources use 11 and 12+13.
            if (bc.TestKit == -1 && bc.OCRNoPIDFound && Ini.m_Testversion == false)
            {
                string message1, message2;
                if (bc.OCRBitmap_source == "APEX48" || bc.OCRBitmap_source == "APEX")
                {
                    message1 = Ini.m_Meldungen[19];

                    message2 = Ini.m_Meldungen[17] + System.Environment.NewLine;

                    message2 += Ini.m_Meldungen[18];

                }
                else
                {
                    // no Biodot Bitmap to display in Top Left Corner
                    message1 = Ini.m_Meldungen[11];
                    message2 = Ini.m_Meldungen[12] + System.Environment.NewLine;
                    message2 += Ini.m_Meldungen[13];

                }
                BitmapGrafik.Visible = false;
                tbMixTexte.Visible = false;
                tbComment.Visible = false;
                lblOCRPanelID.Text = message1;
                lblOCRPanelID.Visible = true;

                FormularWarnung(g, message1, message2);
                BitmapGrafik.Visible = false;
            }
            #endregion

            else
            {
            #region no OCR 48-Panel ID found - but we DO DISPLAY A RECORD WHICH CHIP_TEST 
                // In the test version the same no-kit, no-panel-ID case warns only for non-APEX
                // sources. Unlike normal mode, it then falls through into the normal drawing
                // below.
                if ((bc.TestKit == -1 && bc.OCRNoPIDFound) && Ini.m_Testversion == true)
                {
                    if (!(bc.OCRBitmap_source == "APEX48" || bc.OCRBitmap_source == "APEX"))
                    {
                        BitmapGrafik.Visible = false;
                        tbMixTexte.Visible = false;
                        tbComment.Visible = false;
                        // no Biodot Bitmap to display in Top Left Corner
                        string s1 = Ini.m_Meldungen[11];
                        string s2 = Ini.m_Meldungen[12] + System.Environment.NewLine;
                        s2 += Ini.m_Meldungen[13];
                        lblOCRPanelID.Visible = true;
                        FormularWarnung(g, s1, s2);
                    }
                }
            #endregion

            #region a proper OCR 48-Panel ID found
            {
                // kitcas is the kit's Bezeichnung and is used in message 15. It stays empty when
                // kit is -1, because -1 must never index Ini.m_Kits.
                string kitcas = string.Empty;
                int kit = bc.TestKit;
                // bContinue decides later whether the bitmap is shown. It is cleared only by a
                // panel mismatch in the non-APEX branch and forced back to true when OCRChanged is
                // set.
                bool bContinue = true;
                string PanelIDText = string.Empty;
                if (kit != -1)
                {
                    kitcas = Ini.m_Kits[kit].Bezeichnung;
                }

                // When firstAnalysis is false, the OCR controls are disabled and the whole panel
                // comparison is skipped. PanelIDText then stays empty and bContinue stays true.
                if (this.firstAnalysis == false) // show bitmap during re-analsysis
                {
                    DisableOCR();
                }
                else
                {
                    // Layout of the OCR controls: the 100x30 update button at y_top-40, the 100x50
                    // stretched OCR picture at y_top-100, and the text box at x_left+110,
                    // y_top-80.
                    btOCRUpdate.Location = new Point(x_left, y_top - 40);
                    btOCRUpdate.Visible = true;
                    btOCRUpdate.Size = new Size(100, 30);

                    pbOCR.Location = new Point(x_left, y_top - 100);
                    pbOCR.Size = new Size(100, 50);
                    pbOCR.SizeMode = PictureBoxSizeMode.StretchImage;
                    pbOCR.Image = bc.OCRImage;
                    pbOCR.Visible = true;

                    tbOCRPanelID.Location = new Point(x_left + 110, y_top - 80);
                    tbOCRPanelID.Visible = true;

                    // panel_ID is the ID the OCR read. kit_ID is the record's kit number mapped to
                    // a panel ID string. Comparing the two detects a scanned panel that does not
                    // belong to the selected kit.
                    string panel_ID = bc.OCRPanelID;
                    string kit_ID = panels.MapKitNr2PanelID(bc.TestKit);
                    // Message 6 serves as a prefix; on a match the panel ID is appended to it.
                    PanelIDText = Ini.m_Meldungen[6];

                    // OCR48   -  48-panel kit

                    if (bc.OCRBitmap_source == "APEX48" || bc.OCRBitmap_source == "APEX")
                    {
                        #region OCR48
                        // In the APEX branch, a kit with no panel mapping shows a warning and
                        // returns, unless the calibration index is 21. The bitmap is made visible
                        // here, but it is not repositioned in this paint.
                        if (kit_ID == "unknown" && !(Globals.b_KalibIndex1 == 21))
                        {
                            BitmapGrafik.Visible = true;
                            tbComment.Visible = false;
                            tbMixTexte.Visible = false;
                            string message2 = Ini.m_Meldungen[17] + System.Environment.NewLine;
                            message2 += Ini.m_Meldungen[18];
                            string message1 = Ini.m_Meldungen[19];
                            PanelIDText = message1;
                            FormularWarnung(g, message1, message2);
                            lblOCRPanelID.Text = PanelIDText;
                            lblOCRPanelID.Visible = true;
                            return;
                        }
                        else
                        {
                            // The OCR found no panel ID and the user has not changed it. The
                            // warning names the kit and its panel ID (message 15), the bitmap is
                            // hidden, and the method returns.
                            if (bc.OCRNoPIDFound && !bc.OCRChanged)
                            {
                                tbComment.Visible = false;
                                tbMixTexte.Visible = false;
                                string message2 = Ini.m_Meldungen[14] + System.Environment.NewLine;
                                message2 = message2 + string.Format(Ini.m_Meldungen[15], kitcas, kit_ID) + System.Environment.NewLine;
                                message2 += Ini.m_Meldungen[16];
                                string message1 = Ini.m_Meldungen[11];
                                PanelIDText = message1;
                                FormularWarnung(g, message1, message2);
                                lblOCRPanelID.Text = PanelIDText;
                                lblOCRPanelID.Visible = true;
                                BitmapGrafik.Visible = false;
                                return;
                            }
                            else
                            {
                                // On a match the label gets the prefix plus the ID. If OCRChanged
                                // is set, the label is left for the OCRChanged block below.
                                if (panel_ID == kit_ID)
                                {
                                    if (!bc.OCRChanged)
                                    {
                                        PanelIDText = PanelIDText + " " + panel_ID;
                                        lblOCRPanelID.Text = PanelIDText;
                                    }
                                }
                                else
                                {
                                    // A mismatch in the APEX branch shows message 22 with both IDs
                                    // in the label. bContinue stays true, so the chart and bitmap
                                    // are still drawn, unlike the non-APEX mismatch below.
                                    tbComment.Visible = true;
                                    //  youre trying to run Panel A but your kit code/bar code is for Panel B
                                    string message2 = Ini.m_Meldungen[20] + System.Environment.NewLine;
                                    message2 = message2 + Ini.m_Meldungen[21] + System.Environment.NewLine;

                                    string message1 = string.Format(Ini.m_Meldungen[22], panel_ID, kit_ID);

                                    PanelIDText = message1;
                                    lblOCRPanelID.Text = PanelIDText;
                                    lblOCRPanelID.Visible = true;
                                    BitmapGrafik.Visible = true;
                                }
                            }
                        }
                        #endregion
                    }
                    else
                        // OCR not 48 - check against selected kit
                        #region OCRNot48
                        if ((panel_ID != kit_ID) && (bc.OCRImage != null))
                        {
                            //  youre trying to run Panel A but your kit code/bar code is for Panel B
                            PanelIDText = string.Format(Ini.m_Meldungen[23], panel_ID);
                            // A non-APEX mismatch with an OCR image present sets bContinue to
                            // false, so the bitmap is hidden later. The warning is drawn only
                            // while the user has not changed the OCR result.
                            bContinue = false;
                            if (!bc.OCRChanged)
                            {
                                string message2 = Ini.m_Meldungen[24] + System.Environment.NewLine;
                                message2 = message2 + Ini.m_Meldungen[25] + System.Environment.NewLine;
                                message2 = message2 + "                    " + Ini.m_Meldungen[29] + System.Environment.NewLine;
                                message2 = message2 + Ini.m_Meldungen[26] + System.Environment.NewLine;
                                message2 = message2 + "                    " + Ini.m_Meldungen[27];
                                FormularWarnung(g, string.Format(Ini.m_Meldungen[23], panel_ID), message2);
                            }
                        }

                        else // match or (panel_ID==kit_ID)  OR  unknown panel and apex
                        {
                            // This branch covers a match, or a mismatch when there is no OCR
                            // image. The label shows message 6 plus the kit's panel ID.
                            PanelIDText = Ini.m_Meldungen[6] + panels.MapKitNr2PanelID(bc.TestKit);
                            lblOCRPanelID.Visible = true;
                        }
                    #endregion

                    // When OCRChanged is set, the label text is written by the block below
                    // instead.
                    if (!bc.OCRChanged)
                    {
                        lblOCRPanelID.Text = PanelIDText;
                        lblOCRPanelID.Visible = true;
                    }
                }


                // This runs even when firstAnalysis is false. A user-changed OCR result overrides
                // any mismatch: the label shows message 28 with the kit's panel ID, and the bitmap
                // may be shown again.
                if (bc.OCRChanged)
                {
                    PanelIDText = string.Format(Ini.m_Meldungen[28], panels.MapKitNr2PanelID(bc.TestKit));
                    bContinue = true;
                    lblOCRPanelID.Text = PanelIDText;
                    lblOCRPanelID.Visible = true;
                }
                // # # # from here is the essential normal form display-drawing!

                Rectangle r = m_MainFrame.ClientRectangle;              // total area (w/o showing planed tray info)

                // A zero client height would give an unusable layout, so the rectangle from the
                // last paint with a nonzero height is reused. Otherwise the rectangle is cut to
                // start at Box_AuftrDatum's bottom and saved in last_Rahmen.
                if (m_MainFrame.ClientRectangle.Height == 0)
                    r = last_Rahmen;
                else
                {
                    r.Height = r.Bottom - Box_AuftrDatum.Bottom;
                    r.Y = Box_AuftrDatum.Bottom;
                    last_Rahmen = r;
                }

                // The legend box height is the legend count times 22. For example, 4 drug legends
                // give 88 px.
                int legendcount = numberOfLegendsForKit(kit, tbMixTexte);
                int drugLegendcount = numberOfDrugLegendsForKit(kit);

                int need_lines = legendcount * lineheight;      // *22
                int need_lines_drug = drugLegendcount * lineheight;


                // This leaves 50 px free below the chart. For example, with a client area from 0
                // to 800 and the box bottom at 200, r goes from 200 with height 800-200-50 = 550.
                r.Y = Box_AuftrDatum.Bottom;
                r.Height = (r.Bottom - Box_AuftrDatum.Bottom) - 50;

                // Without a kit the layout assumes 33 spots; otherwise it uses the kit's
                // Streifenzahl.
                int ntestspots = 33;
                if (kit >= 0)
                    ntestspots = Ini.m_Kits[kit].Streifenzahl;


                // adjust left edge of band count
                int w30 = r.Width;
                // The area is shifted right by 1/30 of the width and made 1/4 narrower. For
                // example, width 900 becomes X+30 and width 675, so the right edge moves 195 px to
                // the left.
                r.X = r.X + (w30 / 30);                               // make area smaller on the left by one spot width
                r.Width = r.Width - (w30 / 4);                      // make area narrower on the right for Hinterground

                // The test version counts every spot, while a Chip33 record in normal mode drops
                // one. Four free rows are then added to the count.
                if (Ini.m_Testversion)
                    m_maxZeilenZahl = ntestspots;
                else
                {
                    if (bc.Is_Chip33)
                        m_maxZeilenZahl = ntestspots - 1;
                    else
                    {
                        m_maxZeilenZahl = ntestspots;
                    }
                }

                m_maxZeilenZahl = m_maxZeilenZahl + 4;                              // respect free lins above and below   

                // At least 12 row slots are used, so a few spots never make rows huge. For
                // example, 33 spots give 37 rows, 550 / 39 = 14, the gray field is 1, and the row
                // height becomes 13.
                int n_Zeilenhoehe = r.Height / (Math.Max(m_maxZeilenZahl, 10) + 2);         // free line above and below

                // reduce grayfield height
                int grayfield = n_Zeilenhoehe / 10;
                if (grayfield < 1)
                    grayfield = 1;
                n_Zeilenhoehe = n_Zeilenhoehe - grayfield;

                // place comments szone one line upwards for autoimmun FFA ID:18 and 19
                int add4FFA = 0;
                // Adding one row height to the Y of tbComment moves the comment box down by one
                // row for these kits.
                if (Globals.AutoImmunPanelsIGA.Contains(bc.TestKit))
                {
                    add4FFA = n_Zeilenhoehe;
                }

                // The comment box is four rows tall and its bottom sits 2 px above the client
                // bottom. For example, with a row height of 13 and a client bottom of 800, it is
                // 52 high with its top at 746.
                tbComment.SetBounds(r.Left, m_MainFrame.ClientRectangle.Bottom - (4 * n_Zeilenhoehe) - 2 + add4FFA,
                                    r.Width, 4 * n_Zeilenhoehe);


                // Both positions are reset before the drawing call. The bitmap scaling below reads
                // them as the first and last chart row, so it has to run after the drawing call.
                m_PosErsteZeile = 0;
                m_PosLetzteZeile = 0;

                string kitCas = string.Empty;
                if (kit >= 0)
                    kitCas = Ini.m_Kits[kit].Bezeichnung;

            #endregion
                // The order of the checks matters. The vet version wins first, then IGA-total
                // panels, then infectology panels (both with rows shrunk to 0.8), then the
                // calibration kits (b_KalibIndex1 or 26), then autoimmune panels. Everything else
                // uses the standard loop. The standard loop receives r by ref, so the rectangle
                // used below for the legend box and the bitmap may come back changed.
                if (Ini.Version_Vet)
                #region Vet Grafik OnPaint
                {
                    OnPaintGrafikSchleifeVet(r, g, grayfield, n_Zeilenhoehe);
                }
                #endregion
                else
                    if (Globals.AutoImmunPanelsIGATotal.Contains(bc.TestKit))
                    #region AutoimmunIGATotal Grafik OnPaint
                    {
                        // The cast truncates. For example, 0.8 * 13 = 10.4 becomes 10.
                        n_Zeilenhoehe = (int)(0.8 * n_Zeilenhoehe);

                        OnPaintGrafikSchleifeAutoimmunIGATotal(r, g, grayfield, n_Zeilenhoehe);

                    }
                    #endregion
                    else if (Globals.InfectologyPanels.Contains(bc.TestKit))
                        #region Infectology Grafik OnPaint
                        {
                            n_Zeilenhoehe = (int)(0.8 * n_Zeilenhoehe);

                            OnPaintGrafikSchleifeInfectology(r, g, grayfield, n_Zeilenhoehe);

                        }
                        #endregion
                        else
                        {
                            if (bc.TestKit == Globals.b_KalibIndex1 || bc.TestKit == 26)                   //     Kalibrierkit fett anzeigen
                                OnPaintGrafikSchleifeKalibKit(r, g, grayfield, n_Zeilenhoehe);
                            else
                                if (Globals.AutoImmunPanels.Contains(bc.TestKit))                  //  hier herein, falls ein Autoimmun-Patientenbefund
                                OnPaintGrafikSchleifeAutoimmun(r, g, grayfield, n_Zeilenhoehe);
                            else                                    //  Normalfall - Standardgrafik OnPaint
                                OnPaintGrafikSchleifeStd(ref r, g, grayfield, n_Zeilenhoehe);
                        }
                #region after OnPaint text fields management for Eurobio
                // EuroBio records get no legend box. Drug panels use the drug legend text and
                // height; all others use the normal legends. In both cases the box is placed 5 px
                // below the chart.
                if (bc.Is_EuroBio)
                {
                    tbMixTexte.Visible = false;
                }
                else
                {
                    if (Globals.DrugPanels.Contains(kit))
                    {
                        tbMixTexte.SetBounds(r.Left, r.Bottom + 05, r.Width, need_lines_drug);
                        tbMixTexte.Text = getDrugLegendsForKit(kit);
                        tbMixTexte.Visible = true;
                    }
                    else
                    {
                        tbMixTexte.SetBounds(r.Left, r.Bottom + 05, r.Width, need_lines);
                        tbMixTexte.Text = getLegendsForKit(kit);
                        tbMixTexte.Visible = true;
                    }
                }
                #endregion

                // If the record has no bitmap yet, it is loaded from BitmapFilename. A copy is
                // kept and the loaded image is disposed, so the record does not hold the
                // file-backed image. A missing file leaves Chip_BMP null.
                BitmapGrafik.Image = bc.Chip_BMP;

                if (BitmapGrafik.Image == null)
                {
                    if (!string.IsNullOrEmpty(bc.BitmapFilename))
                    {
                        if (File.Exists(bc.BitmapFilename))
                            using (Image geladen = System.Drawing.Image.FromFile(bc.BitmapFilename)) bc.Chip_BMP = new Bitmap(geladen);
                        else
                            bc.Chip_BMP = null;
                    }
                    BitmapGrafik.Image = bc.Chip_BMP;                    // noch mal, weil nun ein Bild vorhanden sein knnte
                    // In the test version the bitmap shows only when an image exists and bContinue
                    // is true.
                    if (bContinue && Ini.m_Testversion)                      // prevent from displaying 
                        BitmapGrafik.Visible = BitmapGrafik.Image != null;
                }
                // In normal mode bContinue alone decides whether the bitmap shows, even if loading
                // it just failed. A record without a kit is left to the branch below, which hides
                // the bitmap. Visible is set once per paint: hiding and showing it again within one
                // paint would repaint the form without end.
                if (Ini.m_Testversion == false && kit != -1)
                {
                    if (bContinue)                      // prevent from displaying 
                        BitmapGrafik.Visible = true;
                    else
                        BitmapGrafik.Visible = false;
                }
                // Only records with a kit get the comment box, bitmap scaling and control updates.
                // Records without a kit have the bitmap hidden.
                if (kit != -1)
                {
                    tbComment.Visible = true;
                    kitcas = Ini.m_Kits[kit].Bezeichnung;

                    if (BitmapGrafik.Image != null)
                    {
                        if (bContinue)                  // prevent from displaying 
                            BitmapGrafik.Visible = true;

                        // das Kit-Bild entsprechend skalieren, es soll den Grauwertbereich berdecken
                        int n_BilddateiHoehe = BitmapGrafik.Image.Height;

                        // ns is the first strip aligned to the chart. It is 8 by default, 1 for
                        // Chip33, the kit's StreifenStart when that is nonzero, and 0 in the test
                        // version. nmax is the last strip. For example, 33 spots with no
                        // StreifenStart give ns=8 and nmax=32.
                        int ns = 8;
                        if (bc.Is_Chip33)
                            ns = 1;
                        int nmax = ntestspots - 1;
                        if (bc.Is_Chip33)
                            nmax = ntestspots - 3;
                        if (Ini.m_Testversion)
                            nmax = ntestspots - 1;

                        if (Ini.m_Kits[kit].StreifenStart != 0)
                        {
                            ns = Ini.m_Kits[kit].StreifenStart;
                        }
                        if (Ini.m_Testversion)
                            ns = 0;

                        // Each value is the centre of a strip as a fraction of the image height.
                        // For example, a strip from 100 to 120 in a 1032-px image gives (100+120)
                        // / 2 / 1032 ≈ 0.107.
                        double dy_von = (((double)bc.MessStreifen[ns].von) / n_BilddateiHoehe + ((double)bc.MessStreifen[ns].bis) / n_BilddateiHoehe) / 2.0;
                        double dy_bis = (((double)bc.MessStreifen[nmax].von) / n_BilddateiHoehe + ((double)bc.MessStreifen[nmax].bis) / n_BilddateiHoehe) / 2.0;

                        // The factor maps the fraction distance between strips ns and nmax onto
                        // the pixel distance between the first and last chart row. For example,
                        // rows at 200 and 700 with dy_von 0.1 and dy_bis 0.9 give 500 / 825.6 ≈
                        // 0.606.
                        double n_DrawingYFaktor = (m_PosLetzteZeile - m_PosErsteZeile) / ((dy_bis - dy_von) * 1032.0);    //   Hoehe der Bilddatei: 1032?!

                        Rectangle R_BMP = new Rectangle();

                        // The picture is stretched to 1032 * factor pixels and shifted up by
                        // dy_von of that height. A strip at fraction f then lands at
                        // m_PosErsteZeile + (f - dy_von) * 1032 * factor, which puts strip ns on
                        // the first row and strip nmax on the last. With the numbers above: height
                        // ≈ 625, Y = 200 - 62 = 138, width 36, and X is r.Right + 18.
                        R_BMP.Y = m_PosErsteZeile - (int)(dy_von * n_DrawingYFaktor * 1032.0);
                        R_BMP.Height = (int)(1032.0 * n_DrawingYFaktor);
                        R_BMP.Width = (int)(60.0 * n_DrawingYFaktor);
                        R_BMP.X = r.Right + R_BMP.Width / 2;

                        BitmapGrafik.SizeMode = PictureBoxSizeMode.StretchImage;
                        BitmapGrafik.SetBounds(R_BMP.Left, R_BMP.Top, R_BMP.Width, R_BMP.Height);

                        Rectangle rText = new Rectangle();

                        // The test version draws, for each strip, a black-line block right of the
                        // bitmap covering the strip's rows. The block is twice as wide as it is
                        // high. Its middle line is left out when GetDeutlich is true for that
                        // strip. The block is followed by the gray value, corrected value,
                        // background and correction. Two background values are then printed at the
                        // top.
                        if (Ini.m_Testversion)
                        {
                            for (int no = 0; no < ntestspots; no++)
                            {
                                rText.X = R_BMP.Right;
                                rText.Y = R_BMP.Top + (int)((double)(R_BMP.Height) * (bc.MessStreifen[no].von) / n_BilddateiHoehe);
                                rText.Height = R_BMP.Top + (int)((double)(R_BMP.Height) * (bc.MessStreifen[no].bis) / n_BilddateiHoehe) - rText.Top;
                                rText.Width = rText.Height * 2;
                                for (int y = rText.Top + 1; y < rText.Bottom - 1; y++)
                                {
                                    // make all gray
                                    if (!bc.GetDeutlich(no) || y != (rText.Top + rText.Bottom) / 2)
                                        g.DrawLine(BlackPen, rText.Left, y, rText.Right, y);
                                }
                                rText.X = rText.Left + rText.Width;
                                rText.Width = m_MainFrame.ClientRectangle.Right - rText.Left;

                                g.DrawString(string.Format("{0:F1} / {1:F1} / {2:F1} / {3:N0}", bc.GetGrauwert(no), bc.GetKorrGrauwert(no), bc.GetHintwert(no), bc.MessStreifen[no].korrektur),
                                            Ini.m_Font, Ini.m_Brush, rText, Linksbuendig);
                            }
                            rText.Y = R_BMP.Top;
                            rText.X = R_BMP.Right + rText.Height * 2;
                            rText.Width = m_MainFrame.ClientRectangle.Right - rText.Left;
                            g.DrawString(string.Format("{0:F1} / {1:F1} ", bc.hintergrund, bc.korrigierterHintergrund),
                                        Ini.m_Font, Ini.m_Brush, rText, Linksbuendig);
                        }
                    }

                    // Update makes each control paint its pending invalid area now instead of
                    // waiting for a later paint message.
                    BitmapGrafik.Update();
                    Box_Test.Update();

                    Box_Name.Update();
                    Box_Vorname.Update();
                    Box_GebDatum.Update();
                    Box_AuftrNr.Update();
                    Box_Herkunft.Update();
                    Box_AuftrDatum.Update();
                    checkBoxFemale.Update();
                    checkBoxMale.Update();
                    lblOCRPanelID.Update();
                    Ueberschrift_Messung_vom.Update();
                    Ueberschrift_Qualitaet.Update();

                    tbComment.Update();
                    tbMixTexte.Update();

                }
                else
                {
                    BitmapGrafik.Visible = false;
                }
            }
            }
        }
        #endregion


        void OnPaintLeer()
        {
        }
        #endregion

        #region Toggle Views
        /// <summary>
        /// m_Formularsicht is cleared first and set true only after OnChangeAktRecord. The Leave
        /// handlers return early while it is false. Every call also clears m_ScanWaitsicht. The sex
        /// checkboxes appear only in the vet version. Any exception from clearing the bitmap is
        /// ignored.
        /// </summary>
        public void SetFormularsicht(Boolean on)
        {
            m_Formularsicht = false;
            if (on)
                this.AutoScroll = false;
            
            Ueberschrift_Messung_vom.Visible = on;
            Ueberschrift_Qualitaet.Visible = on;
            Box_Name.Visible = on;
            Label_Name.Visible = on;
            Box_Vorname.Visible = on;
            Label_Vorname.Visible = on;
            if (Ini.Version_Vet)
            {
                checkBoxMale.Visible = on;
                checkBoxFemale.Visible = on;            
            }
            else
            {
                checkBoxMale.Visible = false;
                checkBoxFemale.Visible  = false;
            }
            Box_GebDatum.Visible = on;
            Label_Datumsformat.Visible = on;
            Label_GebDatum.Visible = on;
            
            Box_Test.Visible = on;
            Label_Test.Visible = on;
            Box_AuftrNr.Visible = on;
            Label_AuftrNr.Visible = on;
            Box_Herkunft.Visible = on;
            Label_Herkunft.Visible = on;
            Box_AuftrDatum.Visible = on;
            Label_AuftrDatum.Visible = on;

            tbComment.Visible = on;
            tbMixTexte.Visible = on;
            try
            {
                BitmapGrafik.Image = null;
                BitmapGrafik.Visible = on;
            }
            catch
            {
            }
            Menu_Icon_first.Visible = on;
            Menu_Icon_last.Visible = on;
            Menu_Icon_vor.Visible = on;
            Menu_Icon_zurueck.Visible = on;

            Menu_Icon_first.Enabled = on;
            Menu_Icon_last.Enabled = on;
            Menu_Icon_vor.Enabled = on;
            Menu_Icon_zurueck.Enabled = on;

            // Switching on turns off the list view and the start graphic, reloads the current
            // record, and enables the OCR controls only while firstAnalysis is true. Switching off
            // shows the start graphic and version label only if the list view is not active.
            if (on)
            {
                SetListensicht(false);
                Startgrafik.Visible = false;
                lblVersion.Visible = false;
                OnChangeAktRecord();

                m_Formularsicht = true;
                if (this.firstAnalysis == true) // show bitmap during re-analsysis
                {
                    EnableOCR();
                }
                else
                {
                    DisableOCR();
                }
            }
            else
            {
                Startgrafik.Visible = !m_Listensicht;
                lblVersion.Visible = !m_Listensicht;
            }
            m_ScanWaitsicht = false;
        }

        /// <summary>
        /// Switching on saves both view flags, hides both views, disables the menus and navigation
        /// icons, and resets the progress bar. m_ScanWaitsicht is set after SetFormularsicht,
        /// because that call clears it.
        /// </summary>
        public void SetScanWaitsicht(Boolean on)
        {
            if (on)
            {
                Listensicht_vor_Wait = m_Listensicht;
                Formularsicht_vor_Wait = m_Formularsicht;
                SetListensicht(false);
                SetFormularsicht(false);
                Menu_Datei.Enabled = false;
                Menu_Sortieren.Enabled = false;
                Menu_Ansicht.Enabled = false;
                Menu_Datensatz.Enabled = false;

                Menu_Scanner.Enabled = false;
                Menu_Customize.Enabled = false;

                Menu_Icon_first.Enabled = false;
                Menu_Icon_last.Enabled = false;
                Menu_Icon_vor.Enabled = false;
                Menu_Icon_zurueck.Enabled = false;
                ScanProgressBar.Value = 1;
                ScanProgressBar.Visible = true;
                m_ScanWaitsicht = true;
                Invalidate();
            }
            else
            {
                // When neither view was active before the wait, the sort, view and record menus
                // and the navigation icons stay disabled. The views are restored list first and
                // form second. Form view calls SetListensicht(false), so it wins if both flags
                // were set.
                Menu_Datei.Enabled = true;
                Menu_Sortieren.Enabled = Listensicht_vor_Wait | Formularsicht_vor_Wait;
                Menu_Ansicht.Enabled = Listensicht_vor_Wait | Formularsicht_vor_Wait;
                Menu_Datensatz.Enabled = Listensicht_vor_Wait | Formularsicht_vor_Wait;

                Menu_Scanner.Enabled = true;
                Menu_Customize.Enabled = true;

                Menu_Icon_first.Enabled = Listensicht_vor_Wait | Formularsicht_vor_Wait;
                Menu_Icon_last.Enabled = Listensicht_vor_Wait | Formularsicht_vor_Wait;
                Menu_Icon_vor.Enabled = Listensicht_vor_Wait | Formularsicht_vor_Wait;
                Menu_Icon_zurueck.Enabled = Listensicht_vor_Wait | Formularsicht_vor_Wait;

                m_ScanWaitsicht = false;
                ScanProgressBar.Visible = false;
                SetListensicht(Listensicht_vor_Wait);
                SetFormularsicht(Formularsicht_vor_Wait);
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Form view just repaints. List view rescales its 11 columns to the client width. Each
        /// stored width is raised by 1 first, so the total is never 0; the increase stays in
        /// Spaltenbreite. For example, eleven widths of 100 become 101, a total of 1111, and each
        /// column gets 101*1000/1111 = 90 at width 1000. The last column gets 1000 - 900 = 100 to
        /// absorb rounding. An exception stops the loop and leaves the remaining columns as they
        /// were.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            if (m_Formularsicht)
            {
                Invalidate();       // Neuzeichnung der Formularansicht erzwingen
            }
            else
                if (m_Listensicht)
            {
                int gesamtbreite = 0;
                for (int i = 0; i < 11; i++)
                {
                    Spaltenbreite[i]++;
                    gesamtbreite += Spaltenbreite[i];
                }
                int istbreite = 0;
                try
                {
                    for (int i = 0; i < 11; i++)
                    {
                        Spaltenbreite[i] = Spaltenbreite[i] * ClientSize.Width / gesamtbreite;
                        if (i < 10)
                        {
                            Tabelle_Listensicht.Columns[i].Width = Spaltenbreite[i];
                            istbreite += Spaltenbreite[i];
                        }
                        else
                            Tabelle_Listensicht.Columns[i].Width = ClientSize.Width - istbreite;
                    }
                }
                catch
                {
                }
            }
            else
            {
                // With neither view active, the start graphic fills the area below the menu strip.
                // The progress bar is 3/4 of its width, starts 1/5 of the width in, and sits a
                // quarter of its height down. For example, width 1000 gives a 750-px bar at X=200.
                if (menuStrip1 != null)
                {
                    Startgrafik.Top = menuStrip1.Bottom;
                    Rectangle r = m_MainFrame.ClientRectangle;
                    Startgrafik.Height = r.Bottom - Startgrafik.Top;
                    Startgrafik.Left = r.Left;
                    Startgrafik.Width = r.Right;

                    ScanProgressBar.Width = (int)((Startgrafik.Width) * 0.75);
                    ScanProgressBar.Left = (int)(Startgrafik.Left + (Startgrafik.Width) * 0.2);
                    ScanProgressBar.Top = Startgrafik.Height / 4;
                }
            }
            // The base call comes last, so SizeChanged subscribers see the new layout.
            base.OnSizeChanged(e);
        }
        #endregion

        #region Menu Handlers

        private void Menu_Sortieren_Click(object sender, EventArgs e)
        {
        }

        private void Menu_Sortieren_NachQualitaet_Click(object sender, EventArgs e)
        {
            Data_Set.Sort_by_Qual_up();
        }
        private void MenuSortieren_NachScanZeitAufsteigend_Click(object sender, EventArgs e)
        {
            Data_Set.Sort_by_Time_up();
        }
        private void MenuSortierenNachScanZeitAbsteigend_Click(object sender, EventArgs e)
        {
            Data_Set.Sort_by_Time_down();
        }
        private void Menu_Sortieren_NachNamen_Click(object sender, EventArgs e)
        {
            Data_Set.Sort_by_Name_up();
        }
        private void Menu_Sortieren_NachHerkunft_Click(object sender, EventArgs e)
        {
            Data_Set.Sort_by_Herkunft_up();
        }
        private void Menu_Sortieren_NachGebDat_Click(object sender, EventArgs e)
        {
            Data_Set.Sort_by_GebDat_up();
        }
        private void Menu_Sortieren_NachAuftrNummer_Click(object sender, EventArgs e)
        {
            Data_Set.Sort_by_AuftrNr_up();
        }
        private void Menu_Ansicht_Click(object sender, EventArgs e)
        {
        }
        private void Menu_Ansicht_NaechsterSatz_Click(object sender, EventArgs e)
        {
            Data_Set.GetNextRecord();
        }
        private void Menu_Ansicht_ErsterSatz_Click(object sender, EventArgs e)
        {
            Data_Set.GetFirstRecord();
        }
        private void Menu_Ansicht_VorigerSatz_Click(object sender, EventArgs e)
        {
            Data_Set.GetPrevRecord();
        }
        private void Menu_Ansicht_LetzterSatz_Click(object sender, EventArgs e)
        {
            Data_Set.GetLastRecord();
        }
        /// <summary>
        /// The OCR controls are enabled before the view switch. The current record is then fetched
        /// again by its number.
        /// </summary>
        private void Menu_Ansicht_Formularsicht_Click(object sender, EventArgs e)
        {
            EnableOCR();
            SetFormularsicht(true);
            Data_Set.GetSpecRecord(Data_Set.GetCurRecordNbr());
        }
        private void Menu_Ansicht_Listensicht_Click(object sender, EventArgs e)
        {
            DisableOCR();
            SetListensicht(true);
        }
        private void Menu_Ansicht_Seite_Vor_Click(object sender, EventArgs e)
        {
            // Paging moves 12 records at a time, clamped to the last record, or to the first when
            // the result is 1 or below.
            int no = Data_Set.GetCurRecordNbr() + 12;
            if (no >= Data_Set.GetTotalRecords())
                Data_Set.GetLastRecord();
            else
                Data_Set.GetSpecRecord(no);
        }
        private void Menu_Ansicht_SeiteZurueck_Click(object sender, EventArgs e)
        {
            int no = Data_Set.GetCurRecordNbr() - 12;
            if (no <= 1)
                Data_Set.GetFirstRecord();
            else
                Data_Set.GetSpecRecord(no);
        }
        #endregion

        #region form data handler
        /// <summary>
        /// The limit is 20 characters, or the stored name's length if that is longer. Each
        /// keystroke stores the text, so the allowance follows the stored length: a loaded
        /// 25-character name may stay at 25, but once it is shortened to 24 the limit becomes 24.
        /// The truncating assignment raises TextChanged again, and that second pass is within the
        /// limit.
        /// </summary>
        private void Box_Name_TextChanged(object sender, EventArgs e)
        {
            int length = Data_Set.GetCurRecord().Name.Length;
            int maxLength = Math.Max(20, length);
            TextBox tb = Box_Name;
            string feldname = "name";

            if (tb.Text.Length > maxLength)
            {
                MessageBox.Show("The number of characters in the " + feldname + " entry is limited to " + maxLength.ToString() + " characters.",
                                "Warning", MessageBoxButtons.OK);
                tb.Text = tb.Text.Substring(0, maxLength);
                tb.SelectionStart = tb.Text.Length;
                tb.SelectionLength = 0;
            }

            Data_Set.GetCurRecord().SetName(tb.Text);
            Data_Set.m_modified = true;
        }

        /// <summary>
        /// Trailing spaces are trimmed only on Leave, because TextChanged stores the raw text. The
        /// box is then refilled from the record.
        /// </summary>
        private void Box_Name_Leave(object sender, EventArgs e)
        {
            if (!Data_Set.DataSetExists() || !m_Formularsicht)
            {
                return;
            }

            Data_Set.GetCurRecord().SetName(Box_Name.Text.TrimEnd());
            Box_Name.Text = Data_Set.GetCurRecord().Name;
        }

        /// <summary>
        /// This uses the same limit rule as the name box: 20 characters, or the stored first name's
        /// length if that is longer.
        /// </summary>
        private void Box_Vorname_TextChanged(object sender, EventArgs e)
        {
            int length = Data_Set.GetCurRecord().Vorname.Length;
            int maxLength = Math.Max(20, length);
            TextBox tb = Box_Vorname;
            string feldname = "first name";

            if (tb.Text.Length > maxLength)
            {
                MessageBox.Show("The number of characters in the " + feldname + " entry is limited to " + maxLength.ToString() + " characters.",
                                "Warning", MessageBoxButtons.OK);
                tb.Text = tb.Text.Substring(0, maxLength);
                tb.SelectionStart = tb.Text.Length;
                tb.SelectionLength = 0;
            }

            Data_Set.GetCurRecord().SetVorname(tb.Text);
            Data_Set.m_modified = true;
        }
        
        private void Box_Vorname_Leave(object sender, EventArgs e)
        {
            if (!Data_Set.DataSetExists() || !m_Formularsicht)
            {
                return;
            }

            Data_Set.GetCurRecord().SetVorname(Box_Vorname.Text.TrimEnd());
            Box_Vorname.Text = Data_Set.GetCurRecord().Vorname;
        }

        /// <summary>
        /// In the vet version the box holds a number read by Ini.Lese6Int and written back in D
        /// format; that assignment raises TextChanged once more. Otherwise the text is stored as
        /// the patient ID on every keystroke.
        /// </summary>
        private void Box_GebDatum_TextChanged(object sender, EventArgs e)
        {
            if (Ini.Version_Vet)
            {
                int k;
                k = Ini.Lese6Int(Box_GebDatum.Text);
                Box_GebDatum.Text = string.Format("{0:D}", k);
            }
            else
                Data_Set.GetCurRecord().SetPatID(Box_GebDatum.Text);
            Data_Set.m_modified = true;
        }
        
        private void Box_GebDatum_Leave(object sender, EventArgs e)
        {
            if (!Data_Set.DataSetExists() || !m_Formularsicht)
            {
                return;
            }
            // In the vet version the birth year becomes 1980 + k. For example, k=5 with a stored
            // year of 2000 calls AddYears(-15), which gives 1985.
            if (Ini.Version_Vet)
            {
                int k;
                k = Ini.Lese6Int(Box_GebDatum.Text);
                Bio_Chip bc = Data_Set.GetCurRecord();
                bc.SetGeburtsDatum(bc.GeburtsDatum.AddYears(1980 + k - bc.GeburtsDatum.Year));
            }
            else
            {
                // Text that cannot be parsed, and years before 1900 or after the current year, are
                // stored as DateTime.MinValue. The box is reformatted only for a valid date.
                DateTime dt;
                try
                {
                    dt = DateTime.Parse(Box_GebDatum.Text);
                }
                catch
                {
                    dt = DateTime.MinValue;
                }

                if (dt.Year < 1900 || dt.Year > DateTime.Now.Year)
                    dt = DateTime.MinValue;

                Data_Set.GetCurRecord().SetGeburtsDatum(dt);
                if (dt != DateTime.MinValue)
                    Box_GebDatum.Text = dt.ToShortDateString();
            }
               
        }
        
        private void Box_AuftrDatum_TextChanged(object sender, EventArgs e)
        {
            // Text that cannot be parsed leaves the stored order date unchanged, but the data set
            // is still marked modified.
            DateTime dt;
            try
            {
                dt = DateTime.Parse(Box_AuftrDatum.Text);
            }
            catch
            {
                dt = DateTime.MinValue;
            }

            if (dt != DateTime.MinValue)
                Data_Set.GetCurRecord().SetAuftragsDatum(dt);

            Data_Set.m_modified = true;
        }

        /// <summary>
        /// This uses the same limit rule as the name box, with 25 characters.
        /// </summary>
        private void Box_AuftrNr_TextChanged(object sender, EventArgs e)
        {
            int length = Data_Set.GetCurRecord().AuftragsNummer.Length;
            int maxLength = Math.Max(25, length);
            TextBox tb = Box_AuftrNr;
            string feldname = "order number";

            if (tb.Text.Length > maxLength)
            {
                MessageBox.Show("The number of characters in the " + feldname + " entry is limited to " + maxLength.ToString() + " characters.",
                                "Warning", MessageBoxButtons.OK);
                tb.Text = tb.Text.Substring(0, maxLength);
                tb.SelectionStart = tb.Text.Length;
                tb.SelectionLength = 0;
            }

            Data_Set.GetCurRecord().SetAuftragsNummer(tb.Text);
            Data_Set.m_modified = true;
        }

        /// <summary>
        /// This uses the same limit rule as the name box, with 25 characters.
        /// </summary>
        private void Box_Herkunft_TextChanged(object sender, EventArgs e)
        {
            int length = Data_Set.GetCurRecord().Herkunft.Length;
            int maxLength = Math.Max(25, length);
            TextBox tb = Box_Herkunft;
            string feldname = "origin";

            if (tb.Text.Length > maxLength)
            {
                MessageBox.Show("The number of characters in the " + feldname + " entry is limited to " + maxLength.ToString() + " characters.",
                                "Warning", MessageBoxButtons.OK);
                tb.Text = tb.Text.Substring(0, maxLength);
                tb.SelectionStart = tb.Text.Length;
                tb.SelectionLength = 0;
            }

            Data_Set.GetCurRecord().SetHerkunft(tb.Text);
            Data_Set.m_modified = true;
        }

        private void tbComment_TextChanged(object sender, EventArgs e)
        {
            // Assigning Text raises TextChanged once more; with no '<' left, the second pass only
            // stores the text again. It also puts the caret at the start; the replacement keeps
            // the length, so the caret goes back where it was.
            int caret = tbComment.SelectionStart;
            tbComment.Text = tbComment.Text.Replace("<", "(");
            tbComment.SelectionStart = caret;
            Data_Set.GetCurRecord().Comment.SetText(tbComment.Text);
            Data_Set.m_modified = true;
        }

        /// <summary>
        /// Trailing spaces are trimmed once the box is left, and the box shows the stored text
        /// again.
        /// </summary>
        private void tbComment_Leave(object sender, EventArgs e)
        {
            if (!Data_Set.DataSetExists() || !m_Formularsicht)
            {
                return;
            }

            Data_Set.GetCurRecord().Comment.SetText(tbComment.Text.TrimEnd());
            tbComment.Text = Data_Set.GetCurRecord().Comment.Text;
        }

        /// <summary>
        /// Focusing the name box before moving lets the Leave handler of the box losing focus run
        /// while the old record is still current. If the record number does not change and the data
        /// set is in the half-finished state, a new record is added.
        /// </summary>
        private void Menu_Icon_vor_Click(object sender, EventArgs e)
        {
            tbOCRPanelID.Text = string.Empty;
            int no = Data_Set.GetCurRecordNbr();
            Box_Name.Focus();
            Data_Set.GetNextRecord();

            if (Data_Set.GetCurRecordNbr() == no && Data_Set.Zustand == Bio_DataSet.Zustand_Halbfertig)     // only during scanning
            {
                Data_Set.AddNewRecord(); 
            }

        }

        private void Menu_Icon_first_Click(object sender, EventArgs e)
        {
            tbOCRPanelID.Text = string.Empty;
            Box_Name.Focus();
            Data_Set.GetFirstRecord();
        }

        private void Menu_Icon_zurueck_Click(object sender, EventArgs e)
        {
            tbOCRPanelID.Text = string.Empty;
            Box_Name.Focus();
            Data_Set.GetPrevRecord();

        }

        private void Menu_Icon_last_Click(object sender, EventArgs e)
        {
            tbOCRPanelID.Text = string.Empty;
            Box_Name.Focus();
            Data_Set.GetLastRecord();
        }

        /// <summary>
        /// The Enter key chain runs name, first name, birth date, order number, origin, then order
        /// date.
        /// </summary>
        private void Box_Name_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
                Box_Vorname.Focus();
        }

        private void Box_Vorname_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
                Box_GebDatum.Focus();
        }

        private void Box_GebDatum_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
                Box_AuftrNr.Focus();
        }

        private void Box_AuftrNr_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
                Box_Herkunft.Focus();
        }
        private void Box_Herkunft_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
                Box_AuftrDatum.Focus();
        }
        /// <summary>
        /// The flag is consumed by Box_AuftrDatum_Leave, which the focus change raises. That
        /// handler advances the record and clears the flag.
        /// </summary>
        private void Box_AuftrDatum_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                advance2next_record = true;
                Box_Name.Focus();       // um keine Unschaerfe beim neuen Satz zu bekommen  
            }
        }

        /// <summary>
        /// The flag is cleared only when the data set exists and the form view is active; otherwise
        /// it stays set until such a Leave.
        /// </summary>
        private void Box_AuftrDatum_Leave(object sender, EventArgs e)
        {
            if (!Data_Set.DataSetExists() || !m_Formularsicht)
            {
                return;
            }

            if (advance2next_record)
            {
                Menu_Icon_vor_Click(sender, e);
                advance2next_record = false;
            }
        }
        #endregion
    }
    #endregion

}
