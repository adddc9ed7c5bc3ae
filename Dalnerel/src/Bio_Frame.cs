/*
 * Main window state and list view for a record set held by Data_Set. The constructor opens or
 * creates a per-user registry key and points the static main-frame reference at this instance. It
 * then builds the controls, clears the view flags, sets up four shared text alignments and
 * initialises the camera. SetListensicht walks Data_Set from first to last record to fill an
 * 11-column table and sizes the columns from the longest texts. Clicks on column headers ask
 * Data_Set to sort. A row selection makes Data_Set load that record, and a double click or key
 * press switches to the form view. The static flags m_Listensicht, m_Formularsicht and
 * m_ScanWaitsicht record which view is showing.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using System.IO;
using Microsoft.Win32;
using System.Threading;
using System.Reflection;
using Dalnerel.Properties;


namespace Dalnerel
{
	public partial class Bio_Frame : System.Windows.Forms.Form
	{
		/// <summary>
		/// Assigned once in the constructor to HKCU\Software\&lt;Ini.RegSubkey&gt;\Dalnerel. It is
		/// static so the rest of the program can reach the key without a form reference.
		/// </summary>
		public static Microsoft.Win32.RegistryKey rkDalnerel; //Komponent für neue Art der Registry-Informationen
		/// <summary>
		/// The view flags are static and all start false in the constructor. m_Listensicht turns
		/// true only after SetListensicht(true) has finished filling and selecting the table.
		/// </summary>
		public static bool m_Formularsicht;
		public static bool m_Listensicht;
		public static bool m_ScanWaitsicht;
		private bool Listensicht_vor_Wait = false;
		private bool Formularsicht_vor_Wait = false;
		/// <summary>
		/// Guards column creation in SetListensicht, so the 11 column headers are added to the
		/// table only the first time the list view is shown.
		/// </summary>
		private static bool m_ListExists;
		//die folgende Variable gibt die Anzahl der im Bildschirm untergebrachten Zeilen an
		private static int m_maxZeilenZahl;
		/// <summary>
		/// Set as the first step of the constructor. Code that runs later in the constructor, and
		/// OnPaintListensicht, read the form through this pointer.
		/// </summary>
		public static Bio_Frame m_MainFrame;  // Zeiger auf das Hauptformular

       public static bool DASOverwriteAssayType;

		private static int m_PosErsteZeile;
		private static int m_PosLetzteZeile;
		private static bool advance2next_record;
		private Rectangle last_Rahmen;

		private Font pstdfont, pfettfont, pgrossfont, pgrossfettfont, fntWarning, pkleinfont, pkleinfettfont, perklfont, perklfettfont,
			Pmittelfont, PmittelfettFont;

		/// <summary>
		/// A4 page size in millimetres: 297 high, 210 wide.
		/// </summary>
		private const int DINA4_Hoehe = 297;
		private const int DINA4_Breite = 210;
		private float mmbreite;
		private float mmhoehe;

		private int FirstPrintPage;
		private int LastPrintPage;
		private int CurrentPrintPage;
		private int RecordNrBeforePrinting;

		private int halbseite;

		private bool isPreview;

		public Panels panels;
		public DebugInformation debugForm;

		// Funktions-Pointer
		private KameraCallback kameraCallback;

		// Zeug für Kamerasteuerung
		public const int NUM_OF_PARAM = 3;   // Anzahl der Steuerparameter
		/// <summary>
		/// Valid values run from 0 to NUM_OF_PARAM - 1, matching the three entries of nParamNum and
		/// nParamName.
		/// </summary>
		int g_iCurrentParam = 0;  // Steuerparamter 0 Helligkeit 1 Kontrast 2 belichtungszeit

		// -------------------------------------------------Mitglieder des Frame------------------------------------------------------
		//**********************************************1. Menueentscheidungen*******************************************************
		// Menüzeile und die einzelnen Optionen
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem Menu_Datei;
		private System.Windows.Forms.ToolStripMenuItem Menu_Datei_Oeffnen;   //öffnen *.csv-Datei
		private System.Windows.Forms.ToolStripMenuItem Menu_Datei_Schliessen;
		private System.Windows.Forms.ToolStripMenuItem Menu_Datei_Neu;       // Liste der Patienten löschen
		private System.Windows.Forms.ToolStripMenuItem Menu_Datei_Anfuegen; // Liste mit Patienten vergrößern (anstatt löschen)
		private System.Windows.Forms.ToolStripMenuItem Menu_Datei_Speichern; // Patientenliste mit dem aktuellen File abspeichern
		private System.Windows.Forms.ToolStripMenuItem Menu_Datei_SpeichernUnter; // File mit Patientenliste wählen und abspeicheren
		private System.Windows.Forms.ToolStripMenuItem Menu_Datei_Import; // Patient aus einer zweiten Textdatei anfügen
		private System.Windows.Forms.ToolStripMenuItem Menu_Datei_Export; // Patient in eine Textdatei abspeichern

		private System.Windows.Forms.ToolStripMenuItem Menu_Datei_Drucken;
		private System.Windows.Forms.ToolStripMenuItem Menu_Datei_Seitenansicht; // Preview
		private System.Windows.Forms.ToolStripMenuItem Menu_Datei_Beenden;
		private System.Windows.Forms.ToolStripMenuItem Menu_Datensatz;
		private System.Windows.Forms.ToolStripMenuItem Menu_Datensatz_Loeschen; // den Auswahlindex aus Liste löschen
		private System.Windows.Forms.ToolStripMenuItem Menu_Datensatz_SchreibschutzAufheben; // der schreibschutz eines Datensatzes wir aufgeboben
		private System.Windows.Forms.ToolStripMenuItem Menu_Ansicht;
		private System.Windows.Forms.ToolStripMenuItem Menu_Ansicht_Formularsicht; // Ansicht über die Menüzeile wählen
		private System.Windows.Forms.ToolStripMenuItem Menu_Ansicht_Stdkurve;
		private System.Windows.Forms.ToolStripMenuItem Menu_Ansicht_Listensicht;
		private System.Windows.Forms.ToolStripMenuItem Menu_Ansicht_ErsterSatz; // stellt den ersten Bildschirm-Eintrag dar
		private System.Windows.Forms.ToolStripMenuItem Menu_Ansicht_VorigerSatz;
		private System.Windows.Forms.ToolStripMenuItem Menu_Ansicht_NaechsterSatz;
		private System.Windows.Forms.ToolStripMenuItem Menu_Ansicht_LetzterSatz;
		private System.Windows.Forms.ToolStripMenuItem Menu_Ansicht_Seite_Vor; // Scrollt eine Seite nach vorne
		private System.Windows.Forms.ToolStripMenuItem Menu_Ansicht_SeiteZurueck;
		private System.Windows.Forms.ToolStripMenuItem Menu_Sortieren;
		private System.Windows.Forms.ToolStripMenuItem Menu_Sortieren_NachQualitaet;
		private System.Windows.Forms.ToolStripMenuItem Menu_Scanner;
		private System.Windows.Forms.ToolStripMenuItem Menu_Customize;
		private System.Windows.Forms.ToolStripMenuItem Menu_Scanner_Messen; // Patient wird über den Scanner eingelesen und bewertet.
		private System.Windows.Forms.ToolStripMenuItem Menu_Scanner_Auswaehlen; // Scanner wird ausgewaehlt
		private System.Windows.Forms.ToolStripMenuItem Menu_Customize_StartCustomize; // Das Programm wird auf Kundenwunsch angepasst.
		private System.Windows.Forms.ToolStripMenuItem Menu_Hilfe;
		private System.Windows.Forms.ToolStripMenuItem Menu_Sortieren_NachScanZeitAufsteigend;
		private System.Windows.Forms.ToolStripMenuItem Menu_SortierenNachScanZeitAbsteigend;
		private System.Windows.Forms.ToolStripMenuItem Menu_Sortieren_NachNamen;
		private System.Windows.Forms.ToolStripMenuItem Menu_Sortieren_NachHerkunft;
		private System.Windows.Forms.ToolStripMenuItem Menu_Sortieren_NachAuftrNummer;

		private System.Windows.Forms.Label Ueberschrift_Messung_vom;
		private System.Windows.Forms.Label Ueberschrift_Qualitaet;
		private System.Windows.Forms.PictureBox Startgrafik;
		private System.Windows.Forms.ListView Tabelle_Listensicht;
		private System.Windows.Forms.TextBox Box_Name;
		private System.Windows.Forms.TextBox Box_Vorname;
		private System.Windows.Forms.Label Label_Name;
		private System.Windows.Forms.Label Label_Vorname;
		private System.Windows.Forms.Label Label_GebDatum;
		private System.Windows.Forms.TextBox Box_GebDatum;
		private System.Windows.Forms.Label Label_Herkunft;
		private System.Windows.Forms.TextBox Box_Herkunft;
		private System.Windows.Forms.Label Label_AuftrNr;
		private System.Windows.Forms.Label Label_Test;
		private System.Windows.Forms.TextBox Box_AuftrNr;
		private System.Windows.Forms.TextBox Box_Test;
		private System.Windows.Forms.Label Label_AuftrDatum;
		private System.Windows.Forms.TextBox Box_AuftrDatum;
		private System.Windows.Forms.ToolStripMenuItem Menu_Icon_vor;
		private System.Windows.Forms.ToolStripMenuItem Menu_Icon_first;
		private System.Windows.Forms.ToolStripMenuItem Menu_Icon_zurueck;
		private System.Windows.Forms.ToolStripMenuItem Menu_Icon_last;

		private System.Windows.Forms.PictureBox BitmapGrafik;
		private System.Windows.Forms.PrintDialog printDialog;
		private System.Drawing.Printing.PrintDocument printDocument;
		private System.Windows.Forms.PrintPreviewDialog PreviewDialog;
		private System.Windows.Forms.ToolStripMenuItem aboutDalnerelToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem vonDateiToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem Menu_Datei_Import_DAS;
		private System.Windows.Forms.ProgressBar ScanProgressBar;
		private System.Windows.Forms.Timer SekundenTicker;
		private System.Windows.Forms.CheckBox checkBoxMale;
		private System.Windows.Forms.CheckBox checkBoxFemale;
		private System.Windows.Forms.ToolStripMenuItem aSTMToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem xLSToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem xMLToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem pDFToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem tXTToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem Menu_Sortieren_NachGebDat;
		private System.Windows.Forms.TextBox tbComment;
		private System.Windows.Forms.ToolStripMenuItem Menu_Datei_Import_DAS_Expert;
		private System.Windows.Forms.ToolStripMenuItem Menu_Customize_UseDASAssay;
		public System.Windows.Forms.ToolStripMenuItem Menu_Customize_PerformSystemcheck;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.TextBox tbMixTexte;
		private System.Windows.Forms.ToolStripMenuItem mnFileDAS48;
		private System.Windows.Forms.ToolStripMenuItem mnFileDAS48Expert;
		public System.Windows.Forms.PictureBox pbOCR;
		private System.Windows.Forms.Label lblOCRText;
		private System.Windows.Forms.Label lblOCRPanelID;
		private System.Windows.Forms.Label lblOCRKitID;
		private System.Windows.Forms.Label lblOCRLotNumber;
		private System.Windows.Forms.TextBox tbOCRPanelID;
		private System.Windows.Forms.Button btOCRUpdate;
		private System.Windows.Forms.ToolStripMenuItem mnuExpert;
		private System.Windows.Forms.ToolStripMenuItem mnuActivateTestversion;
		private System.Windows.Forms.ToolStripMenuItem mnuDeactivateTestversion;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem mnuStatusTestversion;
		private ToolStripMenuItem mnuAllowImageLoad;
		private ToolStripMenuItem mnuShowDebugInformation;
		private ToolStripMenuItem mnuPDFEuroBioClasse6;
		private ToolStripMenuItem mnExpertDPI;
		private ToolStripMenuItem scannerCorrectionToolStripMenuItem;
		private ToolStripMenuItem tsmScanner4;
		private ToolStripMenuItem tsmScanner6;
		private ToolStripMenuItem tsmScanner7;
		private ToolStripMenuItem tsmScanner3;
		private ToolStripMenuItem tsmScanner5;
		private ToolStripMenuItem tsmScanner8;
		private ToolStripMenuItem tsmScanner1;
		private ToolStripMenuItem tsmScanner10;
		private ToolStripMenuItem tsmScanner9;
		private ToolStripMenuItem tsmScanner2;
		private ToolStripMenuItem tsmScanner080;
		private ToolStripMenuItem tsmScanner085;
		private ToolStripMenuItem tsmScanner090;
		private ToolStripMenuItem tsmScanner095;
		private ToolStripMenuItem tsmScanner105;
		private ToolStripMenuItem tsmScanner110;
		private ToolStripMenuItem tsmScanner115;
		private ToolStripMenuItem tsmScanner120;
		private ToolStripMenuItem checkINIfileToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripMenuItem exportCurrentDataSetToCsvToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripMenuItem mnuEnable2x5;
		private ToolStripMenuItem mnuDisable2x5;
		private ToolStripMenuItem mnuStatus2x5;
		private ToolStripMenuItem mnuReset2x5;
		private ToolStripSeparator toolStripSeparator4;
		private ToolStripMenuItem mnuEnableSimpleReport;
		private ToolStripMenuItem mnuDisableSimpleReport;
		private ToolStripMenuItem mnuStatusSimpleReport;
		private Label Label_Datumsformat;
		private ToolStripMenuItem mnFileOpenArchive;
		private ToolStripSeparator toolStripSeparator5;
		private ToolStripMenuItem tsmPanels;
		private ToolStripMenuItem tsmKits;
		private ToolStripMenuItem tsmIdentifiers;
		private ToolStripMenuItem tsmAutoImmune;
		private ToolStripMenuItem tsmAutoImmuneIgA;
		private ToolStripMenuItem tsmAutoImmuneIgATotal;
		private ToolStripSeparator toolStripSeparator6;
		private ToolStripMenuItem Menu_Customize_polyCubePresent;
		private ToolStripMenuItem Menu_Polycube_Messung;
		private ToolStripMenuItem Menu_Polycube_MessungSpeichern;
		private ToolStripComboBox mnuCheckIniLanguageDepending;
        private ToolStripMenuItem tsmLatestChanges;

		// --------------------------------------Ende Menueentscheidungen-------------------------------------------------------------
		//**********************************************2. Listenansicht*******************************************************


		// Sortierrichtung je Spalte der Listensicht
		private int SortRichtung_Name = 0;
		/// <summary>
		/// Each sort-direction field toggles on every header click. At 0 or -1 the next click sorts
		/// "down" and stores 1; at 1 it sorts "up" and stores -1. So the first click on a column
		/// always sorts down.
		/// </summary>
		private int SortRichtung_GebDat = 0;
		private int SortRichtung_AuftrNr = 0;
		private int SortRichtung_Herkunft = 0;
		private int SortRichtung_AufDat = 0;
		private int SortRichtung_Test = 0;
		private int SortRichtung_Qual = 0;
		private int SortRichtung_ZeitStmp = 0;
		private int SortRichtung_ProgVers = 0;

		// Spaltenbreiten der Listensicht
		private int[] Spaltenbreite = new int[11];

		public bool AbortFlag = false;
		public bool firstStartForUpdate = true;

		/*********************** Farben bestimmen und initiieren *******************************/

		private Pen WhitePen = new Pen( Color.White );
		private Pen BlackPen = new Pen( Color.Black );
		private Pen BlackThinPen = new Pen( Color.Black, 0.5f );
		private Pen RedPen = new Pen( Color.Red );
		private Pen GreenPen = new Pen( Color.Green );
		private Pen YellowPen = new Pen( Color.Yellow );
		private Pen BluePen = new Pen( Color.BlueViolet );

		private SolidBrush GreenBrush = new SolidBrush( Color.Green );
		private SolidBrush Redbrush = new SolidBrush( Color.Red );
		private SolidBrush YellowBrush = new SolidBrush( Color.Yellow );
		private SolidBrush WhiteBrush = new SolidBrush( Color.White );
		private SolidBrush BlackBrush = new SolidBrush( Color.Black );

		int printSimpleReport = 0; // 0=default from ini-file; 1=fast simple report; 2=fast t-sne report; -1=no quick report!

		private bool isDASMachine = false;
		private bool aboutWindowUsed = false;
		private bool firstAnalysis = true;

		bool DAS_wait_active = false;
		/// <summary>
		/// All four formats are configured in the constructor. Far horizontal alignment puts
		/// left-to-right text flush right, and only LinksObenbuendig aligns to the top instead of
		/// the vertical centre.
		/// </summary>
		public StringFormat Rechtsbuendig = new StringFormat();
		public StringFormat Zentriert = new StringFormat();
		public StringFormat Linksbuendig = new StringFormat();
		public StringFormat LinksObenbuendig = new StringFormat();

		public bool ICubePresent = false;
		public String ICubeSDKVersion = String.Empty;
		int g_iCurrentCam = 0;
		int g_iCurrentFormat = 0; // bisher wird noch keine andere Aufloesung unterstuetzt

		int[] g_ModIndexCam = new int[10];

		uint ICubeBrightness = 110;   // Standart-Wert 
		uint ICubeContrast = 320;   // Standart-Wert
		uint ICubeExposure = 550;   // Standart-Wert

		int ICubeExposureDelay = 1000;   // Zeitverzoegerung bis die Kamera scharf stellt
					  // bei Dalnerel gilt: 1000 == Auto

		// Helligkeit, Kontrast, Belichtungszeit
		int[] nParamNum = { 1, 2, 7 };
		/// <summary>
		/// Lists the same three parameters in the same order as nParamNum, so one index from 0 to
		/// NUM_OF_PARAM - 1 picks matching entries in both arrays.
		/// </summary>
		string[] nParamName = { "REG_BRIGHTNESS", "REG_CONTRAST", "REG_EXPOSURE_TIME" };

		//*********** Positionieren des Bildes bzw des Ausschnittes des Bildes. Steuerung der Kameraoptionen ***********************/
		int ICubeUpperLeftCornerX = 370; 	        // fuer die Ausschnittsbezeichnung in waagerechter Pixelzahl
		int ICubeUpperLeftCornerY = 420;            // fuer die Ausschnittsbezeichnung in senkrechter Pixelzahl
		/// <summary>
		/// Together with the corner offsets this gives a crop reaching to pixel x 370 + 2854 = 3224
		/// and y 420 + 1916 = 2336.
		/// </summary>
		int ICubeWidth = 2854;				// maximale Ausschnittsbreite in Pixeln
		int ICubeHeight = 1916;				// maximale Ausschnittshoehe in Pixeln

		private System.ComponentModel.IContainer components = null;

		public Bio_Frame()
		{
			// Comes first so that anything reached through the static pointer during construction
			// already sees this instance.
			m_MainFrame = this;

			// The trailing directory separator lets callers append a file name directly to
			// ProgramRoot.
			Ini.ProgramRoot = System.Windows.Forms.Application.StartupPath + System.IO.Path.DirectorySeparatorChar;
			// Opens HKCU\Software\<Ini.RegSubkey>\Dalnerel for writing. CreateSubKey opens the key
			// if it exists and creates it if not, so the first run needs no prepared registry.
			Microsoft.Win32.RegistryKey userKey = Microsoft.Win32.Registry.CurrentUser;
			Microsoft.Win32.RegistryKey softwareKey = userKey.OpenSubKey("Software", true);
			Microsoft.Win32.RegistryKey herstellerKey = softwareKey.CreateSubKey(Ini.RegSubkey);
			rkDalnerel = herstellerKey.CreateSubKey("Dalnerel");

			// Must run before any step below that touches controls or menu items, because
			// InitializeComponent creates them.
			InitializeComponent();

			debugForm = new DebugInformation();
			string curDateFormat;

			InitOverrideDASAssay();
			checkForDASOverwrite();

			// The program starts with neither list nor form view active. m_ListExists false makes
			// the first SetListensicht(true) build the columns.
			m_Formularsicht = false;
			m_Listensicht = false;
			m_ListExists = false;
			m_ScanWaitsicht = false;
			advance2next_record = false;

			Rechtsbuendig.Clone();
			Rechtsbuendig.Alignment = StringAlignment.Far;
			Rechtsbuendig.LineAlignment = StringAlignment.Center;

			Zentriert.Clone();
			Zentriert.Alignment = StringAlignment.Center;
			Zentriert.LineAlignment = StringAlignment.Center;

			Linksbuendig.Clone();
			Linksbuendig.Alignment = StringAlignment.Near;
			Linksbuendig.LineAlignment = StringAlignment.Center;

			LinksObenbuendig.Clone();
			LinksObenbuendig.Alignment = StringAlignment.Near;
			LinksObenbuendig.LineAlignment = StringAlignment.Near;

			// These status handlers are called directly with a null sender and null event args, so
			// they must not dereference either argument.
			mnuStatusTestversion_Click(null, null);
			mnuStatus2x5_Click(null, null);
			mnuStatusSimpleReport_Click(null, null);

			curDateFormat = GetDateFormatExample();
			InitPolyCube();
		}

		/// <summary>
		/// Fits the table to the client area below the menu strip. With a client area of 800 x 600
		/// and the menu bottom at 24, the table gets Top 24 and Height 576. Width uses
		/// ClientRectangle.Right, which equals the client width because a client rectangle starts
		/// at 0.
		/// </summary>
		private void OnPaintListensicht()
		{
			Tabelle_Listensicht.Top = menuStrip1.Bottom;
			Rectangle bereich = m_MainFrame.ClientRectangle;
			Tabelle_Listensicht.Height = bereich.Bottom - Tabelle_Listensicht.Top;
			Tabelle_Listensicht.Left = bereich.Left;
			Tabelle_Listensicht.Width = bereich.Right;
		}

		/// <summary>
		/// A ListView also raises this event when a selection is cleared, leaving nothing selected,
		/// hence the early return. The zero-based row maps to a one-based record number: row 0
		/// loads record 1.
		/// </summary>
		private void Tabelle_Listensicht_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			if ( Tabelle_Listensicht.SelectedIndices.Count == 0 )
				return;
			int auswahl = Tabelle_Listensicht.SelectedItems[0].Index;
			Data_Set.GetSpecRecord( auswahl + 1 );
		}

		/// <summary>
		/// Switches to form view first, then refreshes the display for the record that the
		/// selection handler has already made current.
		/// </summary>
		private void Tabelle_Listensicht_MouseDoubleClick( object sender, MouseEventArgs e )
		{
			SetFormularsicht( true );
			OnChangeAktRecord();
		}

		/// <summary>
		/// Column 0 (running number) and column 2 are not sortable, and any column outside 1 to 10
		/// is ignored. Each sortable column keeps its own direction field, so sorting by one column
		/// does not reset the others.
		/// </summary>
		private void Tabelle_Listensicht_ColumnClick( object sender, ColumnClickEventArgs e )
		{
			switch ( e.Column )
			{
				// Trace: SortRichtung_Name starts at 0. The first click calls Sort_by_Name_down
				// and stores 1, the second calls Sort_by_Name_up and stores -1, and the third
				// sorts down again.
				case 1:
					if ( SortRichtung_Name > 0 ) { Data_Set.Sort_by_Name_up(); SortRichtung_Name = -1; }
					else { Data_Set.Sort_by_Name_down(); SortRichtung_Name = 1; }
					break;
				case 2:
					break;
				case 3:
					if ( SortRichtung_GebDat > 0 ) { Data_Set.Sort_by_GebDat_up(); SortRichtung_GebDat = -1; }
					else { Data_Set.Sort_by_GebDat_down(); SortRichtung_GebDat = 1; }
					break;
				case 4:
					if ( SortRichtung_AuftrNr > 0 ) { Data_Set.Sort_by_AuftrNr_up(); SortRichtung_AuftrNr = -1; }
					else { Data_Set.Sort_by_AuftrNr_down(); SortRichtung_AuftrNr = 1; }
					break;
				case 5:
					if ( SortRichtung_Herkunft > 0 ) { Data_Set.Sort_by_Herkunft_up(); SortRichtung_Herkunft = -1; }
					else { Data_Set.Sort_by_Herkunft_down(); SortRichtung_Herkunft = 1; }
					break;
				case 6:
					if ( SortRichtung_AufDat > 0 ) { Data_Set.Sort_by_AufDat_up(); SortRichtung_AufDat = -1; }
					else { Data_Set.Sort_by_AufDat_down(); SortRichtung_AufDat = 1; }
					break;
				case 7:
					if ( SortRichtung_Test > 0 ) { Data_Set.Sort_by_Test_up(); SortRichtung_Test = -1; }
					else { Data_Set.Sort_by_Test_down(); SortRichtung_Test = 1; }
					break;
				case 8:
					if ( SortRichtung_Qual > 0 ) { Data_Set.Sort_by_Qual_up(); SortRichtung_Qual = -1; }
					else { Data_Set.Sort_by_Qual_down(); SortRichtung_Qual = 1; }
					break;
				case 9:
					if ( SortRichtung_ZeitStmp > 0 ) { Data_Set.Sort_by_Time_up(); SortRichtung_ZeitStmp = -1; }
					else { Data_Set.Sort_by_Time_down(); SortRichtung_ZeitStmp = 1; }
					break;
				case 10:
					if ( SortRichtung_ProgVers > 0 ) { Data_Set.Sort_by_ProgVers_up(); SortRichtung_ProgVers = -1; }
					else { Data_Set.Sort_by_ProgVers_down(); SortRichtung_ProgVers = 1; }
					break;
			}
		}

		/// <summary>
		/// Any key typed in the table opens the form view for the current record. Keys are ignored
		/// until SetListensicht has finished and set m_Listensicht.
		/// </summary>
		private void Tabelle_Listensicht_KeyPress( object sender, KeyPressEventArgs e )
		{
			if ( !m_Listensicht )
				return;
			SetFormularsicht( true );
			// Requests the current record again by its own number, so the form view shows the
			// record the table selection made current.
			Data_Set.GetSpecRecord( Data_Set.GetCurRecordNbr() );
		}

		/// <summary>
		/// Shows or hides the table view. Turning it on always rebuilds every row from Data_Set.
		/// Turning it off only hides the table and restores the start screen when the form view is
		/// not active.
		/// </summary>
		public void SetListensicht( bool on )
		{
			this.AutoScroll = on;
			// The previous view state and the current record are captured before m_Listensicht is
			// cleared. Both decide below whether column widths are recomputed and which row gets
			// selected.
			bool warListensicht = m_Listensicht;
			int aktRecord = Data_Set.GetCurRecordNbr();
			m_Listensicht = false;

			if ( on )
			{
				// The form view is switched off before the table is shown, so the two views are
				// never visible together.
				SetFormularsicht( false );
				Startgrafik.Visible = false;
				lblVersion.Visible = false;
				Tabelle_Listensicht.Visible = true;

				// Runs once per program run. The header texts come from Ini.m_Listtext[0..9] after
				// the fixed "Nr." header. The width of 35 is overwritten the first time the table
				// is entered from another view.
				if ( !m_ListExists )
				{
					m_ListExists = true;
					Tabelle_Listensicht.View = System.Windows.Forms.View.Details;
					for ( int spalte = 0; spalte < 11; spalte++ )
					{
						Spaltenkopf[spalte] = new ColumnHeader();
						Spaltenkopf[spalte].Width = 35;
						Spaltenkopf[spalte].Text = ( spalte == 0 ) ? "Nr." : Ini.m_Listtext[spalte - 1];
						Tabelle_Listensicht.Columns.Add( Spaltenkopf[spalte] );
					}
				}

				// Rows are rebuilt from scratch on every call, so the table reflects the current
				// order and content of Data_Set, including after a sort.
				Tabelle_Listensicht.Items.Clear();
				Bio_Chip chip = Data_Set.GetFirstRecord();
				// Each column width starts at one character and grows to the longest text in that
				// column. The total used for scaling below is therefore always positive.
				for ( int spalte = 0; spalte < 11; spalte++ )
					Spaltenbreite[spalte] = 1;

				int anzahl = Data_Set.GetTotalRecords();
				for ( int zeile = 0; zeile < anzahl; zeile++ )
				{
					string[] texte = new string[11];
					// The first column shows a one-based running number in the current order, not
					// a stored record id.
					texte[0] = string.Format( "{0:d}", zeile + 1 );
					texte[1] = chip.Name;
					texte[2] = chip.Vorname;

					// In the vet variant the birth-date column shows the birth year minus 1980
					// plus a sex marker; a year of 1985 for a male gives "5(m)". Otherwise an
					// unset birth date (DateTime.MinValue) shows the patient ID instead.
					if ( Ini.Version_Vet )
						texte[3] = string.Format( chip.Sex_Male ? "{0:D}(m)" : "{0:D}(f)", chip.GeburtsDatum.Year - 1980 );
					else if ( chip.GeburtsDatum == DateTime.MinValue )
						texte[3] = chip.PatID;
					else
						texte[3] = chip.GeburtsDatum.ToShortDateString();

					texte[4] = chip.AuftragsNummer;
					texte[5] = chip.Herkunft;
					texte[6] = chip.AuftragsDatum.ToShortDateString();

					int kit = chip.TestKit;
					// A negative kit means no test is assigned. Such a row gets an empty test
					// text, a blank quality field and a white background.
					texte[7] = ( kit < 0 ) ? string.Empty : Ini.m_Kits[kit].Bezeichnung;

					if ( kit < 0 )
						texte[8] = "   ";
					else
					{
						// Quality text by error value: exactly 0 gives m_Qualtext[0]. Any other
						// value below 40, negatives included, gives [1]; 40 to 149 gives [2]; 150
						// and above gives [3]. A value of 75 therefore shows m_Qualtext[2]. The
						// vet variant shows the raw number instead.
						int fehler = chip.Invalid;
						if ( Ini.Version_Vet )
							texte[8] = string.Format( " {0:D} ", fehler );
						else if ( fehler == 0 )
							texte[8] = Ini.m_Qualtext[0];
						else if ( fehler < 40 )
							texte[8] = Ini.m_Qualtext[1];
						else if ( fehler < 150 )
							texte[8] = Ini.m_Qualtext[2];
						else
							texte[8] = Ini.m_Qualtext[3];
					}

					// An unset time stamp shows as empty rather than as the minimum date.
					texte[9] = ( chip.ZeitStempel != DateTime.MinValue ) ? chip.ZeitStempel.ToString() : string.Empty;
					texte[10] = chip.ProgrammVersion;

					ListViewItem eintrag = new ListViewItem( texte );
					Tabelle_Listensicht.Items.Add( eintrag );
					eintrag.BackColor = ( kit < 0 ) ? Color.White : Ini.GetColorForTest( kit );
					eintrag.Selected = false;

					// Widths are counted in characters here and converted to pixels only when the
					// table is entered from another view.
					for ( int spalte = 0; spalte < 11; spalte++ )
						Spaltenbreite[spalte] = Math.Max( Spaltenbreite[spalte], texte[spalte].Length );

					// Advances the Data_Set cursor. The loop count comes from GetTotalRecords, so
					// the walk does not rely on a null end marker.
					chip = Data_Set.GetNextRecord();
				}

				// Each column gets five characters of padding before the total character width is
				// summed.
				int gesamtBreite = 0;
				for ( int spalte = 0; spalte < 11; spalte++ )
				{
					Spaltenbreite[spalte] += 5;
					gesamtBreite += Spaltenbreite[spalte];
				}

				// Widths are rescaled only when entering from another view; a refresh while
				// already in list view keeps the user's column widths. Each column gets chars ×
				// ClientSize.Width / total using integer division. With a client 1100 wide and 110
				// characters in all, a 15-character column gets 150 pixels. The last column takes
				// whatever width remains, so the columns fill the client width exactly.
				if ( !warListensicht )
				{
					int belegteBreite = 0;
					for ( int spalte = 0; spalte < 11; spalte++ )
					{
						Spaltenbreite[spalte] = Spaltenbreite[spalte] * ClientSize.Width / gesamtBreite;
						if ( spalte < 10 )
						{
							Tabelle_Listensicht.Columns[spalte].Width = Spaltenbreite[spalte];
							belegteBreite += Spaltenbreite[spalte];
						}
						else
							Tabelle_Listensicht.Columns[spalte].Width = ClientSize.Width - belegteBreite;
					}
				}

				// A refresh reselects the current one-based record as its zero-based row; a fresh
				// entry selects the first row. The bounds check skips selection for an empty list
				// or a record number of 0.
				int auswahl = warListensicht ? aktRecord - 1 : 0;
				if ( auswahl >= 0 && auswahl < Tabelle_Listensicht.Items.Count )
				{
					Tabelle_Listensicht.Items[auswahl].Selected = true;
					Tabelle_Listensicht.Items[auswahl].Focused = true;
				}
				m_Listensicht = true;
			}
			else
			{
				// When the table is hidden, the start graphic and version label return only if the
				// form view is not showing.
				Startgrafik.Visible = !m_Formularsicht;
				lblVersion.Visible = !m_Formularsicht;
				Tabelle_Listensicht.Visible = false;
			}
			// Both branches leave the scan-wait view flag cleared.
			m_ScanWaitsicht = false;
		}
	}
}
