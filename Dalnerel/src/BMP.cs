/*
 * Holds one bitmap in AktBitmap and works on it: it loads the image, optionally rescaling it to
 * 600 dpi, cuts parts out, extends it, pastes or blends other BMP images into it, changes
 * brightness and contrast, and saves it. The main analysis path is ColorRect and GreyRect. Each
 * clips a search rectangle and fills the shared farbarray cache through SetColorArray, which
 * stores a smoothed per-pixel chroma value of bias-corrected pixels. Each then narrows the
 * rectangle, first vertically and then horizontally, with the Beschneide helpers. Those helpers
 * project farbarray into a row or column profile, flatten it with JederWertZwischenSeinenNachbarn,
 * split it into a bright and a dark level and cut the edges against a threshold between the two.
 * Trim, Insert, Insert_Smooth and Vertical_Extend reset farbarray and grauarray to null; grauarray
 * is built only by SetGrauarray, and once built it is kept until such a reset.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Drawing.Drawing2D;

namespace Dalnerel
{
	/// <summary>
	/// Wrapper class for the System.Drawing.Bitmap class and derived functions
	/// </summary>
	class BMP
	{
		/// <summary> Current Bitmap</summary>
		public Bitmap AktBitmap;

		/// <summary>
		/// If not yet created, a cache with all pixels of AktBitmap
		/// is created and held in faribarray for further tests
		/// </summary>
        public byte[,] farbarray = null;

		/// <summary>
		/// If not yet created, a cache with all grey-pixels of AktBitmap
		/// is created and held in grayarray for further tests.
		/// </summary>
        public byte[,] grauarray = null;

		/// <summary>
		/// True if AktBitmap exists
		/// </summary>
		public bool exists = false;

		/// <summary>
		/// Constructor. DPI-value will be used to scyle the image to AktBitmap during Load
		/// </summary>
		/// <param name="file"></param>
		/// <param name="dpi"></param>
		public BMP(string file, int dpi)
		{
			// If the file cannot be loaded, the constructor returns early with AktBitmap and both
			// caches left null.
			try
			{
				AktBitmap = new Bitmap(file);
			}
			catch
			{
				return;
			}
			Bitmap ref_bm = AktBitmap;
			// Scales by 600/dpi so the result holds 600 pixels per inch of the original; for
			// example, a 1000x800 scan at dpi 300 becomes 2000x1600. The int cast truncates
			// fractional sizes.
			AktBitmap = new Bitmap(ref_bm,(int)(ref_bm.Width * 600.0 / dpi),(int)(ref_bm.Height * 600.0 / dpi));
			AktBitmap.SetResolution(600, 600);
			// The loaded bitmap is disposed only after the scaled copy exists, because that copy
			// is drawn from it.
			ref_bm.Dispose();
			farbarray = null;
			grauarray = null;
			Bio_Frame.m_MainFrame.DoEvents();
		}
		
		
		/// <summary>
		/// Constructor from File
		/// </summary>
		/// <param name="file"></param>
		///
		public BMP(string file)
		{
			// Loads the file at its own size and resolution; on failure AktBitmap stays null and
			// the constructor returns.
			try
			{
				AktBitmap = new Bitmap(file);
			}
			catch
			{
				return;
			}
			farbarray = null;
			grauarray = null;
			Bio_Frame.m_MainFrame.DoEvents();
		}

		/// <summary>
		/// Constructor for a cutout of Bitmap q in the shape of rec
		/// </summary>
		/// <param name="q"></param>
		/// <param name="rec"></param>
		public BMP(ref BMP q, Rectangle rec)
		{
			// Clone throws when rec is not fully inside q's bitmap; the exception is swallowed,
			// AktBitmap stays null and the pixel-copy fallback below runs instead.
			try
			{
				AktBitmap = q.AktBitmap.Clone(rec,q.AktBitmap.PixelFormat);
			}
			catch
			{
			}
			farbarray = null;
			grauarray = null;
			Bio_Frame.m_MainFrame.DoEvents();
			// A successful Clone ends the constructor here, so the fallback runs only for
			// rectangles that reach outside the source.
			if (AktBitmap != null)
				return;
			// Fallback: a bitmap of rec's full size in the source's pixel format; only the part
			// overlapping the source is copied, and the rest keeps its initial pixel value.
			AktBitmap = new Bitmap(rec.Width,rec.Height,q.AktBitmap.PixelFormat);
			// Number of columns and rows that still lie inside the source; for example, a source
			// width of 1000 with rec.Left 900 and rec.Width 200 gives 100 copied columns.
			int left = Math.Min(rec.Width,q.AktBitmap.Width - rec.Left);
			int bottom = Math.Min(rec.Height,q.AktBitmap.Height - rec.Top);
			for (int s = 0; s < left; s++)
			{
				int s2 = s + rec.Left;
				for (int z = 0; z < bottom; z++)
					AktBitmap.SetPixel(s,z,q.AktBitmap.GetPixel(s2,z + rec.Top));
			}
			// The fallback copies the source's resolution, so later code that relies on the 600
			// dpi setting sees the same values as with Clone.
			AktBitmap.SetResolution(q.AktBitmap.HorizontalResolution,q.AktBitmap.VerticalResolution);
			Bio_Frame.m_MainFrame.DoEvents();
		}

		/// <summary>
		/// AktBitmap will be vertically extended by "lines"
		/// </summary>
		/// <param name="lines"></param>
		public void Vertical_Extend(int lines)
		{
			// Copies pixel by pixel into a larger bitmap, so the added lines at the bottom stay
			// transparent. The old AktBitmap is disposed, and the caches are reset.
			Bitmap bm = new Bitmap(AktBitmap);
			// The old bitmap is disposed right after it is copied into bm, which is why the loop
			// below reads from bm.
			AktBitmap.Dispose();
			AktBitmap = new Bitmap(bm.Width,bm.Height + lines);
			for (int s = 0; s < bm.Width; s++)
			{
				for (int z = 0; z < bm.Height; z++)
					AktBitmap.SetPixel(s,z,bm.GetPixel(s,z));
			}
			// The resolution is set to 600 dpi no matter what the image had before.
			AktBitmap.SetResolution(600.0f,600.0f);
			bm.Dispose();
			farbarray = null;
			grauarray = null;
		}

		/// <summary>
		/// AktBitmap will be written as "outFilename", suffix decides the image format
		/// </summary>
		/// <param name="outFilename"></param>
		public void Write(string outFilename)
		{
			// The image is written only if the target directory exists; otherwise nothing is saved
			// and no error is reported.
			string path = Path.GetDirectoryName(outFilename);
			if (Directory.Exists(path))
			{
				string extension;
				// Takes the text after the last dot; a name with no dot yields the whole name,
				// which then falls to the BMP branch.
				extension = outFilename.Substring(outFilename.LastIndexOf('.') + 1);
				try
				{
					// Only the suffix "jpg", in any case, gives JPEG; any other suffix, including
					// "jpeg" or "png", is saved as BMP data under the given name.
					if (extension.ToLower() == "jpg")
						AktBitmap.Save(outFilename,System.Drawing.Imaging.ImageFormat.Jpeg);
					else
						AktBitmap.Save(outFilename,System.Drawing.Imaging.ImageFormat.Bmp);
				}
				catch
				{
					// A failed save is passed to the main frame's Abort with the file name.
					Bio_Frame.m_MainFrame.Abort("unable to write File " + outFilename);
				}
			}
			Bio_Frame.m_MainFrame.DoEvents();
		}

        /// <summary>
		/// Write transposed to outfilename
		/// </summary>
		/// <param name="outfilename"></param>
		public void WriteMirror(string outfilename)
        {
            // The rotation is applied to AktBitmap itself and stays after writing; the caches are
            // not reset, so farbarray and grauarray still match the unrotated image.
            AktBitmap.RotateFlip(RotateFlipType.Rotate270FlipNone);
            Write(outfilename);
        }

		/// <summary>
		/// Resize AktBitmap
		/// </summary>
		/// <param name="sz"></param>
		public void Inflate(Size sz)
		{
			// Resamples to sz through the Bitmap(Image, Size) constructor and disposes the old
			// bitmap; the caches are not reset here.
			Bitmap ref_bm = AktBitmap;
			AktBitmap = new Bitmap(ref_bm,sz);
			ref_bm.Dispose();
		}

		/// <summary>
		/// Calculate the average color of AktBitmap in Rectangle rc
		/// </summary>
		/// <param name="rc"></param>
		/// <returns></returns>
		public Color Colorbias(Rectangle rc)
		{
			// Channel sums over rc, later divided by its pixel count to get the mean colour.
			int r = 0;
			int g = 0;
			int b = 0;
			for (int x = rc.Left; x < rc.Right; x++)
			{
				for (int y = rc.Top; y < rc.Bottom; y++)
				{
					Color p = AktBitmap.GetPixel(x,y);
					r += p.R;
					g += p.G;
					b += p.B;
				}
			}
			r /= rc.Height * rc.Width;
			g /= rc.Height * rc.Width;
			b /= rc.Height * rc.Width;
			// Centres the mean on grey 127 and keeps half of each channel's distance from the mean
			// brightness. Example: mean (200,160,120) gives h 160 and the result (147,127,107).
			// ColorbiasedGetPixel then subtracts (20,0,-20), which halves the colour cast.
			int h = (r + g + b) / 3;
			r = 127 + (r - h) / 2;
			g = 127 + (g - h) / 2;
			b = 127 + (b - h) / 2;
			return Color.FromArgb(r,g,b);
		}

		/// <summary>
		/// Cut out rec from AktBitmap
		/// </summary>
		/// <param name="rec"></param>
		public void Trim(Rectangle rec)
		{
			// Rectangles that fit vertically are cloned; otherwise a blank bitmap is filled row by
			// row with the rows the source still has.
			Bitmap ref_bm = AktBitmap;
			if (rec.Bottom <= AktBitmap.Height)
				AktBitmap = ref_bm.Clone(rec, ref_bm.PixelFormat);
			else
			{
				// The fallback bitmap starts with every pixel at its initial value and is tagged
				// with 600 dpi.
				AktBitmap = new Bitmap(rec.Width, rec.Height);
				AktBitmap.SetResolution(600f, 600f);
				// Copies only the rows below rec.Top that exist; for example, source height 1000,
				// rec.Top 900 and rec.Height 200 copy 100 rows and leave the lower 100 unset.
				for (int y = 0; y < ref_bm.Height - rec.Top; y++)
				{
					int rz = y + rec.Top;
					for (int x = 0; x < rec.Width; x++)
						AktBitmap.SetPixel(x,y,ref_bm.GetPixel(x + rec.Left,rz));
				}
			}
			ref_bm.Dispose();
			farbarray = null;
			grauarray = null;
			Bio_Frame.m_MainFrame.DoEvents();
		}

		/// <summary>
		/// Insert Bitmap q into AktBitmap at position
		/// </summary>
		/// <param name="q"></param>
		/// <param name="from_z"></param>
		/// <param name="from_s"></param>
		public void Insert(BMP q,int from_z,int from_s)
		{
			// Clamps the copy to the overlap; z counts rows and s counts columns. For example,
			// height 500, from_z 450 and a q height of 100 copy 50 rows.
			int mz = Math.Min(AktBitmap.Height - from_z,q.AktBitmap.Height);
			int ms = Math.Min(AktBitmap.Width - from_s,q.AktBitmap.Width);
			for (int z = 0; z < mz; z++)
			{
				int rz = z + from_z;
				for (int s = 0; s < ms; s++)
					AktBitmap.SetPixel(s + from_s,rz,q.AktBitmap.GetPixel(s,z));
			}
			farbarray = null;
			grauarray = null;
			Bio_Frame.m_MainFrame.DoEvents();
		}

		/// <summary>
		/// Smooth insert Bitmap q into AktBitmap at position
		/// </summary>
		/// <param name="q"></param>
		/// <param name="from_z"></param>
		/// <param name="from_s"></param>
		public void Insert_Smooth(BMP q,int from_z,int from_s)
		{
			// Blends q into AktBitmap with a weight that rises from 0 at q's edges to 1 in its
			// middle three fifths, so the pasted part fades into the existing image.
			int mz = Math.Min(AktBitmap.Height - from_z,q.AktBitmap.Height);
			int ms = Math.Min(AktBitmap.Width - from_s,q.AktBitmap.Width);
			for (int z = 0; z < mz; z++)
			{
				// Vertical weight: for mz 100, row 10 gets 0.5, rows 20 to 80 get 1, and row 90
				// gets (10*5)/100 = 0.5; row 0 gets 0, so the existing pixel stays.
				double mistvert = 1;
				if (z < mz / 5)
					mistvert = (z * 5.0) / mz;
				else if (z > 4 * mz / 5)
					mistvert = ((mz - z) * 5.0) / mz;
				int rz = z + from_z;
				for (int s = 0; s < ms; s++)
				{
					double misthorz = 1;
					if (s < ms / 5)
						misthorz = (s * 5.0) / ms;
					else if (s > 4 * ms / 5)
						misthorz = ((ms - s) * 5.0) / ms;
					// The final weight is the product of both ramps, so corners fade in both
					// directions.
					double mist = misthorz * mistvert;
					Color q1 = AktBitmap.GetPixel(s + from_s,rz);
					Color q2 = q.AktBitmap.GetPixel(s,z);
					// New pixel = (1-mist)*existing + mist*q per channel; the three-argument
					// FromArgb makes the result fully opaque.
					AktBitmap.SetPixel(s + from_s,rz,Color.FromArgb((int)((1.0 - mist) * q1.R + mist * q2.R),(int)((1.0 - mist) * q1.G + mist * q2.G),(int)((1.0 - mist) * q1.B + mist * q2.B)));
				}
			}
			farbarray = null;
			grauarray = null;
			Bio_Frame.m_MainFrame.DoEvents();
		}

		/// <summary>
		/// Search color region within SuchRechteck and set the Rectangle
		/// </summary>
		/// <param name="SuchRechteck"></param>
		/// <param name="SollBreite"></param>
		/// <param name="SollHoehe"></param>
		/// <param name="colorbias">the background color detected for the stamp form</param>
		/// <returns></returns>
		public Rectangle ColorRect(Rectangle SuchRechteck,int SollBreite,int SollHoehe, Color colorbias)
		{
			// Clips only the right and bottom of the search rectangle to the bitmap; Left and Top
			// are used as given.
			if (SuchRechteck.Right > AktBitmap.Width)
				SuchRechteck.Width = AktBitmap.Width - SuchRechteck.Left;
			if (SuchRechteck.Bottom > AktBitmap.Height)
				SuchRechteck.Height = AktBitmap.Height - SuchRechteck.Top;
			// Fills farbarray for the clipped area; the helpers below read only these cells.
			SetColorArray(SuchRechteck,colorbias);
			Rectangle rec = new Rectangle(SuchRechteck.Left,SuchRechteck.Top,SuchRechteck.Width,SuchRechteck.Height);
			// Target sizes larger than the search area are reduced to it. A positive SollHoehe
			// requests a fixed height, -1 a free trim of both edges and -2 a trim of the top only;
			// 0 and other values leave the height alone.
			if (SuchRechteck.Height < SollHoehe)
				SollHoehe = SuchRechteck.Height;
			if (SuchRechteck.Width < SollBreite)
				SollBreite = SuchRechteck.Width;
			if (SollHoehe != SuchRechteck.Height && SollHoehe > 0)
			{
				// When there is room, trims to SollHoehe+2 and then removes one row on each side.
				// For example, height 300 and SollHoehe 100 give 102 rows, then Y+1 and 100 rows.
				if (SuchRechteck.Height > SollHoehe + 2)
				{
					rec = BeschneideGrau_oben_und_unten(SuchRechteck,SollHoehe + 2);
					if (rec.Height > 2)
					{
						rec.Y++;
						rec.Height -= 2;
					}
				}
				else
					rec = BeschneideGrau_oben_und_unten(SuchRechteck,SollHoehe);
			}
			Bio_Frame.m_MainFrame.DoEvents();
			// A result under two rows high is returned without the horizontal step.
			if (rec.Height < 2)
				return rec;
			// SollBreite -1 trims both sides freely, other negatives trim the left side only, and
			// positive values give a fixed width with the same two-column margin as the height.
			if (SollBreite != SuchRechteck.Width)
			{
				if (SollBreite < 0)
				{
					if (SollBreite == -1)
						rec = BeschneideGrau_links_und_rechts(rec,-1);
					else
						rec = BeschneideGrau_links(rec);
				}
				else
				{
					if (rec.Width > SollBreite + 2)
					{
						rec = BeschneideGrau_links_und_rechts(rec,SollBreite + 2);
						if (rec.Width > 2)
						{
							rec.X++;
							rec.Width -= 2;
						}
					}
					else
						rec = BeschneideGrau_links_und_rechts(rec,SollBreite);
				}
			}
			Bio_Frame.m_MainFrame.DoEvents();
			// The free vertical modes run last, on the rectangle already narrowed horizontally.
			if (SollHoehe == -1)
				rec = BeschneideGrau_oben_und_unten(rec,-1);
			if (SollHoehe == -2)
				rec = BeschneideGrau_oben(rec);
			return rec;
		}

        /// <summary>
		/// Search grey region within SuchRechteck and set the Rectangle
		/// </summary>
		/// <param name="SuchRechteck"></param>
		/// <param name="SollBreite"></param>
		/// <param name="SollHoehe"></param>
		/// <param name="colorbias">the background color detected for the stamp form</param>
		/// <returns></returns>
		public Rectangle GreyRect(Rectangle SuchRechteck,int SollBreite,int SollHoehe, Color colorbias)
		{
			// Same steps as ColorRect, but its two-edge helpers cut away rows and columns above
			// the threshold, so the result keeps the low-chroma part.
			if (SuchRechteck.Right > AktBitmap.Width)
				SuchRechteck.Width = AktBitmap.Width - SuchRechteck.Left;
			if (SuchRechteck.Bottom > AktBitmap.Height)
				SuchRechteck.Height = AktBitmap.Height - SuchRechteck.Top;
			SetColorArray(SuchRechteck,colorbias);
			Rectangle rec = new Rectangle(SuchRechteck.Left,SuchRechteck.Top,SuchRechteck.Width,SuchRechteck.Height);
			if (SuchRechteck.Height < SollHoehe)
				SollHoehe = SuchRechteck.Height;
			if (SuchRechteck.Width < SollBreite)
				SollBreite = SuchRechteck.Width;
			if (SollHoehe != SuchRechteck.Height && SollHoehe > 0)
			{
				if (SuchRechteck.Height > SollHoehe + 2)
				{
					rec = BeschneideFarbe_oben_und_unten(SuchRechteck,SollHoehe + 2);
					if (rec.Height > 2)
					{
						rec.Y++;
						rec.Height -= 2;
					}
				}
				else
					rec = BeschneideFarbe_oben_und_unten(SuchRechteck,SollHoehe);
			}
			Bio_Frame.m_MainFrame.DoEvents();
			if (rec.Height < 2)
				return rec;
			if (SollBreite != SuchRechteck.Width)
			{
				if (SollBreite < 0)
				{
					if (SollBreite == -1)
						rec = BeschneideFarbe_links_und_rechts(rec,-1);
					else
						rec = BeschneideFarbe_links(rec);
				}
				else
				{
					if (rec.Width > SollBreite + 2)
					{
						rec = BeschneideFarbe_links_und_rechts(rec,SollBreite + 2);
						if (rec.Width > 2)
						{
							rec.X++;
							rec.Width -= 2;
						}
					}
					else
						rec = BeschneideFarbe_links_und_rechts(rec,SollBreite);
				}
			}
			Bio_Frame.m_MainFrame.DoEvents();
			if (SollHoehe == -1)
				rec = BeschneideFarbe_oben_und_unten(rec,-1);
			// BeschneideFarbe_oben, like BeschneideGrau_oben, strips top rows that lie below the
			// threshold.
			if (SollHoehe == -2)
				rec = BeschneideFarbe_oben(rec);
			return rec;
		}

		/// <summary>
		/// Narrows SuchRechteck vertically by cutting rows whose farbarray profile lies below a
		/// threshold between the bright and dark levels. A positive SollHoehe gives a window of
		/// that height; any other value strips low rows from both edges.
		/// </summary>
		private Rectangle BeschneideGrau_oben_und_unten(Rectangle SuchRechteck,int SollHoehe)
		{
			Rectangle re = new Rectangle(SuchRechteck.Left,SuchRechteck.Top,SuchRechteck.Width,SuchRechteck.Height);
			double[] vek = new double[SuchRechteck.Height];
			double maxhell = 0;
			double maxdunkel = 255;
			int maxhellpos = -1;
			int maxdunkelpos = -1;
			// Row profile: the mean of each row's values, each capped at 240, truncated to a whole
			// number; for example, 250, 100 and 30 give (240+100+30)/3 = 123.
			for (int z = re.Top; z < re.Bottom; z++)
			{
				double s = 0;
				for (int x = re.Left; x < re.Right; x++)
					s += System.Math.Min(240,(int)farbarray[z,x]);
				vek[z - re.Top] = (int)(s / re.Width);
			}
			JederWertZwischenSeinenNachbarn(ref vek,SuchRechteck.Height);
			Bio_Frame.m_MainFrame.DoEvents();
			for (int z2 = re.Top; z2 < re.Bottom; z2++)
			{
				double w = vek[z2 - re.Top];
				if (w > maxhell)
				{
					maxhell = w;
					maxhellpos = z2;
				}
				if (w < maxdunkel)
				{
					maxdunkel = w;
					maxdunkelpos = z2;
				}
			}
			// A flat, dark profile (range under 10 and maximum under 40) has no edge to find; the
			// search rectangle is returned with its height set to SollHoehe if that is not
			// negative.
			if (maxhell - maxdunkel < 10 && maxhell < 40)
			{
				if (SollHoehe >= 0)
					re.Height = SollHoehe;
				return re;
			}
			double weisshelligkeit = 0;
			double schwarzhelligkeit = 0;
			int weisshelligkeitsz = 0;
			int schwarzhelligkeitsz = 0;
			// Bright rows lie in the top quarter of the range and dark rows in the bottom quarter;
			// for example, dark 20 and bright 100 give bright at 80 or more and dark at 40 or
			// less.
			for (int z3 = re.Top; z3 < re.Bottom; z3++)
			{
				double w2 = vek[z3 - re.Top];
				if (w2 >= (maxdunkel + 3.0 * maxhell) / 4)
				{
					weisshelligkeit += w2;
					weisshelligkeitsz++;
				}
				if (w2 <= (3.0 * maxdunkel + maxhell) / 4)
				{
					schwarzhelligkeit += w2;
					schwarzhelligkeitsz++;
				}
			}
			weisshelligkeit /= weisshelligkeitsz;
			schwarzhelligkeit /= schwarzhelligkeitsz;
			// Neither class may weigh less than a third of the other. Example: 30 bright rows with
			// mean 90 and 3 dark rows with mean 30 raise the dark count to 10, so collimit =
			// (30*90+10*30)/40 = 75.
			if (schwarzhelligkeitsz < weisshelligkeitsz / 3)
				schwarzhelligkeitsz = weisshelligkeitsz / 3;
			if (weisshelligkeitsz < schwarzhelligkeitsz / 3)
				weisshelligkeitsz = schwarzhelligkeitsz / 3;
			double collimit = (weisshelligkeitsz * weisshelligkeit + schwarzhelligkeitsz * schwarzhelligkeit) / (weisshelligkeitsz + schwarzhelligkeitsz);
			if (SollHoehe > 0)
			{
				// Shrink loop: drops a top or bottom edge row below the threshold. If neither is
				// below it, it drops the edge whose two outer values sum lower, so the height
				// falls by one or two each pass.
				while (re.Height > SollHoehe)
				{
					bool fertig = false;
					if (vek[re.Top - SuchRechteck.Top] < collimit)
					{
						re.Y++;
						re.Height--;
						fertig = true;
					}
					if (re.Height > SollHoehe && vek[re.Bottom - SuchRechteck.Top - 1] < collimit)
					{
						re.Height--;
						fertig = true;
					}
					if (!fertig)
					{
						if (vek[re.Bottom - SuchRechteck.Top - 1] + vek[re.Bottom - SuchRechteck.Top - 2] > vek[re.Top - SuchRechteck.Top] + vek[re.Top - SuchRechteck.Top + 1])
							re.Y++;
						re.Height--;
					}
				}
				// Remembers the shrunk top, then cuts min(20, height/4) from each side; for
				// example, 102 rows lose 20 on each side and leave 62 before the grow loop.
				int oben = re.Top;
				re.Y += System.Math.Min(20,re.Height / 4);
				re.Height -= 2 * System.Math.Min(20,re.Height / 4);
				// Grow loop: a first or last row above the threshold extends the window outward.
				// Reaching the search rectangle's top or bottom sets the full SollHoehe there at
				// once.
				while (re.Height < SollHoehe)
				{
					if (re.Top == SuchRechteck.Top)
					{
						re.Height = SollHoehe;
						break;
					}
					if (re.Bottom == SuchRechteck.Bottom)
					{
						re.Y = SuchRechteck.Bottom - SollHoehe;
						re.Height = SollHoehe;
						break;
					}
					bool fertig2 = false;
					if (vek[re.Top - SuchRechteck.Top] > collimit)
					{
						re.Y--;
						re.Height++;
						fertig2 = true;
					}
					if (re.Height < SollHoehe && vek[re.Bottom - SuchRechteck.Top - 1] > collimit)
					{
						re.Height++;
						fertig2 = true;
					}
					if (!fertig2)
					{
						if (vek[re.Bottom - SuchRechteck.Top - 1] + vek[re.Bottom - SuchRechteck.Top - 2] < vek[re.Top - SuchRechteck.Top] + vek[re.Top - SuchRechteck.Top + 1])
							re.Y--;
						re.Height++;
					}
				}
				// The final top is the mean of the shrink-stage and grow-stage tops; for example,
				// 140 and 130 give 135, while the height stays.
				re.Y = (re.Top + oben) / 2;
			}
			else
			{
				// Free mode: strips low rows from the top and then from the bottom until a row at
				// or above the threshold is reached or nothing is left.
				while (vek[re.Top - SuchRechteck.Top] < collimit && re.Height > 0)
				{
					re.Y++;
					re.Height--;
				}
				while (vek[re.Bottom - SuchRechteck.Top - 1] < collimit && re.Height > 0)
					re.Height--;
			}
			// An empty result takes SollHoehe as its height.
			if (re.Height == 0)
				re.Height = SollHoehe;
			return re;
		}

		/// <summary>
		/// Mirror of BeschneideGrau_oben_und_unten: it cuts rows above the threshold and so keeps
		/// the low-chroma band.
		/// </summary>
		private Rectangle BeschneideFarbe_oben_und_unten(Rectangle SuchRechteck, int SollHoehe)
		{
			Rectangle re = new Rectangle(SuchRechteck.Left, SuchRechteck.Top, SuchRechteck.Width, SuchRechteck.Height);
			double[] vek = new double[SuchRechteck.Height];
			double maxhell = 0.0;
			double maxdunkel = 255.0;
			int maxhellpos = -1;
			int maxdunkelpos = -1;
			for (int z = re.Top; z < re.Bottom; z++)
			{
				double s = 0.0;
				for (int x = re.Left; x < re.Right; x++)
					s += System.Math.Min(240,(int)farbarray[z, x]);
				vek[z - re.Top] = (int)(s / re.Width);
			}
			JederWertZwischenSeinenNachbarn(ref vek, SuchRechteck.Height);
			Bio_Frame.m_MainFrame.DoEvents();
			for (int z2 = re.Top; z2 < re.Bottom; z2++)
			{
				double w = vek[z2 - re.Top];
				if (w > maxhell)
				{
					maxhell = w;
					maxhellpos = z2;
				}
				if (w < maxdunkel)
				{
					maxdunkel = w;
					maxdunkelpos = z2;
				}
			}
			// Here the early exit needs a flat profile whose darkest value is above 40, and the
			// fixed-height window is then centred; for example, a search height of 300 and
			// SollHoehe 100 give Y = Top + 100.
			if (maxhell - maxdunkel < 10.0 && maxdunkel > 40.0)
			{
				if (SollHoehe >= 0)
					re.Height = SollHoehe;
				re.Y = SuchRechteck.Top + (SuchRechteck.Height - re.Height) / 2;
				return re;
			}
			double weisshelligkeit = 0.0;
			double schwarzhelligkeit = 0.0;
			int weisshelligkeitsz = 0;
			int schwarzhelligkeitsz = 0;
			for (int z3 = re.Top; z3 < re.Bottom; z3++)
			{
				double w2 = vek[z3 - re.Top];
				if (w2 >= (maxdunkel + 3.0 * maxhell) / 4)
				{
					weisshelligkeit += w2;
					weisshelligkeitsz++;
				}
				if (w2 <= (3.0 * maxdunkel + maxhell) / 4)
				{
					schwarzhelligkeit += w2;
					schwarzhelligkeitsz++;
				}
			}
			weisshelligkeit /= weisshelligkeitsz;
			schwarzhelligkeit /= schwarzhelligkeitsz;
			if (schwarzhelligkeitsz < weisshelligkeitsz / 3)
				schwarzhelligkeitsz = weisshelligkeitsz / 3;
			if (weisshelligkeitsz < schwarzhelligkeitsz / 3)
				weisshelligkeitsz = schwarzhelligkeitsz / 3;
			double collimit = (weisshelligkeitsz * weisshelligkeit + schwarzhelligkeitsz * schwarzhelligkeit) / (weisshelligkeitsz + schwarzhelligkeitsz);
			if (SollHoehe > 0)
			{
				while (re.Height > SollHoehe)
				{
					bool fertig = false;
					// Drops an edge row above the threshold; if neither is, it drops the edge
					// whose two outer values sum higher.
					if (vek[re.Top - SuchRechteck.Top] > collimit)
					{
						re.Y++;
						re.Height--;
						fertig = true;
					}
					if (re.Height > SollHoehe && vek[re.Bottom - SuchRechteck.Top - 1] > collimit)
					{
						re.Height--;
						fertig = true;
					}
					if (!fertig)
					{
						if (vek[re.Bottom - SuchRechteck.Top - 1] + vek[re.Bottom - SuchRechteck.Top - 2] < vek[re.Top - SuchRechteck.Top] + vek[re.Top - SuchRechteck.Top + 1])
							re.Y++;
						re.Height--;
					}
				}
				int oben = re.Top;
				re.Y += System.Math.Min(20,re.Height / 4);
				re.Height -= 2 * System.Math.Min(20,re.Height / 4);
				while (re.Height < SollHoehe)
				{
					if (re.Top == SuchRechteck.Top)
					{
						re.Height = SollHoehe;
						break;
					}
					if (re.Bottom == SuchRechteck.Bottom)
					{
						re.Y = SuchRechteck.Bottom - SollHoehe;
						re.Height = SollHoehe;
						break;
					}
					bool fertig2 = false;
					// Grows outward while the current edge row is below the threshold, the reverse
					// of the grey variant.
					if (vek[re.Top - SuchRechteck.Top] < collimit)
					{
						re.Y--;
						re.Height++;
						fertig2 = true;
					}
					if (re.Height < SollHoehe && vek[re.Bottom - SuchRechteck.Top - 1] < collimit)
					{
						re.Height++;
						fertig2 = true;
					}
					if (!fertig2)
					{
						if (vek[re.Bottom - SuchRechteck.Top - 1] + vek[re.Bottom - SuchRechteck.Top - 2] > vek[re.Top - SuchRechteck.Top] + vek[re.Top - SuchRechteck.Top + 1])
							re.Y--;
						re.Height++;
					}
				}
				re.Y = (re.Top + oben) / 2;
			}
			else
			{
				while (vek[re.Top - SuchRechteck.Top] > collimit && re.Height > 0)
				{
					re.Y++;
					re.Height--;
				}
				while (vek[re.Bottom - SuchRechteck.Top - 1] > collimit && re.Height > 0)
					re.Height--;
			}
			if (re.Height == 0)
				re.Height = SollHoehe;
			return re;
		}

		/// <summary>
		/// Trims only the top edge: leading rows below the threshold are removed, and the other
		/// three edges stay.
		/// </summary>
		private Rectangle BeschneideGrau_oben(Rectangle SuchRechteck)
		{
			Rectangle re = new Rectangle(SuchRechteck.Left,SuchRechteck.Top,SuchRechteck.Width,SuchRechteck.Height);
			int[] vek = new int[SuchRechteck.Height];
			int maxhell = 0;
			int maxdunkel = 255;
			int maxhellpos = -1;
			int maxdunkelpos = -1;
			for (int z = re.Top; z < re.Bottom; z++)
			{
				double s = 0;
				for (int x = re.Left; x < re.Right; x++)
					s += System.Math.Min(240,(int)farbarray[z,x]);
				vek[z - re.Top] = (int)(s / re.Width);
			}
			// The int overload is used, so the smoothing truncates to whole numbers.
			JederWertZwischenSeinenNachbarn(ref vek,SuchRechteck.Height);
			Bio_Frame.m_MainFrame.DoEvents();
			for (int z2 = re.Top; z2 < re.Bottom; z2++)
			{
				int w = vek[z2 - re.Top];
				if (w > maxhell)
				{
					maxhell = w;
					maxhellpos = z2;
				}
				if (w < maxdunkel)
				{
					maxdunkel = w;
					maxdunkelpos = z2;
				}
			}
			if (maxhell - maxdunkel < 10 && maxhell < 40)
				return re;
			double weisshelligkeit = 0;
			double schwarzhelligkeit = 0;
			double weisshelligkeitsz = 0;
			double schwarzhelligkeitsz = 0;
			double schoenhelligkeit = 0;
			double schoenhelligkeitsz = 0;
			for (int z3 = re.Top; z3 < re.Bottom; z3++)
			{
				int w2 = vek[z3 - re.Top];
				if (w2 >= (maxdunkel + 3 * maxhell) / 4.0)
				{
					weisshelligkeit += w2;
					weisshelligkeitsz++;
				}
				if (w2 <= (3 * maxdunkel + maxhell) / 4.0)
				{
					schwarzhelligkeit += w2;
					schwarzhelligkeitsz++;
				}
				schoenhelligkeit += w2;
				schoenhelligkeitsz++;
			}
			weisshelligkeit /= weisshelligkeitsz;
			schwarzhelligkeit /= schwarzhelligkeitsz;
			schoenhelligkeit /= schoenhelligkeitsz;
			// The counts are doubles, so the third is not rounded down; for example, 10 bright and
			// 2 dark rows give a dark weight of 3.33.
			if (schwarzhelligkeitsz < (weisshelligkeitsz / 3.0))
				schwarzhelligkeitsz = (weisshelligkeitsz / 3.0);
			if (weisshelligkeitsz < (schwarzhelligkeitsz / 3.0))
				weisshelligkeitsz = (schwarzhelligkeitsz / 3.0);
			int collimit = (int)((weisshelligkeitsz * weisshelligkeit + schwarzhelligkeitsz * schwarzhelligkeit) / (weisshelligkeitsz + schwarzhelligkeitsz));
			while (vek[re.Top - SuchRechteck.Top] < collimit && re.Height > 0)
			{
				re.Y++;
				re.Height--;
			}
			return re;
		}

		/// <summary>
		/// Same as BeschneideGrau_oben with integer counts; it also removes leading rows below the
		/// threshold.
		/// </summary>
		private Rectangle BeschneideFarbe_oben(Rectangle SuchRechteck)
		{
			Rectangle re = new Rectangle(SuchRechteck.Left,SuchRechteck.Top,SuchRechteck.Width,SuchRechteck.Height);
			int[] vek = new int[SuchRechteck.Height];
			int maxhell = 0;
			int maxdunkel = 255;
			int maxhellpos = -1;
			int maxdunkelpos = -1;
			for (int z = re.Top; z < re.Bottom; z++)
			{
				double s = 0;
				for (int x = re.Left; x < re.Right; x++)
					s += System.Math.Min(240,(int)farbarray[z,x]);
				vek[z - re.Top] = (int)(s / re.Width);
			}
			JederWertZwischenSeinenNachbarn(ref vek,SuchRechteck.Height);
			Bio_Frame.m_MainFrame.DoEvents();
			for (int z2 = re.Top; z2 < re.Bottom; z2++)
			{
				int w = vek[z2 - re.Top];
				if (w > maxhell)
				{
					maxhell = w;
					maxhellpos = z2;
				}
				if (w < maxdunkel)
				{
					maxdunkel = w;
					maxdunkelpos = z2;
				}
			}
			if (maxhell - maxdunkel < 10 && maxhell < 40)
				return re;
			double weisshelligkeit = 0;
			double schwarzhelligkeit = 0;
			int weisshelligkeitsz = 0;
			int schwarzhelligkeitsz = 0;
			for (int z3 = re.Top; z3 < re.Bottom; z3++)
			{
				int w2 = vek[z3 - re.Top];
				if (w2 >= (maxdunkel + 3 * maxhell) / 4.0)
				{
					weisshelligkeit += w2;
					weisshelligkeitsz++;
				}
				if (w2 <= (3 * maxdunkel + maxhell) / 4.0)
				{
					schwarzhelligkeit += w2;
					schwarzhelligkeitsz++;
				}
			}
			weisshelligkeit /= weisshelligkeitsz;
			schwarzhelligkeit /= schwarzhelligkeitsz;
			if (schwarzhelligkeitsz < weisshelligkeitsz / 3)
				schwarzhelligkeitsz = weisshelligkeitsz / 3;
			if (weisshelligkeitsz < schwarzhelligkeitsz / 3)
				weisshelligkeitsz = schwarzhelligkeitsz / 3;
			int colmittel = (int)((weisshelligkeitsz * weisshelligkeit + schwarzhelligkeitsz * schwarzhelligkeit) / (weisshelligkeitsz + schwarzhelligkeitsz));
			while (vek[re.Top - SuchRechteck.Top] < colmittel && re.Height > 0)
			{
				re.Y++;
				re.Height--;
			}
			return re;
		}

		/// <summary>
		/// Column-wise version of the row trimming, with differences: values are capped at 200, the
		/// profile is smoothed more, the statistics use only the edge zones, and the threshold
		/// leans toward the dark level.
		/// </summary>
		private Rectangle BeschneideGrau_links_und_rechts(Rectangle SuchRechteck,int SollBreite)
		{
			Rectangle re = new Rectangle(SuchRechteck.Left,SuchRechteck.Top,SuchRechteck.Width,SuchRechteck.Height);
			double[] vek = new double[SuchRechteck.Width];
			double maxhell = 0;
			double maxdunkel = 255;
			int maxhellpos = -1;
			int maxdunkelpos = -1;
			// sz is the width of each edge zone used for the statistics. Width 300 with SollBreite
			// 250 gives 50, so only about 50 columns at each end count; SollBreite 0 uses a third,
			// and -1 makes the zones cover every column.
			int sz = SuchRechteck.Width - SollBreite;
			if (SollBreite == 0)
				sz = SuchRechteck.Width / 3;
			for (int x = re.Left; x < re.Right; x++)
			{
				double s = 0;
				for (int z = re.Top; z < re.Bottom; z++)
					s += System.Math.Min(200,(int)farbarray[z,x]);
				vek[x - re.Left] = (int)(s / re.Height);
			}
			// Four passes of an in-place three-column average; each step already sees the smoothed
			// left neighbour, so the blur carries toward the right.
			for (int i = 1; i < SuchRechteck.Width - 1; i++)
				vek[i] = (vek[i - 1] + vek[i] + vek[i + 1]) / 3;
			for (int j = 1; j < SuchRechteck.Width - 1; j++)
				vek[j] = (vek[j - 1] + vek[j] + vek[j + 1]) / 3;
			for (int k = 1; k < SuchRechteck.Width - 1; k++)
				vek[k] = (vek[k - 1] + vek[k] + vek[k + 1]) / 3;
			for (int n = 1; n < SuchRechteck.Width - 1; n++)
				vek[n] = (vek[n - 1] + vek[n] + vek[n + 1]) / 3;
			JederWertZwischenSeinenNachbarn(ref vek,SuchRechteck.Width);
			Bio_Frame.m_MainFrame.DoEvents();
			for (int x2 = re.Left; x2 < re.Right; x2++)
			{
				if (x2 < re.Left + sz || x2 > re.Right - sz)
				{
					double w = vek[x2 - re.Left];
					if (w > maxhell)
					{
						maxhell = w;
						maxhellpos = x2;
					}
					if (w < maxdunkel)
					{
						maxdunkel = w;
						maxdunkelpos = x2;
					}
				}
			}
			double weisshelligkeit = 0;
			double schwarzhelligkeit = 0;
			int weisshelligkeitsz = 0;
			int schwarzhelligkeitsz = 0;
			if (maxhell - maxdunkel < 10 && maxhell < 40)
			{
				if (SollBreite >= 0)
					re.Width = SollBreite;
				return re;
			}
			for (int x3 = re.Left; x3 < re.Right; x3++)
			{
				if (x3 < re.Left + sz || x3 > re.Right - sz)
				{
					double w2 = vek[x3 - re.Left];
					if (w2 >= (maxdunkel + 3.0 * maxhell) / 4)
					{
						weisshelligkeit += w2;
						weisshelligkeitsz++;
					}
					if (w2 <= (3.0 * maxdunkel + maxhell) / 4)
					{
						schwarzhelligkeit += w2;
						schwarzhelligkeitsz++;
					}
				}
			}
			weisshelligkeit /= weisshelligkeitsz;
			schwarzhelligkeit /= schwarzhelligkeitsz;
			if (schwarzhelligkeitsz < weisshelligkeitsz / 3)
				schwarzhelligkeitsz = weisshelligkeitsz / 3;
			if (weisshelligkeitsz < schwarzhelligkeitsz / 3)
				weisshelligkeitsz = schwarzhelligkeitsz / 3;
			double collimit = (weisshelligkeitsz * weisshelligkeit + schwarzhelligkeitsz * schwarzhelligkeit) / (weisshelligkeitsz + schwarzhelligkeitsz);
			// Moves the threshold a quarter of the way toward the dark mean; for example, 80 with
			// a dark mean of 40 becomes 70.
			collimit = (3.0 * collimit + schwarzhelligkeit) / 4;
			if (SollBreite > 0)
			{
				while (re.Width > SollBreite)
				{
					bool fertig = false;
					if (vek[re.Left - SuchRechteck.Left] < collimit)
					{
						re.X++;
						re.Width--;
						fertig = true;
					}
					if (re.Width > SollBreite && vek[re.Right - SuchRechteck.Left - 1] < collimit)
					{
						re.Width--;
						fertig = true;
					}
					if (!fertig)
					{
						if (vek[re.Right - SuchRechteck.Left - 1] + vek[re.Right - SuchRechteck.Left - 2] > vek[re.Left - SuchRechteck.Left] + vek[re.Left - SuchRechteck.Left + 1])
							re.X++;
						re.Width--;
					}
				}
				int oben = re.Left;
				re.X += System.Math.Min(20,re.Width / 4);
				re.Width -= 2 * System.Math.Min(20,re.Width / 4);
				while (re.Width < SollBreite)
				{
					if (re.Left == SuchRechteck.Left)
					{
						re.Width = SollBreite;
						break;
					}
					if (re.Right == SuchRechteck.Right)
					{
						re.X = SuchRechteck.Right - SollBreite;
						re.Width = SollBreite;
						break;
					}
					bool fertig2 = false;
					if (vek[re.Left - SuchRechteck.Left] > collimit)
					{
						re.X--;
						re.Width++;
						fertig2 = true;
					}
					if (re.Width < SollBreite && vek[re.Right - SuchRechteck.Left - 1] > collimit)
					{
						re.Width++;
						fertig2 = true;
					}
					// The fallback growth step runs only while the left edge has not reached the
					// search rectangle's left edge.
					if (!fertig2 && re.Left > SuchRechteck.Left)
					{
						if (vek[re.Right - SuchRechteck.Left - 1] + vek[re.Right - SuchRechteck.Left - 2] < vek[re.Left - SuchRechteck.Left] + vek[re.Left - SuchRechteck.Left + 1])
							re.X--;
						re.Width++;
					}
				}
				// The final X is the mean of the shrink-stage and grow-stage left edges; the width
				// stays.
				re.X = (re.Left + oben) / 2;
			}
			else
			{
				while (vek[re.Left - SuchRechteck.Left] < collimit && re.Width > 0)
				{
					re.X++;
					re.Width--;
				}
				while (vek[re.Right - SuchRechteck.Left - 1] < collimit && re.Width > 0)
					re.Width--;
			}
			if (re.Width == 0)
				re.Width = SollBreite;
			return re;
		}

		/// <summary>
		/// Column version of BeschneideFarbe_oben_und_unten: it cuts columns above the threshold,
		/// and its profile keeps fractions because the column mean is not truncated.
		/// </summary>
		private Rectangle BeschneideFarbe_links_und_rechts(Rectangle SuchRechteck,int SollBreite)
		{
			Rectangle re = new Rectangle(SuchRechteck.Left,SuchRechteck.Top,SuchRechteck.Width,SuchRechteck.Height);
			double[] vek = new double[SuchRechteck.Width];
			double maxhell = 0;
			double maxdunkel = 255;
			int maxhellpos = -1;
			int maxdunkelpos = -1;
			for (int x = re.Left; x < re.Right; x++)
			{
				double s = 0;
				for (int z = re.Top; z < re.Bottom; z++)
					s += System.Math.Min(240,(int)farbarray[z,x]);
				vek[x - re.Left] = s / re.Height;
			}
			JederWertZwischenSeinenNachbarn(ref vek,SuchRechteck.Width);
			Bio_Frame.m_MainFrame.DoEvents();
			for (int x2 = re.Left; x2 < re.Right; x2++)
			{
				double w = vek[x2 - re.Left];
				if (w > maxhell)
				{
					maxhell = w;
					maxhellpos = x2;
				}
				if (w < maxdunkel)
				{
					maxdunkel = w;
					maxdunkelpos = x2;
				}
			}
			// Unlike the row variant, the flat-profile exit here checks for a maximum under 40 and
			// does not centre the window.
			if (maxhell - maxdunkel < 10 && maxhell < 40)
			{
				if (SollBreite >= 0)
					re.Width = SollBreite;
				return re;
			}
			double weisshelligkeit = 0;
			double schwarzhelligkeit = 0;
			int weisshelligkeitsz = 0;
			int schwarzhelligkeitsz = 0;
			for (int x3 = re.Left; x3 < re.Right; x3++)
			{
				double w2 = vek[x3 - re.Left];
				if (w2 >= (maxdunkel + 3.0 * maxhell) / 4)
				{
					weisshelligkeit += w2;
					weisshelligkeitsz++;
				}
				if (w2 <= (3.0 * maxdunkel + maxhell) / 4)
				{
					schwarzhelligkeit += w2;
					schwarzhelligkeitsz++;
				}
			}
			weisshelligkeit /= weisshelligkeitsz;
			schwarzhelligkeit /= schwarzhelligkeitsz;
			if (schwarzhelligkeitsz < weisshelligkeitsz / 3)
				schwarzhelligkeitsz = weisshelligkeitsz / 3;
			if (weisshelligkeitsz < schwarzhelligkeitsz / 3)
				weisshelligkeitsz = schwarzhelligkeitsz / 3;
			double collimit = (weisshelligkeitsz * weisshelligkeit + schwarzhelligkeitsz * schwarzhelligkeit) / (weisshelligkeitsz + schwarzhelligkeitsz);
			if (SollBreite > 0)
			{
				while (re.Width > SollBreite)
				{
					bool fertig = false;
					if (vek[re.Left - SuchRechteck.Left] > collimit)
					{
						re.X++;
						re.Width--;
						fertig = true;
					}
					if (re.Width > SollBreite && vek[re.Right - SuchRechteck.Left - 1] > collimit)
					{
						re.Width--;
						fertig = true;
					}
					if (!fertig)
					{
						if (vek[re.Right - SuchRechteck.Left - 1] + vek[re.Right - SuchRechteck.Left - 2] < vek[re.Left - SuchRechteck.Left] + vek[re.Left - SuchRechteck.Left + 1])
							re.X++;
						re.Width--;
					}
				}
				int oben = re.Left;
				re.X += System.Math.Min(20,re.Width / 4);
				re.Width -= 2 * System.Math.Min(20,re.Width / 4);
				while (re.Width < SollBreite)
				{
					if (re.Left == SuchRechteck.Left)
					{
						re.Width = SollBreite;
						break;
					}
					if (re.Right == SuchRechteck.Right)
					{
						re.X = SuchRechteck.Right - SollBreite;
						re.Width = SollBreite;
						break;
					}
					bool fertig2 = false;
					if (vek[re.Left - SuchRechteck.Left] < collimit)
					{
						re.X--;
						re.Width++;
						fertig2 = true;
					}
					if (re.Width < SollBreite && vek[re.Right - SuchRechteck.Left - 1] < collimit)
					{
						re.Width++;
						fertig2 = true;
					}
					if (!fertig2 && re.Left > SuchRechteck.Left)
					{
						if (vek[re.Right - SuchRechteck.Left - 1] + vek[re.Right - SuchRechteck.Left - 2] > vek[re.Left - SuchRechteck.Left] + vek[re.Left - SuchRechteck.Left + 1])
							re.X--;
						re.Width++;
					}
				}
				re.X = (oben + re.Left) / 2;
			}
			else
			{
				while (vek[re.Left - SuchRechteck.Left] > collimit && re.Width > 0)
				{
					re.X++;
					re.Width--;
				}
				while (vek[re.Right - SuchRechteck.Left - 1] > collimit && re.Width > 0)
					re.Width--;
			}
			if (re.Width == 0)
				re.Width = SollBreite;
			return re;
		}

		/// <summary>
		/// Removes leading columns below the threshold and leaves the other edges. All arithmetic
		/// is integer, so class limits and means are truncated.
		/// </summary>
		private Rectangle BeschneideGrau_links(Rectangle SuchRechteck)
		{
			Rectangle re = new Rectangle(SuchRechteck.Left,SuchRechteck.Top,SuchRechteck.Width,SuchRechteck.Height);
			int[] vek = new int[SuchRechteck.Width];
			int maxhell = 0;
			int maxdunkel = 255;
			int maxhellpos = -1;
			int maxdunkelpos = -1;
			for (int x = re.Left; x < re.Right; x++)
			{
				double s = 0;
				for (int z = re.Top; z < re.Bottom; z++)
					s += System.Math.Min(240,(int)farbarray[z,x]);
				vek[x - re.Left] = (int)(s / re.Height);
			}
			JederWertZwischenSeinenNachbarn(ref vek,SuchRechteck.Width);
			Bio_Frame.m_MainFrame.DoEvents();
			for (int x2 = re.Left; x2 < re.Right; x2++)
			{
				int w = vek[x2 - re.Left];
				if (w > maxhell)
				{
					maxhell = w;
					maxhellpos = x2;
				}
				if (w < maxdunkel)
				{
					maxdunkel = w;
					maxdunkelpos = x2;
				}
			}
			if (maxhell - maxdunkel < 10 && maxhell < 40)
				return re;
			int weisshelligkeit = 0;
			int schwarzhelligkeit = 0;
			int weisshelligkeitsz = 0;
			int schwarzhelligkeitsz = 0;
			for (int x3 = re.Left; x3 < re.Right; x3++)
			{
				int w2 = vek[x3 - re.Left];
				if (w2 >= (maxdunkel + 3 * maxhell) / 4)
				{
					weisshelligkeit += w2;
					weisshelligkeitsz++;
				}
				if (w2 <= (3 * maxdunkel + maxhell) / 4)
				{
					schwarzhelligkeit += w2;
					schwarzhelligkeitsz++;
				}
			}
			weisshelligkeit /= weisshelligkeitsz;
			schwarzhelligkeit /= schwarzhelligkeitsz;
			if (schwarzhelligkeitsz < weisshelligkeitsz / 3)
				schwarzhelligkeitsz = weisshelligkeitsz / 3;
			if (weisshelligkeitsz < schwarzhelligkeitsz / 3)
				weisshelligkeitsz = schwarzhelligkeitsz / 3;
			int collimit = (weisshelligkeitsz * weisshelligkeit + schwarzhelligkeitsz * schwarzhelligkeit) / (weisshelligkeitsz + schwarzhelligkeitsz);
			while (vek[re.Left - SuchRechteck.Left] < collimit && re.Width > 0)
			{
				re.X++;
				re.Width--;
			}
			return re;
		}

		/// <summary>
		/// Removes leading columns below the threshold like BeschneideGrau_links; the flat-profile
		/// exit instead requires the darkest column to be above 40.
		/// </summary>
		private Rectangle BeschneideFarbe_links(Rectangle SuchRechteck)
		{
			Rectangle re = new Rectangle(SuchRechteck.Left,SuchRechteck.Top,SuchRechteck.Width,SuchRechteck.Height);
			int[] vek = new int[SuchRechteck.Width];
			int maxhell = 0;
			int maxdunkel = 255;
			int maxhellpos = -1;
			int maxdunkelpos = -1;
			for (int x = re.Left; x < re.Right; x++)
			{
				double s = 0;
				for (int z = re.Top; z < re.Bottom; z++)
					s += System.Math.Min(240,(int)farbarray[z,x]);
				vek[x - re.Left] = (int)(s / re.Height);
			}
			JederWertZwischenSeinenNachbarn(ref vek,SuchRechteck.Width);
			Bio_Frame.m_MainFrame.DoEvents();
			for (int x2 = re.Left; x2 < re.Right; x2++)
			{
				int w = vek[x2 - re.Left];
				if (w > maxhell)
				{
					maxhell = w;
					maxhellpos = x2;
				}
				if (w < maxdunkel)
				{
					maxdunkel = w;
					maxdunkelpos = x2;
				}
			}
			if (maxhell - maxdunkel < 10 && maxdunkel > 40)
				return re;
			int weisshelligkeit = 0;
			int schwarzhelligkeit = 0;
			int weisshelligkeitsz = 0;
			int schwarzhelligkeitsz = 0;
			for (int x3 = re.Left; x3 < re.Right; x3++)
			{
				int w2 = vek[x3 - re.Left];
				if (w2 >= (maxdunkel + 3 * maxhell) / 4)
				{
					weisshelligkeit += w2;
					weisshelligkeitsz++;
				}
				if (w2 <= (3 * maxdunkel + maxhell) / 4)
				{
					schwarzhelligkeit += w2;
					schwarzhelligkeitsz++;
				}
			}
			weisshelligkeit /= weisshelligkeitsz;
			schwarzhelligkeit /= schwarzhelligkeitsz;
			if (schwarzhelligkeitsz < weisshelligkeitsz / 3)
				schwarzhelligkeitsz = weisshelligkeitsz / 3;
			if (weisshelligkeitsz < schwarzhelligkeitsz / 3)
				weisshelligkeitsz = schwarzhelligkeitsz / 3;
			int colmittel = (weisshelligkeitsz * weisshelligkeit + schwarzhelligkeitsz * schwarzhelligkeit) / (weisshelligkeitsz + schwarzhelligkeitsz);
			while (vek[re.Left - SuchRechteck.Left] < colmittel && re.Width > 0)
			{
				re.X++;
				re.Width--;
			}
			return re;
		}

		/// <summary>
		/// Walks a window of three values left to right and reshapes the middle and right values
		/// wherever the middle breaks the trend; changed values feed the next window, and lengths
		/// under 3 are left as they are. The sum of each triple is kept, apart from integer
		/// truncation. Examples: [10,5,30] becomes [10,10,25], and [50,60,20] becomes [50,50,30].
		/// </summary>
		public void JederWertZwischenSeinenNachbarn(ref int[] Vektor,int Vektorlaenge)
		{
			for (int t = 0; t < Vektorlaenge - 2; t++)
			{
				int w1 = Vektor[t];
				int w2 = Vektor[t + 1];
				int w3 = Vektor[t + 2];
				if (w3 > w1)
				{
					if (w2 < w1 || w3 < w2)
					{
						if (w2 < w1)
						{
							int a = w1 - w2;
							int b = w3 - w1;
							if (a <= b)
							{
								Vektor[t + 1] = w1;
								Vektor[t + 2] -= a;
							}
							else
							{
								// A dip deeper than the rise, or a middle value past the end
								// value, replaces both with their mean, which drops the spike.
								Vektor[t + 1] = (w2 + w3) / 2;
								Vektor[t + 2] = (w2 + w3) / 2;
							}
						}
						else
						{
							Vektor[t + 1] = (w2 + w3) / 2;
							Vektor[t + 2] = (w2 + w3) / 2;
						}
					}
				}
				else if (w2 > w1 || w3 > w2)
				{
					if (w2 > w1)
					{
						int a = w2 - w1;
						int b = w1 - w3;
						if (a <= b)
						{
							Vektor[t + 1] = w1;
							Vektor[t + 2] += a;
						}
						else
						{
							Vektor[t + 1] = (w2 + w3) / 2;
							Vektor[t + 2] = (w2 + w3) / 2;
						}
					}
					else
					{
						Vektor[t + 1] = (w2 + w3) / 2;
						Vektor[t + 2] = (w2 + w3) / 2;
					}
				}
			}
		}

		/// <summary>
		/// Same reshaping as the int overload, without truncation of the means.
		/// </summary>
		public void JederWertZwischenSeinenNachbarn(ref double[] Vektor,int Vektorlaenge)
		{
			for (int t = 0; t < Vektorlaenge - 2; t++)
			{
				double w1 = Vektor[t];
				double w2 = Vektor[t + 1];
				double w3 = Vektor[t + 2];
				if (w3 > w1)
				{
					if (w2 < w1 || w3 < w2)
					{
						if (w2 < w1)
						{
							double a = w1 - w2;
							double b = w3 - w1;
							if (a <= b)
							{
								Vektor[t + 1] = w1;
								Vektor[t + 2] -= a;
							}
							else
							{
								Vektor[t + 1] = (w2 + w3) / 2;
								Vektor[t + 2] = (w2 + w3) / 2;
							}
						}
						else
						{
							Vektor[t + 1] = (w2 + w3) / 2;
							Vektor[t + 2] = (w2 + w3) / 2;
						}
					}
				}
				else if (w2 > w1 || w3 > w2)
				{
					if (w2 > w1)
					{
						double a = w2 - w1;
						double b = w1 - w3;
						if (a <= b)
						{
							Vektor[t + 1] = w1;
							Vektor[t + 2] += a;
						}
						else
						{
							Vektor[t + 1] = (w2 + w3) / 2;
							Vektor[t + 2] = (w2 + w3) / 2;
						}
					}
					else
					{
						Vektor[t + 1] = (w2 + w3) / 2;
						Vektor[t + 2] = (w2 + w3) / 2;
					}
				}
			}
		}

		/// <summary>
		/// Returns a new bitmap with Value/255 added to each colour channel through the colour
		/// matrix's translation row; for example, Value 51 adds 0.2, so a channel at 100 becomes
		/// about 151, and negative values darken. The input bitmap is not changed.
		/// </summary>
		public static Bitmap AdjustBrightness(Bitmap Image, int Value)
		{
			Bitmap b = Image;
			float offset = (float)Value / 255f;
			Bitmap bitmap = new Bitmap(b.Width, b.Height);
			Graphics graphics = Graphics.FromImage(bitmap);
			float[][] newColorMatrix = new float[][]
			{
				new float[]
				{
					1f,
					0f,
					0f,
					0f,
					0f
				},
				new float[]
				{
					0f,
					1f,
					0f,
					0f,
					0f
				},
				new float[]
				{
					0f,
					0f,
					1f,
					0f,
					0f
				},
				new float[]
				{
					0f,
					0f,
					0f,
					1f,
					0f
				},
				new float[]
				{
					offset,
					offset,
					offset,
					1f,
					1f
				}
			};
			ColorMatrix matrix = new ColorMatrix(newColorMatrix);
			ImageAttributes imageAttributes = new ImageAttributes();
			imageAttributes.SetColorMatrix(matrix);
			graphics.DrawImage(b, new Rectangle(0, 0, b.Width, b.Height), 0, 0, b.Width, b.Height, GraphicsUnit.Pixel, imageAttributes);
			imageAttributes.Dispose();
			graphics.Dispose();
			return bitmap;
		}

		/// <summary>
		/// Replaces AktBitmap with the brightened copy; a zero value does nothing, and the caches
		/// are not reset.
		/// </summary>
		public void Aufhellen(int value)
		{
			if (value != 0)
				AktBitmap = AdjustBrightness(AktBitmap, value);
		}

		/// <summary>
		/// Stretches contrast: builds a grey histogram, finds the darkest and brightest levels with
		/// enough pixels, and maps that range linearly onto 0..255 per channel.
		/// </summary>
		public void HelligkeitSpreizen()
		{
			double[] ha = new double[256];
			double sum = AktBitmap.Height * AktBitmap.Width;
			int[] transf = new int[256];
			for (int i = 0; i < 256; i++)
				ha[i] = 0.0;
			for (int x = 0; x < AktBitmap.Width; x++)
			{
				for (int y = 0; y < AktBitmap.Height; y++)
				{
					Color p = AktBitmap.GetPixel(x,y);
					// Grey level is the truncated mean of R, G and B, so it indexes 0..255.
					int tw = (p.R + p.G + p.B) / 3;
					ha[tw]++;
				}
			}
			double w1 = ha[0];
			// Both smoothing passes start with ha[0] and carry w1 over from the previous step.
			for (int j = 1; j < 255; j++)
			{
				double ww = (ha[j] + w1 + ha[j + 1]) / 3.0;
				// w1 keeps the unsmoothed value, so the next bin averages the original left
				// neighbour; each pass is a plain three-bin mean.
				w1 = ha[j];
				ha[j] = ww;
			}
			w1 = ha[0];
			for (int k = 1; k < 255; k++)
			{
				double ww = (ha[k] + w1 + ha[k + 1]) / 3.0;
				w1 = ha[k];
				ha[k] = ww;
			}
			int obergrenze = 255;
			int untergrenze = 0;
			// Minimum bin count for a level to count; a 1000x700 image gives 700000/350000 = 2
			// pixels.
			double limit = sum / 350000.0;
			// The upper bound also skips bins under 1.5 times the limit while the histogram still
			// rises toward the next lower level.
			while (ha[obergrenze] < limit || ha[obergrenze] < limit * 1.5 && ha[obergrenze] > ha[obergrenze - 1])
				obergrenze--;
			while (ha[untergrenze] < limit)
				untergrenze++;
			int diff = obergrenze - untergrenze;
			for (int l = 0; l < 256; l++)
				transf[l] = System.Math.Min(255,System.Math.Max(0,255 * (l - untergrenze) / diff));
			for (int x2 = 0; x2 < AktBitmap.Width; x2++)
			{
				for (int y2 = 0; y2 < AktBitmap.Height; y2++)
				{
					Color p2 = AktBitmap.GetPixel(x2,y2);
					p2 = Color.FromArgb(255,transf[p2.R],transf[p2.G],transf[p2.B]);
					// Pixels mapped to pure white or pure black are not written and keep their old
					// colour.
					if ((p2.R != byte.MaxValue || p2.G != byte.MaxValue || p2.B != byte.MaxValue) && (p2.R != 0 || p2.G != 0 || p2.B != 0))
						AktBitmap.SetPixel(x2,y2,p2);
				}
			}
		}

		/// <summary>
		/// Fills farbarray over Teilbereich with the chroma of bias-corrected pixels, first
		/// averaged over three rows and then smoothed across columns. The array is allocated once
		/// at the current bitmap size, and cells outside Teilbereich keep older values.
		/// </summary>
		private void SetColorArray(Rectangle Teilbereich, Color colorbias)
		{
			if (farbarray == null)
				farbarray = new byte[AktBitmap.Height,AktBitmap.Width];
			// The bitmap's first row has no row above it, so it uses the mean of rows 0 and 1.
			if (Teilbereich.Top == 0)
			{
				for (int x = Teilbereich.Left; x < Teilbereich.Right; x++)
					farbarray[0, x] = (byte)((Chromatic(ColorbiasedGetPixel(x, 0, colorbias)) + Chromatic(ColorbiasedGetPixel(x, 1, colorbias))) / 2);
			}
			// The three-row window covers rows 1 up to Height-2; for example, with height 500 and
			// the whole image, rows 1..498 come from the window and rows 0 and 499 from the edge
			// cases.
			int start = System.Math.Max(1, Teilbereich.Top);
			int end = System.Math.Min(Teilbereich.Bottom, AktBitmap.Height - 1);
			for (int x = Teilbereich.Left; x < Teilbereich.Right; x++)
			{
				// Rows are read as a rolling window (oben, mitte, unten), so GetPixel
				// is called once per row instead of three times.
				int unten = ColorbiasedGetPixel(x, start + 1, colorbias).ToArgb();
				int mitte = ColorbiasedGetPixel(x, start, colorbias).ToArgb();
				for (int y = start; y < end; y++)
				{
					int oben = mitte;
					mitte = unten;
					unten = ColorbiasedGetPixel(x, y + 1, colorbias).ToArgb();
					farbarray[y, x] = (byte)((Chromatic(mitte) + Chromatic(oben) + Chromatic(unten)) / 3);
				}
			}
			// The last bitmap row uses the mean of itself and the row above.
			if (Teilbereich.Bottom == AktBitmap.Height)
			{
				for (int x = Teilbereich.Left; x < Teilbereich.Right; x++)
					farbarray[AktBitmap.Height - 1, x] = (byte)((Chromatic(ColorbiasedGetPixel(x, AktBitmap.Height - 1, colorbias)) + Chromatic(ColorbiasedGetPixel(x, AktBitmap.Height - 2, colorbias))) / 2);
			}
			// Horizontal smoothing pass done in place: each cell becomes the mean of the smoothed
			// left value, itself and its right neighbour. links starts from the area's first cell,
			// whose left neighbour lies outside the area, so that cell counts itself twice.
			for (int z = Teilbereich.Top; z < Teilbereich.Bottom; z++)
			{
				int links = farbarray[z, Teilbereich.Left];
				for (int x = Teilbereich.Left; x < Teilbereich.Right - 1; x++)
				{
					links = (farbarray[z, x] = (byte)((links + farbarray[z, x] + farbarray[z, x + 1]) / 3));
				}
			}
			Bio_Frame.m_MainFrame.DoEvents();
		}

		/// <summary>
		/// Shifts each channel by 127 minus the bias channel and clamps to 0..255. Example: bias
		/// (147,127,107) turns (200,160,120) into (180,160,140); the result is opaque.
		/// </summary>
		private Color ColorbiasedGetPixel(int s, int z, Color colorbias)
		{
			Color q = AktBitmap.GetPixel(s,z);
			int r = System.Math.Min(255,System.Math.Max(0,q.R - (colorbias.R - 127)));
			int g = System.Math.Min(255,System.Math.Max(0,q.G - (colorbias.G - 127)));
			int b = System.Math.Min(255,System.Math.Max(0,q.B - (colorbias.B - 127)));
			return Color.FromArgb(r,g,b);
		}

		/// <summary>
		/// Builds the grey cache once from the truncated RGB mean; later calls return at once until
		/// a method resets grauarray to null.
		/// </summary>
		public void SetGrauarray()
		{
			if (grauarray != null)
				return;
			grauarray = new byte[AktBitmap.Height,AktBitmap.Width];
			for (int x = 0; x < AktBitmap.Width; x++)
			{
				for (int z = 0; z < AktBitmap.Height; z++)
				{
					Color q = AktBitmap.GetPixel(x,z);
					grauarray[z, x] = (byte)((q.R + q.G + q.B) / 3);
				}
			}
			Bio_Frame.m_MainFrame.DoEvents();
		}

		/// <summary>
		/// Adds a brightness ramp across the width: x*horizontalCorrection/Width, clamped to
		/// 0..255. For example, correction 30 and width 600 add 15 at column 300. An existing cache
		/// is returned without the correction.
		/// </summary>
		public void SetGrauarray(double horizontalCorrection)
		{
			if (grauarray != null)
				return;
			double dx = horizontalCorrection / AktBitmap.Width;
			grauarray = new byte[AktBitmap.Height,AktBitmap.Width];
			for (int x = 0; x < AktBitmap.Width; x++)
			{
				for (int z = 0; z < AktBitmap.Height; z++)
				{
					Color q = AktBitmap.GetPixel(x,z);
					double w = (q.R + q.G + q.B) / 3.0;
					w += x * dx;
					if (w < 0.0)
						w = 0.0;
					if (w > 255.0)
						w = 255.0;
					grauarray[z, x] = (byte)w;
				}
			}
			Bio_Frame.m_MainFrame.DoEvents();
		}

		private int Chromatic(int col)
		{
			// Extracts R, G and B from an ARGB integer such as one from Color.ToArgb.
			int r = (col & 0xff0000) / 65536;
			int g = (col & 0xff00) / 256;
			int b = col & 0xff;
			int rg = System.Math.Abs(r - g);
			int gb = System.Math.Abs(g - b);
			int br = System.Math.Abs(b - r);
			// Chroma measure: the mean of the larger of rg and gb and the larger of the two
			// others. (200,100,50) gives (100+150)/2 = 125, any grey gives 0, and the result stays
			// within 0..255, so the byte casts in SetColorArray hold it.
			if (rg > gb)
				return (rg + System.Math.Max(gb, br)) / 2;
			return (gb + System.Math.Max(br, rg)) / 2;
		}

		/// <summary>
		/// Same measure as the int overload, taken straight from a Color.
		/// </summary>
		public int Chromatic(Color col)
		{
			int rg = System.Math.Abs(col.R - col.G);
			int gb = System.Math.Abs(col.G - col.B);
			int br = System.Math.Abs(col.B - col.R);
			if (rg > gb)
				return (rg + System.Math.Max(gb, br)) / 2;
			return (gb + System.Math.Max(br, rg)) / 2;
		}

		public void TestSave(int n)
		{
			// Writes only when the test flag in Bio_Frame.Ini is set; the number is padded to at
			// least two digits (7 gives 07), and save errors are ignored.
			if (!Bio_Frame.Ini.m_Testversion)
				return;
			string st = string.Format("{0:D2}",n);
			try
			{
				AktBitmap.Save("C:\\tmp\\test" + st + ".jpg",System.Drawing.Imaging.ImageFormat.Jpeg);
			}
			catch
			{
			}
		}
	}
}
