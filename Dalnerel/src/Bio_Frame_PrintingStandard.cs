/*
 * Draws the standard result page for the current record onto a print Graphics. The page has a
 * header with title, logo and class scale, then one row per allergen strip with its name, class
 * digit, value and a logarithmic bar. Below that comes a class legend table (an evaluation line
 * for EuroBio chips), then a comment box and a sign-off. PrintSchleifeStd takes the record from
 * Data_Set, texts and kit tables from Ini, and fonts, brushes, string formats, the mm factors,
 * halbseite and printSimpleReport from form fields. The column positions computed first serve both
 * header and rows, and the frame height is only known after a names pass, so the grid is drawn
 * between the names pass and the values pass.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

namespace Dalnerel
{
    public partial class Bio_Frame : Form
    {

        //---------------------------------------------------------------------

        private void PrintSchleifeStd(Graphics pg, Rectangle ergebnisrahmen, Rectangle druckrahmen)
        {
            // kit is the record's index into Ini.m_Kits; a negative kit skips every kit lookup, so
            // default strip bounds apply and no names are printed.
            Bio_Chip pRec = Data_Set.GetCurRecord();
            int kit = pRec.TestKit;
            string s = string.Empty;
            if (kit >= 0)  s = Ini.m_Kits[kit].Bezeichnung.Substring(0, 3);
            // hoehekurz is the height of one allergen row and also the unit for the comment and
            // sign-off rows further down.
            double hoehekurz = 4.8 * mmhoehe;
            if (pRec.Is_Chip33) hoehekurz = 4.0 * mmhoehe;       // Spezielle Markierungshöhe bei 33EU-Chip
            // xAllergia, the middle of the print frame, starts the bar scale; xGesamt (class
            // column) and xAllerg (value column) split the space to its left, then xGesamt is
            // pushed left to widen the class column by a quarter. Example with xStart 100 and
            // xAllergia 400: xGesamt = 900/3 = 300, xAllerg = 1000/3 = 333, then xGesamt = 333 -
            // 5*33/4 = 333 - 41 = 292, so the class column is 41 wide and the value column 67.
            int xStart = ergebnisrahmen.Left + (int)(2 * mmbreite);
            int xAllergia = (druckrahmen.Left + druckrahmen.Right) / 2;
            int xGesamt = (2 * xAllergia + xStart) / 3;
            int xAllerg = (2 * xGesamt + xAllergia) / 3;
            xGesamt = xAllerg - 5 * (xAllerg - xGesamt) / 4;
            Rectangle rec;

            // rec is one working rectangle reused for every text box on the page; each block sets
            // only the fields it needs and inherits the rest, so the order of assignments matters.
            rec = new Rectangle();
            rec.Y = ergebnisrahmen.Top + 1;
            rec.Height = (int)(5 * mmhoehe);

            rec.X = xStart;
            rec.Width = xGesamt - ergebnisrahmen.Left;
            // The title gets a double-height box; halving again keeps the following header cells
            // at one row of 5 mmhoehe.
            rec.Height *= 2;
            pg.DrawString(Ini.m_Formtext[12], pfettfont, BlackBrush, rec, Linksbuendig);
            rec.Height /= 2;

            Bitmap logo;
            try
            {
                // The resource bitmap is copied; if that fails the page is aborted right here,
                // with only the title drawn.
                logo = new Bitmap(Properties.Resources.Logo_allergy);
            }
            catch
            {
                Abort("Logo file allergy not found!");
                return;
            }

            Rectangle recLogo = rec;
            // The logo box is 30 by 30 and ends 20 units left of the class column. Its height
            // shrinks to keep the bitmap's aspect ratio when the bitmap is wider than square, e.g.
            // a 300x100 logo gives logowide 3 and a 30x10 box.
            recLogo.X = xGesamt - 30 - 20;
            recLogo.Y += 5;
            recLogo.Height = 30;
            recLogo.Width = 30;
            double logowide = (double)logo.Width / logo.Height;
            if ((double)recLogo.Width / recLogo.Height < logowide)
            {
                recLogo.Height = (int)(recLogo.Width / logowide);
            }
            if (!pRec.Is_EuroBio)
                pg.DrawImage(logo, recLogo);

            // sb shades the header band and the class column; every use of it is skipped for
            // EuroBio chips.
            SolidBrush sb = new SolidBrush(Color.LightGray);

            if (!pRec.Is_EuroBio)
                pg.FillRectangle(sb, xGesamt, ergebnisrahmen.Top, ergebnisrahmen.Right - xGesamt, rec.Height + 2);
            rec.X = xGesamt;
            rec.Width = xAllerg - xGesamt + 40;
            pg.DrawString(Ini.m_Formtext[13], pfettfont, BlackBrush, rec, LinksObenbuendig);

            // skalenbreite is the bar scale from the page middle to the result frame's right edge;
            // legendenwidth splits it into six equal class columns for the EuroBio layout.
            int skalenbreite = ergebnisrahmen.Right - xAllergia;
            double legendenwidth = (ergebnisrahmen.Right - xAllergia) / 6.0;
            // minEmpf and maxEmpf clamp values before the bar width is computed: 0.15 to 100 by
            // default, 0.35 to 350 for EuroBio.
            double maxEmpf = 100.0;
            double minEmpf = 0.15;
            int xStufe1, xStufe2, xStufe3, xStufe4, xStufe5, xStufe6;
            if (pRec.Is_EuroBio)
            {
                maxEmpf = 350.0;
                minEmpf = 0.35;
                // EuroBio ticks are evenly spaced, one per class column, and the class numbers 1
                // to 6 are centred over the columns, each box shifted right by one mmbreite.
                xStufe1 = xAllergia;
                xStufe2 = xAllergia + (int)legendenwidth;
                xStufe3 = xAllergia + (int)(legendenwidth * 2);
                xStufe4 = xAllergia + (int)(legendenwidth * 3);
                xStufe5 = xAllergia + (int)(legendenwidth * 4);
                xStufe6 = xAllergia + (int)(legendenwidth * 5);
                rec.X = xAllergia + (int)mmbreite;
                rec.Width = (int)legendenwidth;
                pg.DrawString("1", pkleinfettfont, BlackBrush, rec, Zentriert);
                rec.X = xStufe2 + (int)mmbreite;
                pg.DrawString("2", pkleinfettfont, BlackBrush, rec, Zentriert);
                rec.X = xStufe3 + (int)mmbreite;
                pg.DrawString("3", pkleinfettfont, BlackBrush, rec, Zentriert);
                rec.X = xStufe4 + (int)mmbreite;
                pg.DrawString("4", pkleinfettfont, BlackBrush, rec, Zentriert);
                rec.X = xStufe5 + (int)mmbreite;
                pg.DrawString("5", pkleinfettfont, BlackBrush, rec, Zentriert);
                rec.X = xStufe6 + (int)mmbreite;
                pg.DrawString("6", pkleinfettfont, BlackBrush, rec, Zentriert);
            }
            else
            { // nur wenn nicht EuroBio-Chip
                // The default scale is logarithmic from 0.15 to 100, a ratio of 666.67; each
                // constant is a class threshold divided by 0.15 (0.35, 0.7, 3.5 and 17.5 give
                // 2.33, 4.67, 23.33 and 116.67). With skalenbreite 600, xStufe1 lies 600 * 0.368 /
                // 2.824 = 78 units right of xAllergia. The bar formula below uses the same
                // mapping, so bar ends meet these ticks.
                xStufe1 = xAllergia + (int)(skalenbreite * Math.Log10(2.3333333333333335) / Math.Log10(666.6666666666667));
                xStufe2 = xAllergia + (int)(skalenbreite * Math.Log10(4.666666666666667) / Math.Log10(666.6666666666667));
                xStufe3 = xAllergia + (int)(skalenbreite * Math.Log10(23.333333333333336) / Math.Log10(666.6666666666667));
                xStufe4 = xAllergia + (int)(skalenbreite * Math.Log10(116.66666666666667) / Math.Log10(666.6666666666667));
                // The default scale has no ticks of its own for classes 5 and 6; both go on the
                // right edge, so their grid lines fall on the frame border and classes 4 and 5
                // share the last header cell.
                xStufe5 = xStufe6 = ergebnisrahmen.Right;
                rec.X = xAllergia + (int)mmbreite;
                rec.Width = xStufe1 - xAllergia;
                pg.DrawString("0", pkleinfettfont, BlackBrush, rec, Zentriert);
                rec.X = xStufe1 + (int)mmbreite;
                rec.Width = xStufe2 - rec.Left;
                pg.DrawString("1", pkleinfettfont, BlackBrush, rec, Zentriert);
                rec.X = xStufe2 + (int)mmbreite;
                rec.Width = xStufe3 - rec.Left;
                pg.DrawString("2", pkleinfettfont, BlackBrush, rec, Zentriert);
                rec.X = xStufe3 + (int)mmbreite;
                rec.Width = xStufe4 - rec.Left;
                pg.DrawString("3", pkleinfettfont, BlackBrush, rec, Zentriert);
                rec.X = xStufe4 + (int)mmbreite;
                rec.Width = ergebnisrahmen.Right - xStufe4;
                pg.DrawString("4 + 5", pkleinfettfont, BlackBrush, rec, Zentriert);
            }
            // Moves down from the header's top by one row height plus one mmhoehe to start the
            // unit and threshold row.
            rec.Y += (int)hoehekurz + (int)mmhoehe;
            rec.Height = (int)(5 * mmhoehe);
            rec.X = xAllerg;
            rec.Width = xAllergia - xAllerg;
            if (pRec.Is_EuroBio)
                pg.DrawString("[kU/l]", pfettfont, BlackBrush, rec, Zentriert);
            else
                pg.DrawString("IgE [kU/l]", pfettfont, BlackBrush, rec, Zentriert);

            rec.X = xAllergia - (int)(2.2 * mmbreite);
            rec.Width = ergebnisrahmen.Right - rec.Left;
            // obereBoxKante is the top of the threshold label row; the scale's vertical lines stop
            // here and resume at yAllerRow, leaving this row free for the numbers.
            int obereBoxKante = rec.Top - 1;
            if (!pRec.Is_EuroBio)
                pg.FillRectangle(sb, xGesamt, obereBoxKante, xAllerg - xGesamt, rec.Bottom - obereBoxKante);
            pg.DrawLine(BlackPen, xAllerg, obereBoxKante, ergebnisrahmen.Right, obereBoxKante);
            if (!pRec.Is_EuroBio)
                pg.DrawString("0.15", pkleinfont, BlackBrush, rec, Linksbuendig);
            // Each threshold label starts a little left of its tick and reaches to the next tick
            // or the right edge; for EuroBio xStufe1 equals xAllergia, so 0.35 sits where 0.15
            // sits on the default scale.
            rec.X = xStufe1 - (int)(2.2 * mmbreite);
            rec.Width = xStufe2 - rec.Left;

            pg.DrawString("0.35", pkleinfont, BlackBrush, rec, Linksbuendig);
            rec.X = xStufe2 - (int)(2.2 * mmbreite);
            rec.Width = xStufe3 - rec.Left;

            pg.DrawString("0.7", pkleinfont, BlackBrush, rec, Linksbuendig);
            rec.X = xStufe3 - (int)(2.1 * mmbreite);
            rec.Width = ergebnisrahmen.Right - rec.Left;

            pg.DrawString("3.5", pkleinfont, BlackBrush, rec, Linksbuendig);
            rec.X = xStufe4 - (int)(3.6 * mmbreite);
            rec.Width = ergebnisrahmen.Right - rec.Left;
            pg.DrawString("17.5", pkleinfont, BlackBrush, rec, Linksbuendig);
            if (pRec.Is_EuroBio)
            {
                rec.X = xStufe5 - (int)(1.6 * mmbreite);
                rec.Width = ergebnisrahmen.Right - rec.Left;
                pg.DrawString("50", pkleinfont, BlackBrush, rec, Linksbuendig);
                rec.X = xStufe6 - (int)(2.6 * mmbreite);
                rec.Width = ergebnisrahmen.Right - rec.Left;
                pg.DrawString("100", pkleinfont, BlackBrush, rec, Linksbuendig);
            }
            else
            {
                // On the default scale 100 is right-aligned in a box ending at the frame's right
                // edge, where the logarithmic scale ends.
                pg.DrawString("100", pkleinfont, BlackBrush, rec, Rechtsbuendig);
            }
            // Two lines half an mmhoehe apart close the header; yAllerRow is the lower one, where
            // the row part of the grid begins.
            int yBase = rec.Bottom;
            pg.DrawLine(BlackPen, ergebnisrahmen.Left, yBase, ergebnisrahmen.Right, yBase);
            yBase += (int)(0.5 * mmhoehe);
            pg.DrawLine(BlackPen, ergebnisrahmen.Left, yBase, ergebnisrahmen.Right, yBase);
            int yAllerRow = yBase;
            // Without a kit 33 strips starting at index 8 are assumed, and a kit StreifenStart of
            // 0 also falls back to 8. The loop bound is exclusive, so by default indices 8 to 32
            // are printed.
            int streifenzahl = 33;
            if (kit >= 0)
                streifenzahl = Ini.m_Kits[kit].Streifenzahl;
            int streifenstart = 8;
            if (kit >= 0 && Ini.m_Kits[kit].StreifenStart != 0)
                streifenstart = Ini.m_Kits[kit].StreifenStart;

            List<int> halfpageHit = new List<int>();
            // For 33 chips printing starts at index 1 and stops two indices short of the kit
            // count. Otherwise halbseite 1 or 2 restricts rows to a fixed index list; any other
            // value leaves the list empty, which both loops treat as print all.
            if (pRec.Is_Chip33)
            {
                streifenstart = 1;
                streifenzahl -= 2;
            }
            else
            {
                if (halbseite == 1)
                {
                    halfpageHit.Add(6);
                    halfpageHit.Add(8);
                    halfpageHit.Add(9);
                    halfpageHit.Add(10);
                    halfpageHit.Add(11);
                    halfpageHit.Add(12);
                }
                if (halbseite == 2)
                {
                    halfpageHit.Add(6);
                    halfpageHit.Add(13);
                    halfpageHit.Add(14);
                    halfpageHit.Add(15);
                    halfpageHit.Add(16);
                    halfpageHit.Add(17);
                }
            }

            rec.X = xStart;
            rec.Width = ergebnisrahmen.Right - xStart;
            // First pass prints only the allergen names, to find the bottom of the result frame;
            // each row begins one unit below the previous row's bottom. Without a kit the rows are
            // still stepped, so the frame keeps its height but stays blank.
            for (int i = streifenstart; i < streifenzahl; i++)
            {
                if (halfpageHit.Count > 0 && !halfpageHit.Contains(i))
                {
                    continue;
                }
                rec.Y = rec.Bottom + 1;
                rec.Height = (int)hoehekurz;
                if (kit >= 0)
                    pg.DrawString(Ini.m_Kits[kit].Allergen[i], Pmittelfont, BlackBrush, rec, Linksbuendig);
            }

            // ergebnisrahmen is a Rectangle struct passed by value, so this height only affects
            // the lines and legend position here, not the caller's rectangle.
            ergebnisrahmen.Height = rec.Bottom - ergebnisrahmen.Top;
            if (!pRec.Is_EuroBio)
                pg.FillRectangle(sb, xGesamt, yAllerRow, xAllerg - xGesamt, ergebnisrahmen.Bottom - yAllerRow);
            // With the frame height known, border, column and tick lines are drawn; tick lines are
            // split into a header part and a row part around the threshold label row.
            pg.DrawLine(BlackPen, ergebnisrahmen.Left, ergebnisrahmen.Top, ergebnisrahmen.Left, ergebnisrahmen.Bottom);
            pg.DrawLine(BlackPen, ergebnisrahmen.Left, ergebnisrahmen.Bottom, ergebnisrahmen.Right, ergebnisrahmen.Bottom);
            pg.DrawLine(BlackPen, ergebnisrahmen.Left, ergebnisrahmen.Top, ergebnisrahmen.Right, ergebnisrahmen.Top);
            pg.DrawLine(BlackPen, xGesamt, ergebnisrahmen.Top, xGesamt, ergebnisrahmen.Bottom);
            pg.DrawLine(BlackPen, xAllerg, obereBoxKante, xAllerg, ergebnisrahmen.Bottom);
            pg.DrawLine(BlackPen, xAllergia, ergebnisrahmen.Top, xAllergia, obereBoxKante);
            pg.DrawLine(BlackPen, xAllergia, yAllerRow, xAllergia, ergebnisrahmen.Bottom);
            pg.DrawLine(BlackPen, xStufe1, ergebnisrahmen.Top, xStufe1, obereBoxKante);
            pg.DrawLine(BlackPen, xStufe1, yAllerRow, xStufe1, ergebnisrahmen.Bottom);
            pg.DrawLine(BlackPen, xStufe2, ergebnisrahmen.Top, xStufe2, obereBoxKante);
            pg.DrawLine(BlackPen, xStufe2, yAllerRow, xStufe2, ergebnisrahmen.Bottom);
            pg.DrawLine(BlackPen, xStufe3, ergebnisrahmen.Top, xStufe3, obereBoxKante);
            pg.DrawLine(BlackPen, xStufe3, yAllerRow, xStufe3, ergebnisrahmen.Bottom);
            pg.DrawLine(BlackPen, xStufe4, ergebnisrahmen.Top, xStufe4, obereBoxKante);
            pg.DrawLine(BlackPen, xStufe4, yAllerRow, xStufe4, ergebnisrahmen.Bottom);
            pg.DrawLine(BlackPen, xStufe5, ergebnisrahmen.Top, xStufe5, obereBoxKante);
            pg.DrawLine(BlackPen, xStufe5, yAllerRow, xStufe5, ergebnisrahmen.Bottom);
            pg.DrawLine(BlackPen, xStufe6, ergebnisrahmen.Top, xStufe6, obereBoxKante);
            pg.DrawLine(BlackPen, xStufe6, yAllerRow, xStufe6, ergebnisrahmen.Bottom);
            pg.DrawLine(BlackPen, ergebnisrahmen.Right, ergebnisrahmen.Top, ergebnisrahmen.Right, ergebnisrahmen.Bottom);

            // Second pass over the same indices: rec is set one row above yAllerRow so the first
            // rec.Bottom + 1 step lands just below the header lines.
            rec.Y = yAllerRow - (int)hoehekurz;

            string wertstring = string.Empty;
            rec.Height = (int)hoehekurz;
            for (int i = streifenstart; i < streifenzahl; i++)
            {
                if (halfpageHit.Count > 0 && !halfpageHit.Contains(i))
                {
                    continue;
                }
                rec.Y = rec.Bottom + 1;

                rec.Height = (int)hoehekurz;
                rec.X = xGesamt;
                rec.Width = xAllerg - xGesamt;
                // Class and shading come from a cascade where each later threshold overrides the
                // earlier: wert 5 passes 0.35, 0.7 and 3.5 and ends with class 3 and cgray 0.3;
                // below 0.35 it stays class 0 with cgray 0.
                double wert = pRec.GetUwert(i);
                string siegel = "0";
                Color clr = Color.DarkRed;
                double cgray = 0.0;
                if (wert >= 0.35)
                {
                    siegel = "1";
                    cgray = 0.10;
                }
                if (wert >= 0.7)
                {
                    siegel = "2";
                    cgray = 0.2;
                }
                if (wert >= 3.5)
                {
                    siegel = "3";
                    cgray = 0.3;
                }
                if (wert >= 17.5)
                {
                    siegel = "4";
                    cgray = 0.50;
                }
                if (wert >= 50)
                {
                    siegel = "5";
                    cgray = 0.70;
                }
                if (wert >= 100)
                {
                    siegel = "6";
                    cgray = 0.95;
                }

                // The bar colour moves from light grey towards dark red as cgray grows, each
                // component kept at least 1. From DarkRed (139, 0, 0) with cgray 0.3: R = 240 - 34
                // = 206, G = 240 - 76 = 164, B = 240 - 76 = 164; with cgray 0 it is (240, 240,
                // 240).
                clr = Color.FromArgb(
                    Math.Max(1, 240 - (int)((255 - clr.R) * cgray)),
                    Math.Max(1, 240 - (int)((256 - clr.G) * cgray)),
                    Math.Max(1, 240 - (int)((255 - clr.B) * cgray)));
                // A new brush is made for each row and disposed at the end of that row.
                SolidBrush pgraubrush = new SolidBrush(clr);

                string allergen_bez = string.Empty;
                if (kit >= 0) allergen_bez = Ini.m_Kits[kit].Allergen[i];
                // Rows without a name print neither class nor value, rows whose name contains IgE
                // print the value but no class, and a record whose Invalid exceeds
                // Ini.qualityLimitFair prints neither; the bar follows the class flag.
                bool unterdrueckeSiegel = string.IsNullOrEmpty(allergen_bez) || allergen_bez.IndexOf("IgE") >= 0;
                bool unterdrueckeWert = string.IsNullOrEmpty(allergen_bez);
                unterdrueckeSiegel |= pRec.Invalid > Ini.qualityLimitFair;
                unterdrueckeWert |= pRec.Invalid > Ini.qualityLimitFair;
                if (!unterdrueckeSiegel) pg.DrawString(siegel, pstdfont, BlackBrush, rec, Zentriert);
                rec.X = xAllerg;
                rec.Width = xAllergia - xAllerg;
                if (!unterdrueckeWert)
                {
                    // Values above 100 print as >100 and values above 10 as whole numbers, rounded
                    // up only from a fraction of .6: 12.7 gives 13, 12.5 gives 12. Both are
                    // right-aligned in the left three fifths of the value column.
                    if (wert > 100)
                    {
                        wertstring = ">100 ";
                        rec.Width = rec.Width * 3 / 5;
                        pg.DrawString(wertstring, pstdfont, BlackBrush, rec, Rechtsbuendig);
                    }
                    else if (wert > 10)// ab hier ganzzahlig
                    {
                        wertstring = string.Format("{0:D}", ((int)(wert + 0.4)));
                        rec.Width = rec.Width * 3 / 5;
                        pg.DrawString(wertstring, pstdfont, BlackBrush, rec, Rechtsbuendig);
                    }
                    else
                    {
                        // Values up to 10 are split at the decimal separator so separators line up
                        // across rows: the whole part is right-aligned in the left three fifths,
                        // the fraction follows from rec.Right - 2. Example: 4.37 formats as 4.4
                        // (or 4,4) and prints as 4 and .4; 0.42 prints as 0 and .42; below 0.15,
                        // <0.15 prints as <0 and .15. A dot is printed whichever separator the
                        // culture gives.
                        if (wert > 1)
                            wertstring = string.Format("{0:F1}", wert);
                        else if (wert < 0.15)
                            wertstring = "<0.15";
                        else
                            wertstring = string.Format("{0:F2}", wert);

                        int kommapos = wertstring.IndexOf('.');
                        if (kommapos < 0) kommapos = wertstring.IndexOf(',');
                        string vorkomma = wertstring.Substring(0, kommapos); // Stellen vor dem Komma-Zeichen
                        wertstring = "." + wertstring.Substring(kommapos + 1);
                        rec.Width = rec.Width * 3 / 5;
                        pg.DrawString(vorkomma, pstdfont, BlackBrush, rec, Rechtsbuendig);
                        rec.X = rec.Right - 2;
                        rec.Width = xAllergia - rec.Left;
                        pg.DrawString(wertstring, pstdfont, BlackBrush, rec, Linksbuendig);
                    };
                }
                // The separator below each row runs from the frame's left edge to the scale start,
                // half an mmhoehe above the row bottom; it is left out for index streifenzahl - 1.
                if (i != streifenzahl - 1)
                    pg.DrawLine(BlackPen, ergebnisrahmen.Left, rec.Bottom - (int)(0.5 * mmhoehe), xAllergia, rec.Bottom - (int)(0.5 * mmhoehe));
                // Clamping keeps the logarithm in range; a value at or below minEmpf draws no bar,
                // and a value above maxEmpf draws a full-width bar.
                if (wert > maxEmpf) wert = maxEmpf;
                if (wert < minEmpf) wert = minEmpf;
                if (!unterdrueckeSiegel && wert > minEmpf)
                {
                    Rectangle recb = rec;
                    recb.Y += (int)(0.5 * mmhoehe);
                    recb.Height -= (int)(2 * mmhoehe);
                    recb.X = xAllergia;
                    // EuroBio bars map each class interval logarithmically onto one column: the
                    // whole part of the width factor is the class column, the fraction the
                    // position inside it, each interval's ratio being the divisor (2, 5, 5,
                    // 50/17.5, 2, then maxEmpf/100). Example: 1.4 lies in 0.7 to 3.5, giving 1 +
                    // log10(2)/log10(5) = 1.43 column widths.
                    if (pRec.Is_EuroBio)
                    {
                        if (wert < 0.7)
                            recb.Width = (int)(legendenwidth * Math.Log10(wert / 0.35) / Math.Log10(2.0)); //von einer Stufe zur nächsten ist der Faktor 2
                        else if (wert < 3.5)
                            recb.Width = (int)(legendenwidth * (1 + Math.Log10(wert / 0.70) / Math.Log10(5.0)));
                        else if (wert < 17.5)
                            recb.Width = (int)(legendenwidth * (2 + Math.Log10(wert / 3.50) / Math.Log10(5.0)));
                        else if (wert < 50)
                            recb.Width = (int)(legendenwidth * (3 + Math.Log10(wert / 17.50) / Math.Log10(2.857142857142857)));
                        else if (wert < 100)
                            recb.Width = (int)(legendenwidth * (4 + Math.Log10(wert / 50) / Math.Log10(2.0)));
                        else
                            recb.Width = (int)(legendenwidth * (5 + Math.Log10(wert / 100) / Math.Log10(maxEmpf / 100.0)));
                    }
                    else
                    {
                        // The default bar uses the tick mapping, so 0.35 ends exactly on xStufe1
                        // and a value clamped to 100 reaches the frame's right edge.
                        double x = Math.Log10(wert / minEmpf);
                        recb.Width = (int)(skalenbreite * x / Math.Log10(666.6666666666667)); // mit abgeschnittenen Enden
                    }
                    // The bar is filled, outlined, then outlined again one unit lower and to the
                    // right, giving a double border.
                    pg.FillRectangle(pgraubrush, recb);
                    pg.DrawRectangle(BlackPen, recb);
                    recb.Y++;
                    recb.X++;
                    pg.DrawRectangle(BlackPen, recb);
                }
                pgraubrush.Dispose();

            }
            // Legend lines take 12 units each and start 5 below the result frame; EuroBio chips
            // get no legend and keep legendeHoehe 0. Kits listed in Globals.DrugPanels use the
            // drug legend text, the rest the standard one.
            int legendeVSpace = 20; // vertikaler Abstand zwischen Ergebnisgraphik und Legende
            if (pRec.Is_EuroBio)
                legendeVSpace = 10;

            int legendeHoehe = 0;
            string legendeDrugsStr = string.Empty;

            if (pRec.Is_EuroBio)
                ;
            else
            {
                if (Globals.DrugPanels.Contains(pRec.TestKit))
                {
                    legendeHoehe = numberOfDrugLegendsForKit(kit) * 12; // 12 von 12pt
                    Rectangle recFrame = new Rectangle(
                        druckrahmen.Left, ergebnisrahmen.Bottom + 5, druckrahmen.Width, legendeHoehe);
                    legendeDrugsStr = getDrugLegendsForKit(kit);
                    pg.DrawString(legendeDrugsStr, perklfont, BlackBrush, recFrame, LinksObenbuendig);
                }
                else
                {
                    legendeHoehe = numberOfLegendsForKit(kit) * 12; // 12 von 12pt
                    Rectangle recFrame = new Rectangle(
                        druckrahmen.Left, ergebnisrahmen.Bottom + 5, druckrahmen.Width, legendeHoehe);
                    legendeDrugsStr = getLegendsForKit(kit);
                    pg.DrawString(legendeDrugsStr, perklfont, BlackBrush, recFrame, LinksObenbuendig);
                }
            }

            // pzentral is the 80-unit class legend box below frame and legend; for EuroBio it only
            // positions the evaluation text and the comment box.
            int yUnterBefundGraph = ergebnisrahmen.Bottom + legendeHoehe;
            Rectangle pzentral = new Rectangle(
                druckrahmen.Left,
                yUnterBefundGraph + legendeVSpace,
                druckrahmen.Width,
                80);
            int xMitte = (druckrahmen.Left + druckrahmen.Right) / 2;

            rec.X = pzentral.Left;
            rec.Width = pzentral.Width / 2;

            if (pRec.Is_EuroBio)
            {
                // EuroBio evaluation line: Printtext[5] when StandardGrau(2) exceeds
                // StandardGrau(5) by more than 40, else Printtext[6]. The sign-off text sits in
                // the right half 40 units above the print frame bottom, with the doctor's name in
                // brackets one row lower when set.
                rec.Y = pzentral.Y + (int)(hoehekurz * 0.5);
                if (pRec.StandardGrau(2) > pRec.StandardGrau(5) + 40)
                    pg.DrawString(Ini.m_Printtext[5], pstdfont, BlackBrush, rec, Linksbuendig);
                else
                    pg.DrawString(Ini.m_Printtext[6], pstdfont, BlackBrush, rec, Linksbuendig);
                rec.Y = druckrahmen.Bottom - 40;
                rec.X = xMitte;
                rec.Width = pzentral.Width / 2;
                rec.Height = (int)(hoehekurz);
                pg.DrawString(Ini.m_Printtext[4], pstdfont, BlackBrush, rec, Linksbuendig);
                int ergebnisseite_y = rec.Bottom;
                rec.Y += (int)(1 * hoehekurz);
                if (!string.IsNullOrEmpty(Ini.m_Arzt))
                    pg.DrawString("( " + Ini.m_Arzt + " )", pstdfont, BlackBrush, rec, Zentriert);
            }
            else
            {
                // The column variables are reused for the legend table: each half of pzentral gets
                // a class column up to 14 % of its width and a range column up to 44 %, the rest
                // holds explanation text. With width 700: half 350, xGesamt at +49, xAllerg at
                // +154, and the right half repeats both 350 further right.
                xGesamt = pzentral.Left + (int)(pzentral.Width / 2 * 0.14);
                xAllerg = pzentral.Left + (int)(pzentral.Width / 2 * 0.44);
                xAllergia = xGesamt + pzentral.Width / 2;
                int xAllerg2 = xAllerg + pzentral.Width / 2;
                // The box has five rows of a fifth of its height each; the first is the shaded
                // header row.
                pg.FillRectangle(sb, pzentral.Left, pzentral.Top, pzentral.Width, pzentral.Height / 5);
                pg.DrawRectangle(BlackPen, pzentral);
                pg.DrawLine(BlackThinPen, xGesamt, pzentral.Top, xGesamt, pzentral.Bottom);
                pg.DrawLine(BlackThinPen, xAllerg, pzentral.Top, xAllerg, pzentral.Bottom);
                pg.DrawLine(BlackThinPen, xAllergia, pzentral.Top, xAllergia, pzentral.Bottom);
                pg.DrawLine(BlackThinPen, xAllerg2, pzentral.Top, xAllerg2, pzentral.Bottom);
                pg.DrawLine(BlackPen, xMitte, pzentral.Top, xMitte, pzentral.Bottom);

                rec.Y = pzentral.Top;
                rec.Height = pzentral.Height / 5;
                rec.X = pzentral.Left;
                rec.Width = xGesamt - rec.Left;
                pg.DrawString(Ini.m_Formtext[13], perklfettfont, BlackBrush, rec, Zentriert);
                rec.X = xGesamt;
                rec.Width = xAllerg - rec.Left;
                pg.DrawString(Ini.m_Printtext[2] + " IgE [kU/l]", perklfettfont, BlackBrush, rec, Zentriert);
                rec.X = xAllerg;
                rec.Width = xMitte - xAllerg;
                pg.DrawString(Ini.m_Printtext[3], perklfettfont, BlackBrush, rec, Linksbuendig);
                rec.X = xMitte;
                rec.Width = xAllergia - rec.Left;
                pg.DrawString(Ini.m_Formtext[13], perklfettfont, BlackBrush, rec, Zentriert);
                rec.X = xAllergia;
                rec.Width = xAllerg2 - rec.Left;
                pg.DrawString(Ini.m_Printtext[2] + " IgE [kU/l]", perklfettfont, BlackBrush, rec, Zentriert);
                rec.X = xAllerg2;
                rec.Width = pzentral.Right - xAllerg2;
                pg.DrawString(Ini.m_Printtext[3], perklfettfont, BlackBrush, rec, Linksbuendig);

                // Left half rows 1 to 4 hold classes 0 to 3. Each line is drawn at the previous
                // row's bottom before rec moves down, so the header and rows 1 to 3 get a line
                // below them and the box edge closes row 4. Explanation texts are cut to 38
                // characters.
                for (int i = 0; i < 4; i++)
                {
                    pg.DrawLine(BlackThinPen, pzentral.Left, rec.Bottom, pzentral.Right, rec.Bottom);
                    rec.Y = pzentral.Top + (i + 1) * pzentral.Height / 5;
                    rec.X = pzentral.Left;
                    rec.Width = xGesamt - rec.Left;
                    pg.DrawString(string.Format("{0:D}", i), perklfont, BlackBrush, rec, Zentriert);
                    rec.X = xGesamt;
                    rec.Width = xAllerg - xGesamt;
                    if (i == 0)
                        pg.DrawString("<0.35", perklfont, BlackBrush, rec, Zentriert);
                    else
                        if (i == 1)
                        pg.DrawString("0.35 - <0.7", perklfont, BlackBrush, rec, Zentriert);
                    else
                            if (i == 2)
                        pg.DrawString("0.7 - <3.5", perklfont, BlackBrush, rec, Zentriert);
                    else
                        pg.DrawString("3.5 - <17.5", perklfont, BlackBrush, rec, Zentriert);

                    rec.X = xAllerg;
                    rec.Width = xMitte - xAllerg;
                    if (Ini.m_Erklaertext[i].Length > 38)
                        pg.DrawString(Ini.m_Erklaertext[i].Substring(0, 38), perklfont, BlackBrush, rec, Linksbuendig);
                    else
                        pg.DrawString(Ini.m_Erklaertext[i], perklfont, BlackBrush, rec, Linksbuendig);
                }
                // Right half rows 1 to 3 hold classes 4 to 6, so its fourth row stays empty.
                for (int i = 4; i < 7; i++)
                {
                    rec.Y = pzentral.Top + (i - 3) * pzentral.Height / 5;
                    rec.X = xMitte;
                    rec.Width = xAllergia - rec.Left;
                    pg.DrawString(string.Format("{0:D}", i), perklfont, BlackBrush, rec, Zentriert);
                    rec.X = xAllergia;
                    rec.Width = xAllerg2 - xAllergia;
                    if (i == 4)
                        pg.DrawString("17.5 - <50", perklfont, BlackBrush, rec, Zentriert);
                    else
                            if (i == 5)
                        pg.DrawString("50 - <100", perklfont, BlackBrush, rec, Zentriert);
                    else
                        pg.DrawString(" >= 100", perklfont, BlackBrush, rec, Zentriert);
                    rec.X = xAllerg2;
                    rec.Width = pzentral.Right - xAllerg2;
                    if (Ini.m_Erklaertext[i].Length > 38)
                        pg.DrawString(Ini.m_Erklaertext[i].Substring(0, 38), perklfont, BlackBrush, rec, Linksbuendig);
                    else
                        pg.DrawString(Ini.m_Erklaertext[i], perklfont, BlackBrush, rec, Linksbuendig);
                }

            }
            // The comment box runs from below the legend box to the print frame bottom. For
            // EuroBio it starts at pzentral.Bottom, then moves 30 up and loses 30 in height, so it
            // ends 60 above the print frame, clear of the sign-off at Bottom - 40; its first text
            // row starts 20 above the unshifted top.
            Rectangle patientfreitext = pzentral;
            if (pRec.Is_EuroBio)
                patientfreitext = new Rectangle(
                    druckrahmen.Left, pzentral.Bottom, druckrahmen.Width, 0);
            else
                patientfreitext = new Rectangle(
                    druckrahmen.Left, pzentral.Bottom + legendeVSpace, druckrahmen.Width, 0);
            patientfreitext.Height = druckrahmen.Bottom - patientfreitext.Y;

            rec.Y = patientfreitext.Y;
            if (pRec.Is_EuroBio) rec.Y -= 20;
            rec.X = patientfreitext.Left;
            rec.Width = patientfreitext.Width;
            rec.Height = (int)(1.5 * hoehekurz);
            if (pRec.Is_EuroBio)
            {
                patientfreitext.Y = pzentral.Bottom - 30;
                patientfreitext.Height -= 30;
            }
            // Without a comment the fallback text Printtext[7] is printed, except when
            // printSimpleReport is 2.
            if (string.IsNullOrEmpty(pRec.Comment.Text))
            {
                if (printSimpleReport != 2)
                    pg.DrawString(Ini.m_Printtext[7], pgrossfont, BlackBrush, rec, Linksbuendig);
            } else
            {
                int lines = pRec.Comment.Lines.GetLength(0);
                // When the comment lines don't fit at normal row height, the row height, the font
                // and the row step are scaled down by the same factor.
                // pgrossfont is replaced by a new Font and stays smaller for later pages.
                double factor = 1;
                // The test uses integer division. Example: box height 300, row height 28, 20
                // lines: 300 / 20 = 15 is below 28, so factor is 0.536, row height becomes 15 and
                // rows advance by factor * hoehekurz.
                if (patientfreitext.Height / lines < rec.Height)
                {
                    factor = (patientfreitext.Height / (double)lines) / rec.Height;
                    rec.Height = (int)(rec.Height * factor);
                    pgrossfont = new Font(pstdfont.FontFamily, (float)(pgrossfont.Size * factor));
                }
                for (int i = 0; i < lines; i++)
                {
                    pg.DrawString(pRec.Comment.Lines[i], pgrossfont, BlackBrush, rec, LinksObenbuendig);
                    rec.Y += (int)(factor * hoehekurz);
                }
            }
            pg.DrawRectangle(BlackPen, patientfreitext);
            yUnterBefundGraph = rec.Bottom;
            // The default layout puts the sign-off text in the right third of the comment box,
            // three row heights above its bottom, and the doctor's name in brackets one row lower
            // when set.
            if (!pRec.Is_EuroBio)
            {
                rec.Y = patientfreitext.Bottom - 3 * (int)hoehekurz;
                rec.Height = (int)(1.5 * hoehekurz);
                rec.X = (patientfreitext.Left + 2 * patientfreitext.Right) / 3;
                rec.Width = patientfreitext.Right - rec.Left;
                pg.DrawString(Ini.m_Printtext[4], pstdfont, BlackBrush, rec, Linksbuendig);
                yUnterBefundGraph = rec.Bottom;
                if (!string.IsNullOrEmpty(Ini.m_Arzt))
                {
                    rec.Y = patientfreitext.Bottom - 2 * (int)hoehekurz;
                    rec.Height = (int)hoehekurz;
                    pg.DrawString("( " + Ini.m_Arzt + " )", pstdfont, BlackBrush, rec, Zentriert);
                }
            }
        }
    }
}
