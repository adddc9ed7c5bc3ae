using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Dalnerel.Tests
{
    /// <summary>
    /// Test images after ../shared/notes/strip-images.md: one cassette row of 2544x1706 px at 600 dpi,
    /// an orange frame, neutral strips (grey 225) at x 80+212s, y 215..1265, with 33 bands of 15 px
    /// every 30.1875 px (band 0's lower edge at y 1226) and a white panel label above each strip.
    /// </summary>
    static class Bilder
    {
        // Grey of an analyte band of class 0..6; classes 1..3 have the grey of the standards
        // 32, 31 and 0 (Gsoll 50, 80, 120 = 0.5, 1.6 and 8 kU/l in Dalnerel.ini).
        public static readonly int[] KlassenGrau = { 225, 200, 168, 128, 97, 66, 30 };

        // Class of analyte band k (1..30) of a 33-band strip: k mod 7
        public static readonly int[] Klassen = Enumerable.Range(1, 30).Select(k => k % 7).ToArray();

        public static int[] Bandgrau()
        {
            int[] grau = new int[33];
            for (int k = 1; k < 31; k++) grau[k] = KlassenGrau[k % 7];
            grau[0] = KlassenGrau[3]; grau[31] = KlassenGrau[2]; grau[32] = KlassenGrau[1];
            return grau;
        }

        /// <summary>
        /// One cassette row. streifen[s] is the band greys of strip s (null: no strip there),
        /// etiketten[s] the label text (null: no label); grauerRahmen[s] greys the frame above strip s.
        /// </summary>
        public static Bitmap Reihe(int[][] streifen, string[] etiketten, bool[] grauerRahmen = null)
        {
            const int W = 2544, H = 1706;
            byte[] px = new byte[W * H * 3];
            Random rnd = new Random(7);
            for (int i = 0; i < W * H; i++) { px[3 * i] = 50; px[3 * i + 1] = 130; px[3 * i + 2] = 235; }
            for (int s = 0; s < 12; s++)
            {
                if (grauerRahmen != null && grauerRahmen[s])
                    for (int y = 0; y < 120; y++)
                        for (int x = 40 + 212 * s; x < 196 + 212 * s; x++) px[3 * (y * W + x)] = px[3 * (y * W + x) + 1] = px[3 * (y * W + x) + 2] = 200;
                if (streifen[s] == null) continue;
                for (int y = 215; y <= 1265; y++)
                {
                    int grau = 225;
                    for (int k = 0; k < 33; k++)
                    {
                        double unten = 1226 - 30.1875 * k;
                        if (y >= Math.Round(unten - 15) && y < Math.Round(unten)) grau = streifen[s][k];
                    }
                    for (int x = 80 + 212 * s; x <= 155 + 212 * s; x++)
                    {
                        // Gaussian noise, sigma 2
                        double n = Math.Sqrt(-2 * Math.Log(1 - rnd.NextDouble())) * Math.Cos(2 * Math.PI * rnd.NextDouble());
                        px[3 * (y * W + x)] = px[3 * (y * W + x) + 1] = px[3 * (y * W + x) + 2] = (byte)Math.Max(0, Math.Min(255, grau + (int)Math.Round(2 * n)));
                    }
                }
            }
            Bitmap bmp = new Bitmap(W, H, PixelFormat.Format24bppRgb);
            BitmapData d = bmp.LockBits(new Rectangle(0, 0, W, H), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            for (int y = 0; y < H; y++) Marshal.Copy(px, y * W * 3, d.Scan0 + y * d.Stride, W * 3);
            bmp.UnlockBits(d);
            bmp.SetResolution(600, 600);
            using (Graphics g = Graphics.FromImage(bmp))
            using (Font f = new Font("DejaVu Sans", 24, GraphicsUnit.Pixel))
                for (int s = 0; s < 12; s++)
                {
                    if (etiketten[s] == null) continue;
                    // BMPRead.ReadPanelNumber gives the OCR x Left-60..Left+110, y 10..90
                    g.FillRectangle(Brushes.White, 25 + 212 * s, 28, 155, 36);
                    g.DrawString(etiketten[s], f, Brushes.Black, 31 + 212 * s, 31);
                }
            return bmp;
        }

        public static Bitmap Reihe(int anzahl)
        {
            return Reihe(Enumerable.Range(0, 12).Select(s => s < anzahl ? Bandgrau() : null).ToArray(),
                         Enumerable.Range(0, 12).Select(s => s < anzahl ? "1001 L123" : null).ToArray());
        }

        public static string Datei(string endung)
        {
            return Path.Combine(Path.GetTempPath(), "dalnerel-bild-" + Guid.NewGuid().ToString("N") + endung);
        }

        /// <summary>The row (or nothing) on a white sheet at (150,100), as the stand-in scanner gets it.</summary>
        public static string Blatt(Bitmap reihe)
        {
            string datei = Datei(".png");
            using (Bitmap blatt = new Bitmap(2544 + 300, 1706 + 300, PixelFormat.Format24bppRgb))
            {
                blatt.SetResolution(600, 600);
                using (Graphics g = Graphics.FromImage(blatt))
                {
                    g.Clear(Color.White);
                    if (reihe != null) g.DrawImageUnscaled(reihe, 150, 100);
                }
                blatt.Save(datei, ImageFormat.Png);
            }
            return datei;
        }

        /// <summary>
        /// A PolyCube camera frame (3400x2400) for Bio_Frame.extractCassette: black, a light band at
        /// x 50..99 (left edge), the cassette (the left 2334 px of the row) stretched to 3100x1916
        /// at (100,420), a light band at x 3200..3349 (right edge), black again from x 3350; all of it
        /// turned by neigung degrees (clockwise) about the centre, as a cassette lying askew.
        /// </summary>
        public static string Kamerabild(Bitmap reihe, float neigung = 0)
        {
            string datei = Datei(".bmp");
            using (Bitmap bild = new Bitmap(3400, 2400, PixelFormat.Format24bppRgb))
            {
                using (Graphics g = Graphics.FromImage(bild))
                using (Brush hell = new SolidBrush(Color.FromArgb(250, 250, 250)))
                {
                    g.Clear(Color.Black);
                    g.TranslateTransform(1700, 1200);
                    g.RotateTransform(neigung);
                    g.TranslateTransform(-1700, -1200);
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.DrawImage(reihe, new Rectangle(100, 420, 3100, 1916), new Rectangle(0, 0, 2334, 1706), GraphicsUnit.Pixel);
                    g.FillRectangle(hell, 50, 0, 50, 2400);
                    g.FillRectangle(hell, 3200, 0, 150, 2400);
                }
                bild.Save(datei, ImageFormat.Bmp);
            }
            return datei;
        }

        public static int[] KlassenVon(Bio_Chip c)
        {
            return Enumerable.Range(1, 30).Select(k => c.GetKlasse(k)).ToArray();
        }
    }

    /// <summary>
    /// The program after Scanner > Messen with the stand-in scanner's sheet holding one cassette row:
    /// positions 0..9 normal strips with label "1001 L123" except 3 (no strip) and 7 (grey frame
    /// above the strip), 10 without standard band 31, 11 labelled "1002 L123" (28-band kit 1).
    /// Run once for the tests of the class, since one evaluation takes several seconds.
    /// </summary>
    public sealed class GescannteReihe : IDisposable
    {
        public readonly Bio_Frame Frame;
        public readonly string[] Meldungen;
        // what the form view shows right after the scan: test field and quality line
        public readonly string Test, Qualitaet;

        public GescannteReihe()
        {
            int[][] streifen = Enumerable.Range(0, 12).Select(s => s == 3 ? null : Bilder.Bandgrau()).ToArray();
            streifen[10][31] = 225;
            string[] etiketten = Enumerable.Range(0, 12).Select(s => s == 7 ? null : s == 11 ? "1002 L123" : "1001 L123").ToArray();
            string blatt;
            using (Bitmap reihe = Bilder.Reihe(streifen, etiketten, Enumerable.Range(0, 12).Select(s => s == 7).ToArray()))
                blatt = Bilder.Blatt(reihe);
            Frame = Programm.Starten();
            Environment.SetEnvironmentVariable("DALNEREL_SCANNER_IMAGE", blatt);
            try
            {
                using (Dialoge d = new Dialoge())
                {
                    Programm.Klick(Frame, "Menu_Scanner_Messen_Click");
                    Meldungen = d.Texte.ToArray();
                }
                Test = Programm.Feld<TextBox>(Frame, "Box_Test").Text;
                Qualitaet = Programm.Feld<Label>(Frame, "Ueberschrift_Qualitaet").Text;
            }
            finally
            {
                Environment.SetEnvironmentVariable("DALNEREL_SCANNER_IMAGE", null);
                File.Delete(blatt);
            }
        }

        /// <summary>Makes the record of strip position lfdNr the current one, as the record navigation does.</summary>
        public Bio_Chip Satz(int lfdNr)
        {
            for (int n = 1; n <= Bio_Frame.Data_Set.GetTotalRecords(); n++)
                if (Bio_Frame.Data_Set.ReadSpecRecord(n).LfdNr == lfdNr) return Bio_Frame.Data_Set.GetSpecRecord(n);
            return null;
        }

        public void Dispose()
        {
            // the evaluation tunes the band spacing and keeps it in the registry
            Bio_Frame.Ini.ResetStreifenAbstand();
            Bio_Frame.Data_Set.m_modified = false;
            Programm.Beenden(Frame);
        }
    }

    public class ScanTests : IClassFixture<GescannteReihe>
    {
        readonly GescannteReihe scan;

        public ScanTests(GescannteReihe scan) { this.scan = scan; }

        [Fact]
        public void Messen_wertet_jeden_gefundenen_Streifen_aus()
        {
            Assert.DoesNotContain(scan.Meldungen, m => m.Contains("No strip found"));
            // no strip at position 4, none found under a grey frame at position 8
            Assert.Equal(new[] { 1, 2, 3, 5, 6, 7, 9, 10, 11, 12 },
                Enumerable.Range(1, Bio_Frame.Data_Set.GetTotalRecords()).Select(n => Bio_Frame.Data_Set.ReadSpecRecord(n).LfdNr));

            Bio_Chip c = Bio_Frame.Data_Set.ReadSpecRecord(1);
            Assert.Equal(0, c.TestKit);
            Assert.Equal("1001", c.OCRPanelID);
            Assert.Equal("123", c.OCRLotNumber);
            Assert.Equal(Bilder.Klassen, Bilder.KlassenVon(c));
            Assert.InRange(c.GetUwert(3), 3.5, 17.5);
            Assert.True(c.GetGrauwert(5) > c.GetGrauwert(1));
            Assert.Equal(0, c.Invalid);

            // the form view shows the first record with its kit and quality
            Assert.Contains(Bio_Frame.Ini.m_Kits[0].Bezeichnung, scan.Test);
            Assert.EndsWith(Bio_Frame.Ini.m_Qualtext[0], scan.Qualitaet);
        }

        [Fact]
        public void Fehlender_Standard_macht_den_Streifen_ungueltig()
        {
            Bio_Chip c = scan.Satz(11);
            Assert.Equal(0, c.TestKit);
            Assert.True(c.Invalid >= Bio_Frame.Ini.qualityLimitFair);
            Assert.EndsWith(Bio_Frame.Ini.m_Qualtext[3], Programm.Feld<Label>(scan.Frame, "Ueberschrift_Qualitaet").Text);
        }

        [Fact]
        public void PanelID_Korrektur_setzt_das_Kit_und_wertet_neu_aus()
        {
            Bio_Chip c = scan.Satz(12);
            Assert.Equal(1, c.TestKit);
            TextBox box = Programm.Feld<TextBox>(scan.Frame, "tbOCRPanelID");
            Button knopf = Programm.Feld<Button>(scan.Frame, "btOCRUpdate");

            box.Text = "1234";
            knopf.PerformClick();
            Assert.Equal("", box.Text);
            Assert.Equal(1, c.TestKit);

            box.Text = "1001";
            knopf.PerformClick();
            Assert.Equal(0, c.TestKit);
            Assert.True(c.OCRChanged);
            Assert.Equal(Bilder.Klassen, Bilder.KlassenVon(c));
        }

        [Fact]
        public void Standardkurve_zeichnet_die_Kurve_des_Satzes()
        {
            scan.Satz(1);
            Programm.Klick(scan.Frame, "Menu_Ansicht_Stdkurve_Click");
            Form kurve = Application.OpenForms.OfType<StdKurve>().Single();
            try
            {
                Assert.True(kurve.Visible);
                Assert.EndsWith("position 1", kurve.Text);
                using (Bitmap bild = new Bitmap(kurve.ClientSize.Width, kurve.ClientSize.Height))
                {
                    kurve.DrawToBitmap(bild, new Rectangle(Point.Empty, bild.Size));
                    // the curve is drawn in blue
                    Assert.Contains(Enumerable.Range(0, bild.Width * bild.Height).Select(i => bild.GetPixel(i % bild.Width, i / bild.Width)),
                        p => p.B > 200 && p.R < 80 && p.G < 80);
                }
            }
            finally { kurve.Close(); }
        }

        [Fact]
        public void Klick_auf_das_Streifenbild_zeichnet_das_Grauwertprofil()
        {
            // the whole strip image on the screen
            scan.Frame.WindowState = FormWindowState.Normal;
            scan.Frame.Bounds = new Rectangle(0, 0, 1200, 900);
            scan.Satz(1);
            Application.DoEvents();
            PictureBox bild = Programm.Feld<PictureBox>(scan.Frame, "BitmapGrafik");
            Assert.True(bild.Visible);
            Programm.Rufe(scan.Frame, "BitmapGrafik_Click", bild, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
            // the profile goes straight onto the screen: red, the first derivative blue
            Point ecke = bild.PointToScreen(Point.Empty);
            using (Bitmap schirm = new Bitmap(bild.Width, bild.Height))
            {
                using (Graphics g = Graphics.FromImage(schirm))
                    g.CopyFromScreen(ecke, Point.Empty, schirm.Size);
                Assert.Contains(Enumerable.Range(0, schirm.Width * schirm.Height).Select(i => schirm.GetPixel(i % schirm.Width, i / schirm.Width)),
                    p => p.R > 200 && p.G < 60 && p.B < 60);
            }
        }
    }

    public class AnalyseTests
    {
        [Fact]
        public void Auswaehlen_speichert_den_Standin_Scanner()
        {
            Bio_Frame frame = Programm.Starten();
            try
            {
                RegistryKey key = Programm.Feld<RegistryKey>(frame, "rkDalnerel");
                key.SetValue("ScannerID", "alt");
                Programm.Klick(frame, "Menu_Scanner_Auswaehlen_Click");
                key = Programm.Feld<RegistryKey>(frame, "rkDalnerel");
                Assert.Equal(new WIA.DeviceManager().DeviceInfos[1].DeviceID, key.GetValue("ScannerID"));
                Assert.Equal("Stand-in", key.GetValue("ScannerManufacturer"));
                Assert.Equal("Stand-in flatbed scanner, 600 dpi", key.GetValue("ScannerDescription"));
            }
            finally { Programm.Beenden(frame); }
        }

        [Fact]
        public void Leeres_Blatt_endet_mit_Kein_Streifen_gefunden()
        {
            Bio_Frame frame = Programm.Starten();
            string blatt = Bilder.Blatt(null);
            Environment.SetEnvironmentVariable("DALNEREL_SCANNER_IMAGE", blatt);
            try
            {
                using (Dialoge d = new Dialoge())
                {
                    Programm.Klick(frame, "Menu_Scanner_Messen_Click");
                    Assert.Contains(d.Texte, t => t.Contains("No strip found"));
                }
                Assert.False(Bio_Frame.Data_Set.DataSetExists());
            }
            finally
            {
                Environment.SetEnvironmentVariable("DALNEREL_SCANNER_IMAGE", null);
                File.Delete(blatt);
                Programm.Beenden(frame);
            }
        }

        // askew either way (upper edge right or left of the lower edge)
        [Theory]
        [InlineData(0.7f)]
        [InlineData(-0.7f)]
        public void PolyCube_Messung_wertet_die_Kassette_aus_und_speichert(float neigung)
        {
            string kamera;
            using (Bitmap reihe = Bilder.Reihe(11)) kamera = Bilder.Kamerabild(reihe, neigung);
            string ordner = Environment.CurrentDirectory;
            // the camera is found at start; the program works in its own folder (ICubeImage.bmp ...)
            Environment.SetEnvironmentVariable("DALNEREL_POLYCUBE_IMAGE", kamera);
            Bio_Frame frame = Programm.Starten();
            Environment.CurrentDirectory = Programm.Ordner;
            try
            {
                using (Dialoge d = new Dialoge())
                {
                    Programm.Klick(frame, "Menu_Polycube_Messung_Click");
                    Assert.Equal(11, Bio_Frame.Data_Set.GetTotalRecords());
                    Bio_Chip c = Bio_Frame.Data_Set.ReadSpecRecord(11);
                    Assert.Equal(0, c.TestKit);
                    Assert.Equal(Bilder.Klassen, Bilder.KlassenVon(c));

                    Programm.Klick(frame, "Menu_Polycube_MessungSpeichern_Click");
                    Assert.Contains(d.Texte, t => t.Contains("Polycube Messung gespeichert"));
                    // c:\tempICube, under Mono below the program folder
                    Assert.Equal(new[] { "ICube", "ICubeImage", "ICubeRotated" },
                        Directory.GetFiles(Path.Combine(Programm.Ordner, "c:", "tempICube")).Select(f => Path.GetFileName(f).Split('_')[0]).OrderBy(n => n));
                    // saved again within the minute: the copies are replaced
                    Programm.Klick(frame, "Menu_Polycube_MessungSpeichern_Click");
                    Assert.Equal(2, d.Texte.Count(t => t.Contains("Polycube Messung gespeichert")));
                }
            }
            finally
            {
                Environment.CurrentDirectory = ordner;
                Environment.SetEnvironmentVariable("DALNEREL_POLYCUBE_IMAGE", null);
                File.Delete(kamera);
                Bio_Frame.Ini.ResetStreifenAbstand();
                Bio_Frame.Data_Set.m_modified = false;
                Programm.Beenden(frame);
            }
        }

        [Fact]
        public void Klassengrenzen_je_Kit()
        {
            Bio_Frame frame = Programm.Starten();
            try
            {
                Bio_Chip c = new Bio_Chip();
                c.Initialize();
                c.SetTestKit(0);
                c.SetStreifenZahl(33);
                c.SetChip33();
                // allergy 33: classes 1..6 from 0.35, 0.7, 3.5, 17.5, 50, 100 kU/l
                double[] grenzen = { 0.35, 0.7, 3.5, 17.5, 50, 100 };
                for (int k = 0; k < 6; k++)
                {
                    c.SetUwert(grenzen[k] - 0.001, 1);
                    Assert.Equal(k, c.GetKlasse(1));
                    c.SetUwert(grenzen[k], 1);
                    Assert.Equal(k + 1, c.GetKlasse(1));
                }
                // autoimmune kit 5: classes 1..4 from 0.3, 0.8, 4.5, 10
                c.SetTestKit(5);
                c.UnsetChip33(8);
                c.SetUwert(4.5, 10);
                Assert.Equal(3, c.GetKlasse(10));
                // calibration kit 26: the U value, no class
                c.SetTestKit(26);
                c.SetUwert(20, 10);
                Assert.Equal(0, c.GetKlasse(10));
                // no kit: neither U value nor class
                c.SetTestKit(-1);
                c.SetUwert(40, 10);
                Assert.Equal(20, c.GetUwert(10));
            }
            finally { Programm.Beenden(frame); }
        }
    }
}
