/*
 * Draws one chip's result section onto a PDF page, from top to bottom: a header with scale labels,
 * one row per strip with allergen name, class, value and a logarithmic bar, then a legend, a
 * comment box and a signature line. aktchip.Is_EuroBio selects one of two layouts. One splits the
 * bar area into six equal class sections, each scaled logarithmically. The other uses a single log
 * scale from 0.15 to 100 and adds a gray class column, a logo and a class table. Column boundaries
 * are computed once from the two rectangles and reused by the header, the grid and both row loops.
 * The single rectangle r is moved from block to block, so each position depends on the block drawn
 * before it.
 */
using Dalnerel.Properties;
using PdfSharp.Drawing;
using System;
using System.Drawing;


namespace Dalnerel
{
    partial class Bio_DataSet
    {
		/// <summary>
		/// ergebnisrahmen supplies the table's top, left and right edges, and its height is
		/// recomputed from the rows. druckrahmen supplies the page centre, the legend width and the
		/// bottom limit for the comment box. Each block's y position comes from the one above it,
		/// so reordering blocks shifts everything below.
		/// </summary>
		private void PDFPrintSchleifeStd(Bio_Chip aktchip, XGraphics pg, XRect ergebnisrahmen, XRect druckrahmen)
		{
			var kit= aktchip.TestKit;
			string kitText= string.Empty;
			if(kit >= 0) kitText= Bio_Frame.Ini.m_Kits[kit].Bezeichnung.Substring(0,3);

		    // Chip33 chips start at strip 1 and so list more rows, which is why their rows are
		    // shorter.
		    var faktorhoehe= 4.8 * mmhoehe;
		    if(aktchip.Is_Chip33) faktorhoehe= 4.0 * mmhoehe;

			var allergenLinks= (int)(ergebnisrahmen.Left + 2.0 * mmbreite);

			// Columns run allergen name, class, value, then bar graphic from frame0Boundary to the
			// right edge. Example: druckrahmen 0..600 and allergenLinks 50 give frame0Boundary
			// 300, result 216, graphic (432+300)/3=244, and then result 244-5*28/4=209, so the
			// class column widens by a quarter.
			var frame0Boundary			= (int)((druckrahmen.Left + druckrahmen.Right) / 2.0);
			var frame1stResultBoundary	= (2 * frame0Boundary + allergenLinks) / 3;
			var frame1stGraphicBoundary	= (2 * frame1stResultBoundary + frame0Boundary) / 3;
			frame1stResultBoundary= frame1stGraphicBoundary -5 * (frame1stGraphicBoundary - frame1stResultBoundary) / 4;

		    // r is shared by nearly all text below; each block sets only the fields it needs and
		    // inherits the rest, especially Y.
		    XRect r= new XRect();
			r.Y= ergebnisrahmen.Top + 1;

			r.Height= 5.0 * mmhoehe;
		    r.X= allergenLinks;
			r.Width= frame1stResultBoundary - ergebnisrahmen.Left;
			// The title gets a double-height box, and the height returns to 5 mm for the header
			// row that follows.
			r.Height *= 2;

			pg.DrawString(Bio_Frame.Ini.m_Formtext[12], pfettfont, XBrushes.Black, r, Linksbuendig);
			r.Height /= 2;

			// Logo allergy
			try
			{
		        Bitmap LogoBild = new Bitmap(Properties.Resources.Logo_allergy);
				XRect logoRahmen = r;
				// The logo sits in a 25-unit square ending 20 units left of the class column. Any
				// exception from loading or drawing it is caught, and the space stays empty.
				logoRahmen.X = frame1stResultBoundary - 25 - 20;
				logoRahmen.Y += 2;
				logoRahmen.Height = 25;
				logoRahmen.Width = 25;
		        double rx = (double)LogoBild.Width / (double)LogoBild.Height;
				// A bitmap wider than tall shrinks the box height to keep its aspect, e.g. 100x50
				// gives rx 2 and height 12.
				if ((logoRahmen.Width / logoRahmen.Height) < rx) logoRahmen.Height = (int)(logoRahmen.Width / rx);
				if (!aktchip.Is_EuroBio) pg.DrawImage(XBild(LogoBild), logoRahmen);
		    }
			catch { }

		    XBrush KastenBrush = XPinsel(new SolidBrush(Color.LightGray));
			// The gray band covers the class-number header row over both the class column and the
			// bar area.
			if (!aktchip.Is_EuroBio) pg.DrawRectangle(KastenBrush, frame1stResultBoundary, ergebnisrahmen.Top, ergebnisrahmen.Right - frame1stResultBoundary, r.Height+2);

		    r.X = frame1stResultBoundary + 2;
			r.Width = frame1stGraphicBoundary - frame1stResultBoundary+40;
			pg.DrawString(Bio_Frame.Ini.m_Formtext[13], pfettfont, XBrushes.Black, r, LinksObenbuendig);

			// d is the bar area's width; EuroBio splits it into six equal class sections of width
			// sechstel.
			var d = (int)ergebnisrahmen.Right - frame0Boundary;
			double sechstel= (ergebnisrahmen.Right - frame0Boundary) / 6.0;

			// maximumWert and entscheidungswert are the right and left ends of the bar scale;
			// values are clamped into this range before a bar width is computed.
			var maximumWert= 350;
			var entscheidungswert= 0.35;
			int grenze1; int grenze2; int grenze3; int grenze4; int grenze5; int grenze6;
			if (aktchip.Is_EuroBio)
			{
				maximumWert= 350;
				entscheidungswert= 0.35;
				// In EuroBio each boundary is a whole multiple of sechstel, and each class label
				// sits in a box one sechstel wide starting 1 mm right of its boundary.
				grenze1= frame0Boundary;
				grenze2= frame0Boundary + (int)(sechstel);
				grenze3= frame0Boundary + (int)(2 * sechstel);
				grenze4= frame0Boundary + (int)(3 * sechstel);
				grenze5= frame0Boundary + (int)(4 * sechstel);
				grenze6= frame0Boundary + (int)(5 * sechstel);

				r.X = frame0Boundary + (int)(mmbreite);
				r.Width = (int)(sechstel);
				pg.DrawString("1" , pkleinfettfont, XBrushes.Black, r, Zentriert);
				r.X = grenze2 + (int)(mmbreite);
				pg.DrawString("2" , pkleinfettfont, XBrushes.Black, r, Zentriert);
				r.X = grenze3 + (int)(mmbreite);
				pg.DrawString("3" , pkleinfettfont, XBrushes.Black, r, Zentriert);
				r.X = grenze4 + (int)(mmbreite);
				pg.DrawString("4" , pkleinfettfont, XBrushes.Black, r, Zentriert);
				r.X = grenze5 + (int)(mmbreite);
				pg.DrawString("5" , pkleinfettfont, XBrushes.Black, r, Zentriert);
				r.X = grenze6 + (int)(mmbreite);
				pg.DrawString("6" , pkleinfettfont, XBrushes.Black, r, Zentriert);
			}
			else
			{
				maximumWert= 100;
				entscheidungswert= 0.15;
				// Each ratio over 150 equals a tick value over 0.15 (350/150 = 0.35/0.15), placing
				// the tick on a log scale from 0.15 to 100. Example with d=300:
				// log10(2.33)/log10(666.7) = 0.13 gives grenze1 at +39, then 71, 145 and 219.
				grenze1= frame0Boundary + (int)(d * System.Math.Log10(350 / 150.0) / System.Math.Log10(maximumWert / entscheidungswert));
				grenze2= frame0Boundary + (int)(d * System.Math.Log10(700 / 150.0) / System.Math.Log10(maximumWert/ entscheidungswert));
				grenze3= frame0Boundary + (int)(d * System.Math.Log10(3500 / 150.0) / System.Math.Log10(maximumWert / entscheidungswert));
				grenze4= frame0Boundary + (int)(d * System.Math.Log10(17500 / 150.0) / System.Math.Log10(maximumWert / entscheidungswert));
				// With no class 5 or 6 line here, grenze5 and grenze6 fall on the right frame edge, so their
				// vertical lines below coincide with it.
				grenze5= grenze6= (int)ergebnisrahmen.Right;

				r.X = frame0Boundary + (int)(mmbreite);
				// Class labels are centred between neighbouring boundaries; the last box, "4 + 5",
				// runs from grenze4 to the right edge.
				r.Width = grenze1 - frame0Boundary;
				pg.DrawString("0" , pkleinfettfont, XBrushes.Black, r, Zentriert);
				r.X = grenze1 + (int)(mmbreite);
				r.Width = (int)(grenze2 - r.Left);
				pg.DrawString("1" , pkleinfettfont, XBrushes.Black, r, Zentriert);
				r.X = grenze2 + (int)(mmbreite);
				r.Width = (int)(grenze3 - r.Left);
				pg.DrawString("2" , pkleinfettfont, XBrushes.Black, r, Zentriert);
				r.X = grenze3 + (int)(mmbreite);
				r.Width = grenze4 - r.Left;
				pg.DrawString("3" , pkleinfettfont, XBrushes.Black, r, Zentriert);
				r.X = grenze4 + (int)(mmbreite);
				r.Width = ergebnisrahmen.Right - grenze4;
				pg.DrawString("4 + 5" , pkleinfettfont, XBrushes.Black, r, Zentriert);
			}

			// Second header row: the unit label over the value column and tick labels over the bar
			// area.
			r.Y += faktorhoehe + mmhoehe;
			r.Height = 5.0 * mmhoehe;
			r.X = frame1stGraphicBoundary;
			r.Width = frame0Boundary - frame1stGraphicBoundary;
			pg.DrawString("IgE [kU/l]", pfettfont, XBrushes.Black, r, Zentriert);

			r.X = frame0Boundary - (int)(2.2 * mmbreite);
			r.Width = ergebnisrahmen.Right - r.Left;
			// kopfzeileOben is the top of the tick-label band. Vertical grid lines below skip the
			// band from here to yResultEntries so they do not cross the labels.
			var kopfzeileOben= (int)(r.Top) - 1;
			if (!aktchip.Is_EuroBio) pg.DrawRectangle(KastenBrush, frame1stResultBoundary, kopfzeileOben, frame1stGraphicBoundary - frame1stResultBoundary, r.Bottom - kopfzeileOben);
			pg.DrawLine(Stift, frame1stGraphicBoundary, kopfzeileOben, ergebnisrahmen.Right, kopfzeileOben);

			// Tick labels drop 2 mm and start a fixed few millimetres left of their boundary line.
			// In EuroBio grenze1 equals frame0Boundary, so "0.35" marks the left end and "0.15" is
			// not drawn.
			r.Y += 2 * mmhoehe;
			r.Height -= 2 * mmhoehe;
			if (!aktchip.Is_EuroBio) pg.DrawString("0.15" , pkleinfont, XBrushes.Black, r, Linksbuendig);
			r.X = grenze1 - (int)(2.2 * mmbreite);
			r.Width = ergebnisrahmen.Right - r.Left;
			pg.DrawString("0.35" , pkleinfont, XBrushes.Black, r, Linksbuendig);
			r.X = grenze2 - (int)(2.2 * mmbreite);
			r.Width = ergebnisrahmen.Right - r.Left;
			pg.DrawString("0.70" , pkleinfont, XBrushes.Black, r, Linksbuendig);
			r.X = grenze3 - (int)(2.1 * mmbreite);
			r.Width = ergebnisrahmen.Right - r.Left;
			pg.DrawString("3.5" , pkleinfont, XBrushes.Black, r, Linksbuendig);
			r.X = grenze4 - (int)(2.6 * mmbreite);
			r.Width = ergebnisrahmen.Right - r.Left;
			pg.DrawString("17.5" , pkleinfont, XBrushes.Black, r, Linksbuendig);

			if (aktchip.Is_EuroBio)
			{
				r.X = grenze5 - (int)(1.6 * mmbreite);
				r.Width = ergebnisrahmen.Right - r.Left;
				pg.DrawString("50" , pkleinfont, XBrushes.Black, r, Linksbuendig);
				r.X = grenze6 - (int)(2.0 * mmbreite);
				r.Width = ergebnisrahmen.Right - r.Left;
				pg.DrawString("100" , pkleinfont, XBrushes.Black, r, Linksbuendig);
			}
			else
			{
				// Here r still ends at the right edge, so right alignment places "100", the scale
				// maximum, at the end of the bar area.
				pg.DrawString("100" , pkleinfont, XBrushes.Black, r, Rechtsbuendig);
			}

			// Restores the full header row so its bottom gives the y of the double separator line.
			r.Y -= 2 * mmhoehe;
			r.Height += 2 * mmhoehe;

			var yPosition= (int)r.Bottom;
			pg.DrawLine(Stift, ergebnisrahmen.Left, yPosition, ergebnisrahmen.Right, yPosition);
			yPosition += (int)(0.5 * mmhoehe);
			pg.DrawLine(Stift, ergebnisrahmen.Left, yPosition, ergebnisrahmen.Right, yPosition);

			var yResultEntries = yPosition;
		    // Without a kit, rows 8..32 are used (25 rows). A kit's StreifenStart overrides 8 only
		    // when nonzero. Chip33 forces start 1 and drops two from the end, e.g. Streifenzahl 33
		    // gives indices 1..30.
		    var streifenMax = 33;
		    if (kit >= 0) streifenMax= Bio_Frame.Ini.m_Kits[kit].Streifenzahl;
			var streifenStart = 8;
			if (kit >= 0 && Bio_Frame.Ini.m_Kits[kit].StreifenStart != 0)
			{
				streifenStart= Bio_Frame.Ini.m_Kits[kit].StreifenStart;
			}
			if (aktchip.Is_Chip33)
			{
				streifenStart= 1;
				streifenMax -= 2;
			}

			// Each row steps faktorhoehe+1. With no kit the loop still advances r, so the table
			// keeps its full height with blank names.
			r.Height = faktorhoehe;
			r.X = allergenLinks;
			r.Width = ergebnisrahmen.Right - allergenLinks;
			r.Y += 3;
			for (int si = streifenStart; si < streifenMax; ++si)
			{
				r.Y = r.Bottom + 1;
				if (kit >= 0) pg.DrawString(Bio_Frame.Ini.m_Kits[kit].Allergen[si] , pstdfont, XBrushes.Black, r, Linksbuendig);
			}

			// From here on, ergebnisrahmen.Bottom is the bottom of the last row; the grid, legend
			// and comment box are placed from it.
			ergebnisrahmen.Height = r.Bottom - ergebnisrahmen.Top;
			if (!aktchip.Is_EuroBio)
			{
				// Gray fills the class column for all rows, joining the two header gray areas
				// above.
				pg.DrawRectangle(KastenBrush, frame1stResultBoundary, yPosition, frame1stGraphicBoundary - frame1stResultBoundary, ergebnisrahmen.Bottom - yPosition);
			}

			pg.DrawLine(Stift, ergebnisrahmen.Left, ergebnisrahmen.Top, ergebnisrahmen.Left, ergebnisrahmen.Bottom);
			pg.DrawLine(Stift, ergebnisrahmen.Left, ergebnisrahmen.Bottom, ergebnisrahmen.Right, ergebnisrahmen.Bottom);
			pg.DrawLine(Stift, ergebnisrahmen.Left, ergebnisrahmen.Top, ergebnisrahmen.Right, ergebnisrahmen.Top);
			pg.DrawLine(Stift, frame1stResultBoundary, ergebnisrahmen.Top, frame1stResultBoundary, ergebnisrahmen.Bottom);
			pg.DrawLine(Stift, frame1stGraphicBoundary, kopfzeileOben, frame1stGraphicBoundary, ergebnisrahmen.Bottom);

			// Each boundary line is drawn in two segments, header top to kopfzeileOben and
			// yResultEntries to bottom, leaving the tick band open.
			pg.DrawLine(Stift, frame0Boundary, ergebnisrahmen.Top, frame0Boundary, kopfzeileOben);
			pg.DrawLine(Stift, frame0Boundary, yResultEntries, frame0Boundary, ergebnisrahmen.Bottom);
			pg.DrawLine(Stift, grenze1, ergebnisrahmen.Top, grenze1, kopfzeileOben);
			pg.DrawLine(Stift, grenze1, yResultEntries, grenze1, ergebnisrahmen.Bottom);
			pg.DrawLine(Stift, grenze2, ergebnisrahmen.Top, grenze2, kopfzeileOben);
			pg.DrawLine(Stift, grenze2, yResultEntries, grenze2, ergebnisrahmen.Bottom);
			pg.DrawLine(Stift, grenze3,ergebnisrahmen.Top, grenze3, kopfzeileOben);
			pg.DrawLine(Stift, grenze3, yResultEntries, grenze3, ergebnisrahmen.Bottom);
			pg.DrawLine(Stift, grenze4,ergebnisrahmen.Top, grenze4, kopfzeileOben);
			pg.DrawLine(Stift, grenze4, yResultEntries, grenze4, ergebnisrahmen.Bottom);
			pg.DrawLine(Stift, grenze5,ergebnisrahmen.Top, grenze5, kopfzeileOben);
			pg.DrawLine(Stift, grenze5, yResultEntries, grenze5, ergebnisrahmen.Bottom);
			pg.DrawLine(Stift, grenze6,ergebnisrahmen.Top, grenze6, kopfzeileOben);
			pg.DrawLine(Stift, grenze6, yResultEntries, grenze6, ergebnisrahmen.Bottom);
			pg.DrawLine(Stift, ergebnisrahmen.Right, ergebnisrahmen.Top, ergebnisrahmen.Right, ergebnisrahmen.Bottom);

		    // Starting one row above yResultEntries makes the first r.Bottom+1 step land at
		    // yResultEntries+1.
		    r.Y = yResultEntries - faktorhoehe;
			var wertText = string.Empty;
			r.Height = faktorhoehe;

			for (int si = streifenStart; si < streifenMax; ++si)
			{
				r.Y = r.Bottom + 1;
				r.X = frame1stResultBoundary;
				r.Width = frame1stGraphicBoundary - frame1stResultBoundary;
		        double wert = aktchip.GetUwert(si);
				var klasse = "0";

				Color farbe = Color.FromArgb(254, 1, 1);				// rot pur
				double rotAnteil = 0.0;
				// The checks run in rising order and each later match overrides, e.g. 5.0 passes
				// 0.35, 0.7 and 3.5 but not 17.5, giving class 3 and rotAnteil 0.3.
				if (wert >= 0.35) { klasse = "1"; rotAnteil = 0.1; }
				if (wert >= 0.7) { klasse = "2"; rotAnteil = 0.2; }
				if (wert >= 3.5) { klasse = "3"; rotAnteil = 0.3; }
				if (wert >= 17.5) { klasse = "4"; rotAnteil = 0.5; }
				if (wert >= 50) { klasse = "5"; rotAnteil = 0.7; }
				if (wert >= 100) { klasse = "6"; rotAnteil = 0.95; }

				// Red stays 240 because 255-254 times any rotAnteil below 1 truncates to 0. Green
				// and blue fall with the class: class 3 gives (240,164,164), class 6 goes below 1
				// and is held at 1, giving (240,1,1), and class 0 gives light gray (240,240,240).
				farbe = Color.FromArgb(
					System.Math.Max(1, 240 - (int)((255 - farbe.R) * rotAnteil)),
					System.Math.Max(1, 240 - (int)((256 - farbe.G) * rotAnteil)),
					System.Math.Max(1, 240 - (int)((255 - farbe.B) * rotAnteil))
				);
				SolidBrush balkenfg = new SolidBrush(farbe);
				XBrush balken = XPinsel(balkenfg);

				var allergen = string.Empty;
				if(kit >= 0) allergen= Bio_Frame.Ini.m_Kits[kit].Allergen[si];
				// Rows with no allergen name (every row when there is no kit) or with "CCD" in the
				// name get no class digit and no bar, only the value text.
				var non_spec = string.IsNullOrEmpty(allergen)|| allergen.IndexOf("CCD") >= 0;

				if (!non_spec) pg.DrawString(klasse, pstdfont, XBrushes.Black, r, Zentriert);

				r.X = frame1stGraphicBoundary;
				r.Width = frame0Boundary - frame1stGraphicBoundary;
				// Values above 100 print as ">100 ", 10 to 100 as a whole number, 1 to 10 with one
				// decimal, 0.15 to 1 with two, and anything lower as "<0.15".
				if (wert > 100)
				{
					// Mach mal Leerzeichen am Ende, damit es von der Ausrichtung her nicht passt
					wertText = ">100 ";
					r.Width = 3 * r.Width / 5;
					pg.DrawString(wertText, pstdfont, XBrushes.Black, r, Zentriert);
				}
				else if (wert >= 10)
				{
					// Adding 0.4 before truncating rounds up only from .6, e.g. 12.7 becomes 13
					// and 12.5 becomes 12.
					wertText = string.Format("{0:D}", (int)(wert + .4));
					r.Width = 3 * r.Width / 5;
					pg.DrawString(wertText, pstdfont, XBrushes.Black, r, Zentriert);
				}
				else
				{
					if(wert >= 1) wertText = string.Format("{0:F1}", wert);
					else if(wert < 0.15) wertText = "<0.15";
					else wertText = string.Format("{0:F2}", wert);

					// The formatted text follows the current culture, so a comma separator such as
					// "2,5" is rewritten to "2.5" before printing.
					int komma= wertText.IndexOf('.');
					if(komma < 0) komma= wertText.IndexOf(',');
					var vorkomma= wertText.Substring(0,komma);
					wertText = vorkomma + "." + wertText.Substring(komma+1);
					// The value is centred in the left three-fifths of the value column.
					r.Width = 3 * r.Width / 5;
					pg.DrawString(wertText, pstdfont, XBrushes.Black, r, Zentriert);
				}

				// Trennungsstrich im Ergebnisbereich
				if(si != streifenMax-1) pg.DrawLine(Stift, ergebnisrahmen.Left, r.Bottom - 0.5 * mmhoehe, frame0Boundary, r.Bottom - 0.5 * mmhoehe);

				// normale Streifen
				if (wert > maximumWert) wert = maximumWert;
				// Clamping keeps the log argument at least 1 and the bar within the area;
				// out-of-range values get a zero-width or full-width bar.
				if (wert < entscheidungswert) wert = entscheidungswert;
				// Bars start above 0.35, so class 0 values get no bar even in the layout whose
				// scale begins at 0.15.
				if (!non_spec && wert > 0.35)
				{
					if (wert > maximumWert) wert = maximumWert;
					XRect s = r;
					s.Y += 0.5 * mmhoehe;
					s.Height -= 2 * mmhoehe;
					s.X = frame0Boundary;
					if (aktchip.Is_EuroBio)
					{
						// Each sechstel covers one class range logarithmically. The divisors are
						// the range ratios (2, 5, 5, 50/17.5, 2), and the last section runs 100 to
						// maximumWert. Example: 7.0 gives 2+log10(2)/log10(5)=2.43 sechstel, about
						// 121 when sechstel is 50.
						if (wert < 0.7) s.Width = (int)(sechstel * System.Math.Log10(wert / 0.35) / System.Math.Log10(2));
						else if (wert < 3.5) s.Width = (int)(sechstel * (1 + System.Math.Log10(wert / 0.7) / System.Math.Log10(5)));
						else if (wert < 17.5) s.Width = (int)(sechstel * (2 + System.Math.Log10(wert / 3.5) / System.Math.Log10(5)));
						else if (wert < 50) s.Width = (int)(sechstel * (3 + System.Math.Log10(wert / 17.5) / System.Math.Log10(2.857142857142857)));
						else if (wert < 100) s.Width = (int)(sechstel * (4 + System.Math.Log10(wert / 50.0) / System.Math.Log10(2)));
						else s.Width = (int)(sechstel * (5 + System.Math.Log10(wert / 100.0) / System.Math.Log10(maximumWert / 100.0)));
					}
					else
					{
						// This is the same mapping as the header ticks, so bars end on the
						// matching tick. With d=300, 3.5 gives width 145, exactly the grenze3
						// offset.
						double skal = System.Math.Log10(wert / entscheidungswert);
						s.Width = (int)((d) * skal / System.Math.Log10(maximumWert / entscheidungswert));
					}
					pg.DrawRectangle(balken, s);
					pg.DrawRectangle(Stift, s);
					// A second outline shifted by one unit right and down thickens the bar's
					// border.
					++s.Y;
					++s.X;
					pg.DrawRectangle(Stift, s);
				}
			}

			// absatz is the vertical gap before the class table and the comment box; EuroBio uses
			// none.
			double absatz = 20;
			if (aktchip.Is_EuroBio) absatz = 0;
			int legendenstufen = 0;
			if (aktchip.Is_EuroBio)
			{
			}
			else
			{
				// The legend block is 24 units tall per legend of the kit and starts 5 below the
				// table.
				legendenstufen= Bio_Frame.numberOfLegendsForKit(kit) * 24;
				var r3 = new XRect(druckrahmen.Left, ergebnisrahmen.Bottom + 5, druckrahmen.Width, legendenstufen);
				var legendenText= Bio_Frame.getLegendsForKit(kit);
				pg.DrawString(legendenText, perklfont, XBrushes.Black, r3, LinksObenbuendig);
			}

			double legendeUnten = ergebnisrahmen.Bottom + legendenstufen;
			var r2 = new XRect(druckrahmen.Left,legendeUnten + absatz,druckrahmen.Width,70);
			var seitenmitte = (druckrahmen.Left + druckrahmen.Right) / 2.0;

			r.X= r2.Left;
			r.Width= r2.Width / 2;
			if (aktchip.Is_EuroBio)
			{
				r.Y = r2.Y + (int)(faktorhoehe * 0.5);
				// The message choice compares StandardGrau(2) with StandardGrau(5); only a margin
				// over 40 selects Printtext[5].
				if (aktchip.StandardGrau(2) > aktchip.StandardGrau(5) + 40)
					pg.DrawString(Bio_Frame.Ini.m_Printtext[5], pstdfont, XBrushes.Black, r, Linksbuendig);
				else pg.DrawString(Bio_Frame.Ini.m_Printtext[6], pstdfont, XBrushes.Black, r, Linksbuendig);
				// EuroBio places the signature text 50 units above the page bottom in the right
				// half, with the doctor name indented 40 below it when set.
				r.Y = druckrahmen.Bottom - 50;
				r.X = seitenmitte;
				r.Width = r2.Width / 2;
				r.Height = (int)(faktorhoehe);
				pg.DrawString(Bio_Frame.Ini.m_Printtext[4], pstdfont, XBrushes.Black, r, Linksbuendig);
				r.Y += (int)(1 * faktorhoehe);
				r.X += 40;
				if (!string.IsNullOrEmpty(Bio_Frame.Ini.m_Arzt)) pg.DrawString("( " + Bio_Frame.Ini.m_Arzt + " )", pstdfont, XBrushes.Black, r, Linksbuendig);
			}
			else
			{
				// The column variables are reused for the class table, two halves each with class,
				// range and explanation columns at 14% and 44% of the half width. Example: width
				// 500 gives offsets 35 and 110 from each half's left edge. Nothing after this
				// block reads their old values.
				frame1stResultBoundary = (int)(r2.Left + (int)(r2.Width / 2 * 0.14));
				frame1stGraphicBoundary = (int)(r2.Left + (int)(r2.Width / 2 * 0.44));
				frame0Boundary = frame1stResultBoundary + (int)(r2.Width / 2);
				var u1 = frame1stGraphicBoundary + (int)(r2.Width / 2);
				// The table is five rows of r2.Height/5; the top one is the gray heading row.
				pg.DrawRectangle(KastenBrush, r2.Left, r2.Top, r2.Width, r2.Height / 5);
				pg.DrawRectangle(Stift, r2);
				pg.DrawLine(Stift_duenn, frame1stResultBoundary, r2.Top, frame1stResultBoundary, r2.Bottom);
				pg.DrawLine(Stift_duenn, frame1stGraphicBoundary, r2.Top, frame1stGraphicBoundary, r2.Bottom);
				pg.DrawLine(Stift_duenn, frame0Boundary, r2.Top, frame0Boundary, r2.Bottom);
				pg.DrawLine(Stift_duenn, u1, r2.Top, u1, r2.Bottom);
				pg.DrawLine(Stift, seitenmitte, r2.Top, seitenmitte, r2.Bottom);
				r.Y = r2.Top;
				r.Height = r2.Height / 5;
				r.X = r2.Left;
				r.Width = frame1stResultBoundary - r.Left;
				pg.DrawString(Bio_Frame.Ini.m_Formtext[13], perklfettfont, XBrushes.Black, r, Zentriert);
				r.X = frame1stResultBoundary;
				r.Width = frame1stGraphicBoundary - r.Left;
				pg.DrawString(Bio_Frame.Ini.m_Printtext[2] + " IgE [kU/l]", perklfettfont, XBrushes.Black, r, Zentriert);
				r.X = frame1stGraphicBoundary + 2;
				r.Y += 2;
				r.Width = seitenmitte - frame1stGraphicBoundary;
				pg.DrawString(Bio_Frame.Ini.m_Printtext[3], perklfettfont, XBrushes.Black, r, Linksbuendig);
				r.Y -= 2;
				r.X = seitenmitte;
				r.Width = frame0Boundary - r.Left;
				pg.DrawString(Bio_Frame.Ini.m_Formtext[13], perklfettfont, XBrushes.Black, r, Zentriert);
				r.X = frame0Boundary;
				r.Width = u1 - r.Left;
				pg.DrawString(Bio_Frame.Ini.m_Printtext[2] + " IgE [kU/l]", perklfettfont, XBrushes.Black, r, Zentriert);
				r.X = u1 + 2;
				r.Y += 2;
				r.Width = r2.Right - u1;
				pg.DrawString(Bio_Frame.Ini.m_Printtext[3], perklfettfont, XBrushes.Black, r, Linksbuendig);
				r.Y -= 2;
				// Left half: classes 0–3 in rows 1–4. Each pass first draws the line under the
				// previous row, so four lines cover the heading and rows 1–3, and r2's outline
				// closes row 4.
				for (int u = 0; u < 4; u++)
				{
					pg.DrawLine(Stift_duenn, r2.Left, r.Bottom, r2.Right, r.Bottom);
					r.Y = r2.Top + (u + 1) * r2.Height / 5;
					r.X = r2.Left;
					r.Width = frame1stResultBoundary - r.Left;
					pg.DrawString(string.Format("{0:D}", u), perklfont, XBrushes.Black, r, Zentriert);
					r.X = frame1stResultBoundary;
					r.Width = frame1stGraphicBoundary - frame1stResultBoundary;
					if (u == 0) pg.DrawString("<0.35", perklfont, XBrushes.Black, r, Zentriert);
					else if (u == 1) pg.DrawString("0.35 - <0.7", perklfont, XBrushes.Black, r, Zentriert);
					else if (u == 2) pg.DrawString("0.7 - <3.5", perklfont, XBrushes.Black, r, Zentriert);
					else pg.DrawString("3.5 - <17.5", perklfont, XBrushes.Black, r, Zentriert);
					r.X = frame1stGraphicBoundary + 2;
					r.Width = seitenmitte - frame1stGraphicBoundary;
					r.Y += 2;
					// Explanations longer than 38 characters are cut so they stay inside their
					// column.
					if (Bio_Frame.Ini.m_Erklaertext[u].Length > 38)
						pg.DrawString(Bio_Frame.Ini.m_Erklaertext[u].Substring(0, 38), perklfont, XBrushes.Black, r, Linksbuendig);
					else pg.DrawString(Bio_Frame.Ini.m_Erklaertext[u], perklfont, XBrushes.Black, r, Linksbuendig);
					r.Y -= 2;
				}
				// Right half: classes 4–6 in rows 1–3, with row y computed as u-3.
				for (int u = 4; u < 7; u++)
				{
					r.Y = r2.Top + (u - 3) * r2.Height / 5;
					r.X = seitenmitte;
					r.Width = frame0Boundary - r.Left;
					pg.DrawString(string.Format("{0:D}", u), perklfont, XBrushes.Black, r, Zentriert);
					r.X = frame0Boundary;
					r.Width = u1 - frame0Boundary;
					if (u == 4) pg.DrawString("17.5 - <50", perklfont, XBrushes.Black, r, Zentriert);
					else if (u == 5) pg.DrawString("50 - <100", perklfont, XBrushes.Black, r, Zentriert);
					else pg.DrawString(" >= 100", perklfont, XBrushes.Black, r, Zentriert);
					r.X = u1 + 2;
					r.Y += 2;
					r.Width = r2.Right - u1;
					if (Bio_Frame.Ini.m_Erklaertext[u].Length > 38)
						pg.DrawString(Bio_Frame.Ini.m_Erklaertext[u].Substring(0, 38), perklfont, XBrushes.Black, r, Linksbuendig);
					else pg.DrawString(Bio_Frame.Ini.m_Erklaertext[u], perklfont, XBrushes.Black, r, Linksbuendig);
					r.Y -= 2;
				}
			}

			XRect r4;
			// The comment box runs from below the class table, or below r2 in EuroBio, to the page
			// bottom.
			if (aktchip.Is_EuroBio) r4 = new XRect(druckrahmen.Left, r2.Bottom, druckrahmen.Width, 0);
			else r4 = new XRect(druckrahmen.Left, r2.Bottom + absatz, druckrahmen.Width, 0);

			// Its height never drops below 20, even when the table reaches the page bottom.
			if (druckrahmen.Bottom - r4.Y > 20)
				r4.Height = druckrahmen.Bottom - r4.Y;
			else r4.Height = 20;
			// In EuroBio the comment text starts 50 above r4's top, and r4 is then moved up to 30
			// above r2's bottom.
			if (aktchip.Is_EuroBio) r.Y = r4.Y - 50;
			else r.Y = r4.Y;
			r.X = r4.Left;
			r.Width = r4.Width;
			r.Height = (int)(1.5 * faktorhoehe);
			if (aktchip.Is_EuroBio)
			{
				r4.Y = r2.Bottom - 30;
				r4.Height -= 0;
			}

			// With no comment text, Printtext[7] is printed instead.
			if (string.IsNullOrEmpty(aktchip.Comment.Text))
			{
				pg.DrawString(Bio_Frame.Ini.m_Printtext[7] , pgrossfont, XBrushes.Black, r, Linksbuendig);
			}
			else
			{
				int vorhandzeilen = aktchip.Comment.Lines.GetLength(0);
				// When the comment lines do not fit, the row height, the font and the spacing
				// between lines shrink by the same factor.
				double skal = 1;
				// When lines don't fit, row height, font and line step shrink by one factor.
				// Example: r4 height 100, 10 lines, r.Height 20 give skal 0.5, rows 10 high and a
				// font of half height.
				if (r4.Height / vorhandzeilen < r.Height)
				{
					skal = r4.Height / vorhandzeilen / r.Height;
					r.Height = (int)(r.Height * skal);
					// pgrossfont itself is replaced, not a local copy.
					pgrossfont = new XFont(Bio_Frame.Ini.m_Font.FontFamily.Name, skal*pgrossfont.GetHeight());
				}

				for (int si = 0; si < vorhandzeilen; ++si)
				{
					pg.DrawString(aktchip.Comment.Lines[si] , pgrossfont, XBrushes.Black, r, LinksObenbuendig);
					r.Y += (int)(skal * faktorhoehe);
				}
			}

			if(!aktchip.Is_EuroBio)pg.DrawRectangle(Stift, r4);
			if (!aktchip.Is_EuroBio)
			{
				// The signature text sits in the right third of the box, three row heights above
				// its bottom, with the doctor name centred one row lower.
				r.Y = r4.Bottom - 3 * (int)(faktorhoehe);
				r.Height = (int)(1.5 * faktorhoehe);
				r.X = (r4.Left + 2.0 * r4.Right) / 3.0;
				r.Width = r4.Right - r.Left;
				pg.DrawString(Bio_Frame.Ini.m_Printtext[4] , pstdfont, XBrushes.Black, r, Linksbuendig);
				if (!string.IsNullOrEmpty(Bio_Frame.Ini.m_Arzt))
				{
					r.Y = r4.Bottom - 2 * (int)(faktorhoehe);
					r.Height = (int)(faktorhoehe);
					pg.DrawString("( " + Bio_Frame.Ini.m_Arzt + " )" , pstdfont, XBrushes.Black, r, Zentriert);
				}
			}
		}
    }
}
