/*
 * Runs the instrument-import menu handlers end to end on a program started by Programm.Starten and
 * always closed by Programm.Beenden in a finally block. Blot, HostOut and Ausgabe build the input:
 * a noisy bitmap with four strips, a HostOut XML whose four results all point at that bitmap, and
 * the export folder layout. Each test sets the import folder either in the settings registry key
 * or in the static DASExpertDialog fields. It then triggers a handler with Programm.Klick inside a
 * Dialoge scope that gives the dialog answer, and checks the records through PruefeDatensaetze and
 * the files left in the import, archive and temp folders. Because the DASExpertDialog fields are
 * static, every test on the expert path sets all three.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

namespace Dalnerel.Tests
{
    /// <summary>
    /// DAS instrument imports (HostOut XML with blot photos) and the archive. The photos and the XML are made
    /// here; the image paths in the XML are paths of this machine (MONO_IOMAP maps no drive letters).
    /// </summary>
    public class DASImportTests
    {
        /// <summary>
        /// Instrument ID written into every HostOut file and used as the prefix of the photo name
        /// that the archive check expects under img.
        /// </summary>
        const string Geraet = "1.2.3.0007";

        // Blot photo of the APEX camera: 1741x859, four strips of a 33-band panel on an orange frame.
        // Strip j lies in rows 90+212j..165+212j, band 0 at the left (columns 500..514), pitch 30.1875.
        static void Blot(string pfad)
        {
            // The pixel buffer is filled in BGR order because a 24bpp bitmap stores blue first;
            // the fixed seed 7 makes every run draw the same noise.
            const int W = 1741, H = 859;
            byte[] px = new byte[W * H * 3];
            Random zufall = new Random(7);
            for (int y = 0; y < H; y++)
                for (int x = 0; x < W; x++)
                {
                    int r = 235, g = 130, b = 50;
                    // Integer division truncates toward zero, so y = 50 gives (50 - 90) / 212 = 0;
                    // the y >= 90 test below keeps the top margin out of strip 0.
                    int j = (y - 90) / 212;
                    // Rows with offset 0..75 within each 212-row period belong to a strip, e.g.
                    // rows 90..165 and 302..377; j < 4 stops after the fourth strip.
                    if (y >= 90 && (y - 90) % 212 < 76 && j < 4 && x >= 460 && x <= 1510)
                    {
                        // A band covers the first 15 px of each 30.1875 px step: x = 530 gives k =
                        // 0 but lies 30 px in, so it stays 225, while x = 531 gives k = 1 at 0.81
                        // px in.
                        int grau = 225, k = (int)Math.Floor((x - 500) / 30.1875);
                        if (x >= 500 && x - 500 - 30.1875 * k < 15)
                            grau = k == 0 ? 125 : k == 31 ? 165 : k == 32 ? 195 : k == 5 ? 150 : 225;
                        // Three uniform draws minus 1.5 span -1.5..1.5; times 4 and rounded, this
                        // adds -6..+6 grey levels around the set value.
                        grau += (int)Math.Round(2 * (zufall.NextDouble() + zufall.NextDouble() + zufall.NextDouble() - 1.5) * 2);
                        r = g = b = grau;
                    }
                    int i = (y * W + x) * 3;
                    px[i] = (byte)b; px[i + 1] = (byte)g; px[i + 2] = (byte)r;
                }
            using (Bitmap bild = new Bitmap(W, H, PixelFormat.Format24bppRgb))
            {
                BitmapData d = bild.LockBits(new Rectangle(0, 0, W, H), ImageLockMode.WriteOnly, bild.PixelFormat);
                // Copied row by row because Stride is padded to a multiple of 4: a row holds 1741
                // x 3 = 5223 bytes, while Stride is rounded up to 5224.
                for (int y = 0; y < H; y++) Marshal.Copy(px, y * W * 3, d.Scan0 + y * d.Stride, W * 3);
                bild.UnlockBits(d);
                bild.Save(pfad, ImageFormat.Bmp);
            }
        }

        // HostOut file: one patient, whose assay names positions 1..4 on the given blot photo
        static void HostOut(string pfad, string blot, bool mitPatient = true)
        {
            // Without a patient the file holds only the instrument group, which is what the
            // no-patient test needs; blot is ignored then, so null is accepted.
            string x = "<HOSTOUT><GROUP TYPE=\"Instrument\" ID=\"" + Geraet + "\"></GROUP>\r\n";
            if (mitPatient)
            {
                x += "<GROUP TYPE=\"Patient\" ID=\"PAT001\"><PARAM TYPE=\"String\" ID=\"Name\">Vor</PARAM>" +
                     "<PARAM TYPE=\"String\" ID=\"Surname\">Nach</PARAM><PARAM TYPE=\"Date\" ID=\"BirthDate\">1980-01-02</PARAM>" +
                     "<GROUP TYPE=\"Assay\" ID=\"INH33 Inhalation\">";
                // Four Results groups with positions 1..4, all naming the same photo, give the
                // four records that PruefeDatensaetze expects.
                for (int p = 1; p <= 4; p++)
                    x += "<GROUP TYPE=\"Results\" ID=\"R" + p + "\"><PARAM TYPE=\"Long\" ID=\"Position\">" + p + "</PARAM>" +
                         "<PARAM TYPE=\"String\" ID=\"ImgBlotPlatePath\">" + blot + "</PARAM></GROUP>";
                x += "</GROUP></GROUP>\r\n";
            }
            // WriteAllText overwrites, so a test may write the same file name again.
            File.WriteAllText(pfad, x + "</HOSTOUT>\r\n");
        }

        // Export folder of the instrument as the APEX writes it: release\out holds the HostOut files,
        // img the blot photos named "<instrument ID>..." (archiveImages looks two folders up for img)
        static string Ausgabe(out string blot)
        {
            string export = Path.Combine(Programm.Ordner, "apex", "export");
            Directory.CreateDirectory(Path.Combine(export, "release", "out"));
            Directory.CreateDirectory(Path.Combine(export, "img"));
            blot = Path.Combine(export, "img", Geraet + "_blot1.bmp");
            Blot(blot);
            // Returned with a trailing slash because callers append file names directly.
            return Path.Combine(export, "release", "out") + "/";
        }

        // Patient data from the XML and results of kit 0 (DAS short name INH33) on positions 1..4
        static void PruefeDatensaetze()
        {
            // Exactly one record per Results group is expected; the check runs after every import,
            // so a second import in the same test must still leave four records.
            Assert.Equal(4, Bio_Frame.Data_Set.GetTotalRecords());
            for (int r = 1; r <= 4; r++)
            {
                Bio_Chip chip = Bio_Frame.Data_Set.GetSpecRecord(r);
                Assert.Equal("Nach", chip.Name);
                Assert.Equal("Vor", chip.Vorname);
                Assert.Equal("PAT001", chip.AuftragsNummer);
                Assert.Equal(new DateTime(1980, 1, 2), chip.GeburtsDatum);
                Assert.Equal("APEX48", chip.Source);
                Assert.Equal(0, chip.TestKit);
                // Both values go into the failure message, so a missed threshold shows the actual
                // numbers.
                Assert.True(chip.GetUwert(5) > 1.0 && chip.GetUwert(6) < 0.35, chip.GetUwert(5) + " " + chip.GetUwert(6));
            }
        }

        [Fact]
        public void DAS48_importiert_neueste_HostOut_Datei_und_archiviert_sie()
        {
            Bio_Frame frame = Programm.Starten();
            try
            {
                string blot, aus = Ausgabe(out blot);
                // offered: the newest file without a "_processed" twin
                HostOut(aus + "HostOut20240102-090000.xml", blot);
                HostOut(aus + "HostOut20240101-080000.xml", blot);
                HostOut(aus + "HostOut20240103-100000.xml", blot);
                // An empty twin is enough to skip the file with the latest timestamp, so the
                // import must pick the next newest file.
                File.WriteAllText(aus + "HostOut20240103-100000_processed.xml", "");
                // The automatic import reads its folder from this registry value; the last
                // assertion checks that the value is left as given.
                Bio_Frame.rkDalnerel.SetValue("DAS_Import_Dir", aus);

                using (new Dialoge())
                    Programm.Klick(frame, "mnFileDAS48_Click");

                Assert.Equal("Nach", Programm.Feld<TextBox>(frame, "Box_Name").Text);     // the form shows record 1
                PruefeDatensaetze();
                Assert.True(File.Exists(Bio_Frame.Ini.TempRoot + "Scan_in_0.jpg"));
                // The archive folder is named after the HostOut file without its extension and
                // receives the XML plus an img subfolder holding the photo.
                string archiv = Bio_Frame.Ini.FileRoot + "Archive\\HostOut20240102-090000\\";
                Assert.True(File.Exists(archiv + "HostOut20240102-090000.xml"));
                Assert.True(File.Exists(archiv + "img\\" + Geraet + "_blot1.bmp"));
                // Afterwards the processed twin exists and the source XML is gone from the import
                // folder.
                Assert.True(File.Exists(aus + "HostOut20240102-090000_processed.xml"));
                Assert.False(File.Exists(aus + "HostOut20240102-090000.xml"));
                Assert.Equal(aus, Bio_Frame.rkDalnerel.GetValue("DAS_Import_Dir"));
            }
            finally { Programm.Beenden(frame); }
        }

        [Fact]
        public void DAS48_Expert_holt_Blotfotos_aus_dem_gewaehlten_Ordner()
        {
            Bio_Frame frame = Programm.Starten();
            try
            {
                // the XML names the photo where the instrument keeps it; here it lies in another folder
                string fotos = Path.Combine(Programm.Ordner, "fotos"), xml = Path.Combine(Programm.Ordner, "HostOut20240102-090000.xml");
                // The test never writes this path; the assertion after the import expects the
                // photo to exist there.
                string apex = Path.Combine(Programm.Ordner, "apex-pc", "img", "blot1.bmp");
                Directory.CreateDirectory(fotos);
                Blot(Path.Combine(fotos, "blot1.bmp"));
                HostOut(xml, apex);
                DASExpertDialog.XOutFilename = xml;
                DASExpertDialog.imageDirectory = fotos;
                // With changeFilename false the XML must keep its name, which the last assertion
                // checks.
                DASExpertDialog.changeFilename = false;

                using (new Dialoge { Antwort = DialogResult.OK })
                    Programm.Klick(frame, "mnFileDAS48Expert_Click");

                PruefeDatensaetze();
                Assert.True(File.Exists(apex));
                Assert.True(File.Exists(xml));                 // not marked as processed
            }
            finally { Programm.Beenden(frame); }
        }

        [Fact]
        public void Alte_DAS_Menues_importieren_wie_DAS48()
        {
            Bio_Frame frame = Programm.Starten();
            try
            {
                string blot, aus = Ausgabe(out blot);
                HostOut(aus + "HostOut20240102-090000.xml", blot);
                Bio_Frame.rkDalnerel.SetValue("DAS_Import_Dir", aus);
                using (new Dialoge())
                    Programm.Klick(frame, "Menu_Datei_Import_DAS_Click");
                PruefeDatensaetze();
                Assert.True(File.Exists(aus + "HostOut20240102-090000_processed.xml"));

                HostOut(aus + "HostOut20240104-090000.xml", blot);
                // The expert path gets an empty imageDirectory and changeFilename true, and the
                // test expects the processed twin to be created.
                DASExpertDialog.XOutFilename = aus + "HostOut20240104-090000.xml";
                DASExpertDialog.imageDirectory = string.Empty;
                DASExpertDialog.changeFilename = true;
                using (new Dialoge { Antwort = DialogResult.OK })
                    Programm.Klick(frame, "Menu_Datei_Import_DAS_Expert_Click");
                PruefeDatensaetze();
                Assert.True(File.Exists(aus + "HostOut20240104-090000_processed.xml"));
            }
            finally { Programm.Beenden(frame); }
        }

        [Fact]
        public void HostOut_ohne_Patienten_importiert_nichts()
        {
            Bio_Frame frame = Programm.Starten();
            try
            {
                string xml = Path.Combine(Programm.Ordner, "HostOut20240102-090000.xml");
                // blot is null here, which is fine because it is unused when mitPatient is false.
                HostOut(xml, null, false);
                DASExpertDialog.XOutFilename = xml;
                DASExpertDialog.imageDirectory = string.Empty;
                DASExpertDialog.changeFilename = true;

                using (Dialoge d = new Dialoge { Antwort = DialogResult.OK })
                {
                    Programm.Klick(frame, "mnFileDAS48Expert_Click");
                    // None of the texts collected in d.Texte during the click may contain
                    // "unable".
                    Assert.DoesNotContain(d.Texte, t => t.Contains("unable"));
                }
                // result 0: ImportDAS48 does not run, the file stays unprocessed and the wait view is gone
                Assert.Equal(0, Bio_Frame.Data_Set.GetTotalRecords());
                Assert.True(File.Exists(xml));
                Assert.False(Bio_Frame.m_ScanWaitsicht);
            }
            finally { Programm.Beenden(frame); }
        }

        [Fact]
        public void Open_Archive_zeigt_den_Archivordner_im_Dateimanager()
        {
            Bio_Frame frame = Programm.Starten();
            string pfad = Environment.GetEnvironmentVariable("PATH");
            try
            {
                Directory.CreateDirectory(Bio_Frame.Ini.FileRoot + "Archive\\HostOut20240102-090000");
                // a script ahead of the file manager stand-in on PATH hands on to it and keeps its listing
                string standin = pfad.Split(':').Select(o => Path.Combine(o, "explorer.exe")).First(File.Exists);
                string bin = Path.Combine(Programm.Ordner, "bin"), liste = Path.Combine(Programm.Ordner, "liste.txt");
                Directory.CreateDirectory(bin);
                // Output goes to a .tmp file that is renamed afterwards, so the listing appears
                // complete at once and the poll below never reads half a file.
                File.WriteAllText(bin + "/explorer.exe", "#!/bin/sh\n'" + standin + "' \"$@\" > '" + liste + ".tmp'; mv '" + liste + ".tmp' '" + liste + "'\n");
                // The script needs the execute bit before it can run from PATH.
                Process.Start("chmod", "+x " + bin + "/explorer.exe").WaitForExit();
                // bin comes first, so this script is found before any other explorer.exe.
                Environment.SetEnvironmentVariable("PATH", bin + ":" + pfad);

                Programm.Klick(frame, "mnFileOpenArchive_Click");

                // Polls up to 100 times at 100 ms, about 10 s in all, for the listing.
                for (int i = 0; i < 100 && !File.Exists(liste); i++) System.Threading.Thread.Sleep(100);
                // The listing must name exactly the archive folder created above.
                Assert.Equal("HostOut20240102-090000", File.ReadAllText(liste).Trim());
            }
            finally
            {
                // PATH is restored before shutdown even when an assertion failed, so later tests
                // see the original value.
                Environment.SetEnvironmentVariable("PATH", pfad);
                Programm.Beenden(frame);
            }
        }
    }
}
