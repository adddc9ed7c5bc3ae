/*
 * Prints the infectology results page onto a GDI+ page. It draws a header with title, logo and a
 * logarithmic IgG scale, one row per strip of the current record with its class digit, value and
 * bar, a legend of the three classes, a fixed block of report texts, a comment frame and a
 * signature line. Everything happens in one method that walks down the page, so each section takes
 * its top edge from the rectangle left by the section before. The column positions computed at the
 * start are shared by the header, both row loops and the vertical rules. The bar widths use the
 * same log mapping as the header ticks, so bars line up with the scale.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Dalnerel
{
    public partial class Bio_Frame : System.Windows.Forms.Form
	{

		/// <summary>
		/// Draws a whole page into pg. ergebnisrahmen is the table area whose height is set here
		/// from the row count, and druckrahmen is the printable area used for the center line,
		/// legend and comment frame. Both are Rectangle values, so height changes made here stay
		/// local to this call.
		/// </summary>
		private void PrintSchleifeInfectology(System.Drawing.Graphics pg,
				System.Drawing.Rectangle ergebnisrahmen, System.Drawing.Rectangle druckrahmen)
		{
			// The record and its kit index drive every later lookup. A negative TestKit leaves
			// allergen names empty and keeps the default strip range.
			Bio_Chip chip = Data_Set.GetCurRecord();
			int testidx = chip.TestKit;
			string kitkurz = string.Empty;
			if (testidx >= 0) kitkurz = Ini.m_Kits[testidx].Bezeichnung.Substring(0, 3);
			//
			double dy = 4.8 * mmhoehe;
			// Lowest value of the scale and threshold of class 1. Bars for values at or below it
			// have zero width at midX.
			const double y_kontroll = 0.35;
			// Values below this print as "<0.15" instead of a number.
			const double y_minimal = 0.15;
			//
			int left4KittextX = ergebnisrahmen.Left + (int)(2 * mmbreite);
			int midX = (druckrahmen.Left + druckrahmen.Right) / 2;
			// The class column starts two thirds of the way from the kit text to the page center,
			// and the value column starts a third of the way from there to the center.
			int left4wellX = (2 * midX + left4KittextX) / 3;
			int left4rangeX = (2 * left4wellX + midX) / 3;
			// Widens the class column by a quarter while keeping its right edge. Example: kit text
			// at 100 and center at 400 give left4wellX 300 and left4rangeX 333, then left4wellX
			// becomes 333 - 165/4 = 292.
			left4wellX = left4rangeX - 5 * (left4rangeX - left4wellX) / 4;
			//
			System.Drawing.Rectangle fruleRechteck = new System.Drawing.Rectangle();
			fruleRechteck.Y = ergebnisrahmen.Top + 1;
			fruleRechteck.Height = (int)(5 * mmhoehe);
			fruleRechteck.X = left4KittextX;
			fruleRechteck.Width = left4wellX - ergebnisrahmen.Left;
			// The title is drawn in a double-height box so a two-line heading fits, then the
			// height returns to one row for the boxes built from it.
			fruleRechteck.Height *= 2;
			pg.DrawString(Ini.m_Formtext[19], pfettfont, BlackBrush, fruleRechteck, Linksbuendig);
			fruleRechteck.Height /= 2;
			Bitmap infectologyLogoBitmap;
			// Copied from the resource so it can be disposed right after drawing. If this fails,
			// Abort is called and nothing further is drawn on the page.
			try { infectologyLogoBitmap = new Bitmap(Dalnerel.Properties.Resources.Logo_infectology); }
			catch
			{
				Abort("Logo file infectology not found!");
				return;
			}
			//
			System.Drawing.Rectangle fruleRechteckLogo = fruleRechteck;
			// The logo sits in a 30 by 30 square ending 20 pixels left of the class column.
			fruleRechteckLogo.X = left4wellX - 30 - 20;
			fruleRechteckLogo.Y += 5;
			fruleRechteckLogo.Height = 30;
			fruleRechteckLogo.Width = 30;

			double imageratio = (double)infectologyLogoBitmap.Width / infectologyLogoBitmap.Height;
			// A logo wider than the square keeps the full width and gets a lower height. For
			// example, a 200 by 100 image has ratio 2 and is drawn 30 by 15.
			if ((double)fruleRechteckLogo.Width / fruleRechteckLogo.Height < imageratio)
			{
				fruleRechteckLogo.Height = (int)(fruleRechteckLogo.Width / imageratio);
			}
			pg.DrawImage(infectologyLogoBitmap, fruleRechteckLogo);
			infectologyLogoBitmap.Dispose();
			// 
			SolidBrush grauBrush = new SolidBrush(System.Drawing.Color.LightGray);
			// Gray band over the header from the class column to the right edge, two pixels taller
			// than one row.
			pg.FillRectangle(grauBrush, left4wellX, ergebnisrahmen.Top,
				ergebnisrahmen.Right - left4wellX, fruleRechteck.Height + 2);
			fruleRechteck.X = left4wellX;
			fruleRechteck.Width = left4rangeX - left4wellX + 40;
			pg.DrawString(Ini.m_Formtext[20], pfettfont, BlackBrush, fruleRechteck, LinksObenbuendig);

			int normalrangelinerechts = ergebnisrahmen.Right - midX;
			// Scale mapping: x = midX + W * log10(v/0.35) / log10(100/0.35), so 0.35 maps to midX
			// and 100 to the right edge. With W = 300, log10(100/0.35) is about 2.456, so 0.70
			// lands about 300 * 0.301 / 2.456 = 36 pixels right of midX.
			int xmintable = midX + (int)(normalrangelinerechts * (Math.Log10(0.35 / y_kontroll)) / (Math.Log10(100 / y_kontroll)));
			int xgrenze2 = midX + (int)(normalrangelinerechts * (Math.Log10(0.70 / y_kontroll)) / (Math.Log10(100 / y_kontroll)));
			int xgrenze3 = midX + (int)(normalrangelinerechts * (Math.Log10(4.5 / y_kontroll)) / Math.Log10(100 / y_kontroll));
			int xmaxtable = midX + (int)(normalrangelinerechts * (Math.Log10(10.0 / y_kontroll)) / (Math.Log10(100 / y_kontroll)));

			fruleRechteck.X = xmintable - 10;
			fruleRechteck.Width = xgrenze2 - fruleRechteck.Left;
			// Class digits over the scale: "1" centered between 0.35 and 0.70, and "2" centered
			// between 4.5 and 10.
			pg.DrawString("1", pkleinfettfont, BlackBrush, fruleRechteck, Zentriert);
			fruleRechteck.X = xgrenze2 + (int)mmbreite;
			fruleRechteck.Width = xgrenze3 - fruleRechteck.Left;
			fruleRechteck.X = xgrenze3 + (int)mmbreite;
			fruleRechteck.Width = xmaxtable - fruleRechteck.Left;
			pg.DrawString("2", pkleinfettfont, BlackBrush, fruleRechteck, Zentriert);
			//
			fruleRechteck.X = xmaxtable + (int)mmbreite;
			fruleRechteck.Width = ergebnisrahmen.Right - fruleRechteck.Left;

			// The next header row starts one dy plus one millimetre below the title row.
			fruleRechteck.Y += (int)dy + (int)mmhoehe;
			fruleRechteck.Height = (int)(5 * mmhoehe);
			fruleRechteck.X = left4rangeX;
			fruleRechteck.Width = midX - left4rangeX;
			pg.DrawString("IgG [kU/l]", PmittelfettFont, BlackBrush, fruleRechteck, Linksbuendig);
			fruleRechteck.X = midX + (int)mmbreite;
			fruleRechteck.Width = ergebnisrahmen.Right - fruleRechteck.Left;
			// One pixel above the IgG row. The rule from the value column and the split vertical
			// rules at midX and xgrenze2 use this y.
			int yIgGZeile = fruleRechteck.Top - 1;
			pg.FillRectangle(grauBrush, left4wellX, yIgGZeile, left4rangeX - left4wellX, fruleRechteck.Bottom - yIgGZeile);
			pg.DrawLine(BlackPen, left4rangeX, yIgGZeile, ergebnisrahmen.Right, yIgGZeile);

			// Tick labels are shifted left of their scale position so the number sits roughly
			// centered on it.
			fruleRechteck.X = xmintable - (int)(4.2 * mmbreite);
			fruleRechteck.Width = ergebnisrahmen.Right - fruleRechteck.Left;
			pg.DrawString("0.35", pkleinfont, BlackBrush, fruleRechteck, Linksbuendig);
			fruleRechteck.X = xgrenze2 - (int)(2.2 * mmbreite);
			fruleRechteck.Width = ergebnisrahmen.Right - fruleRechteck.Left;
			pg.DrawString("0.7", pkleinfont, BlackBrush, fruleRechteck, Linksbuendig);

			// Reuses the box that runs to the right edge, so "100" lands right-aligned at the
			// scale end.
			pg.DrawString("100", pkleinfont, BlackBrush, fruleRechteck, Rechtsbuendig);
			int hrulemidY = fruleRechteck.Bottom;

			pg.DrawLine(BlackPen, ergebnisrahmen.Left, fruleRechteck.Bottom,
				ergebnisrahmen.Right, fruleRechteck.Bottom);
			// A second rule half a millimetre lower gives a double line. Its y is the top of the
			// rows and the start of the gray class column fill.
			fruleRechteck.Height += (int)(0.5 * mmhoehe);
			hrulemidY += (int)(0.5 * mmhoehe);
			int hruleEndY = hrulemidY;
			pg.DrawLine(BlackPen, ergebnisrahmen.Left, hrulemidY, ergebnisrahmen.Right, hrulemidY);
			int yTabelleOben = hrulemidY;
			// Top of the first row. The result loop restarts from here so both loops produce the
			// same row rectangles.
			int yMessungStart = fruleRechteck.Bottom;
			int maxStreifen = 33;
			// Strips run from minStreifen up to but not including maxStreifen, which is 8 to 32
			// without a kit. A kit StreifenStart of 0 keeps the start at 8.
			if (testidx >= 0) maxStreifen = Ini.m_Kits[testidx].Streifenzahl;
			int minStreifen = 8;
			if (testidx >= 0 && Ini.m_Kits[testidx].StreifenStart != 0) minStreifen = Ini.m_Kits[testidx].StreifenStart;
			//
			string zielOffene = "0.00";
			string zielInfo = "0.35";
			string zielRisiko = "0.70";
			// Parsed with the invariant culture, so the thresholds are 0.35 and 0.70 whatever the
			// system decimal separator.
			double zielOffeneDbl = Convert.ToDouble(zielOffene, CultureInfo.InvariantCulture);
			double zielInfoDbl = Convert.ToDouble(zielInfo, CultureInfo.InvariantCulture);
			double zielRisikoDbl = Convert.ToDouble(zielRisiko, CultureInfo.InvariantCulture);

			for (int i = minStreifen; i < maxStreifen; i++)
			{
				// Each row sits one pixel below the previous one and is dy tall.
				fruleRechteck.Y = fruleRechteck.Bottom + 1;

				fruleRechteck.Height = (int)(dy);
				fruleRechteck.X = left4KittextX;

				fruleRechteck.Width = ergebnisrahmen.Right - left4KittextX;
				string text = string.Empty;
				if (testidx >= 0)
				{
					text = Ini.m_Kits[testidx].Allergen[i];
					// The marker is stripped before printing; in the result loop it flags rows
					// that get shading instead of a class digit and bar.
					text = text.Replace("#tiga#", "");   // substring of Text
					pg.DrawString(text, pstdfont, BlackBrush, fruleRechteck, Linksbuendig);
				}
			}
			// The table height ends at the last row. With an empty strip range it covers only the
			// header.
			ergebnisrahmen.Height = fruleRechteck.Bottom - ergebnisrahmen.Top;
			//
			pg.FillRectangle(grauBrush, left4wellX, hrulemidY, left4rangeX - left4wellX, ergebnisrahmen.Bottom - hrulemidY);

			// The frame and column rules are drawn after the rows. The midX and xgrenze2 rules
			// skip the IgG label row.
			pg.DrawLine(BlackPen, ergebnisrahmen.Left, ergebnisrahmen.Top, ergebnisrahmen.Left, ergebnisrahmen.Bottom);
			pg.DrawLine(BlackPen, ergebnisrahmen.Left, ergebnisrahmen.Bottom, ergebnisrahmen.Right, ergebnisrahmen.Bottom);
			pg.DrawLine(BlackPen, ergebnisrahmen.Left, ergebnisrahmen.Top, ergebnisrahmen.Right, ergebnisrahmen.Top);
			pg.DrawLine(BlackPen, ergebnisrahmen.Right, ergebnisrahmen.Top, ergebnisrahmen.Right, ergebnisrahmen.Bottom);

			pg.DrawLine(BlackPen, left4wellX, ergebnisrahmen.Top, left4wellX, ergebnisrahmen.Bottom);
			pg.DrawLine(BlackPen, left4rangeX, yIgGZeile, left4rangeX, ergebnisrahmen.Bottom);
			pg.DrawLine(BlackPen, midX, ergebnisrahmen.Top, midX, yIgGZeile);
			pg.DrawLine(BlackPen, midX, hrulemidY, midX, ergebnisrahmen.Bottom);
			//
			pg.DrawLine(BlackPen, xgrenze2, ergebnisrahmen.Top, xgrenze2, yIgGZeile);
			pg.DrawLine(BlackPen, xgrenze2, hrulemidY, xgrenze2, ergebnisrahmen.Bottom);

			//        Ergebnisse

			fruleRechteck.Y = yMessungStart - (int)dy;
			string varstringout = string.Empty;
			// Starts one row above the first row, so Bottom + 1 in the loop gives the same Y as in
			// the name loop.
			fruleRechteck.Height = (int)dy;
			for (int i = minStreifen; i < maxStreifen; i++)
			{
				fruleRechteck.Y = fruleRechteck.Bottom + 1;
				fruleRechteck.Height = (int)dy;
				fruleRechteck.X = left4wellX;
				fruleRechteck.Width = left4rangeX - left4wellX;

				double tempval4Result = chip.GetUwert(i);
				double extValue = 0.0;

				string txtResult = "0";
				Color innenfarbe = Color.Blue;
				// Below 0.35 a row is class "0" with a blue bar, from 0.35 it is "1" light gray,
				// and from 0.70 it is "2" orange red. The second test overrides the first, so 0.5
				// gives "1" and 0.9 gives "2".
				if (tempval4Result >= y_kontroll)
				{
					txtResult = "1";
					extValue = 0.1; // gilt bei allen Kits: 2009.05.25
					innenfarbe = Color.LightGray;
				}
				if (tempval4Result >= 0.70)
				{
					txtResult = "2";
					extValue = 0.2;
					innenfarbe = Color.OrangeRed;
				}
				//
				SolidBrush innenfarb_brush = new SolidBrush(innenfarbe);
				string allergenname = string.Empty;
				if (testidx >= 0) allergenname = Ini.m_Kits[testidx].Allergen[i];
				// Name enthält #tiga#, entferne das, bleibe aber bei ohne #tiga#
				bool TestName_eq_lz = string.IsNullOrEmpty(allergenname) || allergenname.ToLower().IndexOf("#tiga#") >= 0;
				allergenname = allergenname.Replace("#tiga#", "");
				if (!TestName_eq_lz) pg.DrawString(txtResult, pstdfont, BlackBrush, fruleRechteck, Zentriert);
				
				fruleRechteck.X = left4rangeX;
				fruleRechteck.Width = midX - left4rangeX;

				if (TestName_eq_lz)
				{
					Rectangle faerbungsRechteck = new Rectangle();
					faerbungsRechteck.X = fruleRechteck.X + 1;
					faerbungsRechteck.Y = fruleRechteck.Y - 1;
					faerbungsRechteck.Width = fruleRechteck.Width - 2;
					faerbungsRechteck.Height = fruleRechteck.Height;

					if (tempval4Result < zielInfoDbl)
					{
						pg.FillRectangle(Globals.GreyPrintSaveRed, faerbungsRechteck);
					}
					else if (tempval4Result < zielRisikoDbl)
					{
						pg.FillRectangle(Globals.GreyPrintSaveGrey, faerbungsRechteck);
					}
				}

				// Above 100 only ">100 " is printed, right-aligned at three fifths of the value
				// cell like the integer part below.
				if (tempval4Result > 100)
				{
					varstringout = ">100 ";
					fruleRechteck.Width = 3 * fruleRechteck.Width / 5;
					pg.DrawString(varstringout, pstdfont, BlackBrush, fruleRechteck, Rechtsbuendig);
				}
				else if (tempval4Result > 10)
				{
					// Adding 0.4 and then truncating rounds up only from .6: 12.6 gives 13, while
					// 12.5 gives 12.
					varstringout = ((int)(tempval4Result + 0.4)).ToString("D");
					fruleRechteck.Width = 3 * fruleRechteck.Width / 5;
					pg.DrawString(varstringout, pstdfont, BlackBrush, fruleRechteck, Rechtsbuendig);
				}
				else
				{
					// One decimal above 1, "<0.15" below 0.15, else two decimals. These use the
					// current culture, so the separator may be a comma.
					if (tempval4Result > 1) varstringout = tempval4Result.ToString("F1");
					else if (tempval4Result < y_minimal) varstringout = "<" + y_minimal.ToString("0.00");
					else varstringout = tempval4Result.ToString("F2");
					// Splits at the separator. The integer part goes right-aligned in the left
					// three fifths of the cell, and a period plus the fraction goes left-aligned
					// just after it, so points line up down the column. Example: 3.47 becomes
					// "3.5", printed as "3" and ".5".
					int decimalpointindex = varstringout.IndexOf('.');
					if (decimalpointindex < 0) decimalpointindex = varstringout.IndexOf(',');
					string praecomma = varstringout.Substring(0, decimalpointindex);
					varstringout = "." + varstringout.Substring(decimalpointindex + 1);
					//
					fruleRechteck.Width = 3 * fruleRechteck.Width / 5;
					pg.DrawString(praecomma, pstdfont, BlackBrush, fruleRechteck, Rechtsbuendig);
					fruleRechteck.X = fruleRechteck.Right - 4;
					fruleRechteck.Width = midX - fruleRechteck.Left;
					pg.DrawString(varstringout, pstdfont, BlackBrush, fruleRechteck, Linksbuendig);
				}
				// Row separator up to midX, half a millimetre above the row bottom. It is left out
				// under the last row, where the table's bottom rule follows.
				if (i != maxStreifen - 1) pg.DrawLine(BlackPen, ergebnisrahmen.Left, fruleRechteck.Bottom - (int)(0.5 * mmhoehe), midX, fruleRechteck.Bottom - (int)(0.5 * mmhoehe));

				// Histogramm austragen
				if (!TestName_eq_lz)
				{
					// Clamps to the scale range so the bar width stays between 0 and the scale
					// width.
					if (tempval4Result > 100) tempval4Result = 100;
					if (tempval4Result < y_kontroll) tempval4Result = y_kontroll;
					tempval4Result = Math.Log10(tempval4Result / y_kontroll);
					//
					System.Drawing.Rectangle fruleRechteckRes = fruleRechteck;
					fruleRechteckRes.Y += (int)(0.5 * mmhoehe);
					fruleRechteckRes.Height -= (int)(2 * mmhoehe);
					fruleRechteckRes.X = midX;
					// Uses the same log mapping as the header ticks, so 0.70 ends at xgrenze2 and
					// 10 at xmaxtable.
					fruleRechteckRes.Width = (int)(normalrangelinerechts * tempval4Result / Math.Log10(100 / y_kontroll));
					pg.FillRectangle(innenfarb_brush, fruleRechteckRes);
					pg.DrawRectangle(BlackPen, fruleRechteckRes);
					fruleRechteckRes.Y++;
					// Drawing the outline twice, one pixel apart, gives a thicker border.
					fruleRechteckRes.X++;
					pg.DrawRectangle(BlackPen, fruleRechteckRes);
				}
				// A new brush is created for each row, so each one is disposed here.
				innenfarb_brush.Dispose();
			}
			// Redraws the lower header rule where the gray class column fill covered it.
			pg.DrawLine(BlackPen, ergebnisrahmen.Left, hruleEndY, ergebnisrahmen.Right, hruleEndY);
			int textLeft4X = left4wellX;
			int left4kitkey = left4KittextX;

			//
			int abstand = 10;
			// besitzt die Demo nicht 
			if (chip.Is_EuroBio) abstand = 10;
			// The legend title goes 15 pixels below the table and the legend box 40 pixels below
			// it. The box has four rows, each a quarter of its 60 pixel height.
			System.Drawing.Rectangle legendenTitelRahmen = new System.Drawing.Rectangle(druckrahmen.Left, ergebnisrahmen.Bottom + abstand + 5, druckrahmen.Width, 20);
			pg.DrawString(Ini.m_Printtext[30], pfettfont, BlackBrush, legendenTitelRahmen, Linksbuendig);
			//
			System.Drawing.Rectangle legendenRahmen = new System.Drawing.Rectangle(druckrahmen.Left, ergebnisrahmen.Bottom + 4 * abstand, druckrahmen.Width, 60);
			int middle4B = (druckrahmen.Left + druckrahmen.Right) / 2;
			fruleRechteck.X = legendenRahmen.Left;
			fruleRechteck.Width = legendenRahmen.Width / 2;
			//
			left4wellX = legendenRahmen.Left + (int)(legendenRahmen.Width / 2 * 0.14);
			// Legend columns sit at 14, 40 and 60 percent of half the page width. From here on
			// these variables no longer hold table positions.
			left4rangeX = legendenRahmen.Left + (int)(legendenRahmen.Width / 2 * 0.40);
			midX = left4rangeX + (int)(legendenRahmen.Width / 2 * 0.20);

			// Only the legend heading row is shaded. The gray brush is not used after this.
			pg.FillRectangle(grauBrush, legendenRahmen.Left, legendenRahmen.Top, legendenRahmen.Width, legendenRahmen.Height / 4);
			grauBrush.Dispose();

			pg.DrawRectangle(BlackPen, legendenRahmen);
			pg.DrawLine(BlackThinPen, left4wellX, legendenRahmen.Top, left4wellX, legendenRahmen.Bottom);
			pg.DrawLine(BlackThinPen, left4rangeX, legendenRahmen.Top, left4rangeX, legendenRahmen.Bottom);
			pg.DrawLine(BlackThinPen, midX, legendenRahmen.Top, midX, legendenRahmen.Bottom);

			fruleRechteck.Y = legendenRahmen.Top;
			fruleRechteck.Height = legendenRahmen.Height / 4;
			fruleRechteck.X = legendenRahmen.Left;
			fruleRechteck.Width = left4wellX - fruleRechteck.Left;
			pg.DrawString(Ini.m_Formtext[20], perklfettfont, BlackBrush, fruleRechteck, Zentriert);
			fruleRechteck.X = left4wellX;
			fruleRechteck.Width = left4rangeX - fruleRechteck.Left;
			pg.DrawString(Ini.m_Printtext[2] + " IgG [kU / l]", perklfettfont, BlackBrush, fruleRechteck, Zentriert);
			fruleRechteck.X = left4rangeX;
			fruleRechteck.Width = midX - left4rangeX;
			pg.DrawString(Ini.m_Printtext[3], perklfettfont, BlackBrush, fruleRechteck, Zentriert);
			fruleRechteck.X = midX;
			fruleRechteck.Width = legendenRahmen.Right - midX;
			pg.DrawString("  " + Ini.m_Printtext[38], perklfettfont, BlackBrush, fruleRechteck, Linksbuendig);
			for (int kommentarindex = 0; kommentarindex < 3; kommentarindex++)
			{
				// Draws the rule under the previous legend row, then moves to the next quarter.
				// Rows 1 to 3 describe classes 0, 1 and 2 with the same limits as the result loop.
				pg.DrawLine(BlackThinPen, legendenRahmen.Left, fruleRechteck.Bottom, legendenRahmen.Right, fruleRechteck.Bottom);
				fruleRechteck.Y = legendenRahmen.Top + (kommentarindex + 1) * legendenRahmen.Height / 4;
				fruleRechteck.X = legendenRahmen.Left;
				fruleRechteck.Width = left4wellX - fruleRechteck.Left;
				pg.DrawString(kommentarindex.ToString("D"), perklfont, BlackBrush, fruleRechteck, Zentriert);
				fruleRechteck.X = left4wellX;
				fruleRechteck.Width = left4rangeX - left4wellX;
				if (kommentarindex == 0) pg.DrawString("< 0.35", perklfont, BlackBrush, fruleRechteck, Zentriert);
				else if (kommentarindex == 1) pg.DrawString("0.35 - < 0.70", perklfont, BlackBrush, fruleRechteck, Zentriert);
				else pg.DrawString(">= 0.70", perklfont, BlackBrush, fruleRechteck, Zentriert);
				//
				fruleRechteck.X = left4rangeX;
				fruleRechteck.Width = midX - left4rangeX;
				// The explanation and comment tables need at least three entries, one per class.
				pg.DrawString(Ini.m_ErklaertextInfectology[kommentarindex], perklfont, BlackBrush, fruleRechteck, Zentriert);
				fruleRechteck.X = midX;
				fruleRechteck.Width = legendenRahmen.Right - midX;
				pg.DrawString("  " + Ini.m_KommentartextInfectology[kommentarindex], perklfont, BlackBrush, fruleRechteck, Linksbuendig);
			}
			// 
			int detectWhenReportStarts = fruleRechteck.Bottom + 30;
			System.Drawing.Rectangle kommentarrahmen = new System.Drawing.Rectangle();
			//
			fruleRechteck.Y = fruleRechteck.Bottom + 40;
			// The report block text starts 40 pixels below the legend, and its heading is placed
			// 1.5 dy higher.
			fruleRechteck.Height = (int)(dy);
			fruleRechteck.X = textLeft4X;
			fruleRechteck.Width = ergebnisrahmen.Right - textLeft4X;
			int kitWellMitteX = (left4kitkey - textLeft4X) / 2 + textLeft4X;
			//
			fruleRechteck.Y = fruleRechteck.Y - (int)(1.5 * dy);
			fruleRechteck.X = legendenRahmen.Left;
			pg.DrawString(Ini.m_Printtext[31], pfettfont, BlackBrush, fruleRechteck, Linksbuendig);

			fruleRechteck.Y += (int)(1.5 * dy);
			fruleRechteck.X = left4KittextX;
			// Testergebnisse
			pg.DrawString(Ini.m_Printtext[32], pstdfont, BlackBrush, fruleRechteck, Linksbuendig);
			// Spacing between report lines is one dy after the first and fifth lines, 1.5 dy
			// elsewhere, and half a dy after the last.
			fruleRechteck.Y += (int)(1.0 * dy);
			//  Eigenschaften
			pg.DrawString(Ini.m_Printtext[33], pstdfont, BlackBrush, fruleRechteck, Linksbuendig);
			fruleRechteck.Y += (int)(1.5 * dy);
			//Probengeschichte:
			pg.DrawString(Ini.m_Printtext[34], pstdfont, BlackBrush, fruleRechteck, Linksbuendig);
			fruleRechteck.Y += (int)(1.5 * dy);
			//  Manualeval
			pg.DrawString(Ini.m_Printtext[35], pstdfont, BlackBrush, fruleRechteck, Linksbuendig);
			fruleRechteck.Y += (int)(1.5 * dy);
			//  Erläut
			pg.DrawString(Ini.m_Printtext[36], pstdfont, BlackBrush, fruleRechteck, Linksbuendig);
			//
			fruleRechteck.Y += (int)(1.0 * dy);
			//  Juristische Hinweise
			pg.DrawString(Ini.m_Printtext[37], pstdfont, BlackBrush, fruleRechteck, Linksbuendig);
			//
			fruleRechteck.Y += (int)(0.5 * dy);
			//
			int remarkstop = fruleRechteck.Bottom;
			// Box around the report block, from 30 pixels below the legend to 10 pixels past its
			// last line.
			pg.DrawRectangle(BlackPen, new System.Drawing.Rectangle(druckrahmen.Left, detectWhenReportStarts,
																							druckrahmen.Width, remarkstop - detectWhenReportStarts + 10));
			ergebnisrahmen.Height += remarkstop - detectWhenReportStarts + 40;
			//
			kommentarrahmen = new System.Drawing.Rectangle(druckrahmen.Left, fruleRechteck.Bottom + 3 * abstand,
														   druckrahmen.Width, 0);
			// maximales Kommentarfeld
			kommentarrahmen.Height = druckrahmen.Bottom - kommentarrahmen.Y;
			// The comment frame runs from 30 pixels below the report block to the bottom of the
			// printable area.
			fruleRechteck.Y = kommentarrahmen.Y;
			fruleRechteck.X = kommentarrahmen.Left;
			fruleRechteck.Width = kommentarrahmen.Width;
			fruleRechteck.Height = (int)(1.5 * dy);
			// An empty comment shows only the heading, and no heading at all when
			// printSimpleReport is 2.
			if (string.IsNullOrEmpty(chip.Comment.Text))
			{
				// leerer Kommentar, nur bei kurzem Bericht frei geben zum Kommentieren
				if (printSimpleReport != 2)
				{
					pg.DrawString(Ini.m_Printtext[7], pgrossfont, BlackBrush, fruleRechteck, Linksbuendig);
					fruleRechteck.Y += (int)(1.5 * dy);
				}
			}
			else
			{
				// Kommentar hat Inhalt!
				pg.DrawString(Ini.m_Printtext[7], pgrossfont, BlackBrush, fruleRechteck, Linksbuendig);
				fruleRechteck.Y += (int)(1.5 * dy);
				int temp_Anz_kommentar_zeilen = chip.Comment.Lines.GetLength(0);
				// falls soviele Zeilen vorliegen, daß der Kommentar Rahmen überschritten wird, werden die Zeilen einfach ineinander laufen gelassen! 
				double temp_hoehe_line_factor = 1;
				// If the lines do not fit at full row height, the row height and font shrink by
				// the frame height per line divided by the row height. Example: a 200 pixel frame,
				// 20 lines and 28 pixel rows give 10 < 28, a factor of about 0.36 and 10 pixel
				// rows. Note that 200/20 is integer division.
				if (kommentarrahmen.Height / temp_Anz_kommentar_zeilen < fruleRechteck.Height)
				{
					temp_hoehe_line_factor = (double)kommentarrahmen.Height / temp_Anz_kommentar_zeilen / fruleRechteck.Height;
					fruleRechteck.Height = (int)(fruleRechteck.Height * temp_hoehe_line_factor);
					// The smaller font, in pstdfont's family, is assigned to pgrossfont itself, so
					// later drawing with pgrossfont uses that size.
					pgrossfont = new System.Drawing.Font(pstdfont.FontFamily, (float)(pgrossfont.Size * temp_hoehe_line_factor));
				}
				//

				for (int i = 0; i < temp_Anz_kommentar_zeilen; i++)
				{
					pg.DrawString(chip.Comment.Lines[i], pgrossfont, BlackBrush, fruleRechteck, LinksObenbuendig);
					// Lines advance by dy scaled as the row height, so a long comment stays in the frame.
					fruleRechteck.Y += (int)(temp_hoehe_line_factor * dy);
				}
			}
			pg.DrawRectangle(BlackPen, kommentarrahmen);
			//
			int tUnterschriftsTop = fruleRechteck.Bottom;
			//
			fruleRechteck.Y = kommentarrahmen.Bottom - 3 * (int)dy;
			// The signature caption goes in the right third of the comment frame, three dy above
			// its bottom.
			fruleRechteck.Height = (int)(1.5 * dy);
			fruleRechteck.X = (kommentarrahmen.Left + 2 * kommentarrahmen.Right) / 3;
			fruleRechteck.Width = kommentarrahmen.Right - fruleRechteck.Left;
			pg.DrawString(Ini.m_Printtext[4], pstdfont, BlackBrush, fruleRechteck, Linksbuendig);
			tUnterschriftsTop = fruleRechteck.Bottom;
			if (!string.IsNullOrEmpty(Ini.m_Arzt))
			{
				// When set, the physician's name goes one dy below the caption, centered in the
				// same right-third box.
				fruleRechteck.Y = kommentarrahmen.Bottom - 2 * (int)dy;
				fruleRechteck.Height = (int)dy;
				pg.DrawString("( " + Ini.m_Arzt + " )", pstdfont, BlackBrush, fruleRechteck, Zentriert);
			}
			// physicanstamp gibt es hier nicht! 
		}
	}
}
