/*
 * Imports the results of an instrument run from an XML host-output file into the shared
 * Bio_Frame.Data_Set records, then builds up to four stitched plate images from the scan files
 * those records name. Each constructor drives the whole run. One constructor picks the file
 * through an open dialog and first archives it with its images; the other takes a file path from
 * the caller. The parse walks GROUP elements: an Instrument group yields the numeric serial
 * number, and a Patient group leads through ReadPatient and ReadAssay down to ReadResults, which
 * fill one record per result position. The serial number then selects dpi, gain and abstand
 * values, and Setze_Traeger_zusammen joins up to three scans per plate into the Scan_in_N.jpg
 * files under TempRoot, refreshing the registry after each plate.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.IO;
using System.Xml;

namespace Dalnerel
{
    /// <summary>
    /// All work happens inside the constructors, and callers read result and DAS_snr afterwards.
    /// The instance fields carry state from the XML parse to the dpi lookup and the stitching, so
    /// the parse must finish before either of them runs.
    /// </summary>
    class DAS_Import48
    {


        // Token-Konstanten
        private const int xml_null = 0;
        private const int xml_eof = -1;
        private const int xml_endtag = 1;
        private const int xml_Group_Name = 2;
        private const int xml_Group_Id = 3;
        private const int xml_Group_Type = 4;
        private const int xml_Param_Type = 5;

        /// <summary>
        /// Static switch shared by all instances. When it is true, Setze_Traeger_zusammen writes
        /// each brightened and trimmed scan to fixed file paths under c:\temp before stitching.
        /// </summary>
        public static bool writeTempResults;

        /// <summary>
        /// Per-column reference colours that DAS_Weissabgleich reads by x index. The array must
        /// hold at least one entry per bitmap column, or the indexing there fails.
        /// </summary>
        private Color[] DAS_grau;       // Ich muß den letzte Scan auch noch für die Weißabgleich vorhalten
        /// <summary>
        /// Sum of the plate counts returned by Setze_Traeger_zusammen: 4, 8 or 12 per stitched
        /// plate and 0 on failure. It stays 0 when the dialog is cancelled or when no record is
        /// present after the parse.
        /// </summary>
        public int result = 0;
        /// <summary>
        /// In the dialog constructor this first holds only the bare name of the newest unprocessed
        /// HostOut file, used as the dialog's proposal. It later holds the full path of the file
        /// actually parsed.
        /// </summary>
        public string import_file = String.Empty;
        /// <summary>
        /// Serial number as a number, built from the digits after the last dot of the Instrument
        /// ID, or 0 if there is no Instrument group. It indexes the Ini dpi and gain tables and is
        /// stored in the registry.
        /// </summary>
        public int DAS_snr = 0;
        /// <summary>
        /// The cut values start at 0. They are replaced from the registry only when the serial
        /// number equals the stored one, and they are written back after every stitched plate.
        /// </summary>
        private int DAS_leftcut = 0;
        private int DAS_rightcut = 0;
        private int DAS_topcut = 0;
        /// <summary>
        /// Keeps this initial value when the serial number differs from the stored one and is above
        /// 499. Otherwise it comes from the Ini table or from the registry.
        /// </summary>
        private int DAS_dpi = 484;
        private int x_dpi_delta = -5;                               // Cutting parameters
        private int y_dpi_delta = -5;



        /***********************************************************************************/
        // Konstruktor
        // öffnet eine Importfile  (DAS_HostOut.xml)
        // Blättert in diesem XML-File rum und sucht nach Elementen und Attributen,
        //  dann werden Funktionen gestartet, die sich mit den wichtigen Teilen auseinander
        //  setzen.
        /***********************************************************************************/
        public DAS_Import48()
        {

            // The import directory from the Ini settings is searched for the file the dialog
            // should propose.
            string verzeichnis = Bio_Frame.Ini.DAS_Import_Dir; 
            DirectoryInfo di = new DirectoryInfo(verzeichnis); 
            import_file = "";

            FileInfo[] archivBlots;
            try
            {
                archivBlots = di.GetFiles("HostOut????????-??????.xml");
                // The ordinal sort by name makes the order independent of the order the directory
                // listing returns. Because the loop overwrites import_file for every unprocessed
                // file, the highest-sorting unprocessed name is the one proposed.
                Array.Sort(archivBlots, (a, b) => string.CompareOrdinal(a.Name, b.Name));   // Mono liefert ungeordnet; der letzte ist der neueste
                foreach (FileInfo fi in archivBlots)
                {
                    // The first 22 characters are HostOut, the eight-character part, the dash and
                    // the six-character part, that is, the name without .xml. A sibling file such
                    // as HostOut12345678-123456_processed.xml marks that import as done, so it is
                    // not proposed.
                    FileInfo[] importAlreadyDone = di.GetFiles(fi.Name.Substring(0, 22) + "*processed*.xml");
                     if (importAlreadyDone.Length == 0) 
                     {
                        import_file = fi.Name;
					 }
                }
            } catch
            {
                // Any exception while listing or checking the directory leaves import_file empty
                // and opens the dialog in TempRoot instead.
                verzeichnis = Bio_Frame.Ini.TempRoot; 
            }
 
            // In this constructor the dialog is the only way to choose the file. Cancelling it
            // returns before archiving or parsing, so result stays 0 and no records are touched.
            OpenFileDialog Inputfile = new OpenFileDialog();                                // Open the HostOut.xml-File
            Inputfile.Filter = "DAS-HostOut(*.xml)|*.xml";
            try
            {
                // Any exception from this setting is swallowed so that the dialog is still shown.
                Inputfile.AutoUpgradeEnabled = false;
            }
            catch  { }
 
            Inputfile.InitialDirectory = verzeichnis;
            // Pre-selects the proposed name. An empty name from a failed or fruitless search
            // leaves the file box blank.
            Inputfile.FileName = import_file.Trim();
             

                 Inputfile.DefaultExt = "xml";
                Inputfile.AddExtension = true;
                // DefaultExt together with AddExtension appends .xml to a typed name that has no
                // extension before the name is returned.
                if (Inputfile.ShowDialog() != DialogResult.OK) return;
                 

                string input_file_name = Inputfile.FileName;                            // Merken des Importfilenamen
                string outdir = verzeichnis + "img\\";                                        // Zielverzeichniss der Scans   


                // Archiving runs before the main parse and reads the file once on its own through
                // getDASName. That pass also hands Patient groups to ReadPatient, so the records
                // in Bio_Frame.Data_Set are already filled once before the loop below writes the
                // same values from the same file again.
                archiveImages(input_file_name);

                // LastIndexOf plus one keeps the trailing separator, so C:\a\b\HostOut.xml gives
                // C:\a\b\ as the directory.
                int verzeichnisLaenge=Inputfile.FileName.LastIndexOf(Path.DirectorySeparatorChar)+1;      // Zwischenspeichern Dir.
                verzeichnis         =Inputfile.FileName.Substring(0, verzeichnisLaenge);                          //  Abtrennen.

                // Stored so the next import can start from the directory just used.
                Bio_Frame.rkDalnerel.SetValue("DAS_Import_Dir", verzeichnis);                 // Save directory for next import
                import_file = Inputfile.FileName;
 


            // Initialize
            Bio_Chip biochip = null;
            Bio_Frame.m_MainFrame.StartScanzeitUhr();           // Laufschrift aufplumpsen lassen - ist ja beim DAS so schön :-)
            // The wait display switched on here is switched off again in this class only when no
            // record is present after the parse.
            Bio_Frame.m_MainFrame.SetScanWaitsicht(true);

            // XML-Parser free-hand
            // assumption: the file has already a valid format, because it was checked in the 
            // actual function in Dasread.cs. In case of an xml error this class has to be checked.
            XmlReaderSettings settings = new XmlReaderSettings();
            // Fragment conformance lets the reader accept more than one top-level element. Because
            // whitespace is skipped, indentation produces no nodes, so every node the loop sees is
            // markup or text.
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            settings.IgnoreWhitespace = true;
            settings.IgnoreComments = false;
            XmlReader reader = XmlReader.Create(import_file, settings);
            try
            {
            // Loop: while there is an Patient hier
            while (reader.Read())
            {
                // The inner while serves as a breakable block. Any failed check leaves tokenFound
                // false, and the outer Read moves on to the next node. It succeeds only on a GROUP
                // whose first attribute is TYPE, with the value Patient or Instrument, followed by
                // an ID attribute. The reader then stands on that ID attribute, which is where
                // ReadPatient expects to start.
                bool tokenFound = false; //changed from Break statements!
                while(!tokenFound)  //changed from Break statements!
                {
                    // wait for a Group-tag
                    if (reader.NodeType != XmlNodeType.Element) break;
                    // overread text-intendation containing "\r\n" (newline, blank)
                    if (reader.Name != "GROUP") break;
                    // Type-Attribut muß der erste sein für ein PATIENT-Dokument
                    if (!reader.MoveToFirstAttribute()) break;
                    if (reader.Name != "TYPE") break;

                    // Depending from Type read next informations
                    if (reader.Value != "Patient")
                    {
                        // Alternativ ist ein Instrument gültig - da drin steht die Seriennummer
                        if (reader.Value == "Instrument")
                        {
                            if (!reader.MoveToNextAttribute()) break;
                            if (reader.Name != "ID") break;

                            string SerialNumber = reader.Value;
                            // Only the text after the last dot is used. Without a dot LastIndexOf
                            // gives -1, so the whole ID is kept.
                            SerialNumber = SerialNumber.Substring(SerialNumber.LastIndexOf(".") + 1);

                            // String drehen
                            int wert = 1;
                            DAS_snr = 0;
                            // The low four bits of each character are weighted by powers of ten
                            // from the right, so the digits 0 to 9 give their own values and 0042
                            // becomes 42. Other characters contribute their low bits as well; for
                            // example, A counts as 1. A long string overflows the int, and a
                            // result that ends up negative is set to 0.
                            for (int i = SerialNumber.Length - 1; i >= 0; i--)
                            {
                                DAS_snr = DAS_snr + (SerialNumber[i] & 0x0F) * wert;
                                wert *= 10;
                            }
                            if (DAS_snr < 0) DAS_snr = 0;
                        }
                        else break;
                    }
                    // After the Instrument branch this looks for yet another ID attribute after
                    // the one just read. An Instrument group with only TYPE and ID therefore
                    // leaves the block here, with DAS_snr set, and ReadPatient is not called. For
                    // a Patient group this step finds the patient ID.
                    if (!reader.MoveToNextAttribute()) break;
                    if (reader.Name != "ID") break;

                    tokenFound = true; //changed
                }
                // Einlesen des Patienten
                if (tokenFound) //changed
                    ReadPatient(ref reader);    // Liest Ergebnisse


            } // Ende While
            }
            finally { reader.Close(); }

            // Muß unbedingt für den Paintthread laufen
            Bio_Frame.m_MainFrame.DoEvents();


            // Testring korrigieren für die DAS Memo Geräte über die Seriennummer
            //      eine Seriennummer von 1704 auf 0001 ist nichts anderes als ngf Kommastellenfehler
            if (DAS_snr == 1704) DAS_snr = 1;


            // Überprüfe ob das dpi aktiv ist oder ob die Snr ein anderes DPI erwartet
            int old_snr = (int)Bio_Frame.rkDalnerel.GetValue("DAS_snr", 0);
            // A missing registry value counts as 0, so a first import with any non-zero serial
            // number takes the reset branch.
            if(old_snr != DAS_snr)
            {
                // A table entry above 1000 packs two values: the thousands part becomes DAS_dpi
                // and the remainder becomes abstand. For example, 484305 gives DAS_dpi 484 and
                // abstand 305, so SetStreifenAbstand receives 30.5. Entries up to 1000 are the dpi
                // alone and abstand stays 301. DAS_snr cannot be negative here because the parse
                // clamps it, so the index lies between 0 and 499.
                int abstand=301;
                if (DAS_snr <= 499)                                     // NEW
                {
                    DAS_dpi = Bio_Frame.Ini.DAS_Snr_dpi[DAS_snr];
                    if(DAS_dpi > 1000)
                    {
                        abstand = DAS_dpi - 1000*(DAS_dpi/1000);
                        DAS_dpi /= 1000;
                    }
                    
                }

                // Only DAS_snr is written now. The deleted dpi and cut values are written again
                // after the first plate, and only if records exist; until then the cut fields keep
                // their initial 0.
                Bio_Frame.rkDalnerel.SetValue("DAS_snr", DAS_snr);
                Bio_Frame.rkDalnerel.DeleteValue("DAS_dpi", false);
                Bio_Frame.rkDalnerel.DeleteValue("DAS_leftcut", false);
                Bio_Frame.rkDalnerel.DeleteValue("DAS_rightcut", false);
                Bio_Frame.rkDalnerel.DeleteValue("DAS_topcut", false);
                Bio_Frame.rkDalnerel.DeleteValue("Streifenabstand", false);
                Bio_Frame.Ini.SetStreifenAbstand(abstand/10.0f);
            }
            else
            {
                // Same instrument as last time: the stored registry values win, and the current
                // field values serve as defaults for any missing entry.
                DAS_dpi       = (int) Bio_Frame.rkDalnerel.GetValue("DAS_dpi",      DAS_dpi);
                DAS_leftcut   = (int) Bio_Frame.rkDalnerel.GetValue("DAS_leftcut",  DAS_leftcut);
                DAS_rightcut  = (int) Bio_Frame.rkDalnerel.GetValue("DAS_rightcut", DAS_rightcut);
                DAS_topcut    = (int) Bio_Frame.rkDalnerel.GetValue("DAS_topcut",   DAS_topcut);
            }

            // Import muß abgebrochen werden
            {
                // When Data_Set holds no records after the parse, nothing is stitched and the
                // registry keeps only what was written above.
                if (Bio_Frame.Data_Set.GetTotalRecords() == 0)          // Kein Element im Importfile ?
                {
                    result = 0;
                    if (Bio_Frame.m_ScanWaitsicht) Bio_Frame.m_MainFrame.SetScanWaitsicht(false);
                } 
                else                                                    // es gibt reale Daten
                {
                    // Each plate takes the records at three positions four apart. Plate 0 uses the
                    // first record plus positions 5 and 9, plate 1 uses 13, 17 and 21, plate 2
                    // uses 25, 29 and 33, and plate 3 uses 37, 41 and 45. A missing record leaves
                    // its name empty, which Setze_Traeger_zusammen treats as fewer scans.
                    string DestinationPath = Bio_Frame.Ini.TempRoot + "Scan_in_0.jpg";      // 1. Platte
                    string filename_1 = String.Empty;
                    string filename_2 = String.Empty;
                    string filename_3 = String.Empty;

                    biochip = Bio_Frame.Data_Set.GetFirstRecord();                                          // Erster Record
                    // The first record is read without a null check. This branch is reached only
                    // when at least one record exists.
                    filename_1 = Bio_Frame.Data_Set.GetCurRecord().DAS_ImageFile;

                    // Ich prüfe jetzt die ersten 3 Platten - nix wird hier in den 
                    //  Datensatz geschrieben.

                    biochip = Bio_Frame.Data_Set.GetSpecRecord(5);                                          // Nächster Record mit einer Image-ID ausfindig machen
                    // GetSpecRecord returns null when no record exists at that position; the name
                    // then stays empty.
                    if (biochip != null) filename_2 = Bio_Frame.Data_Set.GetCurRecord().DAS_ImageFile;
  
                    biochip = Bio_Frame.Data_Set.GetSpecRecord(9);
                    if (biochip != null) filename_3 = Bio_Frame.Data_Set.GetCurRecord().DAS_ImageFile;



                    // Aktuelle Datei erzeugen indem die drei Dateien zusammengebastelt werden
                    result = Setze_Traeger_zusammen(DestinationPath, filename_1, filename_2, filename_3, DAS_snr);
                    Bio_Frame.m_MainFrame.DoEvents();                                                       // Gütigkeitsprüfung neu durchfahren
                    
                    // Update current dalnerel parameters ...
                    Bio_Frame.rkDalnerel.SetValue("DAS_snr", DAS_snr);
                    // The parameters are stored after every plate, so they are kept even when a
                    // later plate ends the import early.
                    Bio_Frame.rkDalnerel.SetValue("DAS_dpi", DAS_dpi);
                    Bio_Frame.rkDalnerel.SetValue("DAS_leftcut", DAS_leftcut);
                    Bio_Frame.rkDalnerel.SetValue("DAS_rightcut", DAS_rightcut);
                    Bio_Frame.rkDalnerel.SetValue("DAS_topcut", DAS_topcut);

                    // The import continues only if the first plate produced an image, since 4, 8
                    // and 12 all pass this threshold.
                    if (result < 3) return;

                    DestinationPath = Bio_Frame.Ini.TempRoot + "Scan_in_1.jpg";             // 2. Platte
                    filename_1 = String.Empty;
                    filename_2 = String.Empty;
                    filename_3 = String.Empty;

                    biochip = Bio_Frame.Data_Set.GetSpecRecord(13);
                    if (biochip != null) filename_1 = Bio_Frame.Data_Set.GetCurRecord().DAS_ImageFile;
                    biochip = Bio_Frame.Data_Set.GetSpecRecord(17);
                    if (biochip != null) filename_2 = Bio_Frame.Data_Set.GetCurRecord().DAS_ImageFile;
                    biochip = Bio_Frame.Data_Set.GetSpecRecord(21);
                    if (biochip != null) filename_3 = Bio_Frame.Data_Set.GetCurRecord().DAS_ImageFile;

                    // result accumulates across plates. For example, 4 from the first plate plus 4
                    // gives 8, which passes the next check; a failed second plate leaves 4, and
                    // the import stops.
                    result += Setze_Traeger_zusammen(DestinationPath, filename_1, filename_2, filename_3, DAS_snr);
                    Bio_Frame.m_MainFrame.DoEvents();

                    // Update current dalnerel parameters ...
                    Bio_Frame.rkDalnerel.SetValue("DAS_snr", DAS_snr);
                    Bio_Frame.rkDalnerel.SetValue("DAS_dpi", DAS_dpi);
                    Bio_Frame.rkDalnerel.SetValue("DAS_leftcut", DAS_leftcut);
                    Bio_Frame.rkDalnerel.SetValue("DAS_rightcut", DAS_rightcut);
                    Bio_Frame.rkDalnerel.SetValue("DAS_topcut", DAS_topcut);

                    // At 6 or more the import continues. A three-scan first plate (12) followed by
                    // an empty second plate (0) still passes, while 4 plus 0 stops.
                    if (result < 6) return;

                    DestinationPath = Bio_Frame.Ini.TempRoot + "Scan_in_2.jpg";             // 3. Platte
                    filename_1 = String.Empty;
                    filename_2 = String.Empty;
                    filename_3 = String.Empty;

                    biochip = Bio_Frame.Data_Set.GetSpecRecord(25);
                    if (biochip != null) filename_1 = Bio_Frame.Data_Set.GetCurRecord().DAS_ImageFile;
                    biochip = Bio_Frame.Data_Set.GetSpecRecord(29);
                    if (biochip != null) filename_2 = Bio_Frame.Data_Set.GetCurRecord().DAS_ImageFile;
                    biochip = Bio_Frame.Data_Set.GetSpecRecord(33);
                    if (biochip != null) filename_3 = Bio_Frame.Data_Set.GetCurRecord().DAS_ImageFile;

                    result += Setze_Traeger_zusammen(DestinationPath, filename_1, filename_2, filename_3, DAS_snr);
                    Bio_Frame.m_MainFrame.DoEvents();


                    // Update current dalnerel parameters ...
                    Bio_Frame.rkDalnerel.SetValue("DAS_snr", DAS_snr);
                    Bio_Frame.rkDalnerel.SetValue("DAS_dpi", DAS_dpi);
                    Bio_Frame.rkDalnerel.SetValue("DAS_leftcut", DAS_leftcut);
                    Bio_Frame.rkDalnerel.SetValue("DAS_rightcut", DAS_rightcut);
                    Bio_Frame.rkDalnerel.SetValue("DAS_topcut", DAS_topcut);


                    // The same threshold rule applies: 4 plus 4 plus 4 gives 12 and goes on to the
                    // fourth plate, while 4 plus 4 plus 0 gives 8 and stops.
                    if (result < 9) return;

                    // The fourth plate ends the sequence. Its count is added to result without a
                    // further check.
                    DestinationPath = Bio_Frame.Ini.TempRoot + "Scan_in_3.jpg";             // 4. Platte
                    filename_1 = String.Empty;
                    filename_2 = String.Empty;
                    filename_3 = String.Empty;

                    biochip = Bio_Frame.Data_Set.GetSpecRecord(37);
                    if (biochip != null) filename_1 = Bio_Frame.Data_Set.GetCurRecord().DAS_ImageFile;
                    biochip = Bio_Frame.Data_Set.GetSpecRecord(41);
                    if (biochip != null) filename_2 = Bio_Frame.Data_Set.GetCurRecord().DAS_ImageFile;
                    biochip = Bio_Frame.Data_Set.GetSpecRecord(45);
                    if (biochip != null) filename_3 = Bio_Frame.Data_Set.GetCurRecord().DAS_ImageFile;

                    result += Setze_Traeger_zusammen(DestinationPath, filename_1, filename_2, filename_3, DAS_snr);
                    Bio_Frame.m_MainFrame.DoEvents();

                    // Update current dalnerel parameters ...
                    Bio_Frame.rkDalnerel.SetValue("DAS_snr", DAS_snr);
                    Bio_Frame.rkDalnerel.SetValue("DAS_dpi", DAS_dpi);
                    Bio_Frame.rkDalnerel.SetValue("DAS_leftcut", DAS_leftcut);
                    Bio_Frame.rkDalnerel.SetValue("DAS_rightcut", DAS_rightcut);
                    Bio_Frame.rkDalnerel.SetValue("DAS_topcut", DAS_topcut);
                }
            }
        }

           /// for excecution from expert dialog
        public DAS_Import48(string importFile, string imageDirectory)
        {

            // Same pipeline as the dialog constructor, but with the file given by the caller.
            // There is no file search, no dialog, no archiving and no directory stored in the
            // registry, so Data_Set is filled by this parse alone.
            import_file = importFile;
 
            // Initialize
            Bio_Chip biochip = null;
            Bio_Frame.m_MainFrame.StartScanzeitUhr();           // Laufschrift aufplumpsen lassen - ist ja beim DAS so schön :-)
            // The wait display is switched off again in this class only when no record is present
            // after the parse.
            Bio_Frame.m_MainFrame.SetScanWaitsicht(true);

            // XML-Parser free-hand
            // assumption: the file has already a valid format, because it was checked in the 
            // actual function in Dasread.cs. In case of an xml error this class has to be checked.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            settings.IgnoreWhitespace = true;
            settings.IgnoreComments = false;
            // XmlReader.Create runs before the try block, so an unreadable path throws out of the
            // constructor with no reader left to close.
            XmlReader reader = XmlReader.Create(import_file, settings);
            try
            {
            // Loop: while there is an Patient hier
            while (reader.Read()) 
            {
                // This is the same breakable GROUP, TYPE and ID check as in the dialog
                // constructor. Only a Patient group, or an Instrument group carrying a second ID
                // attribute, reaches ReadPatient.
                bool tokenFound = false; //changed from Break statements!
                while(!tokenFound)  //changed from Break statements!
                {
                    // wait for a Group-tag
                    if (reader.NodeType != XmlNodeType.Element) break;
                        // overread text-intendation containing "\r\n" (newline, blank)
                        if (reader.Name != "GROUP") break;
                        // Type-Attribut muß der erste sein für ein PATIENT-Dokument
                        if (!reader.MoveToFirstAttribute()) break;
                        if (reader.Name != "TYPE") break;

                        // Depending from Type read next informations
                        if (reader.Value != "Patient") 
                        {
                            // Alternativ ist ein Instrument gültig - da drin steht die Seriennummer
                            if (reader.Value == "Instrument")
                            {
                                if (!reader.MoveToNextAttribute()) break;
                                if (reader.Name != "ID") break;

                                string SerialNumber = reader.Value;
                                SerialNumber = SerialNumber.Substring(SerialNumber.LastIndexOf(".") + 1);

                                // String drehen
                                int wert = 1;
                                DAS_snr = 0;
                                // The low four bits of each character are weighted by powers of
                                // ten from the right, so 0042 gives 42. A negative result after
                                // overflow is set to 0.
                                for (int i = SerialNumber.Length - 1; i >= 0; i--)
                                {
                                    DAS_snr = DAS_snr + (SerialNumber[i] & 0x0F) * wert;
                                    wert *= 10;
                                }
                                if (DAS_snr < 0) DAS_snr = 0;
                            }
                            else break;
                        }
                        if (!reader.MoveToNextAttribute()) break;
                        if (reader.Name != "ID") break;

                        tokenFound = true; //changed
                }
                // Einlesen des Patienten
                if (tokenFound) //changed
                    ReadPatient(ref reader);    // Liest Ergebnisse

 
            } // Ende While
            }
            finally { reader.Close(); }
 
            // Muß unbedingt für den Paintthread laufen
            Bio_Frame.m_MainFrame.DoEvents();


            // Testring korrigieren für die DAS Memo Geräte über die Seriennummer
            //      eine Seriennummer von 1704 auf 0001 ist nichts anderes als ngf Kommastellenfehler
            if (DAS_snr == 1704) DAS_snr = 1;


            // Überprüfe ob das dpi aktiv ist oder ob die Snr ein anderes DPI erwartet
            int old_snr = (int)Bio_Frame.rkDalnerel.GetValue("DAS_snr", 0);
            // A missing stored serial number counts as 0, so any other serial number takes the
            // reset branch.
            if(old_snr != DAS_snr)
            {
                // Table entries above 1000 are split into dpi (the thousands part) and abstand
                // (the remainder); for example, 484305 gives 484 and 305. Serial numbers above 499
                // keep the initial DAS_dpi and abstand 301.
                int abstand=301;
                if (DAS_snr <= 499)                                     // NEW
                {
                    DAS_dpi = Bio_Frame.Ini.DAS_Snr_dpi[DAS_snr];
                    if(DAS_dpi > 1000)
                    {
                        abstand = DAS_dpi - 1000*(DAS_dpi/1000);
                        DAS_dpi /= 1000;
                    }
                    
                }

                Bio_Frame.rkDalnerel.SetValue("DAS_snr", DAS_snr);
                Bio_Frame.rkDalnerel.DeleteValue("DAS_dpi", false);
                Bio_Frame.rkDalnerel.DeleteValue("DAS_leftcut", false);
                Bio_Frame.rkDalnerel.DeleteValue("DAS_rightcut", false);
                Bio_Frame.rkDalnerel.DeleteValue("DAS_topcut", false);
                Bio_Frame.rkDalnerel.DeleteValue("Streifenabstand", false);
                Bio_Frame.Ini.SetStreifenAbstand(abstand/10.0f);
            }
            else
            {
                // When the instrument is unchanged, the stored values are used, with the current
                // fields as defaults.
                DAS_dpi       = (int) Bio_Frame.rkDalnerel.GetValue("DAS_dpi",      DAS_dpi);
                DAS_leftcut   = (int) Bio_Frame.rkDalnerel.GetValue("DAS_leftcut",  DAS_leftcut);
                DAS_rightcut  = (int) Bio_Frame.rkDalnerel.GetValue("DAS_rightcut", DAS_rightcut);
                DAS_topcut    = (int) Bio_Frame.rkDalnerel.GetValue("DAS_topcut",   DAS_topcut);
            }


            {
                // Import muß abgebrochen werden
                if (Bio_Frame.Data_Set.GetTotalRecords() == 0)          // Kein Element im Importfile ?
                {
                    // With no records nothing is stitched, and the wait display is switched off if
                    // it is showing.
                    result = 0;
                    if (Bio_Frame.m_ScanWaitsicht) Bio_Frame.m_MainFrame.SetScanWaitsicht(false);
                } 
                else                                                    // es gibt reale Daten
                {
                    string DestinationPath = Bio_Frame.Ini.TempRoot + "Scan_in_0.jpg";      // 1. Platte
                    string filename_1 = String.Empty;
                    string filename_2 = String.Empty;
                    string filename_3 = String.Empty;

                    biochip = Bio_Frame.Data_Set.GetFirstRecord();                                          // Erster Record
                    filename_1 = Bio_Frame.Data_Set.GetCurRecord().DAS_ImageFile;
                    // Unlike the dialog constructor, every image name found is passed to
                    // DASExpertDialog.CopyLocalBlotPhotosToApexDir before the plate is stitched.
                    // The record positions per plate are the same: first, 5, 9, then 13, 17, 21,
                    // then 25, 29, 33, then 37, 41, 45.
                    DASExpertDialog.CopyLocalBlotPhotosToApexDir(filename_1);

                    // Ich prüfe jetzt die ersten 3 Platten - nix wird hier in den 
                    //  Datensatz geschrieben.
                        biochip = Bio_Frame.Data_Set.GetSpecRecord(5);                                          // Nächster Record mit einer Image-ID ausfindig machen
                        if (biochip != null)
                        {
                            filename_2 = Bio_Frame.Data_Set.GetCurRecord().DAS_ImageFile;
                            DASExpertDialog.CopyLocalBlotPhotosToApexDir(filename_2);
                        }

                        biochip = Bio_Frame.Data_Set.GetSpecRecord(9);
                        if (biochip != null)
                        {
                            filename_3 = Bio_Frame.Data_Set.GetCurRecord().DAS_ImageFile;
                            DASExpertDialog.CopyLocalBlotPhotosToApexDir(filename_3);
                        }


                    // Aktuelle Datei erzeugen indem die drei Dateien zusammengebastelt werden
                    result = Setze_Traeger_zusammen(DestinationPath, filename_1, filename_2, filename_3, DAS_snr);
                    Bio_Frame.m_MainFrame.DoEvents();                                                       // Gütigkeitsprüfung neu durchfahren
                    
                    // Update current dalnerel parameters ...
                    Bio_Frame.rkDalnerel.SetValue("DAS_snr", DAS_snr);
                    // The registry is refreshed after each plate, so the values survive an early
                    // return.
                    Bio_Frame.rkDalnerel.SetValue("DAS_dpi", DAS_dpi);
                    Bio_Frame.rkDalnerel.SetValue("DAS_leftcut", DAS_leftcut);
                    Bio_Frame.rkDalnerel.SetValue("DAS_rightcut", DAS_rightcut);
                    Bio_Frame.rkDalnerel.SetValue("DAS_topcut", DAS_topcut);

                    // The import continues only if the first plate produced an image.
                    if (result < 3) return;
                        DestinationPath = Bio_Frame.Ini.TempRoot + "Scan_in_1.jpg";             // 2. Platte
                        filename_1 = String.Empty;
                        filename_2 = String.Empty;
                        filename_3 = String.Empty;

                        biochip = Bio_Frame.Data_Set.GetSpecRecord(13);
                        if (biochip != null)
                        {
                            filename_1 = Bio_Frame.Data_Set.GetCurRecord().DAS_ImageFile;
                            DASExpertDialog.CopyLocalBlotPhotosToApexDir(filename_1);
                        }
                        biochip = Bio_Frame.Data_Set.GetSpecRecord(17);
                        if (biochip != null)
                        {
                            filename_2 = Bio_Frame.Data_Set.GetCurRecord().DAS_ImageFile;
                            DASExpertDialog.CopyLocalBlotPhotosToApexDir(filename_2);
                        }
                        biochip = Bio_Frame.Data_Set.GetSpecRecord(21);
                        if (biochip != null)
                        {
                            filename_3 = Bio_Frame.Data_Set.GetCurRecord().DAS_ImageFile;
                            DASExpertDialog.CopyLocalBlotPhotosToApexDir(filename_3);
                        }
            
                    // The second plate's count is added. At least 6 is needed to go on, for
                    // example 4 plus 4, or 12 from a three-scan first plate.
                    result += Setze_Traeger_zusammen(DestinationPath, filename_1, filename_2, filename_3, DAS_snr);
                    Bio_Frame.m_MainFrame.DoEvents();

                    // Update current dalnerel parameters ...
                    Bio_Frame.rkDalnerel.SetValue("DAS_snr", DAS_snr);
                    Bio_Frame.rkDalnerel.SetValue("DAS_dpi", DAS_dpi);
                    Bio_Frame.rkDalnerel.SetValue("DAS_leftcut", DAS_leftcut);
                    Bio_Frame.rkDalnerel.SetValue("DAS_rightcut", DAS_rightcut);
                    Bio_Frame.rkDalnerel.SetValue("DAS_topcut", DAS_topcut);

                    // Stops when the first two plates together gave fewer than 6.
                    if (result < 6) return;
                        DestinationPath = Bio_Frame.Ini.TempRoot + "Scan_in_2.jpg";             // 3. Platte
                        filename_1 = String.Empty;
                        filename_2 = String.Empty;
                        filename_3 = String.Empty;

                        biochip = Bio_Frame.Data_Set.GetSpecRecord(25);
                        if (biochip != null)
                        {
                            filename_1 = Bio_Frame.Data_Set.GetCurRecord().DAS_ImageFile;
                            DASExpertDialog.CopyLocalBlotPhotosToApexDir(filename_1);
                        }
                        biochip = Bio_Frame.Data_Set.GetSpecRecord(29);
                        if (biochip != null)
                        {
                            filename_2 = Bio_Frame.Data_Set.GetCurRecord().DAS_ImageFile;
                            DASExpertDialog.CopyLocalBlotPhotosToApexDir(filename_2);
                        }
                        biochip = Bio_Frame.Data_Set.GetSpecRecord(33);
                        if (biochip != null)
                        {
                            filename_3 = Bio_Frame.Data_Set.GetCurRecord().DAS_ImageFile;
                            DASExpertDialog.CopyLocalBlotPhotosToApexDir(filename_3);
                        }
                    // The third plate's count is added. 4 plus 4 plus 4 reaches 12 and continues,
                    // while 4 plus 4 plus 0 gives 8 and stops at the next check.
                    result += Setze_Traeger_zusammen(DestinationPath, filename_1, filename_2, filename_3, DAS_snr);
                    Bio_Frame.m_MainFrame.DoEvents();


                    // Update current dalnerel parameters ...
                    Bio_Frame.rkDalnerel.SetValue("DAS_snr", DAS_snr);
                    Bio_Frame.rkDalnerel.SetValue("DAS_dpi", DAS_dpi);
                    Bio_Frame.rkDalnerel.SetValue("DAS_leftcut", DAS_leftcut);
                    Bio_Frame.rkDalnerel.SetValue("DAS_rightcut", DAS_rightcut);
                    Bio_Frame.rkDalnerel.SetValue("DAS_topcut", DAS_topcut);

                    if (result < 9) return;
                        DestinationPath = Bio_Frame.Ini.TempRoot + "Scan_in_3.jpg";             // 4. Platte
                        filename_1 = String.Empty;
                        filename_2 = String.Empty;
                        filename_3 = String.Empty;

                        biochip = Bio_Frame.Data_Set.GetSpecRecord(37);
                        if (biochip != null)
                        {
                            filename_1 = Bio_Frame.Data_Set.GetCurRecord().DAS_ImageFile;
                            DASExpertDialog.CopyLocalBlotPhotosToApexDir(filename_1);
                        }
                        biochip = Bio_Frame.Data_Set.GetSpecRecord(41);
                        if (biochip != null)
                        {
                            filename_2 = Bio_Frame.Data_Set.GetCurRecord().DAS_ImageFile;
                            DASExpertDialog.CopyLocalBlotPhotosToApexDir(filename_2);
                        }
                        biochip = Bio_Frame.Data_Set.GetSpecRecord(45);
                        if (biochip != null)
                        {
                            filename_3 = Bio_Frame.Data_Set.GetCurRecord().DAS_ImageFile;
                            DASExpertDialog.CopyLocalBlotPhotosToApexDir(filename_3);
                        }

                        // The fourth plate is the last one; its count is added without a further
                        // threshold.
                        result += Setze_Traeger_zusammen(DestinationPath, filename_1, filename_2, filename_3, DAS_snr);
                        Bio_Frame.m_MainFrame.DoEvents();

                        // Update current dalnerel parameters ...
                        Bio_Frame.rkDalnerel.SetValue("DAS_snr", DAS_snr);
                        Bio_Frame.rkDalnerel.SetValue("DAS_dpi", DAS_dpi);
                        Bio_Frame.rkDalnerel.SetValue("DAS_leftcut", DAS_leftcut);
                        Bio_Frame.rkDalnerel.SetValue("DAS_rightcut", DAS_rightcut);
                        Bio_Frame.rkDalnerel.SetValue("DAS_topcut", DAS_topcut);
                }
            }
        }

        /****************************************************************************************/
        // Setze_Traeger_zusammen:
        // Setzt die Einzelscans zu einem Plattenbild zusammen
        /****************************************************************************************/

        private int Setze_Traeger_zusammen(string outfilename, string pic_1, string pic_2, string pic_3, int DAS_snr)
        {
            // The gain comes from the Ini table indexed by the serial number passed in, which
            // shadows the field of the same name. Scan count: an empty pic_3 means two scans, and
            // an empty pic_2 forces one scan even when pic_3 is set. For example, pic_1 and pic_3
            // set with pic_2 empty gives 1.
            int gain=Bio_Frame.Ini.DAS_Snr_48gain[DAS_snr];
            int scans;
            if (string.IsNullOrEmpty(pic_3)) scans = 2; else scans = 3;
            if (string.IsNullOrEmpty(pic_2)) scans = 1;

            // An empty first scan returns 0 before any file is opened, and that 0 stops the
            // caller's plate sequence at its next threshold check.
            if (String.IsNullOrEmpty(pic_1)) return 0;       // Hier gibt es noch gar nichts drin

            BMP bmp_1 = null;
            BMP bmp_2 = null;
            BMP bmp_3 = null;

            
            // Boarder orange rausswaschen und anfangs bissel naher ran
            int border_left = 0;
            // The trim rectangle starts 20 pixels in from the left and 10 from the top. Its width
            // shrinks by 20 plus 15 pixels and its height by 10 plus 1. For example, a 900 by 600
            // scan becomes 865 by 589, taken from (20,10).
            int border_right = 20;
            int border_oben = 15;
            int border_unten = 10;
            int diff = 1;           // Bildfehler ausgleichen - 2 ist zuviel sonst
            // Bild korrigieren
            bmp_1 = new BMP(pic_1);                                              // Open Temp Image 
            // A scan that cannot be opened aborts through the main frame and returns 0, which ends
            // the plate sequence in the caller.
            if (bmp_1.AktBitmap == null)
            {
                Bio_Frame.m_MainFrame.Abort("unable to open DAS-Bitmap");
                return 0;
            }
            // Every scan is brightened with the same gain before it is trimmed.
            bmp_1.Aufhellen(gain);                                                  // und aufhellen

            // The rectangle is computed once from the first scan's size and reused for the second
            // and third scans, so all trimmed scans share the same crop.
            Rectangle r = new Rectangle(border_right, border_unten, bmp_1.AktBitmap.Width - border_right - border_oben, bmp_1.AktBitmap.Height - border_unten - diff);
            bmp_1.Trim(r);
            if(writeTempResults) bmp_1.Write(@"c:\temp\001 bmp1_after_firstcut.jpg");

            // The second and third scans follow the same open, brighten and trim steps, and each
            // returns 0 if its file cannot be opened.
            if (scans > 1)
            {
                bmp_2 = new BMP(pic_2);                                         // HK2
                if (bmp_2.AktBitmap == null)
                {
                    Bio_Frame.m_MainFrame.Abort("unable to open DAS-Bitmap");
                    return 0;
                }
                bmp_2.Aufhellen(gain);
                bmp_2.Trim(r);
               if(writeTempResults)  bmp_2.Write(@"c:\temp\001 bmp2_after_firstcut.jpg");
            }

            if (scans > 2)
            {
                bmp_3 = new BMP(pic_3);                                         // HK2
                if (bmp_3.AktBitmap == null)
                {
                    Bio_Frame.m_MainFrame.Abort("unable to open DAS-Bitmap");
                    return 0;
                }
                bmp_3.Aufhellen(gain);
                bmp_3.Trim(r);
                if (writeTempResults) bmp_3.Write(@"c:\temp\001 bmp3_after_firstcut.jpg");
            }

            // Jetzt alle DDP-Bilder zu einer Gesamtplatte zusammensetzen
            Bitmap output;
            int gesHoehe = 1706;     // 1 DDPlatte
            var gesBreite = 848;
            int plates = 4;         // Nummer der Platte (gedreht)
            // A single scan is copied as it is; two or three scans are stacked top to bottom in
            // the given order.
            if (scans == 1)
            {
                output = new Bitmap(bmp_1.AktBitmap);
            }
            else if (scans == 2)
            {
                // The canvas takes the first scan's width and the sum of the scan heights, so the
                // scans sit directly under each other.
                output = new Bitmap(bmp_1.AktBitmap.Width, bmp_1.AktBitmap.Height + bmp_2.AktBitmap.Height);
                Graphics g = Graphics.FromImage(output);
                g.DrawImage(bmp_1.AktBitmap, new Rectangle(0, 0, bmp_1.AktBitmap.Width, bmp_1.AktBitmap.Height));
                g.DrawImage(bmp_2.AktBitmap, new Rectangle(0, bmp_1.AktBitmap.Height, bmp_2.AktBitmap.Width, bmp_2.AktBitmap.Height));
                g.Dispose();
                // Each scan adds 848 to the final width and 4 to the returned count.
                gesBreite = 1696;     // true alignment des Scanners
                plates = 8;             // halbe Platte (hat manchmal auch Sinn :-)
            }
            else
            {
                output = new Bitmap(bmp_1.AktBitmap.Width,
                                    bmp_1.AktBitmap.Height + bmp_2.AktBitmap.Height + bmp_3.AktBitmap.Height);
                Graphics g = Graphics.FromImage(output);
                g.DrawImage(bmp_1.AktBitmap, new Rectangle(0, 0, bmp_1.AktBitmap.Width, bmp_1.AktBitmap.Height));
                g.DrawImage(bmp_2.AktBitmap, new Rectangle(0, bmp_1.AktBitmap.Height, bmp_2.AktBitmap.Width, bmp_2.AktBitmap.Height));
                g.DrawImage(bmp_3.AktBitmap, new Rectangle(0, bmp_1.AktBitmap.Height + bmp_2.AktBitmap.Height, bmp_3.AktBitmap.Width, bmp_3.AktBitmap.Height));
                g.Dispose();
                gesBreite = 2544;     // true alignment des Scanners
                plates = 12;
            }

            // Rotate270FlipNone turns the stack by 270 degrees clockwise, so the top scan ends at
            // the left and the scans lie side by side.
            output.RotateFlip(RotateFlipType.Rotate270FlipNone);


            Bitmap plattenBild;
            // The rotated image is resampled with bicubic interpolation to a fixed height of 1706
            // and a width of 848, 1696 or 2544, whatever the source size. The file at outfilename
            // is then written in the format that Bitmap.Save picks for that name.
            plattenBild = new Bitmap(gesBreite, gesHoehe);
            using (var pgfx = Graphics.FromImage(plattenBild))
            {
                pgfx.InterpolationMode = InterpolationMode.HighQualityBicubic;

                pgfx.DrawImage(output, 0, 0, gesBreite, gesHoehe);
            }

            // Ziel-DAS-Plattenbild erstellen und einsetzen
            plattenBild.Save(outfilename);

            // Returns 4, 8 or 12. The caller adds this value to result and compares the total
            // against its thresholds of 3, 6 and 9.
            return plates;
        }

        /****************************************************************************************/
        // ReadPatient: Ließt die Patienten Informationen aus der XML-Datei aus
        /****************************************************************************************/
        void ReadPatient(ref XmlReader reader)
        {
           // Entered with the reader on the ID attribute of a Patient GROUP, whose value is the
           // patient ID. On an attribute, Depth is one more than the element's own depth, so
           // patient_level is the group element's depth, and the loop returns on that group's end
           // tag.
           string Patient_ID = reader.Value;

            // get level of patient
            int patient_level = reader.Depth - 1;
            // The patient fields collected so far are handed to each assay when it starts. PARAM
            // elements must therefore come before the Assay groups they apply to; an earlier assay
            // gets the empty defaults, with DateTime.MinValue as the birth date.
            string Vorname = String.Empty;
            string Familienname = String.Empty;
            string Group = String.Empty;    
            string Note = String.Empty;
            DateTime GebDatum = DateTime.MinValue;

            while (reader.Read()) 
            {

                if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Depth == patient_level))
                    return;

                
                // The while(true) serves as a breakable block. Self-closing elements and
                // non-elements are skipped, and every path ends with a break, so the block runs at
                // most once per node.
                while (true) //changed from Break statements!
                {
                    if (reader.IsEmptyElement) break;
                    if (reader.NodeType != XmlNodeType.Element) break;

                    // A) Params der Patienteninfo
                    if (reader.Name == "PARAM")
                    {
                        if (!reader.MoveToFirstAttribute()) break;
                        if (reader.Name != "TYPE") break;

                        // Dispatch on the prefix of the TYPE value. Both helpers start on the TYPE
                        // attribute and move to ID themselves, and other types are ignored.
                        if (reader.Value.StartsWith("String"))
                        {
                            ReadPatientenstring(ref reader, ref Vorname, ref Familienname, ref Group, ref Note);
                            break;
                        }
                        if (reader.Value.StartsWith("Date"))
                        {
                            ReadPatientenDatum(ref reader, ref GebDatum);
                            break;
                        }
                        break;
                    }

                    // B) Höher oder Assay-Block, wartet man erst mal
                    if (reader.Name == "GROUP") 
                    {
                        // Only GROUP TYPE="Assay" followed by ID starts ReadAssay. Groups of other
                        // types are passed over node by node, and their contents are examined by
                        // the same block.
                        if (!reader.MoveToFirstAttribute()) break;
                        if (reader.Name != "TYPE") break;
                        if (reader.Value != "Assay") break;

                        if (!reader.MoveToNextAttribute()) break;
                        if (reader.Name != "ID") break;
                    
                        // Jetzt weitere Infos über Assay lesen                 
                        ReadAssay(ref reader, Patient_ID, Vorname, Familienname, GebDatum, Group, Note);
                    }
                    break;
                }
            }
        }

        // Es gibt noch ein extra DateOfBorn-Parameter
        void ReadPatientenDatum(ref XmlReader reader, ref DateTime Gebdatum)
        {
            // Attribut: ID
            if (!reader.MoveToNextAttribute()) return;
            // Only an ID of BirthDate is used; other Date parameters change nothing.
            if (reader.Name != "ID") return;
            
            if(reader.Value == "BirthDate")
            {
                // Read moves from the attribute to the next node, which is expected to be the
                // element's text. The date is set to now before parsing, so text that
                // Convert.ToDateTime rejects under the current culture leaves the current time. If
                // no node follows, the earlier value stays.
                if(!reader.Read()) return;
                Gebdatum = DateTime.Now;
                try
                {
                    Gebdatum = Convert.ToDateTime(reader.Value);
                }
                catch { }
            }
        }

        // Hänge die Patienten-Daten per pointer an den aktuellen Datensatz
        void ReadPatientenstring(ref XmlReader reader, ref string Vorname,
                                     ref string Familienname, ref string Group, ref string Note)
        {


            // Attribut: ID  
            if (!reader.MoveToNextAttribute()) return;
            // Writes only the ref parameter selected by the ID value. Name fills Vorname, Surname
            // fills Familienname, and Group and Note fill their namesakes; any other ID changes
            // nothing.
            if (reader.Name != "ID") return;

       
            // Hole Namen
            if (reader.Value == "Name") 
            {
                // Read moves from the attribute to the element's text node, and its value is
                // taken. For an element that has an end tag but no text, the next node is that end
                // tag and its value is empty.
                if(!reader.Read()) return;
                Vorname = reader.Value;
            }
            // Familienname
            else if (reader.Value == "Surname") 
            {
                if(!reader.Read()) return;
                Familienname = reader.Value;
            }
            // Planung Group
            else if (reader.Value == "Group") 
            {
                if(!reader.Read()) return;
                Group = reader.Value;
            }
            // Planung Note
            else if (reader.Value == "Note") 
            {
                if(!reader.Read()) return;
                Note = reader.Value;
            }
        }


        // Hänge die Assay-Daten an den aktuellen Patientendatensatz
        // Jetzt muss ich in das Results-Element rein - und mir die Informationen holen
        //  Folgende Informationen stehen da drin:
        //      Position (int) => Unsere laufende Nr auf den DAS-Platten
        //                           (im Importfile ist das die Position 3 für DAS-Schlüssel)
        //      ImgBlotPlatePath (String)
        //
        // Wenn ein BioChip-Datensatz vorhanden ist, dann müssen die neuen Werte ein
        // Update dieses Datensatzes auslösen.
        void ReadAssay(ref XmlReader reader, string Patient_ID, string Vorname, string Familienname,
                       DateTime GebDatum, string Group, string Note)
        {
 
            // Get assay name: used for platform hygiene (try to only search/use a certain platform once)
            string AssayName = reader.Value;

 

            // get level of results
            int results_level = reader.Depth - 1;
            bool tokenFound = false; //changed
            // vordefinierte Variablen
            int position = -1;
            string BMPName = String.Empty;
            string Remarks = String.Empty;

            // Results-Element muß da sein
            while (reader.Read()) 
            {
                if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Depth == results_level))
                    return;

 
 

                // Block: Results. Extrahiere diese Infos und überschreibe den Datensatz
                while(!tokenFound) //changed from Break statements!
                {
                    if (reader.NodeType != XmlNodeType.Element) break;
                    if (reader.Name != "GROUP") break;

 
                    // Type-Attribut muß der erste sein für ein Assay-Dokument
                    
                    if (!reader.MoveToFirstAttribute()) break;
                    if (reader.Name != "TYPE") break;

 

                    // Depending from Type read next informations
                    if (reader.Value != "Results") break;
                    if (!reader.MoveToNextAttribute()) break;
                    if (reader.Name != "ID") break;

 
                    tokenFound = true; //changed
                }

                if (tokenFound) //changed
                {
                    // ReadResults leaves the reader on the Results end tag. tokenFound is reset so
                    // that a later Results group can match again.
                    ReadResults(ref reader, ref position, ref BMPName, ref Remarks);         // Liest Ergebnisse
                    tokenFound = false; // added otherwise the metods above wouldnt work
                    // A Results group with no Position, and none earlier in the assay, ends the
                    // whole assay. Otherwise records are appended until the count reaches
                    // position; for example, position 13 with 9 records adds 4, so the lookup
                    // below finds a record.
                    if (position < 0) return;               // Ich brauche mindestens die Plattenposition

                  // Pointer im Speicherbereich setzen
                  Bio_Frame.Data_Set.SetState(5);


                  // Methode angepasst, da sonst DAS-Schlüssel-Setting verloren geht.
                  while (position > Bio_Frame.Data_Set.GetTotalRecords())
                    Bio_Frame.Data_Set.AddNewRecord();
 
                    // ... `biochip´ darf nicht außerhalb der while-Schleife definiert werden!
                    // Sonst ist der Wert vom letzten Durchlauf noch im `biochip´ drin und
                    // wird überschrieben!!!
                    Bio_Chip biochip = Bio_Frame.Data_Set.GetSpecRecord(position);

                    // Aktuelles Bild genommen
                        biochip.LfdNr = position;
                        // The image path from the Results group becomes the scan file that the
                        // constructors later stitch. Patient data and the assay name are copied
                        // onto the same record, overwriting earlier values at that position.
                        biochip.SetDAS_ImageFile(BMPName);                              // DAS-Overlay drauf schreiben]

                    // Patienten-Daten dran hängen
                        biochip.SetName(Familienname);                          // Name
                    biochip.SetVorname(Vorname);                            // Vorname
                    biochip.SetHerkunft(Group);                             // Block im Portal - planned Experiment Group
                    biochip.SetAuftragsNummer(Patient_ID);                       // PatientenID im Pflegesystem
                    biochip.SetGeburtsDatum(GebDatum); 
                        biochip.SetDAS_AssayName(AssayName);
                }
            } // while !EOF
        }

        // Position auslesen - ansonsten die Bildbezeichnung
        void ReadResults(ref XmlReader reader, ref int position, ref string BMPName, ref string Remarks)
        {

            // Entered on the ID attribute of a Results GROUP; results_level is that element's
            // depth, so the loop returns on its end tag.
            string ValueType = String.Empty;

            // get level of results
            int results_level = reader.Depth - 1;
            
 
            while (reader.Read()) 
            {
                if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Depth == results_level))
                    return;
 
                

                // 2 Tags: Order und Value
                while (true) //changed from Break statements!
                { 
                    // The inner loop has no final break. After a value is read, the reader stands
                    // on a text node, so the next pass leaves at the first check. End tags pass
                    // the first check but have no attributes, so MoveToFirstAttribute ends their
                    // pass.
                    bool EndElement = (reader.NodeType == XmlNodeType.EndElement);
                    if ((reader.NodeType != XmlNodeType.Element) && !EndElement) break;
                    if (reader.Name != "PARAM") break;
                    if (!reader.MoveToFirstAttribute()) break;    // Test ob alles o.K. ist
                    if (reader.Name != "TYPE") break;             // Als Überprüfung nutze ich den Type
                    
                    ValueType = reader.Value;
                    
                    // A Long PARAM counts only with the ID Position. Its text must be an integer,
                    // or Convert.ToInt32 throws out of the whole import. A later Position
                    // overwrites an earlier one.
                    if (ValueType == "Long") 
                    {
                        if (!reader.MoveToNextAttribute()) break;
                        if (reader.Name != "ID" || reader.Value != "Position") break;

                        if(!reader.Read()) break;
                        position = (Convert.ToInt32(reader.Value));          // Speicherplatznummer, eher unsere interne Chipplatznr.
                    }
                    else if (ValueType.StartsWith("String"))
                    {
                        if (!reader.MoveToNextAttribute()) break;
                        if (reader.Name != "ID") break;

                        // ImgBlotPlatePath supplies the scan file name and Remarks fills its ref
                        // parameter. Any other String ID ends the pass.
                        if (reader.Value == "ImgBlotPlatePath")
                        {
                            if(!reader.Read()) break;
                            BMPName = reader.Value;
                        }
                        else if (reader.Value == "Remarks" && !EndElement)
                        {
                            if(!reader.Read()) break;
                            Remarks = reader.Value;
                        }
                        else break;
                    }
                   
                    
                }
            }
        }

        /****************************************************************************************/
        // DAS_Weissabgleich
        /****************************************************************************************/
        private void DAS_Weissabgleich(BMP bitmap)
        {
            // For each pixel, the column's reference colour DAS_grau[x] gives a grey level bas.
            // Each channel is moved to bas plus its offset from the reference, and the three swaps
            // restore the original order between channel pairs where the shift reversed it. The
            // result is blended with the original by bas/256 and clamped to 0..255. Example:
            // reference (200,180,160) and pixel (150,140,100) give bas 180, targets (130,140,120),
            // weight 0.703 and result (135,140,114).
            for (int x = 0; x < bitmap.AktBitmap.Width; x++)
            {
                for (int y = 0; y < bitmap.AktBitmap.Height; y++)
                {
                    Color c = bitmap.AktBitmap.GetPixel(x, y);
                    int red = c.R;
                    int green = c.G;
                    int blue = c.B;
                    int grau = (red + green + blue) / 3;                     // Grauwert bestimmen
                    int bas = (DAS_grau[x].R + DAS_grau[x].G + DAS_grau[x].B) / 3;

                    // alle Pixel abgleichen auf den letzten Grau-Wert im Streifen
                    int diff_r = red - DAS_grau[x].R;
                    int diff_g = green - DAS_grau[x].G;
                    int diff_b = blue - DAS_grau[x].B;

                    // dran drehen
                    int ziel_r = bas + diff_r;
                    int ziel_g = bas + diff_g;
                    int ziel_b = bas + diff_b;

                    // Matrixbegradigung Java-Stange
                    double gewicht;
                    if ((red < green) && (ziel_r > ziel_g))
                    {
                        int h = ziel_r;
                        ziel_r = ziel_g;
                        ziel_g = h;
                    }
                    if ((green < blue) && (ziel_g > ziel_b))
                    {
                        int h = ziel_g;
                        ziel_g = ziel_b;
                        ziel_b = h;
                    }
                    if ((blue < red) && (ziel_b > ziel_r))
                    {
                        int h = ziel_b;
                        ziel_b = ziel_r;
                        ziel_r = h;
                    }

                    // Brighter references give more weight to the shifted values; a black
                    // reference (bas 0) leaves the pixel unchanged.
                    gewicht = ((double)bas) / 256;
                    red = (int)Math.Min(255, Math.Max(0, (((gewicht * ziel_r) + (1 - gewicht) * red))));
                    green = (int)Math.Min(255, Math.Max(0, (((gewicht * ziel_g) + (1 - gewicht) * green))));
                    blue = (int)Math.Min(255, Math.Max(0, (((gewicht * ziel_b) + (1 - gewicht) * blue))));

                    bitmap.AktBitmap.SetPixel(x, y, Color.FromArgb(red, green, blue));
                }
            }
        }


        /****************************************************************************************/
        // Overwrite each single Bit of the Strip to compensate impreciseness in color measure
        /****************************************************************************************/
        private void DAS_Kamera_korr(BMP bitmap)
        {

            // b is filled from each pixel and passed to Init_BISColor, after which its high, low,
            // middle and colordominant fields drive the correction. Pixels whose high-to-low
            // spread is 120 or less are never written.
            BISColor b = Bio_Frame.Ini.BIS_orange;
            for (int x = 0; x < bitmap.AktBitmap.Width; x++)
            {
                for (int y = 0; y < bitmap.AktBitmap.Height; y++)
                {

                    b.cc = bitmap.AktBitmap.GetPixel(x, y);
                    Bio_Frame.Ini.Init_BISColor(ref b);

                    int red = b.cc.R;
                    int green = b.cc.G;
                    int blue = b.cc.B;

                    //  If high-low is more than 120 we'll try to correct otherwise it is just noise or text
                    //  A) we worry in which direction we have a color deviation - 
                    //  B) if the middle part is more than 120 digits away from the high we 
                    //        lean it a bit to the low
                    if (b.high - b.low > 120)
                    {
                        // Cases 6, 7 and 8 work from the brightest channel and cases 3, 4 and 5
                        // from the darkest. Any other colordominant value changes no channel, but
                        // the pixel is still written back with its own values.
                        switch (b.colordominant)
                        {
                            // 1. Max-Farben korrigieren
                            case 6:
                                {
                                    //RGB 
                                    double fak;
                                    // fak is taken from the q values of two Ini reference colours
                                    // and capped at 1, and limit is low plus fak times (high minus
                                    // low); for example, low 40, high 200 and fak 0.5 give 120. A
                                    // middle channel at or below limit is pulled towards low and
                                    // capped at limit. Above limit, the high and middle channels
                                    // both become their mean.
                                    if (b.high == b.cc.G)
                                    {
                                        if (Bio_Frame.Ini.DAS_Rgb_col.cc.B > Bio_Frame.Ini.DAS_Rgb_col.cc.G)
                                            fak = Math.Min(1, ((Bio_Frame.Ini.DAS_RBG_col.q + 2) - Bio_Frame.Ini.DAS_Rgb_col.q) / 2);
                                        else
                                            fak = (Bio_Frame.Ini.DAS_RBG_col.q + Bio_Frame.Ini.DAS_Rgb_col.q) / 2;

                                        int limit = (int)(b.low + fak * (b.high - b.low));
                                        if (b.middle <= limit)
                                            blue = Math.Min(limit, b.low + (int)((b.middle - b.low) / (2 * (Bio_Frame.Ini.DAS_RBG_col.q))));
                                        else
                                            green = blue = (b.high + b.middle) / 2;
                                    }
                                    // RBG
                                    else
                                    {
                                        if (Bio_Frame.Ini.DAS_Rgb_col.cc.G > Bio_Frame.Ini.DAS_Rgb_col.cc.B)
                                            fak = Math.Min(1, ((Bio_Frame.Ini.DAS_RGB_col.q + 2) - Bio_Frame.Ini.DAS_Rgb_col.q) / 2);
                                        else
                                            fak = (Bio_Frame.Ini.DAS_RGB_col.q + Bio_Frame.Ini.DAS_Rgb_col.q) / 2;

                                        int limit = (int)(b.low + fak * (b.high - b.low));
                                        if (b.middle <= limit)
                                            green = Math.Min(limit, b.low + (int)((b.middle - b.low) / (2 * (Bio_Frame.Ini.DAS_RGB_col.q))));
                                        else
                                            blue = green = (b.high + b.middle) / 2;
                                    }
                                    break;
                                }

                            // Same scheme as case 6, with red as the brightest channel in the
                            // first branch and the matching pair of reference colours.
                            case 7:
                                {
                                    //GRB 
                                    double fak;

                                    if (b.high == b.cc.R)
                                    {
                                        if (Bio_Frame.Ini.DAS_Grb_col.cc.B > Bio_Frame.Ini.DAS_Grb_col.cc.R)
                                            fak = Math.Min(1, ((Bio_Frame.Ini.DAS_GBR_col.q + 2) - Bio_Frame.Ini.DAS_Grb_col.q) / 2);
                                        else
                                            fak = (Bio_Frame.Ini.DAS_GBR_col.q + Bio_Frame.Ini.DAS_Grb_col.q) / 2;

                                        int limit = (int)(b.low + fak * (b.high - b.low));
                                        if (b.middle <= limit)
                                            blue = Math.Min(limit, b.low + (int)((b.middle - b.low) / (2 * (Bio_Frame.Ini.DAS_GBR_col.q))));
                                        else
                                            blue = red = (b.high + b.middle) / 2;
                                    }
                                    // GBR
                                    else
                                    {
                                        if (Bio_Frame.Ini.DAS_Grb_col.cc.R > Bio_Frame.Ini.DAS_Grb_col.cc.B)
                                            fak = Math.Min(1, ((Bio_Frame.Ini.DAS_GRB_col.q + 2) - Bio_Frame.Ini.DAS_Grb_col.q) / 2);
                                        else
                                            fak = (Bio_Frame.Ini.DAS_GRB_col.q + Bio_Frame.Ini.DAS_Grb_col.q) / 2;

                                        int limit = (int)(b.low + fak * (b.high - b.low));
                                        if (b.middle <= limit)
                                            red = Math.Min(limit, b.low + (int)((b.middle - b.low) / (2 * (Bio_Frame.Ini.DAS_GRB_col.q))));
                                        else
                                            red = blue = (b.high + b.middle) / 2;
                                    }
                                    break;
                                }

                            // Same scheme again, with green as the brightest channel in the first
                            // branch.
                            case 8:
                                {
                                    //BRG 
                                    double fak;

                                    if (b.high == b.cc.G)
                                    {
                                        if (Bio_Frame.Ini.DAS_Brg_col.cc.R > Bio_Frame.Ini.DAS_Brg_col.cc.G)
                                            fak = Math.Min(1, ((Bio_Frame.Ini.DAS_BRG_col.q + 2) - Bio_Frame.Ini.DAS_Brg_col.q) / 2);
                                        else
                                            fak = (Bio_Frame.Ini.DAS_BRG_col.q + Bio_Frame.Ini.DAS_Brg_col.q) / 2;

                                        int limit = (int)(b.low + fak * (b.high - b.low));
                                        if (b.middle <= limit)
                                            red = Math.Min(limit, b.low + (int)((b.middle - b.low) / (2 * (Bio_Frame.Ini.DAS_BRG_col.q))));
                                        else
                                            red = green = (b.high + b.middle) / 2;
                                    }
                                    // BGR
                                    else
                                    {
                                        if (Bio_Frame.Ini.DAS_Brg_col.cc.G > Bio_Frame.Ini.DAS_Brg_col.cc.R)
                                            fak = Math.Min(1, ((Bio_Frame.Ini.DAS_BGR_col.q + 2) - Bio_Frame.Ini.DAS_Brg_col.q) / 2);
                                        else
                                            fak = (Bio_Frame.Ini.DAS_BGR_col.q + Bio_Frame.Ini.DAS_Brg_col.q) / 2;

                                        int limit = (int)(b.low + fak * (b.high - b.low));
                                        if (b.middle <= limit)
                                            green = Math.Min(limit, b.low + (int)((b.middle - b.low) / (2 * (Bio_Frame.Ini.DAS_BGR_col.q))));
                                        else
                                            red = green = (b.high + b.middle) / 2;
                                    }
                                    break;
                                }

                            // 2. Min-Farben korrigieren

                            case 3:
                                {
                                    //gbR 
                                    double fak;

                                    // The minimum cases mirror the maximum ones. fak is floored at
                                    // 0, and a middle channel at or above limit is pushed towards
                                    // high and floored at limit. Below limit, the low and middle
                                    // channels both become their mean.
                                    if (b.low == b.cc.G)
                                    {
                                        if (Bio_Frame.Ini.DAS_gbR_col.cc.G > Bio_Frame.Ini.DAS_gbR_col.cc.B)
                                            fak = Math.Max(0, (Bio_Frame.Ini.DAS_GBR_col.q - Bio_Frame.Ini.DAS_gbR_col.q) / 2);
                                        else
                                            fak = (Bio_Frame.Ini.DAS_GBR_col.q + Bio_Frame.Ini.DAS_gbR_col.q) / 2;

                                        int limit = (int)(b.low + fak * (b.high - b.low));
                                        if (b.middle >= limit)
                                            blue = Math.Max(limit, b.high - (int)((b.high - b.middle) / (2 * (1 - Bio_Frame.Ini.DAS_GBR_col.q))));
                                        else
                                            green = blue = (b.low + b.middle) / 2;
                                    }
                                    // gBR
                                    else
                                    {
                                        if (Bio_Frame.Ini.DAS_gbR_col.cc.B > Bio_Frame.Ini.DAS_gbR_col.cc.G)
                                            fak = Math.Max(0, (Bio_Frame.Ini.DAS_BGR_col.q - Bio_Frame.Ini.DAS_gbR_col.q) / 2);
                                        else
                                            fak = (Bio_Frame.Ini.DAS_BGR_col.q + Bio_Frame.Ini.DAS_gbR_col.q) / 2;

                                        int limit = (int)(b.low + fak * (b.high - b.low));
                                        if (b.middle >= limit)
                                            green = Math.Max(limit, b.high - (int)((b.high - b.middle) / (2 * (1 - Bio_Frame.Ini.DAS_BGR_col.q))));
                                        else
                                            green = blue = (b.low + b.middle) / 2;
                                    }
                                    break;
                                }

                            case 4:
                                {
                                    //rbG 
                                    double fak;

                                    // Same scheme as case 3, with red as the darkest channel in
                                    // the first branch.
                                    if (b.low == b.cc.R)
                                    {
                                        if (Bio_Frame.Ini.DAS_rbG_col.cc.R > Bio_Frame.Ini.DAS_rbG_col.cc.B)
                                            fak = Math.Max(0, (Bio_Frame.Ini.DAS_RBG_col.q - Bio_Frame.Ini.DAS_rbG_col.q) / 2);
                                        else
                                            fak = (Bio_Frame.Ini.DAS_RBG_col.q + Bio_Frame.Ini.DAS_rbG_col.q) / 2;

                                        int limit = (int)(b.low + fak * (b.high - b.low));
                                        if (b.middle >= limit)
                                            blue = Math.Max(limit, b.high - (int)((b.high - b.middle) / (2 * (1 - Bio_Frame.Ini.DAS_RBG_col.q))));
                                        else
                                            red = blue = (b.low + b.middle) / 2;
                                    }
                                    // gRB
                                    else
                                    {
                                        if (Bio_Frame.Ini.DAS_rbG_col.cc.B > Bio_Frame.Ini.DAS_rbG_col.cc.R)
                                            fak = Math.Max(0, (Bio_Frame.Ini.DAS_BRG_col.q - Bio_Frame.Ini.DAS_rbG_col.q) / 2);
                                        else
                                            fak = (Bio_Frame.Ini.DAS_BRG_col.q + Bio_Frame.Ini.DAS_rbG_col.q) / 2;

                                        int limit = (int)(b.low + fak * (b.high - b.low));
                                        if (b.middle >= limit)
                                            red = Math.Max(limit, b.high - (int)((b.high - b.middle) / (2 * (1 - Bio_Frame.Ini.DAS_BRG_col.q))));
                                        else
                                            red = blue = (b.low + b.middle) / 2;
                                    }
                                    break;
                                }

                            case 5:
                                {
                                    //rgB 
                                    double fak;

                                    // Same scheme, with red as the darkest channel and green or
                                    // red adjusted according to the branch.
                                    if (b.low == b.cc.R)
                                    {
                                        if (Bio_Frame.Ini.DAS_rgB_col.cc.R > Bio_Frame.Ini.DAS_rgB_col.cc.G)
                                            fak = Math.Max(0, (Bio_Frame.Ini.DAS_RGB_col.q - Bio_Frame.Ini.DAS_rgB_col.q) / 2);
                                        else
                                            fak = (Bio_Frame.Ini.DAS_RGB_col.q + Bio_Frame.Ini.DAS_rgB_col.q) / 2;

                                        int limit = (int)(b.low + fak * (b.high - b.low));
                                        if (b.middle >= limit)
                                            green = Math.Max(limit, b.high - (int)((b.high - b.middle) / (2 * (1 - Bio_Frame.Ini.DAS_RGB_col.q))));
                                        else
                                            red = green = (b.low + b.middle) / 2;

                                    }
                                    // grB
                                    else
                                    {
                                        if (Bio_Frame.Ini.DAS_rgB_col.cc.G > Bio_Frame.Ini.DAS_rgB_col.cc.R)
                                            fak = Math.Max(0, (Bio_Frame.Ini.DAS_GRB_col.q - Bio_Frame.Ini.DAS_rgB_col.q) / 2);
                                        else
                                            fak = (Bio_Frame.Ini.DAS_GRB_col.q + Bio_Frame.Ini.DAS_rgB_col.q) / 2;

                                        int limit = (int)(b.low + fak * (b.high - b.low));
                                        if (b.middle >= limit)
                                            red = Math.Max(limit, b.high - (int)((b.high - b.middle) / (2 * (1 - Bio_Frame.Ini.DAS_GRB_col.q))));
                                        else
                                            green = red = (b.low + b.middle) / 2;
                                    }
                                    break;
                                }

                            default: break;
                        }

                        // prüfen auf 255 bzw 0
                        int max;
                        // Out-of-range results are first shifted as a whole, which keeps the
                        // differences between channels, and only then clamped. (270,100,50)
                        // becomes (255,85,35). (-20,30,300) is shifted down by 45 to
                        // (-65,-15,255), then up by 65 to (0,50,320), and finally clamped to
                        // (0,50,255).
                        if ((max = Math.Max(red, Math.Max(green, blue))) > 255)
                        {
                            red -= (max - 255);
                            green -= (max - 255);
                            blue -= (max - 255);
                        }
                        if ((max = Math.Min(red, Math.Min(green, blue))) < 0)
                        {
                            red -= max;
                            green -= max;
                            blue -= max;
                        }
                        if (red > 255) red = 255;
                        else if (red < 0) red = 0;
                        if (green > 255) green = 255;
                        else if (green < 0) green = 0;
                        if (blue > 255) blue = 255;
                        else if (blue < 0) blue = 0;

                        // Bitpunkt überschreiben
                        bitmap.AktBitmap.SetPixel(x, y, Color.FromArgb(red, green, blue));

                    } // if (>120)

                }       // y-Pixels
            }           // x-Pixels
        }

        /****************************************************************************************/
        // Perlenschnur:
        /****************************************************************************************/
        private void Perlenschnur(ref int[] p, int n)
        {
        }



        /***********************************************************************/
        private void archiveImages(string importFile)
        {
            // get Name of the Instrument
            string devicePath = getDASName(importFile);

            // first get Import path where the HostOut is (necessary for SearchPattern)
            // assumption: we are importing a HostOut.xml file
            string importPath = Path.GetDirectoryName(importFile);

            // get directoryname of upper level
            DirectoryInfo upperLevel = Directory.GetParent(importPath);
            // Images are taken from the img folder two levels above the import file's folder; for
            // C:\a\b\c\HostOut.xml that is C:\a\img. The import file must lie at least two levels
            // below a root, because GetParent returns null at the root.
            string releaseDir = upperLevel.FullName;
            // get directoryname of upper Level
            DirectoryInfo upperLevel2 = Directory.GetParent(releaseDir);
            string exportDir = upperLevel2.FullName;
            // get APEX img directory
            importPath = Path.Combine(exportDir, "img");

            // The archive folder under FileRoot\Archive is named after the import file without its
            // extension. CreateDirectory also succeeds when the folder exists, and the copies
            // overwrite, so repeating an import refreshes the archive.
            string importFileName = Path.GetFileName(importFile);            // HostOut115612_23419_YYMMDD-hhmmss.xml
            string importFileNameWtoE = Path.GetFileNameWithoutExtension(importFile);    // HostOut115612_23419_YYMMDD-hhmmss
            string newPath = Bio_Frame.Ini.FileRoot + "Archive\\" + importFileNameWtoE;
            // generate archive folder HostOut115612_23419_YYMMDD-hhmmss
            Directory.CreateDirectory(newPath);

            // copy host xml-file to new Archive-Dir
            string hostxml = newPath + "\\" + importFileName;

            string imgPath = newPath + "\\img";       // HostOut115612_23419_YYMMDD-hhmmss\\img

            // The host XML is copied with overwrite enabled, so an existing archived copy is
            // replaced.
            File.Copy(importFile, hostxml, true);

            // copy all img''s to Archive\Dir-Path
            DirectoryInfo di = new DirectoryInfo(importPath);           // directory

            // Legt automatisch ein Subdir unter img an - von dem jetzt nix mehr kommt!!, er sucht nach DeviceSerial
            //  ist wegen der DAS_Sam_Listen aber immer noch drin
            DirectoryInfo dn = new DirectoryInfo(imgPath);
            // The img subfolder of the archive receives the copied images.
            Directory.CreateDirectory(dn.FullName);

            // Copy-Routine
            foreach (FileInfo fi in di.GetFiles(devicePath + "*.*"))            // HK
            {
                // Only files whose names start with the instrument ID returned by getDASName are
                // copied, each overwriting an existing copy. Without an Instrument group the
                // prefix is unknown.
                Console.WriteLine("Copying {0} --> {1}", dn.FullName, fi.Name);
                fi.CopyTo(Path.Combine(dn.FullName, fi.Name), true);                      // alle Bilder des Herz-DAS - HK
            }
        }

        // Bestimmt den Instrumenten-Ordner-Namen
        // x.x.x.SerialNumber => als Sekundärschlüssel bezeichnen
        private string getDASName(string importFile)
        {
            // Reads the file with the same GROUP checks as the constructors but keeps the full
            // Instrument ID instead of its digits. The last Instrument group wins, and unknown is
            // returned when there is none.
            string devicePath = "unknown";

            // Loop: while there is an Patient hier
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            settings.IgnoreWhitespace = true;
            settings.IgnoreComments = false;
            XmlReader reader = XmlReader.Create(importFile, settings);
            try
            {
            while (reader.Read())
            {
                bool tokenFound = false; //changed from Break statements!
                while(!tokenFound)  //changed from Break statements!
                {
                    // wait for a Group-tag
                    if (reader.NodeType != XmlNodeType.Element) break;
                    // overread text-intendation containing "\r\n" (newline, blank)
                    if (reader.Name != "GROUP") break;
                    // Type-Attribut muß der erste sein für ein PATIENT-Dokument
                    if (!reader.MoveToFirstAttribute()) break;
                    if (reader.Name != "TYPE") break;

                    // Depending from Type read next informations
                    if (reader.Value != "Patient")
                    {
                        // Alternativ ist ein Instrument gültig - da drin steht die Seriennummer
                        if (reader.Value == "Instrument")
                        {
                            if (!reader.MoveToNextAttribute()) break;
                            if (reader.Name != "ID") break;

                            string SerialNumber = reader.Value;
                            devicePath = SerialNumber;
                        }
                        else break;
                    }
                    if (!reader.MoveToNextAttribute()) break;
                    if (reader.Name != "ID") break;

                    // Matching Patient groups are still handed to ReadPatient, so this pass also
                    // writes records into Bio_Frame.Data_Set before the constructor's own parse.
                    tokenFound = true; //changed
                }
                // Einlesen des Patienten
                if (tokenFound) //changed
                    ReadPatient(ref reader);    // Liest Ergebnisse

            } // Ende While
            }
            finally { reader.Close(); }
            return devicePath;
        }
    }
}
