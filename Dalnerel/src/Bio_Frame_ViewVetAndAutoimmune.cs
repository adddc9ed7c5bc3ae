/*
 * Both methods paint a chip's result panel into a frame rectangle on the given Graphics. They read
 * the current record from Data_Set and draw a header, then one row per strip: name, class, value
 * in kU/l and a horizontal bar on a log scale. Each bar is tinted from grey towards orange-red
 * once it passes a threshold tick. Vertical scale lines and an optional quality warning follow.
 * The veterinary variant uses a 0.15–100 scale and works out the class itself. The autoimmune
 * variant takes the class from GetKlasse and uses a 0.3–100 scale, split into four equal quarters
 * for EuroBio chips. Both store the first and last row centres in m_PosErsteZeile and
 * m_PosLetzteZeile.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace Dalnerel
{
    public partial class Bio_Frame : Form
    {

        /// <summary>
        /// Paints the veterinary panel. The columns from left to right are name, class, value and
        /// bar. Rows run from streifenStart up to the kit's strip count, and bars are scaled
        /// logarithmically between 0.15 and 100 kU/l.
        /// </summary>
        private void OnPaintGrafikSchleifeVet(Rectangle Rahmen_rc, Graphics pg, int Zeilenabstand, int Zeilenhoehe)
        {
            // A TestKit of -1 means the record has no kit assigned, so nothing is drawn.
            Bio_Chip myChip = Data_Set.GetCurRecord();
            if (myChip.TestKit == -1)
                return;

            // Positionen innerhalb des Grafiktestfeldes
            int b_Allergen = 28;		// Breiten in Prozent
            int b_Menge = 8;
            int b_Saeule = 4;
            int b_Test = 100 - b_Saeule - b_Menge - b_Allergen;
            // Percentages become pixel widths first. The next four lines then turn the same
            // variables into left x coordinates, ordered name, class (b_Saeule), value (b_Menge),
            // bar (b_Test). Example with a 1000-pixel frame at x=0: the widths are 280, 80 and 40,
            // giving b_Saeule=280, b_Menge=320 and b_Test=400.
            b_Allergen = b_Allergen * Rahmen_rc.Width / 100;
            b_Menge = b_Menge * Rahmen_rc.Width / 100;
            b_Saeule = b_Saeule * Rahmen_rc.Width / 100;
            b_Test = Rahmen_rc.Left + b_Allergen + b_Menge + b_Saeule;
            b_Menge = Rahmen_rc.Left + b_Allergen + b_Saeule;
            b_Saeule = Rahmen_rc.Left + b_Allergen;
            b_Allergen = Rahmen_rc.Left;

            // Ausdehnung des Testfeldes
            Rectangle rc = Rahmen_rc;



            // Scales the font with row height and strip count, but never below 12. For example,
            // Zeilenhoehe 20 and 33 strips give 2+660/66=12.
            int Schriftgröße = Math.Max(2 + Zeilenhoehe * myChip.StreifenZahl / 66, 12);
            Font fn = new Font(Ini.m_Font.FontFamily, Schriftgröße);
            Font fb = new Font(fn, FontStyle.Bold);
            // The small tick-label font is half of fn's line height, and the warning font is twice
            // that height.
            Font fs = new Font(fn.FontFamily, fn.GetHeight() / 2);
            Font fh = new Font(fn.FontFamily, 2 * fn.GetHeight(), FontStyle.Bold);

            // The first eight strips are skipped in normal operation; the test version shows them
            // all.
            int streifenStart = 8;
            if (Ini.m_Testversion)
                streifenStart = 0;
            // skalenbreite is the pixel width of the bar column, from b_Test to the right edge of the
            // frame.
            int skalenbreite = Rahmen_rc.Right - b_Test;

            // TestKit 3 changes the class-1 threshold from 0.5 to 1.0. It also swaps the 0.5 tick
            // and its label for a 1.0 tick.
            bool VetDilution = myChip.TestKit == 3;					// Haben wir das EuroVet-Testkit ???
            // Each tick sits at log10(v/0.15)/log10(100/0.15) of the bar width, where
            // log10(666.7)≈2.824. With skalenbreite 600 the ticks land about 111 (0.5), 175 (1.0),
            // 238 (2.0) and 451 (20) pixels right of b_Test.
            int x_3i = b_Test + (int)(skalenbreite * Math.Log10(0.5 / 0.15) / Math.Log10(100 / 0.15));				// 0.5/0.15 = 3.3
            int x_7i = b_Test + (int)(skalenbreite * Math.Log10(1.0 / 0.15) / Math.Log10(100 / 0.15));				// 1.0/0.15 = 6.6
            int x_13i = b_Test + (int)(skalenbreite * Math.Log10(2.0 / 0.15) / Math.Log10(100 / 0.15));				// 2.0/0.15 = 13.3
            int x_133i = b_Test + (int)(skalenbreite * Math.Log10(20 / 0.15) / Math.Log10(100 / 0.15));			// 20/0.15 = 133.3



            // Beschriftung der Grafikspalte
            rc.Y = rc.Y + Zeilenabstand;
            // The header band is one and a half rows high. The tick-label row below starts one row
            // down, so it overlaps the lower half of this band.
            rc.Height = Zeilenhoehe + Zeilenhoehe / 2;
            rc.Width = b_Saeule - Rahmen_rc.Left;
            pg.DrawString(Ini.m_Formtext[12], fb, Ini.m_Brush, rc, Linksbuendig);
            rc.Width = b_Menge - b_Saeule;
            // This rectangle is two class-column widths wide and centred on b_Saeule, so the
            // heading can spread over both neighbouring columns.
            rc.X = b_Saeule - rc.Width;
            rc.Width = rc.Width * 2;
            pg.DrawString(Ini.m_Formtext[13], fb, Ini.m_Brush, rc, Zentriert);
            rc.X = b_Menge;
            rc.Width = b_Test - Rahmen_rc.Left;
            // This rectangle is wider than the value column, so the unit text can run into the bar
            // area.
            pg.DrawString("[kU/l]", fb, Ini.m_Brush, rc, Linksbuendig);

            // Werte in der Flipline ausgeben
            string gTxt = "0.15 ";

            GraphicsUnit gu = pg.PageUnit;
            // Each label rectangle is twice the measured text width. Centring the text on a tick
            // at x - w/2 places it evenly around the tick line.
            int w = 2 * (int)pg.MeasureString(gTxt, fs).Width;
            rc.Y = rc.Top + Zeilenhoehe;
            rc.Height = Zeilenhoehe;
            // The 0.15 label's rectangle starts w/3 left of b_Test, which places the centred text
            // mostly to the right of the scale origin.
            rc.X = b_Test - w / 3;
            rc.Width = w;
            pg.DrawString(gTxt, fs, Ini.m_Brush, rc, Zentriert);
            if (VetDilution)
            {
                gTxt = "1.0 ";
                w = 2 * (int)pg.MeasureString(gTxt, fs).Width;
                rc.X = x_7i - w / 2;
                rc.Width = w;
                pg.DrawString(gTxt, fs, Ini.m_Brush, rc, Zentriert);
            }
            else
            {
                gTxt = "0.5 ";
                w = 2 * (int)pg.MeasureString(gTxt, fs).Width;
                rc.X = x_3i - w / 2;
                rc.Width = w;
                pg.DrawString(gTxt, fs, Ini.m_Brush, rc, Zentriert);
            }
            gTxt = "  2.0";
            w = 2 * (int)pg.MeasureString(gTxt, fs).Width;
            rc.X = x_13i - w / 2;
            rc.Width = w;
            pg.DrawString(gTxt, fs, Ini.m_Brush, rc, Zentriert);
            gTxt = "20";
            w = 2 * (int)pg.MeasureString(gTxt, fs).Width;
            rc.X = x_133i - w / 2;
            rc.Width = w;
            pg.DrawString(gTxt, fs, Ini.m_Brush, rc, Zentriert);
            gTxt = "100";
            // The "100" label is right-aligned against the frame's right edge; the extra width
            // only keeps its long rectangle inside the frame.
            w = 5 * (int)pg.MeasureString(gTxt, fs).Width;
            rc.Width = w;
            rc.X = Rahmen_rc.Right - w;
            pg.DrawString(gTxt, fs, Ini.m_Brush, rc, Rechtsbuendig);

            // Schleife über alle Allergene
            rc.Y = rc.Bottom;
            rc.Height = Zeilenabstand;
            // tempTop marks where the data rows begin; the vertical tick lines start there.
            int tempTop = rc.Top;

            double dw;
            int iw;
            string oTxt;
            string sTxt;
            int _testkit = myChip.TestKit;
            // 33 is only used when the kit index is negative but not -1, because -1 has already
            // returned.
            int _numStreifen = 33;
            if (_testkit >= 0)
                _numStreifen = Ini.m_Kits[_testkit].Streifenzahl;
            for (int i = streifenStart; i < _numStreifen; i++)
            {
                // Each row sits Zeilenabstand below the previous one, so the row pitch is
                // Zeilenhoehe + Zeilenabstand.
                rc.Y = rc.Bottom + Zeilenabstand;				// Aktuelle Zeile
                rc.Height = Zeilenhoehe;
                // The first row's centre is stored once. The last-row centre is overwritten on
                // every later row and ends at the final row.
                if (i == streifenStart)                                // Erste Zeile ???
                    m_PosErsteZeile = rc.Top + rc.Height / 2;
                else
                    m_PosLetzteZeile = rc.Top + rc.Height / 2;

                rc.X = b_Allergen;									// Allergen ausgeben
                // The name rectangle reaches b_Menge, so long names can run over the class column.
                rc.Width = b_Menge - b_Allergen;
                gTxt = string.Empty;
                if (_testkit >= 0)
                    gTxt = Ini.m_Kits[_testkit].Allergen[i];
                pg.DrawString(gTxt, fn, Ini.m_Brush, rc);

                rc.X = b_Saeule;									// Säulenspalte ausgeben
                rc.Width = b_Menge - b_Saeule;
                dw = myChip.GetUwert(i);							// Absolutwert
                // Later thresholds overwrite earlier ones, so the highest one met wins. For
                // example, 0.7 gives class 1 normally but 0 for the TestKit 3 kit, and 25 gives
                // class 3.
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
                pg.DrawString(oTxt, fn, Ini.m_Brush, rc);

                rc.X = b_Menge;										// Werte ausgeben
                rc.Width = b_Test - b_Menge;
                // Values above 100 show as ">100", 10–100 as integers and 1–10 with one decimal.
                // Values below 0.15 show as "<0.15", and everything else with two decimals.
                if (dw > 100.00)
                {
                    sTxt = ">100 ";
                    pg.DrawString(sTxt, fn, Ini.m_Brush, rc, Zentriert);
                }
                else if (dw >= 10.00)
                {
                    sTxt = string.Format("{0:F0}", dw);
                    pg.DrawString(sTxt, fn, Ini.m_Brush, rc, Zentriert);
                }
                else
                {
                    if (dw >= 1.00)
                        sTxt = string.Format("{0:f1}", dw);
                    else
                        if (dw < 0.15)
                        sTxt = "<0.15";
                    else
                        sTxt = string.Format(" {0:f2}", dw);
                    // Forces a dot as the decimal separator even when the current culture formats
                    // numbers with a comma.
                    sTxt = sTxt.Replace(',', '.');
                    pg.DrawString(sTxt, fn, Ini.m_Brush, rc, Zentriert);
                }

                // Clamping keeps the logarithm at zero or above and the bar within the scale.
                // Dividing by 0.15 maps the lower limit to log 0, which is a zero-width bar.
                if (dw > 100.00)
                    dw = 100.00;							// Abschneiden auf 100 kU/l
                if (dw < 0.15)
                    dw = 0.15;						// Abschneiden auf 0.15 kU/l
                dw = Math.Log10(dw / 0.15);					// nicht Log10 (dw+0.15)

                Rectangle fl_rc = rc;
                fl_rc.X = b_Test;
                // Bar width is the value's fraction of the full log range. For example, 2.0 gives
                // 1.125/2.824≈0.398, so about 238 pixels on a 600-pixel scale; 100 fills the
                // scale.
                fl_rc.Width = (int)((skalenbreite) * dw / Math.Log10(100 / 0.15));
                fl_rc.Y = rc.Top + 1;
                fl_rc.Height = rc.Height - 2;

                // iw counts how far the bar extends beyond the 2.0 tick, mapped to 0–63 across the
                // span up to the frame's right edge. Bars ending at or before x_13i stay grey
                // (192,192,192), and a full-width bar reaches (255,66,3).
                iw = fl_rc.Right - x_13i;
                if (iw < 0)
                    iw = 0;
                if (x_13i != 0)
                    iw = (63 * iw) / (Rahmen_rc.Right - x_13i);
                Color fillcol = Color.FromArgb(192 + iw, 192 - iw * 2, 192 - iw * 3);	// maximal 63 + 2*63 + 3*63 < 255
                SolidBrush sb = new SolidBrush(fillcol);
                pg.FillRectangle(sb, fl_rc);
                pg.DrawRectangle(WhitePen, fl_rc);
                sb.Dispose();
            }
            // Rahmen_rc is a struct passed by value, so this height only affects the tick-line
            // lengths below, not the caller's rectangle.
            Rahmen_rc.Height = rc.Bottom - Rahmen_rc.Top;

            // Vertical lines of the flipline
            if (VetDilution)
                pg.DrawLine(BlackPen, x_7i, tempTop, x_7i, Rahmen_rc.Bottom);
            else
                pg.DrawLine(BlackPen, x_3i, tempTop, x_3i, Rahmen_rc.Bottom);
            // The tick lines run from the first data row down to the bottom of the last row, over
            // the bars just drawn.
            pg.DrawLine(BlackPen, x_13i, tempTop, x_13i, Rahmen_rc.Bottom);
            pg.DrawLine(BlackPen, x_133i, tempTop, x_133i, Rahmen_rc.Bottom);


            // Invalid above the good limit shows a warning over the bar area. Above the fair limit
            // the stronger text pair 14/15 is used; otherwise 16/17.
            if (myChip.Invalid > (Ini.qualityLimitGood))
            {
                // The warning box starts three rows below the first data row and is half the panel
                // height tall.
                rc.Y = tempTop + 3 * Zeilenhoehe;
                rc.X = b_Test;
                rc.Width = (Rahmen_rc.Right - rc.Left);
                rc.Height = (Rahmen_rc.Height / 2);

                if (myChip.Invalid > (Ini.qualityLimitFair))
                    sTxt = "\n" + Ini.m_Formtext[14] + "\n\n" + Ini.m_Formtext[15];
                else
                    sTxt = "\n" + Ini.m_Formtext[16] + "\n\n" + Ini.m_Formtext[17];	// Warnung
                pg.DrawString(sTxt, fh, Brushes.OrangeRed, rc);
            }
            // The four fonts are created on every call and released here.
            fn.Dispose(); fb.Dispose(); fs.Dispose(); fh.Dispose();
        }

        /// <summary>
        /// Paints the autoimmune panel. The columns are name, class, value and bar, under a two-row
        /// header. Class numbers, value labels and tick values head the columns, and bars are
        /// scaled from 0.3 to 100.
        /// </summary>
        private void OnPaintGrafikSchleifeAutoimmun(Rectangle Rahmen_rc, Graphics pg, int Zeilenabstand, int Zeilenhoehe)
        {
            Bio_Chip myChip = Data_Set.GetCurRecord();
            // A TestKit of -1 means no kit is assigned; the kit table is indexed directly below,
            // so this return must come first.
            if (myChip.TestKit == -1)
                return;

            // Positionen innerhalb des Grafiktestfeldes
            int testkit = myChip.TestKit;
            // Default first row is 8. A kit-specific StreifenStart overrides it, and Chip33 chips
            // start at row 1.
            int streifenStart = 8;

            if (Ini.m_Kits[testkit].StreifenStart != 0)
                streifenStart = Ini.m_Kits[testkit].StreifenStart;

            if (myChip.Is_Chip33)
                streifenStart = 1;
            Label_Test.Text = "Test (" + Ini.m_Formtext[22] + "):";
            int Streifenzahl = Ini.m_Kits[testkit].Streifenzahl;

            // The test version starts at row 0 with the kit's full count. Otherwise the count is
            // reduced so the loop stops at the kit's last strip. For example, 20 strips starting
            // at 8 give rows 8–19. Chip33 chips instead drop three rows: with N strips they show
            // rows 1..N-3.
            if (Ini.m_Testversion)
                streifenStart = 0;
            else
            {
                if (myChip.Is_Chip33)
                    Streifenzahl -= 3;	// do not show IgA, IgG, and IgM of interna chip 5139
                else
                    Streifenzahl -= streifenStart;
            }

            int Leerzeile = (int)Math.Max(Zeilenhoehe / 2.0, 8);	// Eine Leerzeile einfügen, wenn viele Mediatoren aufgetragen worden sind
            int Untertitel = (int)Math.Max(Zeilenhoehe / 2.8, 8);	// Untertitel "Test (AC):" ist größer
            // AllergenWidth is a relative width, on the same scale as the percentages below,
            // derived from the longest name and the font size.
            int AllergenWidth = Ini.m_Kits[myChip.TestKit].MaxAllergenChars * Leerzeile / 12;



            int b_Allergen = 9;		// Breiten in Prozent
            int b_Klasse = 9;
            // The bar area gets at least 50 units. When long names push the total above 100, all
            // four widths are divided by IgWidth instead. For example, AllergenWidth 40 gives a
            // total of 108.
            int b_Test = Math.Max(50, 100 - b_Allergen - b_Klasse - AllergenWidth);
            int IgWidth = AllergenWidth + b_Allergen + b_Klasse + b_Test;
            AllergenWidth = AllergenWidth * Rahmen_rc.Width / IgWidth;
            b_Klasse = b_Klasse * Rahmen_rc.Width / IgWidth;
            b_Allergen = b_Allergen * Rahmen_rc.Width / IgWidth;
            // From here the variables hold left x coordinates. AllergenWidth becomes the frame's
            // left edge (name column), b_Allergen the class column, b_Klasse the value column and
            // b_Test the start of the bars.
            b_Test = Rahmen_rc.Left + AllergenWidth + b_Klasse + b_Allergen;
            b_Klasse = Rahmen_rc.Left + AllergenWidth + b_Allergen;
            b_Allergen = Rahmen_rc.Left + AllergenWidth;
            AllergenWidth = Rahmen_rc.Left;

            Rectangle rc = Rahmen_rc;



            // Leerzeile is reused as the font size and capped at a fiftieth of the frame width so
            // the text fits narrow frames.
            Leerzeile = Math.Min(Leerzeile, Rahmen_rc.Width / 50);
            Font fn = new Font(Ini.m_Font.FontFamily, Leerzeile);
            Font fb = new Font(fn, FontStyle.Bold);
            Font fs = new Font(fn.FontFamily, fn.GetHeight() / 2);
            Font fh = new Font(fn.FontFamily, 2 * fn.GetHeight(), FontStyle.Bold);
            // ft is one and a half times fn's line height, truncated to an integer. The warning
            // uses it for panels with 18 or fewer rows.
            Font ft = new Font(fn.FontFamily, (int)(1.5 * fn.GetHeight()), FontStyle.Bold);

            Font fu = new Font(Ini.m_Font.FontFamily, Untertitel);

            Font fuu = new Font(fu, FontStyle.Bold);



            int x_03, x_08, x_45, x_10;

            double uw_unten = 0.3;		// unterer Zeichnungs-Grenzwert
            double uw_oben = 100.00;		// oberer Zeichnungsgrenzwert
            // Values under 0.15 print as "<0.15". Bars are still clamped at 0.3, so anything below
            // 0.3 draws no bar.
            double uw_text = 0.15;		// unterer Anzeige-Grenzwert
            string sTxt;
            string oTxt;

            // EuroBio chips place the four ticks at equal quarter widths; the bars are then scaled
            // piecewise to match.
            if (myChip.Is_EuroBio)
            {	// Feste Zeichnungsgrenzwerte für Euro/SPE-Bio-Kits
                uw_unten = 0.3;
                uw_oben = 100.00;
                x_03 = b_Test;				//	0.3
                x_08 = b_Test + (int)((Rahmen_rc.Right - b_Test) / 4.0);		//	0.8
                x_45 = b_Test + (int)((Rahmen_rc.Right - b_Test) / 2.0);		//	4.5
                x_10 = b_Test + (int)((Rahmen_rc.Right - b_Test) * 0.75);	// 10.0
            }
            else
            {	// Veränderbare Grenzwerte für andere Panels
                int skalenbreite = Rahmen_rc.Right - b_Test;
                uw_unten = 0.3;		// unterer Zeichnungs-Grenzwert
                uw_oben = 100.00;		// oberer Zeichnungsgrenzwert

                // A log scale from 0.3 to 100, so x_03 always equals b_Test. With skalenbreite
                // 600, 0.8, 4.5 and 10 land about 101, 279 and 362 pixels right of b_Test.
                x_03 = b_Test + (int)(skalenbreite * Math.Log10(0.3 / uw_unten) / Math.Log10(uw_oben / uw_unten));		// 0.3
                x_08 = b_Test + (int)(skalenbreite * Math.Log10(0.8 / uw_unten) / Math.Log10(uw_oben / uw_unten));		// 0.8
                x_45 = b_Test + (int)(skalenbreite * Math.Log10(4.5 / uw_unten) / Math.Log10(uw_oben / uw_unten));		// 4.5
                x_10 = b_Test + (int)(skalenbreite * Math.Log10(10.0 / uw_unten) / Math.Log10(uw_oben / uw_unten));		// 10.0
            }

            // Headline at top of pane
            Brush br_head = new SolidBrush(Color.LightGray);
            // tempTop is the top of the second header row, which holds the antibody label and the
            // tick values.
            int tempTop = Rahmen_rc.Top + Zeilenhoehe;
            if (!myChip.Is_EuroBio)
                pg.FillRectangle(br_head, b_Allergen, Rahmen_rc.Top, Rahmen_rc.Right - b_Allergen, Zeilenhoehe);
            pg.DrawLine(BlackPen, Rahmen_rc.Left, Rahmen_rc.Top, Rahmen_rc.Right, Rahmen_rc.Top);



            // Beschriftung der Grafikspalte
            rc.Y = rc.Y + Zeilenabstand;
            rc.Height = Zeilenhoehe + Zeilenhoehe / 2;
            rc.Width = b_Allergen - Rahmen_rc.Left;
            // The name-column heading and the class heading go in the first header row.
            pg.DrawString(Ini.m_Formtext[19], fb, Ini.m_Brush, rc, Linksbuendig);
            rc.Width = b_Klasse - b_Allergen;
            rc.X = b_Allergen;

            rc.Width = b_Klasse - b_Allergen;
            // Moves the class heading up 4 pixels for this one call; the next two lines undo the
            // change.
            rc.Y -= 4;
            rc.Height -= 2;
            pg.DrawString(Ini.m_Formtext[20], fuu, Ini.m_Brush, rc, Zentriert);
            rc.Y += 4;
            rc.Height += 2;

            // Werte in der Flipline ausgeben
            rc.Height = Zeilenhoehe;
            // Class numbers 1 to 4 are centred in the four bands between neighbouring ticks and
            // the right edge.
            rc.X = x_03;
            rc.Width = x_08 - rc.Left;
            pg.DrawString("1", fs, Ini.m_Brush, rc, Zentriert);

            rc.X = x_08;
            rc.Width = x_45 - rc.Left;
            pg.DrawString("2", fs, Ini.m_Brush, rc, Zentriert);

            rc.X = x_45;
            rc.Width = x_10 - rc.Left;
            pg.DrawString("3", fs, Ini.m_Brush, rc, Zentriert);

            rc.X = x_10;
            rc.Width = Rahmen_rc.Right - rc.Left;
            pg.DrawString("4", fs, Ini.m_Brush, rc, Zentriert);





            rc.Y = tempTop;
            rc.X = b_Klasse;
            // Stops 10 pixels short of b_Test so the antibody label stays clear of the bar-area
            // border.
            rc.Width = b_Test - b_Klasse - 10;

            // The second Headline at top of pane
            if (Globals.AutoImmunPanelsIGA.Contains(myChip.TestKit))
                pg.DrawString("IgA [kU/l]", fs, Ini.m_Brush, rc, Zentriert);
            else
                if (myChip.TestKit == 9999)
                pg.DrawString("IgM [kU/l]", fs, Ini.m_Brush, rc, Zentriert);
            else
                pg.DrawString("IgG [kU/l]", fs, Ini.m_Brush, rc, Zentriert);

            // kopfUnten is the bottom of the second header row; data rows start below it.
            int kopfUnten = tempTop + Zeilenhoehe;
            if (!myChip.Is_EuroBio)
                pg.FillRectangle(br_head, b_Allergen, tempTop, b_Klasse - b_Allergen, kopfUnten - tempTop);

            // Line across the value and bar columns at the top of the second header row.
            pg.DrawLine(BlackPen, b_Klasse, rc.Top, Rahmen_rc.Right, rc.Top);



            // Werte in der Flipline ausgeben
            rc.Height = Zeilenhoehe;
            sTxt = "0.30";
            // Each tick value starts Leerzeile left of its tick, so the left-aligned text begins
            // just before the line.
            rc.X = x_03 - Leerzeile;
            rc.Width = x_08 - rc.Left;
            pg.DrawString(sTxt, fs, Ini.m_Brush, rc, Linksbuendig);

            sTxt = "0.8";
            rc.X = x_08 - Leerzeile;
            rc.Width = x_45 - rc.Left;
            pg.DrawString(sTxt, fs, Ini.m_Brush, rc, Linksbuendig);

            sTxt = "4.5";
            rc.X = x_45 - Leerzeile;
            rc.Width = x_10 - rc.Left;
            pg.DrawString(sTxt, fs, Ini.m_Brush, rc, Linksbuendig);

            sTxt = "10.0";
            rc.X = x_10 - Leerzeile;
            rc.Width = Rahmen_rc.Right - rc.Left;
            pg.DrawString(sTxt, fs, Ini.m_Brush, rc, Linksbuendig);

            // Horizontal line
            pg.DrawLine(BlackPen, Rahmen_rc.Left, kopfUnten, Rahmen_rc.Right, kopfUnten);

            // Schleife über alle Allergene
            rc.Y = kopfUnten;
            // The first data row starts two Zeilenabstand gaps below kopfUnten.
            rc.Height = Zeilenabstand;



            // Runs Streifenzahl rows starting at streifenStart.
            for (int i = streifenStart; i < (streifenStart + Streifenzahl); i++)
            {
                rc.Y = rc.Bottom + Zeilenabstand;				// Aktuelle Zeile
                rc.Height = Zeilenhoehe;
                if (i == streifenStart)                         // Erste Zeile ???
                    m_PosErsteZeile = rc.Top + rc.Height / 2;
                else
                    m_PosLetzteZeile = rc.Top + rc.Height / 2;

                oTxt = string.Empty;

                if (testkit >= 0)
                    oTxt = Ini.m_Kits[testkit].Allergen[i];

                rc.X = b_Allergen;										// Klassenspalte
                rc.Width = b_Klasse - b_Allergen;
                // For the first row the grey class cell starts just below the header line, joining
                // it to the shaded header.
                int top = rc.Top; if (i == streifenStart) top = (kopfUnten + 1);
                if (!myChip.Is_EuroBio) pg.FillRectangle(br_head, rc.Left, top, rc.Width, rc.Bottom - top);

                // Both flags compare against qualityLimitFair. When Invalid exceeds it, classes,
                // values and bars are all hidden and only names remain.
                bool qFair = myChip.Invalid > ((Ini.qualityLimitFair));
                bool qGood = myChip.Invalid > ((Ini.qualityLimitFair));

                double dw = myChip.GetUwert(i);							// Absolutwert

                // Rows whose name contains "IgE" or "CCD" get no class and no bar, but their value
                // is still printed.
                sTxt = string.Format("{0:D} ", myChip.GetKlasse(i));				// Klassifizierung ausgeben
                if ((!oTxt.Contains("IgE")) && (!oTxt.Contains("CCD")))
                    if (!qFair)
                        pg.DrawString(sTxt, fn, Ini.m_Brush, rc, Zentriert);

                // The name rectangle reaches b_Klasse, so it overlaps the class column drawn
                // above.
                rc.X = Rahmen_rc.Left;									// Allergen ausgeben
                rc.Width = b_Klasse - Rahmen_rc.Left;
                pg.DrawString(oTxt, fn, Ini.m_Brush, rc);

                rc.X = b_Klasse;									// Werte ausgeben
                rc.Width = b_Test - b_Klasse;
                if (!qGood)
                {
                    // Values above 10 show as ">10" even though bars extend to 100. Values 1–10
                    // show one decimal, values below 0.15 show "<0.15", and the rest show two
                    // decimals.
                    if (dw > 10.00)
                    {
                        sTxt = ">10 ";
                        pg.DrawString(sTxt, fn, Ini.m_Brush, rc, Zentriert);
                    }
                    else
                    {
                        if (dw >= 1.00)
                            sTxt = string.Format("{0:f1}", dw);
                        else
                            if (dw < uw_text)
                            sTxt = "<" + uw_text.ToString("0.00");
                        else
                            sTxt = string.Format(" {0:f2}", dw);

                        // ToString and Format follow the current culture. Replacing commas keeps a
                        // dot as the decimal separator.
                        sTxt = sTxt.Replace(',', '.');
                        pg.DrawString(sTxt, fn, Ini.m_Brush, rc, Zentriert);

                    }
                }

                // The line sits half of mmhoehe above the row bottom. It is left out under the
                // last row, where the bottom border is drawn instead.
                if (i != (streifenStart + Streifenzahl - 1)) // Trennung unter den Werten, außer unter letztem Wert
                    pg.DrawLine(BlackPen, Rahmen_rc.Left, rc.Bottom - (int)(0.5 * mmhoehe), b_Test, rc.Bottom - (int)(0.5 * mmhoehe));

                if ((!oTxt.Contains("IgE")) && (!oTxt.Contains("CCD")))
                {
                    if (!qFair)
                    {
                        // Clamping to 0.3–100 keeps the logarithm at zero or above and the bar
                        // inside the scale.
                        if (dw > uw_oben)
                            dw = uw_oben;							// Abschneiden 
                        else
                            if (dw < uw_unten)
                            dw = uw_unten;							// Abschneiden

                        Rectangle br_rc = rc;
                        br_rc.X = b_Test;
                        int iw1;
                        Color fillcol;
                        SolidBrush fillbrush1;

                        if (!myChip.Is_EuroBio)
                        {	// Skalierung logarithmisch
                            dw = Math.Log10(dw / uw_unten);
                            // For example, 4.5 gives log10(15)/log10(333.3)≈0.466 of the bar area,
                            // which ends exactly on the x_45 tick.
                            br_rc.Width = (int)((Rahmen_rc.Right - b_Test) * dw / Math.Log10(uw_oben / uw_unten));
                        }
                        else
                        {	// Skalierung mit drei linearen Bereichen und kleinen Grenzwertabschnitten für EuroBiotest

                            // Each quarter is log-scaled within its own range. For example, 2.0
                            // gives viertelbreite*(1 + log10(2.5)/log10(5.625)), about 1.53 quarters.
                            double viertelbreite = (Rahmen_rc.Right - b_Test) / 4.0;

                            // Each branch ends where the next begins: 0.8 gives exactly one
                            // quarter, 4.5 two, 10 three, and 100 four (the full width).
                            if (dw < 0.8)
                                br_rc.Width = (int)(viertelbreite * Math.Log10(dw / uw_unten) / Math.Log10(0.8 / 0.3));
                            else if (dw < 4.5)
                                br_rc.Width = (int)(viertelbreite * (1.0 + Math.Log10(dw / 0.8) / Math.Log10(4.5 / 0.8)));
                            else if (dw < 10.0)
                                br_rc.Width = (int)(viertelbreite * (2.0 + Math.Log10(dw / 4.5) / Math.Log10(10.0 / 4.5)));
                            else
                                br_rc.Width = (int)(viertelbreite * (3.0 + Math.Log10(dw / 10.0) / Math.Log10(uw_oben / 10.0)));
                        }

                        br_rc.Y = rc.Top + 1;
                        br_rc.Height = rc.Height - 2;
                        iw1 = br_rc.Right - x_08;	// x_08 = bei 0.8, dies ist die Obergrenze des gelben Bereichs.
                        // Bars ending at or before the 0.8 tick stay grey. A bar reaching the
                        // right edge gives 63, which is (255,66,3).
                        if (iw1 < 0) iw1 = 0;
                        if (x_08 != 0) iw1 = (63 * iw1) / (Rahmen_rc.Right - x_08);	// x_08 = bei 0.8, dies ist die Obergrenze des gelben Bereichs.
                        fillcol = Color.FromArgb(192 + iw1, 192 - iw1 * 2, 192 - iw1 * 3);	// 63 maximal von R + 2*63 von G + 3*63 vom blauen Kanal < 255 (R von 192 bis 255---Hellgelb, G von 192 bis 66 --- orange, B von 192 bis 3---Gelbrot)
                        fillbrush1 = new SolidBrush(fillcol);	// Die Säulen mit fillbrush1 füllen
                        pg.FillRectangle(fillbrush1, br_rc);	// Die Säulen mit fillbrush1 füllen
                        pg.DrawRectangle(WhitePen, br_rc);		// Die Säulen mit fillbrush1 füllen
                        fillbrush1.Dispose();
                    }
                }
            }
            // Rahmen_rc is a struct copy, so this height is only used for the grid lines and the
            // warning box here.
            Rahmen_rc.Height = rc.Bottom - Rahmen_rc.Top;

            // Vertical lines of the flipline
            pg.DrawLine(BlackPen, Rahmen_rc.Left, Rahmen_rc.Top, Rahmen_rc.Left, Rahmen_rc.Bottom);
            pg.DrawLine(BlackPen, Rahmen_rc.Right, Rahmen_rc.Top, Rahmen_rc.Right, Rahmen_rc.Bottom);
            // AllergenWidth now holds Rahmen_rc.Left, so this line coincides with the left border.
            pg.DrawLine(BlackPen, AllergenWidth, Rahmen_rc.Top, AllergenWidth, Rahmen_rc.Bottom);
            pg.DrawLine(BlackPen, b_Allergen, Rahmen_rc.Top, b_Allergen, Rahmen_rc.Bottom);
            pg.DrawLine(BlackPen, b_Klasse, tempTop, b_Klasse, Rahmen_rc.Bottom);
            if (!myChip.Is_EuroBio)
            {
                // Each scale line is drawn in two parts, skipping the span from tempTop to
                // kopfUnten so the tick values stay uncrossed.
                pg.DrawLine(BlackPen, b_Test, Rahmen_rc.Top, b_Test, tempTop);
                pg.DrawLine(BlackPen, b_Test, kopfUnten, b_Test, Rahmen_rc.Bottom);
            }
            pg.DrawLine(BlackPen, x_03, Rahmen_rc.Top, x_03, tempTop);
            pg.DrawLine(BlackPen, x_03, kopfUnten, x_03, Rahmen_rc.Bottom);
            pg.DrawLine(BlackPen, x_08, Rahmen_rc.Top, x_08, tempTop);
            pg.DrawLine(BlackPen, x_08, kopfUnten, x_08, Rahmen_rc.Bottom);
            pg.DrawLine(BlackPen, x_45, Rahmen_rc.Top, x_45, tempTop);
            pg.DrawLine(BlackPen, x_45, kopfUnten, x_45, Rahmen_rc.Bottom);
            pg.DrawLine(BlackPen, x_10, Rahmen_rc.Top, x_10, tempTop);
            pg.DrawLine(BlackPen, x_10, kopfUnten, x_10, Rahmen_rc.Bottom);

            // The bottom not broken line
            pg.DrawLine(BlackPen, Rahmen_rc.Left, Rahmen_rc.Bottom, Rahmen_rc.Right, Rahmen_rc.Bottom);

            // Same thresholds and texts as the veterinary panel. Here the warning is drawn as a
            // red-filled glyph path with a black outline.
            if (myChip.Invalid > ((Ini.qualityLimitGood)))
            {
                rc.Y = kopfUnten + 3 * Zeilenhoehe;
                rc.X = b_Test;
                rc.Width = (Rahmen_rc.Right - rc.Left);
                rc.Height = (Rahmen_rc.Height / 2);

                string gTxt;
                if (myChip.Invalid > (Ini.qualityLimitFair))
                    gTxt = "\n" + Ini.m_Formtext[14] + "\n\n" + Ini.m_Formtext[15];
                else
                    gTxt = "\n" + Ini.m_Formtext[16] + "\n\n" + Ini.m_Formtext[17];	// Warnung
                // Panels with more than 18 rows use fh (twice the line height); shorter panels use
                // the smaller ft.
                if (Streifenzahl > 18)
                {
                    GraphicsPath GPath = new GraphicsPath();
                    GPath.AddString(
                        gTxt,
                        fn.FontFamily,
                        (int)FontStyle.Bold,
                        pg.DpiY * fh.Size / 72f,	// Schriftgröße von Punkt in Geräteeinheiten umrechnen
                        rc,
                        new StringFormat());
                    // Filling and then outlining the path keeps the text legible over coloured
                    // bars.
                    pg.FillPath(Brushes.Red, GPath);
                    pg.DrawPath(Pens.Black, GPath);
                    GPath.Dispose();
                }
                else
                {
                    GraphicsPath GPath = new GraphicsPath();
                    GPath.AddString(
                        gTxt,
                        fn.FontFamily,
                        (int)FontStyle.Bold,
                        pg.DpiY * ft.Size / 72f,	// Schriftgröße von Punkt in Geräteeinheiten umrechnen
                        rc,
                        new StringFormat());
                    pg.FillPath(Brushes.Red, GPath);
                    pg.DrawPath(Pens.Black, GPath);
                    GPath.Dispose();
                }
            }
            // All fonts and the header brush are created on every call and released here.
            fn.Dispose(); fb.Dispose(); fs.Dispose(); fh.Dispose(); ft.Dispose(); fu.Dispose(); fuu.Dispose(); br_head.Dispose();
        }
    }
}
