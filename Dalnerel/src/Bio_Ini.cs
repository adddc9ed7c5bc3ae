/*
 * Loads the settings file into lookup tables and then copies what the rest of the program needs
 * into public fields: paths, switches, the texts of the chosen language, 180 kits, calibration
 * curves, strip geometry, quality limits, scanner and DAS tables, and colour references. LeseDatei
 * parses the file in two passes. The first pass takes the language-independent sections and the
 * language list; the second feeds the language sections into the Sprachbloecke. Initialize then
 * reads each value through Wert, or through RegWert where a stored setting may replace it. The
 * constructor must run before anything else, ProgramRoot must be set before Initialize, and the
 * check methods depend on the tables and fields that Initialize fills.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using Microsoft.Win32;

namespace Dalnerel
{
//    Klasse Bio_Ini
//------------------------------
    /// <summary>
    /// Parameterdatei des Programms: Pfade, Sprachtexte, Kits mit ihren Allergenen,
    /// Kalibrationskurven, Streifengeometrie, Qualitätsgrenzen, Scanner- und DAS-Tabellen und
    /// Farbreferenzen. Gelesen wird die Datei Dalnerel.ini neben dem Programm (ProgramRoot), eine
    /// UTF-8-Textdatei aus Abschnitten "[Name]" mit Zeilen "Schlüssel=Wert"; Zeilen mit ';' am
    /// Anfang sind Kommentare. Der Wert gilt wörtlich ab dem '=' bis zum Zeilenende.
    /// Werte, die das Programm selbst in die Registry schreibt (HKCU\Software\RegSubkey\Dalnerel),
    /// werden dort gelesen und gehen dem Dateiwert vor.
    /// </summary>
    public class Bio_Ini
    {
        private const string IniDatei = "Dalnerel.ini";
        /// <summary>
        /// Kit numbers run 0..179. Initialize builds exactly this many kits, LeseKit rejects kit
        /// sections outside the range, and GetColorForTest and GetDasShort treat anything outside
        /// it as "no kit".
        /// </summary>
        private const int KitAnzahl = 180;

        //------------------- Pfade, Registry, Schalter -------------------
        public string ProgramRoot = string.Empty;   // Programmverzeichnis mit dem Trenner des Systems am Ende, setzt Bio_Frame
        public string FileRoot;                     // Datenverzeichnis mit '\' am Ende
        public string TempRoot;                     // Verzeichnis der Scan-Zwischendateien mit '\' am Ende
        public string RegSubkey;
        /// <summary>
        /// Opened once in the constructor and kept open. All later registry reads and writes, such
        /// as Streifenabstand, go through this key.
        /// </summary>
        public RegistryKey rkDalnerel;
        public string m_DefaultExtension;           // "xml" oder "bio"
        public bool Version_Vet;
        public bool m_Testversion;
        public string m_Sprache;                    // 3-stelliges Sprachkürzel, z.B. "en-"
        public bool m_StoreBitmaps;
        public bool m_UseZaldeVioFilenames;
        public bool ASCII2Uni;
        public char[] m_Ascii2Uni;
        public string m_Arzt;
        public string[] m_Adresse;
        public string m_AdrGrafik;
        public string m_LogoFile;
        public Font m_Font;
        public Brush m_Brush;

        //------------------- Sprachtexte -------------------
        public string[] m_Kommtext;
        public string[] m_Formtext;
        public string[] m_Printtext;
        public string[] m_Meldungen;
        public string[] m_MsgBoxText;
        public string[] m_MsgBoxCaption;
        public string[] m_Listtext;
        public string[] m_Qualtext;
        public string[] m_Kalibtext;
        public string[] m_Erklaertext;
        public string[] m_ErklaertextAutoimmun;
        public string[] m_ErklaertextInfectology;
        public string[] m_KommentartextInfectology;
        public MixTexts m_mixTexts;

        //------------------- Kits und Kalibration -------------------
        public Kit[] m_Kits;
        public int[] m_Gsoll;                       // Soll-Grauwerte der 6 Standards, fallend
        public int[] m_Gsoll_Autoimmun;
        public int m_FToleranz;                     // Toleranz der Steigungen in %
        public double[] m_KalibUntergrenze;         // Sollbereich je Streifen des Kalibrierkits [kU/l]
        public double[] m_KalibObergrenze;

        //------------------- Streifengeometrie, Qualität, Scanner -------------------
        public float StreifenAbstand { get; private set; }
        public int StreifenBreite;
        public int qualityLimitVeryGood;
        public int qualityLimitGood;
        public int qualityLimitFair;
        public ScannerDescription[] KnownScannersList;
        public double OCRScannerCorrection;         // -1: keine Vorgabe

        //------------------- DAS je Seriennummer (0..499) -------------------
        public int[] DAS_Snr_dpi;                   // dpi*1000 + Streifenabstand in Zehntel
        public int[] DAS_Snr_48gain;
        public double[] DAS_Snr_48k;
        public double[] DAS_Snr_48f;

        //------------------- Farbreferenzen -------------------
        public BISColor BIS_orange;
        public BISColor Scan_RGB_col, Scan_RBG_col, Scan_GRB_col, Scan_GBR_col, Scan_BRG_col, Scan_BGR_col;
        public BISColor Scan_Rgb_col, Scan_Grb_col, Scan_Brg_col, Scan_gbR_col, Scan_rbG_col, Scan_rgB_col;
        public BISColor DAS_RGB_col, DAS_RBG_col, DAS_GRB_col, DAS_GBR_col, DAS_BRG_col, DAS_BGR_col;
        public BISColor DAS_Rgb_col, DAS_Grb_col, DAS_Brg_col, DAS_gbR_col, DAS_rbG_col, DAS_rgB_col;

        //------------------- Eingelesener Dateiinhalt -------------------
        private Bio_Ini_Sprachbloecke sprachbloecke;
        /// <summary>
        /// Holds strip count and strip start per kit number from [Kits], keyed by the normalised
        /// number text ("07" becomes "7").
        /// </summary>
        private Bio_Ini_AllgemeinBlock allgemeinBlock;
        // Sprachunabhängige Abschnitte: Abschnitt -> Schlüssel -> Wert
        private Dictionary<string, Dictionary<string, string>> werte;
        // Texte der IgA-total-Legende: "Sprache|Kit|Index" -> Text
        private Dictionary<string, string> tigaTexte;
        // Was beim Einlesen übergangen wurde, für SimpleCheckIni
        private List<string> hinweise;
        /// <summary>
        /// Keeps the file value so that ResetStreifenAbstand can go back to it after a registry
        /// value has replaced StreifenAbstand.
        /// </summary>
        private float streifenAbstandVorgabe;
        /// <summary>
        /// Grey/U support points filled by Kurve in Initialize and read by KorrGrau2Uwert. The grey
        /// and U arrays of one curve always have the same length.
        /// </summary>
        private double[] kurveGrau, kurveU, kurveGrauAutoimmun, kurveUAutoimmun;

        // Vom Programm gelesene Textindizes je Textart (für die Prüfungen)
        private static readonly int[] KommtextIndizes = Indizes("0-6,8,9,12,14-22,24-34,36,40-42");
        private static readonly int[] FormtextIndizes = Indizes("0-9,12-23");
        private static readonly int[] ListtextIndizes = Indizes("0-9");
        private static readonly int[] QualtextIndizes = Indizes("0-3");
        private static readonly int[] PrinttextIndizes = Indizes("0-7,30-38");
        private static readonly int[] ErklaertextIndizes = Indizes("0-6");
        private static readonly int[] ErklaertextAutoimmunIndizes = Indizes("0-4");
        private static readonly int[] ErklaertextInfectologyIndizes = Indizes("0-2");
        private static readonly int[] KommentartextInfectologyIndizes = Indizes("0-2");
        private static readonly int[] KalibtextIndizes = Indizes("0-3");
        private static readonly int[] MeldungenIndizes = Indizes("6,11-39");
        private static readonly int[] MsgBoxIndizes = Indizes("4,16,17,19");
        /// <summary>
        /// TIGA8..TIGA18 keys of a kit section. Indices 16..18 are additionally checked to be
        /// invariant numbers.
        /// </summary>
        private static readonly int[] TigaIndizes = Indizes("8-18");

        // Textarten der Sprachabschnitte "[Kürzel.Textart]"
        private static readonly string[] Textarten = { "Kommandos", "Formular", "Liste", "Qualitaet", "Druck", "Erklaerung",
            "ErklaerungAutoimmun", "ErklaerungInfektiologie", "KommentarInfektiologie", "Kalibration", "Mix", "Ascii2Uni",
            "Meldungen", "MsgBox" };

        /// <summary>
        /// Läuft im statischen Initialisierer von Bio_Frame, also bevor ProgramRoot gesetzt ist.
        /// Danach sind RegSubkey, rkDalnerel, Version_Vet (bis Initialize: nein) und 180 leere Kits
        /// verfügbar.
        /// </summary>
        public Bio_Ini()
        {
            // This subkey name is part of the registry path for every value that RegWert reads and
            // the program writes back.
            RegSubkey = "Dalnerel Image Software Version 4";
            // CreateSubKey opens the key if it exists and creates it otherwise, so a first start
            // finds an empty key rather than none.
            rkDalnerel = Registry.CurrentUser.CreateSubKey("Software\\" + RegSubkey + "\\Dalnerel");
            Version_Vet = false;
            // Placeholder kits, so that code reading m_Kits before Initialize finds empty strings
            // and not nulls. Initialize replaces the whole array.
            m_Kits = new Kit[KitAnzahl];
            for (int k = 0; k < KitAnzahl; k++) m_Kits[k] = LeeresKit(k);
        }

        /// <summary>
        /// Das Verzeichnis für den DAS-Import, wie es der Import zuletzt in der Registry abgelegt
        /// hat, sonst der Wert der Datei.
        /// </summary>
        public string DAS_Import_Dir
        {
            get
            {
                // A stored directory wins only if it is non-empty. Before Initialize, Wert returns
                // null and the result falls back to ProgramRoot via Pfad.
                string d = RegWert("DAS_Import_Dir");
                if (string.IsNullOrEmpty(d)) d = Pfad(Wert("Allgemein", "DAS_Import_Dir"));
                return d;
            }
        }

        /// <summary>
        /// Liest die Parameterdatei neu und füllt alle Werte. Wiederholbar: die Sprachblöcke werden
        /// jedes Mal neu angelegt, und ein mit SetKit21AsSystemCheck umgebautes Kit 21 ist danach
        /// wieder das der Datei.
        /// </summary>
        public void Initialize()
        {
            // Rebuilds every lookup table from scratch, so values removed from the file since the
            // last call disappear. File.ReadAllLines throws if the file is missing.
            LeseDatei(ProgramRoot + IniDatei);

            // Pfade; Verzeichnisse, in die das Programm schreibt, anlegen
            FileRoot = MitTrenner(Pfad(Wert("Allgemein", "FileRoot")));
            TempRoot = MitTrenner(Pfad(Wert("Allgemein", "TempRoot")));
            // CreateDirectory does nothing for folders that already exist, so repeated calls to
            // Initialize are harmless.
            Directory.CreateDirectory(FileRoot + "Datenbanken");
            Directory.CreateDirectory(FileRoot + "Bitmaps");
            Directory.CreateDirectory(FileRoot + "Exports");
            Directory.CreateDirectory(FileRoot + "Archive");
            Directory.CreateDirectory(TempRoot);

            // Schalter
            Version_Vet = JaNein(Wert("Allgemein", "Version_Vet"));
            // Only a registry value of exactly "ja" enables this. Unlike the other switches, it
            // has no file entry and is case-sensitive.
            m_Testversion = RegWert("Testversion") == "ja";
            m_StoreBitmaps = JaNein(Wert("Allgemein", "StoreBitmaps"));
            m_UseZaldeVioFilenames = JaNein(Wert("Allgemein", "UseZaldeVioFilenames"));
            ASCII2Uni = JaNein(Wert("Allgemein", "ASCII2Uni"));
            // The stored choice counts only if it is exactly "xml" or "bio". Any other stored
            // text, or none, falls back to the file value.
            m_DefaultExtension = RegWert("DefaultExtension");
            if (m_DefaultExtension != "xml" && m_DefaultExtension != "bio")
                m_DefaultExtension = Wert("Allgemein", "DefaultExtension");

            // Adresse, Arzt und Logo; die Einstellungen (Customize) gehen vor
            m_Arzt = RegWert("Arzt") ?? Wert("Allgemein", "Arzt");
            // Eight address lines, Adresse0..Adresse7, each taken from the registry or the file
            // independently. The ?? operator falls back only on null, so an empty string stored in
            // the registry overrides the file value.
            m_Adresse = new string[8];
            for (int i = 0; i < 8; i++)
                m_Adresse[i] = RegWert("Adresse" + i) ?? Wert("Allgemein", "Adresse" + i);
            m_AdrGrafik = RegWert("AdrGrafik") ?? Wert("Allgemein", "AdrGrafik");
            // An empty graphic name stays empty instead of becoming ProgramRoot, so callers can
            // test for "no graphic". LogoFile on the next line always goes through Pfad and
            // becomes ProgramRoot when missing.
            if (!string.IsNullOrEmpty(m_AdrGrafik)) m_AdrGrafik = Pfad(m_AdrGrafik);
            m_LogoFile = Pfad(RegWert("LogoFile") ?? Wert("Allgemein", "LogoFile"));

            // The size comes through Zahl, so a missing or non-invariant value such as "10,5"
            // reads as 0.
            m_Font = new Font(Wert("Allgemein", "Schrift"), (float)Zahl(Wert("Allgemein", "Schriftgroesse")));
            m_Brush = new SolidBrush(Farbe(Wert("Allgemein", "Schriftfarbe")));

            // Sprache: die gewählte (Customize), sonst die der Datei
            m_Sprache = RegWert("Sprache");
            // A stored language counts only if the file still lists it in [Sprachen]. Otherwise
            // the file default from [Allgemein] is used.
            if (m_Sprache == null || !sprachbloecke.GetAllLanguages().Contains(m_Sprache))
                m_Sprache = Wert("Allgemein", "Sprache");
            Bio_Ini_Sprachblock block = sprachbloecke.GetSprachblock(m_Sprache);

            // Each Textfeld call gives a fixed-length array, so callers can index up to the length
            // minus one without bounds checks. Texts missing from the file are empty strings.
            m_Kommtext = Textfeld(block.GetCommands(), "", 43);
            m_Formtext = Textfeld(block.GetFormTexts(), "", 24);
            m_Listtext = Textfeld(block.GetListTexts(), "", 10);
            m_Qualtext = Textfeld(block.GetQualTexts(), "", 4);
            m_Printtext = Textfeld(block.GetPrintTexts(), "", 39);
            m_Erklaertext = Textfeld(block.GetErklaerTexts(), "", 7);
            m_ErklaertextAutoimmun = Textfeld(block.GetErklaerTextsAutoImmun(), "", 5);
            m_ErklaertextInfectology = Textfeld(block.GetErklaerTextsInfectology(), "", 3);
            m_KommentartextInfectology = Textfeld(block.GetKommentarTextsInfectology(), "", 3);
            m_Kalibtext = Textfeld(block.GetKalibTexts(), "", 4);
            m_Meldungen = Textfeld(block.GetMeldungen(), "", 40);
            // Text and caption share one dictionary and differ only by key prefix: "Text4" goes to
            // m_MsgBoxText[4], "Caption4" to m_MsgBoxCaption[4].
            m_MsgBoxText = Textfeld(block.GetMsgBoxTexte(), "Text", 20);
            m_MsgBoxCaption = Textfeld(block.GetMsgBoxTexte(), "Caption", 20);

            // A new MixTexts on every call, so mix texts of a previously chosen language do not
            // remain.
            m_mixTexts = new MixTexts();
            foreach (KeyValuePair<string, string> mix in block.GetMixTexts())
                m_mixTexts.Add(mix.Key, mix.Value);

            // Zeichentabelle für alte Datendateien: ohne Eintrag bleibt das Zeichen, wie es ist
            m_Ascii2Uni = new char[256];
            // Starts as the identity mapping 0..255, so bytes without an entry in [xx-.Ascii2Uni]
            // map to themselves.
            for (int i = 0; i < 256; i++) m_Ascii2Uni[i] = (char)i;
            foreach (KeyValuePair<string, char> zeichen in block.GetAscii2UniCharacters())
            {
                // Keys must be plain decimal numbers: "196" maps byte 196, while "0xC4", "-1" or
                // "300" are skipped.
                int i = Index(zeichen.Key, "");
                if (i >= 0 && i < 256) m_Ascii2Uni[i] = zeichen.Value;
            }

            // Kits der gewählten Sprache, ergänzt um Streifenzahl und -start
            m_Kits = new Kit[KitAnzahl];
            // Rebuilds all 180 kits, which also undoes SetKit21AsSystemCheck. A kit the chosen
            // language does not define stays an empty placeholder.
            for (int k = 0; k < KitAnzahl; k++)
            {
                string token = k.ToString(CultureInfo.InvariantCulture);
                Kit kit = block.GetKit(token) ?? LeeresKit(k);
                int zahl;
                // Strip count and start come from the language-independent [Kits] section, so
                // every language shares them. Kits not listed there keep the values they already
                // carry.
                if (allgemeinBlock.GetAllKitStreifen().TryGetValue(token, out zahl)) kit.Streifenzahl = zahl;
                if (allgemeinBlock.GetAllKitStreifenStart().TryGetValue(token, out zahl)) kit.StreifenStart = zahl;
                // Callers such as GetDasShort can then concatenate the short names without null
                // checks.
                if (kit.DAS_short == null) kit.DAS_short = string.Empty;
                if (kit.DAS_short2 == null) kit.DAS_short2 = string.Empty;
                foreach (KeyValuePair<string, string> allergen in kit.AllergeneNeu)
                {
                    // Allergen keys are strip numbers. A key that is not a number, or that lies
                    // beyond the kit's Allergen array, is dropped without a notice.
                    int j = Index(allergen.Key, "");
                    if (j >= 0 && j < kit.Allergen.Length) kit.Allergen[j] = allergen.Value;
                }
                // Longest allergen name with the "#tiga#" marker removed. Example: "IgA
                // total#tiga#" counts as 9 characters.
                kit.MaxAllergenChars = 0;
                for (int j = 0; j < kit.Allergen.Length; j++)
                {
                    if (kit.Allergen[j] == null) kit.Allergen[j] = string.Empty;
                    kit.MaxAllergenChars = Math.Max(kit.MaxAllergenChars, kit.Allergen[j].Replace("#tiga#", "").Length);
                }
                m_Kits[k] = kit;
            }

            // Kalibration
            m_Gsoll = Ganzzahlen(Wert("Kalibration", "Gsoll"), 6);
            // Zahlen pads to six values with 0, so a short list still yields six entries.
            // SimpleCheckIni then reports the zeros because the values no longer fall.
            m_Gsoll_Autoimmun = Ganzzahlen(Wert("Kalibration", "Gsoll_Autoimmun"), 6);
            m_FToleranz = (int)Zahl(Wert("Kalibration", "FToleranz"));
            // The normal and the autoimmun/infectology curves are kept separately. KorrGrau2Uwert
            // picks one by its flag.
            Kurve(Wert("Kalibration", "Kurve"), out kurveGrau, out kurveU);
            Kurve(Wert("Kalibration", "Kurve_Autoimmun"), out kurveGrauAutoimmun, out kurveUAutoimmun);
            // At least 33 limits each (one per strip of the calibration kit). Missing entries
            // become 0.
            m_KalibUntergrenze = Zahlen(Wert("Kalibration", "KalibUntergrenze"), 33);
            m_KalibObergrenze = Zahlen(Wert("Kalibration", "KalibObergrenze"), 33);

            // Streifengeometrie; der nachgeführte Abstand steht in der Registry
            streifenAbstandVorgabe = (float)Zahl(Wert("Streifen", "StreifenAbstand"));
            // Start from the file value, then let a registry value written by SetStreifenAbstand
            // replace it.
            StreifenAbstand = streifenAbstandVorgabe;
            double abstand;
            // The stored text is parsed with the invariant culture to match how SetStreifenAbstand
            // writes it. A missing or unreadable value leaves the file value in place.
            if (double.TryParse(RegWert("Streifenabstand"), NumberStyles.Float, CultureInfo.InvariantCulture, out abstand))
                StreifenAbstand = (float)abstand;
            StreifenBreite = (int)Zahl(Wert("Streifen", "StreifenBreite"));

            // Qualität
            qualityLimitVeryGood = (int)Zahl(Wert("Qualitaet", "SehrGut"));
            qualityLimitGood = (int)Zahl(Wert("Qualitaet", "Gut"));
            qualityLimitFair = (int)Zahl(Wert("Qualitaet", "Ausreichend"));

            // Scanner: Schlüssel 0..n = "Hersteller;Typ;OCR-Korrektur"
            OCRScannerCorrection = Zahl(Wert("Scanner", "OCRScannerCorrection"));
            // The key OCRScannerCorrection in the same section is not a number, so Liste skips it.
            // Only the numbered entries become scanners.
            List<string> scanner = Liste("Scanner");
            KnownScannersList = new ScannerDescription[scanner.Count];
            for (int i = 0; i < scanner.Count; i++)
            {
                // A gap in the numbering leaves its slot unfilled. SimpleCheckIni reports such
                // gaps from index 1 on.
                if (scanner[i] == null) continue;
                string[] teile = scanner[i].Split(';');
                KnownScannersList[i].Manufacturer = teile[0].Trim();
                KnownScannersList[i].Type = teile.Length > 1 ? teile[1].Trim() : string.Empty;
                // Without a third field the correction is 1.0, and a field that is not an
                // invariant number gives 0.0 through Zahl.
                KnownScannersList[i].OCRCorrection = teile.Length > 2 ? Zahl(teile[2]) : 1.0;
            }

            // DAS: "Standard" gilt für alle Seriennummern, Schlüssel 0..499 für einzelne;
            // Wert = "dpi*1000+Abstand*10;Verstärkung;k;f"
            DAS_Snr_dpi = new int[500];
            DAS_Snr_48gain = new int[500];
            DAS_Snr_48k = new double[500];
            DAS_Snr_48f = new double[500];
            // Fill every serial number with the Standard line first, so individual keys below only
            // need to list the exceptions.
            for (int snr = 0; snr < 500; snr++) SetzeDAS(snr, Wert("DAS", "Standard"));
            foreach (KeyValuePair<string, string> das in Abschnitt("DAS"))
            {
                // The key Standard is not a number and gives -1, so it is skipped here. Serial
                // numbers 500 and above are ignored.
                int snr = Index(das.Key, "");
                if (snr >= 0 && snr < 500) SetzeDAS(snr, das.Value);
            }

            // Farbreferenzen
            BIS_orange = BISFarbe(Wert("Farben", "BIS_orange"));
            // Scan colours go through ResetScanColors so that the same file values can be restored
            // later. The DAS colours are only set here.
            ResetScanColors();
            // BISFarbe also classifies each colour via Init_BISColor, so the references carry
            // high, low, q and colordominant ready for comparison.
            DAS_RGB_col = BISFarbe(Wert("Farben", "DAS_RGB")); DAS_RBG_col = BISFarbe(Wert("Farben", "DAS_RBG"));
            DAS_GRB_col = BISFarbe(Wert("Farben", "DAS_GRB")); DAS_GBR_col = BISFarbe(Wert("Farben", "DAS_GBR"));
            DAS_BRG_col = BISFarbe(Wert("Farben", "DAS_BRG")); DAS_BGR_col = BISFarbe(Wert("Farben", "DAS_BGR"));
            DAS_Rgb_col = BISFarbe(Wert("Farben", "DAS_Rgb")); DAS_Grb_col = BISFarbe(Wert("Farben", "DAS_Grb"));
            DAS_Brg_col = BISFarbe(Wert("Farben", "DAS_Brg")); DAS_gbR_col = BISFarbe(Wert("Farben", "DAS_gbR"));
            DAS_rbG_col = BISFarbe(Wert("Farben", "DAS_rbG")); DAS_rgB_col = BISFarbe(Wert("Farben", "DAS_rgB"));
        }

        //=================== Methoden für die Aufrufer ====================

        /// <summary>
        /// Rechnet einen korrigierten Grauwert (Skala der Soll-Grauwerte m_Gsoll) über die
        /// Kalibrationskurve der Datei in kU/l um: logarithmisch-lineare Interpolation zwischen den
        /// Stützpunkten, außerhalb Verlängerung des ersten bzw. letzten Abschnitts.
        /// </summary>
        public double KorrGrau2Uwert(float grau, bool autoimmunOrInfectology)
        {
            // Both arrays of a curve are needed: at least two points, rising grey values and
            // positive U values, as PruefeKurve checks. Log of 0 or equal neighbouring grey values
            // would give an unusable result.
            double[] g = autoimmunOrInfectology ? kurveGrauAutoimmun : kurveGrau;
            double[] u = autoimmunOrInfectology ? kurveUAutoimmun : kurveU;
            // Find the segment: i stops at the first point whose grey value is not below grau, or
            // at the last point. For grau below the first point i stays 1, and for grau above the
            // last point i is the last index, so both ends extrapolate.
            int i = 1;
            while (i < g.Length - 1 && grau > g[i]) i++;
            // anteil is 0..1 inside the segment, negative below the first point and above 1 past
            // the last.
            double anteil = (grau - g[i - 1]) / (g[i] - g[i - 1]);
            // Interpolates the logarithm of U, which equals u[i-1]·(u[i]/u[i-1])^anteil. Example:
            // grey 10,50,90 with U 0.35,3.5,100 and grau 30 gives i=1, anteil 0.5, so 0.35·√10 ≈
            // 1.11. With grau 5, anteil is -0.125, giving about 0.26.
            return Math.Exp(Math.Log(u[i - 1]) + anteil * (Math.Log(u[i]) - Math.Log(u[i - 1])));
        }

        /// <summary>
        /// Zerlegt die Farbe c.cc: high/middle/low sind der größte, mittlere und kleinste Kanal,
        /// q = (middle-low)/(high-low). colordominant: liegt die Mitte näher am kleinsten Wert
        /// (q kleiner 0.5), ist ein Kanal allein am größten: 3 = R, 4 = G, 5 = B; sonst ist ein
        /// Kanal allein am kleinsten: 6 = R, 7 = G, 8 = B. Grau (high = low) gibt 0.
        /// </summary>
        public void Init_BISColor(ref BISColor c)
        {
            // Only the RGB channels of cc are read. Alpha has no effect on the classification.
            int r = c.cc.R, g = c.cc.G, b = c.cc.B;
            c.high = Math.Max(r, Math.Max(g, b));
            c.low = Math.Min(r, Math.Min(g, b));
            // The middle channel is the sum minus the extremes, which also works when two channels
            // are equal.
            c.middle = r + g + b - c.high - c.low;
            // With all three channels equal, q would divide by zero, so grey is classified as 0
            // before that.
            if (c.high == c.low)
            {
                c.q = 0.0;
                c.colordominant = 0;
                return;
            }
            // Example: (200,100,50) gives high 200, low 50, middle 100 and q = 50/150 ≈ 0.33, so
            // colordominant 3 (R alone largest). (200,180,50) gives q ≈ 0.87, so 8 (B alone
            // smallest).
            c.q = (double)(c.middle - c.low) / (c.high - c.low);
            // Ties are resolved in R, G, B order. (200,200,50) has q = 1 and gives 8, while
            // (200,50,50) has q = 0 and gives 3.
            if (c.q < 0.5)
                c.colordominant = (r == c.high) ? 3 : (g == c.high) ? 4 : 5;
            else
                c.colordominant = (r == c.low) ? 6 : (g == c.low) ? 7 : 8;
        }

        /// <summary>
        /// Farbe eines Kits (Hintergrund von Testfeld und Listenzeile); weiß ohne Kit oder Farbe.
        /// </summary>
        public Color GetColorForTest(int kit)
        {
            // Farbe holds a ToArgb value with full alpha, so any colour set from "R,G,B", even
            // black, is non-zero. 0 only means no colour was given.
            if (kit < 0 || kit >= KitAnzahl || m_Kits[kit].Farbe == 0) return Color.White;
            return Color.FromArgb(m_Kits[kit].Farbe);
        }

        /// <summary>
        /// DAS-Kurzname eines Kits (Präfix der PDF-Dateinamen); leer ohne Kit.
        /// </summary>
        public string GetDasShort(int kit)
        {
            // Out-of-range kit numbers return empty text instead of throwing, the same as kits
            // without a short name.
            if (kit < 0 || kit >= KitAnzahl) return string.Empty;
            return m_Kits[kit].DAS_short;
        }

        /// <summary>
        /// Texte der IgA-total-Legende eines Kits in der gewählten Sprache: 8 Überschrift, 9..14
        /// Erklärungszeilen, 15 Beschreibung, 16..18 die Grenzen (Zahlen mit '.'); leer, wenn die
        /// Datei keinen Text hat.
        /// </summary>
        public string GetTotalIGATexts(int idx, int testKit)
        {
            string text;
            // The key matches the one LeseKit stores: the chosen language, the normalised kit
            // number and the digits after "TIGA". Example: "en-|42|16" for TIGA16 of kit 42. A key
            // written as "TIGA08" is stored as "08" and never found here.
            if (tigaTexte.TryGetValue(m_Sprache + "|" + testKit + "|" + idx, out text)) return text;
            return string.Empty;
        }

        /// <summary>
        /// Liest die ganze Zahl am Anfang des Textes (höchstens 6 Ziffern); 0, wenn keine da ist.
        /// </summary>
        public int Lese6Int(string text)
        {
            // Leading spaces are trimmed, and reading stops at the first non-digit or after six
            // digits. "  1234567" gives 123456, while "-5" or "abc" gives 0.
            int wert = 0;
            int stellen = 0;
            foreach (char c in text.Trim())
            {
                if (c < '0' || c > '9' || stellen == 6) break;
                wert = wert * 10 + (c - '0');
                stellen++;
            }
            return wert;
        }

        /// <summary>
        /// Übernimmt den nachgeführten Streifenabstand und merkt ihn in der Registry.
        /// </summary>
        public void SetStreifenAbstand(float abstand)
        {
            StreifenAbstand = abstand;
            // Stored with the "R" format and the invariant culture, so Initialize reads the same
            // float back regardless of the system's decimal separator.
            rkDalnerel.SetValue("Streifenabstand", abstand.ToString("R", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Setzt den Streifenabstand auf den Wert der Datei zurück.
        /// </summary>
        public void ResetStreifenAbstand()
        {
            StreifenAbstand = streifenAbstandVorgabe;
            // Removing the registry value, with no error if it is absent, makes the next
            // Initialize use the file value as well.
            rkDalnerel.DeleteValue("Streifenabstand", false);
        }

        /// <summary>
        /// Setzt die Farbreferenzen des Scanners auf die Werte der Datei zurück.
        /// </summary>
        public void ResetScanColors()
        {
            // Reads the same file keys as Initialize, so the references return to the values
            // loaded by the last Initialize.
            Scan_RGB_col = BISFarbe(Wert("Farben", "Scan_RGB")); Scan_RBG_col = BISFarbe(Wert("Farben", "Scan_RBG"));
            Scan_GRB_col = BISFarbe(Wert("Farben", "Scan_GRB")); Scan_GBR_col = BISFarbe(Wert("Farben", "Scan_GBR"));
            Scan_BRG_col = BISFarbe(Wert("Farben", "Scan_BRG")); Scan_BGR_col = BISFarbe(Wert("Farben", "Scan_BGR"));
            Scan_Rgb_col = BISFarbe(Wert("Farben", "Scan_Rgb")); Scan_Grb_col = BISFarbe(Wert("Farben", "Scan_Grb"));
            Scan_Brg_col = BISFarbe(Wert("Farben", "Scan_Brg")); Scan_gbR_col = BISFarbe(Wert("Farben", "Scan_gbR"));
            Scan_rbG_col = BISFarbe(Wert("Farben", "Scan_rbG")); Scan_rgB_col = BISFarbe(Wert("Farben", "Scan_rgB"));
        }

        /// <summary>
        /// Systemcheck: Kit 21 bekommt den Aufbau des Kalibrierkits 26 (Streifen, Namen), damit
        /// jeder Streifen gegen die Sollbereiche der Kalibration angezeigt wird. Name, Kurznamen
        /// und Farbe bleiben die von Kit 21. Initialize stellt das Kit der Datei wieder her.
        /// </summary>
        public void SetKit21AsSystemCheck()
        {
            // Kit 26 must be the calibration kit as loaded by Initialize. Its strip count, start
            // and allergen names are copied.
            Kit quelle = m_Kits[26];
            // A new Kit object, so kit 26 and the previous kit 21 are not altered. Only slot 21 of
            // m_Kits is replaced.
            Kit kit = new Kit();
            kit.key = m_Kits[21].key;
            kit.Bezeichnung = m_Kits[21].Bezeichnung;
            kit.BezeichnungEnglisch = m_Kits[21].BezeichnungEnglisch;
            kit.DAS_short = m_Kits[21].DAS_short;
            kit.DAS_short2 = m_Kits[21].DAS_short2;
            kit.Farbe = m_Kits[21].Farbe;
            kit.Streifenzahl = quelle.Streifenzahl;
            kit.StreifenStart = quelle.StreifenStart;
            kit.MaxAllergenChars = quelle.MaxAllergenChars;
            // Copies the allergen name strings, not the array, so later changes to kit 26's array
            // do not reach kit 21.
            Array.Copy(quelle.Allergen, kit.Allergen, kit.Allergen.Length);
            m_Kits[21] = kit;
        }

        /// <summary>
        /// Einträge für die Sprachauswahl: voller Name, dann das 3-stellige Kürzel am Ende.
        /// </summary>
        public List<string> getAllLanguagesForMenu()
        {
            // Each entry ends with a space and the three-character abbreviation, for example
            // "English en-", so the code can be taken from the last three characters.
            List<string> eintraege = new List<string>();
            foreach (string sprache in sprachbloecke.GetAllLanguages())
                eintraege.Add(sprachbloecke.GetSprachblock(sprache).languageFull + " " + sprache);
            return eintraege;
        }

        /// <summary>
        /// Prüft eine Sprache der Datei auf fehlende Texte und Kitangaben.
        /// </summary>
        public void LanguageCheckIni(DebugInformation debugForm, string abbrev)
        {
            // The count comes from PruefeSprache. An abbreviation not defined in the file counts
            // as one problem.
            int fehler = PruefeSprache(debugForm, abbrev);
            debugForm.AddText(fehler == 0 ? "Language " + abbrev + ": no problems found." : "Language " + abbrev + ": " + fehler + " problem(s) found.");
        }

        /// <summary>
        /// Prüft die ganze Datei: übergangene Zeilen, fehlende Werte, Kalibration, Kits und alle
        /// Sprachen.
        /// </summary>
        public void SimpleCheckIni(DebugInformation debugForm)
        {
            int fehler = 0;
            // Needs a prior Initialize: hinweise, the curves, m_Gsoll and the scanner list are
            // read as Initialize left them.
            debugForm.AddText("Settings file: " + ProgramRoot + IniDatei);
            // Every line or section that LeseDatei passed over counts as one problem.
            foreach (string hinweis in hinweise)
            {
                debugForm.AddText(hinweis);
                fehler++;
            }

            // Section|Key pairs that must exist. Only their presence is checked here; empty values
            // pass.
            string[] pflicht = { "Allgemein|Sprache", "Allgemein|FileRoot", "Allgemein|TempRoot", "Allgemein|DAS_Import_Dir",
                "Allgemein|DefaultExtension", "Allgemein|Version_Vet", "Allgemein|StoreBitmaps", "Allgemein|UseZaldeVioFilenames",
                "Allgemein|ASCII2Uni", "Allgemein|Schrift", "Allgemein|Schriftgroesse", "Allgemein|Schriftfarbe", "Allgemein|LogoFile",
                "Kalibration|Gsoll", "Kalibration|Gsoll_Autoimmun", "Kalibration|FToleranz", "Kalibration|Kurve",
                "Kalibration|Kurve_Autoimmun", "Kalibration|KalibUntergrenze", "Kalibration|KalibObergrenze",
                "Streifen|StreifenAbstand", "Streifen|StreifenBreite", "Qualitaet|SehrGut", "Qualitaet|Gut", "Qualitaet|Ausreichend",
                "Scanner|OCRScannerCorrection", "DAS|Standard", "Farben|BIS_orange" };
            foreach (string p in pflicht)
            {
                string[] teile = p.Split('|');
                if (Wert(teile[0], teile[1]) == null)
                {
                    debugForm.AddText("[" + teile[0] + "] " + teile[1] + " is missing.");
                    fehler++;
                }
            }
            // Each of the twelve channel orders needs both a Scan_ and a DAS_ reference in
            // [Farben].
            foreach (string farbe in new string[] { "RGB", "RBG", "GRB", "GBR", "BRG", "BGR", "Rgb", "Grb", "Brg", "gbR", "rbG", "rgB" })
            {
                if (Wert("Farben", "Scan_" + farbe) == null) { debugForm.AddText("[Farben] Scan_" + farbe + " is missing."); fehler++; }
                if (Wert("Farben", "DAS_" + farbe) == null) { debugForm.AddText("[Farben] DAS_" + farbe + " is missing."); fehler++; }
            }

            List<string> sprachen = sprachbloecke.GetAllLanguages();
            // English must always exist, and the default language of [Allgemein] must be one of
            // the defined languages.
            if (!sprachen.Contains("en-")) { debugForm.AddText("Language en- (English) is missing."); fehler++; }
            if (!sprachen.Contains(Wert("Allgemein", "Sprache"))) { debugForm.AddText("The default language " + Wert("Allgemein", "Sprache") + " is not defined."); fehler++; }

            // Six standards must strictly fall. Example: 200,170,140,110,80,50 passes, while two
            // equal neighbours are reported.
            for (int i = 1; i < 6; i++)
            {
                if (m_Gsoll[i] >= m_Gsoll[i - 1]) { debugForm.AddText("Gsoll must fall from standard to standard (index " + i + ")."); fehler++; }
                if (m_Gsoll_Autoimmun[i] >= m_Gsoll_Autoimmun[i - 1]) { debugForm.AddText("Gsoll_Autoimmun must fall from standard to standard (index " + i + ")."); fehler++; }
            }
            // Both curves must meet the preconditions of KorrGrau2Uwert.
            fehler += PruefeKurve(debugForm, "Kurve", kurveGrau, kurveU);
            fehler += PruefeKurve(debugForm, "Kurve_Autoimmun", kurveGrauAutoimmun, kurveUAutoimmun);
            // Only the first 33 limits are compared, the count that Zahlen guarantees.
            for (int i = 0; i < 33; i++)
            {
                if (m_KalibUntergrenze[i] > m_KalibObergrenze[i]) { debugForm.AddText("Calibration limits of strip " + i + ": lower limit above upper limit."); fehler++; }
            }
            if (!(qualityLimitVeryGood < qualityLimitGood && qualityLimitGood < qualityLimitFair)) { debugForm.AddText("The quality limits must rise: SehrGut < Gut < Ausreichend."); fehler++; }
            // Uses the effective spacing, so a registry value written by SetStreifenAbstand is
            // checked as well.
            if (StreifenAbstand <= 0 || StreifenBreite <= 0) { debugForm.AddText("Strip spacing and width must be positive."); fehler++; }
            // Starts at 1 and reports gaps left in the scanner list, whose Manufacturer was never
            // set.
            for (int i = 1; i < KnownScannersList.Length; i++)
            {
                if (KnownScannersList[i].Manufacturer == null) { debugForm.AddText("[Scanner] entry " + i + " is missing."); fehler++; }
            }

            foreach (KeyValuePair<string, int> streifen in allgemeinBlock.GetAllKitStreifen())
            {
                int start;
                // A kit without a start entry counts as start 0.
                allgemeinBlock.GetAllKitStreifenStart().TryGetValue(streifen.Key, out start);
                // Example: 10 strips with start 3 pass, while 10 strips with start 10 or 0 strips
                // are reported.
                if (streifen.Value < 1 || streifen.Value > 33 || start < 0 || start >= streifen.Value)
                {
                    debugForm.AddText("[Kits] " + streifen.Key + ": strip count must be 1..33 and the start below it.");
                    fehler++;
                }
            }

            // Every defined language is checked, not only the chosen one, and its problems are
            // added to the total.
            foreach (string sprache in sprachen)
                fehler += PruefeSprache(debugForm, sprache);

            debugForm.AddText(fehler == 0 ? "No problems found." : fehler + " problem(s) found.");
        }

        //=================== Einlesen ====================

        /// <summary>
        /// Liest die Datei in neue Sprachblöcke, den Allgemeinblock und die übrigen Abschnitte.
        /// Erst kommen [Sprachen] und [Kits], dann die Sprachabschnitte "[Kürzel.Textart]" und
        /// "[Kürzel.Kit.Nummer]"; in einem Kitabschnitt zuerst der Name.
        /// </summary>
        private void LeseDatei(string datei)
        {
            // New containers on every read, so sections and notices from an earlier call do not
            // remain.
            sprachbloecke = new Bio_Ini_Sprachbloecke();
            allgemeinBlock = new Bio_Ini_AllgemeinBlock();
            werte = new Dictionary<string, Dictionary<string, string>>();
            tigaTexte = new Dictionary<string, string>();
            hinweise = new List<string>();

            // Abschnitte mit ihren Zeilen in Dateireihenfolge
            List<string> namen = new List<string>();
            // Kept per section in file order. Two sections with the same name stay separate
            // entries here and are merged later.
            List<List<KeyValuePair<string, string>>> inhalte = new List<List<KeyValuePair<string, string>>>();
            // The file is read as UTF-8.
            foreach (string zeile in File.ReadAllLines(datei, Encoding.UTF8))
            {
                string z = zeile.Trim();
                // Blank lines and lines that start with ';' after trimming are skipped.
                if (z.Length == 0 || z[0] == ';') continue;
                // A header must begin with '[' and end with ']' after trimming. The name inside is
                // trimmed again, so "[ Allgemein ]" is [Allgemein].
                if (z[0] == '[' && z[z.Length - 1] == ']')
                {
                    namen.Add(z.Substring(1, z.Length - 2).Trim());
                    inhalte.Add(new List<KeyValuePair<string, string>>());
                    continue;
                }
                // The '=' is searched in the untrimmed line. The key is trimmed, but the value is
                // kept exactly, including spaces after the '=' and at the line end.
                int gleich = zeile.IndexOf('=');
                // Lines without '=' and key lines before the first header are recorded as notices
                // for SimpleCheckIni.
                if (gleich < 0 || namen.Count == 0)
                {
                    hinweise.Add("Line ignored: " + zeile);
                    continue;
                }
                inhalte[inhalte.Count - 1].Add(new KeyValuePair<string, string>(zeile.Substring(0, gleich).Trim(), zeile.Substring(gleich + 1)));
            }

            // First pass: languages, kit strip counts and all language-independent sections. It
            // runs over all sections before any language section is handled, so [Sprachen] may
            // stand anywhere in the file.
            for (int a = 0; a < namen.Count; a++)
            {
                if (namen[a] == "Sprachen")
                    foreach (KeyValuePair<string, string> e in inhalte[a])
                        sprachbloecke.AddLanguageAbbreviation(e.Key, e.Value);
                else if (namen[a] == "Kits")
                    foreach (KeyValuePair<string, string> e in inhalte[a])
                    {
                        // Kitnummer=Streifenzahl;StreifenStart
                        string[] teile = e.Value.Split(';');
                        // Kit numbers are normalised: "07" and "7" both become "7". A non-numeric
                        // key becomes "-1", which no kit number 0..179 ever matches.
                        string nummer = Index(e.Key, "").ToString(CultureInfo.InvariantCulture);
                        // The text before ';' is the strip count, and after it the start (0 when
                        // absent). Both are truncated to whole numbers.
                        allgemeinBlock.AddKitStreifen(nummer, (int)Zahl(teile[0]));
                        allgemeinBlock.AddKitStreifenStart(nummer, teile.Length > 1 ? (int)Zahl(teile[1]) : 0);
                    }
                else if (namen[a].Length < 5 || namen[a][3] != '.')
                {
                    // A section name counts as language-independent unless it is at least five
                    // characters long with '.' at position 3, as in "en-.Kommandos". Repeated
                    // sections merge, and a later key replaces an earlier one.
                    if (!werte.ContainsKey(namen[a])) werte.Add(namen[a], new Dictionary<string, string>());
                    foreach (KeyValuePair<string, string> e in inhalte[a])
                        werte[namen[a]][e.Key] = e.Value;
                }
            }

            // Second pass: language sections, now that all abbreviations from [Sprachen] are
            // known.
            for (int a = 0; a < namen.Count; a++)
            {
                if (namen[a].Length < 5 || namen[a][3] != '.') continue;
                // The first three characters are the language abbreviation and the rest after the
                // dot is the text type, for example "de-" and "Kit.12".
                string sprache = namen[a].Substring(0, 3);
                string art = namen[a].Substring(4);
                // Sections of unlisted languages are dropped and noted, so a typo in the
                // abbreviation shows up in SimpleCheckIni.
                if (!sprachbloecke.GetAllLanguages().Contains(sprache))
                {
                    hinweise.Add("Section [" + namen[a] + "] ignored: language " + sprache + " is not listed in [Sprachen].");
                    continue;
                }
                // Kit sections are handled by LeseKit, which needs the whole entry list at once
                // because it looks for Name first.
                if (art.StartsWith("Kit."))
                {
                    LeseKit(sprache, art.Substring(4), namen[a], inhalte[a]);
                    continue;
                }
                // Only the text types in Textarten are read. Anything else is noted and skipped
                // before the switch.
                if (Array.IndexOf(Textarten, art) < 0)
                {
                    hinweise.Add("Section [" + namen[a] + "] ignored: unknown text type " + art + ".");
                    continue;
                }
                foreach (KeyValuePair<string, string> e in inhalte[a])
                {
                    switch (art)
                    {
                        case "Kommandos": sprachbloecke.AddCommand(sprache, e.Key, e.Value); break;
                        case "Formular": sprachbloecke.AddFormText(sprache, e.Key, e.Value); break;
                        case "Liste": sprachbloecke.AddListText(sprache, e.Key, e.Value); break;
                        case "Qualitaet": sprachbloecke.AddQualText(sprache, e.Key, e.Value); break;
                        case "Druck": sprachbloecke.AddPrintText(sprache, e.Key, e.Value); break;
                        case "Erklaerung": sprachbloecke.AddErklaerText(sprache, e.Key, e.Value); break;
                        case "ErklaerungAutoimmun": sprachbloecke.AddErklaerAutoImmunText(sprache, e.Key, e.Value); break;
                        case "ErklaerungInfektiologie": sprachbloecke.AddErklaerTextInfectology(sprache, e.Key, e.Value); break;
                        case "KommentarInfektiologie": sprachbloecke.AddKommentarTextInfectology(sprache, e.Key, e.Value); break;
                        case "Kalibration": sprachbloecke.AddKalibText(sprache, e.Key, e.Value); break;
                        case "Mix": sprachbloecke.AddMixTexts(sprache, e.Key, e.Value); break;
                        // Only the first character of the value is kept. An empty value maps to a
                        // space.
                        case "Ascii2Uni": sprachbloecke.AddAscii2UniCharacter(sprache, e.Key, e.Value.Length > 0 ? e.Value[0] : ' '); break;
                        case "Meldungen": sprachbloecke.AddMeldung(sprache, e.Key, e.Value); break;
                        case "MsgBox": sprachbloecke.AddMsgBoxText(sprache, e.Key, e.Value); break;
                    }
                }
            }

            // Runs only when English is defined, after all kit sections of all languages have been
            // read.
            if (sprachbloecke.GetAllLanguages().Contains("en-"))
                sprachbloecke.UpdateAllKitsWithEnglishDescription();
        }

        /// <summary>
        /// Ein Kitabschnitt einer Sprache: Name, DAS_short, DAS_short2, Farbe ("R,G,B"),
        /// TIGA8..TIGA18 (IgA-total-Legende) und die Allergene unter ihrer Streifennummer.
        /// </summary>
        private void LeseKit(string sprache, string nummer, string abschnitt, List<KeyValuePair<string, string>> eintraege)
        {
            // The whole section is searched for Name, so it may stand anywhere. If Name appears
            // twice, the last one counts.
            string name = null;
            foreach (KeyValuePair<string, string> e in eintraege)
                if (e.Key == "Name") name = e.Value;
            int kitNr = Index(nummer, "");
            // Without a Name or a valid kit number, the entire section is dropped and noted. Its
            // allergens and colours are then not read either.
            if (name == null || kitNr < 0 || kitNr >= KitAnzahl)
            {
                hinweise.Add("Section [" + abschnitt + "] ignored: it needs a kit number 0.." + (KitAnzahl - 1) + " and a Name.");
                return;
            }
            // Normalised, so "Kit.007" and "Kit.7" both store under "7", the form that Initialize,
            // GetTotalIGATexts and PruefeSprache look up.
            nummer = kitNr.ToString(CultureInfo.InvariantCulture);
            // The kit is registered before its other entries, which then attach to it.
            sprachbloecke.AddKit(sprache, nummer, name);
            // Known keys are handled by name. Every other key, numeric or not, is passed on as an
            // allergen text, and Initialize later keeps only numeric in-range ones.
            foreach (KeyValuePair<string, string> e in eintraege)
            {
                if (e.Key == "Name") continue;
                else if (e.Key == "DAS_short") sprachbloecke.AddDASShort(sprache, nummer, e.Value);
                else if (e.Key == "DAS_short2") sprachbloecke.AddDASShort2(sprache, nummer, e.Value);
                else if (e.Key == "Farbe") sprachbloecke.AddColor(sprache, nummer, Farbe(e.Value).ToArgb());
                else if (e.Key.StartsWith("TIGA")) tigaTexte[sprache + "|" + nummer + "|" + e.Key.Substring(4)] = e.Value;
                else sprachbloecke.AddAllergenText(sprache, nummer, e.Key, e.Value);
            }
        }

        //=================== Hilfsfunktionen ====================

        private static Kit LeeresKit(int k)
        {
            Kit kit = new Kit();
            kit.key = k.ToString(CultureInfo.InvariantCulture);
            kit.Bezeichnung = string.Empty;
            kit.DAS_short = string.Empty;
            kit.DAS_short2 = string.Empty;
            // Every allergen slot is an empty string, so length and Replace calls in Initialize
            // never meet null.
            for (int j = 0; j < kit.Allergen.Length; j++) kit.Allergen[j] = string.Empty;
            return kit;
        }

        // Wert eines sprachunabhängigen Abschnitts, null wenn er fehlt
        private string Wert(string abschnitt, string schluessel)
        {
            Dictionary<string, string> a;
            string w;
            // Also usable before LeseDatei has run, when werte is still null. It then reports
            // every value as missing.
            if (werte != null && werte.TryGetValue(abschnitt, out a) && a.TryGetValue(schluessel, out w)) return w;
            return null;
        }

        private Dictionary<string, string> Abschnitt(string abschnitt)
        {
            Dictionary<string, string> a;
            // A missing section gives a new empty dictionary, which is not stored. Adding to it
            // changes nothing.
            if (werte.TryGetValue(abschnitt, out a)) return a;
            return new Dictionary<string, string>();
        }

        // Die Werte unter den Schlüsseln 0..n eines Abschnitts, Lücken als null
        private List<string> Liste(string abschnitt)
        {
            List<string> liste = new List<string>();
            foreach (KeyValuePair<string, string> e in Abschnitt(abschnitt))
            {
                // Only keys that are plain numbers count. Keys such as OCRScannerCorrection or
                // Standard are skipped.
                int i = Index(e.Key, "");
                if (i < 0) continue;
                while (liste.Count <= i) liste.Add(null);
                // The list grows to the highest index found, so keys 0 and 2 give [v0, null, v2].
                liste[i] = e.Value;
            }
            return liste;
        }

        // Registry-Wert unter HKCU\Software\RegSubkey\Dalnerel als Text, null wenn er fehlt
        private string RegWert(string name)
        {
            object w = rkDalnerel.GetValue(name);
            // REG_SZ and DWORD values both come back as text: DWORD 1 reads as "1".
            return w == null ? null : Convert.ToString(w, CultureInfo.InvariantCulture);
        }

        // Pfade der Datei gelten relativ zu ProgramRoot, absolute ("\..", "/..", "C:..") wie sie sind
        private string Pfad(string wert)
        {
            // mit dem Trenner des Systems: Bitmap-Dateien öffnet Mono nur so
            if (wert == null) wert = string.Empty;
            // Absolute paths are those starting with '\' or '/', or having a drive colon in the
            // second character. Example: ProgramRoot "/opt/dal/" and "Daten\Bilder" give
            // "/opt/dal/Daten/Bilder" on Linux, and stay with backslashes on Windows.
            if (!(wert.StartsWith("\\") || wert.StartsWith("/") || (wert.Length > 1 && wert[1] == ':'))) wert = ProgramRoot + wert;
            return wert.Replace('\\', Path.DirectorySeparatorChar);
        }

        private static string MitTrenner(string pfad)
        {
            // Either separator counts as already present, so a value ending in '/' is left as it
            // is on Windows too.
            if (pfad.EndsWith("\\") || pfad.EndsWith("/")) return pfad;
            return pfad + Path.DirectorySeparatorChar;
        }

        private static bool JaNein(string wert)
        {
            // Only "ja", ignoring case and surrounding spaces, is true. Missing values and
            // anything else are false.
            return wert != null && wert.Trim().ToLowerInvariant() == "ja";
        }

        private static double Zahl(string wert)
        {
            double d;
            // Float style with the invariant culture: "1.5" gives 1.5, while "1,5" or empty text
            // gives 0.
            if (wert != null && double.TryParse(wert.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d;
            return 0.0;
        }

        // Kommagetrennte Zahlen, mindestens anzahl Stück (fehlende 0)
        private static double[] Zahlen(string wert, int anzahl)
        {
            // Missing text counts as one empty part, which gives 0.
            string[] teile = (wert ?? string.Empty).Split(',');
            // Pads with zeros to anzahl but keeps extra values. "1,2" with anzahl 6 gives
            // [1,2,0,0,0,0].
            double[] zahlen = new double[Math.Max(anzahl, teile.Length)];
            for (int i = 0; i < teile.Length; i++) zahlen[i] = Zahl(teile[i]);
            return zahlen;
        }

        private static int[] Ganzzahlen(string wert, int anzahl)
        {
            double[] zahlen = Zahlen(wert, anzahl);
            int[] ganz = new int[zahlen.Length];
            // Math.Round rounds midpoints to the even neighbour: 2.5 gives 2, while 3.5 gives 4.
            for (int i = 0; i < zahlen.Length; i++) ganz[i] = (int)Math.Round(zahlen[i]);
            return ganz;
        }

        // "R,G,B"
        private static Color Farbe(string wert)
        {
            int[] rgb = Ganzzahlen(wert, 3);
            // A missing value gives black (0,0,0). Only the first three numbers are used.
            return Color.FromArgb(rgb[0], rgb[1], rgb[2]);
        }

        private BISColor BISFarbe(string wert)
        {
            BISColor c = new BISColor();
            c.cc = Farbe(wert);
            // Classifies the colour right away, so every BISColor built here already has high,
            // low, q and colordominant.
            Init_BISColor(ref c);
            return c;
        }

        // Stützpunkte "Grau:U;Grau:U;..." mit steigendem Grauwert
        private static void Kurve(string wert, out double[] grau, out double[] u)
        {
            // Each ';'-separated point is "grey:U". A point without ':' gets U = 0, which
            // PruefeKurve reports. Missing text gives a single point (0,0).
            string[] punkte = (wert ?? string.Empty).Split(';');
            grau = new double[punkte.Length];
            u = new double[punkte.Length];
            for (int i = 0; i < punkte.Length; i++)
            {
                string[] teile = punkte[i].Split(':');
                grau[i] = Zahl(teile[0]);
                u[i] = teile.Length > 1 ? Zahl(teile[1]) : 0.0;
            }
        }

        private void SetzeDAS(int snr, string wert)
        {
            // Turning ';' into ',' lets Zahlen split the line and pad it to four numbers. A
            // shorter line sets the remaining parameters to 0.
            double[] teile = Zahlen((wert ?? string.Empty).Replace(';', ','), 4);
            DAS_Snr_dpi[snr] = (int)teile[0];
            DAS_Snr_48gain[snr] = (int)teile[1];
            DAS_Snr_48k[snr] = teile[2];
            DAS_Snr_48f[snr] = teile[3];
        }

        // Nummer hinter einem Präfix ("Text4" -> 4), -1 wenn es keine ist
        private static int Index(string schluessel, string praefix)
        {
            int i;
            // NumberStyles.None accepts digits only, without sign or spaces: "Text4" with prefix
            // "Text" gives 4, while "Text-4", "Text 4" or "Caption4" gives -1.
            if (schluessel.StartsWith(praefix) &&
                int.TryParse(schluessel.Substring(praefix.Length), NumberStyles.None, CultureInfo.InvariantCulture, out i)) return i;
            return -1;
        }

        // Textfeld fester Länge aus den Tokens "praefix+Nummer"; fehlende Texte sind leer
        private static string[] Textfeld(Dictionary<string, string> texte, string praefix, int laenge)
        {
            string[] feld = new string[laenge];
            // Empty strings first, so indexes missing in the file, including gaps, read as "" and
            // never as null.
            for (int i = 0; i < laenge; i++) feld[i] = string.Empty;
            foreach (KeyValuePair<string, string> t in texte)
            {
                int i = Index(t.Key, praefix);
                // Keys outside 0..laenge-1 are dropped here without a notice.
                if (i >= 0 && i < laenge) feld[i] = t.Value;
            }
            return feld;
        }

        // "0-6,8,12-14" -> 0,1,..,6,8,12,13,14
        private static int[] Indizes(string bereiche)
        {
            List<int> liste = new List<int>();
            foreach (string bereich in bereiche.Split(','))
            {
                // A single number has no '-', so start and end are the same: "8" gives 8, and
                // "14-16" gives 14, 15, 16.
                string[] grenzen = bereich.Split('-');
                int von = int.Parse(grenzen[0], CultureInfo.InvariantCulture);
                int bis = int.Parse(grenzen[grenzen.Length - 1], CultureInfo.InvariantCulture);
                for (int i = von; i <= bis; i++) liste.Add(i);
            }
            return liste.ToArray();
        }

        //=================== Prüfungen ====================

        private static int PruefeKurve(DebugInformation debugForm, string name, double[] grau, double[] u)
        {
            int fehler = 0;
            // Fewer than two points leave KorrGrau2Uwert without a segment. The loop below still
            // checks each point that exists.
            if (grau.Length < 2) { debugForm.AddText("[Kalibration] " + name + " needs at least two points."); fehler++; }
            for (int i = 0; i < grau.Length; i++)
            {
                // Point numbers in the messages count from 1.
                if (u[i] <= 0) { debugForm.AddText("[Kalibration] " + name + ": point " + (i + 1) + " needs a U value above 0."); fehler++; }
                // Grey values must strictly rise, otherwise the segment search and the division in
                // KorrGrau2Uwert would fail.
                if (i > 0 && grau[i] <= grau[i - 1]) { debugForm.AddText("[Kalibration] " + name + ": grey values must rise (point " + (i + 1) + ")."); fehler++; }
            }
            return fehler;
        }

        private static int PruefeTexte(DebugInformation debugForm, string sprache, string art, Dictionary<string, string> texte, string praefix, int[] indizes)
        {
            int fehler = 0;
            foreach (int i in indizes)
            {
                string text;
                // A text counts as missing if its key is absent or its value is empty.
                if (!texte.TryGetValue(praefix + i, out text) || text.Length == 0)
                {
                    debugForm.AddText("[" + sprache + "." + art + "] " + praefix + i + " is missing.");
                    fehler++;
                }
            }
            return fehler;
        }

        // Ein Formattext muss die Platzhalter {0}..{anzahl-1} haben
        private static int PruefeFormat(DebugInformation debugForm, string sprache, Dictionary<string, string> texte, int index, int anzahl)
        {
            string text;
            // A missing text returns 0 here because PruefeTexte already counts it (15, 22, 23 and
            // 28 all lie in MeldungenIndizes).
            if (!texte.TryGetValue(index.ToString(CultureInfo.InvariantCulture), out text)) return 0;
            for (int p = 0; p < anzahl; p++)
            {
                // Stops at the first missing placeholder, so each text counts at most one problem.
                if (!text.Contains("{" + p + "}"))
                {
                    debugForm.AddText("[" + sprache + ".Meldungen] " + index + " needs the placeholder {" + p + "}.");
                    return 1;
                }
            }
            // Formatting with anzahl null arguments fails for braces that do not pair up or for
            // placeholders beyond {anzahl-1}.
            try { string.Format(text, new object[anzahl]); }
            catch (FormatException)
            {
                debugForm.AddText("[" + sprache + ".Meldungen] " + index + " is not a valid format text.");
                return 1;
            }
            return 0;
        }

        private int PruefeSprache(DebugInformation debugForm, string sprache)
        {
            Bio_Ini_Sprachblock block = sprachbloecke.GetSprachblock(sprache);
            // A language may be listed or stored without a block. That counts as one problem, and
            // no further checks run for it.
            if (block == null)
            {
                debugForm.AddText("Language " + sprache + " is not defined in the settings file.");
                return 1;
            }
            debugForm.AddText("Checking language " + sprache + " (" + block.languageFull + ")");
            int fehler = 0;
            fehler += PruefeTexte(debugForm, sprache, "Kommandos", block.GetCommands(), "", KommtextIndizes);
            fehler += PruefeTexte(debugForm, sprache, "Formular", block.GetFormTexts(), "", FormtextIndizes);
            fehler += PruefeTexte(debugForm, sprache, "Liste", block.GetListTexts(), "", ListtextIndizes);
            fehler += PruefeTexte(debugForm, sprache, "Qualitaet", block.GetQualTexts(), "", QualtextIndizes);
            fehler += PruefeTexte(debugForm, sprache, "Druck", block.GetPrintTexts(), "", PrinttextIndizes);
            fehler += PruefeTexte(debugForm, sprache, "Erklaerung", block.GetErklaerTexts(), "", ErklaertextIndizes);
            fehler += PruefeTexte(debugForm, sprache, "ErklaerungAutoimmun", block.GetErklaerTextsAutoImmun(), "", ErklaertextAutoimmunIndizes);
            fehler += PruefeTexte(debugForm, sprache, "ErklaerungInfektiologie", block.GetErklaerTextsInfectology(), "", ErklaertextInfectologyIndizes);
            fehler += PruefeTexte(debugForm, sprache, "KommentarInfektiologie", block.GetKommentarTextsInfectology(), "", KommentartextInfectologyIndizes);
            fehler += PruefeTexte(debugForm, sprache, "Kalibration", block.GetKalibTexts(), "", KalibtextIndizes);
            fehler += PruefeTexte(debugForm, sprache, "Meldungen", block.GetMeldungen(), "", MeldungenIndizes);
            // MsgBox texts and captions are checked separately with their prefixes, so a missing
            // Caption4 is reported even if Text4 exists.
            fehler += PruefeTexte(debugForm, sprache, "MsgBox", block.GetMsgBoxTexte(), "Text", MsgBoxIndizes);
            fehler += PruefeTexte(debugForm, sprache, "MsgBox", block.GetMsgBoxTexte(), "Caption", MsgBoxIndizes);
            // Meldungen 15 and 22 need {0} and {1}. Meldungen 23 and 28 need {0}.
            fehler += PruefeFormat(debugForm, sprache, block.GetMeldungen(), 15, 2);
            fehler += PruefeFormat(debugForm, sprache, block.GetMeldungen(), 22, 2);
            fehler += PruefeFormat(debugForm, sprache, block.GetMeldungen(), 23, 1);
            fehler += PruefeFormat(debugForm, sprache, block.GetMeldungen(), 28, 1);

            // Only kits listed in [Kits] are checked. Kit sections of numbers not listed there
            // pass without checks.
            foreach (KeyValuePair<string, int> streifen in allgemeinBlock.GetAllKitStreifen())
            {
                string kitText = "[" + sprache + ".Kit." + streifen.Key + "] ";
                Kit kit = block.GetKit(streifen.Key);
                if (kit == null)
                {
                    debugForm.AddText(kitText + "is missing.");
                    fehler++;
                    continue;
                }
                // Assumes the language's kit carries a non-null Bezeichnung. Names shorter than
                // three characters are reported.
                if (kit.Bezeichnung.Length < 3) { debugForm.AddText(kitText + "Name needs at least 3 characters."); fehler++; }
                if (string.IsNullOrEmpty(kit.DAS_short)) { debugForm.AddText(kitText + "DAS_short is missing."); fehler++; }
                if (kit.Farbe == 0) { debugForm.AddText(kitText + "Farbe is missing."); fehler++; }
                // Allergens 0 up to the strip count minus one (at most 33) must exist under their
                // plain number key.
                for (int j = 0; j < streifen.Value && j < 33; j++)
                {
                    if (!kit.AllergeneNeu.ContainsKey(j.ToString(CultureInfo.InvariantCulture)))
                    {
                        debugForm.AddText(kitText + "allergen " + j + " is missing.");
                        fehler++;
                    }
                }
                int kitNr = Index(streifen.Key, "");
                // Only kits in Globals.AutoImmunPanelsIGATotal need the IgA-total legend texts.
                if (Globals.AutoImmunPanelsIGATotal.Contains(kitNr))
                {
                    foreach (int i in TigaIndizes)
                    {
                        string text;
                        double zahl;
                        if (!tigaTexte.TryGetValue(sprache + "|" + streifen.Key + "|" + i, out text))
                        {
                            debugForm.AddText(kitText + "TIGA" + i + " is missing.");
                            fehler++;
                        }
                        else if (i >= 16 && !double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out zahl))
                        {
                            // TIGA16..TIGA18 hold limits, which must parse with the invariant
                            // culture. For example, "2.5" passes and "2,5" is reported.
                            debugForm.AddText(kitText + "TIGA" + i + " must be a number with '.' as decimal point.");
                            fehler++;
                        }
                    }
                }
            }
            return fehler;
        }
    }
}
