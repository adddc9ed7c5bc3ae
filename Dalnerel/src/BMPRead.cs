/*
 * Cuts a colour scan into up to three strips, or accepts up to four prepared strips, then finds up
 * to 48 chips on them and turns each into a grey chip bitmap plus one grey value per line. The
 * single-scan constructor locates each strip with ColorRect searches, trims it, spreads its
 * brightness, recolours strongly coloured pixels and writes it as a temp JPEG. Each later strip is
 * searched a fixed distance below the previous one. ChipFind must run first for a chip index: it
 * picks the strip (12 chips per strip), refines the chip window, finds a brightness edge near the
 * window bottom, checks the frame colour and stores the results in m_Chips. SetChipBitmap,
 * ReadPanelNumber and WriteChipFile then read that descriptor and the strip's grauarray, which
 * ChipFind prepares with SetGrauarray; akt_BMP and colorbias are shared fields that every such
 * call overwrites.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Dalnerel
{
	//*********************************************
	class BMPRead
	{
		/// <summary>
		/// One descriptor per chip index 0..47. ChipFind fills it; the other public methods find it
		/// through LfdNr - 1.
		/// </summary>
		ChipDeskriptor[] m_Chips = new ChipDeskriptor[48];
		/// <summary>
		/// Set once when the reader is built. SetChipBitmap adds 100 ms per chip index, so chip 0
		/// gets this time and chip 47 gets it plus 4.7 s.
		/// </summary>
		DateTime Zeitstempel = DateTime.Now;
		/// <summary>
		/// A 60x1032 crop used only as the template for each chip bitmap. SetChipBitmap overwrites
		/// every one of its pixels (row 0 and columns 0..59 of rows 1..1031), so the crop only
		/// supplies the size.
		/// </summary>
		BMP Chip_BMP_Muster;
		/// <summary>
		/// The strip that belongs to the chip being handled. ChipFind, ReadPanelNumber and
		/// SetChipBitmap reassign it from the chip index, and ChipFind sets it to null when the
		/// window does not fit the strip.
		/// </summary>
		public BMP akt_BMP;
		/// <summary>
		/// Strips for chip indices 0-11, 12-23, 24-35 and 36-47. A strip that stays null makes
		/// ChipFind return false for its twelve chips.
		/// </summary>
		private BMP scan_in_0 = null;
		private BMP scan_in_1 = null;
		private BMP scan_in_2 = null;
		private BMP scan_in_3 = null;
		/// <summary>
		/// Set first from the scan's upper-left test area, then replaced in each ChipFind call by a
		/// sample from the middle of that chip's window.
		/// </summary>
		private Color colorbias;

		private ChipDeskriptor[] l_Chips = new ChipDeskriptor[48];
		/// <summary>
		/// A 128x72 mask of 0/1 stripes built by Init and compared in RasterDistanz.
		/// </summary>
		private byte[,] Pattern = new byte[128, 72];

		/// <summary>
		/// Results of ChipFind for one chip. MembranFenster is in strip pixel coordinates,
		/// HellVorlauf counts rows up from the window bottom to the detected edge, RahmenFarbe is
		/// the mean of the strongly coloured sample pixels, and GrauVerschiebung is the mean colour
		/// of the whole window.
		/// </summary>
		private struct ChipDeskriptor
		{
			public bool exists;
			public Rectangle MembranFenster;
			public int HellVorlauf;
			public Color RahmenFarbe;
			public Color GrauVerschiebung;
		}

		private Rectangle[] m_FarbTraeger = new Rectangle[3];

		/// <summary>
		/// Deletes the three temp JPEGs, then crops, refines, corrects and writes up to three
		/// strips. Every early return leaves the strips made so far usable, so ChipFind simply
		/// fails for chips on strips that were never made.
		/// </summary>
		public BMPRead(ref BMP scan_in)
		{
			Init();

			// Only the first delete's failure is recorded, and it is consulted only in the
			// test-image branch, where the strip is then not written.
			bool loeschen_fehlgeschlagen = false;
			Chip_BMP_Muster = new BMP(ref scan_in, new Rectangle(0, 0, 60, 1032));
			String tempname = Bio_Frame.Ini.TempRoot + "Scan_in_0.jpg";
			try { System.IO.File.Delete(tempname); }
			catch { loeschen_fehlgeschlagen = true; }
			String tempname_1 = Bio_Frame.Ini.TempRoot + "Scan_in_1.jpg";
			try { System.IO.File.Delete(tempname_1); }
			catch { }
			String tempname_2 = Bio_Frame.Ini.TempRoot + "Scan_in_2.jpg";
			try { System.IO.File.Delete(tempname_2); }
			catch { }
			// Testbild, in der Mitte getrennt
			if (scan_in.AktBitmap.Height == 1706 && Bio_Frame.Ini.m_Testversion)
			{
				// A 1706-row scan in the test version is used whole as strip 0; no colour search
				// is done and no further strips are made.
				scan_in_0 = new BMP(ref scan_in, new Rectangle(0, 0, scan_in.AktBitmap.Width, scan_in.AktBitmap.Height));
				if (!loeschen_fehlgeschlagen) scan_in_0.Write(tempname);
			}
			else
			{


				// An 81x43 area at the scan origin supplies colorbias for every following
				// ColorRect call on the full scan and its strips.
				Rectangle r = new Rectangle(0, 0, 81, 43);

				//
				//					Upper Left color test area
				//

				colorbias = scan_in.Colorbias(r);

				// The corner search starts just below and right of the test area, at 81,43, with a
				// size of 324x172.
				r.X = 81;
				r.Y = 43;
				r.Width = 324;
				r.Height = 172;

				// Testbild, link obere Ecke
				if (scan_in.AktBitmap.Height == 1706)
				{
					// A 1706-row scan outside the test version skips the corner search and starts
					// at the origin.
					r.Y = 0;
					r.X = 0;
				}
				else
				{
					// The corner is narrowed in two ColorRect passes. If the second pass leaves
					// the top within 2 rows of the first pass's top, the rectangle moves 10 rows
					// down and the second pass runs again.
					r = scan_in.ColorRect(r, -2, r.Height, colorbias);
					int h = r.Top;
					r = scan_in.ColorRect(r, r.Width, -2, colorbias);
					if (r.Top <= h + 2)
					{
						r.Y += 10;
						r = scan_in.ColorRect(r, r.Width, -2, colorbias);
					}
				}
			
			  scan_in.farbarray = null;

				// Crops 2564x1726 starting 10 pixels above and left of the found corner, clipped
				// to the scan. For example, a corner at X = 6 gives X = -4, which is clamped to 0,
				// and the width is cut only if the right edge passes the scan.
				Rectangle r1 = new Rectangle(r.Left - 10, r.Top - 10, 2564, 1726);
				if (r1.Left < 0) r1.X = 0;
				if (r1.Top < 0) r1.Y = 0;
				if (r1.Right > scan_in.AktBitmap.Width) r1.Width = scan_in.AktBitmap.Width - r1.Left;
				if (r1.Bottom > scan_in.AktBitmap.Height) r1.Height = scan_in.AktBitmap.Height - r1.Top;

				// The crop origin in full-scan coordinates. The offset of the trimmed area inside
				// the crop is added to it later, to place the next strip.
				int r1top = r1.Top;
				int r1left = r1.Left;



				scan_in_0 = new BMP(ref scan_in, r1);
				// From here on r1 is in the crop's own coordinates.
				r1.X = 0;
				r1.Y = 0;

				// Asks for at most 2544x1706. A result below 1620.7 rows (95 % of 1706) drops
				// strip 0 entirely, which also ends the constructor because the rest of the block
				// is skipped.
				r1 = scan_in_0.ColorRect(r1, Math.Min(2544, r1.Width), 1706, colorbias);
				if (r1.Height < 1620.7)
				{
					scan_in_0.AktBitmap.Dispose();
					scan_in_0 = null;
				}
				else
				{
					// When the found height falls short, the rectangle is moved up by the
					// shortfall and grown by twice the shortfall, capped at the crop. For example,
					// a height of 1650 gives ylag 56, Y moves up 56 (not below 0) and the height
					// becomes at most 1818.
					int ylag = 1706 - r1.Height;
					if (ylag > 0)
					{
						r1.Y = Math.Max(0, r1.Top - ylag);
						r1.Height = Math.Min(scan_in_0.AktBitmap.Height - r1.Top, 1706 + 2 * ylag);
					}

					// if Scan_in_0.AktBitmap.Width < 2544 => Fehlerhandling!
					if (r1.Width >= 2518)
					{
						int xlag = 2544 - r1.Width;
						if (xlag > 0)
						{
							r1.X = Math.Max(0, r1.Left - xlag);
							r1.Width = Math.Min(scan_in_0.AktBitmap.Width - r1.Left, 2544 + 2 * xlag);
						}

						r1 = scan_in_0.ColorRect(r1, 2544, 1706, colorbias);
					}
					else
					{
						// For narrower results, the left edge is pushed to at least X = 10. For
						// example, Left 3 gives WStg 7, so X becomes 10 and the width shrinks by
						// 7; a Left of 10 or more gives WStg 0.
						int WStg = Math.Min(r1.Width, 10 - r1.Left);
						WStg = Math.Max(0, WStg);
						r1.Width -= WStg;
						r1.X += WStg;
					}

					// The order matters: trim, spread brightness, then recolour in place, and only
					// then write. The JPEG holds the corrected pixels.
					scan_in_0.Trim(r1);
					scan_in_0.HelligkeitSpreizen();
					Scanner_Kassetten_Korr(scan_in_0);
					scan_in_0.Write(tempname);

					// A strip narrower than 2544 after trimming stops the search for further
					// strips.
					if (scan_in_0.AktBitmap.Width < 2544) return;

					// Converts the trimmed area's top-left into full-scan coordinates.
					r1top += r1.Top;
					r1left += r1.Left;

					Rectangle r2 = r1;
					// The next strip is searched 1986 rows (1706 + 310 - 30) below this strip's
					// absolute top, with 60 extra rows. For example, r1top 50 gives r2.Y 2036.
					r2.Y = r1top + 1706 + 310 - 30;
					r2.Height += 60;

					// Starts 20 pixels left of the previous strip, clamped to 1, with a width of
					// 2564 clipped to the scan.
					r2.X = r1left - 20; if (r2.X < 0) r2.X = 1;
					r2.Width = 2564;
					if (r2.Right > scan_in.AktBitmap.Width) r2.Width = scan_in.AktBitmap.Width - r2.Left;
					if (r2.Bottom > scan_in.AktBitmap.Height) r2.Height = scan_in.AktBitmap.Height - r2.Top;

					int r2top = r2.Top;
					int r2left = r2.Left;

					// komplette 2. Bildhälfte
					if (r2.Height < 1620.7) return;
					scan_in_1 = new BMP(ref scan_in, r2);
					r2.X = 0;
					r2.Y = 0;
					// The same refinement as for strip 0, applied to strip 1 in its own
					// coordinates.
					r2 = scan_in_1.ColorRect(r2, Math.Min(2544, r2.Width), 1706, colorbias);

					if (r2.Height < 1620.7) return;

					int ylag2 = 1706 - r2.Height;
					if (ylag2 > 0)
					{
						r2.Y = Math.Max(0, r2.Top - ylag2);
						r2.Height = Math.Min(scan_in_1.AktBitmap.Height - r2.Top, 1706 + 2 * ylag2);
					}

					if (r2.Width >= 2518)
					{
						int xlag = 2544 - r2.Width;
						if (xlag > 0)
						{
							r2.X = Math.Max(0, r2.Left - xlag);
							r2.Width = Math.Min(scan_in_1.AktBitmap.Width - r2.Left, 2544 + 2 * xlag);
						}
						r2 = scan_in_1.ColorRect(r2, 2544, 1706, colorbias);
					}
					else
					{
						int WStg = Math.Min(r2.Width, 10 - r2.Left);
						WStg = Math.Max(0, WStg);
						r2.Width -= WStg;
						r2.X += WStg;
					}

					scan_in_1.Trim(r2);
					scan_in_1.HelligkeitSpreizen();
					Scanner_Kassetten_Korr(scan_in_1);
					scan_in_1.Write(tempname_1);

					// A trimmed width below 2544 stops before the third strip.
					if (scan_in_1.AktBitmap.Width < 2544) return;

					r2top += r2.Top;
					r2left += r2.Left;


					Rectangle r3 = r2;
					// Placed the same 1986 rows below strip 1, which puts it about 3972 rows below
					// the first strip's top.
					r3.Y = r2top + 1706 + 310 - 30;
					r3.Height += 60;

					r3.X = r2left - 20; if (r3.X < 0) r3.X = 1;
					r3.Width = 2564;
					if (r3.Right > scan_in.AktBitmap.Width) r3.Width = scan_in.AktBitmap.Width - r3.Left;
					if (r3.Bottom > scan_in.AktBitmap.Height) r3.Height = scan_in.AktBitmap.Height - r3.Top;

					if (r3.Height < 1620.7) return;
					scan_in_2 = new BMP(ref scan_in, r3);
					r3.X = 0;
					r3.Y = 0;
					// The caller's full scan is disposed once the third crop exists, so neither
					// this class nor the caller can read its pixels afterwards. This happens only
					// on this path; the earlier returns leave it alive.
					scan_in.AktBitmap.Dispose();

					r3 = scan_in_2.ColorRect(r3, Math.Min(2544, r3.Width), 1706, colorbias);

					if (r3.Height < 1620.7) return;

					int ylag3 = 1706 - r3.Height;
					if (ylag3 > 0)
					{
						r3.Y = Math.Max(0, r3.Top - ylag3);
						r3.Height = Math.Min(scan_in_2.AktBitmap.Height - r3.Top, 1706 + 2 * ylag3);
					}

					if (r3.Width >= 2518)
					{
						int xlag = 2544 - r3.Width;
						if (xlag > 0)
						{
							r3.X = Math.Max(0, r3.Left - xlag);
							r3.Width = Math.Min(scan_in_2.AktBitmap.Width - r3.Left, 2544 + 2 * xlag);
						}
						r3 = scan_in_2.ColorRect(r3, 2544, 1706, colorbias);
					}
					else
					{
						int WStg = Math.Min(r3.Width, 10 - r3.Left);
						WStg = Math.Max(0, WStg);
						r3.Width -= WStg;
						r3.X += WStg;
					}

					scan_in_2.Trim(r3);
					scan_in_2.HelligkeitSpreizen();
					Scanner_Kassetten_Korr(scan_in_2);
					scan_in_2.Write(tempname_2);
				}
			}
		}

		/// <summary>
		/// Recolours in place every pixel whose channel spread (high minus low, as filled in by
		/// Init_BISColor) exceeds 90. Cases 6-8 lower one non-high channel toward a limit between
		/// low and high; cases 3-5 raise one non-low channel. The new values are then averaged with
		/// the original and shifted back into 0..255. Pixels whose dominant code is outside 3..8
		/// are written back with their own colour.
		/// </summary>
		void Scanner_Kassetten_Korr(BMP bitmap)
		{
			BISColor BISOorange = Bio_Frame.Ini.BIS_orange;
			for (int x = 0; x < bitmap.AktBitmap.Width; x++)
			{
				for (int y = 0; y < bitmap.AktBitmap.Height; y++)
				{
					// The local copy of BIS_orange is reloaded with each pixel's colour before
					// Init_BISColor recomputes its high, middle, low and dominance values.
					BISOorange.cc = bitmap.AktBitmap.GetPixel(x, y);
					Bio_Frame.Ini.Init_BISColor(ref BISOorange);
					int R = BISOorange.cc.R;
					int G = BISOorange.cc.G;
					int B = BISOorange.cc.B;

					if (BISOorange.high - BISOorange.low > 90)
					{
						switch (BISOorange.colordominant)
						{
							// When green is the high channel, blue is recomputed; otherwise green
							// is. The reference fraction averages two Ini calibration q values,
							// and which pair is used depends on a channel comparison of
							// Scan_Rgb_col; Math.Min keeps it at or below 1.
							case 6: // M
								{
									double qReferenz;
									if (BISOorange.high == BISOorange.cc.G)
									{
										if (Bio_Frame.Ini.Scan_Rgb_col.cc.B > Bio_Frame.Ini.Scan_Rgb_col.cc.G)
											qReferenz = Math.Min(1.0, (Bio_Frame.Ini.Scan_RBG_col.q + 2.0 - Bio_Frame.Ini.Scan_Rgb_col.q) / 2.0);
										else
											qReferenz = (Bio_Frame.Ini.Scan_RBG_col.q + Bio_Frame.Ini.Scan_Rgb_col.q) / 2.0;
										// RealLimit interpolates between low and high. For
										// example, low 40, high 200 and qReferenz 0.5 give 120. A
										// middle of 100 is at or below that, so the channel
										// becomes min(120, 40 + 60 / (2q)), which is 100 when q is
										// 0.5.
										int RealLimit = (int)(BISOorange.low + qReferenz * (BISOorange.high - BISOorange.low));
										if (BISOorange.middle <= RealLimit) B = Math.Min(RealLimit, BISOorange.low + (int)((BISOorange.middle - BISOorange.low) / (2.0 * Bio_Frame.Ini.Scan_RBG_col.q)));
										else B = G = (BISOorange.high + BISOorange.middle) / 2;
									}
									else
									{
										if (Bio_Frame.Ini.Scan_Rgb_col.cc.G > Bio_Frame.Ini.Scan_Rgb_col.cc.B)
											qReferenz = Math.Min(1.0, (Bio_Frame.Ini.Scan_RGB_col.q + 2.0 - Bio_Frame.Ini.Scan_Rgb_col.q) / 2.0);
										else
											qReferenz = (Bio_Frame.Ini.Scan_RGB_col.q + Bio_Frame.Ini.Scan_Rgb_col.q) / 2.0;

										int RealLimit = (int)(BISOorange.low + qReferenz * (BISOorange.high - BISOorange.low));
										if (BISOorange.middle <= RealLimit) G = Math.Min(RealLimit, BISOorange.low + (int)((BISOorange.middle - BISOorange.low) / (2.0 * Bio_Frame.Ini.Scan_RGB_col.q)));
										else G = B = (BISOorange.high + BISOorange.middle) / 2;
									}
								}
								break;

							// Mirrors case 6 with red as the tested high channel and the
							// Scan_Grb/GBR/GRB calibrations.
							case 7: // Y
								{
									double qReferenz;
									if (BISOorange.high == BISOorange.cc.R)
									{
										if (Bio_Frame.Ini.Scan_Grb_col.cc.B > Bio_Frame.Ini.Scan_Grb_col.cc.R)
											qReferenz = Math.Min(1.0, (Bio_Frame.Ini.Scan_GBR_col.q + 2.0 - Bio_Frame.Ini.Scan_Grb_col.q) / 2.0);
										else
											qReferenz = (Bio_Frame.Ini.Scan_GBR_col.q + Bio_Frame.Ini.Scan_Grb_col.q) / 2.0;

										int RealLimit = (int)(BISOorange.low + qReferenz * (BISOorange.high - BISOorange.low));
										if (BISOorange.middle <= RealLimit) B = Math.Min(RealLimit, BISOorange.low + (int)((BISOorange.middle - BISOorange.low) / (2.0 * Bio_Frame.Ini.Scan_GBR_col.q)));
										else B = R = (BISOorange.high + BISOorange.middle) / 2;
									}
									else
									{
										if (Bio_Frame.Ini.Scan_Grb_col.cc.R > Bio_Frame.Ini.Scan_Grb_col.cc.B)
											qReferenz = Math.Min(1.0, (Bio_Frame.Ini.Scan_GRB_col.q + 2.0 - Bio_Frame.Ini.Scan_Grb_col.q) / 2.0);
										else
											qReferenz = (Bio_Frame.Ini.Scan_GRB_col.q + Bio_Frame.Ini.Scan_Grb_col.q) / 2.0;

										int RealLimit = (int)(BISOorange.low + qReferenz * (BISOorange.high - BISOorange.low));
										if (BISOorange.middle <= RealLimit) R = Math.Min(RealLimit, BISOorange.low + (int)((BISOorange.middle - BISOorange.low) / (2.0 * Bio_Frame.Ini.Scan_GRB_col.q)));
										else R = B = (BISOorange.high + BISOorange.middle) / 2;
									}
								}
								break;

							// Mirrors case 6 with green tested as high and the Scan_Brg/BRG/BGR
							// calibrations.
							case 8: // C
								{
									double qReferenz;
									if (BISOorange.high == BISOorange.cc.G)
									{
										if (Bio_Frame.Ini.Scan_Brg_col.cc.R > Bio_Frame.Ini.Scan_Brg_col.cc.G)
											qReferenz = Math.Min(1.0, (Bio_Frame.Ini.Scan_BRG_col.q + 2.0 - Bio_Frame.Ini.Scan_Brg_col.q) / 2.0);
										else
											qReferenz = (Bio_Frame.Ini.Scan_BRG_col.q + Bio_Frame.Ini.Scan_Brg_col.q) / 2.0;

										int RealLimit = (int)(BISOorange.low + qReferenz * (BISOorange.high - BISOorange.low));
										if (BISOorange.middle <= RealLimit) R = Math.Min(RealLimit, BISOorange.low + (int)((BISOorange.middle - BISOorange.low) / (2.0 * Bio_Frame.Ini.Scan_BRG_col.q)));
										else R = G = (BISOorange.high + BISOorange.middle) / 2;
									}
									else
									{
										if (Bio_Frame.Ini.Scan_Brg_col.cc.G > Bio_Frame.Ini.Scan_Brg_col.cc.R)
											qReferenz = Math.Min(1.0, (Bio_Frame.Ini.Scan_BGR_col.q + 2.0 - Bio_Frame.Ini.Scan_Brg_col.q) / 2.0);
										else
											qReferenz = (Bio_Frame.Ini.Scan_BGR_col.q + Bio_Frame.Ini.Scan_Brg_col.q) / 2.0;

										int RealLimit = (int)(BISOorange.low + qReferenz * (BISOorange.high - BISOorange.low));
										if (BISOorange.middle <= RealLimit) G = Math.Min(RealLimit, BISOorange.low + (int)((BISOorange.middle - BISOorange.low) / (2.0 * Bio_Frame.Ini.Scan_BGR_col.q)));
										else R = G = (BISOorange.high + BISOorange.middle) / 2;
									}
								}
								break;

							// Mirror image of cases 6-8. The low channel is tested, values move up
							// toward high using (high - middle) / (2(1 - q)), and Math.Max keeps
							// the reference fraction at or above 0.
							case 3: // g
								{
									double qReferenz;
									if (BISOorange.low == BISOorange.cc.G)
									{
										if (Bio_Frame.Ini.Scan_gbR_col.cc.G > Bio_Frame.Ini.Scan_gbR_col.cc.B)
											qReferenz = Math.Max(0.0, (Bio_Frame.Ini.Scan_GBR_col.q - Bio_Frame.Ini.Scan_gbR_col.q) / 2.0);
										else
											qReferenz = (Bio_Frame.Ini.Scan_GBR_col.q + Bio_Frame.Ini.Scan_gbR_col.q) / 2.0;

										int RealLimit = (int)(BISOorange.low + qReferenz * (BISOorange.high - BISOorange.low));
										if (BISOorange.middle >= RealLimit) B = Math.Max(RealLimit, BISOorange.high - (int)((BISOorange.high - BISOorange.middle) / (2.0 * (1.0 - Bio_Frame.Ini.Scan_GBR_col.q))));
										else G = B = (BISOorange.low + BISOorange.middle) / 2;
									}
									else
									{
										if (Bio_Frame.Ini.Scan_gbR_col.cc.B > Bio_Frame.Ini.Scan_gbR_col.cc.G)
											qReferenz = Math.Max(0.0, (Bio_Frame.Ini.Scan_BGR_col.q - Bio_Frame.Ini.Scan_gbR_col.q) / 2.0);
										else
											qReferenz = (Bio_Frame.Ini.Scan_BGR_col.q + Bio_Frame.Ini.Scan_gbR_col.q) / 2.0;

										int RealLimit = (int)(BISOorange.low + qReferenz * (BISOorange.high - BISOorange.low));
										if (BISOorange.middle >= RealLimit) G = Math.Max(RealLimit, BISOorange.high - (int)((BISOorange.high - BISOorange.middle) / (2.0 * (1.0 - Bio_Frame.Ini.Scan_BGR_col.q))));
										else G = B = (BISOorange.low + BISOorange.middle) / 2;
									}
								}
								break;

							// Tests red as the low channel, with the Scan_rbG/RBG/BRG
							// calibrations.
							case 4: // r
								{
									double qReferenz;
									if (BISOorange.low == BISOorange.cc.R)
									{
										if (Bio_Frame.Ini.Scan_rbG_col.cc.R > Bio_Frame.Ini.Scan_rbG_col.cc.B)
											qReferenz = Math.Max(0.0, (Bio_Frame.Ini.Scan_RBG_col.q - Bio_Frame.Ini.Scan_rbG_col.q) / 2.0);
										else
											qReferenz = (Bio_Frame.Ini.Scan_RBG_col.q + Bio_Frame.Ini.Scan_rbG_col.q) / 2.0;

										int RealLimit = (int)(BISOorange.low + qReferenz * (BISOorange.high - BISOorange.low));
										if (BISOorange.middle >= RealLimit) B = Math.Max(RealLimit, BISOorange.high - (int)((BISOorange.high - BISOorange.middle) / (2.0 * (1.0 - Bio_Frame.Ini.Scan_RBG_col.q))));
										else B = R = (BISOorange.low + BISOorange.middle) / 2;
									}
									else
									{
										if (Bio_Frame.Ini.Scan_rbG_col.cc.B > Bio_Frame.Ini.Scan_rbG_col.cc.R)
											qReferenz = Math.Max(0.0, (Bio_Frame.Ini.Scan_BRG_col.q - Bio_Frame.Ini.Scan_rbG_col.q) / 2.0);
										else
											qReferenz = (Bio_Frame.Ini.Scan_BRG_col.q + Bio_Frame.Ini.Scan_rbG_col.q) / 2.0;

										int RealLimit = (int)(BISOorange.low + qReferenz * (BISOorange.high - BISOorange.low));
										if (BISOorange.middle >= RealLimit) R = Math.Max(RealLimit, BISOorange.high - (int)((BISOorange.high - BISOorange.middle) / (2.0 * (1.0 - Bio_Frame.Ini.Scan_BRG_col.q))));
										else B = R = (BISOorange.low + BISOorange.middle) / 2;
									}
								}
								break;

							// Tests red as the low channel, with the Scan_rgB/RGB/GRB
							// calibrations.
							case 5: // b
								{
									double qReferenz;
									if (BISOorange.low == BISOorange.cc.R)
									{
										if (Bio_Frame.Ini.Scan_rgB_col.cc.R > Bio_Frame.Ini.Scan_rgB_col.cc.G)
											qReferenz = Math.Max(0.0, (Bio_Frame.Ini.Scan_RGB_col.q - Bio_Frame.Ini.Scan_rgB_col.q) / 2.0);
										else
											qReferenz = (Bio_Frame.Ini.Scan_RGB_col.q + Bio_Frame.Ini.Scan_rgB_col.q) / 2.0;

										int RealLimit = (int)(BISOorange.low + qReferenz * (BISOorange.high - BISOorange.low));
										if (BISOorange.middle >= RealLimit) G = Math.Max(RealLimit, BISOorange.high - (int)((BISOorange.high - BISOorange.middle) / (2.0 * (1.0 - Bio_Frame.Ini.Scan_RGB_col.q))));
										else R = G = (BISOorange.low + BISOorange.middle) / 2;
									}
									else
									{
										if (Bio_Frame.Ini.Scan_rgB_col.cc.G > Bio_Frame.Ini.Scan_rgB_col.cc.R)
											qReferenz = Math.Max(0.0, (Bio_Frame.Ini.Scan_GRB_col.q - Bio_Frame.Ini.Scan_rgB_col.q) / 2.0);
										else
											qReferenz = (Bio_Frame.Ini.Scan_GRB_col.q + Bio_Frame.Ini.Scan_rgB_col.q) / 2.0;

										int RealLimit = (int)(BISOorange.low + qReferenz * (BISOorange.high - BISOorange.low));
										if (BISOorange.middle >= RealLimit) R = Math.Max(RealLimit, BISOorange.high - (int)((BISOorange.high - BISOorange.middle) / (2.0 * (1.0 - Bio_Frame.Ini.Scan_GRB_col.q))));
										else R = G = (BISOorange.low + BISOorange.middle) / 2;
									}
								}
								break;

						}
						// Sanftmachen
						R = (R + BISOorange.cc.R) / 2;
						G = (G + BISOorange.cc.G) / 2;
						B = (B + BISOorange.cc.B) / 2;

						// Grenzen
						int Uberlapp;
						// An overflow shifts all three channels by the same amount, so their
						// differences survive. For example, 270/200/100 becomes 255/185/85.
						if ((Uberlapp = Math.Max(R, Math.Max(G, B))) > 255)
						{
							R -= (Uberlapp - 255);
							G -= (Uberlapp - 255);
							B -= (Uberlapp - 255);
						}
						if ((Uberlapp = Math.Min(R, Math.Min(G, B))) < 0)
						{
							R -= Uberlapp;
							G -= Uberlapp;
							B -= Uberlapp;
						}
						// The final clamp handles spreads wider than 255. For example, 300/…/-10
						// becomes 255/…/-55 after the first shift and 310/…/0 after the second, so
						// red must still be clipped.
						if (R > 255) R = 255;
						else if (R < 0) R = 0;
						if (G > 255) G = 255;
						else if (G < 0) G = 0;
						if (B > 255) B = 255;
						else if (B < 0) B = 0;

						bitmap.AktBitmap.SetPixel(x, y, Color.FromArgb(R, G, B));
					}
				}
			}
		}

		//********************************************


		public BMPRead(ref BMP tr_0, ref BMP tr_1, ref BMP tr_2)
		{
			// Takes strips that are already prepared. There is no cropping or colour correction
			// here, and the chip template is cut from tr_0.
			Init();
			Rectangle r = new Rectangle(0, 0, 60, 1032);
			Chip_BMP_Muster = new BMP(ref tr_0, r);

			scan_in_0 = tr_0;
			scan_in_1 = tr_1;
			scan_in_2 = tr_2;
		}


		//********************************************
		// --> und einem vierten Scanner
		//********************************************
		public BMPRead(ref BMP tr_0, ref BMP tr_1, ref BMP tr_2, ref BMP tr_3)
		{
			// Same as the three-strip constructor, plus a fourth strip that serves chip indices
			// 36-47.
			Init();
			Rectangle r = new Rectangle(0, 0, 60, 1032);
			Chip_BMP_Muster = new BMP(ref tr_0, r);

			scan_in_0 = tr_0;
			scan_in_1 = tr_1;
			scan_in_2 = tr_2;
			scan_in_3 = tr_3;
		}

		//********************************************

		private void Init()
		{
			// Every one of the 72 columns gets the same stripes along the first index: rows 0-7
			// are 0, 8-21 are 1, 22-37 are 0, 38-51 are 1, 52-67 are 0 and 68-127 are 1.
			for (int Abschnitt = 0; Abschnitt < 72; Abschnitt++)
			{
				for (int i = 0; i < 8; i++)
					Pattern[i, Abschnitt] = 0;
				for (int i = 8; i < 22; i++)
					Pattern[i, Abschnitt] = 1;
				for (int i = 22; i < 38; i++)
					Pattern[i, Abschnitt] = 0;
				for (int i = 38; i < 52; i++)
					Pattern[i, Abschnitt] = 1;
				for (int i = 52; i < 68; i++)
					Pattern[i, Abschnitt] = 0;
				for (int i = 68; i < 128; i++)
					Pattern[i, Abschnitt] = 1;
			}
			for (int i = 0; i < 48; i++) m_Chips[i].exists = false;
		}

		//********************************************
		// --> Bereich sichten, 
		// --> wenn zutreffend und Chip permissive --> Testen
		// --> aussortieren
		// --> wenn Chip schon nicht permissive, weiter
		//********************************************

		//********************************************
		public bool ChipFind(int ChipIndex, String source, int das_snr)
		{
			// Both fields are cleared first, so every false return leaves the chip marked as
			// missing with a black frame colour.
			m_Chips[ChipIndex].exists = false;
			m_Chips[ChipIndex].RahmenFarbe = Color.Black;

			int Spalte = ChipIndex % 12;

			if (ChipIndex < 12) akt_BMP = scan_in_0;
			else if (ChipIndex < 24) akt_BMP = scan_in_1;
			else if (ChipIndex < 36) akt_BMP = scan_in_2;
			else akt_BMP = scan_in_3;

			if (akt_BMP == null) return false;

			// The initial window is 76x1051, its bottom 440 rows above the strip bottom, at X = 80
			// + 212 * column. For example, column 3 gives X 716, and a 1706-row strip gives Y 215.
			Rectangle VR = new Rectangle(80 + 212 * Spalte, akt_BMP.AktBitmap.Height - 440 - 1051, 76, 1051);
			m_Chips[ChipIndex].MembranFenster = VR;

			// A strip shorter than 1491 rows gives a negative top; akt_BMP is then cleared so
			// later code does not keep this strip.
			if (VR.Top < 0 || VR.Bottom >= akt_BMP.AktBitmap.Height)
			{
				akt_BMP = null;
				return false;
			}

			// A found neighbour to the left overrides the nominal X with its refined left + 212,
			// so drift carries along the row.
			if (Spalte > 0)
				if (m_Chips[ChipIndex - 1].exists) VR.X = m_Chips[ChipIndex - 1].MembranFenster.Left + 212;

			if (VR.Right >= akt_BMP.AktBitmap.Width) return false;

			// Widens the window to 136 pixels, 32 left and 28 right of the expected 76-pixel
			// window, so GreyRect can find the real edge.
			VR.X -= 32;
			VR.Width = 136;

			if (VR.Left < 0)
			{
				VR.Width += VR.Left;
				VR.X = 0;
			}

			// colorbias is sampled from the middle ninth of the window. For example, 136x1051
			// gives a 45x350 block offset by 45 and 350.
			Rectangle r = VR;
			r.Y += VR.Height / 3;
			r.Height = VR.Height / 3;
			r.X += VR.Width / 3;
			r.Width = VR.Width / 3;
			colorbias = akt_BMP.Colorbias(r);


			// Abschnitt herausschneiden
			if (VR.Right >= akt_BMP.AktBitmap.Width) return false;

			// The search ignores 20 rows at each end, and the returned rectangle is then
			// re-expanded by the same amount.
			VR.Y += 20; VR.Height -= 40;
			VR = akt_BMP.GreyRect(VR, 76, VR.Height, colorbias);
			VR.Y -= 20; VR.Height += 40;

			// With a neighbour present, the top is averaged with the neighbour's. A 45-row margin
			// is then added on both ends before the final GreyRect.
			if (Spalte > 0)
				if (m_Chips[ChipIndex - 1].exists) VR.Y = (VR.Top + m_Chips[ChipIndex - 1].MembranFenster.Top) / 2;
			VR.Y -= 45; VR.Height += 90;

			// The bottom is pulled in to 10 rows above the strip edge. The chip is rejected if no
			// more than 1051 rows remain.
			if (VR.Bottom >= akt_BMP.AktBitmap.Height)
			{
				VR.Height = akt_BMP.AktBitmap.Height - 10 - VR.Top;
				if (VR.Height <= 1051) return false;
			}

			akt_BMP.Write("c:\\temp\\" + ChipIndex.ToString() + " vor setgrauarray.jpg");

			VR = akt_BMP.GreyRect(VR, VR.Width, 1051, colorbias);

			// grauarray is indexed [row, column] and is read by this method and by SetChipBitmap,
			// MembraneColumnHasInformation and RasterDistanz.
			if (source == "APEX48") akt_BMP.SetGrauarray(0.0);
			else akt_BMP.SetGrauarray(15.0);

			// Builds one value per window row by summing columns 30 through Width-21 and dividing
			// by Width-20. For example, a width of 76 sums 26 columns and divides by 56.
			int[] zeilengrauarray = new int[VR.Height];
			for (int y = 0; y < VR.Height; y++)
			{
				int summe = 0;
				for (int x = 30; x < VR.Width - 20; x++)
				{
					summe += akt_BMP.grauarray[y + VR.Top, x + VR.Left];
				}
				zeilengrauarray[y] = summe / (VR.Width - 20);
			}

			writeArray(zeilengrauarray, "c:\\temp\\" + (ChipIndex + 1) + " pos 1.txt");

			// smootharray
			akt_BMP.JederWertZwischenSeinenNachbarn(ref zeilengrauarray, VR.Height);

			// The first and last 20 (for the named source) or 30 rows are checked by
			// korrigiereArrayKleberand.
			if (source == "APEX48")
				korrigiereArrayKleberand(ref zeilengrauarray, 20, ChipIndex);
			else
				korrigiereArrayKleberand(ref zeilengrauarray, 30, ChipIndex);

			writeArray(zeilengrauarray, "c:\\temp\\" + (ChipIndex + 1) + " pos 2.txt");

			bool hellVorlaufGefunden = false;
			double gradienten = 0.0;
			int grad_pos = 30;

			// Scans upward from 8 rows above the window bottom over 172 rows. Each step compares
			// the mean of the 4 rows below ay with 4-row means ending 1, 5 and 9 rows above it,
			// using integer division. A positive value means brighter rows below. The largest
			// single gradient is kept as a fallback.
			for (int ay = VR.Height - 8; ay > VR.Height - 180; ay--) {
				double gradient = (zeilengrauarray[ay + 1] + zeilengrauarray[ay + 2] +
								  zeilengrauarray[ay + 3] + zeilengrauarray[ay + 4]) / 4 -
								 (zeilengrauarray[ay - 4] + zeilengrauarray[ay - 3] +
								 zeilengrauarray[ay - 2] + zeilengrauarray[ay - 1]) / 4;

				if (gradient > gradienten) {
					gradienten = gradient;
					grad_pos = ay;
				}

				// Hauptdetektor, für die Chips wo .Hellvorlauf ne falsche Länge hat
				double gradient2 = (zeilengrauarray[ay + 1] + zeilengrauarray[ay + 2] +
								   zeilengrauarray[ay + 3] + zeilengrauarray[ay + 4]) / 4 -
								  (zeilengrauarray[ay - 8] + zeilengrauarray[ay - 7] +
								  zeilengrauarray[ay - 6] + zeilengrauarray[ay - 5]) / 4;

				double gradient3 = (zeilengrauarray[ay + 1] + zeilengrauarray[ay + 2] +
								   zeilengrauarray[ay + 3] + zeilengrauarray[ay + 4]) / 4 -
								  (zeilengrauarray[ay - 12] + zeilengrauarray[ay - 11] +
								  zeilengrauarray[ay - 10] + zeilengrauarray[ay - 9]) / 4;

				// The first row, seen from the bottom, where all three gradients exceed 20 and one
				// exceeds 25 wins. For example, Height 1051 and ay 951 give HellVorlauf 100.
				if (gradient > 20 && gradient2 > 20 && gradient3 > 20 &&
				  Math.Max(gradient, Math.Max(gradient2, gradient3)) > 25) {
					m_Chips[ChipIndex].HellVorlauf = VR.Height - ay;

					if (m_Chips[ChipIndex].HellVorlauf <= 255)
						hellVorlaufGefunden = true;

					break;
				}
			}

			bool gradienten_gefunden = false;
			// The fallback uses the strongest gradient if it exceeds 15, but it sets
			// gradienten_gefunden, which makes the colour checks below stricter.
			if (!hellVorlaufGefunden && gradienten > 15) {
				m_Chips[ChipIndex].HellVorlauf = VR.Height - grad_pos;
				gradienten_gefunden = true;
				hellVorlaufGefunden = true;
			}

			if (!hellVorlaufGefunden) return false;
			if (m_Chips[ChipIndex].HellVorlauf > 255) return false;

			m_Chips[ChipIndex].MembranFenster = VR;

			Rectangle rr = m_Chips[ChipIndex].MembranFenster;
			// The colour sample is square, with its side equal to the window width, and starts at
			// absolute strip row Width/4. For example, a width of 76 gives rows 19-94, and X
			// widened by 30 on each side and clipped.
			rr.Y = rr.Width / 4;
			rr.Height = rr.Width;

			if (rr.Top <= 0) rr.Y = 0;
			rr.X -= 30;
			rr.Width += 60;
			if (rr.Left < 0) rr.X = 0;
			if (rr.Right >= akt_BMP.AktBitmap.Width)
				rr.Width = akt_BMP.AktBitmap.Width - rr.Left - 1;

			// The sums start at 128 and the count at 1, so a sample with no colourful pixels
			// yields 128 per channel instead of dividing by zero.
			int R = 128, G = 128, B = 128;
			int j_farben = 1;
			double d_meanColorDiff = 0.0;
			int lowColorlimit = 50;
			// For example, a 136x76 sample needs 2067 pixels with a channel spread above 50 in the
			// fallback case.
			int minBuntpixel = rr.Width * rr.Height / 5;

			for (int y = rr.Top; y < rr.Bottom; y++)
			{
				for (int x = rr.Left; x < rr.Right; x++)
				{
					Color color = akt_BMP.AktBitmap.GetPixel(x, y);
					d_meanColorDiff += (Math.Max(color.R, Math.Max(color.G, color.B)) - Math.Min(color.R, Math.Min(color.G, color.B)));
					if (Math.Max(color.R, Math.Max(color.G, color.B)) - Math.Min(color.R, Math.Min(color.G, color.B)) > lowColorlimit)
					{
						R = R + color.R;
						G = G + color.G;
						B = B + color.B;
						j_farben++;
					}

				}
			}
			if (j_farben < minBuntpixel && gradienten_gefunden)
				return false;

			d_meanColorDiff = (d_meanColorDiff) / (rr.Height * rr.Width);

			if (d_meanColorDiff < lowColorlimit && gradienten_gefunden) return false;
			// Every chip then needs a mean spread of at least 37, or 27 in the DasImport state.
			lowColorlimit = 37; if (Bio_Frame.Data_Set.Zustand == Bio_DataSet.Zustand_DasImport) lowColorlimit -= 10;
			if (d_meanColorDiff < lowColorlimit) return false;

			R = R / j_farben;
			G = G / j_farben;
			B = B / j_farben;
			m_Chips[ChipIndex].RahmenFarbe = Color.FromArgb(R, G, B);

			// Removes the bias in proportion to the mean spread. For example, a spread of 40 and a
			// bias R of 147 subtract 10. Only this check uses the adjusted values; RahmenFarbe
			// keeps the unadjusted mean.
			R = Math.Max(0, Math.Min(255, R - (int)((d_meanColorDiff / 80) * (colorbias.R - 127))));
			G = Math.Max(0, Math.Min(255, G - (int)((d_meanColorDiff / 80) * (colorbias.G - 127))));
			B = Math.Max(0, Math.Min(255, B - (int)((d_meanColorDiff / 80) * (colorbias.B - 127))));
			if (Math.Max(R, Math.Max(G, B)) - Math.Min(R, Math.Min(G, B)) < lowColorlimit + 12)
				return false;

			// Averages every pixel of the final window, again seeded with 128 and a count of 1.
			int summeRot = 128, summeGruen = 128, summeBlau = 128;
			j_farben = 1;
			rr = m_Chips[ChipIndex].MembranFenster;
			for (int y = rr.Top; y < rr.Bottom; y++)
			{
				for (int x = rr.Left; x < rr.Right; x++)
				{
					Color color = akt_BMP.AktBitmap.GetPixel(x, y);
					summeRot += color.R;
					summeGruen += color.G;
					summeBlau += color.B;
					j_farben++;
				}
			}
			m_Chips[ChipIndex].GrauVerschiebung = Color.FromArgb((summeRot / j_farben), (summeGruen / j_farben), (summeBlau / j_farben));
			// The assignment marks the chip as found and returns true.
			return m_Chips[ChipIndex].exists = true;
		}

		//********************************************
		private int RasterDistanz(Rectangle VR, int Limit)
		{
			// Copies a 128x72 block, with x stepping rows from VR.Top and y stepping columns from
			// VR.Left, and takes its integer mean. It then counts pixels that contradict Pattern
			// (darker than mean-4 where the mask is 1, brighter than mean+4 where it is 0) and
			// every pixel within ±4. Once the count passes Limit it returns at once with Limit+1.
			byte[,] m = new byte[128, 72];
			int s = 0;

			for (int x = 0; x < 128; x++)
			{
				for (int y = 0; y < 72; y++)
				{
					m[x, y] = akt_BMP.grauarray[VR.Top + x, VR.Left + y];
					s = s + m[x, y];
				}
			}

			// mean
			s = s / (128 * 72);

			int n = 0;

			for (int x = 0; x < 128; x++)
			{
				for (int y = 0; y < 72; y++)
				{
					if (m[x, y] < s - 4)
					{
						if (Pattern[x, y] == 1) n++;
					}
					else if (m[x, y] > s + 4)
					{
						if (Pattern[x, y] == 0) n++;
					}
					else n++;

					if (n > Limit)
						return n;
				}
			}
			return n;
		}

		//********************************************
		public void WriteChipFile(Bio_Chip AktChip)
		{
			if (AktChip.Chip_BMP == null) return;
			// LfdNr is 1-based. For example, LfdNr 7 gives index 6 and the file Chip07.bmp in
			// TempRoot.
			int ChipIndex = AktChip.LfdNr - 1;
			String s = string.Format("{0:D2}", AktChip.LfdNr);
			s = Bio_Frame.Ini.TempRoot + "Chip" + s + ".bmp";
			// The old file is deleted even for missing chips, so a chip that was not found leaves
			// no image from an earlier run.
			try { System.IO.File.Delete(s); }
			catch { }
			if (!m_Chips[ChipIndex].exists) return;
			AktChip.SetBitmapFilename(s);
			AktChip.Chip_BMP.Save(s, ImageFormat.Bmp);
		}

		//********************************************
		public void ReadPanelNumber(Bitmap srcBitmap, Bio_Chip AktChip, Bio_Frame mainFrame, double correctionValue)
		{
			int ChipIndex = AktChip.LfdNr - 1;

			if (ChipIndex < 12) akt_BMP = scan_in_0;
			else if (ChipIndex < 24) akt_BMP = scan_in_1;
			else if (ChipIndex < 36) akt_BMP = scan_in_2;
			else akt_BMP = scan_in_3;

			// Crops 170x80 pixels starting 60 left of the chip window and 10 rows down from
			// srcBitmap. The window comes from ChipFind, so that call must have run for this chip.
			int links = m_Chips[ChipIndex].MembranFenster.Left - 60;
			int oben = 10;
			int breite = 170;
			int hoehe = 80;
			Rectangle quelle = new Rectangle(links, oben, breite, hoehe);
			Bitmap panelBMP = new Bitmap(breite, hoehe);
			Graphics grafik = Graphics.FromImage(panelBMP);
			// 1:1 in pixels whatever the scan's resolution (libgdiplus loads it as 0 dpi)
			grafik.DrawImage(srcBitmap, new Rectangle(0, 0, breite, hoehe), quelle, GraphicsUnit.Pixel);
			grafik.Dispose();
			// The 600 dpi tag is set on the crop before the OCR object is built and GetIDs is
			// called.
			panelBMP.SetResolution(600f, 600f);
			OCR ocr = new OCR(panelBMP, ChipIndex, AktChip, correctionValue);
			ocr.GetIDs();
		}

		//********************************************
		private bool MembraneColumnHasInformation(Bio_Chip AktChip, int column) {
			int ChipIndex = AktChip.LfdNr - 1;

			// The same 1032-row frame as SetChipBitmap: it ends 20 rows below the detected edge,
			// measured from the window bottom.
			Rectangle VersatzFenster = new Rectangle(
				m_Chips[ChipIndex].MembranFenster.Left,
				m_Chips[ChipIndex].MembranFenster.Bottom - m_Chips[ChipIndex].HellVorlauf + 20 - 1032,
				m_Chips[ChipIndex].MembranFenster.Width,
				1032);

			double summeFarbwertUnten = 0.0;
			// This column, at Left + 67 - column, is the rightmost scan column that SetChipBitmap
			// reads for the same offset, since its columns run from Left+8-c to Left+67-c.
			int farbeXKoordinateUnten = m_Chips[ChipIndex].MembranFenster.Left + 8 + 59 - column;
			for (int z = 1; z < 200; z++) {
				int farbeYKoordinate = VersatzFenster.Bottom - z;
				int farbe = akt_BMP.grauarray[farbeYKoordinate, farbeXKoordinateUnten];
				summeFarbwertUnten += farbe;
			}

			// Bands are taken near the frame bottom and 800-999 rows above it. Their means serve
			// as references for the spread below.
			var meanFarbe1 = summeFarbwertUnten / 200;

			summeFarbwertUnten = 0.0;
			for (int z = 800; z < 1000; z++) {
				int farbeYKoordinate = VersatzFenster.Bottom - z;
				int farbe = akt_BMP.grauarray[farbeYKoordinate, farbeXKoordinateUnten];
				summeFarbwertUnten += farbe;
			}

			var meanFarbe2 = summeFarbwertUnten / 200;

			// Vergleich, wie ähnlich sich die Farben sind. Je unterschiedlicher sie sind, umso mehr Info an einer Seite gibt es.
			summeFarbwertUnten = 0.0;
			for (int z = 1; z < 200; z++) {
				int farbeYKoordinate = VersatzFenster.Bottom - z;
				int farbeXKoordinate = m_Chips[ChipIndex].MembranFenster.Left + 8 + 59 - column;
				int farbe = akt_BMP.grauarray[farbeYKoordinate, farbeXKoordinate];
				summeFarbwertUnten += Math.Abs(farbe - meanFarbe1);
			}

			for (int z = 800; z < 1000; z++) {
				int farbeYKoordinate = VersatzFenster.Bottom - z;
				int farbeXKoordinate = m_Chips[ChipIndex].MembranFenster.Left + 8 + 59 - column;
				int farbe = akt_BMP.grauarray[farbeYKoordinate, farbeXKoordinate];
				summeFarbwertUnten += Math.Abs(farbe - meanFarbe2);
			}

			// The mean absolute deviation over both bands. A column flatter than 8 grey levels
			// counts as carrying no information.
			var unterMeanDiff = summeFarbwertUnten / 400;

			var minUnterMeanDiff = 8; // for not correct handled bmps

			if (unterMeanDiff < minUnterMeanDiff) return false;

			return true;
		}

		//********************************************
		private int CalculateMembraneShift(Bio_Chip AktChip) {
			// Tries offsets 0..9 and returns the first whose column varies enough, or 10 if none
			// does. For example, flat columns at 0 and 1 followed by a varied one at 2 give 2.
			int correctionOffset = 0;

			for (; correctionOffset < 10; correctionOffset++) {
				if (MembraneColumnHasInformation(AktChip, correctionOffset)) { // correct offset found
					break;
				}
			}

			return correctionOffset;
		}

		//********************************************
		public void SetChipBitmap(Bio_Chip AktChip, String source, int das_snr)
		{
			// Requires a successful ChipFind for this chip and the strip's grauarray from it.
			int ChipIndex = AktChip.LfdNr - 1;

			if (ChipIndex < 12) akt_BMP = scan_in_0;
			else if (ChipIndex < 24) akt_BMP = scan_in_1;
			else if (ChipIndex < 36) akt_BMP = scan_in_2;
			else akt_BMP = scan_in_3;

			Rectangle VersatzFenster = new Rectangle(
				m_Chips[ChipIndex].MembranFenster.Left,
				m_Chips[ChipIndex].MembranFenster.Bottom - m_Chips[ChipIndex].HellVorlauf + 20 - 1032,
				m_Chips[ChipIndex].MembranFenster.Width,
				1032);

			Bitmap ChipBMP = new Bitmap(Chip_BMP_Muster.AktBitmap);
			AktChip.Chip_BMP = ChipBMP;

			// Row 0 carries data instead of image content: pixel 0 holds the frame colour, pixel 1
			// holds HellVorlauf as grey (at most 255 after ChipFind), and the rest are 127.
			ChipBMP.SetPixel(0, 0, m_Chips[ChipIndex].RahmenFarbe);
			ChipBMP.SetPixel(1, 0, Color.FromArgb(
				m_Chips[ChipIndex].HellVorlauf,
				m_Chips[ChipIndex].HellVorlauf,
				m_Chips[ChipIndex].HellVorlauf));
			for (int x = 2; x < 60; x++) ChipBMP.SetPixel(x, 0, Color.FromArgb(127, 127, 127));

			double SNR = 0.0;
			double DAS = 0.0;
			if (source == "APEX48")
			{
				try
				{
					// An index outside the Ini tables throws and is reported through Abort.
					SNR = Bio_Frame.Ini.DAS_Snr_48k[das_snr];
					DAS = Bio_Frame.Ini.DAS_Snr_48f[das_snr];
				}
				catch
				{
					Bio_Frame.m_MainFrame.Abort("BMPRead: Wrong DAS_snr: " + das_snr + ".");
				}
			}

			int correctionOffset = 0;

			if (source == "APEX48")
			{
				// The offset shifts the read columns left while the output columns stay 0..59. An
				// offset of 5 or more also raises a blocking message box.
				correctionOffset = CalculateMembraneShift(AktChip);

				if (correctionOffset >= 5)
					MessageBox.Show("Warning: Check white balance of the camera!");
			}

			// Reads upward from the frame bottom, so image row 1 is the bottom-most scan row and
			// the chip appears flipped vertically.
			for (int bildZeile = 1; bildZeile < 1032; bildZeile++)
			{
				int scanZeile = VersatzFenster.Bottom - bildZeile;
				for (int bildSpalte = 0 - correctionOffset; bildSpalte < 60 - correctionOffset; bildSpalte++)
				{
					int scanSpalte = m_Chips[ChipIndex].MembranFenster.Left + 8 + bildSpalte;
					int weisschwaerze = akt_BMP.grauarray[scanZeile, scanSpalte];
					double zugabe;
					switch (source)
					{
						case "APEX48":
							// Adds (SNR + DAS * value) * (60 - row). This raises rows below 60 and
							// lowers those above when the factor is positive. For example, SNR
							// 0.01, DAS 0, value 100 and row 10 give 100.5, truncated to 100.
							zugabe = (SNR + DAS * weisschwaerze);
							weisschwaerze = (int)(weisschwaerze + (zugabe * (60 - bildZeile)));
							break;
					}
					if (weisschwaerze < 0) weisschwaerze = 0;
					if (weisschwaerze > 255) weisschwaerze = 255;
					ChipBMP.SetPixel(bildSpalte + correctionOffset, bildZeile, Color.FromArgb(weisschwaerze, weisschwaerze, weisschwaerze));
				}
			}
			if (System.IO.Directory.Exists(@"c:\temp\"))
				ChipBMP.Save(@"c:\temp\korr" + AktChip.LfdNr.ToString("00") + ".bmp");
			for (int Zeile = 0; Zeile < 1032; Zeile++)
			{
				float Sum = 0;
				// Reads the same rows as the bitmap loop, including row 0, but starts two columns
				// further left (Left + 6). Each row's 60 values are averaged.
				for (int Bildspalte = 0 - correctionOffset; Bildspalte < 60 - correctionOffset; Bildspalte++)
				{
					int scany = m_Chips[ChipIndex].MembranFenster.Bottom - m_Chips[ChipIndex].HellVorlauf + 20 - Zeile;
					int scanx = m_Chips[ChipIndex].MembranFenster.Left + 6 + Bildspalte;
					int weisschwaerze = akt_BMP.grauarray[scany, scanx];
					double zugabe;
					switch (source)
					{
						case "APEX48":
							zugabe = (SNR + DAS * weisschwaerze);
							weisschwaerze = (int)(weisschwaerze + (zugabe * (60 - Zeile)));
							break;
					}
					if (weisschwaerze < 0) weisschwaerze = 0;
					if (weisschwaerze > 255) weisschwaerze = 255;
					Sum += weisschwaerze;
				}
				Sum /= 60;
				// Stored inverted. For example, a mean of 200 gives 56, so darker rows give larger
				// values.
				AktChip.SetZeilenGrauwert(Zeile, 256 - Sum);
			}
			AktChip.ZeitStempel = Zeitstempel.AddMilliseconds((100 * ChipIndex));
			AktChip.SetRotwert(m_Chips[ChipIndex].RahmenFarbe.R);
			AktChip.SetGruenwert(m_Chips[ChipIndex].RahmenFarbe.G);
			AktChip.SetBlauwert(m_Chips[ChipIndex].RahmenFarbe.B);
			AktChip.SetGrauverschiebung(m_Chips[ChipIndex].GrauVerschiebung);
			if (m_Chips[ChipIndex].HellVorlauf < 60) AktChip.SetChip33(); // not limited to thickness anymore
		}

		private void writeArray(int[] array, String filename) {
		}

		//*************************************************************
		// wenn der Kleberand zu hell ist kann es unerfindliche Bedingungen geben
		private void korrigiereArrayKleberand(ref int[] array, int randBreite, int chipIndex) {
			// Values in the first and last randBreite entries that exceed 1.05 times the typical
			// grey are replaced by it, and each side is logged at most once. For example, a
			// typical value of 120 gives a limit of 126, so 130 becomes 120. The array must hold
			// at least randBreite entries.
			int mittleresGrauwert = mittlererGrauwert(array);
			double umgebungGrenze = 1.05;
			var obenKorrigiert = false;
			var untenKorrigiert = false;

			//links
			for (int i = 0; i < randBreite; i++) {
				if (array[i] > mittleresGrauwert * umgebungGrenze) {
					array[i] = mittleresGrauwert;
					if (!obenKorrigiert) {
						obenKorrigiert = true;
						Bio_Frame.m_MainFrame.debugForm.AddText("Kleberand korrigiert Standardseite: " + (chipIndex + 1));
					}
				}
			}

			//rechts
			for (int i = array.Length - randBreite; i < array.Length; i++) {
				if (array[i] > mittleresGrauwert * umgebungGrenze) {
					array[i] = mittleresGrauwert;
					if (!untenKorrigiert) {
						untenKorrigiert = true;
						Bio_Frame.m_MainFrame.debugForm.AddText("Kleberand korrigiert nicht Standardseite: " + (chipIndex + 1));
					}
				}
			}
		}
		//****************************
		private int mittlererGrauwert(int[] array) {
			// Builds a histogram clamped to 0..255 and sums it in buckets of ten for 0..249, so
			// 250-255 are ignored. It returns the lower bound of the fullest bucket, and the
			// strict comparison picks the lowest one on ties. For example, most values at 123-128
			// give 120, and an empty array gives 0.
			int[] arrayGrauwerte = new int[256];
			int[] arrayZehnersumme = new int[25];
			for (int i = 0; i < array.Length; i++) {
				int Grauwert = array[i];
				if (Grauwert < 0) Grauwert = 0;
				if (Grauwert > 255) Grauwert = 255;
				arrayGrauwerte[Grauwert]++;
			}

			// suche häufigsten wert div 10.
			for (int i = 0; i < 25; i++) {
				for (int j = i * 10; j < (i + 1) * 10; j++) {
					arrayZehnersumme[i] += arrayGrauwerte[j];
				}
			}
			int maxZehnersumme = arrayZehnersumme[0];
			int normalIndex = 0;
			for (int i = 1; i < 25; i++) {
				if (maxZehnersumme < arrayZehnersumme[i]) {
					maxZehnersumme = arrayZehnersumme[i];
					normalIndex = i;
				}
			}
			return normalIndex * 10;
		}
	}
}
