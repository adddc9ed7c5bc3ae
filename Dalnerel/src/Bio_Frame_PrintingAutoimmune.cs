/*
 * Draws the autoimmune part of a printed report for the current record onto the given Graphics. It
 * first draws a header with the logo, the class boundaries and the unit. It then draws one row per
 * strip with the allergen name, class number, numeric value and a log-scale bar, and below that a
 * legend of the five classes and a note box with the record comment and the signature line. The
 * column positions are computed once from ergebnisrahmen and druckrahmen, and both strip loops
 * reuse them. The first loop only lays out the names to find the frame height, and the second
 * fills in the results over the same index range, so the rows line up. Fonts, brushes, mmhoehe and
 * mmbreite are shared fields of the form, and pgrossfont may be replaced here.
 */
using System;
using System.Drawing;
using System.Linq;

namespace Dalnerel
{
    public partial class Bio_Frame : System.Windows.Forms.Form
    {
        private void PrintSchleifeAutoimmun(Graphics pg, Rectangle ergebnisrahmen, Rectangle druckrahmen)
        {
            // A negative TestKit means no kit is known: names, the kit prefix and the kit strip
            // range are then skipped and defaults are used.
            Bio_Chip rec = Data_Set.GetCurRecord();
            int testkit = rec.TestKit;
            string code = string.Empty;
            if (testkit >= 0)
                code = Ini.m_Kits[testkit].Bezeichnung.Substring(0,3);
            double cursh = 4.8 * mmhoehe; // distance between lines
            double skalenanfang = 0.30;          // lower limit of log scale
            double nullscale = 0.15;      // if AS < nullscale --> 0.00
            // ergebnisrahmen as auto immun format has more columns
            int linkes_na = ergebnisrahmen.Left + (int)(2.0*mmbreite);
            int linkes_wert = (druckrahmen.Left + druckrahmen.Right) / 2;
            // Example: linkes_na 100 and linkes_wert 700 give linkesdiagramm 500, then mitteanz
            // (1000+700)/3 = 566, and finally linkesdiagramm 566 - 5*66/4 = 484, widening the
            // class column by a quarter.
            int linkesdiagramm = (2*linkes_wert + linkes_na) / 3;
            int mitteanz = (2 * linkesdiagramm + linkes_wert) / 3;
            linkesdiagramm = mitteanz - 5 * (mitteanz - linkesdiagramm)/4;
            Rectangle rc = new Rectangle();
            int graf1, graf2, graf3, graf4;
            int ymax;
            int diagbasis;
            rc.Y = ergebnisrahmen.Top + 1;
            rc.Height = (int)(5.0 * mmhoehe);
            rc.X = linkes_na;
            rc.Width = linkesdiagramm - ergebnisrahmen.Left;
            // The title box is doubled in height so the form text can wrap onto a second line,
            // then restored to one row.
            rc.Height *= 2;
            pg.DrawString(Ini.m_Formtext[19], pfettfont, BlackBrush, rc, Linksbuendig);
            rc.Height /= 2; // half line height
                            // draw symbol next to Allergen
            Bitmap logo;
            // If the embedded logo cannot be loaded, Abort is called and nothing more of this
            // section is printed.
            try { logo = new Bitmap(Properties.Resources.Logo_autoimmune); } catch { Abort("Logo file autoimmune not found!"); return; };
            Rectangle rest = rc;
            // The logo gets a 30x30 box ending 20 units left of the class column; a logo wider
            // than tall keeps its aspect by lowering the height, e.g. 60x30 gives 30x15.
            rest.X = linkesdiagramm - 30 - 20;
            rest.Y += 5;
            rest.Height = 30;
            rest.Width = 30;
            double ratio = logo.Width / (double)logo.Height;
            if (rest.Width / (double)rest.Height < ratio)
            {
                rest.Height = (int)(rest.Width / ratio);
            };
            pg.DrawImage(logo, rest);
            logo.Dispose();
            SolidBrush Schraffurpinsel = new SolidBrush(Color.LightGray);
            // Grey band behind the header row of the class, value and diagram columns.
            pg.FillRectangle(Schraffurpinsel, linkesdiagramm, ergebnisrahmen.Top, ergebnisrahmen.Right - linkesdiagramm, rc.Height + 2);
            rc.X = linkesdiagramm;
            rc.Width = mitteanz - linkesdiagramm + 40; // to get the word on the grey background
            pg.DrawString(Ini.m_Formtext[20], pfettfont, BlackBrush, rc, LinksObenbuendig);
            // x0 is the pixel width of the bar diagram, shared by the boundary positions and every
            // bar width below.
            int x0 = ergebnisrahmen.Right - linkes_wert;
            // Class boundaries on a log scale from skalenanfang (0.30) to 100 across width x0: position =
            // x0 * log(v/0.30) / log(100/0.30). 0.3 lands at the left edge (graf1 == linkes_wert);
            // 10.0 lands at about 60% of x0, because log(33.3)/log(333.3) is about 0.60.
            graf1 = linkes_wert + (int)(x0 * Math.Log10(0.3 / skalenanfang) / Math.Log10(100.0 / skalenanfang));
            graf2 = linkes_wert + (int)(x0 * Math.Log10(0.8 / skalenanfang) / Math.Log10(100.0 / skalenanfang));
            graf3 = linkes_wert + (int)(x0 * Math.Log10(4.5 / skalenanfang) / Math.Log10(100.0 / skalenanfang));
            graf4 = linkes_wert + (int)(x0 * Math.Log10(10.0 / skalenanfang) / Math.Log10(100.0 / skalenanfang));
            // draw x axis labels
            double grenz1 = 0.3;
            double grenz2 = 0.8;
            double grenz3 = 4.5;
            double grenz4 = 10.0;
            // Class numbers 1 to 4 are centred in the gaps between neighbouring boundary lines;
            // class 4 runs to the right frame edge.
            rc.X = graf1 + (int)mmbreite;
            rc.Width = graf2 - rc.Left;
            pg.DrawString("1", pkleinfettfont, BlackBrush, rc, Zentriert);
            rc.X = graf2 + (int)mmbreite;
            rc.Width = graf3 - rc.Left;
            pg.DrawString("2", pkleinfettfont, BlackBrush, rc, Zentriert);
            rc.X = graf3 + (int)mmbreite;
            rc.Width = graf4 - rc.Left;
            pg.DrawString("3", pkleinfettfont, BlackBrush, rc, Zentriert);
            rc.X = graf4 + (int)mmbreite;
            rc.Width = ergebnisrahmen.Right - rc.Left;
            pg.DrawString("4", pkleinfettfont, BlackBrush, rc, Zentriert);
            // unit header for IgA, IgM or IgG
            rc.Y += (int)cursh + (int)mmhoehe;
            rc.Height = (int)(5.0 * mmhoehe);
            rc.X = mitteanz;
            rc.Width = linkes_wert - mitteanz;
            // Unit choice: IgA for kits listed in AutoImmunPanelsIGA, IgM for kit 9999, otherwise
            // IgG; the legend header repeats the same choice.
            if (Globals.AutoImmunPanelsIGA.Contains(rec.TestKit))
                pg.DrawString("IgA [kU/l]", pfettfont, BlackBrush, rc, Zentriert);
            else if (rec.TestKit == 9999)
                pg.DrawString("IgM [kU/l]", pfettfont, BlackBrush, rc, Zentriert);
            else
                pg.DrawString("IgG [kU/l]", pfettfont, BlackBrush, rc, Zentriert);
            rc.X = linkes_wert + (int)mmbreite;
            rc.Width = ergebnisrahmen.Right - rc.Left;
            // ymax marks the top of the label row; boundary lines stop here and resume at
            // diagbasis, so the labels between are not crossed.
            ymax = rc.Top - 1;
            pg.FillRectangle(Schraffurpinsel, linkesdiagramm, ymax, mitteanz - linkesdiagramm, rc.Bottom - ymax);
            pg.DrawLine(BlackPen, mitteanz, ymax, ergebnisrahmen.Right, ymax);
            // Labels are shifted left by roughly half their width so each number sits under its
            // line; the four-character "10.0" needs the larger 3.6 mm offset.
            rc.X = graf1 - (int)(2.2 * mmbreite);
            rc.Width = ergebnisrahmen.Right - rc.Left;
            pg.DrawString("0.3", pkleinfont, BlackBrush, rc, Linksbuendig);
            rc.X = graf2 - (int)(2.2 * mmbreite);
            rc.Width = ergebnisrahmen.Right - rc.Left;
            pg.DrawString("0.8", pkleinfont, BlackBrush, rc, Linksbuendig);
            rc.X = graf3 - (int)(2.1 * mmbreite);
            rc.Width = ergebnisrahmen.Right - rc.Left;
            pg.DrawString("4.5", pkleinfont, BlackBrush, rc, Linksbuendig);
            rc.X = graf4 - (int)(3.6 * mmbreite);
            rc.Width = ergebnisrahmen.Right - rc.Left;
            pg.DrawString("10.0", pkleinfont, BlackBrush, rc, Linksbuendig);
            // vertical lines and horizontal bottom of header
            int ymin = rc.Bottom;
            pg.DrawLine(BlackPen, ergebnisrahmen.Left, rc.Bottom, ergebnisrahmen.Right, rc.Bottom);
            rc.Height += (int)(0.5 * mmhoehe);
            ymin += (int)(0.5 * mmhoehe);
            pg.DrawLine(BlackPen, ergebnisrahmen.Left, ymin, ergebnisrahmen.Right, ymin);
            diagbasis = ymin; // zero of diagram
            // Without a kit the strips run from 8 to 32 (streifenzahl is exclusive); a kit
            // StreifenStart of 0 counts as unset and keeps 8.
            int streifenzahl = 33;
            if (testkit >= 0)
                streifenzahl = Ini.m_Kits[testkit].Streifenzahl;
            int streifenstart = 8;
            if (testkit >= 0 && Ini.m_Kits[testkit].StreifenStart != 0)
                streifenstart = Ini.m_Kits[testkit].StreifenStart;
            // Layout pass: each row starts one pixel below the previous one, so after the loop
            // rc.Bottom is the bottom of the last row.
            for (int i = streifenstart; i < streifenzahl; i++)
            {
                rc.Y = rc.Bottom + 1;
                rc.Height = (int)cursh;
                rc.X = linkes_na;
                rc.Width = ergebnisrahmen.Right - linkes_na;
                if (testkit >= 0)
                    pg.DrawString(Ini.m_Kits[testkit].Allergen[i], pstdfont, BlackBrush, rc, Linksbuendig);
            }
            // Rectangle is a value type, so this height change only affects the local copy used
            // for the frame lines below.
            ergebnisrahmen.Height = rc.Bottom - ergebnisrahmen.Top;
            // The class column is shaded grey over the whole result area.
            pg.FillRectangle(Schraffurpinsel, linkesdiagramm, diagbasis, mitteanz - linkesdiagramm, ergebnisrahmen.Bottom - diagbasis);
            pg.DrawLine(BlackPen, ergebnisrahmen.Left, ergebnisrahmen.Top, ergebnisrahmen.Left, ergebnisrahmen.Bottom);
            pg.DrawLine(BlackPen, ergebnisrahmen.Left, ergebnisrahmen.Bottom, ergebnisrahmen.Right, ergebnisrahmen.Bottom);
            pg.DrawLine(BlackPen, ergebnisrahmen.Left, ergebnisrahmen.Top, ergebnisrahmen.Right, ergebnisrahmen.Top);
            pg.DrawLine(BlackPen, ergebnisrahmen.Right, ergebnisrahmen.Top, ergebnisrahmen.Right, ergebnisrahmen.Bottom);
            pg.DrawLine(BlackPen, linkesdiagramm, ergebnisrahmen.Top, linkesdiagramm, ergebnisrahmen.Bottom);
            pg.DrawLine(BlackPen, mitteanz, ymax, mitteanz, ergebnisrahmen.Bottom);
            pg.DrawLine(BlackPen, linkes_wert, ergebnisrahmen.Top, linkes_wert, ymax);
            pg.DrawLine(BlackPen, linkes_wert, diagbasis, linkes_wert, ergebnisrahmen.Bottom);
            // Each boundary line is drawn in two pieces, above the label row and below the header,
            // leaving the tick labels free.
            pg.DrawLine(BlackPen, graf1, ergebnisrahmen.Top, graf1, ymax);
            pg.DrawLine(BlackPen, graf1, diagbasis, graf1, ergebnisrahmen.Bottom);
            pg.DrawLine(BlackPen, graf2, ergebnisrahmen.Top, graf2, ymax);
            pg.DrawLine(BlackPen, graf2, diagbasis, graf2, ergebnisrahmen.Bottom);
            pg.DrawLine(BlackPen, graf3, ergebnisrahmen.Top, graf3, ymax);
            pg.DrawLine(BlackPen, graf3, diagbasis, graf3, ergebnisrahmen.Bottom);
            pg.DrawLine(BlackPen, graf4, ergebnisrahmen.Top, graf4, ymax);
            pg.DrawLine(BlackPen, graf4, diagbasis, graf4, ergebnisrahmen.Bottom);
            // Result and diagram lines
            rc.Y = diagbasis - (int)cursh;
            string smit;
            smit = string.Empty;
            rc.Height = (int)cursh;
            for (int i = streifenstart; i < streifenzahl; i++)
            {
                rc.Y = rc.Bottom + 1;
                rc.Height = (int)cursh;
                rc.X = linkesdiagramm;
                rc.Width = mitteanz - linkesdiagramm;
                double uwert = rec.GetUwert(i);
                string swert = "0";
                Color eintrag = Color.DarkRed;
                double faktor = 0;
                // Thresholds are tested in rising order, so the last one passed wins; e.g. 5.0
                // passes 0.3, 0.8 and 4.5, giving class "3" and faktor 0.3, while a value below
                // 0.3 stays class "0".
                if (uwert >= grenz1) { swert = "1"; faktor = 0.1; };
                if (uwert >= grenz2) { swert = "2"; faktor = 0.2; };
                if (uwert >= grenz3) { swert = "3"; faktor = 0.3; };
                if (uwert >= grenz4) { swert = "4"; faktor = 0.5; };
                // The fill fades from light grey towards dark red with the class: faktor 0 gives
                // (240,240,240), 0.3 gives (206,164,164) and 0.5 gives (182,112,113); Math.Max
                // keeps each component at least 1.
                eintrag = Color.FromArgb(
                    Math.Max(1, 240 - (int)((255 - eintrag.R) * faktor)),
                    Math.Max(1, 240 - (int)((256 - eintrag.G) * faktor)),
                    Math.Max(1, 240 - (int)((255 - eintrag.B) * faktor))
                    );
                SolidBrush Vielfarbenpinsel = new SolidBrush(eintrag);
                string eintragtext = string.Empty;
                if (testkit >= 0)
                    eintragtext = Ini.m_Kits[testkit].Allergen[i];
                // Class and value are hidden for strips without a name, and for every strip when
                // the record's Invalid count is above the fair quality limit.
                bool unterdrueckeSiegel = string.IsNullOrEmpty(eintragtext);
                bool unterdrueckeWert = string.IsNullOrEmpty(eintragtext);
                unterdrueckeSiegel = unterdrueckeSiegel || (rec.Invalid > Ini.qualityLimitFair);
                unterdrueckeWert = unterdrueckeWert || (rec.Invalid > Ini.qualityLimitFair);
                if (!unterdrueckeSiegel)
                    pg.DrawString(swert, pstdfont, BlackBrush, rc, Zentriert);
                rc.X = mitteanz;
                rc.Width = linkes_wert - mitteanz;
                if (!unterdrueckeWert)
                {
                    // Values above 10 are printed as ">10 "; exactly 10.0 falls through to the
                    // one-decimal format.
                    if (uwert > 10.0)
                    {
                        smit = ">10 ";
                        rc.Width = 3 * rc.Width / 5;
                        pg.DrawString(smit, pstdfont, BlackBrush, rc, Rechtsbuendig);
                    }
                    else
                    {
                        // Formats: above 1 one decimal, below 0.15 the text "<0.15", otherwise two
                        // decimals; e.g. 3.456 gives "3.5" and 0.42 gives "0.42".
                        if (uwert > 1.0)
                            smit = string.Format("{0:F1}", uwert);
                        else
                            if (uwert < nullscale)
                            smit = "<" + nullscale.ToString("0.00");
                        else
                            smit = string.Format("{0:F2}", uwert);
                        // The number is split at the decimal separator, which may be ',' depending
                        // on culture, and the fraction is always printed after a '.'.
                        int punkt = smit.IndexOf('.');
                        if (punkt < 0)
                            punkt = smit.IndexOf(',');
                        string vor = smit.Substring(0, punkt);
                        smit = "." + smit.Substring(punkt + 1);
                        // The integer part is right-aligned in the first three fifths of the value
                        // column and the fraction starts 2 px before that edge, so decimal points
                        // line up from row to row; "<0.15" splits into "<0" and ".15".
                        rc.Width = 3 * rc.Width / 5;
                        pg.DrawString(vor, pstdfont, BlackBrush, rc, Rechtsbuendig);
                        rc.X = rc.Right - 2;
                        rc.Width = linkes_wert - rc.Left;
                        pg.DrawString(smit, pstdfont, BlackBrush, rc, Linksbuendig);
                    }
                }
                // A thin separator ends every row except the last; it stops at linkes_wert so the
                // diagram area has no row lines.
                if (i != streifenzahl - 1)
                    pg.DrawLine(BlackPen, ergebnisrahmen.Left, rc.Bottom - (int)(0.5 * mmhoehe), linkes_wert, rc.Bottom - (int)(0.5 * mmhoehe));
                if (!unterdrueckeSiegel)
                {
                    // The value is clamped to [skalenanfang, 100] before the log is taken, so the bar
                    // width stays between 0 and x0. A value of 0.30 or less gives a zero-width
                    // bar, drawn only as its outline.
                    if (uwert > 100.0)
                        uwert = 100.0;
                    if (uwert < skalenanfang)
                        uwert = skalenanfang;
                    uwert = Math.Log10(uwert / skalenanfang);
                    // The bar is inset 0.5 mm from the row top and 2 mm shorter than the row; a
                    // value of 4.5 spans log10(15)/log10(333.3), about 0.47 of x0, ending on the
                    // graf3 line.
                    Rectangle drc = rc;
                    drc.Y += (int)(0.5 * mmhoehe);
                    drc.Height -= (int)(2.0 * mmhoehe);
                    drc.X = linkes_wert;
                    drc.Width = (int)(x0 * uwert / Math.Log10(100.0 / skalenanfang));
                    pg.FillRectangle(Vielfarbenpinsel, drc);
                    pg.DrawRectangle(BlackPen, drc);
                    // The outline is drawn a second time one pixel lower and further right, giving
                    // a thicker frame.
                    drc.Y += 1;
                    drc.X += 1;
                    pg.DrawRectangle(BlackPen, drc);
                }
                // A new brush is made for each row, so each one is released at the end of its row.
                Vielfarbenpinsel.Dispose();
            }
            //
            //********************* Ergebnis und Erklärung ***********************
            //
            int seitenabstand;
            int drucktop;
            seitenabstand = 20;
            // Records flagged Is_EuroBio use a 10-unit gap instead of 20 between the boxes.
            if (rec.Is_EuroBio)
                seitenabstand = 10;
            drucktop = ergebnisrahmen.Bottom;
            // The legend box is 60 units high and split into four rows of 15: a grey header and up
            // to three class rows per half.
            Rectangle druckerg = new Rectangle(druckrahmen.Left, drucktop + seitenabstand, druckrahmen.Width, 60);
            int linkesurt = (druckrahmen.Left + druckrahmen.Right) / 2;
            rc.X = druckerg.Left;
            rc.Width = druckerg.Width / 2;
            int rt1, rt2, re12, rt22;
            // Each half has dividers at 18% and 44% of its width; e.g. a width of 800 puts them at
            // left+72 and left+176, and at left+472 and left+576 in the right half.
            rt1 = druckerg.Left + (int)(druckerg.Width / 2 * 0.18);
            rt2 = druckerg.Left + (int)(druckerg.Width / 2 * 0.44);
            re12 = rt1 + druckerg.Width / 2;
            rt22 = rt2 + druckerg.Width / 2;
            pg.FillRectangle(Schraffurpinsel, druckerg.Left, druckerg.Top, druckerg.Width, druckerg.Height / 4);
            pg.DrawRectangle(BlackPen, druckerg);
            pg.DrawLine(BlackThinPen, rt1, druckerg.Top, rt1, druckerg.Bottom);
            pg.DrawLine(BlackThinPen, rt2, druckerg.Top, rt2, druckerg.Bottom);
            pg.DrawLine(BlackThinPen, re12, druckerg.Top, re12, druckerg.Bottom);
            pg.DrawLine(BlackThinPen, rt22, druckerg.Top, rt22, druckerg.Bottom);
            pg.DrawLine(BlackPen, linkesurt, druckerg.Top, linkesurt, druckerg.Bottom);
            rc.Y = druckerg.Top;
            rc.Height = druckerg.Height / 4;
            rc.X = druckerg.Left;
            rc.Width = rt1 - rc.Left;
            pg.DrawString(Ini.m_Formtext[20], perklfettfont, BlackBrush, rc, Zentriert);
            rc.X = rt1;
            rc.Width = rt2 - rc.Left;
            if (Globals.AutoImmunPanelsIGA.Contains(rec.TestKit))
                pg.DrawString(Ini.m_Printtext[2] + " IgA [kU/l]", perklfettfont, BlackBrush, rc, Zentriert);
            else if (rec.TestKit == 9999)
                pg.DrawString(Ini.m_Printtext[2] + " IgM [kU/l]", perklfettfont, BlackBrush, rc, Zentriert);
            else
                pg.DrawString(Ini.m_Printtext[2] + " IgG [kU/l]", perklfettfont, BlackBrush, rc, Zentriert);
            rc.X = rt2;
            rc.Width = linkesurt - rt2;
            pg.DrawString(Ini.m_Printtext[3], perklfettfont, BlackBrush, rc, Linksbuendig);
            rc.X = linkesurt;
            rc.Width = re12 - rc.Left;
            pg.DrawString(Ini.m_Formtext[20], perklfettfont, BlackBrush, rc, Zentriert);
            rc.X = re12;
            rc.Width = rt22 - rc.Left;
            if (Globals.AutoImmunPanelsIGA.Contains(rec.TestKit))
                pg.DrawString(Ini.m_Printtext[2] + " IgA [kU/l]", perklfettfont, BlackBrush, rc, Zentriert);
            else if (rec.TestKit == 9999)
                pg.DrawString(Ini.m_Printtext[2] + " IgM [kU/l]", perklfettfont, BlackBrush, rc, Zentriert);
            else
                pg.DrawString(Ini.m_Printtext[2] + " IgG [kU/l]", perklfettfont, BlackBrush, rc, Zentriert);
            rc.X = rt22;
            rc.Width = druckerg.Right - rt22;
            pg.DrawString(Ini.m_Printtext[3], perklfettfont, BlackBrush, rc, Linksbuendig);
            // The left half lists classes 0 to 2 in rows 1 to 3; each explanation text is cut to
            // 38 characters to fit the column.
            for (int erk = 0; erk < 3; erk++)
            {
                // The row line is drawn at the bottom of the previous row before rc moves on, so
                // the first pass rules off the header and the lines span both halves.
                pg.DrawLine(BlackThinPen, druckerg.Left, rc.Bottom, druckerg.Right, rc.Bottom);
                rc.Y = druckerg.Top + (erk + 1) * druckerg.Height / 4;
                rc.X = druckerg.Left;
                rc.Width = rt1 - rc.Left;
                pg.DrawString(string.Format("{0:D}", erk), perklfont, BlackBrush, rc, Zentriert);
                rc.X = rt1;
                rc.Width = rt2 - rt1;
                if (erk == 0)
                    pg.DrawString("<0.30", perklfont, BlackBrush, rc, Zentriert);
                else if (erk == 1)
                    pg.DrawString("0.30 - <0.80", perklfont, BlackBrush, rc, Zentriert);
                else
                    pg.DrawString("0.80 - <4.50", perklfont, BlackBrush, rc, Zentriert);
                rc.X = rt2;
                rc.Width = linkesurt - rt2;
                if (Ini.m_ErklaertextAutoimmun[erk].Length > 38)
                    pg.DrawString(Ini.m_ErklaertextAutoimmun[erk].Substring(0, 38), perklfont, BlackBrush, rc, Linksbuendig);
                else
                    pg.DrawString(Ini.m_ErklaertextAutoimmun[erk], perklfont, BlackBrush, rc, Linksbuendig);
            }
            for (int erk = 3; erk < 5; erk++)
            {
                // Classes 3 and 4 go into rows 1 and 2 of the right half, reusing the row lines
                // drawn by the left loop.
                rc.Y = druckerg.Top + (erk - 2) * druckerg.Height / 4;
                rc.X = linkesurt;
                rc.Width = re12 - rc.Left;
                pg.DrawString(string.Format("{0:D}", erk), perklfont, BlackBrush, rc, Zentriert);
                rc.X = re12;
                rc.Width = rt22 - re12;
                if (erk == 3)
                    pg.DrawString("4.50 - <10", perklfont, BlackBrush, rc, Zentriert);
                else
                    pg.DrawString(" >= 10", perklfont, BlackBrush, rc, Zentriert);
                rc.X = rt22;
                rc.Width = druckerg.Right - rt22;
                if (Ini.m_ErklaertextAutoimmun[erk].Length > 38)
                    pg.DrawString(Ini.m_ErklaertextAutoimmun[erk].Substring(0, 38), perklfont, BlackBrush, rc, Linksbuendig);
                else
                    pg.DrawString(Ini.m_ErklaertextAutoimmun[erk], perklfont, BlackBrush, rc, Linksbuendig);
            }
            //
            //*********************** Notiz und Arzt ************************
            //
            Rectangle drucknotiz = new Rectangle(druckrahmen.Left, druckerg.Bottom + seitenabstand, druckrahmen.Width, 0);
            drucknotiz.Height = druckrahmen.Bottom - drucknotiz.Y;
            rc.Y = drucknotiz.Y;
            rc.X = drucknotiz.Left;
            rc.Width = drucknotiz.Width;
            rc.Height = (int)(1.5 * cursh);
            if (string.IsNullOrEmpty(rec.Comment.Text))
            {
                // With no comment, a placeholder text is printed unless printSimpleReport is 2.
                if (printSimpleReport != 2)
                    pg.DrawString(Ini.m_Printtext[7], pgrossfont, BlackBrush, rc, Linksbuendig);
            }
            else
            {
                int cnt = rec.Comment.Lines.GetLength(0);
                // When the comment lines do not fit into the remaining box height, the row height,
                // the font and the row step are shrunk by the same factor.
                double faktor = 1;
                // Example: box height 300 with 20 lines gives 15 per line; if the row height is
                // 28, faktor is 15/28, about 0.54, and row height, font size and row step all
                // shrink by it.
                if (drucknotiz.Height / cnt < rc.Height)
                {
                    // change Commentrowheight to get all rows printed
                    faktor = (double)drucknotiz.Height / cnt / rc.Height;
                    rc.Height = (int)(rc.Height * faktor);
                    // The scaled font is stored back in the pgrossfont field, so the smaller size
                    // remains after this method returns.
                    pgrossfont = new Font(pstdfont.FontFamily, (float)(pgrossfont.Size * faktor));
                }
                for (int i = 0; i < cnt; i++)
                {
                    pg.DrawString(rec.Comment.Lines[i], pgrossfont, BlackBrush, rc, LinksObenbuendig);
                    // Rows advance by the scaled cursh rather than the scaled row height.
                    rc.Y += (int)(faktor * cursh);
                }
            }
            pg.DrawRectangle(BlackPen, drucknotiz);
            int unterkante = rc.Bottom;
            // The signature caption sits three rows above the box bottom in the right third, and
            // the doctor's name follows one row lower in parentheses when one is configured.
            rc.Y = drucknotiz.Bottom - 3 * (int)cursh;
            rc.Height = (int)(1.5 * cursh);
            rc.X = (drucknotiz.Left + 2 * drucknotiz.Right) / 3;
            rc.Width = drucknotiz.Right - rc.Left;
            pg.DrawString(Ini.m_Printtext[4], pstdfont, BlackBrush, rc, Linksbuendig);
            unterkante = rc.Bottom;
            if (!string.IsNullOrEmpty(Ini.m_Arzt))
            {
                rc.Y = drucknotiz.Bottom - 2 * (int)cursh;
                rc.Height = (int)cursh;
                pg.DrawString("( " + Ini.m_Arzt + " )", pstdfont, BlackBrush, rc, Zentriert);
            }
            // The grey brush is released only here because the legend header still uses it.
            Schraffurpinsel.Dispose();
        }
    }
}
