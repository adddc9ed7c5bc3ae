/*
 * Draws the total-IgA result section of a printed report for the current record: a header with a
 * log-scaled class axis, one row per kit position with name, class, value and bar, then a class
 * explanation table, a threshold legend, and a comment and signature box. PrintSchleifeIGATotal
 * works from top to bottom, and each block places itself below the previous one through the shared
 * rectangle r and the running positions skaly1, skaly2, toptext and ar. The column x positions
 * computed at the start serve the header, grid lines and result rows. They are then reassigned for
 * the explanation table, after c1 has kept the old class column edge for the legend. Kit settings
 * and threshold texts come from Ini by the record's TestKit index, and the fonts, pens, brushes
 * and alignment formats are members of the partial class.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace Dalnerel
{
	public partial class Bio_Frame
	{
		/// <summary>
		/// Lays out the section from ergebnisrahmen (table area) and druckrahmen (printable area).
		/// Both are Rectangle structs passed by value, so the height changes made to ergebnisrahmen
		/// below stay local and only steer where later blocks go.
		/// </summary>
		private void PrintSchleifeIGATotal(Graphics pg, Rectangle ergebnisrahmen, Rectangle druckrahmen)
		{
			// Every measured value, the kit index, the quality flag and the comment used below are
			// read from this one record.
			Bio_Chip chp = Data_Set.GetCurRecord();

			// Setting the assay by kit
			int assayindx = chp.TestKit; string assay = string.Empty;
			// A negative TestKit means no kit is set; the row range then falls back to defaults
			// and no row names are read.
			if (assayindx >= 0) assay = Ini.m_Kits[assayindx].Bezeichnung.Substring(0, 3);

			// vs is the standard row height, 4.8 mm scaled by mmhoehe; most vertical steps below
			// are multiples of it.
			double vs = 4.8 * mmhoehe;

			// Values below skalenanfang get zero-width bars; values below Grenze print as "<0.15".
			double skalenanfang = 0.3;
			double Grenze = 0.15;

			int randlinks = ergebnisrahmen.Left + (int)(2 * mmbreite);
			int mitte = (druckrahmen.Left + druckrahmen.Right) / 2;

			// aus_links starts two thirds of the way from randlinks to mitte, and aus_ende a third
			// further toward mitte. aus_links is then moved left so the class column
			// aus_links..aus_ende is 5/4 as wide. With randlinks 100 and mitte 700 this gives 500,
			// then 566, then 566 - 330/4 = 484.
			int aus_links = (2 * mitte + randlinks) / 3;
			int aus_ende = (2 * aus_links + mitte) / 3;
			aus_links = aus_ende - (5 * (aus_ende - aus_links) / 4);

			Rectangle r = new Rectangle();

			//
			//	Ergebnistabelle
			//

			// IgA total

			r.Y = ergebnisrahmen.Top + 1;
			r.Height = (int)(5 * mmhoehe);

			r.X = randlinks;
			r.Width = aus_links - ergebnisrahmen.Left;
			// Height is doubled so the heading can wrap to two lines, then halved again because
			// the gray band and the next header rows use the single height.
			r.Height *= 2;

			pg.DrawString(Ini.m_Formtext[19], pfettfont, BlackBrush, r, Linksbuendig);
			r.Height /= 2;

			// program is showing crash if autoimmun logo is not available
			// so error checking is enforced.
			Bitmap autoimmun;
			// If the embedded logo cannot be loaded, Abort is called and the method returns, so
			// nothing after the heading is drawn.
			try {
				autoimmun = new Bitmap(Dalnerel.Properties.Resources.Logo_autoimmune);
			}
			catch {
				Abort("Logo file autoimmune not found!");
				return;
			}

			Rectangle rx = r;
			// The logo box is 30 by 30 units, ending 20 units left of aus_links and 5 below the
			// top.
			rx.X = aus_links - 30 - 20;
			rx.Y = rx.Y + 5;
			rx.Height = 30;
			rx.Width = 30;

			// Resize the image proportionately within rectangle rx.
			double rat = (double)autoimmun.Width / autoimmun.Height;
			// Only the height shrinks: an image 120 wide and 60 high has rat 2, so the box becomes
			// 30 by 15. Images taller than wide keep the full 30 by 30 box.
			if ((double)rx.Width / rx.Height < rat)
			{
				// proportinately change the height
				rx.Height = (int)(rx.Width / rat);

			}

			pg.DrawImage(autoimmun, rx);

			// This one brush is reused for every gray fill in the section.
			SolidBrush LightGrayBrush = new SolidBrush(Color.LightGray);
			pg.FillRectangle(LightGrayBrush, aus_links, ergebnisrahmen.Top, ergebnisrahmen.Right - aus_links, r.Height + 2);

			r.X = aus_links;
			r.Width = aus_ende - aus_links + 40;
			pg.DrawString(Ini.m_Formtext[20], pfettfont, BlackBrush, r, LinksObenbuendig);

			// IgA total : Skala

			int ende_uw = ergebnisrahmen.Right - mitte;

			// Log scale from skalenanfang (0.3) at mitte to 100 at the right frame: x = mitte + ende_uw *
			// log10(v/0.3) / log10(100/0.3). So bk equals mitte, and 10.0 lands at about 0.60 of
			// ende_uw. Bar widths below use the same mapping, so the bars line up with these
			// marks.
			int bk = mitte + (int)(ende_uw * Math.Log10(0.3 / skalenanfang) / Math.Log10(100 / skalenanfang));
			int gr = mitte + (int)(ende_uw * Math.Log10(0.8 / skalenanfang) / Math.Log10(100 / skalenanfang));
			int sg = mitte + (int)(ende_uw * Math.Log10(4.5 / skalenanfang) / Math.Log10(100 / skalenanfang));
			int aw = mitte + (int)(ende_uw * Math.Log10(10.0 / skalenanfang) / Math.Log10(100 / skalenanfang));

			// These thresholds must stay equal to the values used for bk, gr, sg and aw, so that a
			// row's class matches the scale segment its bar ends in.
			double wbk = 0.3;
			double wgr = 0.8;
			double wsg = 4.5;
			double waw = 10.0;

			// Class numbers 1 to 4 are centered between neighbouring marks, starting one mm right
			// of each mark; class 4 runs to the right frame.
			r.X = bk + (int)mmbreite;
			r.Width = gr - r.Left;
			pg.DrawString("1", pkleinfettfont, BlackBrush, r, Zentriert);

			r.X = gr + (int)mmbreite;
			r.Width = sg - r.Left;
			pg.DrawString("2", pkleinfettfont, BlackBrush, r, Zentriert);

			r.X = sg + (int)mmbreite;
			r.Width = aw - r.Left;
			pg.DrawString("3", pkleinfettfont, BlackBrush, r, Zentriert);

			r.X = aw + (int)mmbreite;
			r.Width = ergebnisrahmen.Right - r.Left;
			pg.DrawString("4", pkleinfettfont, BlackBrush, r, Zentriert);

			// Moves down by one row plus one mm to the second header line, which holds the unit
			// label and the tick values.
			r.Y += (int)vs + (int)mmhoehe;
			r.Height = (int)(5 * mmhoehe);
			r.X = aus_ende;
			r.Width = mitte - aus_ende;
			pg.DrawString("IgA [kU/l]", pfettfont, BlackBrush, r, Zentriert);

			r.X = mitte + (int)mmbreite;
			r.Width = ergebnisrahmen.Right - r.Left;

			// skaly1 and skaly2 bound the tick-label row; the vertical grid lines below stop at
			// skaly1 and resume at skaly2 so they do not cross the labels.
			int skaly1 = r.Top - 1;

			pg.FillRectangle(LightGrayBrush, aus_links, skaly1, aus_ende - aus_links, r.Bottom - skaly1);
			pg.DrawLine(BlackPen, aus_ende, skaly1, ergebnisrahmen.Right, skaly1);

			// Each tick label starts a little left of its mark, further for the wider "10.0", so
			// the text sits roughly over the mark.
			r.X = bk - (int)(2.2 * mmbreite);
			r.Width = ergebnisrahmen.Right - r.Left;
			pg.DrawString("0.3", pkleinfont, BlackBrush, r, Linksbuendig);

			r.X = gr - (int)(2.2 * mmbreite);
			r.Width = ergebnisrahmen.Right - r.Left;
			pg.DrawString("0.8", pkleinfont, BlackBrush, r, Linksbuendig);

			r.X = sg - (int)(2.1 * mmbreite);
			r.Width = ergebnisrahmen.Right - r.Left;
			pg.DrawString("4.5", pkleinfont, BlackBrush, r, Linksbuendig);

			r.X = aw - (int)(3.6 * mmbreite);
			r.Width = ergebnisrahmen.Right - r.Left;
			pg.DrawString("10.0", pkleinfont, BlackBrush, r, Linksbuendig);

			int skaly2 = r.Bottom;

			// Two horizontal lines half a mm apart close the header; the second one, skaly2, is
			// the top of the first data row.
			pg.DrawLine(BlackPen, ergebnisrahmen.Left, r.Bottom, ergebnisrahmen.Right, r.Bottom);

			r.Height += (int)(0.5 * mmhoehe);
			skaly2 += (int)(0.5 * mmhoehe);
			pg.DrawLine(BlackPen, ergebnisrahmen.Left, skaly2, ergebnisrahmen.Right, skaly2);

			int skaly = skaly2;
			int dtop = r.Bottom;

			// IgA total : Zeilen
			int streifenzahl = 33;
			// Without a kit, rows 8 to 32 are laid out; a kit StreifenStart of 0 also keeps the
			// start at 8.
			if (assayindx >= 0) streifenzahl = Ini.m_Kits[assayindx].Streifenzahl;
			int totalstart = 8;
			if (assayindx >= 0 && Ini.m_Kits[assayindx].StreifenStart != 0) totalstart = Ini.m_Kits[assayindx].StreifenStart;
			// Text 17 is the red/gray boundary and text 18 the upper gray bound for the row fills.
			// All three strings are also printed unchanged in the legend, so its labels match the
			// fills.
			string tigagrenze = Ini.GetTotalIGATexts(16, chp.TestKit);
			string tigabereich = Ini.GetTotalIGATexts(17, chp.TestKit);
			string tigayellowcutoff = Ini.GetTotalIGATexts(18, chp.TestKit);

			double dblgrenze = Convert.ToDouble(tigagrenze, System.Globalization.CultureInfo.InvariantCulture);
			double dblbereich = Convert.ToDouble(tigabereich, System.Globalization.CultureInfo.InvariantCulture);
			double dblYellowcutoff = Convert.ToDouble(tigayellowcutoff, System.Globalization.CultureInfo.InvariantCulture);

			// Rows run from totalstart up to streifenzahl - 1. Without a kit, the defaults 8 and 33
			// apply, but no names are drawn.
			for (int i = totalstart; i < streifenzahl; i++)
			{
				// Each row starts 1 unit below the previous one, the first at skaly2 + 1.
				r.Y = r.Bottom + 1;
				r.Height = (int)vs;

				r.X = randlinks;
				r.Width = ergebnisrahmen.Right - randlinks;

				string txt = string.Empty;
                if (assayindx > -1)
                {
                    // The "#tiga#" marker only flags the row for total-IgA treatment and is
                    // removed before printing.
                    txt = Ini.m_Kits[assayindx].Allergen[i];
                    txt = txt.Replace("#tiga#", "");
                    pg.DrawString(txt, pstdfont, BlackBrush, r, Linksbuendig);
                }

			}

			// The frame height now reaches the last name row; the box lines, the gray class fill
			// and the grid lines below end there.
			ergebnisrahmen.Height = r.Bottom - ergebnisrahmen.Top;
			pg.FillRectangle(LightGrayBrush, aus_links, skaly2 + 0, aus_ende - aus_links, ergebnisrahmen.Bottom - skaly2);

			pg.DrawLine(BlackPen, ergebnisrahmen.Left, ergebnisrahmen.Top, ergebnisrahmen.Left, ergebnisrahmen.Bottom);
			pg.DrawLine(BlackPen, ergebnisrahmen.Left, ergebnisrahmen.Bottom, ergebnisrahmen.Right, ergebnisrahmen.Bottom);

			pg.DrawLine(BlackPen, ergebnisrahmen.Left, ergebnisrahmen.Top, ergebnisrahmen.Right, ergebnisrahmen.Top);
			pg.DrawLine(BlackPen, ergebnisrahmen.Right, ergebnisrahmen.Top, ergebnisrahmen.Right, ergebnisrahmen.Bottom);

			// Senkrechten
			pg.DrawLine(BlackPen, aus_ende, ergebnisrahmen.Top, aus_ende, ergebnisrahmen.Bottom);

			pg.DrawLine(BlackPen, aus_ende, skaly1, aus_ende, ergebnisrahmen.Bottom);
			// Scale marks and mitte are drawn in two pieces, above skaly1 and below skaly2.
			pg.DrawLine(BlackPen, mitte, ergebnisrahmen.Top, mitte, skaly1);

			pg.DrawLine(BlackPen, mitte, skaly2, mitte, ergebnisrahmen.Bottom);
			pg.DrawLine(BlackPen, bk, ergebnisrahmen.Top, bk, skaly1);

			pg.DrawLine(BlackPen, bk, skaly2, bk, ergebnisrahmen.Bottom);
			pg.DrawLine(BlackPen, gr, ergebnisrahmen.Top, gr, skaly1);

			pg.DrawLine(BlackPen, gr, skaly2, gr, ergebnisrahmen.Bottom);
			pg.DrawLine(BlackPen, sg, ergebnisrahmen.Top, sg, skaly1);

			pg.DrawLine(BlackPen, sg, skaly2, sg, ergebnisrahmen.Bottom);
			pg.DrawLine(BlackPen, aw, ergebnisrahmen.Top, aw, skaly1);

			pg.DrawLine(BlackPen, aw, skaly2, aw, ergebnisrahmen.Bottom);

			//	IgA total : Ergebnisspalte
			//
			r.Y = skaly - (int)vs;
			string cs = string.Empty;
			r.Height = (int)vs;
			for (int i = totalstart; i < streifenzahl; i++)
			{
				//
				//	Texte
				//
				r.Y = r.Bottom + 1;
				r.Height = (int)vs;

				r.X = aus_links;
				r.Width = aus_ende - aus_links;

				double w = chp.GetUwert(i);
				string klasse = "0";
				Color c = Color.DarkRed;
				double faktor = 0;
				// The checks are cumulative and must stay in ascending order, so the last
				// threshold met sets the class. A value below 0.3 keeps class 0 with faktor 0.
				if (w >= wbk) { klasse = "1"; faktor = 0.1; }
				if (w >= wgr) { klasse = "2"; faktor = 0.2; }
				if (w >= wsg) { klasse = "3"; faktor = 0.3; }
				if (w >= waw) { klasse = "4"; faktor = 0.5; }
				// Lightens the base color from 240 downward by faktor. With DarkRed (139,0,0) and
				// faktor 0.5 this gives (182,112,113). With faktor 0 it gives (240,240,240).
				// Math.Max keeps each channel at 1 or more.
				c = Color.FromArgb(Math.Max(1, 240 - (int)((255 - c.R) * faktor)),
					Math.Max(1, 240 - (int)((256 - c.G) * faktor)),
					Math.Max(1, 240 - (int)((255 - c.B) * faktor)));
				SolidBrush sb = new SolidBrush(c);

				string txt = string.Empty;

                if (assayindx > -1) txt = Ini.m_Kits[assayindx].Allergen[i];

				// A row is a total-IgA row when its kit name is empty or holds the marker in any
				// letter case, so every row counts as one when there is no kit. Such rows get no
				// class number and no bar, only a background fill chosen by value.
				bool istiga = string.IsNullOrEmpty(txt) || txt.ToLower().IndexOf("#tiga#") >= 0;

				bool isempty = string.IsNullOrEmpty(txt);

				// image control cor allowed invalid tests
				istiga = istiga || (chp.Invalid > Ini.qualityLimitFair);
				isempty = isempty || (chp.Invalid > Ini.qualityLimitFair);

				txt = txt.Replace("#tiga#", "");

				if (!istiga) pg.DrawString(klasse, pstdfont, BlackBrush, r, Zentriert);

				r.X = aus_ende;
				r.Width = mitte - aus_ende;

				if (istiga) // image control cor allowed invalid tests
				{
					// The fill is inset 1 unit at each side and raised by 1 to stay inside the
					// column lines. Values below dblbereich fill red, values from dblbereich to
					// below dblYellowcutoff fill gray, and higher values get no fill.
					Rectangle r1 = new Rectangle();
					r1.X = r.X + 1;
					r1.Y = r.Y - 1;
					r1.Width = r.Width - 2;
					r1.Height = r.Height;
					// first part
					if (w < dblbereich)
					{
						pg.FillRectangle(Globals.GreyPrintSaveRed, r1);
					}
					// second part
					else if (w < dblYellowcutoff)
					{
						pg.FillRectangle(Globals.GreyPrintSaveGrey, r1);
					}

				}


				if (!isempty)
				{
					if (w > 10.0)
					{
						txt = ">10 ";

						r.Width = 3 * r.Width / 5;
						pg.DrawString(txt, pstdfont, BlackBrush, r, Rechtsbuendig);
					}
					else
					{
						// Values above 1 get one decimal, values below Grenze print "<0.15", and
						// the rest get two decimals. For example, 3.456 gives "3.5", split into
						// "3" and ".5", and 0.1 gives "<0.15", split into "<0" and ".15". Exactly
						// 10.0 prints "10.0", not ">10".
						if (w > 1.0) txt = String.Format("{0:F1}", w);
						else
							if (w < Grenze) txt = "<" + Grenze.ToString("0.00");
							else txt = String.Format("{0:F2}", w);

						// String.Format and ToString use the current culture, so the separator may
						// be a comma; either way the fraction is reprinted with a point.
						int kommapos = txt.IndexOf('.');
						if (kommapos < 0) kommapos = txt.IndexOf(',');

						string vorkomma = txt.Substring(0, kommapos);
						txt = "." + txt.Substring(kommapos + 1);

						// The integer part is right-aligned in the left three fifths of the value
						// column, and the fraction starts 2 units left of that edge, so the
						// decimal points line up across rows.
						r.Width = 3 * r.Width / 5;
						pg.DrawString(vorkomma, pstdfont, BlackBrush, r, Rechtsbuendig);

						r.X = r.Right - 2;
						r.Width = mitte - r.Left;
						pg.DrawString(txt, pstdfont, BlackBrush, r, Linksbuendig);
					}
				}

				// Row separators run only from the left frame to mitte, half a mm above the row
				// bottom, and are skipped after the last row, whose lower edge is the frame.
				if (i != streifenzahl - 1)
					pg.DrawLine(BlackPen, ergebnisrahmen.Left, r.Bottom - (int)(0.5 * mmhoehe), mitte, r.Bottom - (int)(0.5 * mmhoehe));

				//
				//	Balken
				//
				if (!istiga)
				{
					// Clamping to [skalenanfang, 100] keeps the log at zero or above and the bar width
					// within 0..ende_uw. For example, 5.0 gives log10(16.7)/log10(333.3), about
					// 0.48 of ende_uw.
					if (w > 100.0) w = 100.0;
					if (w < skalenanfang) w = skalenanfang;

					// w now holds the log value and is not read again in this iteration. A value
					// at or below 0.3 gives a zero-width bar, drawn as an outline only.
					w = Math.Log10(w / skalenanfang);

					Rectangle r2 = r;
					r2.Y += (int)(0.5 * mmhoehe);
					r2.Height -= (int)(2 * mmhoehe);

					r2.X = mitte;
					r2.Width = (int)(ende_uw * w / Math.Log10(100.0 / skalenanfang));

					pg.FillRectangle(sb, r2);
					pg.DrawRectangle(BlackPen, r2);
					// Drawing the outline again, shifted one unit right and down, gives a
					// double-width border.
					r2.Y++;
					r2.X++;
					pg.DrawRectangle(BlackPen, r2);
				}
			}

			//
			// Erklärung und Indikation
			//
			int c1 = aus_ende;
			int c2 = randlinks;
			int xh = 20;
			// xh sets the vertical gaps between the later blocks and is halved for Is_EuroBio
			// records.
			if (chp.Is_EuroBio) xh = 10;


			Rectangle rh = new Rectangle(druckrahmen.Left, ergebnisrahmen.Bottom + xh + 5, druckrahmen.Width, 20);
			pg.DrawString(Ini.GetTotalIGATexts(15, chp.TestKit), pfettfont, BlackBrush, rh, Linksbuendig);

			// The explanation box is 60 units high in four rows of 15: a gray header row and three
			// data rows, split into a left and a right half at rbmitte.
			Rectangle rb = new Rectangle(druckrahmen.Left, ergebnisrahmen.Bottom + 4 * xh, druckrahmen.Width, 60);
			int rbmitte = (druckrahmen.Left + druckrahmen.Right) / 2;

			r.X = rb.Left;
			r.Width = rb.Width / 2;

			// aus_ende, aus_links and mitte are reused as column edges at 18% and 44% of each
			// half. With rb.Width 800 they are left + 72 and left + 176, then mitte is left + 472
			// and rmitte1 is left + 576.
			aus_ende = rb.Left + (int)((rb.Width / 2) * 0.18);
			aus_links = rb.Left + (int)((rb.Width / 2) * 0.44);

			mitte = aus_ende + rb.Width / 2;
			int rmitte1 = aus_links + rb.Width / 2;

			pg.FillRectangle(LightGrayBrush, rb.Left, rb.Top, rb.Width, rb.Height / 4);
			pg.DrawRectangle(BlackPen, rb);
			pg.DrawLine(BlackThinPen, aus_ende, rb.Top, aus_ende, rb.Bottom);
			pg.DrawLine(BlackThinPen, aus_links, rb.Top, aus_links, rb.Bottom);
			pg.DrawLine(BlackThinPen, mitte, rb.Top, mitte, rb.Bottom);
			pg.DrawLine(BlackThinPen, rmitte1, rb.Top, rmitte1, rb.Bottom);
			pg.DrawLine(BlackPen, rbmitte, rb.Top, rbmitte, rb.Bottom);

			r.Y = rb.Top;
			r.Height = rb.Height / 4;

			r.X = rb.Left;
			r.Width = aus_ende - r.Left;
			pg.DrawString(Ini.m_Formtext[20], perklfettfont, BlackBrush, r, Zentriert);

			r.X = aus_ende;
			r.Width = aus_links - r.Left;
			pg.DrawString(Ini.m_Printtext[2] + " IgA [kU/l]", perklfettfont, BlackBrush, r, Zentriert);

			r.X = aus_links;
			r.Width = rbmitte - aus_links;
			pg.DrawString(Ini.m_Printtext[3], perklfettfont, BlackBrush, r, Linksbuendig);

			r.X = rbmitte;
			r.Width = mitte - r.Left;
			pg.DrawString(Ini.m_Formtext[20], perklfettfont, BlackBrush, r, Zentriert);

			r.X = mitte;
			r.Width = rmitte1 - r.Left;
			pg.DrawString(Ini.m_Printtext[2] + " IgA [kU/l]", perklfettfont, BlackBrush, r, Zentriert);

			r.X = rmitte1;
			r.Width = rb.Right - rmitte1;
			pg.DrawString(Ini.m_Printtext[3], perklfettfont, BlackBrush, r, Linksbuendig);

			//
			// Zeile 1+2
			//
			// IgA
			for (int i = 0; i < 3; i++)
			{
				pg.DrawLine(BlackThinPen, rb.Left, r.Bottom, rb.Right, r.Bottom);

				r.Y = rb.Top + (i + 1) * rb.Height / 4;

				r.X = rb.Left;
				r.Width = aus_ende - r.Left;
				pg.DrawString(String.Format("{0:D}", i), perklfont, BlackBrush, r, Zentriert);

				r.X = aus_ende;
				r.Width = aus_links - aus_ende;

				switch (i)
				{
					case 0:
						pg.DrawString("<0.30", perklfont, BlackBrush, r, Zentriert); break;
					case 1:
						pg.DrawString("0.30 - <0.80", perklfont, BlackBrush, r, Zentriert); break;
					case 2:
						pg.DrawString("0.80 - <4.50", perklfont, BlackBrush, r, Zentriert); break;
				}

				r.X = aus_links;
				r.Width = rbmitte - aus_links;

				// Explanation texts are cut to 38 characters to fit their column.
				if (Ini.m_ErklaertextAutoimmun[i].Length > 38)
					pg.DrawString(Ini.m_ErklaertextAutoimmun[i].Substring(0, 38), perklfont, BlackBrush, r, Linksbuendig);
				else
					pg.DrawString(Ini.m_ErklaertextAutoimmun[i], perklfont, BlackBrush, r, Linksbuendig);

			}

			//
			//	Zeile 3+4
			//
			for (int i = 3; i < 5; i++)
			{
				r.Y = rb.Top + (i - 2) * rb.Height / 4;

				r.X = rbmitte;
				r.Width = mitte - r.Left;
				pg.DrawString(String.Format("{0:D}", i), perklfont, BlackBrush, r, Zentriert);

				r.X = mitte;
				r.Width = rmitte1 - mitte;

				if (i == 3)
					pg.DrawString("4.50 - <10", perklfont, BlackBrush, r, Zentriert);
				else
					pg.DrawString(" >= 10", perklfont, BlackBrush, r, Zentriert);

				r.X = rmitte1;
				r.Width = rb.Right - rmitte1;
				if (Ini.m_ErklaertextAutoimmun[i].Length > 38)
					pg.DrawString(Ini.m_ErklaertextAutoimmun[i].Substring(0, 38), perklfont, BlackBrush, r, Linksbuendig);
				else
					pg.DrawString(Ini.m_ErklaertextAutoimmun[i], perklfont, BlackBrush, r, Linksbuendig);
			}

			// After the loop, r is the right half's second data row, whose bottom is 15 units
			// above rb.Bottom, so the legend frame starts 15 units below the box.
			int toptext = r.Bottom + 30;

			Rectangle rect;


			// Legend text starts 40 units below that row, which is 10 below the frame top.
			r.Y = r.Bottom + 40;
			r.Height = (int)vs;

			r.X = randlinks;
			r.Width = ergebnisrahmen.Right - randlinks;

			// c2ende is the midpoint between randlinks and the old class column end, splitting the
			// legend into a range column and a text column.
			int c2ende = (c1 - c2) / 2 + c2;

			r.X = c2;
			pg.DrawString(Ini.GetTotalIGATexts(8, chp.TestKit), pfettfont, BlackBrush, r, Linksbuendig);

			r.Y += (int)(1.5 * vs);
			r.X = c2;

			rect = r;
			// The swatch stops 20 units before the text column, and its red matches the fill of
			// rows below dblbereich.
			rect.Width = c2ende - c2 - 20;
			pg.FillRectangle(Globals.GreyPrintSaveRed, rect);
			pg.DrawString(tigagrenze + " - < " + tigabereich, pstdfont, BlackBrush, r, Linksbuendig);

			r.X = c2ende;
			pg.DrawString(Ini.GetTotalIGATexts(9, chp.TestKit), pstdfont, BlackBrush, r, Linksbuendig);

			r.Y += (int)(1.0 * vs);
			pg.DrawString(Ini.GetTotalIGATexts(10, chp.TestKit), pstdfont, BlackBrush, r, Linksbuendig);

			r.Y += (int)(1.5 * vs);

			r.X = c2;

			rect = r;
			rect.Width = c2ende - c2 - 20;
			pg.FillRectangle(Globals.GreyPrintSaveGrey, rect);
			pg.DrawString(tigabereich + " - " + tigayellowcutoff, pstdfont, BlackBrush, r, Linksbuendig);

			r.X = c2ende;
			pg.DrawString(Ini.GetTotalIGATexts(11, chp.TestKit), pstdfont, BlackBrush, r, Linksbuendig);

			r.Y += (int)(1.0 * vs);
			pg.DrawString(Ini.GetTotalIGATexts(12, chp.TestKit), pstdfont, BlackBrush, r, Linksbuendig);

			r.Y += (int)(1.5 * vs);

			r.X = c2;
			// The highest range gets no swatch, because such rows get no fill.
			pg.DrawString("> " + tigayellowcutoff, pstdfont, BlackBrush, r, Linksbuendig);

			r.X = c2ende;
			pg.DrawString(Ini.GetTotalIGATexts(13, chp.TestKit), pstdfont, BlackBrush, r, Linksbuendig);

			r.Y += (int)(1.0 * vs);
			pg.DrawString(Ini.GetTotalIGATexts(14, chp.TestKit), pstdfont, BlackBrush, r, Linksbuendig);

			int ibuttom = r.Bottom;

			// The frame around the legend ends 10 units below its last line.
			pg.DrawRectangle(BlackPen, new Rectangle(druckrahmen.Left, toptext, druckrahmen.Width, ibuttom - toptext + 10));

			ergebnisrahmen.Height += ibuttom - toptext + 40;

			//
			//	Allergiedaten + Unterschriftsrahmen
			//
			Rectangle ar = new Rectangle(druckrahmen.Left, r.Bottom + 3 * xh, druckrahmen.Width, 0);

			ar.Height = druckrahmen.Bottom - ar.Y;

			r.Y = ar.Y;
			r.X = ar.Left;
			r.Width = ar.Width;
			r.Height = (int)(1.5 * vs);

			if (string.IsNullOrEmpty(chp.Comment.Text))
			{
				// With no comment text, a fixed print text is drawn instead, unless
				// printSimpleReport is 2.
				if (printSimpleReport != 2) pg.DrawString(Ini.m_Printtext[7], pgrossfont, BlackBrush, r, Linksbuendig);
			}
			else
			{
				int li = chp.Comment.Lines.GetLength(0);
				// If the comment lines do not fit at their normal height, line height, font and line
				// step are scaled by the space available per line. For example, 100 px for 10 lines
				// of 15 px gives a factor of 0.67. li is at least 1 here because the text is non-empty.
				double size = 1;
				if (ar.Height / li < r.Height)
				{
					size = ((double)ar.Height / li / r.Height);
					r.Height = (int)(r.Height * size);
					// pgrossfont is a member, not a local, so the smaller font it now holds stays
					// set after this method returns.
					pgrossfont = new Font(pstdfont.FontFamily, (float)(pgrossfont.Size * size));
				}
				for (int i = 0; i < li; i++)
				{
					pg.DrawString(chp.Comment.Lines[i], pgrossfont, BlackBrush, r, LinksObenbuendig);
					r.Y += (int)(size * vs);
				}

			}

			pg.DrawRectangle(BlackPen, ar);

			int unterend = r.Bottom;

			// The signature label sits three rows above the box bottom in the right third; with
			// ar.Left 0 and ar.Right 900 it starts at 600.
			r.Y = ar.Bottom - 3 * (int)vs;
			r.Height = (int)(1.5 * vs);

			r.X = (ar.Left + 2 * ar.Right) / 3;
			r.Width = ar.Right - r.Left;
			pg.DrawString(Ini.m_Printtext[4], pstdfont, BlackBrush, r, Linksbuendig);

			unterend = r.Bottom;

			// The Ini.m_Arzt name, when set, is centered in parentheses one row lower in the same
			// area.
			if (!String.IsNullOrEmpty(Ini.m_Arzt))
			{
				r.Y = ar.Bottom - 2 * (int)vs;
				r.Height = (int)vs;
				pg.DrawString("( " + Ini.m_Arzt + " )", pstdfont, BlackBrush, r, Zentriert);
			}
		}
	}
}
