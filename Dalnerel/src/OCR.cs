using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Text.RegularExpressions;

namespace Dalnerel
{
//    Klasse OCR
//------------------------------
    /// <summary>
    /// Liest das Etikett eines Streifens, das BMPRead.ReadPanelNumber ausgeschnitten hat
    /// (170x80 px bei 600 dpi), und trägt das Ergebnis in die OCR-Felder des Chips ein.
    /// Das Etikett trägt in einer Zeile die vierstellige Panel-ID, danach optional die
    /// Chargennummer mit vorangestelltem L, z. B. "1001 L123". Gelesen wird mit tesseract,
    /// das als Programm über den Suchpfad aufgerufen wird.
    /// </summary>
    public class OCR
    {
        // Schwelle zwischen Schrift und Untergrund für den korrigierten Grauwert.
        private const int schwelle = 128;

        private Bitmap etikett;
        private int chipIndex;
        private Bio_Chip chip;
        private double korrektur;

        /// <summary>
        /// correction ist der Helligkeitsfaktor des Scanners (Ini.OCRScannerCorrection bzw.
        /// ScannerDescription.OCRCorrection, Expertenmenü 0.80 bis 1.20, 1 = keine Korrektur).
        /// Jeder Grauwert wird vor der Schwellwertbildung damit multipliziert: unter 1 wird
        /// blasse Schrift noch schwarz, über 1 fällt grauer Untergrund weg.
        /// </summary>
        public OCR(Bitmap label, int chipIndex, Bio_Chip chip, double correction)
        {
            etikett = label;
            this.chipIndex = chipIndex;
            this.chip = chip;
            korrektur = correction;
        }

        /// <summary>
        /// Füllt OCRImage, OCRText, OCRPanelID, OCRKitID, OCRLotNumber und OCRNoPIDFound.
        /// Ohne gültige Panel-ID ist OCRPanelID "unknown" (wie Panels.MapKitNr2PanelID ohne
        /// Kit) und OCRKitID "-01".
        /// </summary>
        public void GetIDs()
        {
            chip.OCRImage = etikett;

            string text = Lies(Schwarzweiss());
            chip.OCRText = text;

            // Panel-ID: die ersten vier Ziffern der Zeile. Wird das L als 1 gelesen
            // ("1001123"), bleibt die Panel-ID erhalten, nur die Charge fehlt dann.
            Match pid = Regex.Match(text, @"^\D*(\d{4})");
            int kitNr = pid.Success ? Bio_Frame.m_MainFrame.panels.MapPanelID2KitNr(pid.Groups[1].Value) : -1;

            if (kitNr != -1)
            {
                chip.OCRPanelID = pid.Groups[1].Value;
                chip.OCRKitID = kitNr.ToString("D2");
                chip.OCRNoPIDFound = false;
            }
            else
            {
                chip.OCRPanelID = "unknown";
                chip.OCRKitID = "-01";
                chip.OCRNoPIDFound = true;
            }

            // Charge: die Ziffern nach dem L.
            Match lot = Regex.Match(text, @"L\s*(\d+)");
            chip.OCRLotNumber = lot.Success ? lot.Groups[1].Value : String.Empty;
        }

        /// <summary>
        /// Schwarzweißbild des Etiketts nach der Helligkeitskorrektur, für tesseract dreifach
        /// vergrößert und mit weißem Rand. Durchsichtige Pixel (das Etikett ragte über den
        /// Bildrand) zählen als weiß.
        /// </summary>
        private Bitmap Schwarzweiss()
        {
            const int faktor = 3;
            const int rand = 20;
            int breite = etikett.Width * faktor + 2 * rand;
            int hoehe = etikett.Height * faktor + 2 * rand;
            Bitmap sw = new Bitmap(breite, hoehe, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(sw))
            {
                g.Clear(Color.White);
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(etikett, new Rectangle(rand, rand, etikett.Width * faktor, etikett.Height * faktor),
                            0, 0, etikett.Width, etikett.Height, GraphicsUnit.Pixel);
            }

            BitmapData daten = sw.LockBits(new Rectangle(0, 0, breite, hoehe), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            int[] pixel = new int[breite * hoehe];
            System.Runtime.InteropServices.Marshal.Copy(daten.Scan0, pixel, 0, pixel.Length);
            for (int i = 0; i < pixel.Length; i++)
            {
                Color c = Color.FromArgb(pixel[i]);
                double grau = 0.299 * c.R + 0.587 * c.G + 0.114 * c.B;
                pixel[i] = grau * korrektur < schwelle ? Color.Black.ToArgb() : Color.White.ToArgb();
            }
            System.Runtime.InteropServices.Marshal.Copy(pixel, 0, daten.Scan0, pixel.Length);
            sw.UnlockBits(daten);
            sw.SetResolution(etikett.HorizontalResolution * faktor, etikett.VerticalResolution * faktor);
            return sw;
        }

        /// <summary>
        /// Übergibt das Bild als PNG an tesseract (eine Textzeile, nur Ziffern und L) und liefert
        /// den gelesenen Text ohne Zeilenumbrüche. Läuft tesseract nicht, bleibt der Text leer
        /// und der Fehler steht im Debug-Fenster.
        /// </summary>
        private string Lies(Bitmap bild)
        {
            string datei = Path.Combine(Path.GetTempPath(), "Dalnerel_OCR_" + Process.GetCurrentProcess().Id + "_" + chipIndex.ToString("D2") + ".png");
            string text = String.Empty;
            try
            {
                bild.Save(datei, ImageFormat.Png);

                ProcessStartInfo psi = new ProcessStartInfo("tesseract",
                    "\"" + datei + "\" stdout --psm 7 -c tessedit_char_whitelist=0123456789L");
                psi.UseShellExecute = false;
                psi.CreateNoWindow = true;
                psi.RedirectStandardOutput = true;
                psi.RedirectStandardError = true;
                using (Process p = Process.Start(psi))
                {
                    var fehler = p.StandardError.ReadToEndAsync();
                    text = p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                    if (p.ExitCode != 0)
                        Bio_Frame.m_MainFrame.debugForm.AddText("OCR " + (chipIndex + 1) + ": " + fehler.Result);
                }
            }
            catch (Exception e)
            {
                Bio_Frame.m_MainFrame.debugForm.AddText("OCR " + (chipIndex + 1) + ": " + e.Message);
            }
            finally
            {
                try { File.Delete(datei); }
                catch { }
                bild.Dispose();
            }
            return text.Replace("\r", " ").Replace("\n", " ").Trim();
        }
    }
}
