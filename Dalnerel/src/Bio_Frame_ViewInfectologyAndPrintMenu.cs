/*
 * Draws an infectology result chart for the current record, handles form closing, scanner
 * selection, the scanner expert menu, the standard-curve window and record printing for the
 * Bio_Frame form. The chart lays out columns for allergen name, class, value and a log-scaled bar.
 * The bar scale runs from 0.35 to 100 kU/l, with a legend and an optional quality warning below.
 * Scanner selection and form closing read and write settings through the rkDalnerel registry key.
 * Printing has an order: Menu_Datei_Drucken_Click sets FirstPrintPage, LastPrintPage,
 * CurrentPrintPage and halbseite, then printDocument.Print raises printDocument_PrintPage once per
 * page, which reads and advances those fields.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using WIA;

namespace Dalnerel
{
    //*******************************************************************
    // Class: Bio_Frame
    //*******************************************************************
    public partial class Bio_Frame : Form
    {

        /// <summary>
        /// Paints the result table into Rahmen_rc on pg, one row per strip, each row Zeilenhoehe
        /// tall with a gap of Zeilenabstand. As a side effect it sets Label_Test and the fields
        /// m_PosErsteZeile and m_PosLetzteZeile.
        /// </summary>
        private void OnPaintGrafikSchleifeInfectology(Rectangle Rahmen_rc, Graphics pg, int Zeilenabstand, int Zeilenhoehe)
        {
            Bio_Chip probendaten = Data_Set.GetCurRecord();
            // A record without a kit number draws nothing, and Label_Test is left unchanged.
            if (probendaten.TestKit == -1) return;                      // Panelnr nicht gesetzt.
            int PanelNr = probendaten.TestKit;
            // The first strip is the kit's StreifenStart when that is nonzero, otherwise strip 8.
            // Chip33 records override it with strip 1.
            int erster_Streifen = 8;
            if (Ini.m_Kits[PanelNr].StreifenStart != 0)
                erster_Streifen = Ini.m_Kits[PanelNr].StreifenStart;
            else
                erster_Streifen = 8;

            if (probendaten.Is_Chip33) erster_Streifen = 1;

            Label_Test.Text = "Test (" + Ini.m_Formtext[23] + "):";

            // The strip count excludes the strips before the first one. For example, Streifenzahl
            // 20 with start 8 draws 12 rows, strips 8 to 19. In the test version the start becomes
            // 0 and the full count is kept, so every strip is shown.
            int anzahl_Streifen = Ini.m_Kits[PanelNr].Streifenzahl;
            if (Ini.m_Testversion)
            {
                erster_Streifen = 0;
            }
            else
            {
                if (probendaten.Is_Chip33) anzahl_Streifen -= 3;
                else
                    anzahl_Streifen -= (erster_Streifen);
            }

            // Both heights are at least 8. For example, Zeilenhoehe 28 gives a small height of 10
            // and a normal height of 14.
            int kleinSchrifthoehe = (int)Math.Max(Zeilenhoehe / 2.8, 8);
            int schrifthoehe = (int)Math.Max(Zeilenhoehe / 2.0, 8);

            // The allergen column width starts in relative units, growing with the longest
            // allergen name and the font height. For example, 24 characters at height 14 give 28.
            int spalte_x = (Ini.m_Kits[probendaten.TestKit].MaxAllergenChars) * schrifthoehe / 12;
            int spalte_y = 9;

            int Intervall_y = 9;

            // The bar area keeps at least 50 relative units. With spalte_x 28 the total is exactly
            // 100. With spalte_x 60 the bar area stays at 50 and the total becomes 128, so every
            // column shrinks proportionally.
            int RestBreite = Math.Max(50, 100 - spalte_y - Intervall_y - spalte_x);
            int Ges_breite = spalte_x + spalte_y + Intervall_y + RestBreite;

            // Relative units are converted to pixels. With width 800 and a total of 100, the
            // allergen column is 224 px and the class and value columns are 72 px each.
            spalte_x = spalte_x * Rahmen_rc.Width / Ges_breite;
            Intervall_y = Intervall_y * Rahmen_rc.Width / Ges_breite;
            spalte_y = spalte_y * Rahmen_rc.Width / Ges_breite;

            // From here the variables switch from widths to absolute x positions. Each assignment
            // still reads the widths of the variables not yet overwritten, so this order must be
            // kept. With left 50: bar start 418, value column 346, class column 274, allergen
            // column 50.
            int pos_rest = Rahmen_rc.Left + spalte_x + Intervall_y + spalte_y;
            Intervall_y = Rahmen_rc.Left + spalte_x + spalte_y;
            spalte_y = Rahmen_rc.Left + spalte_x;
            spalte_x = Rahmen_rc.Left;

            Rectangle Mess_rc = Rahmen_rc;

            // The capped height is applied only after kleinSchrifthoehe and the column widths have
            // used the uncapped value.
            schrifthoehe = Math.Min(schrifthoehe, Rahmen_rc.Width / 50);
            schrifthoehe = Math.Min(schrifthoehe, 22);

            Font font = new Font(Ini.m_Font.FontFamily, schrifthoehe);
            Font kleinfnt = new Font(Ini.m_Font.FontFamily, kleinSchrifthoehe);
            Font fett = new Font(font, FontStyle.Bold);
            Font fettklein = new Font(kleinfnt, FontStyle.Bold);
            Font subfont = new Font(font.FontFamily, font.GetHeight() / 2); // subfont for "1" and "2"
            Font subfont2 = new Font(font.FontFamily, 2 * font.GetHeight(), FontStyle.Bold);

            // Gridlinien und Linker Rand
            //
            // Die Skalieerung der Balken wird direkt über IgG-Antikörper definiert und muss dem Spektrum entsprechen, das die ZALDEVIO-CodeKarten in IgG definieren. Gleiches gilt für die Klasseneinteilung.
            int Skala0_35, Skala1, Skala4_5, Skala10;
            // Values below this threshold are printed as the text "<0.15" instead of a number.
            double anzeigeMin = 0.15;
            // Each tick x position is pos_rest + width * log10(v/0.35) / log10(100/0.35), so
            // Skala0_35 equals pos_rest. With a 400 px bar area: 0.7 maps to +49, 4.5 to +180 and
            // 10 to +237.
            int SkalenRechtsBreite = Rahmen_rc.Right - pos_rest;
            double minValue = 0.35;
            double maxValue = 100.0;
            Skala0_35 = pos_rest + (int)((SkalenRechtsBreite
                            * Math.Log10(0.35 / minValue)
                            / Math.Log10(maxValue / minValue)));
            Skala1 = pos_rest + (int)((SkalenRechtsBreite
                            * Math.Log10(0.70 / minValue)
                            / Math.Log10(maxValue / minValue)));
            Skala4_5 = pos_rest + (int)((SkalenRechtsBreite
                            * Math.Log10(4.5 / minValue)
                            / Math.Log10(maxValue / minValue)));
            Skala10 = pos_rest + (int)((SkalenRechtsBreite
                            * Math.Log10(10.0 / minValue)
                            / Math.Log10(maxValue / minValue)));

            SolidBrush GrayBrush = new SolidBrush(Color.LightGray);
            int ErsteZeile = Rahmen_rc.Top + Zeilenhoehe;

            // EuroBio records get no grey header background. The same rule applies to the grey
            // class cells below.
            if (!probendaten.Is_EuroBio)
                pg.FillRectangle(GrayBrush, spalte_y, Rahmen_rc.Top, Rahmen_rc.Right - spalte_y, Zeilenhoehe);
            pg.DrawLine(BlackPen, Rahmen_rc.Left, Rahmen_rc.Top, Rahmen_rc.Right, Rahmen_rc.Top);

            // The header label spans the allergen column and is one and a half rows tall.
            Mess_rc.Y += Zeilenabstand;
            Mess_rc.Height = 3 * Zeilenhoehe / 2;
            Mess_rc.Width = spalte_y - Rahmen_rc.Left;
            pg.DrawString(Ini.m_Formtext[19], fett, Ini.m_Brush, Mess_rc, Linksbuendig);

            // The class header is drawn 4 px higher and slightly shorter, then Y is restored for
            // the scale labels that follow.
            Mess_rc.X = spalte_y;
            Mess_rc.Width = Intervall_y - spalte_y;
            Mess_rc.Y -= 4;
            Mess_rc.Height -= 2;
            pg.DrawString(Ini.m_Formtext[20], fettklein, Ini.m_Brush, Mess_rc, Zentriert);
            Mess_rc.Y += 4;

            // The class numbers above the bar area are placed by the ticks: "1" is centred between
            // the 0.35 and 0.7 ticks, and "2" from the 0.7 tick to the frame's right edge.
            Mess_rc.Height = Zeilenhoehe;
            Mess_rc.X = Skala0_35;
            Mess_rc.Width = Skala1 - Mess_rc.Left;
            pg.DrawString("1", subfont, Ini.m_Brush, Mess_rc, Zentriert);

                Mess_rc.X = Skala1;
                Mess_rc.Width = Rahmen_rc.Right - Mess_rc.Left;
                pg.DrawString("2", subfont, Ini.m_Brush, Mess_rc, Zentriert);

            // The second header row holds the unit text in the value column.
            Mess_rc.Y = ErsteZeile;
            Mess_rc.X = Intervall_y;
            Mess_rc.Width = (pos_rest - Intervall_y) - 10;       // Text im IgG-Bereich um 10 Pixel verkuerzen, damit Text weiter links bleibt
            string msg = "IgG [kU/l]";
            pg.DrawString(msg, subfont, Ini.m_Brush, Mess_rc, Zentriert);
            int SkalenZeile = ErsteZeile + Zeilenhoehe;

            // Grey fill for the class column in the second header row.
            if (!probendaten.Is_EuroBio)
                pg.FillRectangle(GrayBrush, spalte_y, ErsteZeile, Intervall_y - spalte_y, SkalenZeile - ErsteZeile);
            pg.DrawLine(BlackPen, Intervall_y, Mess_rc.Top, Rahmen_rc.Right, Mess_rc.Top);

            Mess_rc.Height = Zeilenhoehe;
            // Each scale label starts schrifthoehe pixels left of its tick, so the text sits
            // roughly over the line.
            msg = "0.35";
            Mess_rc.X = Skala0_35 - schrifthoehe;
            Mess_rc.Width = Skala1 - Mess_rc.Left;
            pg.DrawString(msg, subfont, Ini.m_Brush, Mess_rc, Linksbuendig);
            msg = "0.7";
            Mess_rc.X = Skala1 - schrifthoehe;
            Mess_rc.Width = Skala4_5 - Mess_rc.Left;
            pg.DrawString(msg, subfont, Ini.m_Brush, Mess_rc, Linksbuendig);
            msg = "4.5";
            Mess_rc.X = Skala4_5 - schrifthoehe;
            Mess_rc.Width = Skala10 - Mess_rc.Left;
            msg = "10.0";
            Mess_rc.X = Skala10 - schrifthoehe;
            Mess_rc.Width = Rahmen_rc.Right - Mess_rc.Left;
            // "100" is right-aligned, so it ends at the frame's right edge, where the log scale
            // reaches maxValue.
            msg = "100";
            pg.DrawString(msg, subfont, Ini.m_Brush, Mess_rc, Rechtsbuendig);

            pg.DrawLine(BlackPen, Rahmen_rc.Left, Mess_rc.Bottom, Rahmen_rc.Right, Mess_rc.Bottom);
            pg.DrawLine(BlackPen, Rahmen_rc.Left, SkalenZeile, Rahmen_rc.Right, SkalenZeile);

            // Einzelreihen zeichnen
            //
            Mess_rc.Y = SkalenZeile;
            // Height is set to Zeilenabstand so that the loop's first "Bottom + Zeilenabstand"
            // places the first row two gaps below SkalenZeile.
            Mess_rc.Height = Zeilenabstand;
            msg = "00";
            string allergen;
            string wertText;
            string klassenText;
            string ug = "0.00";
            string og = "0.35";
            string mg = "0.70";

            double ugd = Convert.ToDouble(ug, CultureInfo.InvariantCulture);
            double ogd = Convert.ToDouble(og, CultureInfo.InvariantCulture);
            double mgd = Convert.ToDouble(mg, CultureInfo.InvariantCulture);

            for (int y = erster_Streifen; y < erster_Streifen + anzahl_Streifen; y++)
            {
                // Each row starts one gap below the previous row's bottom.
                Mess_rc.Y = Mess_rc.Bottom + Zeilenabstand;
                Mess_rc.Height = Zeilenhoehe;
                // m_PosLetzteZeile is overwritten on every later row, so it ends at the centre of
                // the final row. With a single strip it is not set here.
                if (y == erster_Streifen) m_PosErsteZeile = Mess_rc.Top + Mess_rc.Height / 2;
                else m_PosLetzteZeile = Mess_rc.Top + Mess_rc.Height / 2;
                allergen = string.Empty;
                if (PanelNr >= 0)
                    allergen = Ini.m_Kits[PanelNr].Allergen[y];

                Mess_rc.X = spalte_y;
                Mess_rc.Width = Intervall_y - spalte_y;
                int lastZeile = Mess_rc.Top;
                // The grey class cell is stretched upward to close the gap to the row above: from
                // just below the scale line for the first row, and 4 px above the row otherwise.
                if (y == erster_Streifen)
                    lastZeile = SkalenZeile + 1;
                else
                    lastZeile = Mess_rc.Top - 4;
                if (!probendaten.Is_EuroBio)
                {
                    pg.FillRectangle(GrayBrush, Mess_rc.Left, lastZeile, Mess_rc.Width, Mess_rc.Bottom - lastZeile);
                }

                double wert = probendaten.GetUwert(y);                 // Messwert aus Chip-Datensatz holen
                int klasse = probendaten.GetKlasse(y);
                // Classes above 2 are shown as 2, matching the three header columns and the three
                // legend rows.
                if (klasse > 2) klasse = 2;
                klassenText = string.Format("{0:D} ", klasse);
                pg.DrawString(klassenText, font, Ini.m_Brush, Mess_rc, Zentriert);


                // The allergen name is drawn left-aligned from the left edge across to the value
                // column.
                Mess_rc.X = spalte_x;
                Mess_rc.Width = Intervall_y - spalte_x;
                pg.DrawString(allergen, font, Ini.m_Brush, Mess_rc);


                Mess_rc.X = Intervall_y;
                Mess_rc.Width = pos_rest - Intervall_y;
                // Formatting examples: 0.08 gives "<0.15", 0.5 gives " 0.50", 3.456 gives "3.5",
                // 27.3 gives "27", and 150 gives ">100 ".
                if (wert > 100.0)
                {
                    wertText = ">100 ";
                    pg.DrawString(wertText, font, Ini.m_Brush, Mess_rc, Zentriert);
                }
                else if (wert >= 10.0)
                {
                    wertText = string.Format("{0:F0}", wert);
                    pg.DrawString(wertText, font, Ini.m_Brush, Mess_rc, Zentriert);
                }
                else
                {
                    // Values are printed with fewer decimals as they grow: below 0.15 ("anzeigeMin")
                    // the text is "<0.15", below 1 it has two decimals, below 10 one decimal, up
                    // to 100 none, and above 100 the text is ">100". The comma replace keeps a
                    // decimal point under cultures that format with a comma.
                    if (wert >= 1.0) wertText = string.Format("{0:f1}", wert);
                    else if (wert < anzeigeMin) wertText = "<" + anzeigeMin.ToString("0.00");
                    else wertText = string.Format(" {0:f2}", wert);
                    wertText = wertText.Replace(',', '.');
                    pg.DrawString(wertText, font, Ini.m_Brush, Mess_rc, Zentriert);
                }
                // A separator is drawn below every row except the last, half a millimetre
                // (mmhoehe) above the row bottom, across the text columns only.
                if (y != erster_Streifen + anzahl_Streifen - 1)
                    pg.DrawLine(BlackPen, Rahmen_rc.Left, Mess_rc.Bottom - (int)(0.5 * mmhoehe), pos_rest, Mess_rc.Bottom - (int)(0.5 * mmhoehe));

                // Rows whose allergen name contains "#tiga#" get no bar.
                if (!allergen.Contains("#tiga#"))
                {
                    // The value is clamped to 0.35..100 and then mapped with the same log formula
                    // as the ticks, so a bar ends exactly on the matching tick. A value of 10 on a
                    // 400 px area gives a 237 px bar. Anything at or below 0.35 gives width 0.
                    if (wert > maxValue) wert = maxValue;
                    else if (wert < minValue) wert = minValue;
                    Rectangle bar_rc = Mess_rc;
                    bar_rc.X = pos_rest;
                    wert = Math.Log10(wert / minValue);
                    bar_rc.Width = (int)((Rahmen_rc.Right - pos_rest) * wert / Math.Log10(maxValue / minValue));
                    // The bar is inset by one pixel at the top and bottom so the row's separator
                    // lines stay visible.
                    bar_rc.Y = Mess_rc.Top + 1;
                    bar_rc.Height = Mess_rc.Height - 2;

                    // The colour shifts only for the part of the bar right of the 0.7 tick. That
                    // excess is scaled to 0..63 over the span from Skala1 to the right edge. So a
                    // bar at or left of Skala1 is grey (192,192,192), a full bar is (255,66,3),
                    // and a bar ending halfway gets green 31, giving (223,130,99).
                    int green = bar_rc.Right - Skala1;
                    if (green < 0) green = 0;
                    if (Skala1 != 0)
                        green = (63 * green) / (Rahmen_rc.Right - Skala1);              // 0 <= green <63, 255 = 192 + 63
                    Color balkenfarbe = Color.FromArgb(192 + green, 192 - (green * 2), 192 - (green * 3));
                    SolidBrush pinsel = new SolidBrush(balkenfarbe);
                    pg.FillRectangle(pinsel, bar_rc);
                    pg.DrawRectangle(WhitePen, bar_rc);
                    pinsel.Dispose();
                }
            }

            // Umlaufenden Rahmen zeichnen
            //

            Rahmen_rc.Height = Mess_rc.Bottom - Rahmen_rc.Top;
            // The frame height now ends at the last row's bottom. The vertical lines for the 0.35
            // and 0.7 ticks skip the band between ErsteZeile and SkalenZeile, so they don't cross
            // the scale labels.
            pg.DrawLine(BlackPen, Rahmen_rc.Left, Rahmen_rc.Top, Rahmen_rc.Left, Rahmen_rc.Bottom);
            pg.DrawLine(BlackPen, Rahmen_rc.Right, Rahmen_rc.Top, Rahmen_rc.Right, Rahmen_rc.Bottom);
            pg.DrawLine(BlackPen, spalte_x, Rahmen_rc.Top, spalte_x, Rahmen_rc.Bottom);
            pg.DrawLine(BlackPen, spalte_y, Rahmen_rc.Top, spalte_y, Rahmen_rc.Bottom);
            pg.DrawLine(BlackPen, Intervall_y, ErsteZeile, Intervall_y, Rahmen_rc.Bottom);

            pg.DrawLine(BlackPen, Skala0_35, Rahmen_rc.Top, Skala0_35, ErsteZeile);
            pg.DrawLine(BlackPen, Skala0_35, SkalenZeile, Skala0_35, Rahmen_rc.Bottom);
            pg.DrawLine(BlackPen, Skala1, Rahmen_rc.Top, Skala1, ErsteZeile);
            pg.DrawLine(BlackPen, Skala1, SkalenZeile, Skala1 , Rahmen_rc.Bottom);
            pg.DrawLine(BlackPen, Rahmen_rc.Left, Rahmen_rc.Bottom, Rahmen_rc.Right, Rahmen_rc.Bottom);


            // Mess_rc is saved because the warning block moves it. It is restored afterwards so
            // the legend is placed below the last table row.
            Rectangle nextMess_rc = Mess_rc;
            // Above qualityLimitGood an orange-red warning is written over the bar area, starting
            // three rows below the scale line. Above qualityLimitFair the text comes from Formtext
            // 14/15, otherwise from Formtext 16/17.
            if (probendaten.Invalid > Ini.qualityLimitGood)
            {
                //Auswertungstext
                Mess_rc.Y = SkalenZeile + 3 * Zeilenhoehe;
                Mess_rc.X = pos_rest;
                Mess_rc.Width = Rahmen_rc.Right - Mess_rc.Left;
                Mess_rc.Height = Rahmen_rc.Height / 2;
                string errorLine;
                if (probendaten.Invalid > Ini.qualityLimitFair)
                    errorLine = "\n" + Ini.m_Formtext[14] + "\n\n" + Ini.m_Formtext[15];
                else
                    errorLine = "\n" + Ini.m_Formtext[16] + "\n\n" + Ini.m_Formtext[17];
                pg.DrawString(errorLine, subfont2, Brushes.OrangeRed, Mess_rc);
            }
            Mess_rc = nextMess_rc;

            // Legende der Klassen
            //
            Rectangle legendeTitel_rc = new Rectangle();
            legendeTitel_rc.X = Rahmen_rc.X;
            // The legend title sits 20 px below the table, and the legend box starts one row
            // lower.
            legendeTitel_rc.Y = Mess_rc.Bottom + 20;
            legendeTitel_rc.Height = 30;
            legendeTitel_rc.Width = Rahmen_rc.Width;
            pg.DrawString(Ini.m_Printtext[30], subfont, BlackBrush, legendeTitel_rc, Linksbuendig);

            Rectangle legende_rc = new Rectangle();
            legende_rc.X = Rahmen_rc.X;
            legende_rc.Y = Mess_rc.Bottom + 20 + Zeilenhoehe;
            legende_rc.Height = 160;
            legende_rc.Width = Rahmen_rc.Width;

            Rectangle zeile_rc = new Rectangle();
            zeile_rc.Y = legende_rc.Top + 5;
            zeile_rc.Height = Zeilenhoehe;
            zeile_rc.Width = legende_rc.Right - spalte_x;
            // The comment column starts halfway between the allergen and class column starts, and
            // the range column halfway between that and the allergen start. With 50 and 274 this
            // gives 162 and 106.
            int spalteKommentar = (spalte_y - spalte_x) / 2 + spalte_x;
            int spalteBereich = (spalteKommentar - spalte_x) / 2 + spalte_x;

            string[] legendeBereich = { "<0.35", "0.35 - <0.70", ">=0.70" };
            for (int kl = 0; kl < legendeBereich.Length; kl++)
            {
                // Rows are spaced one row height apart, with one extra pixel before class 1.
                if (kl == 1) zeile_rc.Y += Zeilenhoehe + 1;
                else if (kl == 2) zeile_rc.Y += Zeilenhoehe;

                zeile_rc.X = spalte_x + 5;
                pg.DrawString(Ini.m_Formtext[20] + " " + kl + ":", subfont, BlackBrush, zeile_rc, Linksbuendig);
                zeile_rc.X = spalteBereich;
                pg.DrawString(legendeBereich[kl], subfont, BlackBrush, zeile_rc, Linksbuendig);
                zeile_rc.X = spalteKommentar;
                pg.DrawString(Ini.m_KommentartextInfectology[kl], subfont, BlackBrush, zeile_rc, Linksbuendig);
            }

            // The legend box's height is reduced from 160 to end at the last legend row.
            legende_rc.Height = zeile_rc.Bottom - legende_rc.Top;
            pg.DrawRectangle(BlackPen, legende_rc);
            // Only the fonts and brush created in this method are disposed. BlackPen, WhitePen and
            // the other pens and brushes used here are not created in this method and are not
            // disposed here.
            font.Dispose(); kleinfnt.Dispose(); fett.Dispose(); fettklein.Dispose(); subfont.Dispose(); subfont2.Dispose(); GrayBrush.Dispose();
        }

        private void Bio_Frame_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is attempted first, passing the system-check menu state. If the data set
            // still exists afterwards, the form refuses to close.
            if (Data_Set.DataSetExists()) Data_Set.CloseDataSet(Menu_Customize_PerformSystemcheck.Checked);

            if (Data_Set.DataSetExists())
            {
                e.Cancel = true;            // Kein Schliessen moeglich, wenn Datenbank noch offen.
            }
            else
            {
                SetFormularsicht(false);
                SetListensicht(false);
                // When the window is maximized only the Fullscreen flag is written. The last saved
                // size and position stay as they were.
                if (m_MainFrame.WindowState == FormWindowState.Maximized)
                    rkDalnerel.SetValue("Fullscreen", "Y");
                else
                {
                    rkDalnerel.SetValue("Window_Height", m_MainFrame.Size.Height);
                    rkDalnerel.SetValue("Window_Width", m_MainFrame.Size.Width);
                    rkDalnerel.SetValue("Window_Left", m_MainFrame.Location.X);
                    rkDalnerel.SetValue("Window_Top", m_MainFrame.Location.Y);
                    rkDalnerel.SetValue("Fullscreen", "N");
                }
            }
        }

        /// <summary>
        /// Reopens rkDalnerel as a writable key, then clears the stored strip spacing, scan colours
        /// and scanner identity before the dialog appears. A cancelled or failed selection
        /// therefore still leaves them cleared.
        /// </summary>
        private void Menu_Scanner_Auswaehlen_Click(object sender, System.EventArgs e)
        {
            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser;
            if (rkDalnerel != null) rkDalnerel.Close();
            rkDalnerel = rk.OpenSubKey("Software\\" + Ini.RegSubkey + "\\Dalnerel", true);        // Key is open for Read and Write

            Ini.ResetStreifenAbstand();
            rkDalnerel.DeleteValue("DAS_snr", false);
            rkDalnerel.DeleteValue("DAS_dpi", false);

            Ini.ResetScanColors();
            rkDalnerel.DeleteValue("ScannerID", false);
            rkDalnerel.DeleteValue("ScannerManufacturer", false);
            rkDalnerel.DeleteValue("ScannerDescription", false);

            // WIA-ScannerDevice auswählen
            WIA.CommonDialog wiaDialog = null;
            try
            {
                wiaDialog = new WIA.CommonDialogClass();
            }
            catch
            {
                System.Windows.Forms.MessageBoxButtons buttons = MessageBoxButtons.OK;

                // Failure to create the WIA dialog, or failure while selecting a device, shows the
                // same warning text and stops.
                System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(Ini.m_MsgBoxText[4] /* Kein Image-Aquisition-Dienst vorhanden! */,
                                            Ini.m_MsgBoxCaption[4] /* Warnung! */,
                                            buttons,
                                            System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }

            WIA.Device wiaDevice = null;
            try
            {
                // With AlwaysSelectDevice true the chooser appears even for a single scanner. With
                // CancelError false, cancelling returns null instead of throwing.
                wiaDevice = wiaDialog.ShowSelectDevice(
                        WiaDeviceType.ScannerDeviceType,
                        true,
                        false);
            }
            catch
            {
                System.Windows.Forms.MessageBoxButtons buttons = MessageBoxButtons.OK;

                System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(Ini.m_MsgBoxText[4],
                                            Ini.m_MsgBoxCaption[4] /* Warnung! */,
                                            buttons,
                                            System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }

            if (wiaDevice == null)          // Der Scanner wurde nicht angesprochen, weil der Scannerdialog abgebrochen wurde.
                return;

            string sScannerDeviceId = wiaDevice.DeviceID;
            string sScannerManufacturer = string.Empty;
            string sScannerDescription = string.Empty;

            WIA.Properties prop = wiaDevice.Properties;

            // The manufacturer and description are picked out of the device properties by their
            // names.
            foreach (WIA.Property pr in prop)
            {
                if (pr.Name == @"Manufacturer")
                    sScannerManufacturer = (string)pr.get_Value();
                if (pr.Name == @"Description")
                    sScannerDescription = (string)pr.get_Value();
            }

            // If either property is missing or empty, nothing is stored and the earlier values
            // stay deleted.
            if (sScannerManufacturer == string.Empty || sScannerDescription == string.Empty)
            {
                return;
            }
            rkDalnerel.SetValue("ScannerID", sScannerDeviceId);
            rkDalnerel.SetValue("ScannerManufacturer", sScannerManufacturer);
            rkDalnerel.SetValue("ScannerDescription", sScannerDescription);
            debugForm.AddText("ScannerID: " + sScannerDeviceId);
            debugForm.AddText("ScannerManufacturer: " + sScannerManufacturer);
            debugForm.AddText("ScannerDescription: " + sScannerDescription);
        }

        /// <summary>
        /// An OCRScannerCorrection of -1 means no override, so the passed-in correction is
        /// returned. Any other value replaces it.
        /// </summary>
        private double GetOCRCorrectionFromIni(double correction)
        {
            if (Ini.OCRScannerCorrection == -1)
            {
                return correction;
            }

            return Ini.OCRScannerCorrection;
        }

        /// <summary>
        /// Returns the Tag of the checked scanner item as an int, or -1 if none is checked. If
        /// several items are checked, the one tested last wins. A null Tag converts to 0.
        /// </summary>
        private int GetSelectedScannerFromExpertMenu()
        {
            int ret = -1;
            if (tsmScanner1.Checked)
            {
                ret = Convert.ToInt32(tsmScanner1.Tag); 
            }
            if (tsmScanner2.Checked)
            {
                ret = Convert.ToInt32(tsmScanner2.Tag); ;
            }
            if (tsmScanner3.Checked)
            {
                ret = Convert.ToInt32(tsmScanner3.Tag); ;
            }
            if (tsmScanner4.Checked)
            {
                ret = Convert.ToInt32(tsmScanner4.Tag); ;
            }
            if (tsmScanner5.Checked)
            {
                ret = Convert.ToInt32(tsmScanner5.Tag); ;
            }
            if (tsmScanner6.Checked)
            {
                ret = Convert.ToInt32(tsmScanner6.Tag); ;
            }
            if (tsmScanner7.Checked)
            {
                ret = Convert.ToInt32(tsmScanner7.Tag); ;
            }
            if (tsmScanner8.Checked)
            {
                ret = Convert.ToInt32(tsmScanner8.Tag); ;
            }
            if (tsmScanner9.Checked)
            {
                ret = Convert.ToInt32(tsmScanner9.Tag); ;
            }
            if (tsmScanner10.Checked)
            {
                ret = Convert.ToInt32(tsmScanner10.Tag); ;
            }
            if (tsmScanner080.Checked)
            {
                ret = Convert.ToInt32(tsmScanner080.Tag);
            }
            if (tsmScanner085.Checked)
            {
                ret = Convert.ToInt32(tsmScanner085.Tag);
            }
            if (tsmScanner090.Checked)
            {
                ret = Convert.ToInt32(tsmScanner090.Tag);
            }
            if (tsmScanner095.Checked)
            {
                ret = Convert.ToInt32(tsmScanner095.Tag);
            }
            if (tsmScanner105.Checked)
            {
                ret = Convert.ToInt32(tsmScanner105.Tag);
            }
            if (tsmScanner110.Checked)
            {
                ret = Convert.ToInt32(tsmScanner110.Tag);
            }
            if (tsmScanner115.Checked)
            {
                ret = Convert.ToInt32(tsmScanner115.Tag);
            }
            if (tsmScanner120.Checked)
            {
                ret = Convert.ToInt32(tsmScanner120.Tag);
            }
            return ret;
        }

        /// <summary>
        /// Opens the standard-curve window without blocking, for the current record and the
        /// test-version menu state.
        /// </summary>
        private void Menu_Ansicht_Stdkurve_Click(object sender, System.EventArgs e)
        {
            bool testversion = mnuStatusTestversion.Checked;
            Bio_Chip probendaten = Data_Set.GetCurRecord();
            StdKurve stdForm = new StdKurve(probendaten,testversion);
            stdForm.Show();

        }

        private void Menu_Datei_Drucken_Click(object sender, EventArgs e)
        {
            printDialog.AllowCurrentPage = true;
            printDialog.AllowSomePages = true;
            PrinterSettings settings = printDialog.PrinterSettings;
            // Mono's PrinterSettings refuses PrintRange.CurrentPage, so the current record is
            // preset as the page range (from = to = current record) instead.
            settings.PrintRange = PrintRange.SomePages;
            // The current record number is kept in RecordNrBeforePrinting.
            RecordNrBeforePrinting = Data_Set.GetCurRecordNbr();
            LastPrintPage = FirstPrintPage = RecordNrBeforePrinting;

            // The page numbers used here are record numbers: the preset range prints only the
            // current record, and AllPages is limited by both the record count and the printer's
            // MaximumPage.
            settings.FromPage = settings.ToPage = RecordNrBeforePrinting;
            if (printDialog.ShowDialog() != DialogResult.OK) return;

            settings = printDialog.PrinterSettings;

            // For AllPages the range is 1 up to the smaller of the record count and the printer's
            // MaximumPage. For SomePages the dialog's from/to values are used. Any other choice
            // keeps the preset current record.
            if (settings.PrintRange == PrintRange.AllPages)
            {
                FirstPrintPage = 1;
                LastPrintPage = Math.Min(Data_Set.GetTotalRecords(), settings.MaximumPage);
            }
            else if (settings.PrintRange == PrintRange.SomePages)
            {
                FirstPrintPage = settings.FromPage;
                LastPrintPage = settings.ToPage;
            }
            CurrentPrintPage = FirstPrintPage;
            // halbseite is reset so a 2x5 half-page sequence never carries over from an earlier
            // print job.
            halbseite = 0;
            printDocument.PrinterSettings = settings;
            printDocument.Print();


        }

        /// <summary>
        /// Called by printDocument once per printed page. It fetches record CurrentPrintPage and
        /// decides whether another page follows. The SimpleReport registry value is forced to 1 and
        /// its menu handler is run before each page.
        /// </summary>
        private void printDocument_PrintPage(object sender, PrintPageEventArgs e)
        {
            Bio_Chip probendaten = Data_Set.GetSpecRecord(CurrentPrintPage);

            printSimpleReport = (int)rkDalnerel.GetValue("SimpleReport", 0);

            if (printSimpleReport == 0)
            {
                rkDalnerel.SetValue("SimpleReport", 1);
                printSimpleReport = 1;
            }
            mnuStatusSimpleReport_Click(null, null);

            int panelNr = probendaten.TestKit;
            // Panels with other than 18 strips, and not listed for 2x5 printing, get one page per
            // record. HasMorePages is set before the increment, so the page for LastPrintPage is
            // the final one. In preview CurrentPrintPage is not advanced.
            if ((panelNr != -1) && (Ini.m_Kits[panelNr].Streifenzahl != 18) && !Globals.PanelsToPrintIn2x5Mode.Contains(panelNr))
            {
                printDocument_Print_one_Page(sender, e);
                e.HasMorePages = (CurrentPrintPage < LastPrintPage);
                if (!isPreview) CurrentPrintPage++;
            }
            else if (panelNr != -1 && (Ini.m_Kits[panelNr].Streifenzahl == 18 || Globals.PanelsToPrintIn2x5Mode.Contains(panelNr)))
            {

                // Print2x5 decides the page pattern. On 0 the user is asked: No stores 2 and sets
                // halbseite to 1, Yes stores 1, and Cancel stores nothing. On 1 every record takes
                // one page. On any other value halbseite is incremented on each call.
                int s2x5 = (int)rkDalnerel.GetValue("Print2x5", 0);
                if (s2x5 == 0)
                {
                    MessageBoxButtons btn = MessageBoxButtons.YesNoCancel; //Declare MessageBox Buttons
                    MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1; //Declare DefaultButton


                    DialogResult dialogResult = MessageBox.Show(Ini.m_MsgBoxText[19] /* Sollen 10 Streifen in zwei Blöcken zu je 5 Streifen gedruckt werden? */,
                                                    Ini.m_MsgBoxCaption[19] /* Hinweis */,
                                                    btn,
                                                    MessageBoxIcon.Question,
                                                    defaultButton);
                    if (dialogResult == DialogResult.No)
                    {
                        rkDalnerel.SetValue("Print2x5", 2);
                        halbseite = 1;
                    }
                    else if (dialogResult == DialogResult.Yes)
                    {
                        rkDalnerel.SetValue("Print2x5", 1);
                        halbseite = 0;
                    }
                    else
                    {
                        halbseite = 0;
                    }
                    mnuStatus2x5_Click(null, null);

                }
                else if (s2x5 == 1)
                {
                    halbseite = 0;
                }
                else
                {
                    halbseite++;
                }
                

                // When halbseite is 1, the page is printed, more pages are requested and
                // CurrentPrintPage is not advanced, so the same record prints again. For a stored
                // 2 the sequence is: halbseite 1 prints and stays, then halbseite 2 prints, resets
                // to 0 and advances.
                if (halbseite == 1)
                {
                    e.HasMorePages = true;
                }
                printDocument_Print_one_Page(sender, e);
                if(halbseite != 1)
                {
                    halbseite = 0;
                    e.HasMorePages = (CurrentPrintPage < LastPrintPage);
                    if (!isPreview) CurrentPrintPage++;
                }
            }
            else
            {
                // A record without a kit number prints nothing, but the range still advances past
                // it.
                e.HasMorePages = (CurrentPrintPage < LastPrintPage);
                if (!isPreview) CurrentPrintPage++;
            }

        }
    }
}
