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
            if (Chip.TestKit == -1)
                return;
            int k = Chip.TestKit;
            //die Kit abhängige Anzahl der Streifen
            int StreifenStart = 8;

            if (Ini.m_Kits[k].StreifenStart != 0)
                StreifenStart = Ini.m_Kits[k].StreifenStart;

            // Chip33 always starts at strip 1, overriding the kit setting.
            if (Chip.Is_Chip33)
                StreifenStart = 1;

            // Testname schreiben
            Label_Test.Text = "Test (" + Ini.m_Formtext[22] + "):";

            int StreifenZahl = Ini.m_Kits[k].Streifenzahl;

            // The test version shows every strip from index 0. Otherwise the leading strips are
            // skipped, and Chip33 drops a fixed three.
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
            int f = (int)Math.Max(Zeilenhoehe / 2.8, 8);

            //der Text in den Zeilen des Tests
            int g = (int)Math.Max(Zeilenhoehe / 2, 8);

            //Zeilenhoehe anpassen
            int a = (Ini.m_Kits[Chip.TestKit].MaxAllergenChars * g) / 12;
            int b = 9; //Borderbreite      
            int c = 9; //der Pfeil für den Wert
            // The bar column keeps at least 50 units even when long allergen names eat the width.
            int d = Math.Max(50, 100 - b - c - a); //der Balken

            // Column widths are relative units first, then scaled to the frame width and turned
            // into absolute x positions. d must be computed from the scaled a, b and c before c, b
            // and a are overwritten, so keep this order.
            int m = a + b + c + d;
            a = a * Rahmen_rc.Width / m;
            c = c * Rahmen_rc.Width / m;
            b = b * Rahmen_rc.Width / m;
            d = Rahmen_rc.Left + a + c + b;
            c = Rahmen_rc.Left + a + b;
            b = Rahmen_rc.Left + a;
            a = Rahmen_rc.Left;

            // Caps the row font so text still fits narrow frames: one point per 50 px of width.
            g = Math.Min(g, Rahmen_rc.Width / 50);
            
            // Fonts
            Font fkleinNormal = new Font(Ini.m_Font.FontFamily, g);
            Font fNormal = new Font(Ini.m_Font.FontFamily, f);
            Font fFett = new Font(fkleinNormal, FontStyle.Bold);
            Font fFettNormal = new Font(fNormal, FontStyle.Bold);
            Font fkleiner = new Font(fkleinNormal.FontFamily, fkleinNormal.GetHeight() / 2);
            Font fAuswertung = new Font(
                fkleinNormal.FontFamily,
                2 * fkleinNormal.GetHeight(),
                FontStyle.Bold);
            Font fAuswertung2 = new Font(
                fkleinNormal.FontFamily,
                (int)(1.5 * fkleinNormal.GetHeight()),
                FontStyle.Bold);

            //Abscissen Skalierung           
            int w, x, y, z;
            double min, max;
            double anzeigeMin = 0.15;
            if (Chip.Is_EuroBio)
            {
                // EuroBio splits the bar area into four equal quarters, so each class interval
                // gets the same width whatever its numeric span.
                double xx = (Rahmen_rc.Right - d) / 4d;
                w = d;
                x = d + (int)(xx);
                y = d + (int)(2 * xx);
                z = d + (int)(3 * xx);
                min = 0.30;
                max = 100;
            }
            else
            {
                int xxx = Rahmen_rc.Right - d;
                min = 0.30; max = 100;
                // Log scale from min to max over the bar area. Since the first mark equals min, w
                // always lands on d. Example with 300 px and max/min = 333.3 (log 2.523): 0.8
                // gives about 50 px, 4.5 about 139 px, 10 about 181 px.
                w = d + (int)(xxx * Math.Log10(0.30 / min) / Math.Log10(max / min));
                x = d + (int)(xxx * Math.Log10(0.8 / min) / Math.Log10(max / min));
                y = d + (int)(xxx * Math.Log10(4.5 / min) / Math.Log10(max / min));
                z = d + (int)(xxx * Math.Log10(10 / min) / Math.Log10(max / min));
            }

            // grau
            SolidBrush HellGrauBrush = new SolidBrush(Color.LightGray);
            int y1 = Rahmen_rc.Top + Zeilenhoehe;
            int y3 = y1 + Zeilenhoehe;
            if (!Chip.Is_EuroBio)
                pg.FillRectangle(HellGrauBrush, b, Rahmen_rc.Top, Rahmen_rc.Right - b, Zeilenhoehe);

            // Rahmen
            pg.DrawLine(BlackPen, Rahmen_rc.Left, Rahmen_rc.Top, Rahmen_rc.Right, Rahmen_rc.Top);

            // die Kopfzeile
            Rectangle r = Rahmen_rc;
            r.Y = r.Y + Zeilenabstand;
            r.Height = 3 * Zeilenhoehe / 2;
            r.Width = b - Rahmen_rc.Left;
            pg.DrawString(Ini.m_Formtext[19], fFett, Ini.m_Brush, r, Linksbuendig);

            // der Pfeil
            r.Width = c - b;
            r.X = b;
            r.Width = c - b;
            // Header arrow text is nudged up 4 px with a smaller height, then restored for the
            // following rows.
            r.Y = r.Y - 4;
            r.Height = r.Height - 2;
            pg.DrawString(Ini.m_Formtext[20], fFettNormal, Ini.m_Brush, r, Zentriert);
            r.Y = r.Y + 4;
            r.Height = r.Height + 2;

            // die Zahlenwerte darüber
            r.Height = Zeilenhoehe;

            r.X = w;
            r.Width = x - r.Left;
            pg.DrawString("1", fkleiner, Ini.m_Brush, r, Zentriert);

            r.X = x;
            r.Width = y - r.Left;
            pg.DrawString("2", fkleiner, Ini.m_Brush, r, Zentriert);

            r.X = y;
            r.Width = z - r.Left;
            pg.DrawString("3", fkleiner, Ini.m_Brush, r, Zentriert);

            r.X = z;
            r.Width = Rahmen_rc.Right - r.Left;
            pg.DrawString("4", fkleiner, Ini.m_Brush, r, Zentriert);

            // die Spaltenbeschriftung
            r.Y = y1;
            r.X = c;
            r.Width = d - c - 10;
            pg.DrawString("IgA [kU/l]", fkleiner, Ini.m_Brush, r, Zentriert);

            // einzelne Intervallen markieren
            int y4 = y1 + Zeilenhoehe;
            if (!Chip.Is_EuroBio) pg.FillRectangle(HellGrauBrush, b, y1, c - b, y4 - y1);

            //Linien
            pg.DrawLine(BlackPen, c, r.Top, Rahmen_rc.Right, r.Top);

            // die 4er Intervalle schreiben
            r.Height = Zeilenhoehe;
            string s = "0.30";
            // Interval labels start g left of their mark so the number sits over the line, not
            // after it.
            r.X = w - g;
            r.Width = x - r.Left;
            pg.DrawString(s, fkleiner, Ini.m_Brush, r, Linksbuendig);

            s = "0.8";
            r.X = x - g;
            r.Width = y - r.Left;
            pg.DrawString(s, fkleiner, Ini.m_Brush, r, Linksbuendig);

            s = "4.5";
            r.X = y - g;
            r.Width = z - r.Left;
            pg.DrawString(s, fkleiner, Ini.m_Brush, r, Linksbuendig);

            s = "10.0";
            r.X = z - g;
            r.Width = Rahmen_rc.Right - r.Left;
            pg.DrawString(s, fkleiner, Ini.m_Brush, r, Linksbuendig);
            pg.DrawLine(BlackPen, Rahmen_rc.Left, y3, Rahmen_rc.Right, y3);
            r.Y = y3;
            r.Height = Zeilenabstand;

            // die Zeilen schreiben
            string strMin = Ini.GetTotalIGATexts(16, Chip.TestKit);
            string strMid = Ini.GetTotalIGATexts(17, Chip.TestKit);
            string strMax = Ini.GetTotalIGATexts(18, Chip.TestKit);

            // The thresholds are parsed with invariant culture, so the texts must use a dot
            // decimal. Non-numeric text throws here before any row is drawn.
            double dMin = Convert.ToDouble(strMin, System.Globalization.CultureInfo.InvariantCulture);
            double dMid = Convert.ToDouble(strMid, System.Globalization.CultureInfo.InvariantCulture);
            double dMax = Convert.ToDouble(strMax, System.Globalization.CultureInfo.InvariantCulture);

            for (int i = StreifenStart; i < StreifenStart + StreifenZahl; i++)
            {
                r.Y = r.Bottom + Zeilenabstand;
                r.Height = Zeilenhoehe;
                // Records the vertical centres of the first and last rows. A single-row kit only
                // sets the first.
                if (i == StreifenStart)
                    m_PosErsteZeile = r.Top + r.Height / 2;
                else
                    m_PosLetzteZeile = r.Top + r.Height / 2;

                // der Allergennamen
                string Allergen = string.Empty;
                if (k >= 0)
                    Allergen = Ini.m_Kits[k].Allergen[i];

                // Hintergrund grau
                r.X = b;
                r.Width = c - b;
                int tt = r.Top;
                // The first row's grey starts just below the header line at y3, so that line is
                // not painted over.
                if (i == StreifenStart)
                    tt = y3 + 1;
                if (!Chip.Is_EuroBio) pg.FillRectangle(HellGrauBrush, r.Left, tt, r.Width, r.Bottom - tt);

                // Background by value
                bool nogood = (Chip.Invalid > Ini.qualityLimitFair); // red if worse than fair
                bool notested = (Chip.Invalid > Ini.qualityLimitFair); // no background if invalid
                double wert = Chip.GetUwert(i);

                // die EU-Klassen
                string strKlasse = string.Format("{0:D} ", Chip.GetKlasse(i));
                string s1 = Allergen;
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
                        // The marker is stripped only for display; the original name still carries
                        // it for the checks below.
                        s1 = Allergen.Replace("#tiga#", "");

                        Rectangle rb = new Rectangle
                        {
                            X = c,
                            Y = r.Y - 4,
                            Width = d - c,
                            Height = r.Height + 4
                        };

                        // Background band: red below dMid, grey from dMid up to dMax, none at or
                        // above dMax. This matches the legend drawn at the bottom.
                        if (wert < dMid)
                            pg.FillRectangle(Globals.GreyPrintSaveRed, rb);
                        else if (wert < dMax)
                            pg.FillRectangle(Globals.GreyPrintSaveGrey, rb);
                    }
                }

                // Den Allergennamen schreiben
                r.X = a;
                r.Width = c - a;
                pg.DrawString(s1, fkleinNormal, Ini.m_Brush, r);

                // den Wert schreiben
                r.X = c;
                r.Width = d - c;
                if (!notested)
                {
                    // Above 10 shows ">10", 1..10 one decimal, below anzeigeMin (0.15) "<0.15",
                    // and anything else two decimals.
                    if (wert > 10)
                        s = ">10 ";
                    else if (wert >= 1)
                        s = string.Format("{0:f1}", wert);
                    else if(wert < anzeigeMin)
                        s = "<"+anzeigeMin.ToString("0.00");
                    else
                        s = string.Format(" {0:f2}", wert);
                    // The format uses the current culture, so a comma decimal is forced back to a
                    // dot.
                    s = s.Replace(',', '.');
                    pg.DrawString(s, fkleinNormal, Ini.m_Brush, r, Zentriert);
                }

                // No separator under the last row, because the bottom frame line goes there.
                if (i != (StreifenStart + StreifenZahl - 1))
                    pg.DrawLine(BlackPen, Rahmen_rc.Left, r.Bottom - (int) (0.5 * mmhoehe), d, r.Bottom - (int)(0.5 * mmhoehe));

                if (!Allergen.Contains("#tiga#"))
                    //die Auswertung an die gewünschte Stelle malen
                    if (!nogood)
                    {
                        // Clamping keeps the log argument at 1 or more and the bar inside the
                        // frame. Below min, log10 would go negative and the width with it.
                        if (wert > max) wert = max;
                        else if (wert < min) wert = min;

                        //der Balken
                        Rectangle Barre_rc = r;
                        Barre_rc.X = d;
                        Barre_rc.Y = r.Top + 1;
                        Barre_rc.Height = r.Height - 2;
                        if (!Chip.Is_EuroBio)
                        {
                            wert = Math.Log10(wert / min);
                            Barre_rc.Width = (int)((Rahmen_rc.Right - d) * wert / (Math.Log10(max / min)));
                        }
                        else
                        {
                            double x5 = (Rahmen_rc.Right - d) / 4d;
                            if (wert < 0.8)
                            {
                                // Each interval is log-scaled inside its own quarter. The divisors
                                // are the interval ratios 0.8/0.30, 4.5/0.8 and 10/4.5, so every
                                // band fills exactly one quarter. Example: 2.0 gives x5 * (1 +
                                // log(2.5)/log(5.625)), about 1.53 * x5.
                                Barre_rc.Width = (int)((x5) * Math.Log10(wert / 0.30) / Math.Log10(2.666666666666667));
                            }
                            else if (wert < 4.5)
                            {
                                Barre_rc.Width = (int)((x5) * (1 + Math.Log10(wert / 0.8) / Math.Log10(5.625)));
                            }
                            else if(wert < 10)
                            {
                                Barre_rc.Width = (int)((x5) * (2 + Math.Log10(wert / 4.5) / Math.Log10(2.2222222222222223)));
                            }
                            else
                            {
                                Barre_rc.Width = (int)((x5) * (3+ Math.Log10(wert / 10) / Math.Log10(max / 10)));
                            }
                        }
                        // Bar colour shifts from grey toward red by how far the bar reaches past x
                        // (0.8). gewicht runs 0..63, so R goes 192..255, G 192..66 and B 192..3.
                        // This stays inside the byte range only while the bar ends at or before
                        // Rahmen_rc.Right.
                        int gewicht = Barre_rc.Right - x;
                        if (gewicht < 0) gewicht = 0;
                        if (x != 0) gewicht = 63 * gewicht / (Rahmen_rc.Right - x);
                        Color farbe = Color.FromArgb(192 + gewicht, 192 - gewicht*2, 192-gewicht*3);
                        SolidBrush BarreBrush = new SolidBrush(farbe);
                        pg.FillRectangle(BarreBrush, Barre_rc);
                        pg.DrawRectangle(WhitePen, Barre_rc);
                        BarreBrush.Dispose();
                    }
            }          
            // Frame height follows the number of rows actually drawn, so the side lines end at the
            // last row.
            Rahmen_rc.Height = r.Bottom - Rahmen_rc.Top;

            // Rahmen links, rechts, oben, unten
            pg.DrawLine(BlackPen, Rahmen_rc.Left, Rahmen_rc.Top, Rahmen_rc.Left, Rahmen_rc.Bottom);
            pg.DrawLine(BlackPen, Rahmen_rc.Right, Rahmen_rc.Top, Rahmen_rc.Right, Rahmen_rc.Bottom);

            pg.DrawLine(BlackPen, a, Rahmen_rc.Top, a, Rahmen_rc.Bottom);
            pg.DrawLine(BlackPen, b, Rahmen_rc.Top, b, Rahmen_rc.Bottom);
            pg.DrawLine(BlackPen, c, y1, c, Rahmen_rc.Bottom);
            if (!Chip.Is_EuroBio)
            {
                pg.DrawLine(BlackPen, d, Rahmen_rc.Top, d, y1);
                pg.DrawLine(BlackPen, d, y3, d, Rahmen_rc.Bottom);
            }

            pg.DrawLine(BlackPen, w, Rahmen_rc.Top, w, y1);
            pg.DrawLine(BlackPen, w, y3, w, Rahmen_rc.Bottom);
            pg.DrawLine(BlackPen, x, Rahmen_rc.Top, x, y1);
            pg.DrawLine(BlackPen, x, y3, x, Rahmen_rc.Bottom);
            pg.DrawLine(BlackPen, y, Rahmen_rc.Top, y, y1);
            pg.DrawLine(BlackPen, y, y3, y, Rahmen_rc.Bottom);
            pg.DrawLine(BlackPen, z, Rahmen_rc.Top, z, y1);
            pg.DrawLine(BlackPen, z, y3, z, Rahmen_rc.Bottom);

            //unterer Rand
            pg.DrawLine(BlackPen, Rahmen_rc.Left, Rahmen_rc.Bottom, Rahmen_rc.Right, Rahmen_rc.Bottom);

            // Falls keine Interpretation wird das Ergebnis in Rot angezeigt
            Rectangle rr = r;
            // The warning appears only above the good limit, with the stronger text above the fair
            // limit.
            if (Chip.Invalid > Ini.qualityLimitGood)
            {
                r.Y = y3 + 3 * Zeilenhoehe;
                r.X = d;
                r.Width = Rahmen_rc.Right - r.Left;
                r.Height = Rahmen_rc.Height / 2;
                String ss;
                if (Chip.Invalid > Ini.qualityLimitFair)
                    ss = "\n" + Ini.m_Formtext[14] + "\n\n" + Ini.m_Formtext[15];
                else
                    ss = "\n" + Ini.m_Formtext[16] + "\n\n" + Ini.m_Formtext[17];
                // Kits with more than 18 strips have a taller table, so the warning uses the
                // larger font.
                if (StreifenZahl > 18)
                {
                    System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
                    // GraphicsPath.AddString takes an em size in device units, so points are
                    // converted with DpiY/72.
                    gp.AddString(ss, fkleinNormal.FontFamily, (int)FontStyle.Bold, (pg.DpiY * fAuswertung.Size) / 72, r, new StringFormat());
                    pg.FillPath(Brushes.Red, gp);
                    pg.DrawPath(Pens.Black, gp);
                    gp.Dispose();
                }
                else
                {
                    System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
                    gp.AddString(ss, fkleinNormal.FontFamily, (int)FontStyle.Bold, (pg.DpiY * fAuswertung2.Size) / 72, r, new StringFormat());
                    pg.FillPath(Brushes.Red, gp);
                    pg.DrawPath(Pens.Black, gp);
                    gp.Dispose();
                }
            }

            // r is restored because the warning block moved it, and the method note is placed
            // below the table's last row.
            r = rr;

            //die Methodenangabe 
            Rectangle Tdescr_rc = new Rectangle
            {
                X = Rahmen_rc.X,
                Y = r.Bottom + 20,
                Height = 30,
                Width = Rahmen_rc.Width
            };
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
            r2.X = a + 5;
            r2.Width = Infobox_rc.Right - a;
            // infx is the midpoint of the name column; legend ranges go left of it and their
            // meaning to the right.
            int infx = (b - a) / 2 + a;

            //Überschrift
            r2.X = a + 5;            
            pg.DrawString(Ini.GetTotalIGATexts(8, Chip.TestKit), fkleiner, BlackBrush, r2, Linksbuendig);
            r2.Y += (int)(1.0 * Zeilenhoehe);

            //die 3. Spalte
            r2.X = a + 5;
            txtmark_rc = r2;
            // Colour marker width stops 10 px short of infx so it does not run under the
            // explanation text.
            txtmark_rc.Width = (infx - a - 10);
            pg.FillRectangle(Globals.GreyPrintSaveRed, txtmark_rc);
            pg.DrawString(strMin + " - < " + strMid, fkleiner, BlackBrush, r2, Linksbuendig);
            r2.X = infx;            
            pg.DrawString(Ini.GetTotalIGATexts(9, Chip.TestKit) + " " + Ini.GetTotalIGATexts(10, Chip.TestKit), fkleiner, BlackBrush, r2, Linksbuendig);
            r2.Y += (int)(1.0 * Zeilenhoehe) + 1;

            //die 4. Spalte
            r2.X = a + 5;
            txtmark_rc = r2;
            txtmark_rc.Width = (infx - a - 10);
            pg.FillRectangle(Globals.GreyPrintSaveGrey, txtmark_rc);

            //die Texte
            pg.DrawString(strMid + " - " + strMax, fkleiner, BlackBrush, r2, Linksbuendig);
            r2.X = infx;            
            pg.DrawString(Ini.GetTotalIGATexts(11, Chip.TestKit) + " " + Ini.GetTotalIGATexts(12, Chip.TestKit), fkleiner, BlackBrush, r2, Linksbuendig);
            r2.Y += (int)(1.0 * Zeilenhoehe);

            //die letzte Spalte
            r2.X = a + 5;
            pg.DrawString("> " + strMax, fkleiner, BlackBrush, r2, Linksbuendig);
            r2.X = infx;            
            pg.DrawString(Ini.GetTotalIGATexts(13, Chip.TestKit) + " " + Ini.GetTotalIGATexts(14, Chip.TestKit), fkleiner, BlackBrush, r2, Linksbuendig);
            // The box height is shrunk to the last legend line, replacing the initial 160.
            Infobox_rc.Height = r2.Bottom - Infobox_rc.Top;
            pg.DrawRectangle(BlackPen, Infobox_rc);
            fkleinNormal.Dispose(); fNormal.Dispose(); fFett.Dispose(); fFettNormal.Dispose(); fkleiner.Dispose(); fAuswertung.Dispose(); fAuswertung2.Dispose(); HellGrauBrush.Dispose();
        }
    }
}
