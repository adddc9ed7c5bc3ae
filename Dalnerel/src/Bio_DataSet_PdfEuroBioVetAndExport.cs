/*
 * Draws one chip's allergy results onto a PDF page and starts the export commands. One layout has
 * six classes and a legend box below the table; the other is a compact four-class veterinary
 * layout on a log scale. Both read kit names, allergen labels and printed texts from Bio_Frame.Ini
 * and values from aktchip.GetUwert. They place elements by moving one XRect step by step, so each
 * position depends on the steps before it. The export methods ask for a target file or folder and
 * pass the path to the Datei_Export_* writers or Print_pdf; export errors are shown in a message
 * box.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Microsoft.CSharp.RuntimeBinder;

using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;


namespace Dalnerel
{
    public partial class Bio_DataSet
    {

        /// <summary>
        /// Draws the results table for aktchip into ergebnisrahmen: title row, class digits 0–6
        /// over seven columns, threshold labels, one row per allergen with class digit, value and a
        /// log-scaled bar, then the legend below. ergebnisrahmen is an XRect struct passed by
        /// value, so resizing it to the rows only affects this method.
        /// </summary>
        void PDFPrintSchleifeEuroBioClasse6(Bio_Chip aktchip, XGraphics pg,XRect ergebnisrahmen,XRect druckrahmen)
        {
            // A negative kit index means no kit; names and allergen labels are then skipped, and
            // the strip range keeps its defaults of 8 to 33.
            int tstk = aktchip.TestKit;
            string testkit = string.Empty;
            if (tstk >= 0)
            {
                // Takes the first three characters of the kit name; a name shorter than three
                // characters makes Substring throw.
                testkit = Bio_Frame.Ini.m_Kits[tstk].Bezeichnung.Substring(0, 3);
            }

            // Row height per allergen; Chip33 chips use 4 mm rows instead of 4.8 mm.
            double allergenHoehe = 4.8 * mmhoehe;
            if (aktchip.Is_Chip33)
            {
                allergenHoehe = 4 * mmhoehe;
            }
            // Column layout in integer page units. Example: left 50, mittelinie 300 gives linie0 =
            // 650/3 = 216, linie1 = 732/3 = 244, and then linie0 = 244 − 5·28/4 = 209, which
            // widens the class column from linie0 to linie1 by a quarter.
            int ergebnisrahmenLinks = (int)(ergebnisrahmen.Left + 2.0 * mmbreite);
            int mittelinie = (int)((druckrahmen.Left + druckrahmen.Right) / 2.0);
            int linie0 = (2 * mittelinie + ergebnisrahmenLinks) / 3;
            int linie1 = (2 * linie0 + mittelinie) / 3;
            linie0 = linie1 - 5 * (linie1 - linie0) / 4;
            int ikeKopfY;
            //header
            XRect textrahmen = new XRect();
            textrahmen.Y = ergebnisrahmen.Top + 1.0;
            textrahmen.Height = 5.0 * mmhoehe;
            textrahmen.X = ergebnisrahmenLinks;
            textrahmen.Width = linie0 - ergebnisrahmen.Left;
            // The title gets twice the height, and the height is halved again so the next row
            // measures from the normal height.
            textrahmen.Height *= 2.0;
            pg.DrawString(Bio_Frame.Ini.m_Formtext[12], pfettfont, XBrushes.Black, textrahmen, Linksbuendig);
            textrahmen.Height /= 2.0;

            //DRAW LOGO
            try
            {
                // Logo failures (resource or drawing) are caught and ignored, so the page is still
                // drawn without a logo.
                Bitmap logo = new Bitmap(Properties.Resources.Logo_allergy);
                XRect img_rec = textrahmen;
                // The logo goes into a 25×25 box that ends 20 units left of linie0.
                img_rec.X = linie0 - 25 - 20;
                img_rec.Y += 2;
                img_rec.Height = 25;
                img_rec.Width = 25;
                double ratio = (double)(logo.Width) / (double)(logo.Height);
                // Keeps the aspect ratio for wide images: a 200×100 logo (ratio 2) gets height
                // (int)(25/2) = 12 and keeps width 25.
                if (img_rec.Width / img_rec.Height < ratio)
                {
                    img_rec.Height = (int)(img_rec.Width / ratio);
                }
                if (!aktchip.Is_EuroBio) pg.DrawImage(XBild(logo), img_rec);
            }
            catch { }


            // Light grey fill shared by all shaded areas, including the legend header.
            XBrush lGray = XPinsel(new System.Drawing.SolidBrush(Color.LightGray));

            // Grey header band from linie0 to the right edge; EuroBio chips leave it unshaded,
            // like the logo.
            if (!aktchip.Is_EuroBio) pg.DrawRectangle(lGray, linie0, ergebnisrahmen.Top, ergebnisrahmen.Right - linie0, textrahmen.Height + 2.0);
            
            textrahmen.X = linie0 + 2;
            textrahmen.Width = linie1 - linie0 +40;
            pg.DrawString(Bio_Frame.Ini.m_Formtext[13], pfettfont, XBrushes.Black, textrahmen, LinksObenbuendig);

            //Wert-Spalten
            int balkenBereich = (int)ergebnisrahmen.Right - mittelinie;
            
            // The area from the centre line to the right edge is split into seven equal columns,
            // one per class 0–6. linie2..linie8 are their left edges.
            double werteSpaltenBreite = (ergebnisrahmen.Right - mittelinie) / 7;
            // Bars are clamped to the range 0.15 to 350 kU/l before drawing.
            int max = 350;
            double min = 0.15;

            int linie2 = mittelinie;
            int linie3 = mittelinie + (int)werteSpaltenBreite * 1;
            int linie4 = mittelinie + (int)(werteSpaltenBreite * 2);
            int linie5 = mittelinie + (int)(werteSpaltenBreite * 3);
            int linie6 = mittelinie + (int)(werteSpaltenBreite * 4);
            int linie7 = mittelinie + (int)(werteSpaltenBreite * 5);
            int linie8 = mittelinie + (int)(werteSpaltenBreite * 6);


            //LINE0
            textrahmen.X = linie2 + (int)mmbreite;
            textrahmen.Width = (int)werteSpaltenBreite;
            // Class digits go over the seven columns, shifted one millimetre right of each column
            // edge.
            pg.DrawString("0", pkleinfettfont, XBrushes.Black, textrahmen, Zentriert);
            //LINE1
            textrahmen.X = linie3 + (int)mmbreite;
            pg.DrawString("1", pkleinfettfont, XBrushes.Black, textrahmen, Zentriert);
            //LINE2
            textrahmen.X = linie4 + (int)mmbreite;
            pg.DrawString("2", pkleinfettfont, XBrushes.Black, textrahmen, Zentriert);
            //LINE3
            textrahmen.X = linie5 + (int)mmbreite;
            pg.DrawString("3", pkleinfettfont, XBrushes.Black, textrahmen, Zentriert);
            //LINE4
            textrahmen.X = linie6 + (int)mmbreite;
            pg.DrawString("4", pkleinfettfont, XBrushes.Black, textrahmen, Zentriert);
            //LINE5
            textrahmen.X = linie7 + (int)mmbreite;
            pg.DrawString("5", pkleinfettfont, XBrushes.Black, textrahmen, Zentriert);
            //LINE6
            textrahmen.X = linie8 + (int)mmbreite;
            pg.DrawString("6", pkleinfettfont, XBrushes.Black, textrahmen, Zentriert);


            //header 2
            textrahmen.Y += allergenHoehe + mmhoehe;
            textrahmen.Height = 5.0 * mmhoehe;
            textrahmen.X = linie1;
            textrahmen.Width = mittelinie - linie1;
            pg.DrawString("IgE [kU/l]", pfettfont, XBrushes.Black, textrahmen, Zentriert);
            
            textrahmen.X = mittelinie - (int)(2.2 * mmbreite);
            textrahmen.Width = ergebnisrahmen.Right - textrahmen.Left;
            // ikeKopfY divides the class-digit header from the threshold header; the vertical
            // column lines are drawn only above it and below the double line, so they do not cross
            // the threshold labels.
            ikeKopfY = (int)textrahmen.Top - 1;


            // Grey shading of the class column in the second header row, skipped for EuroBio
            // chips.
            if (!aktchip.Is_EuroBio) pg.DrawRectangle(lGray, linie0, ikeKopfY, linie1 - linie0, textrahmen.Bottom - ikeKopfY);
            
            pg.DrawLine(Stift, linie1, ikeKopfY, ergebnisrahmen.Right, ikeKopfY);


            // Threshold labels sit 2 mm lower. Each one is moved left by about 2 mm so its number
            // lands on the column edge. These values are the class limits used in the value loop.
            textrahmen.Y += 2.0 * mmhoehe;
            textrahmen.Height -= 2.0 * mmhoehe;
            pg.DrawString("0.15", pkleinfont, XBrushes.Black, textrahmen, Linksbuendig);

            textrahmen.X = linie3 - (int)(2.2 * mmbreite);
            textrahmen.Width = ergebnisrahmen.Right - textrahmen.Left;
            pg.DrawString("0.35", pkleinfont, XBrushes.Black, textrahmen, Linksbuendig);

            textrahmen.X = linie4 - (int)(2.2 * mmbreite);
            textrahmen.Width = ergebnisrahmen.Right - textrahmen.Left;
            pg.DrawString("0.70", pkleinfont, XBrushes.Black, textrahmen, Linksbuendig);

            textrahmen.X = linie5 - (int)(2.1 * mmbreite);
            textrahmen.Width = ergebnisrahmen.Right - textrahmen.Left;

            pg.DrawString("3.5", pkleinfont, XBrushes.Black, textrahmen, Linksbuendig);
            textrahmen.X = linie6 - (int)(2.6 * mmbreite);
            textrahmen.Width = ergebnisrahmen.Right - textrahmen.Left;

            pg.DrawString("17.5", pkleinfont, XBrushes.Black, textrahmen, Linksbuendig);
            textrahmen.X = linie7 - (int)(1.6 * mmbreite);
            textrahmen.Width = ergebnisrahmen.Right - textrahmen.Left;

            pg.DrawString("50", pkleinfont, XBrushes.Black, textrahmen, Linksbuendig);
            textrahmen.X = linie8 - (int)(2.0 * mmbreite);
            textrahmen.Width = ergebnisrahmen.Right - textrahmen.Left;

            pg.DrawString("100", pkleinfont, XBrushes.Black, textrahmen, Linksbuendig);


            //header-line vor wertfelder
            textrahmen.Y -= 2.0 * mmhoehe;
            textrahmen.Height += 2.0 * mmhoehe;
            int headerbezeichnungtop;
            headerbezeichnungtop = (int)textrahmen.Bottom; 
            pg.DrawLine(Stift, ergebnisrahmen.Left, headerbezeichnungtop, ergebnisrahmen.Right, headerbezeichnungtop);
            pg.DrawLine(Stift, ergebnisrahmen.Left, headerbezeichnungtop + (int)(0.5 * mmhoehe), ergebnisrahmen.Right, headerbezeichnungtop + (int)(0.5 * mmhoehe));
            // From here headerbezeichnungtop is the lower of the two lines and is where the data
            // rows start.
            headerbezeichnungtop += (int)(0.5 * mmhoehe);

            //Allergenspalte
            int iEndIndex = 33;
            if (tstk >= 0)
            {
                iEndIndex = Bio_Frame.Ini.m_Kits[tstk].Streifenzahl;
            }

            //Start - Allergenliste
            int iStartIndex = 8;

            if (tstk >= 0 && Bio_Frame.Ini.m_Kits[tstk].StreifenStart != 0)
            {
                iStartIndex = Bio_Frame.Ini.m_Kits[tstk].StreifenStart;
            }

            // Chip33 starts at strip 1 and drops the last two. Example: Streifenzahl 33 gives
            // strips 1..30, which is 30 rows.
            if (aktchip.Is_Chip33)
            {
                iStartIndex = 1;
                iEndIndex = iEndIndex - 2;
            }
         
            textrahmen.Height =  allergenHoehe;
            textrahmen.X = ergebnisrahmenLinks;
            textrahmen.Width = ergebnisrahmen.Right - ergebnisrahmenLinks;
            textrahmen.Y += 3;
            // Each row starts one unit below the previous one. Rows advance even without a kit, so
            // the table height depends only on the range.
            for (int i = iStartIndex; i < iEndIndex; i++)
            {
                textrahmen.Y = textrahmen.Bottom + 1.0;
                if (tstk >= 0) pg.DrawString(Bio_Frame.Ini.m_Kits[tstk].Allergen[i], pstdfont, XBrushes.Black, textrahmen, Linksbuendig);
            }
            // The frame height follows the last name row. If the range is empty, the height ends
            // at the header box.
            ergebnisrahmen.Height = textrahmen.Bottom - ergebnisrahmen.Top;
            if (!aktchip.Is_EuroBio)
            {
                pg.DrawRectangle(lGray, linie0, headerbezeichnungtop, linie1 - linie0, ergebnisrahmen.Bottom - headerbezeichnungtop);
            }
            // rahmen
            pg.DrawLine(Stift, ergebnisrahmen.Left, ergebnisrahmen.Top, ergebnisrahmen.Left, ergebnisrahmen.Bottom);
            pg.DrawLine(Stift, ergebnisrahmen.Left, ergebnisrahmen.Bottom, ergebnisrahmen.Right, ergebnisrahmen.Bottom);
            pg.DrawLine(Stift, ergebnisrahmen.Left, ergebnisrahmen.Top, ergebnisrahmen.Right, ergebnisrahmen.Top);

            //Senkrechte Linien
            pg.DrawLine(Stift, linie0, ergebnisrahmen.Top, linie0, ergebnisrahmen.Bottom);
            pg.DrawLine(Stift, linie1, ikeKopfY, linie1, ergebnisrahmen.Bottom);
            pg.DrawLine(Stift, mittelinie, ergebnisrahmen.Top, mittelinie, ikeKopfY);
            pg.DrawLine(Stift, mittelinie, headerbezeichnungtop, mittelinie, ergebnisrahmen.Bottom);

            pg.DrawLine(Stift, linie3, ergebnisrahmen.Top, linie3, ikeKopfY);
            pg.DrawLine(Stift, linie3, headerbezeichnungtop, linie3, ergebnisrahmen.Bottom);
            pg.DrawLine(Stift, linie4, ergebnisrahmen.Top, linie4, ikeKopfY);
            pg.DrawLine(Stift, linie4, headerbezeichnungtop, linie4, ergebnisrahmen.Bottom);
            pg.DrawLine(Stift, linie5, ergebnisrahmen.Top, linie5, ikeKopfY);
            pg.DrawLine(Stift, linie5, headerbezeichnungtop, linie5, ergebnisrahmen.Bottom);
            pg.DrawLine(Stift, linie6, ergebnisrahmen.Top, linie6, ikeKopfY);
            pg.DrawLine(Stift, linie6, headerbezeichnungtop, linie6, ergebnisrahmen.Bottom);
            pg.DrawLine(Stift, linie7, ergebnisrahmen.Top, linie7, ikeKopfY);
            pg.DrawLine(Stift, linie7, headerbezeichnungtop, linie7, ergebnisrahmen.Bottom);
            pg.DrawLine(Stift, linie8, ergebnisrahmen.Top, linie8, ikeKopfY);
            pg.DrawLine(Stift, linie8, headerbezeichnungtop, linie8, ergebnisrahmen.Bottom);
            pg.DrawLine(Stift, ergebnisrahmen.Right, ergebnisrahmen.Top, ergebnisrahmen.Right, ergebnisrahmen.Bottom);

            // Placing Y one row above headerbezeichnungtop lets the loop's first step put the
            // first value row just under the double line.
            textrahmen.Y = headerbezeichnungtop - allergenHoehe;

            string ustr = string.Empty;
            textrahmen.Height = allergenHoehe;

            //WERTE
            for (int i = iStartIndex; i < iEndIndex; i++)
            {
                textrahmen.Y = textrahmen.Bottom + 1;
                textrahmen.X = linie0;
                textrahmen.Width = linie1 - linie0;


                // Value in kU/l for strip i; it drives the class digit, the printed number and the
                // bar.
                double uwert = aktchip.GetUwert(i);

                //Evaluate Color range
                string evalNumber = "0";
                Color cLine;
                cLine = Color.FromArgb(254, 1, 1);//stronger color
                double colorRatio = 0.0;

                if (uwert >= 0.35)
                {
                    evalNumber = "1";
                    colorRatio = 1.0 / 10;
                }

                if (uwert >= 0.7)
                {
                    evalNumber = "2";
                    colorRatio = 2.0 / 10.0;
                }

                if (uwert >= 3.5)
                {
                    evalNumber = "3";
                    colorRatio = 3.0 / 10.0;
                }

                if (uwert >= 17.5)
                {
                    evalNumber = "4";
                    colorRatio = 5.0 / 10.0;
                }

                if (uwert >= 50.0)
                {
                    evalNumber = "5";
                    colorRatio = 7.0 / 10.0;
                }

                if (uwert >= 100.0)
                {
                    evalNumber = "6";
                    colorRatio = 9.5 / 10.0;
                }
                // Each channel is max(1, 240 − (255 − base)·ratio); G uses 256. From base
                // (254,1,1), class 0 gives (240,240,240), class 4 gives (240,113,113) and class 6
                // (ratio 0.95) gives (240,1,1) because of the floor of 1.
                cLine = Color.FromArgb(Math.Max(1, (240 - (int)((255 - cLine.R) * colorRatio))), Math.Max(1, (240 - (int)((256 - cLine.G) * colorRatio))), Math.Max(1, (240 - (int)((255 - cLine.B) * colorRatio))));
                Brush cBrush = new System.Drawing.SolidBrush(cLine);
                XBrush xBrush = XPinsel(cBrush);

                                               //Evaluate for ">100", "IgE", "CCD"
                ustr = string.Empty;
                if (tstk >= 0)
                {
                    ustr = Bio_Frame.Ini.m_Kits[tstk].Allergen[i];
                }
                // Rows with no label, or whose label contains "IgE" or "CCD", get no class digit
                // and no bar, but their value is still printed.
                bool ohneKlasse = (string.IsNullOrEmpty(ustr) || ustr.IndexOf("IgE") >= 0) || (ustr.IndexOf("CCD") >= 0);
         
                if (!ohneKlasse)
                {
                    pg.DrawString(evalNumber, pstdfont, XBrushes.Black, textrahmen, Zentriert);
                }
                textrahmen.X = linie1;
                textrahmen.Width = linie2 - linie1;
                // Values are printed in the left three fifths of the column. Above 100 the text is
                // ">100". From 10 to 100 the value becomes an integer after adding 0.4 and
                // truncating: 12.6 gives 13, 12.5 gives 12, and exactly 100 prints "100".
                if (uwert > 100)//Special >100
                {
                    ustr = ">100 ";
                    textrahmen.Width = 3 * textrahmen.Width / 5;
                    pg.DrawString(ustr, pstdfont, XBrushes.Black, textrahmen, Zentriert);
                }
                else if (uwert >= 10)
                {
                    ustr = string.Format("{0:D}", (int)(uwert + 0.4));
                    textrahmen.Width = 3 * textrahmen.Width / 5;
                    pg.DrawString(ustr, pstdfont, XBrushes.Black, textrahmen, Zentriert);
                }
                else
                {
                    if (uwert >= 1) ustr = string.Format("{0:F1}", uwert);
                    else if (uwert < 0.15) ustr = "<0.15";
                    else ustr = string.Format("{0:F2}", uwert);
                    
                    // All three formats contain a decimal separator. A comma from the current
                    // culture is replaced by a dot, so 1,5 prints as 1.5.
                    int idot = ustr.IndexOf('.');
                    if (idot < 0) idot = ustr.IndexOf(',');
                    string ustrL = ustr.Substring(0, idot);
                    ustr = ustrL + '.' + ustr.Substring(idot + 1);
                    textrahmen.Width = 3 * textrahmen.Width / 5;
                    pg.DrawString(ustr, pstdfont, XBrushes.Black, textrahmen, Zentriert);
                }
                
                //Leste Linien zeichnen
                if (i != iEndIndex - 1) pg.DrawLine(Stift, ergebnisrahmen.Left, textrahmen.Bottom - 0.5 * mmhoehe, mittelinie, textrahmen.Bottom - 0.5 * mmhoehe);
                
                //EuroBio Classes
                if (uwert > max) uwert = max;
                if (uwert < min) uwert = min;

                if (!ohneKlasse && uwert > 0.15)
                {
                    if (uwert > max) uwert = max;

                    XRect rect = textrahmen;
                    rect.Y += 0.5 * mmhoehe;
                    rect.Height -= 2.0 * mmhoehe;
                    rect.X = mittelinie;

                    // EuroBio mode makes each class band exactly one column wide and interpolates
                    // logarithmically inside the band. Example: 1.0 lies in band 2, giving 2 +
                    // log(1/0.7)/log 5 ≈ 2.22 columns. The clamp at 350 fills the seventh column
                    // completely.
                    if (aktchip.Is_EuroBio)
                    {
                        if (uwert < 0.35)
                            rect.Width = (int)(werteSpaltenBreite * Math.Log10(uwert / 0.15) / Math.Log10(35.0 / 15.0));
                        else if (uwert < 0.7)
                            rect.Width = (int)(werteSpaltenBreite * (1 + Math.Log10(uwert / 0.35) / Math.Log10(70.0 / 35.0)));
                        else if (uwert < 3.5)
                            rect.Width = (int)(werteSpaltenBreite * (2 + Math.Log10(uwert / 0.7) / Math.Log10(17.5 / 3.5)));
                        else if (uwert < 17.5)
                            rect.Width = (int)(werteSpaltenBreite * (3 + Math.Log10(uwert / 3.5) / Math.Log10(17.5 / 3.5)));
                        else if (uwert < 50.0)
                            rect.Width = (int)(werteSpaltenBreite * (4 + Math.Log10(uwert / 17.5) / Math.Log10(50.0 / 17.5)));
                        else if (uwert < 100.0)
                            rect.Width = (int)(werteSpaltenBreite * (5 + Math.Log10(uwert / 50.0) / Math.Log10(100.0 / 50.0)));
                        else
                            rect.Width = (int)(werteSpaltenBreite * (6 + Math.Log10(uwert / 100) / Math.Log10(max / 100.0)));
                    }
                    else
                    {
                        // Uses a single logarithmic scale from min to 100 across balkenBereich, so
                        // 100 kU/l and above reach the full width.
                        double xn = Math.Log10(Math.Min(uwert, 100.0) / min);
                        // Example: 1.0 kU/l gives log(1/0.15)/log(100/0.15) ≈ 0.824/2.824 ≈ 0.29
                        // of balkenBereich.
                        rect.Width = (int)(balkenBereich * xn / Math.Log10(100.0 / min));
                    }
                    // The bar is filled with the class colour and outlined. A second outline,
                    // moved one unit right and down, follows.
                    pg.DrawRectangle(xBrush, rect);
                    pg.DrawRectangle(Stift, rect);
                    rect.Y += 1;
                    rect.X += 1;
                    pg.DrawRectangle(Stift, rect);
                }//Min
            }

            // The legend box starts 26 units below the table and is 70 units high, split into five
            // rows of 14: a header plus four class rows.
            double gap = 20, y = 6;
            double top = ergebnisrahmen.Bottom + y;

            XRect erklaerungrahmen = new XRect(druckrahmen.Left, top + gap, druckrahmen.Width, 70.0);//72

            double mitte = (druckrahmen.Left + druckrahmen.Right) / 2.0;

            textrahmen.X = erklaerungrahmen.Left;
            textrahmen.Width = erklaerungrahmen.Width / 2.0;


            //Text
            bool verwechselt = false;

            textrahmen.Y = erklaerungrahmen.Top - 20;
            if (aktchip.StandardGrau(2) > aktchip.StandardGrau(5) + 40) pg.DrawString(Bio_Frame.Ini.m_Printtext[5], pstdfont, XBrushes.Black, textrahmen, Linksbuendig);
            else pg.DrawString(Bio_Frame.Ini.m_Printtext[6], pstdfont, XBrushes.Black, textrahmen, Linksbuendig);

            // The legend reuses the column variables. Each half has a class column (0–14 %), a
            // range column (14–44 %) and text; the right half is the same layout moved by half the
            // width. Example: width 500 gives linie0 = left+35, linie1 = left+110 and mittelinie =
            // left+285.
            linie0 = (int)(erklaerungrahmen.Left + (int)(erklaerungrahmen.Width / 2.0 * 0.14));
            linie1 = (int)(erklaerungrahmen.Left + (int)(erklaerungrahmen.Width / 2.0 * 0.44));
            mittelinie = linie0 + (int)(erklaerungrahmen.Width / 2.0);
            int mittelinie2 = linie1 + (int)(erklaerungrahmen.Width / 2.0);

            // Grey fill for the header row, one fifth of the legend height.
            pg.DrawRectangle(lGray, erklaerungrahmen.Left, erklaerungrahmen.Top, erklaerungrahmen.Width, erklaerungrahmen.Height / 5.0);

            pg.DrawRectangle(Stift, erklaerungrahmen);
            pg.DrawLine(Stift_duenn, linie0, erklaerungrahmen.Top, linie0, erklaerungrahmen.Bottom);
            pg.DrawLine(Stift_duenn, linie1, erklaerungrahmen.Top, linie1, erklaerungrahmen.Bottom);
            pg.DrawLine(Stift_duenn, mittelinie, erklaerungrahmen.Top, mittelinie, erklaerungrahmen.Bottom);
            pg.DrawLine(Stift_duenn, mittelinie2, erklaerungrahmen.Top, mittelinie2, erklaerungrahmen.Bottom);
            //mitte
            pg.DrawLine(Stift, mitte, erklaerungrahmen.Top, mitte, erklaerungrahmen.Bottom);

            //Header 
            textrahmen.Y = erklaerungrahmen.Top + 1;
            textrahmen.Height = erklaerungrahmen.Height / 5.0;
            textrahmen.X = erklaerungrahmen.Left;
            textrahmen.Width = linie0 - textrahmen.Left;
            pg.DrawString(Bio_Frame.Ini.m_Formtext[13], perklfettfont, XBrushes.Black, textrahmen, Zentriert);

            textrahmen.X = linie0; ;
            textrahmen.Width = linie1 - textrahmen.Left;
            pg.DrawString(Bio_Frame.Ini.m_Printtext[2] + " IgE [kU/l]", perklfettfont, XBrushes.Black, textrahmen, Zentriert);

            textrahmen.X = linie1 + 2;
            textrahmen.Y += 2.0;
            textrahmen.Width = mitte - linie1;
            pg.DrawString(Bio_Frame.Ini.m_Printtext[3], perklfettfont, XBrushes.Black, textrahmen, Linksbuendig);
            textrahmen.Y -= 2.0;

            textrahmen.X = mitte;
            textrahmen.Width = mittelinie - textrahmen.Left;
            pg.DrawString(Bio_Frame.Ini.m_Formtext[13], perklfettfont, XBrushes.Black, textrahmen, Zentriert);

            textrahmen.X = mittelinie;

            textrahmen.Width = mittelinie2 - textrahmen.Left;
            pg.DrawString(Bio_Frame.Ini.m_Printtext[2] + " IgE [kU/l]", perklfettfont, XBrushes.Black, textrahmen, Zentriert);

            textrahmen.X = mittelinie2 + 2;
            textrahmen.Y += 2.0;
            textrahmen.Width = erklaerungrahmen.Right - mittelinie2;
            pg.DrawString(Bio_Frame.Ini.m_Printtext[3], perklfettfont, XBrushes.Black, textrahmen, Linksbuendig);
            textrahmen.Y -= 2.0;

            // The left half lists classes 0–3 in rows 1–4. Each pass first draws the line under
            // the previous row, so the first pass draws the line under the header.
            for (int i = 0; i < 4; i++)
            {
                pg.DrawLine(Stift_duenn, erklaerungrahmen.Left, textrahmen.Bottom, erklaerungrahmen.Right, textrahmen.Bottom);
                textrahmen.Y = erklaerungrahmen.Top + (i + 1) * erklaerungrahmen.Height / 5.0;

                textrahmen.X = erklaerungrahmen.Left;
                textrahmen.Width = linie0 - textrahmen.Left;
                pg.DrawString(string.Format("{0:D}", i), perklfont, XBrushes.Black, textrahmen, Zentriert);

                textrahmen.X = linie0;
                textrahmen.Width = linie1 - linie0;
                if (i == 0) pg.DrawString("<0.35", perklfont, XBrushes.Black, textrahmen, Zentriert);
                else if (i == 1) pg.DrawString("0.35 - <0.7", perklfont, XBrushes.Black, textrahmen, Zentriert);
                else if (i == 2) pg.DrawString("0.7 - <3.5", perklfont, XBrushes.Black, textrahmen, Zentriert);
                else pg.DrawString("3.5 - <17.5", perklfont, XBrushes.Black, textrahmen, Zentriert);

                textrahmen.X = linie1 + 2;
                textrahmen.Width = mitte - linie1;
                textrahmen.Y += 2.0;
                // Explanation texts are cut to 38 characters. m_Erklaertext needs at least seven
                // entries, indexes 0 to 6.
                if (Bio_Frame.Ini.m_Erklaertext[i].Length > 38) pg.DrawString(Bio_Frame.Ini.m_Erklaertext[i].Substring(0, 38), perklfont, XBrushes.Black, textrahmen, Linksbuendig);
                else pg.DrawString(Bio_Frame.Ini.m_Erklaertext[i], perklfont, XBrushes.Black, textrahmen, Linksbuendig);
                textrahmen.Y -= 2.0;
            }

            // The right half lists classes 4–6 in rows 1–3. Its row lines come from the first
            // loop, and the fourth row on the right stays empty.
            for (int i = 4; i < 7; i++)
            {
                textrahmen.Y = erklaerungrahmen.Top + (i - 3) * erklaerungrahmen.Height / 5.0;
                textrahmen.X = mitte;
                textrahmen.Width = mittelinie - textrahmen.Left;
                pg.DrawString(string.Format("{0:D}", i), perklfont, XBrushes.Black, textrahmen, Zentriert);

                textrahmen.X = mittelinie;
                textrahmen.Width = mittelinie2 - mittelinie;
                if (i == 4) pg.DrawString("17.5 - <50", perklfont, XBrushes.Black, textrahmen, Zentriert);
                else if (i == 5) pg.DrawString("50 - <100", perklfont, XBrushes.Black, textrahmen, Zentriert);
                else pg.DrawString(" >= 100", perklfont, XBrushes.Black, textrahmen, Zentriert);

                textrahmen.X = mittelinie2 + 2;
                textrahmen.Y += 2.0;
                textrahmen.Width = erklaerungrahmen.Right - mittelinie2;
                if (Bio_Frame.Ini.m_Erklaertext[i].Length > 38) pg.DrawString(Bio_Frame.Ini.m_Erklaertext[i].Substring(0, 38), perklfont, XBrushes.Black, textrahmen, Linksbuendig);
                else pg.DrawString(Bio_Frame.Ini.m_Erklaertext[i], perklfont, XBrushes.Black, textrahmen, Linksbuendig);
                textrahmen.Y -= 2.0;
            }


            double bottom = textrahmen.Bottom;
        }

        /// <summary>
        /// PDF counterpart of Bio_Frame.PrintSchleifeVet: the same columns, the same log scale from
        /// 0.15 to 100 kU/l and rows of 4.8 mm, one row per strip of the exported chip.
        /// </summary>
        void PrintSchleifeVet(Bio_Chip aktchip, XGraphics graph, XRect ergebnisrahmen, XRect druckrahmen)
        {
            // Only -1 stops drawing; any other index is used to read m_Kits.
            int kit = aktchip.TestKit;
            if (kit == -1) return;

            // Rows are 4.8 mm high with a gap of one unit. logbereich (≈ 2.824) is the log width
            // of the 0.15–100 scale.
            double Zeilenhoehe = 4.8 * mmhoehe;
            double Zeilenabstand = 1;

            // Positionen innerhalb des Grafiktestfeldes: Allergen 28 %, Klasse 4 %, Wert 8 %, Rest Grafik
            double b_Allergen = ergebnisrahmen.Left;
            double b_Saeule = b_Allergen + 0.28 * ergebnisrahmen.Width;
            double b_Menge = b_Saeule + 0.04 * ergebnisrahmen.Width;
            // Example: a frame 400 wide gives the class column at +112, the value column at +128,
            // the graph at +160 and a graph width of 240.
            double b_Test = b_Menge + 0.08 * ergebnisrahmen.Width;
            double grafikBreite = ergebnisrahmen.Right - b_Test;
            double logbereich = Math.Log10(100 / 0.15);

            // Rows 0..7 are skipped in normal mode, as on screen.
            int ersterStreifen = 8;
            // In test-version mode, strips from 0 upward are also printed.
            if (Bio_Frame.Ini.m_Testversion) ersterStreifen = 0;

            // For kit index 3 the class-1 threshold moves from 0.5 to 1.0, and so does the first
            // scale mark.
            bool VetDilution = kit == 3;					// Haben wir das EuroVet-Testkit ???
            // Scale mark positions as fractions of the graph width: 0.5 ≈ 0.185, 1.0 ≈ 0.292, 2.0
            // ≈ 0.398, 20 ≈ 0.752.
            double x_3i = b_Test + grafikBreite * Math.Log10(0.5 / 0.15) / logbereich;
            double x_7i = b_Test + grafikBreite * Math.Log10(1.0 / 0.15) / logbereich;
            double x_13i = b_Test + grafikBreite * Math.Log10(2.0 / 0.15) / logbereich;
            double x_133i = b_Test + grafikBreite * Math.Log10(20 / 0.15) / logbereich;

            // Beschriftung der Grafikspalte
            XRect rc = ergebnisrahmen;
            rc.Y += Zeilenabstand;
            rc.Height = 1.5 * Zeilenhoehe;
            rc.Width = b_Saeule - b_Allergen;
            graph.DrawString(Bio_Frame.Ini.m_Formtext[12], pfettfont, XBrushes.Black, rc, Linksbuendig);
            // The class header is centred on b_Saeule and is twice as wide as the class column.
            rc.Width = 2 * (b_Menge - b_Saeule);
            rc.X = b_Saeule - rc.Width / 2;
            graph.DrawString(Bio_Frame.Ini.m_Formtext[13], pfettfont, XBrushes.Black, rc, Zentriert);
            rc.X = b_Menge;
            rc.Width = b_Test - b_Allergen;
            graph.DrawString("[kU/l]", pfettfont, XBrushes.Black, rc, Linksbuendig);

            // Werte in der Flipline ausgeben
            rc.Y += Zeilenhoehe;
            rc.Height = Zeilenhoehe;
            string[] skala = { "0.15", VetDilution ? "1.0" : "0.5", "2.0", "20", "100" };
            double[] skalaX = { b_Test, VetDilution ? x_7i : x_3i, x_13i, x_133i, ergebnisrahmen.Right };
            for (int s = 0; s < skala.Length; s++)
            {
                // Each label box is twice the measured text width and centred on its mark. It is
                // clamped so it starts no further left than b_Test minus a third of its width and
                // does not pass the right edge; this shifts "0.15" right and pulls "100" in.
                rc.Width = 2 * graph.MeasureString(skala[s], pkleinfont).Width;
                rc.X = Math.Min(Math.Max(skalaX[s] - rc.Width / 2, b_Test - rc.Width / 3), ergebnisrahmen.Right - rc.Width);
                graph.DrawString(skala[s], pkleinfont, XBrushes.Black, rc, Zentriert);
            }

            // Schleife über alle Allergene
            rc.Y = rc.Bottom;
            rc.Height = Zeilenabstand;
            // tempTop is where the vertical scale lines begin, just below the labels.
            double tempTop = rc.Top;
            for (int i = ersterStreifen; i < Bio_Frame.Ini.m_Kits[kit].Streifenzahl; i++)
            {
                rc.Y = rc.Bottom + Zeilenabstand;				// Aktuelle Zeile
                rc.Height = Zeilenhoehe;

                rc.X = b_Allergen;									// Allergen ausgeben
                rc.Width = b_Saeule - b_Allergen;
                graph.DrawString(Bio_Frame.Ini.m_Kits[kit].Allergen[i], pstdfont, XBrushes.Black, rc, Linksbuendig);

                rc.X = b_Saeule;									// Klasse ausgeben
                rc.Width = b_Menge - b_Saeule;
                double dw = aktchip.GetUwert(i);
                string oTxt = "0";
                // Classes: 0 below 0.5 (below 1.0 for the dilution kit), 1 from there, 2 from 2.0,
                // 3 from 20, 4 from 100. Example: 0.7 gives class 1, but 0 for kit 3.
                if (dw >= 1.00 || (dw >= 0.50 && !VetDilution)) oTxt = "1";
                if (dw >= 2.00) oTxt = "2";
                if (dw >= 20.00) oTxt = "3";
                if (dw >= 100.00) oTxt = "4";
                graph.DrawString(oTxt, pstdfont, XBrushes.Black, rc, Linksbuendig);

                rc.X = b_Menge;										// Werte ausgeben
                rc.Width = b_Test - b_Menge;
                string sTxt;
                // Values above 100 print as ">100", from 10 with no decimals, from 1 with one
                // decimal, and below 0.15 as "<0.15". A comma decimal separator is turned into a
                // dot.
                if (dw > 100.00) sTxt = ">100";
                else if (dw >= 10.00) sTxt = string.Format("{0:F0}", dw);
                else if (dw >= 1.00) sTxt = string.Format("{0:f1}", dw);
                else if (dw < 0.15) sTxt = "<0.15";
                else sTxt = string.Format("{0:f2}", dw);
                graph.DrawString(sTxt.Replace(',', '.'), pstdfont, XBrushes.Black, rc, Zentriert);

                // Balken auf 0.15 bis 100 kU/l abgeschnitten, von Grau nach Orangerot jenseits der 2.0-Marke
                dw = Math.Log10(Math.Min(100.0, Math.Max(0.15, dw)) / 0.15);
                XRect fl_rc = new XRect(b_Test, rc.Top + 1, grafikBreite * dw / logbereich, rc.Height - 2);
                // iw is 0 up to the 2.0 mark and rises linearly to 63 at the right edge. The fill
                // therefore goes from grey (192,192,192) to (255,66,3) at full length.
                int iw = (int)(63 * Math.Max(0, fl_rc.Right - x_13i) / (ergebnisrahmen.Right - x_13i));
                graph.DrawRectangle(Stift, XPinsel(new SolidBrush(Color.FromArgb(192 + iw, 192 - iw * 2, 192 - iw * 3))), fl_rc);
            }

            // Vertical lines of the flipline
            graph.DrawLine(Stift, VetDilution ? x_7i : x_3i, tempTop, VetDilution ? x_7i : x_3i, rc.Bottom);
            graph.DrawLine(Stift, x_13i, tempTop, x_13i, rc.Bottom);
            graph.DrawLine(Stift, x_133i, tempTop, x_133i, rc.Bottom);
        }

        //Export interm ASTM E1394 Format
        public void Export_ASTM()
        {
            // Starts in the Exports folder under FileRoot. CreateDirectory makes it first and does
            // nothing if it already exists.
            SaveFileDialog fd = new SaveFileDialog();
            fd.Filter = "ASTM-E1394-File(*.dat)|*.dat";
            fd.FileName = "Export";
            fd.InitialDirectory = Bio_Frame.Ini.FileRoot + "Exports\\";

            Directory.CreateDirectory(fd.InitialDirectory);
            fd.OverwritePrompt = true;

            // Cancelling the dialog exports nothing.
            if (fd.ShowDialog() != DialogResult.OK) return;
            string DateiName;
            DateiName = fd.FileName;

            // Any exception from the writer is shown as a message box instead of being passed to
            // the caller.
            try
            {
                Datei_Export_ASTM(DateiName);                // 
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return;
        }


        //Export in Exel File
        public void Export_XLS()
        {
            // Same dialog, cancel and error handling as Export_ASTM, only with the .xls filter and
            // writer.
            SaveFileDialog fd = new SaveFileDialog();

            fd.Filter = "Excel-File(*.xls)|*.xls";
            fd.FileName = "Export";
            fd.InitialDirectory = Bio_Frame.Ini.FileRoot + "Exports\\";

            Directory.CreateDirectory(fd.InitialDirectory);
            fd.OverwritePrompt = true;

            if (fd.ShowDialog() != DialogResult.OK) return;
            string DateiName;
            DateiName = fd.FileName;

            try
            {
                Datei_Export_XLS(DateiName);                // 
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return;
        }

        //Export im XML
        public void Export_XML()
        {
            // Same flow as the other exports, using the XML writer.
            SaveFileDialog fd = new SaveFileDialog();

            fd.Filter = "XML-File(*.xml)|*.xml";
            fd.FileName = "Export";
            fd.InitialDirectory = Bio_Frame.Ini.FileRoot + "Exports\\";

            Directory.CreateDirectory(fd.InitialDirectory);
            fd.OverwritePrompt = true;

            if (fd.ShowDialog() != DialogResult.OK) return;
            string DateiName;
            DateiName = fd.FileName;

            try
            {
                Datei_Export_XML(DateiName);                // 
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return;
        }


        public void Export_TXT()
        {
            // Same flow as the other exports, with the text writer. Errors go to a message box.
            SaveFileDialog fd = new SaveFileDialog();

            fd.Filter = "Text-File(*.txt)|*.txt";
            fd.FileName = "Export";
            fd.InitialDirectory = Bio_Frame.Ini.FileRoot + "Exports\\";

            Directory.CreateDirectory(fd.InitialDirectory);
            fd.OverwritePrompt = true;

            if (fd.ShowDialog() != DialogResult.OK) return;
            string DateiName;
            DateiName = fd.FileName;

            try
            {
                Datei_Export_TXT(DateiName);                // 
            }catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        //Export all files to pdf format in selected directory
        public void Export_PDF(bool EuroBio6Classes)
        {
            // The user picks a target folder, preset to the Exports folder under FileRoot.
            FolderBrowserDialog fd = new FolderBrowserDialog();
            fd.SelectedPath = Bio_Frame.Ini.FileRoot + @"Exports\";
            fd.Description = "BIS Exort to pdf";

            if (fd.ShowDialog() != DialogResult.OK) return; //Weder 'ok' noch 'Close' angeklickt
            
            // Print_pdf receives each of the first m_TotalRecords chips, the folder with a
            // trailing backslash and the flag unchanged. Nothing catches its exceptions here, so
            // an error stops the loop and reaches the caller.
            for (int i = 0; i < m_TotalRecords; i++)
            {
                Bio_Chip geteststreifen = (Bio_Chip)ChipArray[i];
                Print_pdf(geteststreifen, fd.SelectedPath + "\\",EuroBio6Classes);
            }
        }

        /// <summary>
        /// Turns the main frame's system-check feature on when herkunft contains "Systemcheck"
        /// (case-sensitive) and off for any other value; a null herkunft throws.
        /// </summary>
        private void checkForSystemcheck(string herkunft)
        {
            if (herkunft.Contains("Systemcheck")) Bio_Frame.m_MainFrame.enableSystemcheck();
            else Bio_Frame.m_MainFrame.disableSystemcheck();
        }
    }
}
