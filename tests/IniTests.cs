/*
 * Each test reads the shipped Dalnerel.ini through its own Bio_Ini, which Laden builds on a fresh
 * copy of the file. The tests check the texts, kits and calibration that Initialize reads, the
 * logarithmic interpolation in KorrGrau2Uwert, and how Init_BISColor splits a colour into
 * channels. A last test checks that a second Initialize restores kit 21 and takes the language
 * stored in the registry. Registry values live in the real rkDalnerel key, so a test removes every
 * value it sets.
 */
using System;
using System.Drawing;
using System.IO;
using Xunit;

namespace Dalnerel.Tests
{
    public class IniTests
    {
        // Bio_Ini as Bio_Frame_Load uses it: ProgramRoot set, then Initialize() reads the shipped settings file.
        static Bio_Ini Laden()
        {
            // A GUID in "N" form makes the folder unique for each call, so no two tests ever share
            // an ini copy.
            string ordner = Path.Combine(Path.GetTempPath(), "dalnerel-ini-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ordner);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Dalnerel.ini"), Path.Combine(ordner, "Dalnerel.ini"));
            Bio_Ini ini = new Bio_Ini();
            ini.ProgramRoot = ordner + "\\";
            // The false argument stops DeleteValue from throwing when no spacing is stored yet.
            ini.rkDalnerel.DeleteValue("Streifenabstand", false);   // the spacing a scan tuned goes before the file's
            ini.Initialize();
            return ini;
        }

        [Fact]
        public void Initialize_liest_Texte_Kits_und_Kalibration_der_Datei()
        {
            Bio_Ini ini = Laden();
            Assert.Equal("&File", ini.m_Kommtext[0]);
            Assert.Equal("Panel ID {0} (corrected by hand)", ini.m_Meldungen[28]);
            Assert.Equal(33, ini.m_Kits[0].Streifenzahl);
            Assert.Equal("INH33", ini.m_Kits[0].DAS_short);
            Assert.False(string.IsNullOrEmpty(ini.m_Kits[0].Allergen[1]));
            // Index 100 must not throw: m_Kits holds at least 101 entries, and unused entries
            // carry an empty DAS_short.
            Assert.Equal(string.Empty, ini.m_Kits[100].DAS_short);
            Assert.Equal(new[] { 200, 160, 120, 80, 50, 20 }, ini.m_Gsoll);
            Assert.Equal(3, ini.m_FToleranz);
            // 30.1875 can only come from the file because Laden removed any Streifenabstand stored
            // in the registry.
            Assert.Equal(30.1875f, ini.StreifenAbstand);
            Assert.True(Directory.Exists(ini.FileRoot + "Exports"));
        }

        [Fact]
        public void KorrGrau2Uwert_interpoliert_logarithmisch_je_Kurve()
        {
            Bio_Ini ini = Laden();
            // on the points of the curve
            Assert.Equal(8.0, ini.KorrGrau2Uwert(120f, false), 6);
            // The second argument selects the other curve, so the same grey value of 120 gives 6.5
            // instead of 8.0.
            Assert.Equal(6.5, ini.KorrGrau2Uwert(120f, true), 6);
            // halfway between 80 (1.6) and 120 (8.0): the geometric mean
            Assert.Equal(Math.Sqrt(1.6 * 8.0), ini.KorrGrau2Uwert(100f, false), 6);
            // beyond the last point the last segment goes on rising
            Assert.True(ini.KorrGrau2Uwert(230f, false) > 70.0);
            // A grey value of 10 lies below the curve's points, and its value must still keep
            // falling, here under 0.10.
            Assert.True(ini.KorrGrau2Uwert(10f, false) < 0.10);
        }

        [Fact]
        public void Init_BISColor_zerlegt_Kanaele_und_dominante_Farbe()
        {
            Bio_Ini ini = Laden();
            BISColor c = new BISColor { cc = Color.FromArgb(200, 50, 40) };
            ini.Init_BISColor(ref c);
            Assert.Equal(200, c.high); Assert.Equal(50, c.middle); Assert.Equal(40, c.low);
            // (middle − low) / (high − low) = (50 − 40) / (200 − 40) = 10/160.
            Assert.Equal(10.0 / 160.0, c.q, 6);
            Assert.Equal(3, c.colordominant);            // red alone highest
            c.cc = Color.FromArgb(220, 210, 30);
            ini.Init_BISColor(ref c);
            Assert.Equal(8, c.colordominant);            // blue alone lowest
            c.cc = Color.FromArgb(90, 90, 90);
            ini.Init_BISColor(ref c);
            // All three channels are equal, so no channel dominates and the code is 0.
            Assert.Equal(0, c.colordominant);
        }

        [Fact]
        public void Initialize_wiederholt_stellt_Kit21_wieder_her_und_nimmt_die_gewaehlte_Sprache()
        {
            Bio_Ini ini = Laden();
            string name21 = ini.m_Kits[21].Bezeichnung;
            string band = ini.m_Kits[21].Allergen[10];
            // Kit 21 now takes kit 26's bands, as the next line checks, so Initialize has a
            // changed kit to restore.
            ini.SetKit21AsSystemCheck();
            Assert.Equal(ini.m_Kits[26].Allergen[10], ini.m_Kits[21].Allergen[10]);
            ini.rkDalnerel.SetValue("Sprache", "EUR");
            // The finally removes Sprache even when an assert fails, so later tests and runs read
            // the default language.
            try
            {
                // The second Initialize on the same instance must rebuild kit 21 from the file
                // instead of keeping the system-check copy.
                ini.Initialize();
                Assert.Equal("EUR", ini.m_Sprache);
                Assert.Equal(name21, ini.m_Kits[21].Bezeichnung);
                Assert.Equal(band, ini.m_Kits[21].Allergen[10]);
            }
            finally { ini.rkDalnerel.DeleteValue("Sprache", false); }
        }
    }
}
