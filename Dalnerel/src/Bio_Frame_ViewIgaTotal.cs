/*
 * Draws the IgA Total result table for the current record onto the given Graphics. It draws two
 * header rows with four numbered intervals and their boundary values, then one row per strip with
 * name, class and value, followed by a warning text, a method line and a legend box. Column x
 * positions are computed first, then the interval marks Skala0_30 to Skala10. For Is_EuroBio
 * records the marks split the bar area into four equal quarters; otherwise they sit on one
 * logarithmic scale from 0.30 to 100. Rows marked "#tiga#" get a coloured value cell from
 * thresholds in Ini texts 16 to 18 instead of a bar, and the first and last row centres are stored
 * in m_PosErsteZeile and m_PosLetzteZeile.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System;

////////////////////////////////////////////////////////////////
//
// Rahmen: Einzellne Fenster-Instanz
//
////////////////////////////////////////////////////////////////

namespace Dalnerel
{
    public partial class Bio_Frame : Form
    {

        ///////////////////////////////////////////////////////////////////////////
        //
        // Grafische Darstellung der Ergebnisse als Zahlen (IgA Total)
        //
        ///////////////////////////////////////////////////////////////////////////
        private void OnPaintGrafikSchleifeAutoimmunIGATotal(System.Drawing.Rectangle Rahmen_rc, Graphics pg, int Zeilenabstand, int Zeilenhoehe )
        {
            //der aktuelle Datensatz
            Bio_Chip Chip = Data_Set.GetCurRecord();
            // A TestKit of -1 returns before anything is drawn, so Ini.m_Kits is never indexed
            // with it.
            if (Chip.TestKit == -1)
                return;
            int kitNr = Chip.TestKit;
            //die Kit abhängige Anzahl der Streifen
            int StreifenStart = 8;

            // A kit StreifenStart of 0 keeps the default first row 8.
            if (Ini.m_Kits[kitNr].StreifenStart != 0)
                StreifenStart = Ini.m_Kits[kitNr].StreifenStart;

            // Chip33 records start at row 1 whatever the kit says.
            if (Chip.Is_Chip33)
                StreifenStart = 1;

            // Testname schreiben
            Label_Test.Text = "Test (" + Ini.m_Formtext[22] + "):";

            int StreifenZahl = Ini.m_Kits[kitNr].Streifenzahl;

            // In the test version every row from 0 to Streifenzahl - 1 is drawn. Otherwise the
            // count is cut so the loop still ends at Streifenzahl - 1: with Streifenzahl 20 and
            // start 8, rows 8 to 19 are drawn. Chip33 subtracts 3 instead, giving rows 1 to 17 for
            // 20.
            if (Ini.m_Testversion)
            {
                StreifenStart = 0;
            }
            else
            {
                if (Chip.Is_Chip33) StreifenZahl -= 3;
                else StreifenZahl -= StreifenStart;
            }

            //der Text in der Tabelle
            int schriftgroesseTabelle = (int)Math.Max(Zeilenhoehe / 2.8, 8);

            //der Text in den Zeilen des Tests
            int schriftgroesseZeilen = (int)Math.Max(Zeilenhoehe / 2, 8);

            //Zeilenhoehe anpassen
            int spalteName = (Ini.m_Kits[Chip.TestKit].MaxAllergenChars * schriftgroesseZeilen) / 12;
            // Widths here are relative units that add up to 100 unless the bar's floor of 50
            // pushes the sum higher. Example: MaxAllergenChars 20 at font size 10 gives a name
            // column of 16 and a bar of max(50, 66) = 66.
            int spalteKlasse = 9; //Borderbreite      
            int spalteWert = 9; //der Pfeil für den Wert
            int spalteBalken = Math.Max(50, 100 - spalteKlasse - spalteWert - spalteName); //der Balken

            // Column widths are relative units first, then scaled to the frame width and turned
            // into absolute x positions. spalteBalken must be computed from the scaled spalteName,
            // spalteKlasse and spalteWert before these are overwritten, so keep this order.
            int gesamtBreite = spalteName + spalteKlasse + spalteWert + spalteBalken;
            spalteName = spalteName * Rahmen_rc.Width / gesamtBreite;
            spalteWert = spalteWert * Rahmen_rc.Width / gesamtBreite;
            spalteKlasse = spalteKlasse * Rahmen_rc.Width / gesamtBreite;
            // The scaled widths become left edges, in the column order name, class, value, bar.
            // Example with Left 20, Width 800 and units 16/9/9/66: name 128, value 72, class 72.
            // That gives bar 292, value 220, class 148 and name 20. Integer division rounds down,
            // so the bar, running to Rahmen_rc.Right, takes the leftover pixels.
            spalteBalken = Rahmen_rc.Left + spalteName + spalteWert + spalteKlasse;
            spalteWert = Rahmen_rc.Left + spalteName + spalteKlasse;
            spalteKlasse = Rahmen_rc.Left + spalteName;
            spalteName = Rahmen_rc.Left;

            // The cap comes after the name column was sized, so that width still uses the uncapped
            // size.
            schriftgroesseZeilen = Math.Min(schriftgroesseZeilen, Rahmen_rc.Width / 50);
            
            // Fonts
            Font fkleinNormal = new Font(Ini.m_Font.FontFamily, schriftgroesseZeilen);
            Font fNormal = new Font(Ini.m_Font.FontFamily, schriftgroesseTabelle);
            Font fFett = new Font(fkleinNormal, FontStyle.Bold);
            Font fFettNormal = new Font(fNormal, FontStyle.Bold);
            // fkleiner, used for header labels, the method line and the legend, is half the line
            // spacing of fkleinNormal.
            Font fkleiner = new Font(fkleinNormal.FontFamily, fkleinNormal.GetHeight() / 2);
            // fAuswertung and fAuswertung2 are only read for their Size when the warning text is
            // built as a path.
            Font fAuswertung = new Font(
                fkleinNormal.FontFamily,
                2 * fkleinNormal.GetHeight(),
                FontStyle.Bold);
            Font fAuswertung2 = new Font(
                fkleinNormal.FontFamily,
                (int)(1.5 * fkleinNormal.GetHeight()),
                FontStyle.Bold);

            //Abscissen Skalierung           
            int Skala0_30, Skala0_8, Skala4_5, Skala10;
            double min, max;
            // Values below anzeigeMin are printed as "<0.15" instead of a number.
            double anzeigeMin = 0.15;
            if (Chip.Is_EuroBio)
            {
                // The EuroBio layout puts the marks at 0, 1/4, 2/4 and 3/4 of the bar area, so
                // each interval gets the same width whatever its numeric range.
                double viertel = (Rahmen_rc.Right - spalteBalken) / 4d;
                Skala0_30 = spalteBalken;
                Skala0_8 = spalteBalken + (int)(viertel);
                Skala4_5 = spalteBalken + (int)(2 * viertel);
                Skala10 = spalteBalken + (int)(3 * viertel);
                min = 0.30;
                max = 100;
            }
            else
            {
                int balkenBreite = Rahmen_rc.Right - spalteBalken;
                min = 0.30; max = 100;
                // Log scale from min to max over the bar area. Since the first mark equals min,
                // Skala0_30 always lands on spalteBalken. Example with 300 px and max/min = 333.3 (log 2.523): 0.8
                // gives about 50 px, 4.5 about 139 px, 10 about 181 px.
                Skala0_30 = spalteBalken + (int)(balkenBreite * Math.Log10(0.30 / min) / Math.Log10(max / min));
                Skala0_8 = spalteBalken + (int)(balkenBreite * Math.Log10(0.8 / min) / Math.Log10(max / min));
                Skala4_5 = spalteBalken + (int)(balkenBreite * Math.Log10(4.5 / min) / Math.Log10(max / min));
                Skala10 = spalteBalken + (int)(balkenBreite * Math.Log10(10 / min) / Math.Log10(max / min));
            }

            // grau
            SolidBrush HellGrauBrush = new SolidBrush(Color.LightGray);
            // y1 is the bottom of the first header row and y3 the bottom of the second; data rows
            // start below y3.
            int y1 = Rahmen_rc.Top + Zeilenhoehe;
            int y3 = y1 + Zeilenhoehe;
            if (!Chip.Is_EuroBio)
                pg.FillRectangle(HellGrauBrush, spalteKlasse, Rahmen_rc.Top, Rahmen_rc.Right - spalteKlasse, Zeilenhoehe);

            // Rahmen
            pg.DrawLine(BlackPen, Rahmen_rc.Left, Rahmen_rc.Top, Rahmen_rc.Right, Rahmen_rc.Top);

            // die Kopfzeile
            Rectangle r = Rahmen_rc;
            // The name column heading spans one and a half rows, offset by Zeilenabstand from the
            // top line.
            r.Y = r.Y + Zeilenabstand;
            r.Height = 3 * Zeilenhoehe / 2;
            r.Width = spalteKlasse - Rahmen_rc.Left;
            pg.DrawString(Ini.m_Formtext[19], fFett, Ini.m_Brush, r, Linksbuendig);

            // der Pfeil
            r.Width = spalteWert - spalteKlasse;
            r.X = spalteKlasse;
            r.Width = spalteWert - spalteKlasse;
            // The centred class heading is lifted by 4 px and its box shrunk by 2 px; both are
            // restored right after drawing.
            r.Y = r.Y - 4;
            r.Height = r.Height - 2;
            pg.DrawString(Ini.m_Formtext[20], fFettNormal, Ini.m_Brush, r, Zentriert);
            r.Y = r.Y + 4;
            r.Height = r.Height + 2;

            // die Zahlenwerte darüber
            r.Height = Zeilenhoehe;

            // The interval numbers 1 to 4 are centred between adjacent marks, the last one between
            // Skala10 and the right edge.
            r.X = Skala0_30;
            r.Width = Skala0_8 - r.Left;
            pg.DrawString("1", fkleiner, Ini.m_Brush, r, Zentriert);

            r.X = Skala0_8;
            r.Width = Skala4_5 - r.Left;
            pg.DrawString("2", fkleiner, Ini.m_Brush, r, Zentriert);

            r.X = Skala4_5;
            r.Width = Skala10 - r.Left;
            pg.DrawString("3", fkleiner, Ini.m_Brush, r, Zentriert);

            r.X = Skala10;
            r.Width = Rahmen_rc.Right - r.Left;
            pg.DrawString("4", fkleiner, Ini.m_Brush, r, Zentriert);

            // die Spaltenbeschriftung
            r.Y = y1;
            // The unit caption sits in the value column, 10 px narrower than the column.
            r.X = spalteWert;
            r.Width = spalteBalken - spalteWert - 10;
            pg.DrawString("IgA [kU/l]", fkleiner, Ini.m_Brush, r, Zentriert);

            // einzelne Intervallen markieren
            int y4 = y1 + Zeilenhoehe;
            if (!Chip.Is_EuroBio) pg.FillRectangle(HellGrauBrush, spalteKlasse, y1, spalteWert - spalteKlasse, y4 - y1);

            //Linien
            pg.DrawLine(BlackPen, spalteWert, r.Top, Rahmen_rc.Right, r.Top);

            // die 4er Intervalle schreiben
            r.Height = Zeilenhoehe;
            string s = "0.30";
            // Interval labels start schriftgroesseZeilen left of their mark so the number sits over the line, not
            // after it.
            r.X = Skala0_30 - schriftgroesseZeilen;
            r.Width = Skala0_8 - r.Left;
            pg.DrawString(s, fkleiner, Ini.m_Brush, r, Linksbuendig);

            s = "0.8";
            r.X = Skala0_8 - schriftgroesseZeilen;
            r.Width = Skala4_5 - r.Left;
            pg.DrawString(s, fkleiner, Ini.m_Brush, r, Linksbuendig);

            s = "4.5";
            r.X = Skala4_5 - schriftgroesseZeilen;
            r.Width = Skala10 - r.Left;
            pg.DrawString(s, fkleiner, Ini.m_Brush, r, Linksbuendig);

            s = "10.0";
            r.X = Skala10 - schriftgroesseZeilen;
            r.Width = Rahmen_rc.Right - r.Left;
            pg.DrawString(s, fkleiner, Ini.m_Brush, r, Linksbuendig);
            // This line closes the header; each row's interval mark lines are drawn later and
            // leave out the y1 to y3 band where these labels stand.
            pg.DrawLine(BlackPen, Rahmen_rc.Left, y3, Rahmen_rc.Right, y3);
            // With r.Y = y3 and height Zeilenabstand, the loop's first row starts at y3 + 2 *
            // Zeilenabstand.
            r.Y = y3;
            r.Height = Zeilenabstand;

            // die Zeilen schreiben
            string strMin = Ini.GetTotalIGATexts(16, Chip.TestKit);
            string strMid = Ini.GetTotalIGATexts(17, Chip.TestKit);
            string strMax = Ini.GetTotalIGATexts(18, Chip.TestKit);

            double dMin = Convert.ToDouble(strMin, System.Globalization.CultureInfo.InvariantCulture);
            double dMid = Convert.ToDouble(strMid, System.Globalization.CultureInfo.InvariantCulture);
            double dMax = Convert.ToDouble(strMax, System.Globalization.CultureInfo.InvariantCulture);

            for (int i = StreifenStart; i < StreifenStart + StreifenZahl; i++)
            {
                // Each row starts Zeilenabstand below the previous one's bottom, chaining from the
                // r left by the header code.
                r.Y = r.Bottom + Zeilenabstand;
                r.Height = Zeilenhoehe;
                // Each later row overwrites m_PosLetzteZeile, so it ends as the last row's centre;
                // with only one row it is not set in this call.
                if (i == StreifenStart)
                    m_PosErsteZeile = r.Top + r.Height / 2;
                else
                    m_PosLetzteZeile = r.Top + r.Height / 2;

                // der Allergennamen
                string Allergen = string.Empty;
                if (kitNr >= 0)
                    Allergen = Ini.m_Kits[kitNr].Allergen[i];

                // Hintergrund grau
                r.X = spalteKlasse;
                r.Width = spalteWert - spalteKlasse;
                int tt = r.Top;
                // The first row's grey fill starts at y3 + 1 so it also covers the gap between the
                // header line and the row.
                if (i == StreifenStart)
                    tt = y3 + 1;
                if (!Chip.Is_EuroBio) pg.FillRectangle(HellGrauBrush, r.Left, tt, r.Width, r.Bottom - tt);

                // Background by value
                bool nogood = (Chip.Invalid > Ini.qualityLimitFair); // red if worse than fair
                bool notested = (Chip.Invalid > Ini.qualityLimitFair); // no background if invalid
                double wert = Chip.GetUwert(i);

                // die EU-Klassen
                string strKlasse = string.Format("{0:D} ", Chip.GetKlasse(i));
                string anzeigeName = Allergen;
                // A "#tiga#" row has the marker removed from its shown name and leaves the class
                // column empty. A normal row shows its class and may get a bar.
                if (!Allergen.Contains("#tiga#"))
                {
                    //die Skaleneinteilung
                    if (!notested) pg.DrawString(strKlasse, fkleinNormal, Ini.m_Brush, r, Zentriert);
                }
                else
                {
                    // Wert TIGA Balken
                    if (!notested)
                    {
                        anzeigeName = Allergen.Replace("#tiga#", "");

                        // The coloured cell covers the value column, starting 4 px above the row,
                        // and is filled before the value text so the number sits on the colour.
                        Rectangle rb = new Rectangle
                        {
                            X = spalteWert,
                            Y = r.Y - 4,
                            Width = spalteBalken - spalteWert,
                            Height = r.Height + 4
                        };

                        // Below dMid the cell is red, from dMid up to below dMax grey, and at dMax
                        // or above it stays unfilled, matching the three legend lines drawn at the
                        // end.
                        if (wert < dMid)
                            pg.FillRectangle(Globals.GreyPrintSaveRed, rb);
                        else if (wert < dMax)
                            pg.FillRectangle(Globals.GreyPrintSaveGrey, rb);
                    }
                }

                // Den Allergennamen schreiben
                r.X = spalteName;
                r.Width = spalteWert - spalteName;
                // The name box spans both the name and class columns and is drawn with default
                // string format, so it is left aligned at the row top.
                pg.DrawString(anzeigeName, fkleinNormal, Ini.m_Brush, r);

                // den Wert schreiben
                r.X = spalteWert;
                r.Width = spalteBalken - spalteWert;
                if (!notested)
                {
                    // Examples: 12 becomes ">10 ", 3.456 "3.5", 0.456 " 0.46" and 0.1 "<0.15". The
                    // ',' replacement keeps a '.' decimal point when the current culture uses a
                    // comma, since both formatting calls here are culture dependent.
                    if (wert > 10)
                        s = ">10 ";
                    else if (wert >= 1)
                        s = string.Format("{0:f1}", wert);
                    else if(wert < anzeigeMin)
                        s = "<"+anzeigeMin.ToString("0.00");
                    else
                        s = string.Format(" {0:f2}", wert);
                    s = s.Replace(',', '.');
                    pg.DrawString(s, fkleinNormal, Ini.m_Brush, r, Zentriert);
                }

                // Separators are drawn under every row except the last, half of mmhoehe above the
                // row bottom, and stop at spalteBalken so the bar area has no row lines.
                if (i != (StreifenStart + StreifenZahl - 1))
                    pg.DrawLine(BlackPen, Rahmen_rc.Left, r.Bottom - (int) (0.5 * mmhoehe), spalteBalken, r.Bottom - (int)(0.5 * mmhoehe));

                if (!Allergen.Contains("#tiga#"))
                    //die Auswertung an die gewünschte Stelle malen
                    if (!nogood)
                    {
                        // Clamping to 0.30..100 keeps every bar within zero width and the right
                        // edge: log10(wert / min) ranges from 0 to log10(max / min).
                        if (wert > max) wert = max;
                        else if (wert < min) wert = min;

                        //der Balken
                        Rectangle Barre_rc = r;
                        Barre_rc.X = spalteBalken;
                        Barre_rc.Y = r.Top + 1;
                        Barre_rc.Height = r.Height - 2;
                        if (!Chip.Is_EuroBio)
                        {
                            wert = Math.Log10(wert / min);
                            // Example with a 300 px bar area: wert 4.5 gives 300 * log10(15) /
                            // log10(333.3), about 300 * 1.176 / 2.523, so 139 px, ending exactly
                            // on Skala4_5.
                            Barre_rc.Width = (int)((Rahmen_rc.Right - spalteBalken) * wert / (Math.Log10(max / min)));
                        }
                        else
                        {
                            double viertel = (Rahmen_rc.Right - spalteBalken) / 4d;
                            if (wert < 0.8)
                            {
                                // Each interval is log-scaled inside its own quarter. The divisors
                                // are the interval ratios 0.8/0.30, 4.5/0.8 and 10/4.5, so every
                                // band fills exactly one quarter. Example: 2.0 gives viertel * (1 +
                                // log(2.5)/log(5.625)), about 1.53 * viertel.
                                Barre_rc.Width = (int)((viertel) * Math.Log10(wert / 0.30) / Math.Log10(2.666666666666667));
                            }
                            else if (wert < 4.5)
                            {
                                Barre_rc.Width = (int)((viertel) * (1 + Math.Log10(wert / 0.8) / Math.Log10(5.625)));
                            }
                            else if(wert < 10)
                            {
                                Barre_rc.Width = (int)((viertel) * (2 + Math.Log10(wert / 4.5) / Math.Log10(2.2222222222222223)));
                            }
                            else
                            {
                                // The last quarter covers 10 to max, so the clamped maximum of 100
                                // fills the whole bar area.
                                Barre_rc.Width = (int)((viertel) * (3+ Math.Log10(wert / 10) / Math.Log10(max / 10)));
                            }
                        }
                        // Bar colour shifts from grey toward red by how far the bar reaches past
                        // Skala0_8 (0.8). gewicht runs 0..63, so R goes 192..255, G 192..66 and B 192..3.
                        // This stays inside the byte range only while the bar ends at or before
                        // Rahmen_rc.Right.
                        int gewicht = Barre_rc.Right - Skala0_8;
                        // Example: Right 800, Skala0_8 at 400 and a bar ending at 600 give gewicht
                        // 200, then 63 * 200 / 400 = 31, so colour (223, 130, 99).
                        if (gewicht < 0) gewicht = 0;
                        if (Skala0_8 != 0) gewicht = 63 * gewicht / (Rahmen_rc.Right - Skala0_8);
                        Color farbe = Color.FromArgb(192 + gewicht, 192 - gewicht*2, 192-gewicht*3);
                        SolidBrush BarreBrush = new SolidBrush(farbe);
                        pg.FillRectangle(BarreBrush, Barre_rc);
                        // The white outline sets a bar off from its neighbours and the grid lines.
                        pg.DrawRectangle(WhitePen, Barre_rc);
                        BarreBrush.Dispose();
                    }
            }          
            // Rahmen_rc is a struct copy, so this height change only shapes the border lines below
            // and does not reach the caller.
            Rahmen_rc.Height = r.Bottom - Rahmen_rc.Top;

            // Rahmen links, rechts, oben, unten
            pg.DrawLine(BlackPen, Rahmen_rc.Left, Rahmen_rc.Top, Rahmen_rc.Left, Rahmen_rc.Bottom);
            pg.DrawLine(BlackPen, Rahmen_rc.Right, Rahmen_rc.Top, Rahmen_rc.Right, Rahmen_rc.Bottom);

            pg.DrawLine(BlackPen, spalteName, Rahmen_rc.Top, spalteName, Rahmen_rc.Bottom);
            pg.DrawLine(BlackPen, spalteKlasse, Rahmen_rc.Top, spalteKlasse, Rahmen_rc.Bottom);
            // The value column line starts at y1, leaving the first header row open between the
            // class and value columns.
            pg.DrawLine(BlackPen, spalteWert, y1, spalteWert, Rahmen_rc.Bottom);
            if (!Chip.Is_EuroBio)
            {
                // The bar column's left border leaves out the second header row, where the
                // boundary labels stand; EuroBio records get no such line.
                pg.DrawLine(BlackPen, spalteBalken, Rahmen_rc.Top, spalteBalken, y1);
                pg.DrawLine(BlackPen, spalteBalken, y3, spalteBalken, Rahmen_rc.Bottom);
            }

            pg.DrawLine(BlackPen, Skala0_30, Rahmen_rc.Top, Skala0_30, y1);
            pg.DrawLine(BlackPen, Skala0_30, y3, Skala0_30, Rahmen_rc.Bottom);
            pg.DrawLine(BlackPen, Skala0_8, Rahmen_rc.Top, Skala0_8, y1);
            pg.DrawLine(BlackPen, Skala0_8, y3, Skala0_8, Rahmen_rc.Bottom);
            pg.DrawLine(BlackPen, Skala4_5, Rahmen_rc.Top, Skala4_5, y1);
            pg.DrawLine(BlackPen, Skala4_5, y3, Skala4_5, Rahmen_rc.Bottom);
            pg.DrawLine(BlackPen, Skala10, Rahmen_rc.Top, Skala10, y1);
            pg.DrawLine(BlackPen, Skala10, y3, Skala10, Rahmen_rc.Bottom);

            //unterer Rand
            pg.DrawLine(BlackPen, Rahmen_rc.Left, Rahmen_rc.Bottom, Rahmen_rc.Right, Rahmen_rc.Bottom);

            // Falls keine Interpretation wird das Ergebnis in Rot angezeigt
            Rectangle rr = r;
            // rr keeps the last row's rectangle so the method line and legend are placed below the
            // table even after r is reused for the warning.
            if (Chip.Invalid > Ini.qualityLimitGood)
            {
                r.Y = y3 + 3 * Zeilenhoehe;
                r.X = spalteBalken;
                r.Width = Rahmen_rc.Right - r.Left;
                r.Height = Rahmen_rc.Height / 2;
                String warnText;
                // Above qualityLimitFair the stronger texts 14 and 15 are shown, otherwise texts
                // 16 and 17 for results between good and fair.
                if (Chip.Invalid > Ini.qualityLimitFair)
                    warnText = "\n" + Ini.m_Formtext[14] + "\n\n" + Ini.m_Formtext[15];
                else
                    warnText = "\n" + Ini.m_Formtext[16] + "\n\n" + Ini.m_Formtext[17];
                // More than 18 rows use the larger size, twice fkleinNormal's line height, instead
                // of one and a half times. DpiY / 72 turns the point size into device units for
                // GraphicsPath.AddString, and the path is filled red and outlined black.
                if (StreifenZahl > 18)
                {
                    System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
                    gp.AddString(warnText, fkleinNormal.FontFamily, (int)FontStyle.Bold, (pg.DpiY * fAuswertung.Size) / 72, r, new StringFormat());
                    pg.FillPath(Brushes.Red, gp);
                    pg.DrawPath(Pens.Black, gp);
                    gp.Dispose();
                }
                else
                {
                    System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
                    gp.AddString(warnText, fkleinNormal.FontFamily, (int)FontStyle.Bold, (pg.DpiY * fAuswertung2.Size) / 72, r, new StringFormat());
                    pg.FillPath(Brushes.Red, gp);
                    pg.DrawPath(Pens.Black, gp);
                    gp.Dispose();
                }
            }

            r = rr;

            //die Methodenangabe 
            Rectangle Tdescr_rc = new Rectangle
            {
                X = Rahmen_rc.X,
                Y = r.Bottom + 20,
                Height = 30,
                Width = Rahmen_rc.Width
            };
            // The method line uses Ini text 15 and starts 20 px below the last row.
            pg.DrawString(Ini.GetTotalIGATexts(15, Chip.TestKit), fkleiner, BlackBrush, Tdescr_rc, Linksbuendig);

            //der Kasten für die Auswertung
            Rectangle Infobox_rc = new Rectangle
            {
                X = Rahmen_rc.X,
                Y = r.Bottom + 20 + Zeilenhoehe,
                Height = 160,
                Width = Rahmen_rc.Width
            };

            //die Textmarken
            Rectangle r2 = new Rectangle(),txtmark_rc = new Rectangle();
            r2.Y = Infobox_rc.Top + 5;
            r2.Height = Zeilenhoehe;
            r2.X = spalteName + 5;
            r2.Width = Infobox_rc.Right - spalteName;
            // infx is the middle of the name column; the legend descriptions start there, after
            // the range text and swatch.
            int infx = (spalteKlasse - spalteName) / 2 + spalteName;

            //Überschrift
            r2.X = spalteName + 5;            
            pg.DrawString(Ini.GetTotalIGATexts(8, Chip.TestKit), fkleiner, BlackBrush, r2, Linksbuendig);
            r2.Y += (int)(1.0 * Zeilenhoehe);

            //die 3. Spalte
            r2.X = spalteName + 5;
            txtmark_rc = r2;
            // Each swatch runs from spalteName + 5 to 5 px before infx.
            txtmark_rc.Width = (infx - spalteName - 10);
            pg.FillRectangle(Globals.GreyPrintSaveRed, txtmark_rc);
            // The legend ranges print the same raw Ini strings that were parsed as dMid and dMax,
            // so the legend always matches the cell colours. The "> strMax" line has no swatch, as
            // such cells are left unfilled.
            pg.DrawString(strMin + " - < " + strMid, fkleiner, BlackBrush, r2, Linksbuendig);
            r2.X = infx;            
            pg.DrawString(Ini.GetTotalIGATexts(9, Chip.TestKit) + " " + Ini.GetTotalIGATexts(10, Chip.TestKit), fkleiner, BlackBrush, r2, Linksbuendig);
            r2.Y += (int)(1.0 * Zeilenhoehe) + 1;

            //die 4. Spalte
            r2.X = spalteName + 5;
            txtmark_rc = r2;
            txtmark_rc.Width = (infx - spalteName - 10);
            pg.FillRectangle(Globals.GreyPrintSaveGrey, txtmark_rc);

            //die Texte
            pg.DrawString(strMid + " - " + strMax, fkleiner, BlackBrush, r2, Linksbuendig);
            r2.X = infx;            
            pg.DrawString(Ini.GetTotalIGATexts(11, Chip.TestKit) + " " + Ini.GetTotalIGATexts(12, Chip.TestKit), fkleiner, BlackBrush, r2, Linksbuendig);
            r2.Y += (int)(1.0 * Zeilenhoehe);

            //die letzte Spalte
            r2.X = spalteName + 5;
            pg.DrawString("> " + strMax, fkleiner, BlackBrush, r2, Linksbuendig);
            r2.X = infx;            
            pg.DrawString(Ini.GetTotalIGATexts(13, Chip.TestKit) + " " + Ini.GetTotalIGATexts(14, Chip.TestKit), fkleiner, BlackBrush, r2, Linksbuendig);
            // The box height is taken from the last legend line, so it grows with Zeilenhoehe.
            Infobox_rc.Height = r2.Bottom - Infobox_rc.Top;
            pg.DrawRectangle(BlackPen, Infobox_rc);
            // Only the fonts and the grey brush created in this method are disposed; the pens and
            // brushes from elsewhere are left alone.
            fkleinNormal.Dispose(); fNormal.Dispose(); fFett.Dispose(); fFettNormal.Dispose(); fkleiner.Dispose(); fAuswertung.Dispose(); fAuswertung2.Dispose(); HellGrauBrush.Dispose();
        }
    }
}
