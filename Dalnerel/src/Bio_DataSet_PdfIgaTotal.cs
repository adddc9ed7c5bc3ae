/*
 * Draws one page section of an IgA result printout onto a PdfSharp XGraphics surface in a single
 * pass. The section is a table with one row per kit strip from index 8 upward, showing the
 * allergen name, a class 0 to 4, the measured value and a horizontal bar on a logarithmic scale
 * from 0.3 to 100. Below the table sit a class legend box and a comment box that fills down to the
 * bottom of druckrahmen. All positions are derived from ergebnisrahmen, druckrahmen and the
 * per-millimetre units mmhoehe and mmbreite, and one reused XRect, leftrahmen, carries the
 * vertical cursor from block to block, so the blocks must run in this order.
 */
using PdfSharp.Drawing;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Drawing.Printing;
using PdfSharp;


namespace Dalnerel
{
    public partial class Bio_DataSet
    {
        /// <summary>
        /// Methode zum Drucken des kompletten IgA-Testergebnisses
        /// </summary>
        /// <param name="aktchip">Der entsprechende Chip</param>
        /// <param name="pg">Der aktuelle Graphics-Bereich</param>
        /// <param name="ergebnisrahmen">Der Rahmen, in dem das Ergebnis stehen wird</param>
        /// <param name="druckrahmen">Der maximale Rahmen, der genutzt werden darf</param>
        private void PDFPrintSchleifeIGATotal(Bio_Chip aktchip, XGraphics pg, XRect ergebnisrahmen, XRect druckrahmen)
        {
            // A negative TestKit means no kit configuration is looked up: no allergen names are
            // printed, the row count falls back to 33, and every row is treated as having no
            // class.
            int testkit = aktchip.TestKit;
            string kurzbezeichnung = string.Empty;
            if (testkit >= 0)
                kurzbezeichnung = Bio_Frame.Ini.m_Kits[testkit].Bezeichnung.Substring(0, 3);
            double zeilenhoehe = 4.8 * mmhoehe;    // Streifenhöhe bestimmen
            double IgAnormal = 0.3;
            double IgAlow = 0.15;
            // Column layout, traced with Left 40, mmbreite 3 and druckrahmen from 40 to 560:
            // allergenx 46 and mitte 300. messwertx starts at (600+46)/3 = 215 and mittelx is
            // (430+300)/3 = 243. messwertx is then pushed left to 243 - 5*28/4 = 208, which widens
            // the class column to 1.25 times its first size.
            int allergenx = (int)(ergebnisrahmen.Left + (int)(2 * mmbreite));
            int mitte = (int)((druckrahmen.Left + druckrahmen.Right) / 2);
            int messwertx = (2 * mitte + allergenx) / 3;
            int mittelx = (2 * messwertx + mitte) / 3;
            messwertx = mittelx - 5 * (mittelx - messwertx) / 4;

            XRect leftrahmen;

            // Header: Allergen | Messwert | IgA kU/l
            leftrahmen = new XRect();  // Links
            // First header row. The heading is drawn into a box of twice the row height so that it
            // spans both header rows, and the height is halved again afterwards because later rows
            // build on this one.
            leftrahmen.Y = ergebnisrahmen.Top + 1;
            leftrahmen.Height = (int)(5 * mmhoehe);
            leftrahmen.X = allergenx;
            leftrahmen.Width = messwertx - ergebnisrahmen.Left;
            leftrahmen.Height *= 2;
            pg.DrawString(Bio_Frame.Ini.m_Formtext[19], pfettfont, XBrushes.Black, leftrahmen, Linksbuendig);   // "Allergen"
            leftrahmen.Height /= 2;
            //Logo
            try
            {
                // The logo is fitted into a 25 by 25 box just left of the value column. A
                // wider-than-square image keeps its width and has its height reduced to width /
                // ratio. Any exception while loading or drawing is swallowed, so a missing logo
                // never stops the printout.
                Bitmap img = new Bitmap(Dalnerel.Properties.Resources.Logo_autoimmune);
                XRect rect = leftrahmen;
                rect.X = messwertx - 25 - 20;
                rect.Y = rect.Y + 2;
                rect.Height = 25;
                rect.Width = 25;

                double logoratio = ((double)(img.Width)) / ((double)img.Height);

                if ((rect.Width / rect.Height) < logoratio)
                {
                    rect.Height = (int)(rect.Width / logoratio);
                }
                if (!aktchip.Is_EuroBio) pg.DrawImage(XBild(img), rect);
                img.Dispose();
            }
            catch { }


            XBrush grau = XPinsel(new SolidBrush(Color.LightGray));

            // Grey fill behind the value and bar columns of the first header row, drawn before the
            // text so the text stays on top.
            pg.DrawRectangle(grau, messwertx, ergebnisrahmen.Top, ergebnisrahmen.Right - messwertx, leftrahmen.Height + 2);
            leftrahmen.X = messwertx;
            leftrahmen.Width = mittelx - messwertx + 40;
            pg.DrawString(Bio_Frame.Ini.m_Formtext[20], pfettfont, XBrushes.Black, leftrahmen, LinksObenbuendig);  // "Messwert"

            int balkenbereich = (int)(ergebnisrahmen.Right - mitte);
            // Class boundaries on the same log scale as the bars: x = mitte + balkenbereich *
            // log10(v/0.3) / log10(100/0.3). Because 0.30 equals IgAnormal, allergenx0 always
            // lands on mitte itself.
            int allergenx0 = mitte + (int)(balkenbereich * Math.Log10(0.30 / IgAnormal) / (Math.Log10(100 / IgAnormal)));
            // With balkenbereich 260, the divisor log10(333.3) is about 2.523, so the boundaries
            // fall at mitte + 43 (0.8), mitte + 121 (4.5) and mitte + 156 (10).
            int allergenx1 = mitte + (int)(balkenbereich * Math.Log10(0.80 / IgAnormal) / (Math.Log10(100 / IgAnormal)));
            int allergenx2 = mitte + (int)(balkenbereich * Math.Log10(4.50 / IgAnormal) / (Math.Log10(100 / IgAnormal)));
            int allergenx3 = mitte + (int)(balkenbereich * Math.Log10(10 / IgAnormal) / (Math.Log10(100 / IgAnormal)));
            // These thresholds match the boundaries drawn above, so the class assigned to a value
            // and the header band that its bar ends in agree.
            double x1 = 0.3, x2 = 0.8, x3 = 4.5, x4 = 10.0;

            // The class numbers 1 to 4 are centred between neighbouring boundaries, each box
            // starting one millimetre right of its left boundary. Class 4 runs to the right edge
            // of the table.
            leftrahmen.X = allergenx0 + (int)mmbreite;
            leftrahmen.Width = allergenx1 - leftrahmen.Left;
            pg.DrawString("1", pkleinfettfont, XBrushes.Black, leftrahmen, Zentriert);
            leftrahmen.X = allergenx1 + (int)mmbreite;
            leftrahmen.Width = allergenx2 - leftrahmen.Left;
            pg.DrawString("2", pkleinfettfont, XBrushes.Black, leftrahmen, Zentriert);
            leftrahmen.X = allergenx2 + (int)mmbreite;
            leftrahmen.Width = allergenx3 - leftrahmen.Left;
            pg.DrawString("3", pkleinfettfont, XBrushes.Black, leftrahmen, Zentriert);
            leftrahmen.X = allergenx3 + (int)mmbreite;
            leftrahmen.Width = ergebnisrahmen.Right - leftrahmen.Left;
            pg.DrawString("4", pkleinfettfont, XBrushes.Black, leftrahmen, Zentriert);
            // Second header row: the unit label over the value column and the scale labels under
            // the class boundaries.
            leftrahmen.Y += (int)zeilenhoehe + (int)mmhoehe;
            leftrahmen.Height = (int)(5 * mmhoehe);
            leftrahmen.X = mittelx;
            leftrahmen.Width = mitte - mittelx;
            pg.DrawString("IgA [kU/l]", pfettfont, XBrushes.Black, leftrahmen, Zentriert);
            leftrahmen.X = mitte + (int)mmbreite;
            leftrahmen.Width = ergebnisrahmen.Right - leftrahmen.Left;
            // hoeheliniemitte is the top of the second header row. It is the y where vertical
            // lines of the upper header stop, and where a line from mittelx to the right edge
            // separates the class numbers from the scale.
            int hoeheliniemitte = (int)leftrahmen.Top - 1;
            pg.DrawRectangle(grau, messwertx, hoeheliniemitte, mittelx - messwertx, leftrahmen.Bottom - hoeheliniemitte);
            pg.DrawLine(Stift, mittelx, hoeheliniemitte, ergebnisrahmen.Right, hoeheliniemitte);
            leftrahmen.Y += 1 * mmhoehe;
            leftrahmen.Height -= mmhoehe;
            // Each scale label starts a little left of its boundary, by a wider offset for the
            // four-character "10.0", so the label sits roughly over the line. "100" reuses the
            // same box right-aligned and therefore ends at the right edge of the table.
            leftrahmen.X = allergenx0 - (int)(2.2 * mmbreite);
            leftrahmen.Width = ergebnisrahmen.Right - leftrahmen.Left;
            pg.DrawString("0.3", pkleinfont, XBrushes.Black, leftrahmen, Linksbuendig);
            leftrahmen.X = allergenx1 - (int)(2.2 * mmbreite);
            leftrahmen.Width = ergebnisrahmen.Right - leftrahmen.Left;
            pg.DrawString("0.8", pkleinfont, XBrushes.Black, leftrahmen, Linksbuendig);
            leftrahmen.X = allergenx2 - (int)(2.1 * mmbreite);
            leftrahmen.Width = ergebnisrahmen.Right - leftrahmen.Left;
            pg.DrawString("4.5", pkleinfont, XBrushes.Black, leftrahmen, Linksbuendig);
            leftrahmen.X = allergenx3 - (int)(3.6 * mmbreite);
            leftrahmen.Width = ergebnisrahmen.Right - leftrahmen.Left;
            pg.DrawString("10.0", pkleinfont, XBrushes.Black, leftrahmen, Linksbuendig);
            pg.DrawString("100", pkleinfont, XBrushes.Black, leftrahmen, Rechtsbuendig);
            leftrahmen.Y -= mmhoehe;
            leftrahmen.Height += mmhoehe;

            // Two horizontal lines half a millimetre apart close the header. holdheallergie
            // remembers the lower one as the top of the data rows.
            int hoeheallergie = (int)leftrahmen.Bottom; // Hier Line über alle Streifen ziehen
            pg.DrawLine(Stift, ergebnisrahmen.Left, leftrahmen.Bottom, ergebnisrahmen.Right, leftrahmen.Bottom);
            leftrahmen.Height += (int)(0.5 * mmhoehe);
            hoeheallergie += (int)(0.5 * mmhoehe);

            pg.DrawLine(Stift, ergebnisrahmen.Left, hoeheallergie, ergebnisrahmen.Right, hoeheallergie);
            int holdheallergie = hoeheallergie;
            int holdbottom = (int)leftrahmen.Bottom;

            // Rows start at strip index 8 in both loops below, so strips 0 to 7 never appear in
            // this table. Both loops must use the same range, or names and values would not line
            // up.
            int azahl = 33;
            if (testkit >= 0) azahl = Bio_Frame.Ini.m_Kits[testkit].Streifenzahl;

            
            for (int gennr = 8; gennr < azahl; gennr++)  // Allergienamen listen
            {
                // Each row starts one point below the bottom of the previous box. The first pass
                // lists only the names so that the total table height is known before the grid
                // lines are drawn.
                leftrahmen.Y = leftrahmen.Bottom + 1;
                leftrahmen.Height = (int)(zeilenhoehe);
                leftrahmen.X = allergenx;
                leftrahmen.Width = ergebnisrahmen.Right - allergenx;
                string aktallergen = string.Empty;
                if (testkit >= 0)
                {
                    aktallergen = Bio_Frame.Ini.m_Kits[testkit].Allergen[gennr];
                    // The marker is stripped for display here. The second loop uses the same
                    // marker to decide that the row has no class.
                    aktallergen = aktallergen.Replace("#tiga#", "");
                    pg.DrawString(aktallergen, pstdfont, XBrushes.Black, leftrahmen, Linksbuendig);
                }
            }
            // XRect is a value type, so this only extends the local copy of the table frame, down
            // to the last name row. The caller's rectangle is unchanged.
            ergebnisrahmen.Height = leftrahmen.Bottom - ergebnisrahmen.Top;

            // The grid is drawn after the names: the outer frame, the column separators, and the
            // vertical lines at mitte and the class boundaries. The latter are split into two
            // pieces so that they skip the second header row with its scale labels.
            pg.DrawRectangle(grau, messwertx, hoeheallergie, mittelx - messwertx, ergebnisrahmen.Bottom - hoeheallergie);
            pg.DrawLine(Stift, ergebnisrahmen.Left, ergebnisrahmen.Top, ergebnisrahmen.Left, ergebnisrahmen.Bottom);
            pg.DrawLine(Stift, ergebnisrahmen.Left, ergebnisrahmen.Bottom, ergebnisrahmen.Right, ergebnisrahmen.Bottom);
            pg.DrawLine(Stift, ergebnisrahmen.Left, ergebnisrahmen.Top, ergebnisrahmen.Right, ergebnisrahmen.Top);
            pg.DrawLine(Stift, ergebnisrahmen.Right, ergebnisrahmen.Top, ergebnisrahmen.Right, ergebnisrahmen.Bottom);
            pg.DrawLine(Stift, messwertx, ergebnisrahmen.Top, messwertx, ergebnisrahmen.Bottom);
            pg.DrawLine(Stift, mittelx, hoeheliniemitte, mittelx, ergebnisrahmen.Bottom);
            pg.DrawLine(Stift, mitte, ergebnisrahmen.Top, mitte, hoeheliniemitte);
            pg.DrawLine(Stift, mitte, holdheallergie, mitte, ergebnisrahmen.Bottom);

            pg.DrawLine(Stift, allergenx0, ergebnisrahmen.Top, allergenx0, hoeheliniemitte);
            pg.DrawLine(Stift, allergenx0, holdheallergie, allergenx0, ergebnisrahmen.Bottom);
            pg.DrawLine(Stift, allergenx1, ergebnisrahmen.Top, allergenx1, hoeheliniemitte);
            pg.DrawLine(Stift, allergenx1, holdheallergie, allergenx1, ergebnisrahmen.Bottom);
            pg.DrawLine(Stift, allergenx2, ergebnisrahmen.Top, allergenx2, hoeheliniemitte);
            pg.DrawLine(Stift, allergenx2, holdheallergie, allergenx2, ergebnisrahmen.Bottom);
            pg.DrawLine(Stift, allergenx3, ergebnisrahmen.Top, allergenx3, hoeheliniemitte);
            pg.DrawLine(Stift, allergenx3, holdheallergie, allergenx3, ergebnisrahmen.Bottom);

            // Hier die Messergebnisse eintragen
            leftrahmen.Y = holdheallergie - (int)zeilenhoehe;	// Eine pseudo-Zeile haben wir ja noch...
            // The cursor restarts one row height above the header line. The first iteration's
            // Bottom + 1 then places the first value row exactly where the first name row was
            // placed.
            string s = string.Empty;
            leftrahmen.Height = (int)(zeilenhoehe);
            for (int gennr = 8; gennr < azahl; gennr++)  // Allergie-Mittelwert-Listen
            {
                leftrahmen.Y = leftrahmen.Bottom + 1;
                leftrahmen.Height = (int)zeilenhoehe;
                leftrahmen.X = messwertx;
                leftrahmen.Width = mittelx - messwertx;
                double wert = aktchip.GetUwert(gennr);
                string wertdok = "0";
                Color farbe = Color.DarkRed;
                double faktor = 0;

                // The checks run in ascending order and each later one overwrites the earlier
                // result, so the highest threshold reached wins. For example, 0.8 gives class 2
                // because the comparison is >=, and anything under 0.3 stays class 0 with faktor
                // 0.
                if (wert >= x1)
                {
                    wertdok = "1";
                    faktor = 0.1;
                }
                if (wert >= x2)
                {
                    wertdok = "2";
                    faktor = 0.2;
                }
                if (wert >= x3)
                {
                    wertdok = "3";
                    faktor = 0.3;
                }
                if (wert >= x4)
                {
                    wertdok = "4";
                    faktor = 0.5;
                }
                // The bar colour moves from a pale 240 grey toward the dark red base in proportion
                // to faktor. Class 0 gives (240,240,240), while class 4 with faktor 0.5 gives
                // (240-58, 240-128, 240-127) = (182,112,113). Math.Max keeps every channel at
                // least 1.
                farbe = Color.FromArgb(Math.Max(1, 240 - (int)((255 - farbe.R) * faktor)),
                Math.Max(1, 240 - (int)((256 - farbe.G) * faktor)),
                Math.Max(1, 240 - (int)((255 - farbe.B) * faktor)));
                SolidBrush balkenpinsel = new SolidBrush(farbe);
                string aktallergen = string.Empty;
                if (testkit >= 0) aktallergen = Bio_Frame.Ini.m_Kits[testkit].Allergen[gennr];

                // A row has no class when the kit entry is empty or contains the marker in any
                // case. Such rows get no class digit and no bar. Instead the value cell is shaded
                // red below 0.5 and silver below 0.8, with the number drawn on top afterwards.
                bool ohneKlasse = string.IsNullOrEmpty(aktallergen) || aktallergen.ToLower().IndexOf("#tiga#") >= 0;
                aktallergen = aktallergen.Replace("#tiga#", "");
                if (!ohneKlasse)
                    pg.DrawString(wertdok, pstdfont, XBrushes.Black, leftrahmen, Zentriert);
                leftrahmen.X = mittelx;
                leftrahmen.Width = mitte - mittelx;
                if (ohneKlasse)
                {
                    XRect bereich = new XRect();
                    bereich.X = leftrahmen.X + 1;
                    bereich.Y = leftrahmen.Y - 1;
                    bereich.Width = leftrahmen.Width - 2;
                    bereich.Height = leftrahmen.Height - 0;
                    if (wert < 0.5)
                        pg.DrawRectangle(XBrushes.Red, bereich);
                    else if (wert < 0.8)
                        pg.DrawRectangle(XBrushes.Silver, bereich);
                }
                // Value formatting: above 100 it shows ">100". Above 10 it shows a whole number
                // rounded up from .6, so 23.7 gives 24. Above 1 it has one decimal, below 0.15 it
                // shows "<0.15", and otherwise it has two decimals, so 0.456 gives "0.46". Each
                // case right-aligns the text in the left three fifths of the cell.
                if (wert > 100.0)
                {
                    s = ">100 ";
                    leftrahmen.Width = 3 * leftrahmen.Width / 5;
                    pg.DrawString(s, pstdfont, XBrushes.Black, leftrahmen, Rechtsbuendig);
                }
                else if (wert > 10)
                {
                    s = string.Format("{0:D}", (int)(wert + 0.4));
                    leftrahmen.Width = 3 * leftrahmen.Width / 5;
                    pg.DrawString(s, pstdfont, XBrushes.Black, leftrahmen, Rechtsbuendig);
                }
                else
                {
                    if (wert > 1.0)
                        s = string.Format("{0:F1}", wert);
                    else if (wert < IgAlow)
                        s = "<" + IgAlow.ToString("0.00");
                    else
                        s = string.Format("{0:F2}", wert);
                    // The formats above follow the current culture and may produce a comma. Every
                    // string in this branch contains a separator, so the split always succeeds and
                    // the separator is rewritten to a point.
                    int trennstelle = s.IndexOf('.');
                    if (trennstelle < 0) trennstelle = s.IndexOf(',');
                    string vorkomma = s.Substring(0, trennstelle);
                    s = vorkomma + "." + s.Substring(trennstelle + 1);
                    leftrahmen.Width = 3 * leftrahmen.Width / 5;
                    pg.DrawString(s, pstdfont, XBrushes.Black, leftrahmen, Rechtsbuendig);
                }

                // Row separators run only from the left edge to mitte, so the bar area stays open.
                // There is no separator after the last row, because the bottom frame line is
                // already there.
                if (gennr != (azahl - 1))
                    pg.DrawLine(Stift, ergebnisrahmen.Left, leftrahmen.Bottom - (int)(0.5 * mmhoehe), mitte, leftrahmen.Bottom - (int)(0.5 * mmhoehe));
                if (!ohneKlasse)
                {
                    // Nun zum Graphen!
                    if (wert > 100.0) wert = 100.0;	// s.o.
                    if (wert < IgAnormal) wert = IgAnormal;
                    wert = Math.Log10(wert / IgAnormal);
                    XRect xrect = leftrahmen;
                    xrect.Y += (int)(0.5 * mmhoehe);
                    // Each bar starts at mitte, and its width is balkenbereich scaled by
                    // log10(wert/0.3)/log10(100/0.3), so 0.3 gives zero width and 100 fills the
                    // whole span to ergebnisrahmen.Right. For example, wert 3.0 gives
                    // log10(10)/log10(333.3), about 0.40 of the span.
                    xrect.Height -= (int)(2 * mmhoehe);
                    xrect.X = mitte;
                    xrect.Width = (int)(balkenbereich * wert / Math.Log10(100 / IgAnormal));
                    if (wert > 0)
                    {
                        pg.DrawRectangle(XPinsel(balkenpinsel), xrect);
                        // The outline is drawn twice with a one-point offset, which gives the bar
                        // a thicker lower-right edge.
                        pg.DrawRectangle(Stift, xrect);
                        xrect.Y++;
                        xrect.X++;
                        pg.DrawRectangle(Stift, xrect);
                    }
                }
                balkenpinsel.Dispose();
            }

            // Legend box: 20 points below the table and 70 points high, split into four rows of
            // 17.5. The grey header row holds two mirrored halves, classes 0 to 2 on the left and
            // classes 3 and 4 on the right.
            double spalthoehe = 20.0;
            double ergebnisUnten = ergebnisrahmen.Bottom;
            XRect erklaerung = new XRect(druckrahmen.Left, ergebnisUnten + spalthoehe, druckrahmen.Width, 70.0);
            double erklaerungmitte = (druckrahmen.Left + druckrahmen.Right) / 2;
            leftrahmen.X = erklaerung.Left;
            leftrahmen.Width = erklaerung.Width / 2;

            // Within each half the class column ends at 18% of the half width and the range column
            // at 44%. The description fills the rest. The right-half columns are the left ones
            // shifted by half the width.
            int erklaerungx1 = (int)(erklaerung.Left + (int)(erklaerung.Width / 2 * 0.18));
            int erklaerungx2 = (int)(erklaerung.Left + (int)(erklaerung.Width / 2 * 0.44));
            int erklaerungx3 = erklaerungx1 + (int)(erklaerung.Width / 2);
            int erklaerungx4 = erklaerungx2 + (int)(erklaerung.Width / 2);
            pg.DrawRectangle(grau, erklaerung.Left, erklaerung.Top, erklaerung.Width, erklaerung.Height / 4);
            pg.DrawRectangle(Stift, erklaerung);

            pg.DrawLine(Stift_duenn, erklaerungx1, erklaerung.Top, erklaerungx1, erklaerung.Bottom);
            pg.DrawLine(Stift_duenn, erklaerungx2, erklaerung.Top, erklaerungx2, erklaerung.Bottom);
            pg.DrawLine(Stift_duenn, erklaerungx3, erklaerung.Top, erklaerungx3, erklaerung.Bottom);
            pg.DrawLine(Stift_duenn, erklaerungx4, erklaerung.Top, erklaerungx4, erklaerung.Bottom);
            pg.DrawLine(Stift_duenn, erklaerungmitte, erklaerung.Top, erklaerungmitte, erklaerung.Bottom);

            leftrahmen.Y = erklaerung.Top;
            leftrahmen.Height = erklaerung.Height / 4;
            leftrahmen.X = erklaerung.Left;
            leftrahmen.Width = erklaerungx1 - leftrahmen.Left;
            pg.DrawString(Bio_Frame.Ini.m_Formtext[20], perklfettfont, XBrushes.Black, leftrahmen, Zentriert);
            leftrahmen.X = erklaerungx1;
            leftrahmen.Width = erklaerungx2 - leftrahmen.Left;
            // The unit in the legend header depends only on the kit number. 30 and 33 give IgA,
            // 9999 gives IgM, and every other kit, including -1, gives IgG, even though the table
            // itself is labelled IgA.
            if (aktchip.TestKit == 30 || aktchip.TestKit == 33)
                pg.DrawString(Bio_Frame.Ini.m_Printtext[2] + " IgA [kU/l]", perklfettfont, XBrushes.Black, leftrahmen, Zentriert);
            else if (aktchip.TestKit == 9999)
                pg.DrawString(Bio_Frame.Ini.m_Printtext[2] + " IgM [kU/l]", perklfettfont, XBrushes.Black, leftrahmen, Zentriert);
            else
                pg.DrawString(Bio_Frame.Ini.m_Printtext[2] + " IgG [kU/l]", perklfettfont, XBrushes.Black, leftrahmen, Zentriert);
            leftrahmen.X = erklaerungx2 + 2;
            leftrahmen.Y += 2;
            leftrahmen.Width = erklaerungmitte - erklaerungx2;
            pg.DrawString(Bio_Frame.Ini.m_Printtext[3], perklfettfont, XBrushes.Black, leftrahmen, Linksbuendig);
            leftrahmen.Y -= 2;
            leftrahmen.X = erklaerungmitte;
            leftrahmen.Width = erklaerungx3 - leftrahmen.Left;
            pg.DrawString(Bio_Frame.Ini.m_Formtext[20], perklfettfont, XBrushes.Black, leftrahmen, Zentriert);
            leftrahmen.X = erklaerungx3;
            leftrahmen.Width = erklaerungx4 - leftrahmen.Left;
            if (aktchip.TestKit == 30 || aktchip.TestKit == 33)
                pg.DrawString(Bio_Frame.Ini.m_Printtext[2] + " IgA [kU/l]", perklfettfont, XBrushes.Black, leftrahmen, Zentriert);
            else if (aktchip.TestKit == 9999)
                pg.DrawString(Bio_Frame.Ini.m_Printtext[2] + " IgM [kU/l]", perklfettfont, XBrushes.Black, leftrahmen, Zentriert);
            else
                pg.DrawString(Bio_Frame.Ini.m_Printtext[2] + " IgG [kU/l]", perklfettfont, XBrushes.Black, leftrahmen, Zentriert);
            leftrahmen.X = erklaerungx4 + 2;
            leftrahmen.Y += 2;
            leftrahmen.Width = erklaerung.Right - erklaerungx4;
            pg.DrawString(Bio_Frame.Ini.m_Printtext[3], perklfettfont, XBrushes.Black, leftrahmen, Linksbuendig);
            leftrahmen.Y -= 2;

            // Before moving down, each pass draws a line under the row that leftrahmen currently
            // marks. That gives the lines under the header row and under rows 1 and 2. The right
            // half shares these rows, so its loop draws no lines of its own.
            for (int i = 0; i < 3; i++)
            {
                pg.DrawLine(Stift_duenn, erklaerung.Left, leftrahmen.Bottom, erklaerung.Right, leftrahmen.Bottom);
                leftrahmen.Y = erklaerung.Top + (i + 1) * erklaerung.Height / 4;
                leftrahmen.X = erklaerung.Left;
                leftrahmen.Width = erklaerungx1 - leftrahmen.Left;
                pg.DrawString(string.Format("{0:D}", i), perklfont, XBrushes.Black, leftrahmen, Zentriert);
                leftrahmen.X = erklaerungx1;
                leftrahmen.Width = erklaerungx2 - erklaerungx1;

                if (i == 0)
                    pg.DrawString("<0.30", perklfont, XBrushes.Black, leftrahmen, Zentriert);
                else if (i == 1)
                    pg.DrawString("0.30 - <0.80", perklfont, XBrushes.Black, leftrahmen, Zentriert);
                else if (i == 2)
                    pg.DrawString("0.80 - <4.50", perklfont, XBrushes.Black, leftrahmen, Zentriert);

                leftrahmen.X = erklaerungx2 + 2;
                leftrahmen.Width = erklaerungmitte - erklaerungx2;
                leftrahmen.Y += 2;
                // Descriptions longer than 38 characters are cut to 38, so that the text stays
                // inside its column of the legend.
                if (Bio_Frame.Ini.m_ErklaertextAutoimmun[i].Length > 38)
                    pg.DrawString(Bio_Frame.Ini.m_ErklaertextAutoimmun[i].Substring(0, 38), perklfont, XBrushes.Black, leftrahmen, Linksbuendig);
                else
                    pg.DrawString(Bio_Frame.Ini.m_ErklaertextAutoimmun[i], perklfont, XBrushes.Black, leftrahmen, Linksbuendig);
                leftrahmen.Y -= 2;
            }
            for (int i = 3; i < 5; i++)
            {
                // Classes 3 and 4 reuse legend rows 1 and 2 in the right half, hence the offset i
                // - 2.
                leftrahmen.Y = erklaerung.Top + (i - 2) * erklaerung.Height / 4;
                leftrahmen.X = erklaerungmitte;
                leftrahmen.Width = erklaerungx3 - leftrahmen.Left;
                pg.DrawString(string.Format("{0:D}", i), perklfont, XBrushes.Black, leftrahmen, Zentriert);
                leftrahmen.X = erklaerungx3;
                leftrahmen.Width = erklaerungx4 - erklaerungx3;

                if (i == 3)
                    pg.DrawString("4.50 - <10", perklfont, XBrushes.Black, leftrahmen, Zentriert);
                else
                    pg.DrawString(" >= 10", perklfont, XBrushes.Black, leftrahmen, Zentriert);

                leftrahmen.X = erklaerungx4 + 2;
                leftrahmen.Width = erklaerung.Right - erklaerungx4;
                leftrahmen.Y += 2;
                if (Bio_Frame.Ini.m_ErklaertextAutoimmun[i].Length > 38)
                    pg.DrawString(Bio_Frame.Ini.m_ErklaertextAutoimmun[i].Substring(0, 38), perklfont, XBrushes.Black, leftrahmen, Linksbuendig);
                else
                    pg.DrawString(Bio_Frame.Ini.m_ErklaertextAutoimmun[i], perklfont, XBrushes.Black, leftrahmen, Linksbuendig);
                leftrahmen.Y -= 2;
            }

            // The comment box runs from 20 points below the legend down to the bottom of
            // druckrahmen. It takes whatever space the table and legend leave.
            XRect bemerkung = new XRect(druckrahmen.Left, erklaerung.Bottom + spalthoehe, druckrahmen.Width, 0.0);
            bemerkung.Height = druckrahmen.Bottom - bemerkung.Y;


            leftrahmen.Y = bemerkung.Y;
            leftrahmen.X = bemerkung.Left;
            leftrahmen.Width = bemerkung.Width;
            // With no comment, the fallback text is drawn in a box that keeps the legend row
            // height of 17.5. A real comment gets the full box height and top-left alignment, so
            // that it can wrap over several lines.
            if (string.IsNullOrEmpty(aktchip.Comment.Text))
            {
                pg.DrawString(Bio_Frame.Ini.m_Printtext[7], pgrossfont, XBrushes.Black, leftrahmen, Linksbuendig);
            }
            else
            {
                leftrahmen.Height = bemerkung.Height;
                pg.DrawString(aktchip.Comment.Text, pgrossfont, XBrushes.Black, leftrahmen, LinksObenbuendig);
            }

            pg.DrawRectangle(Stift, bemerkung);

            // The footer is placed relative to the comment box bottom: the text sits three row
            // heights up in the right half, and the name in parentheses is centred in the last
            // row, printed only if one is configured.
            leftrahmen.Y = bemerkung.Bottom - 3 * (int)zeilenhoehe;
            leftrahmen.Height = (int)(1.5 * zeilenhoehe);
            leftrahmen.X = erklaerungmitte;
            leftrahmen.Width = bemerkung.Right - erklaerungmitte;
            pg.DrawString(Bio_Frame.Ini.m_Printtext[4], pstdfont, XBrushes.Black, leftrahmen, Linksbuendig);

            if (!string.IsNullOrEmpty(Bio_Frame.Ini.m_Arzt))
            {
                leftrahmen.Y = bemerkung.Bottom - (int)zeilenhoehe;
                leftrahmen.Height = (int)zeilenhoehe;
                pg.DrawString("( " + Bio_Frame.Ini.m_Arzt + " )", pstdfont, XBrushes.Black, leftrahmen, Zentriert);
            }

        }


    }
}
