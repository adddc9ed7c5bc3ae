/*
 * Holds one test chip's 1032-row gray profile, the 28 or 33 measurement stripes located in it, a
 * set of record fields with setters, and the evaluation results. Smooth reshapes the profile and
 * builds the derivative arrays that MS_lokalisieren's edge search reads, so it has to run before
 * stripes are located with edge search. LokalisiereAlleMessstreifen lays the stripes on a grid one
 * pitch apart, locates the brightest ones first, interpolates the rest and sets the chip
 * background; for APEX sources a pitch search runs it once per candidate pitch. Evaluate corrects
 * stripe grays for local background, maps them through a piecewise linear function fitted to the
 * standard stripes, converts them to U values and classes and sums an invalidity penalty.
 * ReEvaluate repeats this from the backup Evaluate takes, and Chip33 and streifenzahl, set by
 * SetTestfromColor, decide throughout which stripes are standards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;


namespace Dalnerel
{
    public class Bio_Chip
    {
        //Das Image
        public Bitmap Chip_BMP;
        public Bitmap OCRImage;
        public string OCRText;
        public string OCRPanelID;
        public string OCRKitID;
        public string OCRLotNumber;
        int blauwert;
        int rotwert;
        int gruenwert;
        Color grauverschiebung;
        /// <summary>
        /// Stripe pitch in profile rows. It starts from the Ini value, is overwritten by each
        /// locating run, drifts inside MS_lokalisieren for stripes past index 10, and is averaged
        /// again in Evaluate on 33-stripe chips.
        /// </summary>
        private float _streifenAbstand;
        /// <summary>
        /// Chip-wide background gray. Smooth sets it to a percentile of the profile, locating
        /// replaces it with the mean of the lowest stripe backgrounds, and the APEX48 branch of
        /// KorrigiereHintergruende and the ordering checks move it again.
        /// </summary>
        private float _hintergrund;
        /// <summary>
        /// Copy of _hintergrund taken by backupMessstreifen; ReEvaluate writes it back after
        /// relocating, so the re-run starts from the background the first Evaluate used.
        /// </summary>
        private float _hintergrundBackup;
        /// <summary>
        /// Set to the last target gray (Gsoll6) by Evaluate and ReEvaluate, which is where the chip
        /// background lands after correction; ReEvaluate zeroes it first.
        /// </summary>
        private float _korrigierterHintergrund;
        /// <summary>
        /// Accumulated invalidity penalty; 0 means every check passed. The standard checks, slope
        /// checks and spacing check add onto each other, and Evaluate treats more than 9 as
        /// unreliable when it decides whether to adjust the pitch.
        /// </summary>
        int invalid;
        private int _lfdnr;
        private System.DateTime _zeitstempel;
        private string _programmversion;

        public string OCRBitmap_source = String.Empty;

        //Graustreifen ist die interne Struktur für Lage und Messwerte der einzelnen Teststreifen. 
        //Graustreifen[] MessStreifen erlaubt den Zugrif auf die 28 bzw. 33 Einzelstreifen.
        public Graustreifen[] MessStreifen = new Graustreifen[34];
        /// <summary>
        /// Graustreifen is a struct, so MessStreifen[i].field = x writes straight into the array
        /// element, while assigning an element into this array makes an independent copy that later
        /// edits of MessStreifen do not reach.
        /// </summary>
        public Graustreifen[] BackupedMessStreifen = new Graustreifen[34];
        //Beachte: es gibt einen speziellen Eintrag MessStreifen[32] für den letzten Index-Streifen auf dem alten
        //28er Chip und einen weiteren in einem 33er Chip.


        string bitmapfilename;
        System.DateTime auftragsdatum;
        System.DateTime geburtsdatum;
        string patid;
        string auftragsnummer;
        string herkunft;
        string vorname;
        string name;
        int testkit;
        int streifenzahl;
        string das_imagefile;
        string das_assayname;
        bool schreibschutz;
        /// <summary>
        /// True for 33-stripe chips, whose standards are stripes 0, 31 and 32 instead of 0 to 4;
        /// the grid extrapolation of the last stripe, background correction range, white balance
        /// and spacing check all branch on it.
        /// </summary>
        bool Chip33;
        bool eurobio;
        int erster_messstreifen;
        string source;
        /// <summary>
        /// Limits signal_invalid to one message box per chip; Initialize clears it.
        /// </summary>
        bool invalid_signalled;

        public LineArray Comment;

        public bool OCRNoPIDFound = false;
        public bool OCRChanged = false;
        /// <summary>
        /// Reference grays: entries 0 to 4 come from the standard stripes (two of them synthesized
        /// on 33-stripe chips) and entry 5 is the chip background. SetStandardGrau fills it;
        /// Evaluate's slopes and segment bounds read it.
        /// </summary>
        float[] standardgrau = new float[6];

        //Hier werden die zeilenweise gemessen Grauwerte gehalten (separat für den definierten Chip), um die Schritte im Algo erklären zu können.
        private int hellbasis = 15;
        /// <summary>
        /// Together with hellbasis the gray range used by GraukorrUnter33: a gray at dunkelbasis
        /// gets no white-balance shift, one at hellbasis the full shift.
        /// </summary>
        private int dunkelbasis = 240;
        /// <summary>
        /// One gray value per row along the chip; stripes are the runs of rows whose values rise
        /// above the background. Initialize sets every row to 255.
        /// </summary>
        private float[] zeilengrauwert = new float[1032];
        /// <summary>
        /// Slopes S01, S12, S23, S34 and S45 of the last Evaluate or ReEvaluate, in that order.
        /// </summary>
        public float[] steigungen = new float[5];
        //Ableitungswerte
        private float[] ableitung1 = new float[1032];
        /// <summary>
        /// First and second derivatives of the profile, written only by Smooth; MS_lokalisieren
        /// looks for sign changes in the second one to place stripe edges.
        /// </summary>
        private float[] ableitung2 = new float[1032];

        // Zugriff auf statische Daten für Auswertung
        public float StandardGrau(int ix) { return (standardgrau[ix]); }
        //Zugriff auf Zeilengrauwerte
        public void SetZeilenGrauwert(int z, float grau)
        {
            // Rows outside 0 to 1031 are dropped silently here, while the getters below do no
            // check and throw IndexOutOfRangeException for such rows.
            if (z < 0 || z >= 1032) return;
            zeilengrauwert[z] = grau;
        }
        public float GetZeilenGrauwert(int x)
        {
            return zeilengrauwert[x];
        }
        public float GetAbleitung1(int x)
        {
            return ableitung1[x];
        }
        public float GetAbleitung2(int x)
        {
            return ableitung2[x];
        }

        // Zugriff auf einige Chipglobale Werte
        public void SetRotwert(int r) { rotwert = r; }
        public void SetGruenwert(int g) { gruenwert = g; }
        public void SetBlauwert(int b) { blauwert = b; }
        public void SetGrauverschiebung(Color c) { grauverschiebung = c; }

        public float streifenAbstand {
            get
            {
                return _streifenAbstand;
            }
            set
            {
                _streifenAbstand = value;
            }
        }
        
        public float hintergrund
        {
            get
            {
                return _hintergrund;
            }
            set
            {
                _hintergrund = value;
            }
        }

        public float korrigierterHintergrund
        {
            get
            {
                return _korrigierterHintergrund;
            }
            set
            {
                _korrigierterHintergrund = value;
            }
        }

        // getter und setter für die Invalidität
        public int Invalid
        {
            get
            {
                return invalid;
            }
        }

        /// <summary>
        /// Overwrites the whole penalty; Evaluate and ReEvaluate reset it to 0 and rebuild it, so a
        /// value set here lasts only until the next evaluation.
        /// </summary>
        public void SetInvalid(int i) { invalid = i; }

        public int LfdNr
        {
            get { return _lfdnr;}
            set { _lfdnr = value; }
        }

        public DateTime ZeitStempel
        {
            get { return _zeitstempel; }
            set { _zeitstempel = value; }
        }
        public string ProgrammVersion
        {
            get { return _programmversion; }
            set { _programmversion = value; }
        }
        public string BitmapFilename
        {
            get { return bitmapfilename; }
        }
        public void SetBitmapFilename(string n) { bitmapfilename = n; }
        public void SetAuftragsDatum(DateTime an) { auftragsdatum = an; }
        public System.DateTime AuftragsDatum
        {
            get { return auftragsdatum; }
        }
        public System.DateTime GeburtsDatum
        {
            get { return geburtsdatum; }
        }
        public void SetGeburtsDatum(DateTime gd) { geburtsdatum = gd; }

        /// <summary>
        /// Sex is kept in the day of geburtsdatum: day 1 reads as true, any other day as false. The
        /// setter moves the date to day 1 of its month, then one day further for false, so a date
        /// on the 15th becomes the 1st (true) or the 2nd (false) and the original day is lost.
        /// </summary>
        public bool Sex_Male
        {
            get
            {
                return (geburtsdatum.Day == 1);
            }
            set
            {
                geburtsdatum = geburtsdatum.AddDays(1 - geburtsdatum.Day);
                if (!value) geburtsdatum = geburtsdatum.AddDays(1);
            }
        }

        public string PatID
        {
            get { return patid; }
        }
        public void SetPatID(string p) { patid = p; }

        public string AuftragsNummer
        {
            get { return auftragsnummer; }
        }
        public void SetAuftragsNummer(string an) { auftragsnummer = an; }

        public string Herkunft
        {
            get { return herkunft; }
        }
        public void SetHerkunft(string h) { herkunft = h; }

        public string Name
        {
            get { return name; }
        }
        public string Vorname
        {
            get { return vorname; }
        }
        public void SetName(string n) { name = n; }
        public void SetVorname(string vn) { vorname = vn; }

        public int TestKit
        {
            get { return testkit; }
        }
        public void SetTestKit(int test) { testkit = test; }
        public int StreifenZahl
        {
            get { return streifenzahl; }
        }
        public void SetStreifenZahl(int z) { streifenzahl = z; }

        public void SetDAS_ImageFile(string f) { das_imagefile = f; }
        public string DAS_ImageFile
        {
            get { return das_imagefile; }
        }
        public void SetDAS_AssayName(string n) { das_assayname = n; }

        public bool Is_Schreibschutz
        {
            get { return schreibschutz; }
        }
        public void Clear_Schreibschutz() { schreibschutz = false; }
        public void Set_Schreibschutz() { schreibschutz = true; }

        /// <summary>
        /// Checks the kit number against the two global panel lists; Evaluate uses it to choose the
        /// autoimmune target grays and the KorrGrau2Uwert curve, and Invalid_5_Standards waives the
        /// stripe 0/1 penalty for it.
        /// </summary>
        public bool Is_AutoimmunOrInfectology
        {
            get { return (Globals.AutoImmunPanels.Contains(TestKit) || Globals.InfectologyPanels.Contains(TestKit)); }
        }

        public bool Is_Chip33
        {
            get { return Chip33; }
        }
        /// <summary>
        /// Marks a 33-stripe chip and makes stripe 1 the first measurement stripe; UnsetChip33
        /// clears the flag and takes the first measurement stripe from its argument.
        /// </summary>
        public void SetChip33()
        {
            Chip33 = true;
            erster_messstreifen = 1;
        }
        public void UnsetChip33(int m)
        {
            Chip33 = false;
            erster_messstreifen = m;
        }

        public bool Is_EuroBio
        {
            get { return eurobio; }
        }
        public int Erster_Messstreifen
        {
            get { return erster_messstreifen; }
        }
        public void SetErster_Messstreifen(int m) { erster_messstreifen = m; }

        public string Source
        {
            get { return source; }
        }
        public void SetSource(string s) { source = s; }



        /// <summary>
        /// Leaves every field at its default: null strings, a null Comment, zeroed stripes and
        /// TestKit 0 rather than -1. Initialize has to run before the chip is used.
        /// </summary>
        public Bio_Chip()
        {
        }

        /// <summary>
        /// Disposes the bitmap when the object is collected if release() was not called; release()
        /// does the same at a known time and nulls the field, so the finalizer then has nothing
        /// left to do.
        /// </summary>
        ~Bio_Chip()
        {
            if (Chip_BMP != null)
            {
                Chip_BMP.Dispose();
                Chip_BMP = null;
            }
        }

        public void release()
        {
            if (Chip_BMP != null)
            {
                Chip_BMP.Dispose();
                Chip_BMP = null;
            }
        }
        /// <summary>
        /// Returns the chip to a blank state: empty strings, no kit, a white profile, no penalty,
        /// flags cleared and the pitch from the Ini. MessStreifen and standardgrau are not touched,
        /// so stripe data from an earlier chip stays until the next locating run overwrites it.
        /// </summary>
        public void Initialize()
        {
            schreibschutz = false;
            name = String.Empty; ;
            vorname = String.Empty; ;
            auftragsnummer = String.Empty; ;
            herkunft = String.Empty; ;
            Comment = new LineArray();
            Comment.SetText(String.Empty);

            testkit = -1;
            // 33 stripes are assumed while Chip33 is cleared below; SetTestfromColor sets both
            // from the kit.
            streifenzahl = 33;
            //Auftragsdatum: vorläufig das heutige Datum.
            auftragsdatum = System.DateTime.Now;
            // Bitmapfilename auch vorläufig null.
            bitmapfilename = String.Empty;

            das_imagefile = String.Empty; ;
            das_assayname = String.Empty; ;

            // A blank profile is all 255, the brightest value, until rows are written through
            // SetZeilenGrauwert.
            for (int i = 0; i < 1032; i++) zeilengrauwert[i] = 255;

            ZeitStempel = DateTime.MinValue;
            LfdNr = 0;
            invalid = 0;
            //Version soll explizt angegeben werden 
            ProgrammVersion = "6.03.03"; 
            // The Ini pitch is shared and nudged by Evaluate after good chips, so each new chip
            // starts from the pitch earlier chips moved it to.
            streifenAbstand = Bio_Frame.Ini.StreifenAbstand;
            Chip_BMP = null;
            OCRImage = null;
            OCRText = String.Empty;
            OCRPanelID = String.Empty;
            OCRKitID = String.Empty;
            OCRLotNumber = String.Empty;

            Chip33 = false;
            eurobio = false;
            erster_messstreifen = 8;

            // When Ini.Version_Vet is set, a fixed default birth date is used instead of
            // DateTime.MinValue.
            if (Bio_Frame.Ini.Version_Vet)
                geburtsdatum = new DateTime(1980, 01, 01);
            else
                geburtsdatum = DateTime.MinValue;

            patid = String.Empty;

            invalid_signalled = false;
        }

        /// <summary>
        /// The guard uses streifenzahl, not the array length, so stripes beyond the kit's count
        /// read as 0 and writes to them are ignored.
        /// </summary>
        public float GetGrauwert(int index)
        {
            if ((index < 0) || (index >= streifenzahl)) return (0);
            return (MessStreifen[index].Grauwert);
        }
        public float GetKorrGrauwert(int index)
        {
            if ((index < 0) || (index >= streifenzahl)) return (0);
            return (MessStreifen[index].KorrGrauwert);
        }
        public void SetGrauwert(float grau, int index)
        {
            if ((index < 0) || (index >= streifenzahl)) return;
            // Grauwert is a float, but the value passes through a ushort cast, so the fraction is
            // dropped: 123.8 is stored as 123.
            MessStreifen[index].Grauwert = (ushort)grau;
        }
        public void SetKorrGrauwert(float grau, int index)
        {
            if ((index < 0) || (index >= streifenzahl)) return;
            MessStreifen[index].KorrGrauwert = grau;
        }
        public float GetHintwert(int index)
        {
            if ((index < 0) || (index >= streifenzahl)) return (0);
            return (MessStreifen[index].Hintergrund);
        }
        public void SetHintwert(float h, int index)
        {
            if ((index < 0) || (index >= streifenzahl)) return;
            MessStreifen[index].Hintergrund = h;
        }
        public double GetUwert(int index)
        {
            if ((index < 0) || (index >= streifenzahl)) return (0);
            return (MessStreifen[index].UWert);
        }
        /// <summary>
        /// Stores the U value and derives Klasse from threshold ladders in which each higher
        /// threshold overwrites the class of the lower one, so the last threshold passed wins. With
        /// TestKit below 0 nothing is stored, not even U, and Klasse keeps its old value. For the
        /// kit in Globals.b_KalibIndex1 and kit 26 (outside the veterinary branch) U is stored and
        /// Klasse stays 0.
        /// </summary>
        public void SetUwert(double u, int index)
        {
            if ((index < 0) || (index >= streifenzahl)) return;
            if (TestKit < 0) return;
            MessStreifen[index].UWert = u;

            // Read before any branch, so TestKit must index an existing m_Kits entry even for kits
            // that get no class.
            string test_name = Bio_Frame.Ini.m_Kits[TestKit].Bezeichnung;
 
            // Bereiche rausfinden
            MessStreifen[index].Klasse = 0;
            // Veterinary ladder: u = 0.7 leaves kit 3 at class 0 because its half-class step is
            // skipped, while any other kit gets class 1; u = 25 ends at class 3 and u of 100 or
            // more at class 4.
            if (Bio_Frame.Ini.Version_Vet)
            {
                //WICHTIG: die Reihenfolge muss so sein, dass es für jedes u eine Klasse gibt
                if (u >= 1.0)
                    MessStreifen[index].Klasse = 1;
                if (u >= 0.5 && TestKit != 3) 				// Bei Schnelltest Cholesterin gibt es keine halben Klassen.
                    MessStreifen[index].Klasse = 1;
                if (u >= 2.0) 								// Bei anderen Vet-Tests min.Wert hat sich auf Pos. hochgeschoben
                    MessStreifen[index].Klasse = 2;
                if (u >= 20.0)
                    MessStreifen[index].Klasse = 3;
                if (u >= 100.0)
                    MessStreifen[index].Klasse = 4;
            }
            else if (TestKit == Globals.b_KalibIndex1 ||
                     TestKit == 26)
            {
                // die brauchen wir in diesem algorithmus nicht
                return;
            }
            else
            {
                // u = 4.0 passes 0.35, 0.7 and 3.5 and ends in class 3; below 0.35 the class stays
                // 0, and 100 or more gives class 6.
                if (Is_Chip33)
                {
                    if (u >= 0.35) MessStreifen[index].Klasse = 1;
                    if (u >= 0.7) MessStreifen[index].Klasse = 2;
                    if (u >= 3.5) MessStreifen[index].Klasse = 3;
                    if (u >= 17.5) MessStreifen[index].Klasse = 4;
                    if (u >= 50.0) MessStreifen[index].Klasse = 5;
                    if (u >= 100.0) MessStreifen[index].Klasse = 6;
                }
                else if (Globals.AutoImmunPanels.Contains(TestKit))
                {
                    // Autoimmune ladder stops at class 4 for u of 10 or more; u = 0.5 gives class
                    // 1.
                    if (u >= 0.3) MessStreifen[index].Klasse = 1;
                    if (u >= 0.8) MessStreifen[index].Klasse = 2;
                    if (u >= 4.5) MessStreifen[index].Klasse = 3;
                    if (u >= 10.0) MessStreifen[index].Klasse = 4;
                }
                else
                {
                    // Kits whose name is longer than three characters and starts with "DC-" keep
                    // class 0; U has already been stored above.
                    if (test_name.Length > 3)
                    {
                        if (String.Compare(test_name.Substring(0, 3), "DC-")==0) return;		// für Dual-Color keine Klassen festlegen
                    }

                    // Same ladder as for 33-stripe chips, applied here to 28-stripe chips of the
                    // remaining kits.
                    if (u >= 0.35) MessStreifen[index].Klasse = 1;
                    if (u >= 0.7) MessStreifen[index].Klasse = 2;
                    if (u >= 3.5) MessStreifen[index].Klasse = 3;
                    if (u >= 17.5) MessStreifen[index].Klasse = 4;
                    if (u >= 50.0) MessStreifen[index].Klasse = 5;
                    if (u >= 100.0) MessStreifen[index].Klasse = 6;
                }
            }
        }
        public int GetKlasse(int index)
        {
            if ((index < 0) || (index >= streifenzahl)) return (0);
            return (MessStreifen[index].Klasse);
        }
        public void SetKlasse(int k, int index)
        {
            if ((index < 0) || (index >= streifenzahl)) return;
            MessStreifen[index].Klasse = k;
        }
        public void SetVon(int von, int index)
        {
            if ((index < 0) || (index >= streifenzahl)) return;
            MessStreifen[index].von = von;
        }
        public void SetBis(int bis, int index)
        {
            if ((index < 0) || (index >= streifenzahl)) return;
            MessStreifen[index].bis = bis;
        }
        public void SetDeutlich(bool d, int index)
        {
            if ((index < 0) || (index >= streifenzahl)) return;
            MessStreifen[index].deutlich = d;
        }
        public bool GetDeutlich(int index)
        {
            if ((index < 0) || (index >= streifenzahl)) return (false);
            return (MessStreifen[index].deutlich);
        }

        /// <summary>
        /// APEX and APEX48 images go through the pitch search; any other source gets one run with
        /// pitch and stripe width from the Ini.
        /// </summary>
        public void LokalisiereAlleMessstreifen(string bmp_source, Monitoring monitor)
        {
            if (bmp_source == "APEX" || bmp_source == "APEX48")
            {
                LokalisiereAlleMessstreifenOptimiert(monitor);
            }
            else
                LokalisiereAlleMessstreifen();
        }

        /// <summary>
        /// Tries pitches 29.5 to 30.9 in steps of 0.1, each with a full locating run scored by
        /// CalculateScore. Besides the best it keeps the result that the best displaced, not
        /// necessarily the overall second best. The displaced pitch wins when its spacing spread sa
        /// is smaller and its score is less than 10 % below the best. Example: 29.7 scores 1000
        /// with sa 2, then 29.9 scores 1050 with sa 3; 2 &lt; 3 and 50 &lt; 105, so 29.7 is used
        /// for the final run.
        /// </summary>
        public void LokalisiereAlleMessstreifenOptimiert(Monitoring monitor)
        {
            //Apex-Bilder von ODRSx geben es ggf her, den idealen Streifenabstand noch genauer herauszufinden.
            //Dazu mache ich verschiedene Messungen des Hintergrundes an jeder Stelle, wo er guemessen werden kann.
            //Startwert ist der Ini-Wert oder der Wert aus den Chip. Als Anhalt für die Genauigkeit dient der Mittelwert
            //der Minima.
            int BestStrAbstand = 295;
            
            double MaxScore = double.MinValue;          // Beste SAbstand
            double VersatzScore = double.MinValue;      // Versatz von Best

            // die Werte für bessere Kassetten dokumentieren
            int VersatzScoreAt = BestStrAbstand;
            double MaxScoreValue = 0;                   // sa von Best
            double VersatzScoreValue = 0;               // sa vom Versatz
            // Each trial overwrites MessStreifen, hintergrund and streifenAbstand and runs the
            // neighbour repair on the shared profile once more; the call after the loop leaves the
            // chosen pitch's result in place.
            for (int i = BestStrAbstand; i < 310; i++)
            {
                LokalisiereAlleMessstreifen((float)(i / 10.0));
                
                Score sc = CalculateScore((double)i / 10);
                double scoreWert = sc.value;
                double scoreSa = sc.sa;

                // Only a strictly higher score replaces the best, so ties keep the smaller pitch.
                // The first pitch always beats the initial MinValue, and the displaced placeholder
                // it leaves (score MinValue, sa 0) can never pass the 10 % test below.
                if (scoreWert > MaxScore)
                {
                    VersatzScore = MaxScore;
                    VersatzScoreAt = BestStrAbstand;
                    VersatzScoreValue = MaxScoreValue;

                    MaxScore = scoreWert;
                    MaxScoreValue = scoreSa;

                    BestStrAbstand = i;
                }
            } // ende for

            int FinalRun = BestStrAbstand;
            bool bVersatzGenommen = false;

            if (VersatzScoreValue < MaxScoreValue)
            {
                if ((MaxScore - VersatzScore) < (0.1 * MaxScore))
                {
                    BestStrAbstand = VersatzScoreAt;
                    bVersatzGenommen = true;
                }
            }

            // Debug wenn andere Streifen genommen werden 
            if (bVersatzGenommen)
                Bio_Frame.m_MainFrame.debugForm.AddText(String.Format("{0} --> Final run {1} <-> ({2})", LfdNr, VersatzScoreAt, FinalRun));
            else
                Bio_Frame.m_MainFrame.debugForm.AddText(String.Format("{0} --> Final run {1}     ({2})", LfdNr, BestStrAbstand, VersatzScoreAt));

            Bio_Frame.m_MainFrame.debugForm.AddText(" " );

            // beste raussuchen
            LokalisiereAlleMessstreifen((float)(BestStrAbstand / 10.0));
        }

        /// <summary>
        /// Scores the current stripe layout for the pitch search. value sums, over the rows of
        /// stripes 1 to 27 (1 to 32 on 33-stripe chips), how far each row's gray lies from the chip
        /// background; sa is the spread of center-to-center spacings, where stripe 0 contributes
        /// only the start of the first spacing. It reads hintergrund from the locating run just
        /// done, so it must follow one; the profile copy is only read.
        /// </summary>
        public Score CalculateScore(double streifenAbstand)
        {
            Score sc = default(Score);
            sc.value = 0;
            sc.sa = 0;

            // A 33-stripe layout is rejected when the last standard was not located with edge
            // search or ends past row 1025. Both sentinels lie far below any real sum, so such
            // pitches lose to every usable one, yet still beat the search's initial MinValue.
            if (Chip33)
            {
                // Messstreifen 33 nicht gefunden
                if (MessStreifen[32].deutlich == false)
                {
                    sc.value = -1e9;
                    sc.sa = 100.0;
                    Bio_Frame.m_MainFrame.debugForm.AddText(String.Format(" strab: {0}, Abbruch: Messstreifen 32 nicht deutlich bei 33er Chip", streifenAbstand));
                    return sc;
                }

                if (MessStreifen[32].bis > 1025)
                {
                    sc.value = -2e9;
                    sc.sa = 100.0;
                    Bio_Frame.m_MainFrame.debugForm.AddText(String.Format(" Pos: {0}, Abbruch: Messstreifen 32 jenseits 1025 bei 33er Chip", MessStreifen[32].bis.ToString()));
                    return sc;
                }
            }

            int streifen = 28;
            if (Chip33) streifen = 33;

            // Kopie der Daten
            float[] zeilengrauwertCopy = new float[zeilengrauwert.Length];
            for (int c = 0; c < zeilengrauwert.Length; c++)
            {
                zeilengrauwertCopy[c] = GetZeilenGrauwert(c);
            }
            
            float hintgrdSumGross = 0;

            List<double> listeAbstand = new List<double>();
            //Messstreifen durch gehen.
            for (int x = 1; x < streifen; x++)
            {
                //Grenzen des aktuellen Streifens bekommen
                int von = MessStreifen[x].von;
                int von0 = MessStreifen[x - 1].von;

                int bis = MessStreifen[x].bis;
                if (bis > 1031) bis = 1031;
                int bis0 = MessStreifen[x - 1].bis;

                // Midpoints come from von and bis: von 51 and bis 63 give 57, and with the
                // previous stripe centered at 27 the spacing added is 30.
                double mid = ((von + bis) / 2.0);
                double mid0 = ((von0 + bis0) / 2.0);

              
                listeAbstand.Add(mid - mid0);
                //Punkte an den der Streifen leigt.
                for (int y = von; y <= bis; y++)
                {
                    // Rows covered by two overlapping stripes are counted once for each stripe.
                    hintgrdSumGross += Math.Abs(zeilengrauwertCopy[y] - hintergrund);
                }
            }

            // sa does not enter value; the pitch search uses it only to choose between the best
            // and the displaced pitch.
            double sad = SA(listeAbstand);

            Bio_Frame.m_MainFrame.debugForm.AddText(String.Format(" strab: {0}, score: {1}, sa: {2}", streifenAbstand, hintgrdSumGross, sad));
            sc.value =  (hintgrdSumGross );
            sc.sa = sad;
            return sc;
        }

        /// <summary>
        /// Returns the mean squared deviation from the average, with no square root taken. Spacings
        /// 30, 31 and 29 average 30 and give (0 + 1 + 1) / 3 ≈ 0.67. An empty list makes Average
        /// throw InvalidOperationException.
        /// </summary>
        private float SA(List<double> liste)
        {
            double sa = 0.0f;

            double avg = liste.Average();

            double quadratSumme = 0;
            foreach (var item in liste)
            {
                double abweichungsQuadrat = (avg - item) * (avg - item);

                quadratSumme = quadratSumme + abweichungsQuadrat;
            }

            sa = quadratSumme / liste.Count();

           return (float)sa;
        }

        /// <summary>
        /// Alternative score: sums the gray of every row inside stripes 0 to 32, zeroing each row
        /// in a copy as it goes so overlapping rows add once, then subtracts the summed gray of all
        /// rows outside the stripes. Both sums and the row hit count go to the debug form;
        /// 33-stripe layouts are rejected with MinValue under the same conditions as in
        /// CalculateScore.
        /// </summary>
        public double CalculateScoreOld(double streifenAbstand)
        {
            if (Chip33 == true)
            {
                if (MessStreifen[32].deutlich == false)
                    return double.MinValue;

                if (MessStreifen[32].bis > 1025)
                    return double.MinValue;
            }

            //Erstmal die gemessene Grauwerte an jeder Stelle im Chip finden
            float[] zeilengrauwertCopy = new float[zeilengrauwert.Length];
            for (int c = 0; c < zeilengrauwert.Length; c++)
                zeilengrauwertCopy[c] = GetZeilenGrauwert(c);

            float gw = 0;
            int gwZeigIndex = 0;

            for (int x = 0; x < 33; x++)
            {
                //Grenzen des aktuellen Streifens bekommen
                int von = MessStreifen[x].von;
                int bis = MessStreifen[x].bis;

                for (int y = von; y <= bis; y++)
                {
                    gw += zeilengrauwertCopy[y];
                    zeilengrauwertCopy[y] = 0;
                    gwZeigIndex++;
                }
            }

            float sum = 0;
            for (int x = 0; x < zeilengrauwertCopy.Length; x++)
            {
                sum += Math.Abs(zeilengrauwertCopy[x]);
            }

            Bio_Frame.m_MainFrame.debugForm.AddText(LfdNr.ToString() + "  " + streifenAbstand.ToString() + "  GW " + gw.ToString()); 
            Bio_Frame.m_MainFrame.debugForm.AddText(LfdNr.ToString() + "  " + streifenAbstand.ToString() + " vergessene GW " + sum.ToString());
            Bio_Frame.m_MainFrame.debugForm.AddText(LfdNr.ToString() + "  " + streifenAbstand.ToString() + "  Treffer " + gwZeigIndex.ToString());

            return  gw - sum;
        }

        //streifenAbstand ist hier der lokale  Streifenabstand des zu behandelnden Streifens
        public void LokalisiereAlleMessstreifen(float lokalerStreifenabstand)
        {
            // Locates all stripes for a given pitch, with a stripe width of half the pitch. The
            // neighbour repair runs on the profile in place first, so every call changes
            // zeilengrauwert a little more. Stripe 0 is then found from a fixed start, 32 more
            // stripes are laid on a grid, anchor stripes are located, a falling gray threshold
            // locates the others from brightest to dimmest with interpolation between them,
            // leftovers are filled from their neighbours, and neighbouring backgrounds are merged
            // before the chip background is set.
            JederWertZwischenSeinenNachbarn(ref zeilengrauwert, 1032);


            // Stored first because MS_lokalisieren reads and adjusts the field, not the parameter.
            this.streifenAbstand = lokalerStreifenabstand;

            // Half the pitch, truncated: 30.1875 gives 15.
            int MessBreite = (int)(lokalerStreifenabstand / 2);

            //Hier relevant ist nur der streifenabstand
            //den der Rest wird sowieso ersetzt
            MessStreifen[0].von = 20;


            int Streifenblock = MessStreifen[0].von;

            // Stripe 0 always starts its search at row 20; its first gray is the mean of the three
            // rows around 20 + MessBreite / 2, row 27 for width 15.
            int Mittelpunkt = Streifenblock + MessBreite / 2;
            MessStreifen[0].Grauwert = (zeilengrauwert[Mittelpunkt] + zeilengrauwert[Mittelpunkt - 1] + zeilengrauwert[Mittelpunkt + 1]) / 3;
            //Bis-Wert vorerst nur irgendwie geraten.
            MessStreifen[0].bis = MessStreifen[0].von + MessBreite;
            // Starting backgrounds for stripe 0: the row half a width before the start (row 13 for
            // width 15), raised to at least 1, and on the right row 20 + (int)((15 + 30.1875) / 2)
            // = 42. MS_lokalisieren replaces both.
            MessStreifen[0].Hintvon = Math.Max(zeilengrauwert[(MessStreifen[0].von - MessBreite / 2)], 1);
            MessStreifen[0].Hintbis = zeilengrauwert[MessStreifen[0].von + (int)((MessBreite + streifenAbstand) / 2.0)];

            MessStreifen[0].valid = true;
            MessStreifen[0].deutlich = true; //lokalisieren solle eigentlich nicht den Deutlichkeitswert ändern.

            // For index 0 MS_lokalisieren places no neighbour, so stripe 1 is positioned only by
            // the grid below.
            MS_lokalisieren(0, true, MessBreite);

            // The center is an integer division before conversion: von 20 and bis 35 give 27, not
            // 27.5.
            float Streifenmitte0 = (MessStreifen[0].von + MessStreifen[0].bis) / 2;
            // The grid has to fit 32.5 pitches plus 2 rows after stripe 0's center, otherwise the
            // pitch shrinks to fit. Center 27 with pitch 31 reaches 1036 > 1032, so the pitch
            // becomes (1032 - 27 - 2) / 32.5 ≈ 30.86.
            int RechterRand = (int)(Streifenmitte0 + streifenAbstand * 32.5 + 2);
            if (RechterRand > zeilengrauwert.Length)
                streifenAbstand = (float)((zeilengrauwert.Length - Streifenmitte0 - 2) / 32.5);

            // Stripes 1 to 32 are reset to invalid and not deutlich and placed on the grid, also
            // on 28-stripe chips. With center 27, pitch 30.1875 and width 15, stripe 1 centers on
            // row 57 and spans 51 to 63. Its gray is the mean of three rows at the center, its
            // backgrounds the lowest of three rows half a pitch to each side.
            for (int i = 1; i < 33; i++)
            {
                MessStreifen[i].valid = false;
                MessStreifen[i].deutlich = false;

                Streifenblock = (int)(Streifenmitte0 + i * streifenAbstand);
                MessStreifen[i].von = Streifenblock - MessBreite / 2 + 1;
                MessStreifen[i].bis = Streifenblock + MessBreite / 2 - 1;
                Mittelpunkt = Streifenblock;
                MessStreifen[i].Grauwert = (zeilengrauwert[Mittelpunkt] + zeilengrauwert[Mittelpunkt - 1] + zeilengrauwert[Mittelpunkt + 1]) / 3;
                Mittelpunkt = Streifenblock - (int)(streifenAbstand / 2);
                MessStreifen[i].Hintvon = Math.Min(zeilengrauwert[Mittelpunkt], Math.Min(zeilengrauwert[Mittelpunkt - 1], zeilengrauwert[Mittelpunkt + 1]));
                Mittelpunkt += (int)(streifenAbstand);
                MessStreifen[i].Hintbis = Math.Min(zeilengrauwert[Mittelpunkt], Math.Min(zeilengrauwert[Mittelpunkt - 1], zeilengrauwert[Mittelpunkt + 1]));

            }

            int AnzStreifen;
            float Grenze;
            // For 28-stripe chips stripes 1 to 3 are always located with edge search, stripe 4
            // only when its grid gray exceeds stripe 3's right background by more than 10. Grenze
            // is the lowest level of the threshold sweep: just under stripe 4's gray, or halfway
            // between stripe 3's gray and its right background when stripe 4 is too faint.
            if (Chip33 == false)
            {
                //Bei einem 28er (alten) Chip ist der Streifen 32 der Standard-Index. Ansonsten für Allergene verwendbar.

                //Ausgehend von der Mitte jedes Streifens wird die Suche auf jeden Streifen verbreitert, solange wie der 
                //gemessene Grauwert höher als der des Hintergrundes ist. Im Anschluss werden die nicht valid'en Streifen durch
                //Interpolieren aufgefüllt.
                AnzStreifen = 28;
                MS_lokalisieren(1, true, MessBreite);
                MS_lokalisieren(2, true, MessBreite);
                MS_lokalisieren(3, true, MessBreite);
                if (MessStreifen[4].Grauwert > MessStreifen[3].Hintbis + 10.0)
                {
                    MS_lokalisieren(4, true, MessBreite);
                    Grenze = MessStreifen[4].Grauwert - 1;
                }
                else
                {
                    Grenze = (MessStreifen[3].Grauwert + MessStreifen[3].Hintbis) / 2;
                }
            }
            //Chip-33
            else
            {
                //Bei einem 33er (neuen) Chip ist der Streifen 33 der Standard-Index. Ansonsten für Allergene verwendbar.
                AnzStreifen = 33;
                //Durch Hochrechnung der letzten beiden Streifen aufs Ende der Zeile bekommt man grob die Position des letzten Streifens,
                //wenn dieser nicht klar angedeutet war. (bei 28er nicht so gut möglich, da die beiden letzten Streifen zu eng beisammen liegen.)
                MS_lokalisieren(31, true, MessBreite);
                // On 33-stripe chips stripe 31 is located and stripe 32 extrapolated one pitch
                // past its center; bis and the right background row are clamped so the three-row
                // reads stay inside the profile. The same "more than 10" test then decides whether
                // stripe 32 is located and sets Grenze.
                Streifenblock = (int)((MessStreifen[31].von + MessStreifen[31].bis) / 2.0 + streifenAbstand);
                MessStreifen[32].von = Streifenblock - MessBreite / 2 + 1;
                MessStreifen[32].bis = Streifenblock + MessBreite / 2 - 1;
                if (MessStreifen[32].bis > 1031) MessStreifen[32].bis = 1031;
                MessStreifen[32].Grauwert = (zeilengrauwert[Streifenblock] + zeilengrauwert[Streifenblock - 1] + zeilengrauwert[Streifenblock + 1]) / 3; ;
                Mittelpunkt = Streifenblock - (int)(streifenAbstand / 2);
                MessStreifen[32].Hintvon = Math.Min(zeilengrauwert[Mittelpunkt], Math.Min(zeilengrauwert[Mittelpunkt - 1], zeilengrauwert[Mittelpunkt + 1]));
                Mittelpunkt += (int)(streifenAbstand);
                if (Mittelpunkt + 1 >= zeilengrauwert.Length) Mittelpunkt = zeilengrauwert.Length - 2;
                MessStreifen[32].Hintbis = Math.Min(zeilengrauwert[Mittelpunkt], Math.Min(zeilengrauwert[Mittelpunkt - 1], zeilengrauwert[Mittelpunkt + 1]));

                if (MessStreifen[32].Grauwert > MessStreifen[31].Hintbis + 10.0)
                {
                    MS_lokalisieren(32, true, MessBreite);
                    Grenze = MessStreifen[32].Grauwert - 1;
                }
                else
                {
                    Grenze = (MessStreifen[31].Grauwert + MessStreifen[31].Hintbis) / 2;
                }
            }//ende chip33


            // Sweeps a level from stripe 0's gray down to Grenze in steps of 1; at each level
            // every still-invalid stripe whose current gray reaches the level is located with edge
            // search, so bright stripes anchor the layout before dim ones. With stripe 0 at 200
            // and Grenze 120 there are 81 levels, and a stripe of gray 150 is located at level
            // 150.
            for (int i = (int)(MessStreifen[0].Grauwert); i >= Grenze; i--)
            {
                for (int j = 1; j < AnzStreifen; j++)
                {
                    // Only stripes 1 to AnzStreifen - 1 take part; on 28-stripe chips stripes 28
                    // to 32 are left to the fill loop below.
                    if (!MessStreifen[j].valid && (MessStreifen[j].Grauwert >= i))
                    {
                        MS_lokalisieren(j, true, MessBreite);

                        // Stripe 0 is always valid here, so the search for the nearest valid
                        // stripe to the left stops at 0 at the latest.
                        int ii = j - 1;
                        while (!MessStreifen[ii].valid) ii--;

                        for (int jj = ii + 1; jj < j; jj++)
                        {
                            // Stripes between two valid ones get integer linear interpolation:
                            // from von 51 at stripe 1 to von 141 at stripe 4, stripes 2 and 3 get
                            // 81 and 111. Their gray is resampled at the new center, but they stay
                            // invalid, so a lower level can still locate them with edge search.
                            MessStreifen[jj].von = MessStreifen[ii].von + (MessStreifen[j].von - MessStreifen[ii].von) * (jj - ii) / (j - ii);
                            MessStreifen[jj].bis = MessStreifen[ii].bis + (MessStreifen[j].bis - MessStreifen[ii].bis) * (jj - ii) / (j - ii);
                            Mittelpunkt = (MessStreifen[jj].von + MessStreifen[jj].bis) / 2;
                            MessStreifen[jj].Grauwert = (zeilengrauwert[Mittelpunkt] + zeilengrauwert[Mittelpunkt - 1] + zeilengrauwert[Mittelpunkt + 1]) / 3;
                        }

                        // To the right it interpolates up to the next valid stripe, searching no
                        // further than AnzStreifen - 1; when none is valid, the remaining stripes
                        // are pushed out by whole pitches from the one just located.
                        int kk = j + 1;
                        while (kk < AnzStreifen - 1 && !MessStreifen[kk].valid) kk++;

                        if (MessStreifen[kk].valid)
                        {
                            for (int jj = j + 1; jj < kk; jj++)
                            {
                                MessStreifen[jj].von = MessStreifen[j].von + (MessStreifen[kk].von - MessStreifen[j].von) * (jj - j) / (kk - j);
                                MessStreifen[jj].bis = MessStreifen[j].bis + (MessStreifen[kk].bis - MessStreifen[j].bis) * (jj - j) / (kk - j);
                                Mittelpunkt = (MessStreifen[jj].von + MessStreifen[jj].bis) / 2;
                                MessStreifen[jj].Grauwert = (zeilengrauwert[Mittelpunkt] + zeilengrauwert[Mittelpunkt - 1] + zeilengrauwert[Mittelpunkt + 1]) / 3;
                            }
                        }
                        else
                        {
                            for (int jj = j + 1; jj < AnzStreifen; jj++)
                            {
                                MessStreifen[jj].von = MessStreifen[j].von + (int)((jj - j) * streifenAbstand);
                                MessStreifen[jj].bis = MessStreifen[j].bis + (int)((jj - j) * streifenAbstand);
                                Mittelpunkt = (MessStreifen[jj].von + MessStreifen[jj].bis) / 2;
                                MessStreifen[jj].Grauwert = (zeilengrauwert[Mittelpunkt] + zeilengrauwert[Mittelpunkt - 1] + zeilengrauwert[Mittelpunkt + 1]) / 3;
                            }
                        }

                    }
                }
            }

            //bisher wurden nur die Streifen bearbeitet, die hoch genug beleuchtet sind, um
            //sich von ihren Nachbarn abheben zu können. Jetzt missts für die restlichen
            //10 bzw. 15 Streifen engesamt noch erledigt werden.

            bool still_filling = true;
            // Locates, without edge search, the stripes from 1 to 31 that the sweep left invalid.
            // Per round the preference is: both neighbours valid, then only the right one, then
            // the left one, a later pass running only when the earlier ones located nothing. A
            // round that locates nothing ends the loop, which happens after at most 31 calls since
            // each call marks its stripe valid. Stripe 32 is not filled here.
            while (still_filling)
            {
                still_filling = false;
                for (int i = 1; i < 32; i++)
                {
                    if (!MessStreifen[i].valid && MessStreifen[i + 1].valid && MessStreifen[i - 1].valid)
                    {
                        MS_lokalisieren(i, false, MessBreite);
                        still_filling = true;
                    }
                }
                if (!still_filling)
                {
                    for (int i = 1; i < 32; i++)
                    {
                        if (!MessStreifen[i].valid && MessStreifen[i + 1].valid && !MessStreifen[i - 1].valid)
                        {
                            MS_lokalisieren(i, false, MessBreite);
                            still_filling = true;
                        }
                    }
                }
                if (!still_filling)
                {
                    for (int i = 1; i < 32; i++)
                    {
                        if (!MessStreifen[i].valid && MessStreifen[i - 1].valid)
                        {
                            MS_lokalisieren(i, false, MessBreite);
                            still_filling = true;
                        }
                    }
                }

            }

            // Stripe 0's gray is kept at 1 or more.
            if (MessStreifen[0].Grauwert < 1) MessStreifen[0].Grauwert = 1;
            // Each gap between two stripes gets one background, the average of the left stripe's
            // right side and the right stripe's left side, written to both: 40 and 44 both become
            // 42. Running left to right, stripe i + 1's left side is set before its right side is
            // merged with the next stripe.
            for (int i = 0; i < 32; i++)
            {
                MessStreifen[i].Hintbis = (MessStreifen[i].Hintbis + MessStreifen[i + 1].Hintvon) / 2;
                MessStreifen[i + 1].Hintvon = MessStreifen[i].Hintbis;
            }

            // hier wurde das Missing value Problem ausgebessert 
            for (int i = 0; i < 33; i++) MessStreifen[i].Hintergrund = (MessStreifen[i].Hintvon + MessStreifen[i].Hintbis) / 2;

            // The chip background is the mean of the five lowest entries after sorting. UpSort
            // gets streifenzahl - 1 as length, so the last stripe's background is not sorted and
            // stays at the end of v.
            float[] v = new float[streifenzahl];
            for (int i = 0; i < streifenzahl; i++) v[i] = MessStreifen[i].Hintergrund;
            UpSort(ref v, streifenzahl - 1);
            hintergrund = ((v[0] + v[1] + v[2] + v[3] + v[4]) / 5);
        }

        //Referenz
        //Durchgang ohne Änderung des Streifenabstands
        public void LokalisiereAlleMessstreifen()
        {
            //Streifenabstand, MessBreite und Hintergrund lesen.
            JederWertZwischenSeinenNachbarn(ref zeilengrauwert, 1032);

            // Same steps as the overload taking a pitch, but pitch and stripe width both come from
            // the Ini instead of the width being half the pitch.
            streifenAbstand = Bio_Frame.Ini.StreifenAbstand;
            int MessBreite = Bio_Frame.Ini.StreifenBreite;

            //Hier relevant ist nur der streifenabstand
            //den der Rest wird sowieso ersetzt
            MessStreifen[0].von = 20;


            int Streifenblock = MessStreifen[0].von;

            int Mittelpunkt = Streifenblock + MessBreite / 2;
            MessStreifen[0].Grauwert = (zeilengrauwert[Mittelpunkt] + zeilengrauwert[Mittelpunkt - 1] + zeilengrauwert[Mittelpunkt + 1]) / 3;
            //Bis-Wert vorerst nur irgendwie geraten.
            MessStreifen[0].bis = MessStreifen[0].von + MessBreite;
            MessStreifen[0].Hintvon = Math.Max(zeilengrauwert[(MessStreifen[0].von - MessBreite / 2)], 1);
            MessStreifen[0].Hintbis = zeilengrauwert[MessStreifen[0].von + (int)((MessBreite + streifenAbstand) / 2.0)];

            MessStreifen[0].valid = true;
            MessStreifen[0].deutlich = true; //lokalisieren solle eigentlich nicht den Deutlichkeitswert ändern.

            MS_lokalisieren(0, true, MessBreite);

            float Streifenmitte0 = (MessStreifen[0].von + MessStreifen[0].bis) / 2;
            int RechterRand = (int)(Streifenmitte0 + streifenAbstand * 32.5 + 2);
            if (RechterRand > zeilengrauwert.Length)
                streifenAbstand = (float)((zeilengrauwert.Length - Streifenmitte0 - 2) / 32.5);

            for (int i = 1; i < 33; i++)
            {

                MessStreifen[i].valid = false;
                MessStreifen[i].deutlich = false;
                //In diesem Schritt liegen die Streifen nur nach dem vorgegebenen
                //Streifenabstand (oder ersatzweise durch früher mal gemessene aktüllere Werte).
                Streifenblock = (int)(Streifenmitte0 + i * streifenAbstand);
                MessStreifen[i].von = Streifenblock - MessBreite / 2 + 1;
                MessStreifen[i].bis = Streifenblock + MessBreite / 2 - 1;
                Mittelpunkt = Streifenblock;
                MessStreifen[i].Grauwert = (zeilengrauwert[Mittelpunkt] + zeilengrauwert[Mittelpunkt - 1] + zeilengrauwert[Mittelpunkt + 1]) / 3;
                Mittelpunkt = Streifenblock - (int)(streifenAbstand / 2);
                MessStreifen[i].Hintvon = Math.Min(zeilengrauwert[Mittelpunkt], Math.Min(zeilengrauwert[Mittelpunkt - 1], zeilengrauwert[Mittelpunkt + 1]));
                Mittelpunkt += (int)(streifenAbstand);
                MessStreifen[i].Hintbis = Math.Min(zeilengrauwert[Mittelpunkt], Math.Min(zeilengrauwert[Mittelpunkt - 1], zeilengrauwert[Mittelpunkt + 1]));

            }

            int AnzStreifen;
            float Grenze;
            if (Chip33 == false)
            {
                //Bei einem 28er (alten) Chip ist der Streifen 32 der Standard-Index. Ansonsten für Allergene verwendbar.

                //Ausgehend von der Mitte jedes Streifens wird die Suche auf jeden Streifen verbreitert, solange wie der 
                //gemessene Grauwert höher als der des Hintergrundes ist. Im Anschluss werden die nicht valid'en Streifen durch
                //Interpolieren aufgefüllt.
                AnzStreifen = 28;
                MS_lokalisieren(1, true, MessBreite);
                MS_lokalisieren(2, true, MessBreite);
                MS_lokalisieren(3, true, MessBreite);
                if (MessStreifen[4].Grauwert > MessStreifen[3].Hintbis + 10.0)
                {
                    MS_lokalisieren(4, true, MessBreite);
                    Grenze = MessStreifen[4].Grauwert - 1;
                }
                else
                {
                    Grenze = (MessStreifen[3].Grauwert + MessStreifen[3].Hintbis) / 2;
                }
            }
            else
            {
                //Bei einem 33er (neuen) Chip ist der Streifen 33 der Standard-Index. Ansonsten für Allergene verwendbar.
                AnzStreifen = 33;
                //Durch Hochrechnung der letzten beiden Streifen aufs Ende der Zeile bekommt man grob die Position des letzten Streifens,
                //wenn dieser nicht klar angedeutet war. (bei 28er nicht so gut möglich, da die beiden letzten Streifen zu eng beisammen liegen.)
                MS_lokalisieren(31, true, MessBreite);
                Streifenblock = (int)((MessStreifen[31].von + MessStreifen[31].bis) / 2.0 + streifenAbstand);
                MessStreifen[32].von = Streifenblock - MessBreite / 2 + 1;
                MessStreifen[32].bis = Streifenblock + MessBreite / 2 - 1;
                MessStreifen[32].Grauwert = (zeilengrauwert[Streifenblock] + zeilengrauwert[Streifenblock - 1] + zeilengrauwert[Streifenblock + 1]) / 3; ;
                Mittelpunkt = Streifenblock - (int)(streifenAbstand / 2);
                MessStreifen[32].Hintvon = Math.Min(zeilengrauwert[Mittelpunkt], Math.Min(zeilengrauwert[Mittelpunkt - 1], zeilengrauwert[Mittelpunkt + 1]));
                Mittelpunkt += (int)(streifenAbstand);
                if (Mittelpunkt + 1 >= zeilengrauwert.Length) Mittelpunkt = zeilengrauwert.Length - 2;
                MessStreifen[32].Hintbis = Math.Min(zeilengrauwert[Mittelpunkt], Math.Min(zeilengrauwert[Mittelpunkt - 1], zeilengrauwert[Mittelpunkt + 1]));

                if (MessStreifen[32].Grauwert > MessStreifen[31].Hintbis + 10.0)
                {
                    MS_lokalisieren(32, true, MessBreite);
                    Grenze = MessStreifen[32].Grauwert - 1;
                }
                else
                {
                    Grenze = (MessStreifen[31].Grauwert + MessStreifen[31].Hintbis) / 2;
                }
            }

            for (int i = (int)(MessStreifen[0].Grauwert); i >= Grenze; i--)
            {
                for (int j = 1; j < AnzStreifen; j++)
                {
                    if (!MessStreifen[j].valid && (MessStreifen[j].Grauwert >= i))
                    {
                        MS_lokalisieren(j, true, MessBreite);

                        int ii = j - 1;
                        while (!MessStreifen[ii].valid) ii--;

                        for (int jj = ii + 1; jj < j; jj++)
                        {
                            MessStreifen[jj].von = MessStreifen[ii].von + (MessStreifen[j].von - MessStreifen[ii].von) * (jj - ii) / (j - ii);
                            MessStreifen[jj].bis = MessStreifen[ii].bis + (MessStreifen[j].bis - MessStreifen[ii].bis) * (jj - ii) / (j - ii);
                            Mittelpunkt = (MessStreifen[jj].von + MessStreifen[jj].bis) / 2;
                            MessStreifen[jj].Grauwert = (zeilengrauwert[Mittelpunkt] + zeilengrauwert[Mittelpunkt - 1] + zeilengrauwert[Mittelpunkt + 1]) / 3;
                        }

                        int kk = j + 1;
                        while (kk < AnzStreifen - 1 && !MessStreifen[kk].valid) kk++;

                        if (MessStreifen[kk].valid)
                        {
                            for (int jj = j + 1; jj < kk; jj++)
                            {
                                MessStreifen[jj].von = MessStreifen[j].von + (MessStreifen[kk].von - MessStreifen[j].von) * (jj - j) / (kk - j);
                                MessStreifen[jj].bis = MessStreifen[j].bis + (MessStreifen[kk].bis - MessStreifen[j].bis) * (jj - j) / (kk - j);
                                Mittelpunkt = (MessStreifen[jj].von + MessStreifen[jj].bis) / 2;
                                MessStreifen[jj].Grauwert = (zeilengrauwert[Mittelpunkt] + zeilengrauwert[Mittelpunkt - 1] + zeilengrauwert[Mittelpunkt + 1]) / 3;
                            }
                        }
                        else
                        {
                            for (int jj = j + 1; jj < AnzStreifen; jj++)
                            {
                                MessStreifen[jj].von = MessStreifen[j].von + (int)((jj - j) * streifenAbstand);
                                MessStreifen[jj].bis = MessStreifen[j].bis + (int)((jj - j) * streifenAbstand);
                                Mittelpunkt = (MessStreifen[jj].von + MessStreifen[jj].bis) / 2;
                                MessStreifen[jj].Grauwert = (zeilengrauwert[Mittelpunkt] + zeilengrauwert[Mittelpunkt - 1] + zeilengrauwert[Mittelpunkt + 1]) / 3;
                            }
                        }

                    }
                }
            }//ende loop

            //bisher wurden nur die Streifen bearbeitet, die hoch genug beleuchtet sind, um
            //sich von ihren Nachbarn abheben zu können. Jetzt missts für die restlichen
            //10 bzw. 15 Streifen engesamt noch erledigt werden.

            bool still_filling = true;
            while (still_filling)
            {
                still_filling = false;
                for (int i = 1; i < 32; i++)
                {
                    if (!MessStreifen[i].valid && MessStreifen[i + 1].valid && MessStreifen[i - 1].valid)
                    {
                        MS_lokalisieren(i, false, MessBreite);
                        still_filling = true;
                    }
                }
                if (!still_filling)
                {
                    for (int i = 1; i < 32; i++)
                    {
                        if (!MessStreifen[i].valid && MessStreifen[i + 1].valid && !MessStreifen[i - 1].valid)
                        {
                            MS_lokalisieren(i, false, MessBreite);
                            still_filling = true;
                        }
                    }
                }
                if (!still_filling)
                {
                    for (int i = 1; i < 32; i++)
                    {
                        if (!MessStreifen[i].valid && MessStreifen[i - 1].valid)
                        {
                            MS_lokalisieren(i, false, MessBreite);
                            still_filling = true;
                        }
                    }
                }

            }

            if (MessStreifen[0].Grauwert < 1) MessStreifen[0].Grauwert = 1;
            for (int i = 0; i < 32; i++)
            {
                MessStreifen[i].Hintbis = (MessStreifen[i].Hintbis + MessStreifen[i + 1].Hintvon) / 2;
                MessStreifen[i + 1].Hintvon = MessStreifen[i].Hintbis;
            }

            // hier wurde das Missing value Problem ausgebessert 
            for (int i = 0; i < 33; i++) MessStreifen[i].Hintergrund = (MessStreifen[i].Hintvon + MessStreifen[i].Hintbis) / 2;

            float[] v = new float[streifenzahl];
            for (int i = 0; i < streifenzahl; i++) v[i] = MessStreifen[i].Hintergrund;
            UpSort(ref v, streifenzahl - 1);
            hintergrund = ((v[0] + v[1] + v[2] + v[3] + v[4]) / 5);
        }


        //Nach der Vermessung ist MessStreifen so ausgefüllt, dass von "von" bis "bis" in jeder Zeile der gemessene Teststreifen"bereich"
        //plus jeweils 1 Pixel vor und nach dem Bereich liegt. Es ist zulässig, dass von den Nachbarstreifen Teile in diesen Bereich hineinlaufen.
        //Allerdings mit der Einschränkung, dass unvermessene Streifen von="bis"=0.
        //MessStreifen[i].Grauwert = Graumittelerwert der Messungen von "von" bis "bis" einschliesslich.
        //MessStreifen[i].Hintvon  = Mittelwert von drei Punkten links vom 1.MessStreifen[i].Grauwert
        //MessStreifen[i].Hintbis  = dito rechts.
        public void KorrigiereStandards()
        {
        }


        /// <summary>
        /// Fills standardgrau from the current stripe grays and background. 33-stripe chips have
        /// three standards (0, 31, 32) in slots 2 to 4, and slots 0 and 1 are synthesized above
        /// them: stripe 0 at 200 gives slot 0 = 227.5 and slot 1 = 213.75. 28-stripe chips take
        /// slots 0 to 4 from stripes 0 to 4. Slot 5 is the background at call time, so calling it
        /// before or after a step that moves hintergrund changes the slopes.
        /// </summary>
        public void SetStandardGrau()
        {
            if (Chip33)
            {
                standardgrau[2] = MessStreifen[0].Grauwert;
                standardgrau[3] = MessStreifen[31].Grauwert;
                standardgrau[4] = MessStreifen[32].Grauwert;
                standardgrau[0] = (MessStreifen[0].Grauwert + 255) / 2.0f;
                standardgrau[1] = (standardgrau[0] + standardgrau[2]) / 2.0f;
            }
            else
            {
                standardgrau[0] = MessStreifen[0].Grauwert;
                standardgrau[1] = MessStreifen[1].Grauwert;
                standardgrau[2] = MessStreifen[2].Grauwert;
                standardgrau[3] = MessStreifen[3].Grauwert;
                standardgrau[4] = MessStreifen[4].Grauwert;
            }

            standardgrau[5] = hintergrund;
        }

        /// <summary>
        /// Removes local background influence from stripe grays. For APEX48 the chip background is
        /// first re-estimated as 80 % of the mean stripe background, ignoring values of 250 and up,
        /// plus 20 % of the old one: mean 100 and old 90 give 98. With every stripe at 250 or more
        /// the mean part is 0 and the background drops to 20 % of its old value.
        /// </summary>
        private void KorrigiereHintergruende()
        {
            int ppm;
            if (Source == "APEX48")
            {
                float oldhintergrund = hintergrund;

                double hintsum = 0;
                int anzahl = 0;
                for (int i = 0; i < streifenzahl; i++)
                {
                    if (MessStreifen[i].Hintergrund < 250) {
                        hintsum += MessStreifen[i].Hintergrund;
                        anzahl++;
                    }
                }
                if (anzahl == 0) anzahl = 1;
                double gewicht = 0.8;
                hintergrund = (float)(gewicht * (hintsum / anzahl) + (1 - gewicht) * oldhintergrund);
            }

            // ppm caps the subtraction below: 30, or 10 for APEX48, halved on 33-stripe chips to
            // 15 or 5.
            ppm = 30;
            if (Source == "APEX48") ppm = 10;
            if (Is_Chip33)
            {
                ppm /= 2;

                // On 33-stripe chips stripes 1 to streifenzahl - 3 are corrected, which with 33
                // stripes leaves out the standards 0, 31 and 32. A background below 90 % of the
                // chip background raises the gray by the full difference; one above 110 % lowers
                // it by a quarter of the excess. With chip background 100, a local 80 adds 20 and
                // a local 120 subtracts 5.
                for (int i = 1; i < streifenzahl - 2; i++)
                {
                    MessStreifen[i].korrektur = 0;
                    if (MessStreifen[i].Hintergrund < (0.9 * hintergrund))
                    {
                        MessStreifen[i].korrektur = 1;
                        MessStreifen[i].Grauwert += (hintergrund - MessStreifen[i].Hintergrund) / 1;  // alle  *1
                    }
                    if (MessStreifen[i].Hintergrund > (1.1 * hintergrund))
                    {
                        MessStreifen[i].korrektur = -1;
                        MessStreifen[i].Grauwert += (hintergrund - MessStreifen[i].Hintergrund) / 4;  // bringt noch Punkte 8 im Besten                   
                    }

                    // With d the excess of the local background over the chip background, corr = d
                    // * ppm / (d + ppm) grows with d but stays under ppm: with ppm 15, d = 15
                    // gives 7.5 and d = 45 gives 11.25. When corr would exceed the gray, the gray
                    // is halved instead of reduced by corr.
                    float localdelta = Math.Max(0, MessStreifen[i].Hintergrund - hintergrund);
                    float corr = localdelta * ppm / (localdelta + ppm);
                    if (corr > MessStreifen[i].Grauwert)
                    {
                        MessStreifen[i].Grauwert = MessStreifen[i].Grauwert / 2;
                    }
                    else
                        MessStreifen[i].Grauwert = MessStreifen[i].Grauwert - corr;
                }
            }
            else
            {
                // On 28-stripe chips every stripe, standards included, only gets its korrektur
                // flag, with no additive shift, then the same capped subtraction; each stripe's
                // values are written to the console.
                for (int i = 0; i < streifenzahl; i++)
                {
                    MessStreifen[i].korrektur = 0;
                    if (MessStreifen[i].Hintergrund < (0.9 * hintergrund))
                    {
                        MessStreifen[i].korrektur = 1;
                    }
                    if (MessStreifen[i].Hintergrund > (1.1 * hintergrund))
                    {
                        MessStreifen[i].korrektur = -1;
                    }

                    float localdelta = Math.Max(0, MessStreifen[i].Hintergrund - hintergrund);
                    float oldgw = MessStreifen[i].Grauwert;
                    float corr = localdelta * ppm / (localdelta + ppm);
                    if (corr > MessStreifen[i].Grauwert)
                    {
                        MessStreifen[i].Grauwert = MessStreifen[i].Grauwert / 2;
                    }
                    else
                         MessStreifen[i].Grauwert = MessStreifen[i].Grauwert - corr;


                    Console.WriteLine(LfdNr + " lfd: " + i + " #: " + MessStreifen[i].Hintergrund + " lH: " + hintergrund + " ld: " + localdelta + " newld:  " + corr + " war: " + oldgw + " ist: " + MessStreifen[i].Grauwert);
                }
            }
        }

        /// <summary>
        /// Saves stripes 0 to 32 and the background; each struct element is copied by value.
        /// </summary>
        public void backupMessstreifen()
        {
            for (int i = 0; i < 33; i++)
            {
                BackupedMessStreifen[i] = MessStreifen[i];
            }

            _hintergrundBackup = _hintergrund;
        }

        /// <summary>
        /// Inverse of backupMessstreifen, used only by ReEvaluate.
        /// </summary>
        private void restoreMessstreifen()
        {
            for (int i = 0; i < 33; i++)
            {
                MessStreifen[i] = BackupedMessStreifen[i];
            }

            _hintergrund = _hintergrundBackup;
        }

        /// <summary>
        /// Turns located stripes into results. The backup comes first so ReEvaluate can start from
        /// the same stripes; the 28-stripe swap repair runs before and after the background
        /// correction; standardgrau is taken from the corrected grays. The ordering checks then
        /// adjust stripe grays and hintergrund, while the slopes below still use the standardgrau
        /// taken before them. bmp_source is stored for ReEvaluate.
        /// </summary>
        public void Evaluate(string bmp_source)
        {
            float Gsoll1, Gsoll2, Gsoll3, Gsoll4, Gsoll5, Gsoll6;		// Soll-Grauwerte

            backupMessstreifen();

            OCRBitmap_source = bmp_source;

            repariereGrauwerte();

            int i;

            KorrigiereHintergruende();
            
            SetStandardGrau();

            KorrigiereStandards();

            // Repeated because the background correction changes grays and can newly bring stripes
            // 0 and 1 within 5 of each other.
            repariereGrauwerte();

            SetStandardGrau();

            // The penalty restarts at 0 and the standard check for the chip type adds the first
            // part.
            invalid = 0;
            if (Chip33)
                invalid += Invalid_3_Standards(bmp_source);
            else
                invalid += Invalid_5_Standards(bmp_source);

            // Six target grays, paired with standardgrau 0 to 5.
            Gsoll1 = Bio_Frame.Ini.m_Gsoll[0];
            Gsoll2 = Bio_Frame.Ini.m_Gsoll[1];
            Gsoll3 = Bio_Frame.Ini.m_Gsoll[2];
            Gsoll4 = Bio_Frame.Ini.m_Gsoll[3];
            Gsoll5 = Bio_Frame.Ini.m_Gsoll[4];
            Gsoll6 = Bio_Frame.Ini.m_Gsoll[5];

            // Autoimmune and infectology kits replace all six targets.
            if (Is_AutoimmunOrInfectology)
            {
                Gsoll1 = Bio_Frame.Ini.m_Gsoll_Autoimmun[0];
                Gsoll2 = Bio_Frame.Ini.m_Gsoll_Autoimmun[1];
                Gsoll3 = Bio_Frame.Ini.m_Gsoll_Autoimmun[2];
                Gsoll4 = Bio_Frame.Ini.m_Gsoll_Autoimmun[3];
                Gsoll5 = Bio_Frame.Ini.m_Gsoll_Autoimmun[4];
                Gsoll6 = Bio_Frame.Ini.m_Gsoll_Autoimmun[5];
            }

            korrigierterHintergrund = Gsoll6;

            // Each slope is the measured gray step between two neighbouring standards divided by
            // their target step: standardgrau 4 at 100 over a background of 60, with targets 110
            // and 50, gives S45 = 40 / 60 ≈ 0.67. Two equal targets make the float division
            // infinite or NaN.
            float S45 = (standardgrau[4] - standardgrau[5]) / (Gsoll5 - Gsoll6);  // Grau Urinkonc 1 bis Urinkonz 0
            float S34 = (standardgrau[3] - standardgrau[4]) / (Gsoll4 - Gsoll5);
            float S23 = (standardgrau[2] - standardgrau[3]) / (Gsoll3 - Gsoll4);
            float S12 = (standardgrau[1] - standardgrau[2]) / (Gsoll2 - Gsoll3);
            float S01 = (standardgrau[0] - standardgrau[1]) / (Gsoll1 - Gsoll2);

            int FehlerlimitS = Bio_Frame.Ini.m_FToleranz;	// 3 %-Toleranz
            // APEX sources double the tolerance; as it is divided by 10 for the upper bound and by
            // 100 for the lower one, the upper bound widens ten times as much.
            if (bmp_source == "APEX48" || bmp_source == "APEX"  ) FehlerlimitS = FehlerlimitS * 2;

            // S01 is left out of both range checks; on 33-stripe chips both of its standards are
            // synthesized from stripe 0.
            double Smax = Math.Max(Math.Max(S45, S34), Math.Max(S23, S12));
            
            // With tolerance 3 the slope may reach 1.2; above that up to 1.5 adds 10, and beyond
            // 1.5 adds (int)((Smax - 1.1) * 10), for example 12 at Smax 2.3.
            if (Smax > (0.9)+(FehlerlimitS / 10.0))         // Maximal erlaubte Steigung des Geradenstücks (45 % über Optimum)
            {
                if (Smax > (1.2)+(FehlerlimitS / 10.0))     // Überschreitung ist schon eine Stufe schlimmer bei Über 45% -> 120%
                {
                    increase_invalid((int)((Smax - 1.1) * 10.0));
                }
                else
                {
                    increase_invalid(10);
                }
                signal_invalid("Steigung der Korrekturfunktion zu groß", Smax);
            }
            double Smin = Math.Min(Math.Min(S45, S34), Math.Min(S23, S12));
            // With tolerance 3 the lower bound is 0.47; down to 0.37 adds 10, below that
            // (int)((0.45 - Smin) * 100), about 25 at Smin 0.2.
            if (Smin < (0.5)-(FehlerlimitS / 100.0))        // Minimal erlaubte Steigung des Geradenstücks -> 50% (und wieder -> 100% minus 3%)
            {
                if (Smin < (0.4)-(FehlerlimitS / 100.0))    // Überschreitung ist schon eine Stufe schlimmer -> 0%
                {
                    increase_invalid((int)((0.45 - Smin) * 100.0));
                }
                else
                {
                    increase_invalid(10);
                }
                signal_invalid("Steigung der Korrekturfunktion zu klein", Smin);
            }
            steigungen[0] = S01;
            steigungen[1] = S12;
            steigungen[2] = S23;
            steigungen[3] = S34;
            steigungen[4] = S45;

            //Durch Abtasten der Bilder ermittelter Grauwert steht in MessStreifen[i].Grauwert,
            //auf diesen werden Korrekturfunktionen angewandt.
            for (i = 0; i < streifenzahl; i++)
            {
                // Piecewise linear map: the gray picks its segment by the standardgrau bounds from
                // the lowest up and is moved so each standard lands on its target. With
                // standardgrau 5 = 60, S45 ≈ 0.67 and Gsoll6 = 50, a gray of 90 becomes 50 + 30 /
                // 0.67 ≈ 95. Grays above standardgrau 1 extrapolate with S01 and grays below the
                // background with S45; the bounds assume standardgrau falls from index 1 to 5.
                float grau = MessStreifen[i].Grauwert;
                //Durch Hintergrundbeleuchtung beeinflussten Grauwert korrigieren.
                if (grau < standardgrau[4])
                    MessStreifen[i].KorrGrauwert = (grau = Gsoll6 + (grau - standardgrau[5]) / S45);
                else if (grau < standardgrau[3])
                    MessStreifen[i].KorrGrauwert = (grau = Gsoll5 + (grau - standardgrau[4]) / S34);
                else if (grau < standardgrau[2])
                    MessStreifen[i].KorrGrauwert = (grau = Gsoll4 + (grau - standardgrau[3]) / S23);
                else if (grau < standardgrau[1])
                    MessStreifen[i].KorrGrauwert = (grau = Gsoll3 + (grau - standardgrau[2]) / S12);
                else
                    MessStreifen[i].KorrGrauwert = (grau = Gsoll2 + (grau - standardgrau[1]) / S01);



                //Grauwert in U umrechnen.
                double uwert = Bio_Frame.Ini.KorrGrau2Uwert(grau, Is_AutoimmunOrInfectology);
                // Rounding by size: 0.4567 becomes 0.46, 4.567 becomes 4.6, 45.6 becomes 46, and
                // anything above 500000 is capped there.
                if (uwert < 1.0)
                    uwert = Math.Round(uwert, 2);
                else if (uwert < 10.0)
                    uwert = Math.Round(uwert, 1);
                else
                    uwert = (float)(Math.Min(500000.0, Math.Round(uwert, 0)));
                SetUwert(uwert, i);

                string allergie = String.Empty;
                if (testkit != -1) allergie = Bio_Frame.Ini.m_Kits[TestKit].Allergen[i];
            }// schleife für 28/33 anzahl Streifen

            // Deviation of the current pitch from 30.1875 rows.
            float streifenabstand_abweichung = streifenAbstand - 30.1875f;

            // A chip with more than 9 penalty points only reports a pitch off by more than 0.4.
            // Otherwise a non-APEX chip within 0.6 moves the shared Ini pitch, 3 parts measured, 2
            // parts stored and 1 part 30.1875: measured 30.4 with stored 30.2 gives about 30.298,
            // which later chips start from.
            if (invalid > 9)
            {
                //Unzuverlässige Justage
                if (Math.Abs(streifenabstand_abweichung) > 0.4)
                    signal_invalid("Balkenabstand falsch", (streifenAbstand - 30.1875f));
            }
            else
            {
                // Der Streifenabstand soll ruhig behutsam nachgestellt werden im Betrieb
                if (bmp_source != "APEX48" && bmp_source != "APEX")
                {
                    if (Math.Abs(streifenabstand_abweichung) <= 0.6)
                        Bio_Frame.Ini.SetStreifenAbstand((3.0f * streifenAbstand + 2.0f * Bio_Frame.Ini.StreifenAbstand + 30.1875f) / 6.0f);
                }

                // Nachdem der Streifenabstand fast stimmt jetzt noch mal nachschauen, ob der letzte Streifen nicht mit dem Abstand
                // zwischen den beiden letzten Streifen geteilt durch 33 ab dem Startstreifen generell in die Flucht passt.
                if (Chip33 == false) return;
                // On 33-stripe chips the pitch is averaged with the span from stripe 0's center to
                // stripe 32's bis divided by 32. Each edge-located stripe from 1 to 31 is then
                // compared with its place on the line from stripe 0's center to stripe 32's; the
                // start value 6 hides smaller offsets, and more than 15 adds 45. Centers 27 and
                // 993 put stripe 16 at 510, so one found at 526 is 16 off.
                int x0 = (MessStreifen[0].von + MessStreifen[0].bis) / 2;
                int x32 = (MessStreifen[32].von + MessStreifen[32].bis) / 2;
                float lokaler_streifen_abstand = MessStreifen[32].bis - x0;
                streifenAbstand = (streifenAbstand + lokaler_streifen_abstand / 32.0f) / 2.0f;
                int maxVersatz = 6;
                for (i = 1; i < 32; i++)
                {
                    if (MessStreifen[i].deutlich == true)
                    {
                        int sollMitte = x0 + (((i) * (x32 - x0)) / 32);
                        int istMitte = (MessStreifen[i].von + MessStreifen[i].bis) / 2;
                        int versatz = Math.Abs(sollMitte - istMitte);
                        if (versatz > maxVersatz)
                            maxVersatz = versatz;
                    }
                }
                if (maxVersatz > 15)
                {
                    invalid += 45;
                    signal_invalid("Streifen nicht äquidistant", maxVersatz);
                }
            }
        }

        /// <summary>
        /// Restores stripes and background from Evaluate's backup, relocates with the non-searching
        /// pass (Ini pitch and width, whatever the source), then repeats Evaluate's steps with the
        /// source Evaluate stored.
        /// </summary>
        public void ReEvaluate()
        {
            restoreMessstreifen();

            // Backup ZUrückladen
            _korrigierterHintergrund = 0;

            LokalisiereAlleMessstreifen();
            // The background computed by the relocation is replaced by the backed-up one.
            _hintergrund = this._hintergrundBackup;

            repariereGrauwerte();

            int i;

            KorrigiereHintergruende();

            // Unlike Evaluate, standardgrau is taken only once, before the second swap repair.
            SetStandardGrau();
            KorrigiereStandards();

            repariereGrauwerte();

            invalid = 0;
            if (Chip33)
                invalid += Invalid_3_Standards(OCRBitmap_source);
            else
                invalid += Invalid_5_Standards(OCRBitmap_source);

            float Gsoll1 = Bio_Frame.Ini.m_Gsoll[0];
            float Gsoll2 = Bio_Frame.Ini.m_Gsoll[1];
            float Gsoll3 = Bio_Frame.Ini.m_Gsoll[2];
            float Gsoll4 = Bio_Frame.Ini.m_Gsoll[3];
            float Gsoll5 = Bio_Frame.Ini.m_Gsoll[4];
            float Gsoll6 = Bio_Frame.Ini.m_Gsoll[5];

            if (Is_AutoimmunOrInfectology)
            {
                Gsoll1 = Bio_Frame.Ini.m_Gsoll_Autoimmun[0];
                Gsoll2 = Bio_Frame.Ini.m_Gsoll_Autoimmun[1];
                Gsoll3 = Bio_Frame.Ini.m_Gsoll_Autoimmun[2];
                Gsoll4 = Bio_Frame.Ini.m_Gsoll_Autoimmun[3];
                Gsoll5 = Bio_Frame.Ini.m_Gsoll_Autoimmun[4];
                Gsoll6 = Bio_Frame.Ini.m_Gsoll_Autoimmun[5];
            }

            korrigierterHintergrund = Gsoll6;

            float S45 = (standardgrau[4] - standardgrau[5]) / (Gsoll5 - Gsoll6);  // Grau Urinkonc 1 bis Urinkonz 0
            float S34 = (standardgrau[3] - standardgrau[4]) / (Gsoll4 - Gsoll5);
            float S23 = (standardgrau[2] - standardgrau[3]) / (Gsoll3 - Gsoll4);
            float S12 = (standardgrau[1] - standardgrau[2]) / (Gsoll2 - Gsoll3);
            float S01 = (standardgrau[0] - standardgrau[1]) / (Gsoll1 - Gsoll2);

            double Smax = Math.Max(Math.Max(S45, S34), Math.Max(S23, S12));
            // Unlike Evaluate, the tolerance is not doubled for APEX sources here.
            if (Smax > (0.9) + (Bio_Frame.Ini.m_FToleranz / 10.0))
            {
                if (Smax > (1.2) + (Bio_Frame.Ini.m_FToleranz / 10.0)) increase_invalid((int)((Smax - 1.1) * 10.0)); else increase_invalid(10);
                signal_invalid("Steigung der Korrekturfunktion zu groß", Smax);
            }
            double Smin = Math.Min(Math.Min(S45, S34), Math.Min(S23, S12));
            if (Smin < (0.5) - (Bio_Frame.Ini.m_FToleranz / 100.0))
            {
                if (Smin < (0.4) - (Bio_Frame.Ini.m_FToleranz / 100.0)) increase_invalid((int)((0.45 - Smin) * 100.0)); else increase_invalid(10);
                signal_invalid("Steigung der Korrekturfunktion zu klein", Smin);
            }
            steigungen[0] = S01;
            steigungen[1] = S12;
            steigungen[2] = S23;
            steigungen[3] = S34;
            steigungen[4] = S45;
            for (i = 0; i < streifenzahl; i++)
            {
                float grau = MessStreifen[i].Grauwert;
                if (grau < standardgrau[4])
                    MessStreifen[i].KorrGrauwert = (grau = Gsoll6 + (grau - standardgrau[5]) / S45);
                else if (grau < standardgrau[3])
                    MessStreifen[i].KorrGrauwert = (grau = Gsoll5 + (grau - standardgrau[4]) / S34);
                else if (grau < standardgrau[2])
                    MessStreifen[i].KorrGrauwert = (grau = Gsoll4 + (grau - standardgrau[3]) / S23);
                else if (grau < standardgrau[1])
                    MessStreifen[i].KorrGrauwert = (grau = Gsoll3 + (grau - standardgrau[2]) / S12);
                else
                    MessStreifen[i].KorrGrauwert = (grau = Gsoll2 + (grau - standardgrau[1]) / S01);

                double uwert = Bio_Frame.Ini.KorrGrau2Uwert(grau, Is_AutoimmunOrInfectology);

                if (uwert < 1.0)
                    uwert = Math.Round(uwert, 2);
                else if (uwert < 10.0)
                    uwert = Math.Round(uwert, 1);
                else
                    uwert = (float)(Math.Min(500000.0, Math.Round(uwert, 0)));
                SetUwert(uwert, i);

                string allergie = String.Empty;
                if (testkit != -1) allergie = Bio_Frame.Ini.m_Kits[TestKit].Allergen[i];
            }

            float abweichung = streifenAbstand - 30.1875f;
            if (invalid > 9)
            {
                //Unzuverlässige Justage
                if (Math.Abs(abweichung) > 0.4)
                    signal_invalid("Balkenabstand falsch", (streifenAbstand - 30.1875f));
            }
            else
            {
                // Unlike Evaluate, the Ini pitch is nudged for every source.
                if (Math.Abs(abweichung) <= 0.6)
                    Bio_Frame.Ini.SetStreifenAbstand((3.0f * streifenAbstand + 2.0f * Bio_Frame.Ini.StreifenAbstand + 30.1875f) / 6.0f);
                // Nachdem der Streifenabstand fast stimmt jetzt noch mal nachschauen, ob der letzte Streifen nicht mit dem Abstand
                // zwischen den beiden letzten Streifen geteilt durch 33 ab dem Startstreifen generell in die Flucht passt.
                if (Chip33 == false) return;
                int x0 = (MessStreifen[0].von + MessStreifen[0].bis) / 2;
                int x32 = (MessStreifen[32].von + MessStreifen[32].bis) / 2;
                float lokaler_streifen_abstand = MessStreifen[32].bis - x0;
                streifenAbstand = (streifenAbstand + lokaler_streifen_abstand / 32.0f) / 2.0f;
                int maxVersatz = 6;
                for (i = 1; i < 32; i++)
                {
                    if (MessStreifen[i].deutlich == true)
                    {
                        int sollMitte = x0 + (((i) * (x32 - x0)) / 32);
                        int istMitte = (MessStreifen[i].von + MessStreifen[i].bis) / 2;
                        int versatz = Math.Abs(sollMitte - istMitte);
                        if (versatz > maxVersatz)
                            maxVersatz = versatz;
                    }
                }
                if (maxVersatz > 15)
                {
                    invalid += 45;
                    signal_invalid("Streifen nicht äquidistant", maxVersatz);
                }

            }
        }

        //Chip-Invalid-Kriterien prüfen.
        //Bekannte Werte in den Standards.
        //Aufsteigende Konzentration der Standards.
        //Aufsteigende Werte der Standards.

        //28er Chip Kriterium 2 wird nicht kontrolliert.

        //Das Ergebnis ist ein von 0 (=gültig) verschiedener errechneter Wert für die Invalidität.
        private int Invalid_3_Standards(string bmp_source)
        {
            // Checks the three standards of a 33-stripe chip. A standard whose gray lies below its
            // own background adds 100 for any source; pn, the cost per ordering step, drops to 30
            // for APEX sources only after that.
            int pen = 0;
            bool fertig = false;
            int pn = 100;
            if (MessStreifen[0].Grauwert < MessStreifen[0].Hintergrund) { pen += pn; signal_invalid("Standard fehlt: ", 0); }
            if (MessStreifen[31].Grauwert < MessStreifen[31].Hintergrund) { pen += pn; signal_invalid("Standard fehlt: ", 31); }
            if (MessStreifen[32].Grauwert < MessStreifen[32].Hintergrund) { pen += pn; signal_invalid("Standard fehlt: ", 32); }

            if (bmp_source == "APEX48" || bmp_source == "APEX") pn = 30;
            // Repeats until a full pass changes nothing. Each pass enforces stripe 0 <=
            // standardgrau[1] - 3 (cost 9), stripe 0 >= stripe 31 + 3, stripe 31 >= stripe 32 + 3
            // and stripe 32 >= background + 3, pushing a violating pair apart by 1 on each side
            // and adding pn. Stripe 31 at 120 and stripe 32 at 119 become 121 and 118 in one pass.
            // These are the grays later converted to U values.
            while (!fertig)
            {
                fertig = true;
                // As standardgrau[1] is 0.75 * gray + 63.75 of stripe 0, this fires only when
                // stripe 0 is above 243.
                if (MessStreifen[0].Grauwert > standardgrau[1] - 3.0)
                {
                    MessStreifen[0].Grauwert = standardgrau[1] - 3;
                    pen += 9; //invalid ist 2,5% falsch. (hardware komfortabel)
                    fertig = false;

                }
                if (MessStreifen[0].Grauwert < MessStreifen[31].Grauwert + 3.0)
                {
                    MessStreifen[0].Grauwert = Math.Max(MessStreifen[31].Grauwert, MessStreifen[0].Grauwert);
                    MessStreifen[0].Grauwert += 1; MessStreifen[31].Grauwert -= 1;
                    pen += pn;  //invalid ist 0% falsch. (hardware exakt auf rot peilen)
                    fertig = false;
                }
                if (MessStreifen[31].Grauwert < MessStreifen[32].Grauwert + 3.0)
                {
                    MessStreifen[31].Grauwert = Math.Max(MessStreifen[32].Grauwert, MessStreifen[31].Grauwert);
                    MessStreifen[31].Grauwert += 1; MessStreifen[32].Grauwert -= 1;
                    pen += pn;
                    fertig = false;
                }
                if (MessStreifen[32].Grauwert < hintergrund + 3.0)
                {
                    MessStreifen[32].Grauwert = Math.Max(MessStreifen[32].Grauwert, hintergrund);
                    MessStreifen[32].Grauwert += 1; hintergrund -= 1;
                    pen += pn;
                    fertig = false;
                }
                // Runs every pass, but signal_invalid shows at most one box per chip.
                if (pen > 8) signal_invalid("Standards haben falsche Reihenfolge", pen);
            }
            if (bmp_source == "APEX48") return pen;
            if (bmp_source == "APEX") return pen;

            // Non-APEX sources only: stripe 32 above 135 adds 30.
            if (MessStreifen[32].Grauwert > 135)
            {
                pen += 30;
                signal_invalid("letzter Standard zu dunkel", (int)(MessStreifen[32].Grauwert));
            }
            return pen;
        }

        //Das Ergebnis ist ein von 0 (=gültig) verschiedener errechneter Wert für die Invalidität.
        private int Invalid_5_Standards(string bmp_source)
        {
            // Checks the five standards of a 28-stripe chip. A standard counts as missing unless
            // its gray exceeds its background by 10 % of the gray: gray 100 with background 95 is
            // missing, since 100 < 105. Each missing one adds 10 * pn, so 1000, or 300 for APEX
            // sources.
            int pen = 0;
            int pn = 100;
            if (bmp_source == "APEX48" || bmp_source == "APEX") pn = 30;

            for (int i = 0; i <= 4; i++)
            {
                double Grauwert = MessStreifen[i].Grauwert;    
                double limit = 0.1 * Grauwert ;  // 10% (hardware komfortabel)

                if (Grauwert < MessStreifen[i].Hintergrund + limit)
                {
                    pen += 10 * pn;
                    signal_invalid("Standard fehlt: " + (i + 1).ToString(), pen);
                }
            }

            bool fertig = false;
            while (!fertig)
            {
                fertig = true;
                // Stripe 0 is lifted straight to stripe 1 + 3; past 254 both drop by 1, so stripe
                // 1 at 253 gives 255 and 252. Autoimmune and infectology kits pay nothing for this
                // pair. The other pairs and the background are pushed apart by 1 per pass at pn
                // each.
                if (MessStreifen[0].Grauwert < MessStreifen[1].Grauwert + 3.0)
                {
                    MessStreifen[0].Grauwert = MessStreifen[1].Grauwert + 3;
                    if (MessStreifen[0].Grauwert > 254) { MessStreifen[0].Grauwert -= 1; MessStreifen[1].Grauwert -= 1; }
                    if (!Is_AutoimmunOrInfectology) pen += pn;
                    fertig = false;
                }
                if (MessStreifen[1].Grauwert < MessStreifen[2].Grauwert + 3.0)
                {
                    MessStreifen[1].Grauwert = Math.Max(MessStreifen[1].Grauwert, MessStreifen[2].Grauwert);
                    MessStreifen[1].Grauwert += 1; MessStreifen[2].Grauwert -= 1;
                    pen += pn;
                    fertig = false;
                }
                if (MessStreifen[2].Grauwert < MessStreifen[3].Grauwert + 3.0)
                {
                    MessStreifen[2].Grauwert = Math.Max(MessStreifen[2].Grauwert, MessStreifen[3].Grauwert);
                    MessStreifen[2].Grauwert += 1; MessStreifen[3].Grauwert -= 1;
                    pen += pn;
                    fertig = false;
                }
                if (MessStreifen[3].Grauwert < MessStreifen[4].Grauwert + 3.0)
                {
                    MessStreifen[3].Grauwert = Math.Max(MessStreifen[3].Grauwert, MessStreifen[4].Grauwert);
                    MessStreifen[3].Grauwert += 1; MessStreifen[4].Grauwert -= 1;
                    pen += pn;
                    fertig = false;
                }
                if (MessStreifen[4].Grauwert < hintergrund + 3.0)
                {
                    MessStreifen[4].Grauwert = Math.Max(MessStreifen[4].Grauwert, hintergrund);
                    MessStreifen[4].Grauwert += 1; hintergrund -= 1;
                    pen += pn;
                    fertig = false;
                }
            }
            // Any penalty ends the check here, so the brightness test below runs only when nothing
            // else was charged.
            if (pen > 0)
            {
                signal_invalid("Standards haben falsche Reihenfolge oder sind zu dicht: ", pen);
                return (pen);
            }

            if (bmp_source == "APEX48") return pen;
            if (bmp_source == "APEX") return pen;

            // Non-APEX sources only: stripe 4 above 140 adds 30.
            if (MessStreifen[4].Grauwert > 140)
            {
                pen += 30;
                signal_invalid("Letzter Standard zu dunkel: ", (int)MessStreifen[4].Grauwert);
            }

            return pen;
        }

        //Hilfsfunktion um Felder zu sortieren.
        private void UpSort(ref float[] vektor, int VekLaenge)
        {
            // Exchange sort, ascending, over the first VekLaenge entries only; later entries keep
            // their place. It takes about VekLaenge² / 2 comparisons, roughly 532000 for the
            // 1032-row sorts in Smooth.
            float hVek;
            for (int i = 0; i < VekLaenge - 1; i++)
            {
                for (int j = i + 1; j < VekLaenge; j++)
                    if (vektor[i] > vektor[j])
                    {
                        hVek = vektor[j];
                        vektor[j] = vektor[i];
                        vektor[i] = hVek;
                    }
            }
        }

        //Hilfsfunktion, die einen Messstreifen in einem horizontalen Grauwerteintervall lokalisiert.
        //Zuletzt wird der Grauwert des Messstreifens bestimmt.
        private void MS_lokalisieren(int MS_Index, bool deutlich, int Streifenbreite)
        {
            // Forces the span to width b. Shrinking drops the end with the lower gray and growing
            // extends toward the higher end, so the window drifts toward the bright peak; bis
            // stops at 1031 while growing, von has no lower bound.
            float b = Streifenbreite;

            //Streifenbreite einhalten
            while (MessStreifen[MS_Index].bis - MessStreifen[MS_Index].von > b)
            {
                if (zeilengrauwert[MessStreifen[MS_Index].bis] > zeilengrauwert[MessStreifen[MS_Index].von]) MessStreifen[MS_Index].von++; else
                    MessStreifen[MS_Index].bis--;
            }
            while (MessStreifen[MS_Index].bis - MessStreifen[MS_Index].von < b)
            {
                if (MessStreifen[MS_Index].bis < 1031 && zeilengrauwert[MessStreifen[MS_Index].bis] > zeilengrauwert[MessStreifen[MS_Index].von]) MessStreifen[MS_Index].bis++;
                else MessStreifen[MS_Index].von--;
            }

            //hin und wiederschwanken um zwei.
            b = b - 2;
            // Shrinking to b - 2 and growing back to b lets the window slide up to two more rows
            // toward brighter values.
            while (MessStreifen[MS_Index].bis - MessStreifen[MS_Index].von > b)
            {
                if (zeilengrauwert[MessStreifen[MS_Index].bis] > zeilengrauwert[MessStreifen[MS_Index].von]) MessStreifen[MS_Index].von++; else
                    MessStreifen[MS_Index].bis--;
            }
            b = b + 2;
            while (MessStreifen[MS_Index].bis - MessStreifen[MS_Index].von < b)
            {
                if (MessStreifen[MS_Index].bis < 1031 && zeilengrauwert[MessStreifen[MS_Index].bis] > zeilengrauwert[MessStreifen[MS_Index].von]) MessStreifen[MS_Index].bis++;
                else MessStreifen[MS_Index].von--;
            }


            int Streifenbezug = (MessStreifen[MS_Index].von + MessStreifen[MS_Index].bis) / 2;

            //Bei deutlichen Streifen kann der Anfang bis zum letzten Streifen
            //und das Ende bis zum nächsten Streifen verlängert werden
            //bei der Ableitung geht immer das Maximum verloren
            if (deutlich == true)
            {
                MessStreifen[MS_Index].deutlich = true;
                //von
                int Hilfvon = Streifenbezug - 2 - (int)(b / 2);
                // The left edge is searched around center - 2 - b / 2 at distances 1 up to (b +
                // 0.4) / 2, left then right at each distance, for a spot where the second
                // derivative turns from >= 0 to <= 0; of the two rows the one with smaller
                // magnitude is taken. With b = 15 the distances run 1 to 6.
                bool solved;
                solved = false;
                for (int j = 1; j < (int)((b + 0.4) / 2); j++)
                {
                    if (ableitung2[Hilfvon - j + 0] >= 0 && ableitung2[Hilfvon - j + 1] <= 0)
                    {
                        solved = true;
                        if (Math.Abs(ableitung2[Hilfvon - j + 0]) > Math.Abs(ableitung2[Hilfvon - j + 1])) { Hilfvon = Hilfvon - j + 1; break; }
                        Hilfvon = Hilfvon - j;
                        break;
                    }
                    else if (ableitung2[Hilfvon + j - 1] >= 0 && ableitung2[Hilfvon + j - 0] <= 0)
                    {
                        solved = true;
                        if (Math.Abs(ableitung2[Hilfvon + j - 1]) > Math.Abs(ableitung2[Hilfvon + j])) { Hilfvon = Hilfvon + j; break; }
                        Hilfvon = Hilfvon + j - 1;
                        break;
                    }
                }
                // Without a crossing the search restarts one row right of the start and walks
                // right until a crossing or one row before the center.
                if (!solved) { Hilfvon = Hilfvon + 1; while (Hilfvon < Streifenbezug - 1 && (ableitung2[Hilfvon] < 0 || ableitung2[Hilfvon + 1] > 0)) Hilfvon++; }
                MessStreifen[MS_Index].von = Hilfvon;

                //bis
                int Hilfbis = Hilfvon + 2 + (int)(b);
                // The right edge starts b + 2 rows after the new von, clamped to 1031, and looks
                // for the opposite crossing, <= 0 to >= 0, right side first; without one bis keeps
                // the start value.
                Hilfbis = Math.Min(1031, Hilfbis);
                for (int j = 1; j < (int)((b + 0.4) / 2); j++)
                {
                    if ((Hilfbis + j < 1032) && ableitung2[Hilfbis + j - 1] <= 0 && ableitung2[Hilfbis + j] >= 0)
                    {
                        if (Math.Abs(ableitung2[Hilfbis + j - 1]) > Math.Abs(ableitung2[Hilfbis + j])) { Hilfbis = Hilfbis + j; break; }
                        Hilfbis = Hilfbis + j - 1;
                        break;
                    }
                    else if (ableitung2[Hilfbis - j] <= 0 && ableitung2[Hilfbis - j + 1] >= 0)
                    {
                        if (Math.Abs(ableitung2[Hilfbis - j]) > Math.Abs(ableitung2[Hilfbis - j + 1])) { Hilfbis = Hilfbis - j + 1; break; }
                        Hilfbis = Hilfbis - j;
                        break;
                    }
                }
                MessStreifen[MS_Index].bis = Hilfbis;

                //Streifenbreite an die Einstellung anpassen
                //und evtl. den Streifenbezug neu berechnen.
                while (MessStreifen[MS_Index].bis - MessStreifen[MS_Index].von > b)
                {
                    // Refit to width b after the edge search, with the same trimming rule as
                    // before.
                    if (zeilengrauwert[MessStreifen[MS_Index].bis] > zeilengrauwert[MessStreifen[MS_Index].von]) MessStreifen[MS_Index].von++;
                    else MessStreifen[MS_Index].bis--;
                }
                while (MessStreifen[MS_Index].bis - MessStreifen[MS_Index].von < b)
                {
                    if (MessStreifen[MS_Index].bis < 1031 && zeilengrauwert[MessStreifen[MS_Index].bis] > zeilengrauwert[MessStreifen[MS_Index].von]) MessStreifen[MS_Index].bis++;
                    else MessStreifen[MS_Index].von--;
                }

                Streifenbezug = (MessStreifen[MS_Index].von + MessStreifen[MS_Index].bis) / 2;
                //also am Ende den StreifenAbstand überarbeiten (das ist nur eine Statistik)
                if (MS_Index > 10)
                {
                    // For stripes past 10 the pitch drifts toward the one this stripe implies,
                    // weighted (index - 11) / streifenzahl. Stripe 21 centered at 660 with stripe
                    // 0 at 27 implies 30.14; with pitch 30.19 and 33 stripes the new pitch is (10
                    // * 30.14 + 23 * 30.19) / 33 ≈ 30.18. Stripe 11 has weight 0.
                    float Ausgangswert = (MessStreifen[0].von + MessStreifen[0].bis) / 2.0f;
                    float hilfstreifenAbstand = (Streifenbezug - Ausgangswert) / MS_Index;
                    streifenAbstand = (((MS_Index - 11) * hilfstreifenAbstand) + (streifenzahl - (MS_Index - 11)) * streifenAbstand) / (streifenzahl);
                }


                //Eine gewisse Bevorzugung des linken Nachbarn bzw. des gleichen
                //Streifenabstands behalten.
                // Eigentlich durch Unnachgiebigkeit bei 33er-Kits notwendig.
                if ((MS_Index > 1) && (!MessStreifen[(MS_Index - 1)].valid))
                {
                    // An invalid left neighbour (from stripe 2 on) and, except for stripe 0, an
                    // invalid right neighbour up to stripe 32 are moved exactly one pitch from
                    // this stripe and get a fresh gray but stay invalid; the sweep's interpolation
                    // can overwrite them again.
                    MessStreifen[(MS_Index - 1)].von = (int)(MessStreifen[MS_Index].von - streifenAbstand);
                    MessStreifen[(MS_Index - 1)].bis = (int)(MessStreifen[MS_Index].bis - streifenAbstand);
                    MessStreifen[(MS_Index - 1)].Grauwert = BerechneGrauwert(MS_Index - 1);
                }
                if (MS_Index < 32 && (!MessStreifen[(MS_Index + 1)].valid) && MS_Index != 0)
                {
                    MessStreifen[(MS_Index + 1)].von = (int)(MessStreifen[MS_Index].von + streifenAbstand);
                    MessStreifen[(MS_Index + 1)].bis = (int)(MessStreifen[MS_Index].bis + streifenAbstand);
                    if (MessStreifen[(MS_Index + 1)].bis > 1031) MessStreifen[(MS_Index + 1)].bis = 1031;
                    MessStreifen[(MS_Index + 1)].Grauwert = BerechneGrauwert(MS_Index + 1);
                }
            }
            else
            {
                //das ist nicht so richtig deutlich. Dann kommt der keil im
                //Zweifelsfall eher aus dem Streifen herraus als zu weit rein.
                MessStreifen[MS_Index].von++;
                // Without edge search the stripe only loses one row at each end, so its gray comes
                // from a narrower core.
                MessStreifen[MS_Index].bis--;
            }

            // Left background: 11 rows centered half a pitch left of the stripe center (at least
            // row 1), rows before 0 counting as 255, averaging the three lowest; sorted 40, 41,
            // 43, ... gives 41.33. The right side repeats this one pitch further, kept at least 6
            // rows from the end.
            int Mittelpunkt = Streifenbezug - (int)(streifenAbstand / 2); if (Mittelpunkt < 1) Mittelpunkt = 1;
            //Das sind die Werte 5 vor und nach dem Mittelpunkt.
            float[] vek = new float[11];
            for (int i = 0; i < 11; i++) vek[i] = 255;
            for (int i = Mittelpunkt - 5; i < (Mittelpunkt + 6); i++)
            {
                if (i >= 0)
                {
                    vek[i + 5 - Mittelpunkt] = zeilengrauwert[i];
                }
            }
            UpSort(ref vek, 11);
            MessStreifen[MS_Index].Hintvon = (vek[0] + vek[1] + vek[2]) / 3;
            Mittelpunkt = (int)(Mittelpunkt + streifenAbstand); if (Mittelpunkt > zeilengrauwert.Length - 6) Mittelpunkt = zeilengrauwert.Length - 6;
            for (int i = Mittelpunkt - 5; i < (Mittelpunkt + 6); i++)
            {
                vek[i + 5 - Mittelpunkt] = zeilengrauwert[i];
            }
            UpSort(ref vek, 11);
            MessStreifen[MS_Index].Hintbis = (vek[0] + vek[1] + vek[2]) / 3;

            // Gray over the final span, clamped at 0; marking the stripe valid is what the sweep
            // and fill loops test.
            MessStreifen[MS_Index].Grauwert = BerechneGrauwert(MS_Index);

            if (MessStreifen[MS_Index].Grauwert < 0)
                MessStreifen[MS_Index].Grauwert = 0;

            MessStreifen[MS_Index].valid = true;
        }


        /// <summary>
        /// Prepares the profile and its derivatives for locating: neighbour repair, a three-row
        /// average, a background at the 52nd lowest row, flooring every row at that background, a
        /// local contrast step, a new background and floor, then the first derivative smoothed
        /// until stable and the second smoothed once.
        /// </summary>
        public void Smooth()
        {
            JederWertZwischenSeinenNachbarn(ref zeilengrauwert, 1032);
            float h0 = zeilengrauwert[0];
            //Jeden Wert durch das 3er-Feld seiner Nachbarn ersetzen.
            for (int i = 1; i < (1032 - 1); i++)
            {
                float h1 = zeilengrauwert[i];
                // Each row becomes the mean of the previous row's unaveraged value, itself and the
                // next row; rows 0 and 1031 keep their values.
                zeilengrauwert[i] = (h0 + zeilengrauwert[i] + zeilengrauwert[i + 1]) / 3; //schiebt um eins nach links
                h0 = h1;
            }

            float[] kopie = new float[1032];

            for (int i = 0; i < 1032; i++) kopie[i] = zeilengrauwert[i];
            UpSort(ref kopie, 1032);
            // After sorting, kopie[51] is the 52nd lowest of 1032 rows, so about 5 % of rows lie
            // below it and are raised to it next.
            hintergrund = kopie[51];

            for (int i = 0; i < 1032; i++)
                if (zeilengrauwert[i] < hintergrund) zeilengrauwert[i] = hintergrund;

            for (int i = 0; i < 1032; i++) kopie[i] = zeilengrauwert[i];
            // Local contrast: each row from 15 to 1016 is compared with rows i - 15 to i + 14 of a
            // copy, and e is the mean of the row and all brighter rows there. A row below e is
            // lowered by a fifteenth of the gap, so 100 with e = 130 becomes 98; a row with no
            // brighter row in its window stays.
            int br = 15;

            for (int i = br; i < (1032 - br); i++)
            {
                float wert = kopie[i];
                float e = wert;
                int anzahl = 1;
                for (int h = (i - br); h < (i + br); h++)
                {
                    if (kopie[h] > wert)
                    {
                        e += kopie[h];
                        anzahl++;
                    }
                }
                e = e / anzahl;


                //this is starring problem
                if (e > wert) zeilengrauwert[i] = zeilengrauwert[i] - (e - wert) / 15;
            }

            //Hintergrund neu bestimmen
            for (int i = 0; i < 1032; i++) kopie[i] = zeilengrauwert[i];
            // Background and floor are redone because the contrast step lowered rows.
            UpSort(ref kopie, 1032);
            hintergrund = kopie[51];


            JederWertZwischenSeinenNachbarn(ref zeilengrauwert, 1032);
            for (int i = 0; i < 1032; i++)
                if (zeilengrauwert[i] < hintergrund) zeilengrauwert[i] = hintergrund;



            //Ableitung der Grauwerte mit vorwärts und rückwärts - Differenzenquotienten (Besser als die Ein-Pixel-Ableitung, aber mit drei Pixeln verwasschen)
            //Randwerte anschliessen.
            ableitung1[0] = zeilengrauwert[1] - zeilengrauwert[0];
            // The first derivative is the central difference row i + 1 minus row i - 1, twice a
            // one-row slope; the ends use one-row differences.
            ableitung1[1031] = zeilengrauwert[1031] - zeilengrauwert[1030];
            //normaler Bereich
            for (int i = 1; i < 1031; i++) ableitung1[i] = zeilengrauwert[i + 1] - zeilengrauwert[i - 1];

            JederWertZwischenSeinenNachbarn(ref ableitung1, 1032);
            //Jeden Wert durch das 3er-Feld seiner Nachbarn ersetzen.
            bool repeat = true;
            // Smoothing repeats while any two adjacent derivative values are exactly equal after a
            // pass, unless the pass changed nothing (a flat derivative stays flat). No iteration
            // limit is set.
            while (repeat)
            {
                float[] vorher = (float[])ableitung1.Clone();
                h0 = ableitung1[0];
                repeat = false;
                for (int i = 1; i < 1031; i++)
                {
                    float h1 = ableitung1[i];
                    ableitung1[i] = (h0 + ableitung1[i] + ableitung1[i + 1]) / 3; //schiebt um eins nach links
                    if (ableitung1[i] == ableitung1[i - 1]) repeat = true;
                    h0 = h1;
                }
                JederWertZwischenSeinenNachbarn(ref ableitung1, 1032);
                if (ableitung1.SequenceEqual(vorher)) repeat = false;
            }

            //2.Ableitung der Grauwerte mit vorwärts und rückwärts - Differenzenquotienten.
            //Randwerte anschliessen.
            ableitung2[0] = ableitung1[1] - ableitung1[0];
            // The second derivative is built the same way from the smoothed first derivative, then
            // repaired and averaged once.
            ableitung2[1031] = ableitung1[1031] - ableitung1[1030];
            //normaler Bereich
            for (int i = 1; i < 1031; i++) ableitung2[i] = ableitung1[i + 1] - ableitung1[i - 1];

            //Debug nochmal glätten.
            JederWertZwischenSeinenNachbarn(ref ableitung2, 1032);
            //Jeden Wert durch das 3er-Feld seiner Nachbarn ersetzen.
            h0 = ableitung2[0];
            for (int i = 1; i < 1031; i++)
            {
                float h1 = ableitung2[i];
                ableitung2[i] = (h0 + ableitung2[i] + ableitung2[i + 1]) / 3; //schiebt um eins nach links
                h0 = h1;
            }
            JederWertZwischenSeinenNachbarn(ref ableitung2, 1032);
        }


        /// <summary>
        /// Walks left to right over triples l, c, r, in place, repairing a middle value outside its
        /// neighbours' range. Rising (r &gt; l): a dip no deeper than the rise sets c to l and
        /// lowers r by the dip, so 10, 8, 20 becomes 10, 10, 18; a deeper dip or an overshoot sets
        /// c and r to their mean, so 10, 25, 20 becomes 10, 22.5, 22.5. Falling and flat triples
        /// are handled in mirror; the rewritten r feeds the next triple.
        /// </summary>
        private void JederWertZwischenSeinenNachbarn(ref float[] Vektor, int Vektorlaenge)
        {
            float l, c, r;
            for (int i = 0; i < Vektorlaenge - 2; i++)
            {
                l = Vektor[i];
                c = Vektor[i + 1];
                r = Vektor[i + 2];
                if (r > l)
                {
                    if (c < l || r < c)
                    {
                        if (c < l)
                        {
                            float alt = l - c;
                            float neu = r - l;
                            if (alt <= neu)
                            {
                                Vektor[i + 1] = l;
                                Vektor[i + 2] -= alt;
                            }
                            else
                            {
                                Vektor[i + 1] = ((c + r) / 2);
                                Vektor[i + 2] = ((c + r) / 2);
                            }
                        }
                        else
                        {
                            Vektor[i + 1] = ((c + r) / 2);
                            Vektor[i + 2] = ((c + r) / 2);
                        }
                    }
                }
                else
                {
                    if (c > l || r > c)
                    {
                        if (c > l)
                        {
                            float alt = c - l;
                            float neu = l - r;
                            if (alt <= neu)
                            {
                                Vektor[i + 1] = l;
                                Vektor[i + 2] += alt;
                            }
                            else
                            {
                                Vektor[i + 1] = ((c + r) / 2);
                                Vektor[i + 2] = ((c + r) / 2);
                            }
                        }
                        else
                        {
                            Vektor[i + 1] = ((c + r) / 2);
                            Vektor[i + 2] = ((c + r) / 2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks the test kit from OCRKitID, or for APEX sources with "Use DAS Assay" on
        /// (dasOverwriteAssayType) from the first DAS short name that is a prefix of the assay
        /// name. It then sets the stripe count; 28 is used when no kit is found. Convert.ToInt32
        /// throws on an OCR id that is not numeric.
        /// </summary>
        public void SetTestfromColor(string bmp_source, bool dasOverwriteAssayType)
        {
            // When Globals.b_KalibIndex1 is 21 the kit is forced to 21, and streifenzahl and
            // Chip33 keep their values.
            if (Globals.b_KalibIndex1 == 21)
            {
                testkit = 21;
            }
            else
            {
                testkit = -1;
                // "-01" and an empty OCR id both mean no kit.
                if (OCRKitID != "-01" && OCRKitID != String.Empty) testkit = Convert.ToInt32(OCRKitID);
                if ((bmp_source == "APEX" || bmp_source == "APEX48") && dasOverwriteAssayType)
                {
                    das_assayname = das_assayname.ToUpper();
                    if (das_assayname != String.Empty)
                    {
                        int gefunden = -1;
                        // Only the first 180 kit entries are scanned and the first match wins.
                        // Both short names are compared with a prefix as long as DAS_short, so
                        // DAS_short2 matches only at that length; DAS_short "ABC" matches the
                        // assay name "ABCDEF". A miss sets testkit to -1, dropping an OCR kit.
                        for (int k = 0; k < 180; k++)
                        {
                            int laenge = Bio_Frame.Ini.m_Kits[k].DAS_short.Length;
                            if (laenge > 0 && laenge <= das_assayname.Length &&
                                (Bio_Frame.Ini.m_Kits[k].DAS_short == das_assayname.Substring(0, laenge) ||
                                 Bio_Frame.Ini.m_Kits[k].DAS_short2 == das_assayname.Substring(0, laenge)))
                            {
                                gefunden = k;
                                break;
                            }
                        }
                        testkit = gefunden;
                    }
                }
                if (testkit != -1)
                    streifenzahl = Bio_Frame.Ini.m_Kits[testkit].Streifenzahl;
                else
                    streifenzahl = 28;
                // Only a kit stating 33 stripes gets the 33-stripe flag; every other count,
                // including the fallback 28, clears it with 8 as first measurement stripe.
                if (StreifenZahl == 33)
                {
                    SetChip33();
                }
                else
                {
                    UnsetChip33(8);
                }
            }
        }//Ende SetTestfromColor

        /// <summary>
        /// Stripe gray as the mean of its brightest rows from von to bis - 1: four when more than
        /// four rows are read, three for four rows, two for three, otherwise one. Rows 100, 120,
        /// 130, 125, 110, 90 give (130 + 125 + 120 + 110) / 4 = 121.25. bis equal to von leaves zw
        /// empty and throws IndexOutOfRangeException; bis below von throws when allocating.
        /// </summary>
        private float BerechneGrauwert(int ix)
        {
            int zh = MessStreifen[ix].bis - MessStreifen[ix].von;
            float[] zw = new float[zh];
            for (int i = 0; i < zh; i++) zw[i] = zeilengrauwert[MessStreifen[ix].von + i];
            UpSort(ref zw, zh);
            if (zh > 4)     //bei drei oder mehr Meßstreifenmeßlinien
                return ((zw[zh - 1] + zw[zh - 2] + zw[zh - 3] + zw[zh - 4]) / 4.0f);
            else if (zh == 4)
                return ((zw[zh - 1] + zw[zh - 2] + zw[zh - 3]) / 3.0f);
            else if (zh == 3)
                return ((zw[zh - 1] + zw[zh - 2]) / 2);
            return zw[zh - 1];
        }

        /// <summary>
        /// Removes a linear brightness drift along the chip. The reference regions are the rows
        /// before stripe 0 (from row 1) and an equally long run after the last stripe (27 or 32),
        /// capped at the profile end; each is smoothed twice with a three-point mean and its
        /// minimum taken. The drift is 80 % of (right minimum - left minimum) over the distance
        /// between the regions' starts. APEX48 images are left unchanged.
        /// </summary>
        public void Weissabgleich(string bmp_source)
        {
            if (bmp_source == "APEX48") return;

            int startbias = 1;
            int start = MessStreifen[0].von - 1;
            int startmeasure = start - startbias;
            int stopmeasure;
            if (Chip33)
                stopmeasure = 32;
            else
                stopmeasure = 27;
            int stop = MessStreifen[stopmeasure].bis + 1;
            int stopbias = stop + startmeasure;
            if (stopbias > 1032) stopbias = 1032;

            // At least two rows must follow the last stripe or nothing changes; the left region
            // also needs two rows, so stripe 0 must start at row 4 or later.
            if (stopbias <= stop + 1) return;
            int stopbiasmeasure = stopbias - stop;
            float[] starthint = new float[startmeasure];
            float[] starthintsm = new float[startmeasure];
            float[] stophint = new float[stopbiasmeasure];
            float[] stophintsm = new float[stopbiasmeasure];
            for (int i = 0; i < startmeasure; i++) starthint[i] = zeilengrauwert[startbias + i];
            for (int i = 0; i < stopbiasmeasure; i++) stophint[i] = zeilengrauwert[stop + i];

            starthintsm[0] = (starthint[0] + starthint[1]) / 2;
            for (int i = 1; i < startmeasure - 1; i++) starthintsm[i] = (starthint[i - 1] + starthint[i] + starthint[i + 1]) / 3;
            starthintsm[startmeasure - 1] = (starthint[startmeasure - 1] + starthint[startmeasure - 2]) / 2;

            starthint[0] = (starthintsm[0] + starthintsm[1]) / 2;
            for (int i = 1; i < startmeasure - 1; i++) starthint[i] = (starthintsm[i - 1] + starthintsm[i] + starthintsm[i + 1]) / 3;
            starthint[startmeasure - 1] = (starthintsm[startmeasure - 1] + starthintsm[startmeasure - 2]) / 2;

            stophintsm[0] = (stophint[0] + stophint[1]) / 2;
            for (int i = 1; i < stopbiasmeasure - 1; i++) stophintsm[i] = (stophint[i - 1] + stophint[i] + stophint[i + 1]) / 3;
            stophintsm[stopbiasmeasure - 1] = (stophint[stopbiasmeasure - 1] + stophint[stopbiasmeasure - 2]) / 2;

            stophint[0] = (stophintsm[0] + stophintsm[1]) / 2;
            for (int i = 1; i < stopbiasmeasure - 1; i++) stophint[i] = (stophintsm[i - 1] + stophintsm[i] + stophintsm[i + 1]) / 3;
            stophint[stopbiasmeasure - 1] = (stophintsm[stopbiasmeasure - 1] + stophintsm[stopbiasmeasure - 2]) / 2;

            float g1 = 255;
            float g2 = 255;
            for (int i = 0; i < startmeasure; i++) { if (starthint[i] < g1) g1 = starthint[i]; }
            for (int i = 0; i < stopbiasmeasure; i++) if (stophint[i] < g2) g2 = stophint[i];
            double korr = (g2 - g1) / (stop - startbias);
            korr *= 0.8;

            for (int i = 0; i < 1032; i++)
            {
                // Row i is shifted by korr * (1238.4 - i), largest at row 0 and not reaching zero
                // inside the profile. Minima 50 and 60 with stop at 1000 give korr ≈ 0.008, a
                // shift of about 9.9 at row 0 and 1.66 at row 1031. Stripe grays and backgrounds
                // get the shift of their center row; hintergrund is not changed.
                double korrHell = korr * (1032.0 + 206.4 - i);
                zeilengrauwert[i] = Graukorr(zeilengrauwert[i], korrHell);
            }

            for (int i = 0; i <= stopmeasure; i++)
            {
                int mitte = (MessStreifen[i].von + MessStreifen[i].bis) / 2;
                double korrHell = korr * (1032.0 + 206.4 - mitte);
                MessStreifen[i].Grauwert = Graukorr(MessStreifen[i].Grauwert, korrHell);
                MessStreifen[i].Hintvon = Graukorr(MessStreifen[i].Hintvon, korrHell);
                MessStreifen[i].Hintbis = Graukorr(MessStreifen[i].Hintbis, korrHell);
                MessStreifen[i].Hintergrund = Graukorr(MessStreifen[i].Hintergrund, korrHell);
            }
        }

        private float Graukorr(float grau, double maxkorr)
        {
            if (Chip33)
                return Graukorr33(grau, maxkorr);
            else
                return GraukorrUnter33(grau, maxkorr);
        }

        /// <summary>
        /// On 33-stripe chips the shift is added unscaled.
        /// </summary>
        private float Graukorr33(float grau, double maxkorr)
        {
            return ((float)(grau + maxkorr));
        }

        /// <summary>
        /// Otherwise the shift is scaled by how far the gray lies below dunkelbasis: 240 stays, 15
        /// gets the full shift, 127.5 half of it.
        /// </summary>
        private float GraukorrUnter33(float grau, double maxkorr)
        {
            return (float)(grau + maxkorr * (dunkelbasis - grau) / (dunkelbasis - hellbasis));
        }
        private void increase_invalid(int inc)
        {
            invalid += inc;
        }

        /// <summary>
        /// Only with Ini.m_Testversion set, and only for the chip's first invalidity, a modal
        /// message box shows the text, the value as an integer and LfdNr in the title; the double
        /// overload formats the value fixed-point.
        /// </summary>
        private void signal_invalid(string text, int par)
        {
            if (Bio_Frame.Ini.m_Testversion == false) return;
            if (invalid_signalled == false)
            {
                MessageBox.Show((text + " " + String.Format("({0:D})", par)), String.Format("Kassette {0:D} fehlerhaft!", LfdNr), MessageBoxButtons.OK);
                invalid_signalled = true;
            }

        }

        private void signal_invalid(string text, double par)
        {
            if (Bio_Frame.Ini.m_Testversion == false) return;
            if (invalid_signalled == false)
            {
                MessageBox.Show((text + " " + String.Format("({0:F})", par)), String.Format("Kassette {0:D} fehlerhaft!", LfdNr), MessageBoxButtons.OK);
                invalid_signalled = true;
            }
        }

        /// <summary>
        /// Only for 28-stripe chips: when stripes 0 and 1 differ by at most 5 and stripe 0 is the
        /// darker, their grays are swapped, so 120 and 123 become 123 and 120.
        /// </summary>
        private void repariereGrauwerte()
        {
            if (Chip33) return;
            if (Math.Abs(MessStreifen[0].Grauwert - MessStreifen[1].Grauwert) > 5) return;

            if (MessStreifen[0].Grauwert < MessStreifen[1].Grauwert)
            {
                float grauw = MessStreifen[0].Grauwert;

                MessStreifen[0].Grauwert = MessStreifen[1].Grauwert;
                MessStreifen[1].Grauwert = grauw;
            }
        }

        /// <summary>
        /// One stripe's location and measurements; a mutable struct, changed in place through the
        /// array index and copied whole on assignment.
        /// </summary>
        public struct Graustreifen
        {
            /// <summary>
            /// Row span in the profile; CalculateScore reads von to bis inclusive, BerechneGrauwert
            /// von to bis - 1.
            /// </summary>
            public int von, bis;             // x-Lage im Bild. Grauwert bzw Hintwert werden über x-Bereich von hierbeikalkuliert
            public float Grauwert, KorrGrauwert;      // Mittelwert des Teststreifens, wird kalkuliert zwischen den beiden folgenden.
            public float Hintergrund;         // Mittelwert der Umgebung des Teststreifens
            public float Hintvon, Hintbis;    // Da diese Werte eine stärkere Fehleranfälligkeit haben wird zunächst ein mittlerer Hinwert bestimmt dann der
                                              //gemittelt Grauwert bestimmt, Danach erst Hintbis, und zuletzt der wirkliche Hintergrundmittelwert gewählt.
            public bool deutlich;
            /// <summary>
            /// U value from SetUwert, stored only when a kit is set.
            /// </summary>
            public double UWert;
            public int Klasse;              // Einordnung der Konzentration
            /// <summary>
            /// Set by MS_lokalisieren once the stripe is located; grid placement and interpolation
            /// leave it false.
            /// </summary>
            public bool valid;
            /// <summary>
            /// -1, 0 or 1 from KorrigiereHintergruende: background above 110 %, within range, or
            /// below 90 % of the chip background.
            /// </summary>
            public int korrektur;
        };
    }
}
