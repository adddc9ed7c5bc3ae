/*
 * Draws the current Data_Set record as a results table on a Graphics surface, through two paint
 * routines of Bio_Frame. OnPaintGrafikSchleifeKalibKit draws a calibration view. Each row shows an
 * allowed band between Ini.m_KalibUntergrenze and Ini.m_KalibObergrenze, a colored deviation band
 * and a value marker, on a logarithmic axis that starts at 0.15. OnPaintGrafikSchleifeStd draws
 * the standard view: a two-row header with class numbers and limits, then per strip a name, a
 * class, a value text and a bar whose color turns from gray toward red as the value grows, plus a
 * warning overlay for poor quality. Both read Ini settings and the form's shared pens and brushes,
 * and they set m_PosErsteZeile and m_PosLetzteZeile to the vertical midpoints of the first and
 * last row drawn. Only the standard view writes the final table height back to its caller, because
 * it takes the frame by ref.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;

namespace Dalnerel
{
	public partial class Bio_Frame : Form
	{


		/// <summary>
		/// Draws the calibration table and leaves the caller's frame unchanged, since Rahmen_rc is
		/// passed by value. Column layout: the name column takes 28% of the width, the value column
		/// 8%, and the bar fills the rest. An x position for value v is left_rest + breite_balken *
		/// log10(v/0.15) / log10(120/0.15).
		/// </summary>
		void OnPaintGrafikSchleifeKalibKit(Rectangle Rahmen_rc, Graphics pg, int Zeilenabstand, int Zeilenhoehe)
		{
			Bio_Chip chip = Data_Set.GetCurRecord();
			// TestKit -1 means no kit, so nothing is drawn.
			if (chip.TestKit == -1)
				return;
			//---------------Grafikteil fuer Individuell---------
			int marg_rechts = 28, marg_test=8;               //breite rechter Rand [%]
			// Percent to pixels with integer division. For a 1000 px frame the name column is 280
			// px, the value column 80 px, and the bar starts 360 px from the left.
			marg_rechts = marg_rechts * Rahmen_rc.Width / 100;
			marg_test = marg_test * Rahmen_rc.Width / 100;
			int left_rest = Rahmen_rc.Left + marg_rechts + marg_test;//ergebnis
			int left_test = Rahmen_rc.Left + marg_rechts;               //ergebnis der Spalte Test
			int margin = Rahmen_rc.Left;

			Rectangle rc = Rahmen_rc;

			// Font size grows with row height but is capped at 12. Zeilenhoehe 10 gives 7, and
			// Zeilenhoehe 30 gives 17, which is capped to 12.
			int FontSize = Math.Min(2 + Zeilenhoehe / 2, 12);
			Font Schrift = new Font(Ini.m_Font.FontFamily, FontSize), SchriftFett = new Font(Schrift, FontStyle.Bold);
			Font SchriftKlein = new Font(Schrift.FontFamily, Schrift.GetHeight() / 2.0f);
			// The first eight strips are skipped unless Ini.m_Testversion is set, in which case
			// rows start at strip 0.
			int i_min = 8; 
			if (Ini.m_Testversion)
				i_min = 0;
			// u_max 120 is the right end of the axis. u_min 0.14 is only a clamp target, while the
			// axis itself begins at 0.15. A value clamped to 0.14 * 1.01 = 0.1414 therefore maps
			// to log10(0.1414/0.15) ≈ -0.026, just left of left_rest.
			double u_max = 120, u_min = 0.14;
			int breite_balken = Rahmen_rc.Right - left_rest;
			// Gridline positions on the log axis. With a 640 px bar, 0.35 lands at 640 *
			// log10(2.333) / log10(800) ≈ 640 * 0.368 / 2.903 ≈ 81 px. The 100 line lies short of
			// the right edge because the axis runs on to 120.
			int pos_u35 = left_rest + (int)(breite_balken * Math.Log10(0.35 / 0.15) / Math.Log10(u_max / 0.15));
			int pos_u70 = left_rest + (int)(breite_balken * Math.Log10(0.7 / 0.15) / Math.Log10(u_max / 0.15));
			int pos_u35000 = left_rest + (int)(breite_balken * Math.Log10(3.5 / 0.15) / Math.Log10(u_max / 0.15));
			int pos_u17500 = left_rest + (int)(breite_balken * Math.Log10(17.5 / 0.15) / Math.Log10(u_max / 0.15));
			int pos_u100000 = left_rest + (int)(breite_balken * Math.Log10(100 / 0.15) / Math.Log10(u_max / 0.15));

			// The header row is 1.5 rows high and sits one line gap below the frame top.
			rc.Y = rc.Y + Zeilenabstand;
			rc.Height = 3 * Zeilenhoehe / 2;

			//-------------Ergebnisspalte------------------------

			rc.Width = left_test - Rahmen_rc.Left;
			pg.DrawString(Ini.m_Kalibtext[0], SchriftFett, Ini.m_Brush, rc, Linksbuendig);
			rc.X = left_test;		
			rc.Width = left_rest - Rahmen_rc.Left;
			pg.DrawString("[kU/l]", SchriftFett, Ini.m_Brush, rc, Linksbuendig);

			string Text = "0.15 ";
			// Each axis label box is twice the measured text width, so the centered text has room
			// around its gridline.
			int Breite = 2 * (int)pg.MeasureString(Text, SchriftKlein).Width;

			rc.Y = rc.Top + Zeilenhoehe;
			rc.Height = Zeilenhoehe;
			// The 0.15 label box is shifted left by only a third of its width, so most of it stays
			// right of the bar start.
			rc.X = left_rest - Breite/ 3;
			rc.Width = Breite;
			pg.DrawString(Text, SchriftKlein, Ini.m_Brush, rc, Zentriert);

			Text = "0.35 ";
			Breite = 2 * (int)pg.MeasureString(Text, SchriftKlein).Width;
			rc.X = pos_u35 - Breite / 2;
			rc.Width = Breite;
			pg.DrawString(Text, SchriftKlein, Ini.m_Brush, rc, Zentriert);
			Text = "  0.7";
			Breite = 2 * (int)pg.MeasureString(Text, SchriftKlein).Width;
			rc.X = pos_u70 - Breite / 2;
			rc.Width = Breite;
			pg.DrawString(Text, SchriftKlein, Ini.m_Brush, rc, Zentriert);
			Text = "3.5";
			Breite = 2 * (int)pg.MeasureString(Text, SchriftKlein).Width;
			rc.X = pos_u35000 - Breite / 2;
			rc.Width = Breite;
			pg.DrawString(Text, SchriftKlein, Ini.m_Brush, rc, Zentriert);
			Text = "17.5";
			Breite = 2 * (int)pg.MeasureString(Text, SchriftKlein).Width;
			rc.X = pos_u17500 - Breite / 2;
			rc.Width = Breite;
			pg.DrawString(Text, SchriftKlein, Ini.m_Brush, rc, Zentriert);
			Text = "100";
			// The 100 label box is five text widths wide and right-aligned to the frame edge.
			Breite = 5 * (int)pg.MeasureString(Text, SchriftKlein).Width;
			rc.Width = Breite;
			rc.X = Rahmen_rc.Right - Breite;
			pg.DrawString(Text, SchriftKlein, Ini.m_Brush, rc, Rechtsbuendig);

			// Value rows begin below the label row, and oben keeps that top y for the gridlines
			// drawn at the end.
			rc.Y = rc.Bottom;
			rc.Height = Zeilenabstand;

			int oben = rc.Top;
			int streifen_start = i_min;
			// The default of 33 applies only when act_index is negative (other than the -1 that
			// already returned). In that case names stay empty.
			int streifen_zahl = 33;
			int act_index = chip.TestKit;
			if (act_index >= 0)                   //Test individuell
				streifen_zahl = Ini.m_Kits[act_index].Streifenzahl;

			// Here streifen_zahl is the exclusive end index, not a count. If it is not above
			// streifen_start, no rows are drawn.
			for (int j = streifen_start; j < streifen_zahl; j++)
			{
				//--------im Graphikfenster den Haltebalken von 0 bis 17.5 anzeigen
				rc.Y = rc.Bottom + Zeilenabstand;
				rc.Height = Zeilenhoehe;

				// The last-row midpoint is overwritten on every later row, so it ends at the final
				// row. With a single row it is not set by this call.
				if (j == streifen_start)
					m_PosErsteZeile = rc.Top + rc.Height / 2;
				else
					m_PosLetzteZeile = rc.Top + rc.Height / 2;

				string name = string.Empty;
				if (act_index >= 0)
					name = Ini.m_Kits[act_index].Allergen[j];

				rc.X = margin;
				rc.Width = left_test - margin;
				pg.DrawString(name, Schrift, Ini.m_Brush, rc);

				rc.X = left_test;
				rc.Width = left_rest - left_test;
				// Value text: above 100 it reads ">100", from 10 up it has no decimals, from 1 up
				// one decimal, below 0.15 it reads "<0.15", and otherwise two decimals. For
				// example 2.345 becomes "2.3".
				double Wert = chip.GetUwert(j);
				double min = Ini.m_KalibUntergrenze[j];
				double max = Ini.m_KalibObergrenze[j];
				string str;
				if (Wert > 100)
				{
					str = ">100 ";
					pg.DrawString(str, Schrift, Ini.m_Brush, rc, Zentriert);
				}
				else if (Wert >= 10.0)
				{
					str = string.Format("{0:F0}", Wert);
					pg.DrawString(str, Schrift, Ini.m_Brush, rc, Zentriert);
				}
				else
				{
					if (Wert >= 1)
						str = string.Format("{0:f1}", Wert);
					else if (Wert < 0.15)
						str = "<0.15";
					else
						str = string.Format(" {0:f2}", Wert);
					// Comma decimal separators from the current culture are shown as dots.
					str = str.Replace(',', '.');
					pg.DrawString(str, Schrift, Ini.m_Brush, rc, Zentriert);
				}

				// Clamping keeps Log10 finite. A value of 0 would otherwise give negative
				// infinity, and after clamping it becomes 0.1414.
				if (Wert > u_max)
					Wert = u_max * 0.99;
				if (Wert < 0.15)
					Wert = u_min * 1.01;
				// Limits are kept within the axis: min between 0.14 and 100, max between 0.15 and
				// 120.
				if (min > 100) min = 100;
				if (min < 0.15) min = u_min;
				if (max > u_max) max = u_max;
				if (max < 0.15) max = 0.15;
				// Status-Bewertung
				int status = 0;
				// Status 1 means inside the range. Status 2 or 3 means more than 6% below min or
				// above max, and status 4 or 5 means only slightly below or above. With min 1 and
				// max 5, a value of 0.9 gives 2 (0.9 < 0.94), 0.95 gives 4, and 5.2 gives 5 (not
				// above 5.3).
				if (min <= Wert && Wert <= max)
					status = 1;
				else if (Wert < min * 0.94)
					status = 2;
				else if (Wert > max * 1.06)
					status = 3;
				else if (Wert <= min)
					status = 4;
				else
					status = 5;

				// Values become decades above 0.15 so they map linearly onto the bar width.
				Wert = Math.Log10(Wert / 0.15);
				min = Math.Log10(min / 0.15);
				max = Math.Log10(max / 0.15);

				Rectangle rect = new Rectangle();
				//-------------Bereich verfuegbar------------------------
				rect.X = left_rest + (int)(breite_balken * min / Math.Log10(u_max / 0.15));
				rect.Width = left_rest + (int)(breite_balken * max / Math.Log10(u_max / 0.15)) - rect.Left;
				rect.Y = rc.Top + 1;
				rect.Height = rc.Height - 2;
				pg.FillRectangle(GreenBrush, rect);
				pg.DrawRectangle(GreenPen, rect);

				//-------------Bereich darüber / darunter------------------------
				switch (status)
				{
					// Red band from the value up to the lower limit.
					case 2://Ly_low
						rect.X = left_rest + (int)(breite_balken * Wert / Math.Log10(u_max / 0.15));
						rect.Width = left_rest + (int)(breite_balken * min / Math.Log10(u_max / 0.15)) - rect.Left;
						pg.FillRectangle(Redbrush, rect);
						pg.DrawRectangle(RedPen, rect);
						break;
					case 3://Ly_high
						// Red band from the upper limit up to the value.
						rect.X = left_rest + (int)(breite_balken * max / Math.Log10(u_max / 0.15)); //kleiner gleich max
						rect.Width = left_rest + (int)(breite_balken * Wert / Math.Log10(u_max / 0.15)) - rect.Left;
						pg.FillRectangle(Redbrush, rect);
						pg.DrawRectangle(RedPen, rect);
						break;
					// Yellow band for a value slightly below min.
					case 4:
						rect.X = left_rest + (int)(breite_balken * Wert / Math.Log10(u_max / 0.15));
						rect.Width = left_rest + (int)(breite_balken * min / Math.Log10(u_max / 0.15)) - rect.Left;
						pg.FillRectangle(YellowBrush, rect);
						pg.DrawRectangle(YellowPen, rect);
						break;
					// Yellow band for a value slightly above max.
					case 5:
						rect.X = left_rest + (int)(breite_balken * max / Math.Log10(u_max / 0.15));
						rect.Width = left_rest + (int)(breite_balken * Wert / Math.Log10(u_max / 0.15)) - rect.Left;
						pg.FillRectangle(YellowBrush, rect);
						pg.DrawRectangle(YellowPen, rect);
						break;
				}
				// der Position des Wertes
				rect.X = left_rest + (int)(breite_balken * Wert / Math.Log10(u_max / 0.15)) - 2;
				rect.Width = 4;
				pg.FillRectangle(WhiteBrush, rect); 
				pg.DrawRectangle(BluePen, rect); 
			}
			//------------  Gesamthöhe des Rahmens----------------------
			// ---------------benoetigte Tabelle zeichnen ----rahmen, background etc----
			Rahmen_rc.Height = rc.Bottom - Rahmen_rc.Top;
			// Gridlines run from the first value row to the last one at the fixed axis positions.
			pg.DrawLine(BlackPen, left_rest, oben, left_rest, Rahmen_rc.Bottom);
			pg.DrawLine(BlackPen, pos_u35, oben, pos_u35, Rahmen_rc.Bottom);
			pg.DrawLine(BlackPen, pos_u70, oben, pos_u70, Rahmen_rc.Bottom);
			pg.DrawLine(BlackPen, pos_u35000, oben, pos_u35000, Rahmen_rc.Bottom);
			pg.DrawLine(BlackPen, pos_u17500, oben, pos_u17500, Rahmen_rc.Bottom);
			pg.DrawLine(BlackPen, pos_u100000, oben, pos_u100000, Rahmen_rc.Bottom);
			// Fonts are created on every call and released here.
			Schrift.Dispose(); SchriftFett.Dispose(); SchriftKlein.Dispose();
		}
		/// <summary>
		/// Draws the standard result table. Rahmen_rc is passed by ref, and its Height is set to
		/// the full table height before returning. Columns run left to right as name, class, value
		/// and bar.
		/// </summary>
		void OnPaintGrafikSchleifeStd(ref Rectangle Rahmen_rc, Graphics pg, int Zeilenabstand, int Zeilenhoehe)
		{
			Bio_Chip chip = Data_Set.GetCurRecord();
			// TestKit indexes Ini.m_Kits below, so -1 must return before that.
			if (chip.TestKit == -1) // sollte nie der Fall sein
				return;

			int Kitzahl	= chip.TestKit; // Index zum Testkit
			// The start strip is 8 unless the kit gives a nonzero start, and Chip33 forces 1.
			int StreifenStart = 8; 
			if (Ini.m_Kits[Kitzahl].StreifenStart != 0)
				StreifenStart = Ini.m_Kits[Kitzahl].StreifenStart;  //startindex des ersten Allergens 
			if (chip.Is_Chip33)
				StreifenStart = 1;

			if (chip.Is_EuroBio)
				Label_Test.Text = "Test: ";
			else
				Label_Test.Text = "Test (" + Ini.m_Formtext[21] + "):";

			// StreifenZahl becomes a row count, so the loop ends at StreifenStart + StreifenZahl.
			// For a kit with 56 strips starting at 8, the count is 48 and j runs from 8 to 55. In
			// test mode the start is 0 and the count is the full kit strip count.
			int StreifenZahl = Ini.m_Kits[Kitzahl].Streifenzahl; 
			if (Ini.m_Testversion)
			{
				StreifenStart = 0;
			}
			else
			{
				if (chip.Is_Chip33)
					StreifenZahl -= 3;
				else
					StreifenZahl -= StreifenStart;  //nicht benutzte freie Streifen entfernen
			}

			// Both font sizes have a floor of 8. FontSize2 is smaller for row heights of 23 and
			// above.
			int FontSize = Math.Max(Zeilenhoehe / 2, 8);
			int FontSize2 = (int)Math.Max(Zeilenhoehe / 2.8, 8);

			// Column widths are computed in abstract units and then scaled to the frame. With
			// MaxAllergenChars 24 and FontSize 10, the name column is 20 units and the bar column
			// max(50, 62) = 62 units, 100 units in total. An 800 px frame then gives a 160 px name
			// column and 72 px for the class and value columns.
			int breite_name = Ini.m_Kits[chip.TestKit].MaxAllergenChars * FontSize / 12;
			int margin = 9;
			int marg_klsse = 9;           //breite klasse
			int breite_restwert = Math.Max(50, 100 - margin - marg_klsse - breite_name);                //Spalten IgXY
			int Rest_breite = breite_name + margin + marg_klsse + breite_restwert;

			breite_name = breite_name * Rahmen_rc.Width / Rest_breite;   
			marg_klsse = marg_klsse * Rahmen_rc.Width / Rest_breite;
			margin = margin * Rahmen_rc.Width / Rest_breite;

			int left_rest = Rahmen_rc.Left + breite_name + marg_klsse + margin;//ergebnis
			int left_test = Rahmen_rc.Left + breite_name + margin;         //ergebnis der Spalte Test
			int left_klsse = Rahmen_rc.Left + breite_name;                 //ergebnis der Spalte Klasse
			// margin is reused from here on as the frame's left x.
			margin = Rahmen_rc.Left;

			Rectangle rc = Rahmen_rc;

			// A font size cap based on the frame width keeps text inside narrow frames.
			FontSize = Math.Min(FontSize, Rahmen_rc.Width / 50);
			Font Schrift = new Font(Ini.m_Font.FontFamily, FontSize);
			Font SchriftFett = new Font(Schrift, FontStyle.Bold);
			Font SchriftKlein = new Font(Schrift.FontFamily, Schrift.GetHeight() / 2.0f);
			// SchriftGross and SchriftMittel only set the size of the quality warning text.
			Font SchriftGross = new Font(Schrift.FontFamily, Schrift.GetHeight() * 2, FontStyle.Bold);
			Font SchriftMittel = new Font(Schrift.FontFamily, (int)(Schrift.GetHeight() * 1.2), FontStyle.Bold);

			Font Schrift2 = new Font(Ini.m_Font.FontFamily, FontSize2);
			Font SchriftFett2 = new Font(Schrift2, FontStyle.Bold);

			int pos_u035, pos_u07, pos_u350, pos_u17500, pos_u50000, pos_u100000;    //x-Positionen der Klassengrenzen
			double u_max, u_min;
			// EuroBio divides the bar into six equal class bands with values from 0.35 to 350.
			// Otherwise the axis is logarithmic from 0.15 to 100, and classes 4 to 6 share the
			// 17.5 position.
			if (chip.Is_EuroBio)
			{
				double p = (Rahmen_rc.Right - left_rest) / 6.0;
				pos_u035 = left_rest;
				pos_u07 = left_rest + (int)(p);
				pos_u350 = left_rest + (int)(2*p);
				pos_u17500 = left_rest + (int)(3*p);
				pos_u50000 = left_rest + (int)(4*p);
				pos_u100000 = left_rest + (int)(5*p);
				u_min = 0.35; u_max = 350.0;

			}
			else
			{
				int breite_balken = Rahmen_rc.Right - left_rest;
				u_min = 0.15; u_max = 100.0;
				// With a 600 px bar, 0.35 lands at 600 * log10(2.333) / log10(666.7) ≈ 600 * 0.130
				// ≈ 78 px.
				pos_u035 = left_rest + (int)(breite_balken * Math.Log10(0.35 / u_min) / Math.Log10(u_max / u_min));
				pos_u07 = left_rest + (int)(breite_balken * Math.Log10(0.7 / u_min) / Math.Log10(u_max / u_min));
				pos_u350 = left_rest + (int)(breite_balken * Math.Log10(3.5 / u_min) / Math.Log10(u_max / u_min));
				pos_u17500 = pos_u50000 = pos_u100000 = left_rest + (int)(breite_balken * Math.Log10(17.5 / u_min) / Math.Log10(u_max / u_min));
			}

			Brush GrayBrush = new SolidBrush(Color.LightGray);

			// The header has two rows. The class row ends at Start_line and the limits row ends at
			// end_line.
			int Start_line = Rahmen_rc.Top + Zeilenhoehe;
			if (!chip.Is_EuroBio)
				pg.FillRectangle(GrayBrush, left_klsse, Rahmen_rc.Top, Rahmen_rc.Right - left_klsse, Zeilenhoehe);
			pg.DrawLine(BlackPen, Rahmen_rc.Left, Rahmen_rc.Top, Rahmen_rc.Right, Rahmen_rc.Top);
			//-------------Testnummer--------------
			rc.Y = rc.Y + Zeilenabstand;
			rc.Height = 3 * Zeilenhoehe / 2;
			rc.Width = left_klsse - Rahmen_rc.Left;
			pg.DrawString(Ini.m_Formtext[12], SchriftFett, Ini.m_Brush, rc, Linksbuendig);
			rc.Width = left_test - left_klsse;
			rc.X = left_klsse;
			rc.Width = left_test - left_klsse;
			// The class column title is raised 2 px while drawn and then restored.
			rc.Y -= 2;
			pg.DrawString(Ini.m_Formtext[13], SchriftFett2, Ini.m_Brush, rc, Zentriert);
			rc.Y += 2;


			//-------------Ergebnisspalte------------------------
			rc.Height = Zeilenhoehe;
			// Class numbers are centered between neighboring boundaries. Class 0 is shown only on
			// the log axis, because the EuroBio bar starts at 0.35.
			if (!chip.Is_EuroBio)
			{
				rc.X = left_rest; rc.Width = pos_u035 - rc.Left;
				pg.DrawString("0", SchriftKlein, Ini.m_Brush, rc, Zentriert);
			}

			rc.X = pos_u035; rc.Width = pos_u07 - rc.Left;
			pg.DrawString("1", SchriftKlein, Ini.m_Brush, rc, Zentriert);

			rc.X = pos_u07; rc.Width = pos_u350 - rc.Left;
			pg.DrawString("2", SchriftKlein, Ini.m_Brush, rc, Zentriert);

			rc.X = pos_u350; rc.Width = pos_u17500 - rc.Left;
			pg.DrawString("3", SchriftKlein, Ini.m_Brush, rc, Zentriert);

			rc.X = pos_u17500; rc.Width = Rahmen_rc.Right - rc.Left;
			if (!chip.Is_EuroBio)
			{
				rc.Width = Rahmen_rc.Right - rc.Left;
				pg.DrawString("4 + 5", SchriftKlein, Ini.m_Brush, rc, Zentriert);
			}
			else
			{
				rc.Width = pos_u50000 - rc.Left;
				pg.DrawString("4", SchriftKlein, Ini.m_Brush, rc, Zentriert);
				rc.X = pos_u50000;
				pg.DrawString("5", SchriftKlein, Ini.m_Brush, rc, Zentriert);
				// EuroBio bands are equal width, so the band width set for label 4 also fits
				// labels 5 and 6.
				rc.X = pos_u100000;
				pg.DrawString("6", SchriftKlein, Ini.m_Brush, rc, Zentriert);
			}
			//-------------IgE-------------------------
			rc.Y = Start_line;
			rc.X = left_test; rc.Width = left_rest - left_test + 10;

			if (chip.Is_EuroBio)
				pg.DrawString("[kU/l]", SchriftFett, Ini.m_Brush, rc, Zentriert);
			else
				pg.DrawString("IgE"+"[kU/l]", SchriftKlein, Ini.m_Brush, rc, Zentriert);

			int end_line = Start_line + Zeilenhoehe;

			if (!chip.Is_EuroBio)
			{
				pg.FillRectangle(GrayBrush, left_klsse, Start_line, left_test - left_klsse, end_line - Start_line);
			}
			pg.DrawLine(BlackPen, left_test, Start_line, Rahmen_rc.Right, Start_line);
			string Text;
			if (!chip.Is_EuroBio)
			{
				Text = " 0.15 ";
				// Limit labels start FontSize pixels left of their gridline, so the text straddles
				// the line.
				rc.X = left_rest - FontSize; 
				rc.Width = pos_u035 - rc.Left;
				pg.DrawString(Text, SchriftKlein, Ini.m_Brush, rc, Linksbuendig);
			}
			Text = "0.35";
			rc.X = pos_u035 - FontSize; rc.Width = pos_u07 - rc.Left;
			pg.DrawString(Text, SchriftKlein, Ini.m_Brush, rc, Linksbuendig);

			Text = "0.7";
			rc.X = pos_u07 - FontSize; rc.Width = pos_u350 - rc.Left;
			pg.DrawString(Text, SchriftKlein, Ini.m_Brush, rc, Linksbuendig);

			Text = "3.5";
			rc.X = pos_u350 - FontSize; rc.Width = pos_u17500 - rc.Left;
			pg.DrawString(Text, SchriftKlein, Ini.m_Brush, rc, Linksbuendig);

			Text = "17.5";
			rc.X = pos_u17500 - FontSize; rc.Width = Rahmen_rc.Right - rc.Left;
			pg.DrawString(Text, SchriftKlein, Ini.m_Brush, rc, Linksbuendig);

			if (!chip.Is_EuroBio)
			{
				Text = "100";
				// Right-aligned in a box that reaches the frame edge, which is where 100 lies on
				// the log axis.
				pg.DrawString(Text, SchriftKlein, Ini.m_Brush, rc, Rechtsbuendig);
				pg.DrawLine(BlackPen, Rahmen_rc.Left, rc.Bottom, Rahmen_rc.Right, rc.Bottom);
			}
			else
			{
				Text = "50";
				rc.X = pos_u50000 - FontSize; 
				rc.Width = Rahmen_rc.Right - rc.Left;
				pg.DrawString(Text, SchriftKlein, Ini.m_Brush, rc, Linksbuendig);
				Text = "100";
				rc.X = pos_u100000 - FontSize;
				rc.Width = Rahmen_rc.Right - rc.Left;
				pg.DrawString(Text, SchriftKlein, Ini.m_Brush, rc, Linksbuendig);
			}
			pg.DrawLine(BlackPen, Rahmen_rc.Left, end_line, Rahmen_rc.Right, end_line);
			//--------------Klassen und Allergenliste------------
			rc.Y = end_line;
			rc.Height = Zeilenabstand;

			// One row per strip from StreifenStart through StreifenStart + StreifenZahl - 1.
			for (int j = StreifenStart; j < StreifenStart + StreifenZahl; j++)
			{
				//--------im Graphikfenster den Haltebalken von 0 bis 17.5 anzeigen
				rc.Y = rc.Bottom + Zeilenabstand;
				rc.Height = Zeilenhoehe;

				if (j == StreifenStart)
					m_PosErsteZeile = rc.Top + rc.Height / 2;
				else
					m_PosLetzteZeile = rc.Top + rc.Height / 2;

				string name = string.Empty;
				if (Kitzahl >= 0)
					name = Ini.m_Kits[Kitzahl].Allergen[j];
				rc.X = left_klsse;
				rc.Width = left_test - left_klsse;
				if (!chip.Is_EuroBio)
					pg.FillRectangle(GrayBrush, rc.Left, rc.Top, rc.Width, rc.Height);

				double Wert = chip.GetUwert(j);
				Text = string.Format("{0:D} ", chip.GetKlasse(j));
				// Empty names, names containing "IgE", and a chip whose Invalid exceeds
				// qualityLimitFair get no class text and no bar. IgE rows still show their value
				// text, while empty names and failed-quality chips show none.
				bool isIgE = string.IsNullOrEmpty(name) || name.IndexOf("IgE") >= 0;
				bool noQualityResult = string.IsNullOrEmpty(name);
				// sonstige wenn Name nicht gefunden wurde
				isIgE = isIgE || chip.Invalid > Ini.qualityLimitFair;
				noQualityResult = noQualityResult || chip.Invalid > Ini.qualityLimitFair;
				if(!isIgE)
					pg.DrawString(Text, Schrift, Ini.m_Brush, rc, Zentriert);
				rc.X = margin; 
				rc.Width = left_test - margin;
				// Kit verwenden für Allergenname
				if (chip.OCRBitmap_source == "APEX48" || chip.OCRBitmap_source == "APEX") {
					pg.DrawString(name, Schrift, Ini.m_Brush, rc);
				} else if(chip.OCRNoPIDFound && chip.TestKit == -1) {
					pg.DrawString(name + "???", Schrift, Ini.m_Brush, rc);
				} else
					pg.DrawString(name, Schrift, Ini.m_Brush, rc);

				rc.X = left_test;
				rc.Width = left_rest - left_test;
				if (!noQualityResult)
				{
					if (Wert > 100)
					{
						Text = ">100 ";
						pg.DrawString(Text, Schrift, Ini.m_Brush, rc, Zentriert);
					}
					else if (Wert >= 10.0)
					{
						Text = string.Format("{0:F0}", Wert);
						pg.DrawString(Text, Schrift, Ini.m_Brush, rc, Zentriert);
					}
					else
					{
						if (Wert >= 1)
							Text = string.Format("{0:f1}", Wert);
						else if (Wert < 0.15)
							Text = "<0.15";
						else
							Text = string.Format(" {0:f2}", Wert);
						Text = Text.Replace(',', '.');
						pg.DrawString(Text, Schrift, Ini.m_Brush, rc, Zentriert);
					}
				}

				// A row separator is drawn half of mmhoehe above the row bottom, across the name,
				// class and value columns, and is left out after the last row.
				if (j != StreifenStart + StreifenZahl - 1)
					pg.DrawLine(BlackPen, Rahmen_rc.Left, rc.Bottom - (int)(0.5 * mmhoehe), left_rest, rc.Bottom - (int)(0.5 * mmhoehe));

				//----------- Bargraph-Position und Rahmen ---------------
				if (!isIgE)
				{
					// Clamping to the axis range keeps Log10 finite and the bar inside the frame.
					if (Wert > u_max)
						Wert = u_max;
					else if (Wert < u_min)
						Wert = u_min;

					Rectangle rc1 = rc;

					rc1.X = left_rest;

					if (!chip.Is_EuroBio)
					{
						Wert = Math.Log10(Wert / u_min);
						// Bar width is the value's share of the log range. A value of 3.5 gives
						// log10(23.33) / log10(666.7) ≈ 0.484, so about 290 px of a 600 px bar.
						rc1.Width = (int)((Rahmen_rc.Right - left_rest) * Wert / Math.Log10(100.0 / 0.15));
					}
					else
					{
						// Each EuroBio class is a band of width d, and the value is interpolated
						// logarithmically between that band's limits: 0.35, 0.7, 3.5, 17.5, 50,
						// 100, 350. A value of 10 gives d * (2 + log10(2.857) / log10(5)) ≈ 2.65
						// d, and 350 fills all six bands.
						double d = (Rahmen_rc.Right - left_rest) / 6.0;
						if (Wert < 0.7)
							rc1.Width = (int)(d * Math.Log10(Wert / 0.35) / Math.Log10(2));
						else if (Wert < 3.5)
							rc1.Width = (int)(d * (1 + Math.Log10(Wert / 0.7) / Math.Log10(5)));
						else if (Wert < 17.5)
							rc1.Width = (int)(d * (2 + Math.Log10(Wert / 3.5) / Math.Log10(5)));
						else if (Wert < 50.0)
							rc1.Width = (int)(d * (3 + Math.Log10(Wert / 17.5) / Math.Log10(2.857142857142857)));
						else if (Wert < 100.0)
							rc1.Width = (int)(d * (4 + Math.Log10(Wert / 50.0) / Math.Log10(2)));
						else
							rc1.Width = (int)(d * (5 + Math.Log10(Wert / 100.0) / Math.Log10(3.5)));
					}

					rc1.Y = rc.Top + 1;
					rc1.Height = rc.Height - 2;

					//---- Farbskala
					//first calculate the distance of the amount
					int valueDistance = (rc1.Right - pos_u07); 
					if (valueDistance < 0) valueDistance = 0;
					if (pos_u07 != 0)
						valueDistance = 63 * valueDistance / (Rahmen_rc.Right - pos_u07);

					Color col = Color.FromArgb(192 + valueDistance, 192 - valueDistance * 2, 192 - valueDistance * 3);
					SolidBrush BkBrush = new SolidBrush(col);

					pg.FillRectangle(BkBrush, rc1);		
					pg.DrawRectangle(WhitePen, rc1);
					BkBrush.Dispose();
				}
			}
			//------------  Gesamthöhe des Rahmens----------------------
			// ---------------benoetigte Tabelle zeichnen ----rahmen, background etc----
			Rahmen_rc.Height = rc.Bottom - Rahmen_rc.Top;
			pg.DrawLine(BlackPen, Rahmen_rc.Left, Rahmen_rc.Top, Rahmen_rc.Left, Rahmen_rc.Bottom);
			pg.DrawLine(BlackPen, Rahmen_rc.Right, Rahmen_rc.Top, Rahmen_rc.Right, Rahmen_rc.Bottom);

			pg.DrawLine(BlackPen, margin, Rahmen_rc.Top, margin, Rahmen_rc.Bottom);
			pg.DrawLine(BlackPen, left_klsse, Rahmen_rc.Top, left_klsse, Rahmen_rc.Bottom);

			pg.DrawLine(BlackPen, left_test, Start_line, left_test, Rahmen_rc.Bottom);
			if (!chip.Is_EuroBio)
			{
				pg.DrawLine(BlackPen, left_rest, Rahmen_rc.Top, left_rest, Start_line);
				pg.DrawLine(BlackPen, left_rest, end_line, left_rest, Rahmen_rc.Bottom);
			}

			// Boundary lines skip the limits row between Start_line and end_line so they do not
			// cross the limit labels.
			pg.DrawLine(BlackPen, pos_u035, Rahmen_rc.Top, pos_u035, Start_line);
			pg.DrawLine(BlackPen, pos_u035, end_line, pos_u035, Rahmen_rc.Bottom);   // x Position

			pg.DrawLine(BlackPen, pos_u07, Rahmen_rc.Top, pos_u07, Start_line);
			pg.DrawLine(BlackPen, pos_u07, end_line, pos_u07, Rahmen_rc.Bottom);

			pg.DrawLine(BlackPen, pos_u350, Rahmen_rc.Top, pos_u350, Start_line);
			pg.DrawLine(BlackPen, pos_u350, end_line, pos_u350, Rahmen_rc.Bottom);

			pg.DrawLine(BlackPen, pos_u17500, Rahmen_rc.Top, pos_u17500, Start_line);
			pg.DrawLine(BlackPen, pos_u17500, end_line, pos_u17500, Rahmen_rc.Bottom);
			if (chip.Is_EuroBio)
			{
				pg.DrawLine(BlackPen, pos_u50000, Rahmen_rc.Top, pos_u50000, Start_line);
				pg.DrawLine(BlackPen, pos_u50000, end_line, pos_u50000, Rahmen_rc.Bottom);
				pg.DrawLine(BlackPen, pos_u100000, Rahmen_rc.Top, pos_u100000, Start_line);
				pg.DrawLine(BlackPen, pos_u100000, end_line, pos_u100000, Rahmen_rc.Bottom);
			}

			pg.DrawLine(BlackPen, Rahmen_rc.Left, Rahmen_rc.Bottom, Rahmen_rc.Right, Rahmen_rc.Bottom);


			// The warning overlay appears when Invalid exceeds qualityLimitGood. Texts 14 and 15
			// are used above qualityLimitFair, and texts 16 and 17 otherwise. The red text with a
			// black outline sits right of the value column, three rows below the header.
			if (chip.Invalid > Ini.qualityLimitGood) {
				//---- im Falle ungueltig, rot / orangen in the Middle the frame
				rc.Y = end_line + 3 * Zeilenhoehe;
				rc.X = left_rest;
				rc.Width = Rahmen_rc.Right - rc.Left;
				rc.Height = Rahmen_rc.Height / 2;
				string Schrifttext;
				if (chip.Invalid > Ini.qualityLimitFair)
					Schrifttext = "\n" + Ini.m_Formtext[14] + "\n\n" + Ini.m_Formtext[15];   //RACK_UNGUELTIG_ROT    
				else
					Schrifttext = "\n" + Ini.m_Formtext[16] + "\n\n" + Ini.m_Formtext[17];   //RACK_UNGUELTIG_ORANGE 
				// Tables with more than 18 rows use the larger font. The point size is scaled by
				// DpiY/72 into device units for the path.
				if (StreifenZahl > 18)
				{
					System.Drawing.Drawing2D.GraphicsPath myPath = new System.Drawing.Drawing2D.GraphicsPath();
					myPath.AddString(Schrifttext, Schrift.FontFamily, (int)FontStyle.Bold, pg.DpiY * (SchriftGross.Size) / 72, rc, new StringFormat());
					pg.FillPath(Brushes.Red, myPath);
					pg.DrawPath(Pens.Black, myPath);
					myPath.Dispose();
				}
				else
				{
					System.Drawing.Drawing2D.GraphicsPath myPath = new System.Drawing.Drawing2D.GraphicsPath();
					myPath.AddString(Schrifttext, Schrift.FontFamily, (int)FontStyle.Bold, pg.DpiY * (SchriftMittel.Size) / 72, rc, new StringFormat());
					pg.FillPath(Brushes.Red, myPath);
					pg.DrawPath(Pens.Black, myPath);
					myPath.Dispose();
				}
			}
			// Every font and the gray brush were created in this call and are released here.
			Schrift.Dispose(); SchriftFett.Dispose(); SchriftKlein.Dispose(); SchriftGross.Dispose(); SchriftMittel.Dispose(); Schrift2.Dispose(); SchriftFett2.Dispose(); GrayBrush.Dispose();
		}
	}
}
