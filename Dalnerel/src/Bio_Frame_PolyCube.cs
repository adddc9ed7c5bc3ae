/*
 * Drives a single ICube camera from the main form and turns its picture into an evaluated scan. At
 * startup InitPolyCube reads brightness, contrast and exposure from the registry, loads the SDK,
 * and accepts exactly one camera of one model name before opening it. The measurement menu starts
 * the camera, applies the stored parameters, fires a one-shot software trigger, saves the frame to
 * ICubeImage.bmp and stops the camera. extractCassette then finds the cassette edges with
 * brightness-step scans, straightens, crops and rescales the image, and polyCubeEvaluation passes
 * it on with the scanner name from the registry. The working files stay in the current directory
 * until the save menu archives them, and every parameter setter overwrites the shared
 * g_iCurrentParam.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Threading;
using Microsoft.Win32;

namespace Dalnerel
{
	public partial class Bio_Frame : System.Windows.Forms.Form
	{
		#region Variablen deklaration
		#endregion

		/// <summary>
		/// Sets ICubePresent and the camera menu state. It returns early, with the camera marked
		/// absent, when the SDK cannot even report its version.
		/// </summary>
		private void InitPolyCube()
		{
			// Defaults used when the registry holds no value. They are passed as strings because
			// the stored values are read back as strings.
			int nBrightnessUx = 110;
			int nContrastUx = 320;
			int nExposureUx = 550;
			// The cast requires each value to be stored as a string; a value stored as another
			// registry type makes the cast throw.
			string rgBrightness = (string)rkDalnerel.GetValue("ICubeBrightness", nBrightnessUx.ToString());
			string rgContrast = (string)rkDalnerel.GetValue("ICubeContrast", nContrastUx.ToString());
			string rgExposure = (string)rkDalnerel.GetValue("ICubeExposure", nExposureUx.ToString());
			// Convert.ToUInt32 throws on non-numeric or negative text, so a bad registry entry
			// stops initialisation here.
			ICubeBrightness = Convert.ToUInt32(rgBrightness);
			ICubeContrast = Convert.ToUInt32(rgContrast);
			ICubeExposure = Convert.ToUInt32(rgExposure);

			//init
			Menu_Customize_polyCubePresent.Checked = false;
			// Receives the SDK version text; the capacity is the space the buffer offers the
			// native call.
			System.Text.StringBuilder sdkVersion = new System.Text.StringBuilder(9);
			// Any exception from this first native call, for example when the SDK library cannot
			// be loaded, marks the camera absent and skips the rest of the setup.
			try
			{
				ICube.ICubeSDK_GetVersion(1, sdkVersion);
				ICubeSDKVersion = sdkVersion.ToString();
			}
			catch
			{
				ICubePresent = false;
				ICubeSDKVersion = String.Empty;
				return;
			}

			int retVal;
			// The return value is the number of cameras found. Example: 2 leads to the warning
			// branch, and only exactly 1 continues.
			retVal = ICube.ICubeSDK_Init();

			if (retVal < 1) // 0 = no camera, 1 = found camera
			{
				//init not successful
				ICubePresent = false;
			}
			else if (retVal > 1)
			{
				// With several cameras none is used, since the code below always addresses camera
				// index 0.
				System.Windows.Forms.MessageBox.Show("Warning: More than one ICube Camera available");
				ICubePresent = false;
			}
			else
			{
				ICubePresent = true;
				// The measurement menus are shown as soon as one camera is found, before the model
				// name is checked.
				Menu_Polycube_Messung.Visible = true;
				Menu_Polycube_MessungSpeichern.Visible = true;


				int nRetVal = 0;
				// Buffer for the model name read from camera 0; a return value other than 0 means
				// the name could not be read.
				System.Text.StringBuilder chName = new System.Text.StringBuilder(14);

				nRetVal = ICube.ICubeSDK_GetName(0, chName);
				if (nRetVal != 0)
				{
					//error getting name -> camera not connected
					ICubePresent = false;
					if (nRetVal == ICube.IC_DRIVER_VERSION) // driver version wrong
						System.Windows.Forms.MessageBox.Show("Error: driver version mismatch");
					else
						System.Windows.Forms.MessageBox.Show("Error getting model name");
				}
				else
				{
					string modelName;
					modelName = chName.ToString();
					// The comparison is exact and case-sensitive, so only this model string is
					// accepted.
					if (modelName != "NET 11000 CU")
					{
						System.Windows.Forms.MessageBox.Show("Error: Wrong ICube camera model");
						ICubePresent = false;
					}
					// The menu check mark mirrors ICubePresent after the model check.
					Menu_Customize_polyCubePresent.Checked = ICubePresent;
					// start ICube
					g_iCurrentParam = nParamNum[0];
					OpenCam();
					// activate exposure
					uint uValue = 0;
					// Queries the exposure register's range and current value, then, only if the
					// register is enabled and supports auto mode, its auto flag. Each failing call
					// shows its own message and stops the chain.
					int nParam = ICube.REG_EXPOSURE_TIME; // exposure
					ICube.PARAM_PROPERTY prop;
					prop = new ICube.PARAM_PROPERTY();
					nRetVal = ICube.ICubeSDK_GetCamParameterRange(g_iCurrentCam, nParam, ref prop);
					if (nRetVal != 0)
					{
						MessageBox.Show("Error: ICubeSDK_GetCamParameterRange");
					}
					else
					{
						nRetVal = ICube.ICubeSDK_GetCamParameter(g_iCurrentCam, nParam, ref uValue);
						if (nRetVal != 0)
						{
							MessageBox.Show("Error: ICubeSDK_GetCamParameter");
						}
						else
						{
							if (prop.bEnabled == 1)
							{
								if (prop.bAuto == 1)
								{
									int nAuto = 0;
									nRetVal = ICube.ICubeSDK_GetParamAuto(g_iCurrentCam, nParam, ref nAuto);
									if (nRetVal != 0)
									{
										MessageBox.Show("Error: ICubeSDK_GetParamAuto");
									}
								}
							}
						}
					}
					
				}
			}
		}

		/// <summary>
		/// Writes one register of the current camera. Like the other setters it leaves
		/// g_iCurrentParam holding this register and reports failures only by message box, never to
		/// the caller.
		/// </summary>
		private void iCubeSetBrightness(uint nVal)
		{
			// brightness
			g_iCurrentParam = ICube.REG_BRIGHTNESS;
			int nRetVal = ICube.ICubeSDK_SetCamParameter(g_iCurrentCam, g_iCurrentParam, nVal);
			if (nRetVal != 0)
			{
				if (nRetVal == ICube.IC_IF_NOT_ENABLED)
					MessageBox.Show("Error: Parameter not enabled!");
				else if (nRetVal == ICube.IC_COLOR_CAM_ONLY)
					MessageBox.Show("Error: Parameter only for color models!");
				else
					MessageBox.Show("Error: Set Parameter brightness!");
			}

		}


		private void iCubeSetContrast(uint nVal)
		{
			// contrast
			g_iCurrentParam = ICube.REG_CONTRAST;
			int nRetVal = ICube.ICubeSDK_SetCamParameter(g_iCurrentCam, g_iCurrentParam, nVal);
			if (nRetVal != 0)
			{
				if (nRetVal == ICube.IC_IF_NOT_ENABLED)
					MessageBox.Show("Error: Parameter not enabled!");
				else if (nRetVal == ICube.IC_COLOR_CAM_ONLY)
					MessageBox.Show("Error: Parameter only for color models!");
				else
					MessageBox.Show("Error: Set Parameter contrast!");
			}

		}

		private void iCubeSetExposure(uint nVal)
		{
			// exposure
			g_iCurrentParam = ICube.REG_EXPOSURE_TIME;
			// Passes 0 to the auto setting of the exposure register before the manual value is
			// written.
			int nRetVal = ICube.ICubeSDK_SetParamAuto(g_iCurrentCam, g_iCurrentParam, 0);
			if (nRetVal != 0)
				MessageBox.Show("Error: ICubeSDK_SetParamAuto");
			
			nRetVal = ICube.ICubeSDK_SetCamParameter(g_iCurrentCam, g_iCurrentParam, nVal);
			if (nRetVal != 0)
			{
				if (nRetVal == ICube.IC_IF_NOT_ENABLED)
					MessageBox.Show("Error: Parameter not enabled!");
				else if (nRetVal == ICube.IC_COLOR_CAM_ONLY)
					MessageBox.Show("Error: Parameter only for color models!");
				else
					MessageBox.Show("Error: Set Parameter exposure!");
			}
		}

		/// <summary>
		/// Unlike the brightness, contrast and exposure setters, the strobe setters show a single
		/// generic message for any error code.
		/// </summary>
		private void iCubeSetStrobeDelay(uint nVal)
		{
			// strobe delay
			g_iCurrentParam = ICube.REG_STROBE_DELAY;
			int nRetVal = ICube.ICubeSDK_SetCamParameter(g_iCurrentCam, g_iCurrentParam, nVal);
			if (nRetVal != 0)
			{
				MessageBox.Show("Error: Set Parameter strobe delay!");
			}
		}


		private void iCubeSetStrobeLength(uint nVal)
		{
			// strobe length
			g_iCurrentParam = ICube.REG_STROBE_LENGHT;
			int nRetVal = ICube.ICubeSDK_SetCamParameter(g_iCurrentCam, g_iCurrentParam, nVal);
			if (nRetVal != 0)
			{
				MessageBox.Show("Error: Set Parameter strobe length!");
			}
		}

		/// <summary>
		/// Takes one triggered picture and evaluates it. The order matters: the camera must run
		/// before triggers and parameters are set, and the picture is saved before ICubeSDK_Stop
		/// releases the camera. The SetTrigger return values are not checked.
		/// </summary>
		private void Menu_Polycube_Messung_Click(object sender, EventArgs e)
		{
			// Start Camera at first
			StartCam();

			// stop background triggering
			int nRetVal = ICube.ICubeSDK_SetTrigger(g_iCurrentCam, ICube.TRIG_SW_START);

			// set camera parameters
			iCubeSetBrightness(ICubeBrightness);
			iCubeSetContrast(ICubeContrast);
			iCubeSetExposure(ICubeExposure);
			iCubeSetStrobeDelay(1);
			// Fixed strobe values, delay 1 and length 3000, in the units the SDK uses. After the
			// one-shot trigger the UI thread sleeps for a fixed 1000 ms so the frame is captured
			// before trigger mode is left.
			iCubeSetStrobeLength(3000);

			// one-shot trigger
			nRetVal = ICube.ICubeSDK_SetTrigger(g_iCurrentCam, ICube.TRIG_SW_DO);

			// wait for trigger execution
			System.Threading.Thread.Sleep(1000);

			// switch back to non-trigger mode
			nRetVal = ICube.ICubeSDK_SetTrigger(g_iCurrentCam, ICube.TRIG_STOP);


			// save to file
			if (ICube.ICubeSDK_SaveToFile(g_iCurrentCam, "ICubeImage.bmp") != 0)
				MessageBox.Show("Error: ICubeSDK_SaveToFile");
			// stop and release camera
			if (ICube.ICubeSDK_Stop(g_iCurrentCam) != 0)
				MessageBox.Show("Error: ICubeSDK_Stop");

			// The filename names the output of the cropped image, which polyCubeEvaluation later
			// reads as ICube.bmp.
			extractCassette("ICube.bmp");
			polyCubeEvaluation();
		}
	
		/// <summary>
		/// Straightens the captured image and crops it to the cassette. Edges are found on two
		/// rows, at a quarter and at three quarters of the height, then found again after rotation.
		/// </summary>
		private void extractCassette(string filename) {
			// The bitmap is loaded from a fixed file name, not from the filename parameter, so the
			// image just saved by the SDK is the one processed. It is read into memory, so the file
			// stays free for the result and the camera's next frame.
			Bitmap bitmap = new Bitmap(new MemoryStream(File.ReadAllBytes("ICubeImage.bmp")));
			//--rotate bitmap
			int innerHeight = bitmap.Height;
			// Example: a height of 2000 gives scan rows 500 and 1500.
			int upperDelta = innerHeight / 4;
			int lowerDelta = (innerHeight * 3) / 4;
			int topLeft     = pcFindFrameFromRight(bitmap, upperDelta);
			int bottomLeft  = pcFindFrameFromRight(bitmap, lowerDelta);
			int topRight    = pcCassetteFromRight(bitmap, upperDelta, topLeft);
			int bottomRight = pcCassetteFromRight(bitmap, lowerDelta, bottomLeft);
			// The horizontal offset of the cassette's right edge between the two scan rows gives
			// the tilt. An upper edge left of the lower one gives a positive (clockwise) rotation,
			// one right of it a negative one.
			double width = bottomRight - topRight;
			double length = lowerDelta - upperDelta;
			// Example: topRight 3400 and bottomRight 3410 over a row distance of 1000 give tan
			// 0.01, about 0.573 degrees.
			double tangensAlpha = width / length;
			double arcusTangensAlpha = Math.Atan(tangensAlpha);
			double alpha = arcusTangensAlpha / Math.PI * 180;
			// The canvas keeps its size (upsizeOk false, clipOk true), so the corners are clipped
			// and the uncovered areas are filled red. That red is skipped by the left-side scans
			// below through their red-channel test.
			Bitmap rotatedBmp = RotateImage(bitmap,(float)alpha,false,true,Color.Red);
			rotatedBmp.Save("ICubeRotated.bmp");

			//new calculation on rotated image -> should be more accurate after rotation
			topLeft     = pcFindFrameFromRight(rotatedBmp, upperDelta);
			bottomLeft  = pcFindFrameFromRight(rotatedBmp, lowerDelta);
			topRight    = pcCassetteFromRight(rotatedBmp, upperDelta, topLeft);
			bottomRight = pcCassetteFromRight(rotatedBmp, lowerDelta, bottomLeft);
			width = Math.Abs(topRight - bottomRight);

			//clip cassette to rectangle
			topLeft = pcFindDarkLightGradientFromLeft(rotatedBmp,800);
			bottomLeft =  pcFindDarkLightGradientFromLeft(rotatedBmp,1700);
			topLeft = pcFindLightDarkGradientFromLeft(rotatedBmp,topLeft+10,800);
			bottomLeft = pcFindLightDarkGradientFromLeft(rotatedBmp,bottomLeft+10,1700);

			Bitmap clipped = new Bitmap(rotatedBmp.Width,rotatedBmp.Height);
			// The crop spans from the left edge found on row 800 to the upper right edge topRight,
			// with a fixed top and height taken from ICubeUpperLeftCornerY and ICubeHeight.
			Rectangle clipRect = new Rectangle(topLeft,ICubeUpperLeftCornerY,topRight-topLeft,ICubeHeight);
			clipped = rotatedBmp.Clone(clipRect, rotatedBmp.PixelFormat);
			// Every result is rescaled to 2334 by 1706 pixels at 600 dpi, whatever size the crop
			// had.
			Bitmap resized = ResizeImage(clipped,2334,1706);
			resized.Save(filename);
		}

		/// <summary>
		/// Rotates about the image centre onto a new bitmap. With upsizeOk the canvas grows to the
		/// rotated bounding box. With neither flag the canvas keeps its size and the picture is
		/// shrunk to fit. With clipOk alone the corners are cut off.
		/// </summary>
		public Bitmap RotateImage(Image inputImage, float angleDegrees, bool upsizeOk,
			bool clipOk, Color backgroundColor)
		{
			// A zero angle returns a copy, so callers always receive a bitmap separate from the
			// input.
			if (angleDegrees == 0f)
				return (Bitmap)inputImage.Clone();
			// Test if the input image needs more pixels across to avoid clipping when rotated.
			int oldWidth = inputImage.Width;
			int oldHeight = inputImage.Height;
			int newWidth = oldWidth;
			int newHeight = oldHeight;
			float scaleFactor = 1f;
			// Bounding box of the rotated image. Example: 4000 by 3000 at 30 degrees gives
			// 4000*0.866+3000*0.5 = 4964 wide and 4000*0.5+3000*0.866 = 4598 high.
			if (upsizeOk || !clipOk)
			{
				double angleRadians = angleDegrees * Math.PI / 180d;
				double cos = Math.Abs(Math.Cos(angleRadians));
				double sin = Math.Abs(Math.Sin(angleRadians));
				newWidth = (int)Math.Round(oldWidth * cos + oldHeight * sin);
				newHeight = (int)Math.Round(oldWidth * sin + oldHeight * cos);
			}
			// If upsizing not wanted and clipping not ok just calculate a scale factor.
			if (!upsizeOk && !clipOk)
			{
				// For the example above: min(4000/4964, 3000/4598) = min(0.806, 0.652) = 0.652, so
				// the rotated picture fits inside the original 4000 by 3000 canvas.
				scaleFactor = Math.Min((float)oldWidth / newWidth, (float)oldHeight / newHeight);
				newWidth = oldWidth;
				newHeight = oldHeight;
			}
			// Create the new bitmap object.
			Bitmap newBitmap = new Bitmap(newWidth, newHeight,
				backgroundColor == Color.Transparent ? System.Drawing.Imaging.PixelFormat.Format32bppArgb : System.Drawing.Imaging.PixelFormat.Format24bppRgb);
			// Preserve the original resolution (Mono reads a bitmap file without it, as 0 dpi).
			if (inputImage.HorizontalResolution > 0 && inputImage.VerticalResolution > 0)
				newBitmap.SetResolution(inputImage.HorizontalResolution,
					inputImage.VerticalResolution);
			using (Graphics g = Graphics.FromImage(newBitmap))
			{
				// Set the rendering quality for this graphics object.
				g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
				// Draw the background color as the background color parameter.
				if (backgroundColor != Color.Transparent)
					g.Clear(backgroundColor);
				// Move the rotation point to the center of the new image.
				g.TranslateTransform(newWidth / 2f, newHeight / 2f);
				// Rotate.
				if (scaleFactor != 1f)
					g.ScaleTransform(scaleFactor, scaleFactor);
				// GDI+ prepends each transform by default, so they act on the image in reverse
				// order. The image centre is moved to the origin, rotated, scaled, then moved to
				// the centre of the new canvas.
				g.RotateTransform(angleDegrees);
				// Move the new image back.
				g.TranslateTransform(-oldWidth / 2f, -oldHeight / 2f);
				// Draw passed in image onto graphics object.
				g.DrawImage(inputImage, 0, 0);
			}
			return newBitmap;
		} // RotateImage

		/// <summary>
		/// Scans column 1920 over rows 0 to 999 for the largest rise in mean brightness from a row
		/// to the row below. It skips pairs whose lower pixel is pure magenta and returns 0 when
		/// every pair is skipped. Ties keep the topmost row.
		/// </summary>
		private int pcFindFirstLightDarkFromTop(Bitmap bitmap) {
			int difference = int.MinValue;
			int maxPosition = 0;
			for(int y=0;y<1000;y++) {
				Color c = bitmap.GetPixel(1920,y);
				Color r = bitmap.GetPixel(1920,y+1);
				if (r.R == 255 && r.G == 0 && r.B == 255) continue;
				int bb1 = (r.R + r.G + r.B) / 3;
				int bb2 = (c.R + c.G + c.B) / 3;
				int diff = bb1 - bb2;
				if(diff > difference) {
					maxPosition = y;
					difference = diff;
				}
			}
			return maxPosition;
		}

		/// <summary>
		/// Walks leftwards from the right border to column 3281, looking for the most negative
		/// brightness(x) minus brightness(x-1), that is, the strongest step to a brighter pixel on
		/// the left. It returns int.MaxValue when the image is not wider than 3281 pixels, and ties
		/// keep the rightmost x.
		/// </summary>
		public int pcFindFrameFromRight(Bitmap bitmap, int scanPosition) {
			int difference = int.MaxValue;
			int maxPosition = int.MaxValue;
			for (int x=bitmap.Width-1;x>3280;x--) {
				Color c = bitmap.GetPixel(x, scanPosition);
				Color r = bitmap.GetPixel(x-1,scanPosition);
				int bb1 = (c.R + c.G + c.B) / 3;
				int bb2 = (r.R + r.G + r.B) / 3;
				int diff = bb1 - bb2;
				if(diff < difference){
					difference = diff;
					maxPosition = x;
				}
			}
			return maxPosition;
		}

		/// <summary>
		/// Continues leftwards from just left of startX down to column 3151 for the largest
		/// brightness(x) minus brightness(x-1), the strongest step to a darker pixel on the left.
		/// It returns int.MinValue when the range is empty.
		/// </summary>
		public int pcCassetteFromRight(Bitmap bitmap, int scanPosition, int startX) {
			int max = int.MinValue;
			int maxPosition = int.MinValue;
			for (int x=startX-1;x>3150;x--) {
				Color c = bitmap.GetPixel(x, scanPosition);
				Color r = bitmap.GetPixel(x-1,scanPosition);
				int bb1 = (c.R + c.G + c.B) / 3;
				int bb2 = (r.R + r.G + r.B) / 3;
				int diff = bb1 - bb2;
				if(diff > max) {
					max = diff;
					maxPosition = x;
				}
			}
			return maxPosition;
		}

		/// <summary>
		/// Scans columns 0 to 299 of one row for the largest brightness rise from x to x+1, keeping
		/// the leftmost x on ties. Pixels whose red channel is 255, including the red rotation
		/// fill, are skipped, and int.MinValue is returned when all of them are skipped.
		/// </summary>
		public int pcFindDarkLightGradientFromLeft(Bitmap bitmap, int scanPosition) {
			int difference  = int.MinValue;
			int maxPosition = int.MinValue;
			int x = 0;
			while(x<300) {
				Color c = bitmap.GetPixel(x, scanPosition);
				Color r = bitmap.GetPixel(x+1,scanPosition);
				if (c.R == 255) { x++; continue; }
				int bb1 = (r.R + r.G + r.B) / 3;
				int bb2 = (c.R + c.G + c.B) / 3;
				int diff = bb1 - bb2;
				if (diff > difference) {
					difference = diff;
					maxPosition = x;
				}
				x++;
			}
			return maxPosition;

		}

		/// <summary>
		/// Scans from start up to column 399 for the strongest brightness drop from x to x+1, with
		/// the same red-channel skip. It returns int.MaxValue when nothing is examined, for example
		/// when start is 400 or more.
		/// </summary>
		public int pcFindLightDarkGradientFromLeft(Bitmap bitmap,int start, int scanPosition) {
			int difference =  int.MaxValue;
			int maxPosition = int.MaxValue;
			int x = start;
			while(x<400) {
				Color c = bitmap.GetPixel(x, scanPosition);
				Color r = bitmap.GetPixel(x+1,scanPosition);
				if (c.R == 255) { x++; continue; }
				int bb1 = (r.R + r.G + r.B) / 3;
				int bb2 = (c.R + c.G + c.B) / 3;
				int diff = bb1 - bb2;
				if(diff < difference) {
					difference = diff;
					maxPosition = x;
				}
				x++;
			}
			return maxPosition;
		}

		/// <summary>
		/// Scales the whole source image into a new bitmap of the given size and stamps it 600 dpi.
		/// </summary>
		public static Bitmap ResizeImage(Image image, int width, int height)
		{
			Rectangle destRect = new Rectangle(0, 0, width, height);
			Bitmap destImage = new Bitmap(width, height);

			destImage.SetResolution(600,600);

			using (Graphics graphics = Graphics.FromImage(destImage))
			{
				graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
				graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
				graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
				graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

				using (System.Drawing.Imaging.ImageAttributes wrapMode = new System.Drawing.Imaging.ImageAttributes())
				{
					// Mirroring at the borders keeps bicubic sampling from blending the edge
					// pixels with transparent space outside the source.
					wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
					graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
				}
			}

			return destImage;
		}

		/// <summary>
		/// Evaluates the cropped ICube.bmp under a scanner name built from the registry and marks
		/// the first analysis as done.
		/// </summary>
		private void polyCubeEvaluation() {
			string manufacturer = (string)rkDalnerel.GetValue("ScannerManufacturer",string.Empty);
			string description = (string)rkDalnerel.GetValue("ScannerDescription",string.Empty);
			string scannerName = manufacturer + " | " + description;
			// Example: manufacturer M and description D give "M | D". An empty manufacturer gives
			// "unknown scanner" even when a description exists.
			if (manufacturer == string.Empty)
				scannerName = "unknown scanner";

			RegistryKey hkcu = Registry.CurrentUser;
			// rkDalnerel is reopened writable here, replacing the key object used for the two
			// reads above.
			rkDalnerel = hkcu.OpenSubKey("Software\\" + Ini.RegSubkey + "\\Dalnerel",true);

			// OpenSubKey returns null when the key is missing, so the key must exist under the
			// current user before this runs.
			string scannerId = (string)rkDalnerel.GetValue("ScannerID",string.Empty);

			BMP b_out;
			BMPRead b_in;
			string sScanPath = "ICube.bmp";
			string sOutPath = "scan_in.jpg";
			string sOutTempPath = Ini.TempRoot + "scan_in.bmp";
			ScanZeitUhr.Start();
			SetScanWaitsicht(true);

			//--------------------------- neu scan_in.bmp
			if(sScanPath.ToLower()!=sOutPath.ToLower() && sScanPath.ToLower()!=sOutTempPath.ToLower())
			{ 
				// The picture is written to scan_in.jpg only when the source path differs,
				// ignoring case, from both output paths; otherwise it is only loaded.
				b_out = new BMP(sScanPath);
				b_out.Write(sOutPath);
			}
			else
				b_out = new BMP(sScanPath);
			b_in = new BMPRead(ref b_out);
			BMP_auswerten(ref b_in,scannerName,0,1D);
			// The bitmap is disposed right after the evaluation, so b_in must not be used for
			// pixel access afterwards.
			b_out.AktBitmap.Dispose();
			b_out = null;	

			firstAnalysis = true;
		}

		/// <summary>
		/// Captures a plain picture without a trigger sequence. It waits ICubeExposureDelay
		/// milliseconds on the UI thread before saving and then crops the result.
		/// </summary>
		private void polycubeBildHolenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			StartCam();

			// set camera parameters
			iCubeSetBrightness(ICubeBrightness);
			iCubeSetContrast(ICubeContrast);
			iCubeSetExposure(ICubeExposure);

			Thread.Sleep(ICubeExposureDelay);

			// save to file
			if (ICube.ICubeSDK_SaveToFile(g_iCurrentCam, "ICubeImage.bmp") != 0)
				MessageBox.Show("Error: ICubeSDK_SaveToFile");
			// stop and release camera
			if (ICube.ICubeSDK_Stop(g_iCurrentCam) != 0)
				MessageBox.Show("Error: ICubeSDK_Stop");

			// The cropped result is written over the saved camera picture itself.
			extractCassette("ICubeImage.bmp");
		}

		/// <summary>
		/// Copies whichever of the three working images exist into the archive folder, creating
		/// that folder first if needed.
		/// </summary>
		private void Menu_Polycube_MessungSpeichern_Click(object sender, EventArgs e)
		{
			// mit dem Trenner des Systems: Mono legt sonst den Ordner "c:\tempICube" an, kopiert aber nach "c:/tempICube"
			string archiv = @"c:\tempICube\".Replace('\\', Path.DirectorySeparatorChar);
			if (!Directory.Exists(archiv))
				Directory.CreateDirectory(archiv);

			// Example of a target name: at 9:05 with the defaults, ICubeImage_<dd.MM.yyyy>_9-5
			// (110,320,550).bmp. Hour and minute are not zero-padded.
			int brightness = (int)ICubeBrightness;
			int contrast = (int)ICubeContrast;
			int exposure = (int)ICubeExposure;
			// The archive name is built from the date and the parameters. A second save in the
			// same minute with the same values replaces the earlier copies.
			string date = DateTime.Now.ToString("dd.MM.yyyy") + "_"
				+ Convert.ToString(DateTime.Now.Hour) + "-"
				+ Convert.ToString(DateTime.Now.Minute);
			date += " (" + Convert.ToString(brightness)
				+ "," + Convert.ToString(contrast)
				+ "," + Convert.ToString(exposure) + ")";

			if(File.Exists("ICubeImage.bmp"))
				File.Copy("ICubeImage.bmp",archiv + "ICubeImage_"+date+".bmp",true);
			if(File.Exists("ICubeRotated.bmp"))
				File.Copy("ICubeRotated.bmp",archiv + "ICubeRotated_"+date+".bmp",true);
			if(File.Exists("ICube.bmp"))
                File.Copy("ICube.bmp",archiv + "ICube_"+date+".bmp",true);

			MessageBox.Show("Polycube Messung gespeichert","Bestätigung",MessageBoxButtons.OK);
		}
		/// <summary>
		/// Runs the language check for the entry picked in the combo box, then shows its output in
		/// the debug window and resets the box text to its prompt.
		/// </summary>
		private void mnuCheckIniLanguageDepending_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.UseWaitCursor = true;
			Application.DoEvents();
			string language = ((ToolStripComboBox)sender).Text;
			// The abbreviation is the last three characters of the entry text, for example
			// "Deutsch DEU" gives "DEU". Text shorter than three characters makes Substring throw.
			string abbrev = language.Substring(language.Length - 3);
			Console.WriteLine(abbrev);
			debugForm.ClearText();
			Ini.LanguageCheckIni(debugForm, abbrev);
			mnuExpert.HideDropDown();
			// If showing fails, for example because the window was closed and disposed, a new
			// debug window is created and shown.
			try
			{
				this.debugForm.Show();
			}
			catch
			{
				this.debugForm = new DebugInformation();
				this.debugForm.Show();
			}
			this.debugForm.Activate();

			this.mnuCheckIniLanguageDepending.Text = "Choose language from drop down list";
			this.mnuCheckIniLanguageDepending.Invalidate();
			this.UseWaitCursor = false;
			Application.DoEvents();
		}

		private void tsmLatestChanges_Click(object sender, EventArgs e)
		{
			LatestChanges latestChangesForm = new LatestChanges();
			latestChangesForm.ShowDialog();
		}

		/// <summary>
		/// Die aktuell verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose, not from the finalizer
			// path.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
	}
}
