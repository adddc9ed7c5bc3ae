/*
 * Keeps an in-memory list of Bio_Chip measurement records, a cursor into it and a load state, and
 * fills the list from a chosen file. Files ending in xml are handed to Read_from_XMLFile; other
 * files are parsed line by line as tab-separated records. The Lese* readers share m_Zeile,
 * ReadPointer and EOR, and must be called in the field order of a record. The navigation methods
 * keep a 1-based record number and a 0-based index in step and tell the main frame when the
 * current record changes. Append_from_File adds records to a non-empty set and then moves the new
 * ones to the front.
 */
using Dalnerel;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Dalnerel
{
  public partial class Bio_DataSet
  {
    /// <summary>
    /// Values for Zustand; SetState accepts any int, so only these values are interpreted by the
    /// code here.
    /// </summary>
    public const int Zustand_Leer = 0;
    public const int Zustand_Gescannt = 1;
    public const int Zustand_Gelesen_von_Datei = 2;
    public const int Zustand_Halbfertig = 4;
    public const int Zustand_DasImport = 5;
    /// <summary>
    /// Holds the Bio_Chip records in file order; slot i is record number i+1.
    /// </summary>
    private ArrayList ChipArray;
    /// <summary>
    /// Load state; any value other than Zustand_Leer counts as an existing data set in
    /// DataSetExists.
    /// </summary>
    public int Zustand = Zustand_Leer;
    private string m_previous_softwareinfo;
    private DateTime m_previous_timestamp;
    private Bio_Chip m_aktChip;
    /// <summary>
    /// 1-based number of the current record, 0 when nothing is selected; kept equal to
    /// m_CurRecIndex + 1 by the navigation methods.
    /// </summary>
    private int m_CurRecNr;
    private int save_CurRecNr;
    /// <summary>
    /// 0-based index into ChipArray of the current record; -1 means no current record, which makes
    /// GetCurRecord return null.
    /// </summary>
    private int m_CurRecIndex;
    private int m_TotalRecords;
    /// <summary>
    /// Version text taken from the first field of the line being parsed, empty when that field has
    /// no "V"; it decides kit remapping and whether a start position and comment are read.
    /// </summary>
    private string m_Version;
    /// <summary>
    /// Line of the text file that the Lese* readers are currently splitting.
    /// </summary>
    private string m_Zeile;
    /// <summary>
    /// Position in m_Zeile where the next field starts; after the last field it points one past the
    /// line end.
    /// </summary>
    private int ReadPointer;
    /// <summary>
    /// Set by a Lese* reader when its field ran to the line end with no tab, i.e. the record has no
    /// more fields.
    /// </summary>
    private bool EOR;
    private string m_XMLnextItem;
    private string m_XMLshortItem;
    private string m_XMLInterim;
    /// <summary>
    /// Kit index table for files written by version 3.3: the read index is replaced by the entry at
    /// that position.
    /// </summary>
    private int[] Kit_3_3_Kombatibel = new int[180];
    private double mmbreite;
    private double mmhoehe;
    private XFont pstdfont;
    private XFont pfettfont;
    private XFont pgrossfont;
    private XFont pgrossfettfont;
    private XFont pkleinfont;
    private XFont pkleinfettfont;
    private XFont perklfont;
    private XFont perklfettfont;
    private XStringFormat Rechtsbuendig;
    private XStringFormat Zentriert;
    private XStringFormat Linksbuendig;
    private XStringFormat LinksObenbuendig;
    private XPen Stift;
    private XPen Stift_duenn;
    public string m_CurrentFilename;
    /// <summary>
    /// False after a fresh load and true after an append, so callers can tell whether the set
    /// differs from its file.
    /// </summary>
    public bool m_modified;

    public bool Farb_Kalibrierung;

    /// <summary>
    /// Fixed strings set in the constructor, including the timestamp format yyyyMMddHHmmss, with
    /// c_a to c_space holding the bracket, slash and space pieces.
    /// </summary>
    private string xml_header;
    private string xml_softwareinfo;
    private string xml_timestamp;
    private string xml_timestampformat;
    private string xml_assay;
    private string xml_patient;
    private string xml_name;
    private string xml_firstname;
    private string xml_allergen;
    private string xml_antigen;
    private string xml_onumber;
    private string xml_dateoforder;
    private string xml_konz;
    private string xml_class;
    private string xml_source;
    private string xml_from;
    private string xml_bitmapname;
    private string xml_bardist;
    private string xml_standard;
    private string xml_curnbr;
    private string xml_quality;
    private string xml_comment;
    private string xml_bckgnd;
    private string xml_gray;
    private string xml_feed;
    private string xml_language;

    private string xml_dob;
    private string c_a;
    private string c_e;
    private string c_asl;
    private string c_sl;
    private string c_space;

    /// <summary>
    /// Starts with no records and no current record (index -1, number 0), state Zustand_Leer and no
    /// file name.
    /// </summary>
    public Bio_DataSet()
    {
      this.ChipArray = new ArrayList(36);
      this.m_CurRecIndex = -1;
      this.m_CurRecNr = 0;
      this.save_CurRecNr = this.m_CurRecNr;
      this.m_TotalRecords = 0;
      this.m_modified = false;
      this.m_CurrentFilename = string.Empty;
      this.Zustand = Zustand_Leer;
      this.Farb_Kalibrierung = false;
      this.xml_header = "dalnerel_image_software_export";
      this.xml_softwareinfo = "softwareinfo";
      this.xml_timestamp = "timestamp";
      this.xml_timestampformat = "yyyyMMddHHmmss";
      this.xml_assay = "assay";
      this.xml_patient = "patient";
      this.xml_name = "name";
      this.xml_firstname = "firstname";
      this.xml_allergen = "allergen";
      this.xml_antigen = "antigen";
      this.xml_onumber = "ordernumber";
      this.xml_dateoforder = "date_of_order";
      this.xml_konz = "concentration";
      this.xml_class = "class";
      this.xml_source = "source";
      this.xml_from = "from";
      this.xml_bitmapname = "bitmapfilename";
      this.xml_bardist = "bardistance";
      this.xml_standard = "standard";
      this.xml_curnbr = "curnbr";
      this.xml_quality = "quality";
      this.xml_comment = "comment";
      this.xml_bckgnd = "backgnd";
      this.xml_gray = "gray";
      this.xml_feed = "feed";
      this.xml_language = "language";
      this.xml_dob = "d.o.b.";
      this.c_a = string.Empty + "<";
      this.c_e = string.Empty + ">";
      this.c_asl = string.Empty + "</";
      this.c_sl = string.Empty + "/";
      this.c_space = string.Empty + " ";
      // Outside the Vet build the kit table is an identity map except for the fifteen positions
      // set below; in the Vet build the table is left as the constructor allocated it.
      if (!Bio_Frame.Ini.Version_Vet)
      {
        for (int index = 0; index < 180; ++index)
          this.Kit_3_3_Kombatibel[index] = index;
        this.Kit_3_3_Kombatibel[1] = 6;
        this.Kit_3_3_Kombatibel[10] = 15;
        this.Kit_3_3_Kombatibel[19] = 24;
        this.Kit_3_3_Kombatibel[3] = 7;
        this.Kit_3_3_Kombatibel[12] = 16;
        this.Kit_3_3_Kombatibel[21] = 25;
        this.Kit_3_3_Kombatibel[6] = 2;
        this.Kit_3_3_Kombatibel[15] = 11;
        this.Kit_3_3_Kombatibel[24] = 20;
        this.Kit_3_3_Kombatibel[7] = 3;
        this.Kit_3_3_Kombatibel[16] = 12;
        this.Kit_3_3_Kombatibel[25] = 21;
        this.Kit_3_3_Kombatibel[8] = 1;
        this.Kit_3_3_Kombatibel[17] = 10;
        this.Kit_3_3_Kombatibel[26] = 19;
      }
    }

    /// <summary>
    /// True once a load has set a state other than Zustand_Leer, even if the set has since been
    /// emptied.
    /// </summary>
    public bool DataSetExists()
    {
      return this.Zustand != Zustand_Leer;
    }

    public void SetCurrentFilename(string fn)
    {
      this.m_CurrentFilename = fn;
    }

    public string CurrentFilename
    {
      get
      {
        return this.m_CurrentFilename;
      }
    }

    /// <summary>
    /// Moves the cursor to the last record and notifies the main frame; with 3 records it sets
    /// index 2 and number 3.
    /// </summary>
    public Bio_Chip GetLastRecord()
    {
      if (this.m_TotalRecords == 0)
        return null;
      this.m_CurRecIndex = this.m_TotalRecords - 1;
      this.m_CurRecNr = this.m_TotalRecords;
      Bio_Frame.m_MainFrame.OnChangeAktRecord();
      return (Bio_Chip) this.ChipArray[this.m_CurRecIndex];
    }

    /// <summary>
    /// Steps back one record but stops at the first: from number 1 the number stays 1 and the first
    /// record is returned again, still with a notification.
    /// </summary>
    public Bio_Chip GetPrevRecord()
    {
      if (this.m_TotalRecords == 0)
        return null;
      this.m_CurRecNr--;
      if (this.m_CurRecNr <= 0)
        this.m_CurRecNr = 1;
      this.m_CurRecIndex = this.m_CurRecNr - 1;
      Bio_Frame.m_MainFrame.OnChangeAktRecord();
      return (Bio_Chip) this.ChipArray[this.m_CurRecIndex];
    }

    /// <summary>
    /// Steps forward one record but stops at the last: with 5 records, from number 5 the number
    /// stays 5.
    /// </summary>
    public Bio_Chip GetNextRecord()
    {
      if (this.m_TotalRecords == 0)
        return null;
      this.m_CurRecNr++;
      if (this.m_CurRecNr > this.m_TotalRecords)
        this.m_CurRecNr = this.m_TotalRecords;
      this.m_CurRecIndex = this.m_CurRecNr - 1;
      Bio_Frame.m_MainFrame.OnChangeAktRecord();
      return (Bio_Chip) this.ChipArray[this.m_CurRecIndex];
    }

    /// <summary>
    /// Moves the cursor to record 1 and notifies the main frame; null only when the set is empty.
    /// </summary>
    public Bio_Chip GetFirstRecord()
    {
      if (this.m_TotalRecords == 0)
        return null;
      this.m_CurRecNr = 1;
      this.m_CurRecIndex = 0;
      Bio_Frame.m_MainFrame.OnChangeAktRecord();
      return (Bio_Chip) this.ChipArray[0];
    }

    /// <summary>
    /// Returns the current record without moving the cursor or notifying the main frame.
    /// </summary>
    public Bio_Chip GetCurRecord()
    {
      if (this.m_CurRecIndex >= 0)
        return (Bio_Chip) this.ChipArray[this.m_CurRecIndex];
      return null;
    }

    /// <summary>
    /// Makes record r (1-based) current; when r is outside 1..total the cursor is left where it was
    /// and null is returned.
    /// </summary>
    public Bio_Chip GetSpecRecord(int r)
    {
      if (this.m_TotalRecords == 0)
        return null;
      if (r <= 0)
        return null;
      if (r > this.m_TotalRecords)
      {
        return null;
      }
      this.m_CurRecNr = r;
      this.m_CurRecIndex = this.m_CurRecNr - 1;
      Bio_Frame.m_MainFrame.OnChangeAktRecord();
      return (Bio_Chip) this.ChipArray[this.m_CurRecIndex];
    }

    /// <summary>
    /// Reads record r (1-based) without touching the cursor and without a notification, which lets
    /// Dublette scan the list during a load.
    /// </summary>
    public Bio_Chip ReadSpecRecord(int r)
    {
      if (this.m_TotalRecords == 0)
        return null;
      if (r <= 0 || r > this.m_TotalRecords)
        return null;
      return (Bio_Chip) this.ChipArray[r - 1];
    }

    public int GetTotalRecords()
    {
      return this.m_TotalRecords;
    }

    public int Count
    {
      get
      {
        return this.m_TotalRecords;
      }
    }

    public int GetCurRecordNbr()
    {
      return this.m_CurRecNr;
    }

    public void SetState(int z)
    {
      this.Zustand = z;
    }

    /// <summary>
    /// Loads a file into an empty set; it does nothing if records are already present, which leaves
    /// appending to Append_from_File.
    /// </summary>
    public void Read_from_File()
    {
      // Returning here keeps a second load from mixing with the records already present.
      if (this.m_TotalRecords > 0)
        return;
      OpenFileDialog openFileDialog = new OpenFileDialog();
      // The configured default extension decides which filter the dialog lists first and so
      // preselects.
      if (Bio_Frame.Ini.m_DefaultExtension == "xml")
        openFileDialog.Filter = "Dalnerel-XML-files|*.xml|Dalnerel-Files(*.bio)|*.bio";
      else
        openFileDialog.Filter = "Dalnerel-files(*.bio)|*.bio|Dalnerel-XML-Files|*.xml";
      openFileDialog.InitialDirectory = Bio_Frame.Ini.FileRoot + "Datenbanken";
      // The Datenbanken folder under FileRoot is created before the dialog opens, so the start
      // folder exists even on first use.
      Directory.CreateDirectory(openFileDialog.InitialDirectory);
      if (openFileDialog.ShowDialog() != DialogResult.OK)
        return;
      this.m_aktChip = null;
      this.m_CurrentFilename = openFileDialog.FileName;
      // The file type is chosen from the last three characters of the name, case-insensitively, so
      // "A.XML" is read as XML.
      if (this.m_CurrentFilename.Substring(this.m_CurrentFilename.Length - 3, 3).ToLower() == "xml")
      {
        // On a successful XML read with records, the first record becomes current and the state is
        // set to read-from-file; a successful read with no records leaves the set empty.
        if (this.Read_from_XMLFile())
        {
          if (this.m_TotalRecords > 0)
          {
            this.Zustand = Zustand_Gelesen_von_Datei;
            this.m_CurRecNr = 1;
            this.m_CurRecIndex = 0;
            this.m_aktChip = (Bio_Chip) this.ChipArray[0];
            this.m_modified = false;
            string herkunft = this.m_aktChip.Herkunft;
            // The source of the first record alone is passed to checkForSystemcheck.
            this.checkForSystemcheck(herkunft);
            Bio_Frame.m_MainFrame.NewDataSet();
          }
          else
          {
            this.m_CurrentFilename = string.Empty;
            this.Zustand = Zustand_Leer;
          }
          return;
        }
        // A failed XML read positions on the last record and then removes records until none
        // remain, so partial results are discarded.
        this.m_aktChip = this.GetLastRecord();
        while (this.m_TotalRecords > 0)
          this.DeleteLastRecord();
        this.m_CurrentFilename = string.Empty;
        this.Zustand = Zustand_Leer;
        Bio_Frame.m_MainFrame.NewDataSet();
      }
      else
      {
        // When enabled in the settings, ASCII2Unicode is run on the file before it is opened as
        // text.
        if (Bio_Frame.Ini.ASCII2Uni)
          this.ASCII2Unicode(this.m_CurrentFilename);
        try
        {
          using (StreamReader streamReader = File.OpenText(this.m_CurrentFilename))
          {
            this.m_Zeile = " ";
            bool isReadonly = false;
            bool halbfertig = false;
            bool unvollstaendig;
            // One record per line, with tab-separated fields in a fixed order. Each Lese* call
            // moves ReadPointer forward and sets EOR once the last field has been read. After the
            // first EOR every later field is skipped and unvollstaendig marks the record as incomplete.
            while ((this.m_Zeile = streamReader.ReadLine()) != null)
            {
              // Reader state is reset for every line, so one short record cannot shift the fields
              // of the next.
              this.ReadPointer = 0;
              unvollstaendig = false;
              this.EOR = false;
              this.m_aktChip = null;
              // An empty line creates no record; it is counted as incomplete, and since m_aktChip
              // stays null nothing is deleted for it.
              if (this.m_Zeile.Length == 0)
                this.EOR = true;
              else
              {
                this.m_aktChip = this.AddNewRecord();
                this.m_aktChip.Set_Schreibschutz();
              }
              if (!this.EOR)
              {
                // The first field holds date/time plus an optional "V" and version; reading it
                // also sets m_Version, which the kit and comment steps below depend on.
                this.m_aktChip.ZeitStempel = this.LeseDatumUhrzeitVersion();
                this.m_aktChip.ProgrammVersion = this.m_Version;
                this.m_aktChip.SetSource("unknown");
              }
              else
                unvollstaendig = true;
              if (!this.EOR)
                this.m_aktChip.LfdNr = this.LeseInt();
              else
                unvollstaendig = true;
              // The bitmap path is read as a field in any case, so the later fields stay aligned
              // even when the path is not kept.
              string bitmapDatei = string.Empty;
              if (!this.EOR)
                bitmapDatei = this.LeseText();
              else
                unvollstaendig = true;
              if (!this.EOR)
              {
                // A path containing \tmp\Chip is not stored as the record's bitmap filename.
                if (!bitmapDatei.Contains("\\tmp\\Chip"))
                  ((Bio_Chip) this.ChipArray[this.m_CurRecIndex]).SetBitmapFilename(bitmapDatei);
              }
              if (!this.EOR)
                this.m_aktChip.SetName(this.LeseText());
              else
                unvollstaendig = true;
              if (!this.EOR)
                this.m_aktChip.SetVorname(this.LeseText());
              else
                unvollstaendig = true;
              if (!this.EOR)
              {
                // The birth-date field doubles as a patient ID: if it parses as a date it is the
                // birth date and the ID is empty; otherwise the birth date becomes
                // DateTime.MinValue and the text is kept as the ID.
                string gebDatumText = this.LeseText();
                try
                {
                  this.m_aktChip.SetGeburtsDatum(DateTime.Parse(gebDatumText));
                  this.m_aktChip.SetPatID(string.Empty);
                }
                catch
                {
                  this.m_aktChip.SetGeburtsDatum(DateTime.MinValue);
                  this.m_aktChip.SetPatID(gebDatumText);
                }
              }
              else
                unvollstaendig = true;
              if (!this.EOR)
                this.m_aktChip.SetAuftragsNummer(this.LeseText());
              else
                unvollstaendig = true;
              if (!this.EOR)
                this.m_aktChip.SetHerkunft(this.LeseText());
              else
                unvollstaendig = true;
              if (!this.EOR)
                this.m_aktChip.SetAuftragsDatum(this.LeseDatum());
              else
                unvollstaendig = true;
              // A record without a usable kit keeps 33 strips, which sets how many values each
              // per-strip block below reads.
              int val_Streifenzahl = 33;
              if (!this.EOR)
              {
                // The file stores kits counted from 1, so a 0 becomes -1 and no kit is set,
                // leaving the record half-finished at the end of the line.
                int testkit = this.LeseInt() - 1;
                // Only version strings starting with "3.3", other than exactly "3.3.05", use the
                // old kit numbering and are remapped; a record without a kit (-1) is not.
                if (testkit >= 0 && this.m_Version != string.Empty && this.m_Version.Substring(0, 3) == "3.3" && this.m_Version != "3.3.05")
                  testkit = this.Kit_3_3_Kombatibel[testkit];
                // Indexes 0 to 179 match the size of the kit table; outside that range the kit is
                // not set and reading continues with 33 strips. Example: with a 3.3 version other
                // than 3.3.05, file kit 2 gives index 1, which the table turns into 6.
                if (testkit >= 0 && testkit < 180)
                {
                  this.m_aktChip.SetTestKit(testkit);
                  val_Streifenzahl = Bio_Frame.Ini.m_Kits[testkit].Streifenzahl;
                  this.m_aktChip.SetStreifenZahl(val_Streifenzahl);
                  if (val_Streifenzahl == 33)
                    this.m_aktChip.SetChip33();
                }
              }
              else
                unvollstaendig = true;
              float abstand = Bio_Frame.Ini.StreifenAbstand;
              if (!this.EOR)
              {
                // The strip distance is stored in tenths: a field of 125 gives 12.5, which also
                // places the strips further down.
                abstand = (float) this.LeseInt() / 10f;
                this.m_aktChip.streifenAbstand = abstand;
              }
              else
                unvollstaendig = true;
              if (!this.EOR)
                this.m_aktChip.SetInvalid(this.LeseInt());
              else
                unvollstaendig = true;
              if (!this.EOR)
                this.m_aktChip.hintergrund = this.LeseInt();
              else
                unvollstaendig = true;
              if (!this.EOR)
              {
                // Values above 100 are scaled down by integer division by 10, e.g. 253 becomes 25,
                // while 100 or less is kept as it is.
                int korrHintergrund = this.LeseInt();
                if (korrHintergrund > 100)
                  this.m_aktChip.korrigierterHintergrund = korrHintergrund / 10;
                else
                  this.m_aktChip.korrigierterHintergrund = korrHintergrund;
              }
              else
                unvollstaendig = true;
              for (int index = 0; index < val_Streifenzahl && !this.EOR; ++index)
                this.m_aktChip.SetGrauwert(this.LeseInt(), index);
              if (this.EOR)
                unvollstaendig = true;
              for (int index = 0; index < val_Streifenzahl && !this.EOR; ++index)
                this.m_aktChip.SetKorrGrauwert(this.LeseInt(), index);
              if (this.EOR)
                unvollstaendig = true;
              // U values are stored in thousandths, e.g. 2500 becomes 2.5; a negative result is
              // replaced by 500000.
              for (int index = 0; index < val_Streifenzahl && !this.EOR; ++index)
              {
                double paktuwert = (double) this.LeseIntXS() / 1000.0;
                if (paktuwert < 0.0)
                  paktuwert = 500000.0;
                this.m_aktChip.SetUwert(paktuwert, index);
              }
              if (this.EOR)
                unvollstaendig = true;
              for (int index = 0; index < val_Streifenzahl && !this.EOR; ++index)
                this.m_aktChip.SetHintwert(this.LeseInt(), index);
              if (this.EOR)
                unvollstaendig = true;
              string paktcomment = string.Empty;
              int startPos = 0;
              if (!this.EOR)
              {
                // Only lines with a version carry a start position and a comment; every field
                // after the start position is one comment line, joined with new lines and trimmed
                // at the end.
                if (!this.EOR && string.Compare(this.m_Version, string.Empty) != 0)
                {
                  startPos = this.LeseInt();
                  while (!this.EOR)
                  {
                    paktcomment = paktcomment + (this.LeseTextXS() + Environment.NewLine);
                  }
                  this.m_aktChip.Comment.SetText(paktcomment.TrimEnd());
                }
                // A start position of 0, or none read, falls back to 30.
                if (startPos == 0)
                  startPos = 30;
                for (int index = 0; index < val_Streifenzahl; ++index)
                {
                  // Strip i spans from start + i·distance to that plus StreifenBreite, cut to int:
                  // with start 30 and distance 12.5, strip 1 starts at 42 (42.5 truncated).
                  this.m_aktChip.SetVon((int) (startPos + index * abstand), index);
                  this.m_aktChip.SetBis((int) (startPos + Bio_Frame.Ini.StreifenBreite + index * abstand), index);
                }
              }
              // The new record is checked only against the records before it, since Dublette stops
              // one short of the total.
              bool isDuplicate = this.Dublette(this.m_aktChip);
              // Both incomplete and duplicate records are removed again; the one just added is the
              // last, so DeleteLastRecord removes exactly it.
              if (unvollstaendig | isDuplicate)
              {
                if (this.m_aktChip != null)
                  this.DeleteLastRecord();
              }
              else if (this.m_aktChip.TestKit == -1)
                halbfertig = true;
              else
              {
                isReadonly = true;
                this.m_aktChip.SetStandardGrau();
              }
            }
            // If both kinds of record were kept, Zustand_Halbfertig is assigned last and wins.
            if (this.m_TotalRecords > 0)
            {
              if (isReadonly)
                this.Zustand = Zustand_Gelesen_von_Datei;
              if (halbfertig)
                this.Zustand = Zustand_Halbfertig;
              this.m_CurRecNr = 1;
              this.m_CurRecIndex = 0;
              this.m_aktChip = (Bio_Chip) this.ChipArray[0];
              string herkunft = this.m_aktChip.Herkunft;
              this.checkForSystemcheck(herkunft);
              this.m_modified = false;
            }
            else
            {
              this.m_CurrentFilename = string.Empty;
              this.Zustand = Zustand_Leer;
            }
            streamReader.Close();
            Bio_Frame.m_MainFrame.NewDataSet();
          }
        }
        catch (Exception ex)
        {
          // A failed read removes every record it managed to add, as a failed XML read does,
          // and says why.
          while (this.m_TotalRecords > 0)
            this.DeleteLastRecord();
          this.m_CurrentFilename = string.Empty;
          this.Zustand = Zustand_Leer;
          Bio_Frame.m_MainFrame.NewDataSet();
          MessageBox.Show("Error Reading File: " + ex.Message, "Abort Reading", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
      }
    }

    /// <summary>
    /// Adds a file's records to a non-empty set, then reorders the list so that the added records
    /// come first in their file order, followed by the old ones.
    /// </summary>
    public void Append_from_File()
    {
      // Appending needs existing records; an empty set must be filled with Read_from_File.
      if (this.m_TotalRecords == 0)
        return;
      // The count before reading marks where the appended records begin.
      int totalRecords = this.m_TotalRecords;
      OpenFileDialog openFileDialog = new OpenFileDialog();
      if (Bio_Frame.Ini.m_DefaultExtension == "xml")
        openFileDialog.Filter = "Dalnerel-XML-files|*.xml|Dalnerel-Files(*.bio)|*.bio";
      else
        openFileDialog.Filter = "Dalnerel-files(*.bio)|*.bio|Dalnerel-XML-Files|*.xml";
      openFileDialog.InitialDirectory = Bio_Frame.Ini.FileRoot + "Datenbanken";
      Directory.CreateDirectory(openFileDialog.InitialDirectory);
      if (openFileDialog.ShowDialog() != DialogResult.OK)
        return;
      this.m_aktChip = null;
      this.m_CurrentFilename = openFileDialog.FileName;
      if (this.m_CurrentFilename.Substring(this.m_CurrentFilename.Length - 3, 3).ToLower() == "xml")
      {
        // A successful XML read returns here with record 1 current, and the reordering below is
        // skipped; if the XML read fails, the same file is parsed as text below.
        if (this.Read_from_XMLFile())
        {
          this.Zustand = Zustand_Gelesen_von_Datei;
          this.m_CurRecNr = 1;
          this.m_CurRecIndex = 0;
          this.m_aktChip = (Bio_Chip) this.ChipArray[0];
          this.m_modified = true;
          Bio_Frame.m_MainFrame.NewDataSet();
          return;
        }
      }
      // From here the parsing mirrors Read_from_File, except that a kit outside the table discards
      // the record, the corrected background is taken unscaled, and no comment is read.
      if (Bio_Frame.Ini.ASCII2Uni)
        this.ASCII2Unicode(this.m_CurrentFilename);
      try
      {
        using (StreamReader streamReader = File.OpenText(this.m_CurrentFilename))
        {
          this.m_Zeile = string.Empty;
          while ((this.m_Zeile = streamReader.ReadLine()) != null)
          {
            this.ReadPointer = 0;
            this.EOR = false;
            bool unvollstaendig = false;
            this.m_aktChip = null;
            if (this.m_Zeile.Length == 0)
            {
              this.EOR = true;
              unvollstaendig = true;
            }
            else
            {
              this.m_aktChip = this.AddNewRecord();
              this.m_aktChip.Set_Schreibschutz();
            }
            if (!this.EOR)
            {
              this.m_aktChip.ZeitStempel = this.LeseDatumUhrzeitVersion();
              this.m_aktChip.ProgrammVersion = this.m_Version;
              this.m_aktChip.SetSource("unknown");
            }
            else
              unvollstaendig = true;
            if (!this.EOR)
              this.m_aktChip.LfdNr = this.LeseInt();
            else
              unvollstaendig = true;
            string bitmapDatei = string.Empty;
            if (!this.EOR)
              bitmapDatei = this.LeseText();
            else
              unvollstaendig = true;
            // As in Read_from_File, a record that ended before this field keeps no bitmap filename.
            if (!this.EOR && !bitmapDatei.Contains("\\tmp\\Chip"))
              ((Bio_Chip) this.ChipArray[this.m_CurRecIndex]).SetBitmapFilename(bitmapDatei);
            if (!this.EOR)
              this.m_aktChip.SetName(this.LeseText());
            else
              unvollstaendig = true;
            if (!this.EOR)
              this.m_aktChip.SetVorname(this.LeseText());
            else
              unvollstaendig = true;
            if (!this.EOR)
            {
              string gebDatumText = this.LeseText();
              try
              {
                this.m_aktChip.SetGeburtsDatum(DateTime.Parse(gebDatumText));
                this.m_aktChip.SetPatID(string.Empty);
              }
              catch
              {
                this.m_aktChip.SetGeburtsDatum(DateTime.MinValue);
                this.m_aktChip.SetPatID(gebDatumText);
              }
            }
            else
              unvollstaendig = true;
            if (!this.EOR)
              this.m_aktChip.SetAuftragsNummer(this.LeseText());
            else
              unvollstaendig = true;
            if (!this.EOR)
              this.m_aktChip.SetHerkunft(this.LeseText());
            else
              unvollstaendig = true;
            if (!this.EOR)
              this.m_aktChip.SetAuftragsDatum(this.LeseDatum());
            else
              unvollstaendig = true;
            int val_Streifenzahl = 33;
            if (!this.EOR)
            {
              int testkit = this.LeseInt() - 1;
              // A kit outside the kit table ends the record, which is then discarded.
              if (testkit >= 0 && testkit < 180)
              {
                this.m_aktChip.SetTestKit(testkit);
                val_Streifenzahl = Bio_Frame.Ini.m_Kits[testkit].Streifenzahl;
                this.m_aktChip.SetStreifenZahl(val_Streifenzahl);
                if (val_Streifenzahl == 33)
                  this.m_aktChip.SetChip33();
              }
              else
              {
                this.EOR = true;
                unvollstaendig = true;
              }
            }
            else
              unvollstaendig = true;
            float abstand = Bio_Frame.Ini.StreifenAbstand;
            if (!this.EOR)
            {
              abstand = (float) this.LeseInt() / 10f;
              this.m_aktChip.streifenAbstand = abstand;
            }
            else
              unvollstaendig = true;
            if (!this.EOR)
              this.m_aktChip.SetInvalid(this.LeseInt());
            else
              unvollstaendig = true;
            if (!this.EOR)
              this.m_aktChip.hintergrund = this.LeseInt();
            else
              unvollstaendig = true;
            // The corrected background is stored as read, with none of the division by 10 done in
            // Read_from_File.
            if (!this.EOR)
              this.m_aktChip.korrigierterHintergrund = this.LeseInt();
            else
              unvollstaendig = true;
            for (int index = 0; index < val_Streifenzahl && !this.EOR; ++index)
              this.m_aktChip.SetGrauwert(this.LeseInt(), index);
            for (int index = 0; index < val_Streifenzahl && !this.EOR; ++index)
              this.m_aktChip.SetKorrGrauwert(this.LeseInt(), index);
            for (int index = 0; index < val_Streifenzahl && !this.EOR; ++index)
            {
              // Same thousandths scaling and negative replacement as in Read_from_File: 2500
              // becomes 2.5.
              double paktuwert = (double) this.LeseInt() / 1000.0;
              if (paktuwert < 0.0)
                paktuwert = 500000.0;
              this.m_aktChip.SetUwert(paktuwert, index);
            }
            for (int index = 0; index < val_Streifenzahl && !this.EOR; ++index)
              this.m_aktChip.SetHintwert(this.LeseInt(), index);
            int startPos = 0;
            if (!this.EOR)
            {
              if (!this.EOR)
              {
                // Only a start position is read for lines with a version; any comment fields after
                // it are ignored.
                if (string.Compare(this.m_Version, string.Empty) != 0)
                  startPos = this.LeseInt();
              }
              if (startPos == 0)
                startPos = 30;
              for (int index = 0; index < val_Streifenzahl; ++index)
              {
                this.m_aktChip.SetVon((int) (startPos + index * abstand), index);
                this.m_aktChip.SetBis((int) (startPos + Bio_Frame.Ini.StreifenBreite + index * abstand), index);
              }
            }
            // Duplicates of any earlier record, old or newly appended, are dropped just like
            // incomplete records.
            bool isDuplicate = this.Dublette(this.m_aktChip);
            if (unvollstaendig | isDuplicate)
            {
              if (this.m_aktChip != null)
                this.DeleteLastRecord();
            }
            else
              this.m_aktChip.SetStandardGrau();
          }
          streamReader.Close();
        }
      }
      catch (Exception ex)
      {
        // The record being parsed is removed, and the user is told why the rest was not appended.
        if (this.m_aktChip != null)
          this.DeleteLastRecord();
        MessageBox.Show("Error Reading File: " + ex.Message, "Abort Reading", MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
      // neueAnzahl is how far m_TotalRecords grew during the read; its size relative to the old
      // count picks one of three ways of moving the new records to the front.
      int neueAnzahl = this.m_TotalRecords - totalRecords;
      // Equal counts: swapping slot i with slot i+old exchanges the two halves, e.g. [O1,O2,N1,N2]
      // becomes [N1,N2,O1,O2].
      if (neueAnzahl == totalRecords)
      {
        for (int index = 0; index < totalRecords; ++index)
        {
          object chip = this.ChipArray[index];
          this.ChipArray[index] = this.ChipArray[index + totalRecords];
          this.ChipArray[index + totalRecords] = chip;
        }
      }
      else if (neueAnzahl > totalRecords)
      {
        // More new than old: each old record, last first, is lifted out, the block after it
        // shifted down one slot and the record put at the end. Example: [O,N1,N2] becomes
        // [N1,N2,O].
        for (int index1 = 0; index1 < totalRecords; ++index1)
        {
          object chip = this.ChipArray[totalRecords - index1 - 1];
          for (int index2 = 0; index2 < neueAnzahl; ++index2)
            this.ChipArray[totalRecords - index1 - 1 + index2] = this.ChipArray[totalRecords - index1 + index2];
          this.ChipArray[this.m_TotalRecords - index1 - 1] = chip;
        }
      }
      else
      {
        // Fewer or no new records: each new record is lifted out, the old block shifted up one
        // slot and the record put in front. Example: [O1,O2,N] becomes [N,O1,O2]; with none added
        // nothing moves.
        for (int index1 = 0; index1 < neueAnzahl; ++index1)
        {
          object chip = this.ChipArray[index1 + totalRecords];
          for (int index2 = totalRecords - 1; index2 >= 0; --index2)
            this.ChipArray[index1 + index2 + 1] = this.ChipArray[index1 + index2];
          this.ChipArray[index1] = chip;
        }
      }
      // After reordering, the first record, i.e. the first appended one when any were added,
      // becomes current.
      this.m_CurRecNr = 1;
      this.m_CurRecIndex = 0;
      this.m_aktChip = (Bio_Chip) this.ChipArray[0];
      this.m_modified = true;
      Bio_Frame.m_MainFrame.NewDataSet();
    }

    /// <summary>
    /// Finds whether an earlier record has the same timestamp, running number, name, first name,
    /// birth date, patient ID, source, order number and order date; measured values are not
    /// compared.
    /// </summary>
    private bool Dublette(Bio_Chip vgl_Chip)
    {
      if (vgl_Chip == null)
        return false;
      Bio_Chip bisherigerChip = null;
      bool gefunden = false;
      // Records 1 to total-1 are scanned, which leaves out the last record, the one being checked
      // during a load; the scan is linear, so each load compares every new record with all earlier
      // ones.
      for (int r = 1; r <= this.m_TotalRecords - 1; ++r)
      {
        bisherigerChip = this.ReadSpecRecord(r);
        if (vgl_Chip.ZeitStempel == bisherigerChip.ZeitStempel && vgl_Chip.LfdNr == bisherigerChip.LfdNr && (vgl_Chip.Name == bisherigerChip.Name && vgl_Chip.Vorname == bisherigerChip.Vorname) && vgl_Chip.GeburtsDatum == bisherigerChip.GeburtsDatum && (vgl_Chip.PatID == bisherigerChip.PatID && vgl_Chip.Herkunft == bisherigerChip.Herkunft) && (vgl_Chip.AuftragsNummer == bisherigerChip.AuftragsNummer && vgl_Chip.AuftragsDatum == bisherigerChip.AuftragsDatum))
        {
          gefunden = true;
          break;
        }
      }
      return gefunden;
    }

    /// <summary>
    /// Reads the field from ReadPointer up to the next tab as a decimal number and moves
    /// ReadPointer past the tab; with no tab left the field runs to the line end and EOR is set.
    /// </summary>
    private int LeseIntXS()
    {
      int wert = 0;
      int tabPos = this.m_Zeile.IndexOf('\t', this.ReadPointer);
      if (tabPos == -1)
      {
        tabPos = this.m_Zeile.Length;
        this.EOR = true;
      }
      for (int index = this.ReadPointer; index < tabPos; ++index)
        wert = wert * 10 + ((int) this.m_Zeile[index] - 48);
      this.ReadPointer = tabPos + 1;
      return wert;
    }

    /// <summary>
    /// Builds the value digit by digit as value·10 + (char − '0'): "125" gives 125, and an empty
    /// field gives 0. Callers check EOR first, because after the last field ReadPointer lies past
    /// the end of the line.
    /// </summary>
    private int LeseInt()
    {
      int wert = 0;
      int tabPos = this.m_Zeile.IndexOf('\t', this.ReadPointer);
      if (tabPos == -1)
      {
        tabPos = this.m_Zeile.Length;
        this.EOR = true;
      }
      for (int index = this.ReadPointer; index < tabPos; ++index)
        wert = wert * 10 + ((int) this.m_Zeile[index] - 48);
      this.ReadPointer = tabPos + 1;
      return wert;
    }

    /// <summary>
    /// Returns the text from ReadPointer up to the next tab, or to the line end with EOR set; an
    /// empty field between two tabs gives an empty string.
    /// </summary>
    private string LeseText()
    {
      int tabPos = this.m_Zeile.IndexOf('\t', this.ReadPointer);
      if (tabPos == -1)
      {
        tabPos = this.m_Zeile.Length;
        this.EOR = true;
      }
      int startPos = this.ReadPointer;
      this.ReadPointer = tabPos + 1;
      return this.m_Zeile.Substring(startPos, tabPos - startPos);
    }

    /// <summary>
    /// Works exactly like LeseText; the comment loop in Read_from_File uses it to collect the
    /// fields after the start position.
    /// </summary>
    private string LeseTextXS()
    {
      int tabPos = this.m_Zeile.IndexOf('\t', this.ReadPointer);
      if (tabPos == -1)
      {
        tabPos = this.m_Zeile.Length;
        this.EOR = true;
      }
      int startPos = this.ReadPointer;
      this.ReadPointer = tabPos + 1;
      return this.m_Zeile.Substring(startPos, tabPos - startPos);
    }

    /// <summary>
    /// Reads a text field as a date, trying the current culture first and then the pl-PL, ko-KR,
    /// uk-UA and bg-BG formats in turn; the first that parses wins.
    /// </summary>
    private DateTime LeseDatum()
    {
      string s = this.LeseText();
      DateTime datum = DateTime.MinValue;
      bool gelesen = true;
      try
      {
        datum = DateTime.Parse(s);
      }
      catch
      {
        datum = DateTime.MinValue;
        gelesen = false;
      }
      // Each later attempt runs only when every earlier one failed, and a failed attempt resets
      // the result to DateTime.MinValue.
      if (!gelesen)
      {
        gelesen = true;
        CultureInfo cultureInfo = new CultureInfo("pl-PL");
        try
        {
          datum = DateTime.Parse(s, cultureInfo.DateTimeFormat);
        }
        catch
        {
          datum = DateTime.MinValue;
          gelesen = false;
        }
      }
      if (!gelesen)
      {
        gelesen = true;
        CultureInfo cultureInfo = new CultureInfo("ko-KR");
        try
        {
          datum = DateTime.Parse(s, cultureInfo.DateTimeFormat);
        }
        catch
        {
          datum = DateTime.MinValue;
          gelesen = false;
        }
      }
      if (!gelesen)
      {
        gelesen = true;
        CultureInfo cultureInfo = new CultureInfo("uk-UA");
        try
        {
          datum = DateTime.Parse(s, cultureInfo.DateTimeFormat);
        }
        catch
        {
          datum = DateTime.MinValue;
          gelesen = false;
        }
      }
      if (!gelesen)
      {
        gelesen = true;
        CultureInfo cultureInfo = new CultureInfo("bg-BG");
        try
        {
          datum = DateTime.Parse(s, cultureInfo.DateTimeFormat);
        }
        catch
        {
          datum = DateTime.MinValue;
          gelesen = false;
        }
      }
      // If no culture parses the text, as with an empty field, DateTime.MinValue is returned.
      return datum;
    }

    /// <summary>
    /// Reads the first field of a record, splits off the version and parses the rest as a date with
    /// the same culture chain as LeseDatum.
    /// </summary>
    private DateTime LeseDatumUhrzeitVersion()
    {
      string feld = this.LeseText();
      // The split is at the first "V": text after it becomes m_Version, e.g. "…V3.3.05" gives
      // "3.3.05", and only text before it is parsed as a date; without a "V" the version is empty.
      int posV = feld.IndexOf("V");
      if (posV < 0)
      {
        this.m_Version = string.Empty;
      }
      else
      {
        this.m_Version = feld.Substring(posV + 1);
        feld = feld.Substring(0, posV);
      }
      // As in LeseDatum, a field that no culture can parse yields DateTime.MinValue, and the
      // record is still kept.
      bool gelesen = true;
      DateTime result;
      try
      {
        result = DateTime.Parse(feld);
      }
      catch
      {
        result = DateTime.MinValue;
        gelesen = false;
      }
      if (!gelesen)
      {
        gelesen = true;
        CultureInfo cultureInfo = new CultureInfo("pl-PL");
        try
        {
          result = DateTime.Parse(feld, cultureInfo.DateTimeFormat);
        }
        catch
        {
          result = DateTime.MinValue;
          gelesen = false;
        }
      }
      if (!gelesen)
      {
        gelesen = true;
        CultureInfo cultureInfo = new CultureInfo("ko-KR");
        try
        {
          result = DateTime.Parse(feld, cultureInfo.DateTimeFormat);
        }
        catch
        {
          result = DateTime.MinValue;
          gelesen = false;
        }
      }
      if (!gelesen)
      {
        gelesen = true;
        CultureInfo cultureInfo = new CultureInfo("uk-UA");
        try
        {
          result = DateTime.Parse(feld, cultureInfo.DateTimeFormat);
        }
        catch
        {
          result = DateTime.MinValue;
          gelesen = false;
        }
      }
      if (!gelesen)
      {
        gelesen = true;
        CultureInfo cultureInfo = new CultureInfo("bg-BG");
        try
        {
          result = DateTime.Parse(feld, cultureInfo.DateTimeFormat);
        }
        catch
        {
          result = DateTime.MinValue;
          gelesen = false;
        }
      }
      return result;
    }
  }
}
