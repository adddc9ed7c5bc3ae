using System.Drawing.Printing;
using Dalnerel.Properties;
using System;


namespace Dalnerel
{
    public partial class Bio_Frame : System.Windows.Forms.Form
    {
        /// <summary>
        /// Builds the menu and controls; layout stays suspended until the end.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Bio_Frame));
            menuStrip1 = new System.Windows.Forms.MenuStrip();
            Menu_Datei = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Datei_Oeffnen = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Datei_Schliessen = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Datei_Neu = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Datei_Anfuegen = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Datei_Speichern = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Datei_SpeichernUnter = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Datei_Import = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Datei_Import_DAS = new System.Windows.Forms.ToolStripMenuItem();
            mnFileDAS48 = new System.Windows.Forms.ToolStripMenuItem();
            vonDateiToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Datei_Import_DAS_Expert = new System.Windows.Forms.ToolStripMenuItem();
            mnFileDAS48Expert = new System.Windows.Forms.ToolStripMenuItem();
            mnFileOpenArchive = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Datei_Export = new System.Windows.Forms.ToolStripMenuItem();
            tXTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            aSTMToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            xLSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            xMLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            pDFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            mnuPDFEuroBioClasse6 = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Datei_Drucken = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Datei_Seitenansicht = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Datei_Beenden = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Datensatz = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Datensatz_Loeschen = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Datensatz_SchreibschutzAufheben = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Ansicht = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Ansicht_Formularsicht = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Ansicht_Stdkurve = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Ansicht_Listensicht = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Ansicht_ErsterSatz = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Ansicht_VorigerSatz = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Ansicht_NaechsterSatz = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Ansicht_LetzterSatz = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Ansicht_Seite_Vor = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Ansicht_SeiteZurueck = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Sortieren = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Sortieren_NachQualitaet = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Sortieren_NachScanZeitAufsteigend = new System.Windows.Forms.ToolStripMenuItem();
            Menu_SortierenNachScanZeitAbsteigend = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Sortieren_NachNamen = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Sortieren_NachHerkunft = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Sortieren_NachAuftrNummer = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Sortieren_NachGebDat = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Scanner = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Scanner_Messen = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Scanner_Auswaehlen = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Polycube_Messung = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Polycube_MessungSpeichern = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Customize = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Customize_StartCustomize = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Customize_UseDASAssay = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Customize_PerformSystemcheck = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Customize_polyCubePresent = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Hilfe = new System.Windows.Forms.ToolStripMenuItem();
            aboutDalnerelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            tsmLatestChanges = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Icon_first = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Icon_zurueck = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Icon_vor = new System.Windows.Forms.ToolStripMenuItem();
            Menu_Icon_last = new System.Windows.Forms.ToolStripMenuItem();
            mnuExpert = new System.Windows.Forms.ToolStripMenuItem();
            mnuActivateTestversion = new System.Windows.Forms.ToolStripMenuItem();
            mnuDeactivateTestversion = new System.Windows.Forms.ToolStripMenuItem();
            mnuStatusTestversion = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            mnuAllowImageLoad = new System.Windows.Forms.ToolStripMenuItem();
            mnuShowDebugInformation = new System.Windows.Forms.ToolStripMenuItem();
            mnExpertDPI = new System.Windows.Forms.ToolStripMenuItem();
            scannerCorrectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            tsmScanner1 = new System.Windows.Forms.ToolStripMenuItem();
            tsmScanner2 = new System.Windows.Forms.ToolStripMenuItem();
            tsmScanner3 = new System.Windows.Forms.ToolStripMenuItem();
            tsmScanner4 = new System.Windows.Forms.ToolStripMenuItem();
            tsmScanner5 = new System.Windows.Forms.ToolStripMenuItem();
            tsmScanner6 = new System.Windows.Forms.ToolStripMenuItem();
            tsmScanner7 = new System.Windows.Forms.ToolStripMenuItem();
            tsmScanner8 = new System.Windows.Forms.ToolStripMenuItem();
            tsmScanner9 = new System.Windows.Forms.ToolStripMenuItem();
            tsmScanner10 = new System.Windows.Forms.ToolStripMenuItem();
            tsmScanner080 = new System.Windows.Forms.ToolStripMenuItem();
            tsmScanner085 = new System.Windows.Forms.ToolStripMenuItem();
            tsmScanner090 = new System.Windows.Forms.ToolStripMenuItem();
            tsmScanner095 = new System.Windows.Forms.ToolStripMenuItem();
            tsmScanner105 = new System.Windows.Forms.ToolStripMenuItem();
            tsmScanner110 = new System.Windows.Forms.ToolStripMenuItem();
            tsmScanner115 = new System.Windows.Forms.ToolStripMenuItem();
            tsmScanner120 = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            checkINIfileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            mnuCheckIniLanguageDepending = new System.Windows.Forms.ToolStripComboBox();
            exportCurrentDataSetToCsvToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            mnuEnable2x5 = new System.Windows.Forms.ToolStripMenuItem();
            mnuDisable2x5 = new System.Windows.Forms.ToolStripMenuItem();
            mnuReset2x5 = new System.Windows.Forms.ToolStripMenuItem();
            mnuStatus2x5 = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            mnuEnableSimpleReport = new System.Windows.Forms.ToolStripMenuItem();
            mnuDisableSimpleReport = new System.Windows.Forms.ToolStripMenuItem();
            mnuStatusSimpleReport = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            tsmPanels = new System.Windows.Forms.ToolStripMenuItem();
            tsmKits = new System.Windows.Forms.ToolStripMenuItem();
            tsmIdentifiers = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            tsmAutoImmune = new System.Windows.Forms.ToolStripMenuItem();
            tsmAutoImmuneIgA = new System.Windows.Forms.ToolStripMenuItem();
            tsmAutoImmuneIgATotal = new System.Windows.Forms.ToolStripMenuItem();
            Ueberschrift_Messung_vom = new System.Windows.Forms.Label();
            Ueberschrift_Qualitaet = new System.Windows.Forms.Label();
            Tabelle_Listensicht = new System.Windows.Forms.ListView();
            Box_Name = new System.Windows.Forms.TextBox();
            Box_Vorname = new System.Windows.Forms.TextBox();
            Label_Name = new System.Windows.Forms.Label();
            Label_Vorname = new System.Windows.Forms.Label();
            Label_GebDatum = new System.Windows.Forms.Label();
            Box_GebDatum = new System.Windows.Forms.TextBox();
            Label_Herkunft = new System.Windows.Forms.Label();
            Box_Herkunft = new System.Windows.Forms.TextBox();
            Label_AuftrNr = new System.Windows.Forms.Label();
            Label_Test = new System.Windows.Forms.Label();
            Box_AuftrNr = new System.Windows.Forms.TextBox();
            Box_Test = new System.Windows.Forms.TextBox();
            Label_AuftrDatum = new System.Windows.Forms.Label();
            Box_AuftrDatum = new System.Windows.Forms.TextBox();
            printDialog = new System.Windows.Forms.PrintDialog();
            printDocument = new PrintDocument();
            PreviewDialog = new System.Windows.Forms.PrintPreviewDialog();
            ScanProgressBar = new System.Windows.Forms.ProgressBar();
            SekundenTicker = new System.Windows.Forms.Timer(components);
            checkBoxMale = new System.Windows.Forms.CheckBox();
            checkBoxFemale = new System.Windows.Forms.CheckBox();
            tbComment = new System.Windows.Forms.TextBox();
            BitmapGrafik = new System.Windows.Forms.PictureBox();
            Startgrafik = new System.Windows.Forms.PictureBox();
            lblVersion = new System.Windows.Forms.Label();
            tbMixTexte = new System.Windows.Forms.TextBox();
            pbOCR = new System.Windows.Forms.PictureBox();
            lblOCRText = new System.Windows.Forms.Label();
            lblOCRPanelID = new System.Windows.Forms.Label();
            lblOCRKitID = new System.Windows.Forms.Label();
            lblOCRLotNumber = new System.Windows.Forms.Label();
            tbOCRPanelID = new System.Windows.Forms.TextBox();
            btOCRUpdate = new System.Windows.Forms.Button();
            Label_Datumsformat = new System.Windows.Forms.Label();
            menuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)BitmapGrafik).BeginInit();
            ((System.ComponentModel.ISupportInitialize)Startgrafik).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pbOCR).BeginInit();
            SuspendLayout();
            // 
            // menuStrip1
            // 
            menuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { Menu_Datei, Menu_Datensatz, Menu_Ansicht, Menu_Sortieren, Menu_Scanner, Menu_Customize, Menu_Hilfe, Menu_Icon_first, Menu_Icon_zurueck, Menu_Icon_vor, Menu_Icon_last, mnuExpert });
            menuStrip1.Location = new System.Drawing.Point(0, 0);
            menuStrip1.Name = "menuStrip1";
            menuStrip1.Padding = new System.Windows.Forms.Padding(4, 2, 0, 2);
            menuStrip1.Size = new System.Drawing.Size(1432, 28);
            menuStrip1.TabIndex = 0;
            menuStrip1.Text = "menuStrip1";
            // 
            // Menu_Datei
            // 
            Menu_Datei.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { Menu_Datei_Oeffnen, Menu_Datei_Schliessen, Menu_Datei_Neu, Menu_Datei_Anfuegen, Menu_Datei_Speichern, Menu_Datei_SpeichernUnter, Menu_Datei_Import, Menu_Datei_Export, Menu_Datei_Drucken, Menu_Datei_Seitenansicht, Menu_Datei_Beenden });
            Menu_Datei.Name = "Menu_Datei";
            Menu_Datei.Size = new System.Drawing.Size(46, 24);
            Menu_Datei.Text = "Datei";
            Menu_Datei.Click += Menu_Datei_Click;
            // 
            // Menu_Datei_Oeffnen
            // 
            Menu_Datei_Oeffnen.Name = "Menu_Datei_Oeffnen";
            Menu_Datei_Oeffnen.Size = new System.Drawing.Size(180, 22);
            Menu_Datei_Oeffnen.Text = "Öffnen";
            Menu_Datei_Oeffnen.Click += Menu_Datei_Oeffnen_Click;
            // 
            // Menu_Datei_Schliessen
            // 
            Menu_Datei_Schliessen.Name = "Menu_Datei_Schliessen";
            Menu_Datei_Schliessen.Size = new System.Drawing.Size(180, 22);
            Menu_Datei_Schliessen.Text = "Schließen";
            Menu_Datei_Schliessen.Click += Menu_Datei_Schliessen_Click;
            // 
            // Menu_Datei_Neu
            // 
            Menu_Datei_Neu.Name = "Menu_Datei_Neu";
            Menu_Datei_Neu.Size = new System.Drawing.Size(180, 22);
            Menu_Datei_Neu.Text = "Neu";
            Menu_Datei_Neu.Click += Menu_Datei_Neu_Click;
            // 
            // Menu_Datei_Anfuegen
            // 
            Menu_Datei_Anfuegen.Name = "Menu_Datei_Anfuegen";
            Menu_Datei_Anfuegen.Size = new System.Drawing.Size(180, 22);
            Menu_Datei_Anfuegen.Text = "Anfügen";
            Menu_Datei_Anfuegen.Click += Menu_Datei_Anfuegen_Click;
            // 
            // Menu_Datei_Speichern
            // 
            Menu_Datei_Speichern.Name = "Menu_Datei_Speichern";
            Menu_Datei_Speichern.Size = new System.Drawing.Size(180, 22);
            Menu_Datei_Speichern.Text = "Speichern";
            Menu_Datei_Speichern.Click += Menu_Datei_Speichern_Click;
            // 
            // Menu_Datei_SpeichernUnter
            // 
            Menu_Datei_SpeichernUnter.Name = "Menu_Datei_SpeichernUnter";
            Menu_Datei_SpeichernUnter.Size = new System.Drawing.Size(180, 22);
            Menu_Datei_SpeichernUnter.Text = "Speichern unter";
            Menu_Datei_SpeichernUnter.Click += Menu_Datei_SpeichernUnter_Click;
            // 
            // Menu_Datei_Import
            // 
            Menu_Datei_Import.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { Menu_Datei_Import_DAS, mnFileDAS48, vonDateiToolStripMenuItem, Menu_Datei_Import_DAS_Expert, mnFileDAS48Expert, mnFileOpenArchive });
            Menu_Datei_Import.Name = "Menu_Datei_Import";
            Menu_Datei_Import.Size = new System.Drawing.Size(180, 22);
            Menu_Datei_Import.Text = "Import";
            Menu_Datei_Import.Click += Menu_Datei_Import_Click;
            // 
            // Menu_Datei_Import_DAS
            // 
            Menu_Datei_Import_DAS.Name = "Menu_Datei_Import_DAS";
            Menu_Datei_Import_DAS.Size = new System.Drawing.Size(180, 22);
            Menu_Datei_Import_DAS.Text = "DAS";
            Menu_Datei_Import_DAS.Click += Menu_Datei_Import_DAS_Click;
            // 
            // mnFileDAS48
            // 
            mnFileDAS48.Name = "mnFileDAS48";
            mnFileDAS48.Size = new System.Drawing.Size(180, 22);
            mnFileDAS48.Text = "DAS 48";
            mnFileDAS48.Click += mnFileDAS48_Click;
            // 
            // vonDateiToolStripMenuItem
            // 
            vonDateiToolStripMenuItem.Name = "vonDateiToolStripMenuItem";
            vonDateiToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            vonDateiToolStripMenuItem.Text = "von Datei";
            vonDateiToolStripMenuItem.Click += vonDateiToolStripMenuItem_Click;
            // 
            // Menu_Datei_Import_DAS_Expert
            // 
            Menu_Datei_Import_DAS_Expert.Name = "Menu_Datei_Import_DAS_Expert";
            Menu_Datei_Import_DAS_Expert.Size = new System.Drawing.Size(180, 22);
            Menu_Datei_Import_DAS_Expert.Text = "DAS - Expert";
            Menu_Datei_Import_DAS_Expert.Click += Menu_Datei_Import_DAS_Expert_Click;
            // 
            // mnFileDAS48Expert
            // 
            mnFileDAS48Expert.Name = "mnFileDAS48Expert";
            mnFileDAS48Expert.Size = new System.Drawing.Size(180, 22);
            mnFileDAS48Expert.Text = "DAS - Expert 48";
            mnFileDAS48Expert.Click += mnFileDAS48Expert_Click;
            // 
            // mnFileOpenArchive
            // 
            mnFileOpenArchive.Name = "mnFileOpenArchive";
            mnFileOpenArchive.Size = new System.Drawing.Size(180, 22);
            mnFileOpenArchive.Text = "Open Archive";
            mnFileOpenArchive.Click += mnFileOpenArchive_Click;
            // 
            // Menu_Datei_Export
            // 
            Menu_Datei_Export.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { tXTToolStripMenuItem, aSTMToolStripMenuItem, xLSToolStripMenuItem, xMLToolStripMenuItem, pDFToolStripMenuItem, mnuPDFEuroBioClasse6 });
            Menu_Datei_Export.Name = "Menu_Datei_Export";
            Menu_Datei_Export.Size = new System.Drawing.Size(180, 22);
            Menu_Datei_Export.Text = "Export";
            // 
            // tXTToolStripMenuItem
            // 
            tXTToolStripMenuItem.Name = "tXTToolStripMenuItem";
            tXTToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            tXTToolStripMenuItem.Text = "TXT";
            tXTToolStripMenuItem.Click += Click_Export_TXT;
            // 
            // aSTMToolStripMenuItem
            // 
            aSTMToolStripMenuItem.Name = "aSTMToolStripMenuItem";
            aSTMToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            aSTMToolStripMenuItem.Text = "ASTM";
            aSTMToolStripMenuItem.Click += Click_Export_ASTM;
            // 
            // xLSToolStripMenuItem
            // 
            xLSToolStripMenuItem.Name = "xLSToolStripMenuItem";
            xLSToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            xLSToolStripMenuItem.Text = "XLS";
            xLSToolStripMenuItem.Click += Click_Export_XLS;
            // 
            // xMLToolStripMenuItem
            // 
            xMLToolStripMenuItem.Name = "xMLToolStripMenuItem";
            xMLToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            xMLToolStripMenuItem.Text = "XML";
            xMLToolStripMenuItem.Click += Click_Export_XML;
            // 
            // pDFToolStripMenuItem
            // 
            pDFToolStripMenuItem.Name = "pDFToolStripMenuItem";
            pDFToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            pDFToolStripMenuItem.Text = "PDF";
            pDFToolStripMenuItem.Click += Click_Export_PDF;
            // 
            // mnuPDFEuroBioClasse6
            // 
            mnuPDFEuroBioClasse6.Name = "mnuPDFEuroBioClasse6";
            mnuPDFEuroBioClasse6.Size = new System.Drawing.Size(182, 22);
            mnuPDFEuroBioClasse6.Text = "PDF EuroBio classe 6";
            mnuPDFEuroBioClasse6.Click += mnuPDFEuroBioClasse6_Click;
            // 
            // Menu_Datei_Drucken
            // 
            Menu_Datei_Drucken.Name = "Menu_Datei_Drucken";
            Menu_Datei_Drucken.Size = new System.Drawing.Size(180, 22);
            Menu_Datei_Drucken.Text = "Drucken";
            Menu_Datei_Drucken.Click += Menu_Datei_Drucken_Click;
            // 
            // Menu_Datei_Seitenansicht
            // 
            Menu_Datei_Seitenansicht.Name = "Menu_Datei_Seitenansicht";
            Menu_Datei_Seitenansicht.Size = new System.Drawing.Size(180, 22);
            Menu_Datei_Seitenansicht.Text = "Seitenansicht";
            Menu_Datei_Seitenansicht.Click += Menu_Datei_Seitenansicht_Click;
            // 
            // Menu_Datei_Beenden
            // 
            Menu_Datei_Beenden.Name = "Menu_Datei_Beenden";
            Menu_Datei_Beenden.Size = new System.Drawing.Size(180, 22);
            Menu_Datei_Beenden.Text = "Beenden";
            Menu_Datei_Beenden.Click += Menu_Datei_Beenden_Click;
            // 
            // Menu_Datensatz
            // 
            Menu_Datensatz.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { Menu_Datensatz_Loeschen, Menu_Datensatz_SchreibschutzAufheben });
            Menu_Datensatz.Name = "Menu_Datensatz";
            Menu_Datensatz.Size = new System.Drawing.Size(70, 24);
            Menu_Datensatz.Text = "Datensatz";
            // 
            // Menu_Datensatz_Loeschen
            // 
            Menu_Datensatz_Loeschen.Name = "Menu_Datensatz_Loeschen";
            Menu_Datensatz_Loeschen.Size = new System.Drawing.Size(200, 22);
            Menu_Datensatz_Loeschen.Text = "Löschen";
            Menu_Datensatz_Loeschen.Click += Menu_Datensatz_Loeschen_Click;
            // 
            // Menu_Datensatz_SchreibschutzAufheben
            // 
            Menu_Datensatz_SchreibschutzAufheben.Name = "Menu_Datensatz_SchreibschutzAufheben";
            Menu_Datensatz_SchreibschutzAufheben.Size = new System.Drawing.Size(200, 22);
            Menu_Datensatz_SchreibschutzAufheben.Text = "Schreibschutz aufheben";
            Menu_Datensatz_SchreibschutzAufheben.Click += Menu_Datensatz_SchreibschutzAufheben_Click;
            // 
            // Menu_Ansicht
            // 
            Menu_Ansicht.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { Menu_Ansicht_Formularsicht, Menu_Ansicht_Stdkurve, Menu_Ansicht_Listensicht, Menu_Ansicht_ErsterSatz, Menu_Ansicht_VorigerSatz, Menu_Ansicht_NaechsterSatz, Menu_Ansicht_LetzterSatz, Menu_Ansicht_Seite_Vor, Menu_Ansicht_SeiteZurueck });
            Menu_Ansicht.Name = "Menu_Ansicht";
            Menu_Ansicht.Size = new System.Drawing.Size(59, 24);
            Menu_Ansicht.Text = "Ansicht";
            Menu_Ansicht.Click += Menu_Ansicht_Click;
            // 
            // Menu_Ansicht_Formularsicht
            // 
            Menu_Ansicht_Formularsicht.Name = "Menu_Ansicht_Formularsicht";
            Menu_Ansicht_Formularsicht.Size = new System.Drawing.Size(147, 22);
            Menu_Ansicht_Formularsicht.Text = "Formularsicht";
            Menu_Ansicht_Formularsicht.Click += Menu_Ansicht_Formularsicht_Click;
            // 
            // Menu_Ansicht_Stdkurve
            // 
            Menu_Ansicht_Stdkurve.Name = "Menu_Ansicht_Stdkurve";
            Menu_Ansicht_Stdkurve.Size = new System.Drawing.Size(147, 22);
            Menu_Ansicht_Stdkurve.Text = "StdCurve";
            Menu_Ansicht_Stdkurve.Click += Menu_Ansicht_Stdkurve_Click;
            // 
            // Menu_Ansicht_Listensicht
            // 
            Menu_Ansicht_Listensicht.Name = "Menu_Ansicht_Listensicht";
            Menu_Ansicht_Listensicht.Size = new System.Drawing.Size(147, 22);
            Menu_Ansicht_Listensicht.Text = "Listensicht";
            Menu_Ansicht_Listensicht.Click += Menu_Ansicht_Listensicht_Click;
            // 
            // Menu_Ansicht_ErsterSatz
            // 
            Menu_Ansicht_ErsterSatz.Name = "Menu_Ansicht_ErsterSatz";
            Menu_Ansicht_ErsterSatz.Size = new System.Drawing.Size(147, 22);
            Menu_Ansicht_ErsterSatz.Text = "Erster Satz";
            Menu_Ansicht_ErsterSatz.Click += Menu_Ansicht_ErsterSatz_Click;
            // 
            // Menu_Ansicht_VorigerSatz
            // 
            Menu_Ansicht_VorigerSatz.Name = "Menu_Ansicht_VorigerSatz";
            Menu_Ansicht_VorigerSatz.Size = new System.Drawing.Size(147, 22);
            Menu_Ansicht_VorigerSatz.Text = "Voriger Satz";
            Menu_Ansicht_VorigerSatz.Click += Menu_Ansicht_VorigerSatz_Click;
            // 
            // Menu_Ansicht_NaechsterSatz
            // 
            Menu_Ansicht_NaechsterSatz.Name = "Menu_Ansicht_NaechsterSatz";
            Menu_Ansicht_NaechsterSatz.Size = new System.Drawing.Size(147, 22);
            Menu_Ansicht_NaechsterSatz.Text = "Nächster Satz";
            Menu_Ansicht_NaechsterSatz.Click += Menu_Ansicht_NaechsterSatz_Click;
            // 
            // Menu_Ansicht_LetzterSatz
            // 
            Menu_Ansicht_LetzterSatz.Name = "Menu_Ansicht_LetzterSatz";
            Menu_Ansicht_LetzterSatz.Size = new System.Drawing.Size(147, 22);
            Menu_Ansicht_LetzterSatz.Text = "Letzter Satz";
            Menu_Ansicht_LetzterSatz.Click += Menu_Ansicht_LetzterSatz_Click;
            // 
            // Menu_Ansicht_Seite_Vor
            // 
            Menu_Ansicht_Seite_Vor.Name = "Menu_Ansicht_Seite_Vor";
            Menu_Ansicht_Seite_Vor.Size = new System.Drawing.Size(147, 22);
            Menu_Ansicht_Seite_Vor.Text = "Seite vor";
            Menu_Ansicht_Seite_Vor.Click += Menu_Ansicht_Seite_Vor_Click;
            // 
            // Menu_Ansicht_SeiteZurueck
            // 
            Menu_Ansicht_SeiteZurueck.Name = "Menu_Ansicht_SeiteZurueck";
            Menu_Ansicht_SeiteZurueck.Size = new System.Drawing.Size(147, 22);
            Menu_Ansicht_SeiteZurueck.Text = "Seite zurück";
            Menu_Ansicht_SeiteZurueck.Click += Menu_Ansicht_SeiteZurueck_Click;
            // 
            // Menu_Sortieren
            // 
            Menu_Sortieren.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { Menu_Sortieren_NachQualitaet, Menu_Sortieren_NachScanZeitAufsteigend, Menu_SortierenNachScanZeitAbsteigend, Menu_Sortieren_NachNamen, Menu_Sortieren_NachHerkunft, Menu_Sortieren_NachAuftrNummer, Menu_Sortieren_NachGebDat });
            Menu_Sortieren.Name = "Menu_Sortieren";
            Menu_Sortieren.Size = new System.Drawing.Size(66, 24);
            Menu_Sortieren.Text = "Sortieren";
            Menu_Sortieren.Click += Menu_Sortieren_Click;
            // 
            // Menu_Sortieren_NachQualitaet
            // 
            Menu_Sortieren_NachQualitaet.Name = "Menu_Sortieren_NachQualitaet";
            Menu_Sortieren_NachQualitaet.Size = new System.Drawing.Size(188, 22);
            Menu_Sortieren_NachQualitaet.Text = "Nach Qualität";
            Menu_Sortieren_NachQualitaet.Click += Menu_Sortieren_NachQualitaet_Click;
            // 
            // Menu_Sortieren_NachScanZeitAufsteigend
            // 
            Menu_Sortieren_NachScanZeitAufsteigend.Name = "Menu_Sortieren_NachScanZeitAufsteigend";
            Menu_Sortieren_NachScanZeitAufsteigend.Size = new System.Drawing.Size(188, 22);
            Menu_Sortieren_NachScanZeitAufsteigend.Text = "Nach Scan-Zeit +";
            Menu_Sortieren_NachScanZeitAufsteigend.Click += MenuSortieren_NachScanZeitAufsteigend_Click;
            // 
            // Menu_SortierenNachScanZeitAbsteigend
            // 
            Menu_SortierenNachScanZeitAbsteigend.Name = "Menu_SortierenNachScanZeitAbsteigend";
            Menu_SortierenNachScanZeitAbsteigend.Size = new System.Drawing.Size(188, 22);
            Menu_SortierenNachScanZeitAbsteigend.Text = "Nach Scan-Zeit -";
            Menu_SortierenNachScanZeitAbsteigend.Click += MenuSortierenNachScanZeitAbsteigend_Click;
            // 
            // Menu_Sortieren_NachNamen
            // 
            Menu_Sortieren_NachNamen.Name = "Menu_Sortieren_NachNamen";
            Menu_Sortieren_NachNamen.Size = new System.Drawing.Size(188, 22);
            Menu_Sortieren_NachNamen.Text = "Nach Namen";
            Menu_Sortieren_NachNamen.Click += Menu_Sortieren_NachNamen_Click;
            // 
            // Menu_Sortieren_NachHerkunft
            // 
            Menu_Sortieren_NachHerkunft.Name = "Menu_Sortieren_NachHerkunft";
            Menu_Sortieren_NachHerkunft.Size = new System.Drawing.Size(188, 22);
            Menu_Sortieren_NachHerkunft.Text = "Nach Herkunft";
            Menu_Sortieren_NachHerkunft.Click += Menu_Sortieren_NachHerkunft_Click;
            // 
            // Menu_Sortieren_NachAuftrNummer
            // 
            Menu_Sortieren_NachAuftrNummer.Name = "Menu_Sortieren_NachAuftrNummer";
            Menu_Sortieren_NachAuftrNummer.Size = new System.Drawing.Size(188, 22);
            Menu_Sortieren_NachAuftrNummer.Text = "Nach Auftr.-Nummer";
            Menu_Sortieren_NachAuftrNummer.Click += Menu_Sortieren_NachAuftrNummer_Click;
            // 
            // Menu_Sortieren_NachGebDat
            // 
            Menu_Sortieren_NachGebDat.Name = "Menu_Sortieren_NachGebDat";
            Menu_Sortieren_NachGebDat.Size = new System.Drawing.Size(188, 22);
            Menu_Sortieren_NachGebDat.Text = "Nach GebDatum";
            Menu_Sortieren_NachGebDat.Click += Menu_Sortieren_NachGebDat_Click;
            // 
            // Menu_Scanner
            // 
            Menu_Scanner.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { Menu_Scanner_Messen, Menu_Scanner_Auswaehlen, Menu_Polycube_Messung, Menu_Polycube_MessungSpeichern });
            Menu_Scanner.Name = "Menu_Scanner";
            Menu_Scanner.Size = new System.Drawing.Size(61, 24);
            Menu_Scanner.Text = "Scanner";
            // 
            // Menu_Scanner_Messen
            // 
            Menu_Scanner_Messen.Name = "Menu_Scanner_Messen";
            Menu_Scanner_Messen.Size = new System.Drawing.Size(228, 22);
            Menu_Scanner_Messen.Text = "Messen";
            Menu_Scanner_Messen.Click += Menu_Scanner_Messen_Click;
            // 
            // Menu_Scanner_Auswaehlen
            // 
            Menu_Scanner_Auswaehlen.Name = "Menu_Scanner_Auswaehlen";
            Menu_Scanner_Auswaehlen.Size = new System.Drawing.Size(228, 22);
            Menu_Scanner_Auswaehlen.Text = "Auswählen";
            Menu_Scanner_Auswaehlen.Click += Menu_Scanner_Auswaehlen_Click;
            // 
            // Menu_Polycube_Messung
            // 
            Menu_Polycube_Messung.Name = "Menu_Polycube_Messung";
            Menu_Polycube_Messung.Size = new System.Drawing.Size(228, 22);
            Menu_Polycube_Messung.Text = "Polycube Messung";
            Menu_Polycube_Messung.Visible = false;
            Menu_Polycube_Messung.Click += Menu_Polycube_Messung_Click;
            // 
            // Menu_Polycube_MessungSpeichern
            // 
            Menu_Polycube_MessungSpeichern.Name = "Menu_Polycube_MessungSpeichern";
            Menu_Polycube_MessungSpeichern.Size = new System.Drawing.Size(228, 22);
            Menu_Polycube_MessungSpeichern.Text = "Polycube Messung speichern";
            Menu_Polycube_MessungSpeichern.Visible = false;
            Menu_Polycube_MessungSpeichern.Click += Menu_Polycube_MessungSpeichern_Click;
            // 
            // Menu_Customize
            // 
            Menu_Customize.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { Menu_Customize_StartCustomize, Menu_Customize_UseDASAssay, Menu_Customize_PerformSystemcheck, Menu_Customize_polyCubePresent });
            Menu_Customize.Name = "Menu_Customize";
            Menu_Customize.Size = new System.Drawing.Size(75, 24);
            Menu_Customize.Text = "Customize";
            // 
            // Menu_Customize_StartCustomize
            // 
            Menu_Customize_StartCustomize.Name = "Menu_Customize_StartCustomize";
            Menu_Customize_StartCustomize.Size = new System.Drawing.Size(189, 22);
            Menu_Customize_StartCustomize.Text = "Start Customize";
            Menu_Customize_StartCustomize.Click += Menu_Customize_StartCustomize_Click;
            // 
            // Menu_Customize_UseDASAssay
            // 
            Menu_Customize_UseDASAssay.Checked = true;
            Menu_Customize_UseDASAssay.CheckState = System.Windows.Forms.CheckState.Checked;
            Menu_Customize_UseDASAssay.Name = "Menu_Customize_UseDASAssay";
            Menu_Customize_UseDASAssay.Size = new System.Drawing.Size(189, 22);
            Menu_Customize_UseDASAssay.Text = "Use DAS Assay";
            Menu_Customize_UseDASAssay.Click += Menu_Customize_UseDASAssay_Click;
            // 
            // Menu_Customize_PerformSystemcheck
            // 
            Menu_Customize_PerformSystemcheck.Name = "Menu_Customize_PerformSystemcheck";
            Menu_Customize_PerformSystemcheck.Size = new System.Drawing.Size(189, 22);
            Menu_Customize_PerformSystemcheck.Text = "Perform Systemcheck";
            Menu_Customize_PerformSystemcheck.Click += Menu_Customize_PerformSystemcheck_Click;
            // 
            // Menu_Customize_polyCubePresent
            // 
            Menu_Customize_polyCubePresent.Name = "Menu_Customize_polyCubePresent";
            Menu_Customize_polyCubePresent.Size = new System.Drawing.Size(189, 22);
            Menu_Customize_polyCubePresent.Text = "Polycube detected";
            // 
            // Menu_Hilfe
            // 
            Menu_Hilfe.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { aboutDalnerelToolStripMenuItem, tsmLatestChanges });
            Menu_Hilfe.Name = "Menu_Hilfe";
            Menu_Hilfe.Size = new System.Drawing.Size(44, 24);
            Menu_Hilfe.Text = "Hilfe";
            // 
            // aboutDalnerelToolStripMenuItem
            // 
            aboutDalnerelToolStripMenuItem.Name = "aboutDalnerelToolStripMenuItem";
            aboutDalnerelToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
            aboutDalnerelToolStripMenuItem.Text = "About Dalnerel";
            aboutDalnerelToolStripMenuItem.Click += aboutDalnerelToolStripMenuItem_Click;
            // 
            // tsmLatestChanges
            // 
            tsmLatestChanges.Name = "tsmLatestChanges";
            tsmLatestChanges.Size = new System.Drawing.Size(158, 22);
            tsmLatestChanges.Text = "Latest Changes";
            tsmLatestChanges.Click += tsmLatestChanges_Click;
            // 
            // Menu_Icon_first
            // 
            Menu_Icon_first.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            Menu_Icon_first.Image = Resources.Icon_first;
            Menu_Icon_first.Name = "Menu_Icon_first";
            Menu_Icon_first.Size = new System.Drawing.Size(32, 24);
            Menu_Icon_first.Click += Menu_Icon_first_Click;
            // 
            // Menu_Icon_zurueck
            // 
            Menu_Icon_zurueck.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            Menu_Icon_zurueck.Image = Resources.Icon_zurueck;
            Menu_Icon_zurueck.Name = "Menu_Icon_zurueck";
            Menu_Icon_zurueck.Size = new System.Drawing.Size(32, 24);
            Menu_Icon_zurueck.Click += Menu_Icon_zurueck_Click;
            // 
            // Menu_Icon_vor
            // 
            Menu_Icon_vor.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            Menu_Icon_vor.Image = Resources.Icon_vor;
            Menu_Icon_vor.Name = "Menu_Icon_vor";
            Menu_Icon_vor.Size = new System.Drawing.Size(32, 24);
            Menu_Icon_vor.Click += Menu_Icon_vor_Click;
            // 
            // Menu_Icon_last
            // 
            Menu_Icon_last.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            Menu_Icon_last.Image = Resources.Icon_last;
            Menu_Icon_last.Name = "Menu_Icon_last";
            Menu_Icon_last.Size = new System.Drawing.Size(32, 24);
            Menu_Icon_last.Click += Menu_Icon_last_Click;
            // 
            // mnuExpert
            // 
            mnuExpert.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { mnuActivateTestversion, mnuDeactivateTestversion, mnuStatusTestversion, toolStripSeparator1, mnuAllowImageLoad, mnuShowDebugInformation, mnExpertDPI, scannerCorrectionToolStripMenuItem, toolStripSeparator2, checkINIfileToolStripMenuItem, mnuCheckIniLanguageDepending, exportCurrentDataSetToCsvToolStripMenuItem, toolStripSeparator3, mnuEnable2x5, mnuDisable2x5, mnuReset2x5, mnuStatus2x5, toolStripSeparator4, mnuEnableSimpleReport, mnuDisableSimpleReport, mnuStatusSimpleReport, toolStripSeparator5, tsmPanels, tsmKits, tsmIdentifiers, toolStripSeparator6, tsmAutoImmune, tsmAutoImmuneIgA, tsmAutoImmuneIgATotal });
            mnuExpert.Name = "mnuExpert";
            mnuExpert.Size = new System.Drawing.Size(51, 24);
            mnuExpert.Text = "Expert";
            mnuExpert.Visible = false;
            // 
            // mnuActivateTestversion
            // 
            mnuActivateTestversion.Name = "mnuActivateTestversion";
            mnuActivateTestversion.Size = new System.Drawing.Size(360, 22);
            mnuActivateTestversion.Text = "Activate Testversion";
            mnuActivateTestversion.Click += mnuActivateTestversion_Click;
            // 
            // mnuDeactivateTestversion
            // 
            mnuDeactivateTestversion.Name = "mnuDeactivateTestversion";
            mnuDeactivateTestversion.Size = new System.Drawing.Size(360, 22);
            mnuDeactivateTestversion.Text = "Deactivate Testversion";
            mnuDeactivateTestversion.Click += mnuDeactivateTestversion_Click;
            // 
            // mnuStatusTestversion
            // 
            mnuStatusTestversion.Name = "mnuStatusTestversion";
            mnuStatusTestversion.Size = new System.Drawing.Size(360, 22);
            mnuStatusTestversion.Text = "Status Testversion";
            mnuStatusTestversion.Click += mnuStatusTestversion_Click;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(357, 6);
            // 
            // mnuAllowImageLoad
            // 
            mnuAllowImageLoad.CheckOnClick = true;
            mnuAllowImageLoad.Name = "mnuAllowImageLoad";
            mnuAllowImageLoad.Size = new System.Drawing.Size(360, 22);
            mnuAllowImageLoad.Text = "Allow loading of scanned image in user version";
            mnuAllowImageLoad.Click += mnuAllowImageLoad_Click;
            // 
            // mnuShowDebugInformation
            // 
            mnuShowDebugInformation.Name = "mnuShowDebugInformation";
            mnuShowDebugInformation.Size = new System.Drawing.Size(360, 22);
            mnuShowDebugInformation.Text = "Show debug information window";
            mnuShowDebugInformation.Click += mnuShowDebugInformation_Click;
            // 
            // mnExpertDPI
            // 
            mnExpertDPI.Name = "mnExpertDPI";
            mnExpertDPI.Size = new System.Drawing.Size(360, 22);
            mnExpertDPI.Text = "Registry DPI-value: ";
            // 
            // scannerCorrectionToolStripMenuItem
            // 
            scannerCorrectionToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { tsmScanner1, tsmScanner2, tsmScanner3, tsmScanner4, tsmScanner5, tsmScanner6, tsmScanner7, tsmScanner8, tsmScanner9, tsmScanner10, tsmScanner080, tsmScanner085, tsmScanner090, tsmScanner095, tsmScanner105, tsmScanner110, tsmScanner115, tsmScanner120 });
            scannerCorrectionToolStripMenuItem.Name = "scannerCorrectionToolStripMenuItem";
            scannerCorrectionToolStripMenuItem.Size = new System.Drawing.Size(360, 22);
            scannerCorrectionToolStripMenuItem.Text = "Scanner correction";
            // 
            // tsmScanner1
            // 
            tsmScanner1.CheckOnClick = true;
            tsmScanner1.Name = "tsmScanner1";
            tsmScanner1.Size = new System.Drawing.Size(197, 22);
            tsmScanner1.Tag = "7";
            tsmScanner1.Text = "Canon (all models)";
            // 
            // tsmScanner2
            // 
            tsmScanner2.CheckOnClick = true;
            tsmScanner2.Name = "tsmScanner2";
            tsmScanner2.Size = new System.Drawing.Size(197, 22);
            tsmScanner2.Tag = "10";
            tsmScanner2.Text = "Epson V37";
            // 
            // tsmScanner3
            // 
            tsmScanner3.CheckOnClick = true;
            tsmScanner3.Name = "tsmScanner3";
            tsmScanner3.Size = new System.Drawing.Size(197, 22);
            tsmScanner3.Tag = "4";
            tsmScanner3.Text = "Hewlett-Packard 3800";
            // 
            // tsmScanner4
            // 
            tsmScanner4.CheckOnClick = true;
            tsmScanner4.Name = "tsmScanner4";
            tsmScanner4.Size = new System.Drawing.Size(197, 22);
            tsmScanner4.Tag = "1";
            tsmScanner4.Text = "Hewlett-Packard 4500";
            // 
            // tsmScanner5
            // 
            tsmScanner5.CheckOnClick = true;
            tsmScanner5.Name = "tsmScanner5";
            tsmScanner5.Size = new System.Drawing.Size(197, 22);
            tsmScanner5.Tag = "5";
            tsmScanner5.Text = "Hewlett-Packard G2410";
            // 
            // tsmScanner6
            // 
            tsmScanner6.CheckOnClick = true;
            tsmScanner6.Name = "tsmScanner6";
            tsmScanner6.Size = new System.Drawing.Size(197, 22);
            tsmScanner6.Tag = "3";
            tsmScanner6.Text = "Hewlett-Packard G2710";
            // 
            // tsmScanner7
            // 
            tsmScanner7.CheckOnClick = true;
            tsmScanner7.Name = "tsmScanner7";
            tsmScanner7.Size = new System.Drawing.Size(197, 22);
            tsmScanner7.Tag = "2";
            tsmScanner7.Text = "Hewlett-Packard G3110";
            // 
            // tsmScanner8
            // 
            tsmScanner8.CheckOnClick = true;
            tsmScanner8.Name = "tsmScanner8";
            tsmScanner8.Size = new System.Drawing.Size(197, 22);
            tsmScanner8.Tag = "6";
            tsmScanner8.Text = "Hewlett-Packard G4010";
            // 
            // tsmScanner9
            // 
            tsmScanner9.CheckOnClick = true;
            tsmScanner9.Name = "tsmScanner9";
            tsmScanner9.Size = new System.Drawing.Size(197, 22);
            tsmScanner9.Tag = "9";
            tsmScanner9.Text = "Microtek";
            // 
            // tsmScanner10
            // 
            tsmScanner10.CheckOnClick = true;
            tsmScanner10.Name = "tsmScanner10";
            tsmScanner10.Size = new System.Drawing.Size(197, 22);
            tsmScanner10.Tag = "8";
            tsmScanner10.Text = "Plustek";
            // 
            // tsmScanner080
            // 
            tsmScanner080.CheckOnClick = true;
            tsmScanner080.Name = "tsmScanner080";
            tsmScanner080.Size = new System.Drawing.Size(197, 22);
            tsmScanner080.Tag = "11";
            tsmScanner080.Text = "all scanners 0.80";
            // 
            // tsmScanner085
            // 
            tsmScanner085.CheckOnClick = true;
            tsmScanner085.Name = "tsmScanner085";
            tsmScanner085.Size = new System.Drawing.Size(197, 22);
            tsmScanner085.Tag = "12";
            tsmScanner085.Text = "all scanners 0.85";
            // 
            // tsmScanner090
            // 
            tsmScanner090.CheckOnClick = true;
            tsmScanner090.Name = "tsmScanner090";
            tsmScanner090.Size = new System.Drawing.Size(197, 22);
            tsmScanner090.Tag = "13";
            tsmScanner090.Text = "all scanners 0.90";
            // 
            // tsmScanner095
            // 
            tsmScanner095.CheckOnClick = true;
            tsmScanner095.Name = "tsmScanner095";
            tsmScanner095.Size = new System.Drawing.Size(197, 22);
            tsmScanner095.Tag = "14";
            tsmScanner095.Text = "all scanners 0.95";
            // 
            // tsmScanner105
            // 
            tsmScanner105.CheckOnClick = true;
            tsmScanner105.Name = "tsmScanner105";
            tsmScanner105.Size = new System.Drawing.Size(197, 22);
            tsmScanner105.Tag = "15";
            tsmScanner105.Text = "all scanners 1.05";
            // 
            // tsmScanner110
            // 
            tsmScanner110.CheckOnClick = true;
            tsmScanner110.Name = "tsmScanner110";
            tsmScanner110.Size = new System.Drawing.Size(197, 22);
            tsmScanner110.Tag = "16";
            tsmScanner110.Text = "all scanners 1.10";
            // 
            // tsmScanner115
            // 
            tsmScanner115.CheckOnClick = true;
            tsmScanner115.Name = "tsmScanner115";
            tsmScanner115.Size = new System.Drawing.Size(197, 22);
            tsmScanner115.Tag = "17";
            tsmScanner115.Text = "all scanners 1.15";
            // 
            // tsmScanner120
            // 
            tsmScanner120.CheckOnClick = true;
            tsmScanner120.Name = "tsmScanner120";
            tsmScanner120.Size = new System.Drawing.Size(197, 22);
            tsmScanner120.Tag = "18";
            tsmScanner120.Text = "all scanners 1.20";
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new System.Drawing.Size(357, 6);
            // 
            // checkINIfileToolStripMenuItem
            // 
            checkINIfileToolStripMenuItem.Name = "checkINIfileToolStripMenuItem";
            checkINIfileToolStripMenuItem.Size = new System.Drawing.Size(360, 22);
            checkINIfileToolStripMenuItem.Text = "Check INI-file";
            checkINIfileToolStripMenuItem.Click += checkINIfileToolStripMenuItem_Click;
            // 
            // mnuCheckIniLanguageDepending
            // 
            mnuCheckIniLanguageDepending.Name = "mnuCheckIniLanguageDepending";
            mnuCheckIniLanguageDepending.Size = new System.Drawing.Size(300, 23);
            mnuCheckIniLanguageDepending.Text = "Choose language from drop down list";
            mnuCheckIniLanguageDepending.SelectedIndexChanged += mnuCheckIniLanguageDepending_SelectedIndexChanged;
            // 
            // exportCurrentDataSetToCsvToolStripMenuItem
            // 
            exportCurrentDataSetToCsvToolStripMenuItem.Name = "exportCurrentDataSetToCsvToolStripMenuItem";
            exportCurrentDataSetToCsvToolStripMenuItem.Size = new System.Drawing.Size(360, 22);
            exportCurrentDataSetToCsvToolStripMenuItem.Text = "Export current data set to csv";
            exportCurrentDataSetToCsvToolStripMenuItem.Click += exportCurrentDataSetToCsvToolStripMenuItem_Click;
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            toolStripSeparator3.Size = new System.Drawing.Size(357, 6);
            // 
            // mnuEnable2x5
            // 
            mnuEnable2x5.Name = "mnuEnable2x5";
            mnuEnable2x5.Size = new System.Drawing.Size(360, 22);
            mnuEnable2x5.Text = "Enable 2x5 printing mode";
            mnuEnable2x5.Click += mnuEnable2x5_Click;
            // 
            // mnuDisable2x5
            // 
            mnuDisable2x5.Name = "mnuDisable2x5";
            mnuDisable2x5.Size = new System.Drawing.Size(360, 22);
            mnuDisable2x5.Text = "Disable 2x5 printing mode";
            mnuDisable2x5.Click += mnuDisable2x5_Click;
            // 
            // mnuReset2x5
            // 
            mnuReset2x5.Name = "mnuReset2x5";
            mnuReset2x5.Size = new System.Drawing.Size(360, 22);
            mnuReset2x5.Text = "Reset 2x5 printing mode (results in question)";
            mnuReset2x5.Click += mnuReset2x5_Click;
            // 
            // mnuStatus2x5
            // 
            mnuStatus2x5.Name = "mnuStatus2x5";
            mnuStatus2x5.Size = new System.Drawing.Size(360, 22);
            mnuStatus2x5.Text = "2x5 printing mode activated";
            mnuStatus2x5.Click += mnuStatus2x5_Click;
            // 
            // toolStripSeparator4
            // 
            toolStripSeparator4.Name = "toolStripSeparator4";
            toolStripSeparator4.Size = new System.Drawing.Size(357, 6);
            // 
            // mnuEnableSimpleReport
            // 
            mnuEnableSimpleReport.Name = "mnuEnableSimpleReport";
            mnuEnableSimpleReport.Size = new System.Drawing.Size(360, 22);
            mnuEnableSimpleReport.Text = "Enable simple report";
            mnuEnableSimpleReport.Click += mnuEnableSimpleReport_Click;
            // 
            // mnuDisableSimpleReport
            // 
            mnuDisableSimpleReport.Name = "mnuDisableSimpleReport";
            mnuDisableSimpleReport.Size = new System.Drawing.Size(360, 22);
            mnuDisableSimpleReport.Text = "Disable simple report";
            mnuDisableSimpleReport.Click += mnuDisableSimpleReport_Click;
            // 
            // mnuStatusSimpleReport
            // 
            mnuStatusSimpleReport.Name = "mnuStatusSimpleReport";
            mnuStatusSimpleReport.Size = new System.Drawing.Size(360, 22);
            mnuStatusSimpleReport.Text = "Simple report enabled";
            mnuStatusSimpleReport.Click += mnuStatusSimpleReport_Click;
            // 
            // toolStripSeparator5
            // 
            toolStripSeparator5.Name = "toolStripSeparator5";
            toolStripSeparator5.Size = new System.Drawing.Size(357, 6);
            // 
            // tsmPanels
            // 
            tsmPanels.Name = "tsmPanels";
            tsmPanels.Size = new System.Drawing.Size(360, 22);
            tsmPanels.Text = "Panels --> Kit";
            // 
            // tsmKits
            // 
            tsmKits.Name = "tsmKits";
            tsmKits.Size = new System.Drawing.Size(360, 22);
            tsmKits.Text = "Kit --> Panels";
            // 
            // tsmIdentifiers
            // 
            tsmIdentifiers.Name = "tsmIdentifiers";
            tsmIdentifiers.Size = new System.Drawing.Size(360, 22);
            tsmIdentifiers.Text = "Kit --> Identifier";
            // 
            // toolStripSeparator6
            // 
            toolStripSeparator6.Name = "toolStripSeparator6";
            toolStripSeparator6.Size = new System.Drawing.Size(357, 6);
            // 
            // tsmAutoImmune
            // 
            tsmAutoImmune.Name = "tsmAutoImmune";
            tsmAutoImmune.Size = new System.Drawing.Size(360, 22);
            tsmAutoImmune.Text = "Autoimmune (incl. IgA && IgA + total)";
            // 
            // tsmAutoImmuneIgA
            // 
            tsmAutoImmuneIgA.Name = "tsmAutoImmuneIgA";
            tsmAutoImmuneIgA.Size = new System.Drawing.Size(360, 22);
            tsmAutoImmuneIgA.Text = "Autoimmune IgA (incl. IgA + total)";
            // 
            // tsmAutoImmuneIgATotal
            // 
            tsmAutoImmuneIgATotal.Name = "tsmAutoImmuneIgATotal";
            tsmAutoImmuneIgATotal.Size = new System.Drawing.Size(360, 22);
            tsmAutoImmuneIgATotal.Text = "Autoimmune IgA + total";
            // 
            // Ueberschrift_Messung_vom
            // 
            Ueberschrift_Messung_vom.AutoSize = true;
            Ueberschrift_Messung_vom.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            Ueberschrift_Messung_vom.Location = new System.Drawing.Point(12, 30);
            Ueberschrift_Messung_vom.Name = "Ueberschrift_Messung_vom";
            Ueberschrift_Messung_vom.Size = new System.Drawing.Size(100, 13);
            Ueberschrift_Messung_vom.TabIndex = 1;
            Ueberschrift_Messung_vom.Text = "Messung vom ...";
            // 
            // Ueberschrift_Qualitaet
            // 
            Ueberschrift_Qualitaet.AutoSize = true;
            Ueberschrift_Qualitaet.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            Ueberschrift_Qualitaet.Location = new System.Drawing.Point(431, 30);
            Ueberschrift_Qualitaet.Name = "Ueberschrift_Qualitaet";
            Ueberschrift_Qualitaet.Size = new System.Drawing.Size(192, 13);
            Ueberschrift_Qualitaet.TabIndex = 2;
            Ueberschrift_Qualitaet.Text = "Kassetten Qualitaet: hinreichend";
            Ueberschrift_Qualitaet.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Tabelle_Listensicht
            // 
            Tabelle_Listensicht.FullRowSelect = true;
            Tabelle_Listensicht.GridLines = true;
            Tabelle_Listensicht.HideSelection = false;
            Tabelle_Listensicht.Location = new System.Drawing.Point(0, 227);
            Tabelle_Listensicht.MultiSelect = false;
            Tabelle_Listensicht.Name = "Tabelle_Listensicht";
            Tabelle_Listensicht.Size = new System.Drawing.Size(48, 160);
            Tabelle_Listensicht.TabIndex = 4;
            Tabelle_Listensicht.UseCompatibleStateImageBehavior = false;
            Tabelle_Listensicht.View = System.Windows.Forms.View.Details;
            Tabelle_Listensicht.ColumnClick += Tabelle_Listensicht_ColumnClick;
            Tabelle_Listensicht.SelectedIndexChanged += Tabelle_Listensicht_SelectedIndexChanged;
            Tabelle_Listensicht.KeyPress += Tabelle_Listensicht_KeyPress;
            Tabelle_Listensicht.MouseDoubleClick += Tabelle_Listensicht_MouseDoubleClick;
            // 
            // Box_Name
            // 
            Box_Name.Location = new System.Drawing.Point(93, 56);
            Box_Name.Name = "Box_Name";
            Box_Name.Size = new System.Drawing.Size(134, 20);
            Box_Name.TabIndex = 5;
            Box_Name.Text = "Name";
            Box_Name.TextChanged += Box_Name_TextChanged;
            Box_Name.KeyPress += Box_Name_KeyPress;
            Box_Name.Leave += Box_Name_Leave;
            // 
            // Box_Vorname
            // 
            Box_Vorname.Location = new System.Drawing.Point(93, 82);
            Box_Vorname.Name = "Box_Vorname";
            Box_Vorname.Size = new System.Drawing.Size(134, 20);
            Box_Vorname.TabIndex = 6;
            Box_Vorname.Text = "Vorname";
            Box_Vorname.TextChanged += Box_Vorname_TextChanged;
            Box_Vorname.KeyPress += Box_Vorname_KeyPress;
            Box_Vorname.Leave += Box_Vorname_Leave;
            // 
            // Label_Name
            // 
            Label_Name.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            Label_Name.Location = new System.Drawing.Point(3, 59);
            Label_Name.Name = "Label_Name";
            Label_Name.Size = new System.Drawing.Size(89, 13);
            Label_Name.TabIndex = 7;
            Label_Name.Text = "Name:.................";
            Label_Name.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Label_Vorname
            // 
            Label_Vorname.Location = new System.Drawing.Point(3, 85);
            Label_Vorname.Name = "Label_Vorname";
            Label_Vorname.Size = new System.Drawing.Size(88, 13);
            Label_Vorname.TabIndex = 8;
            Label_Vorname.Text = "Vorname:............";
            Label_Vorname.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Label_GebDatum
            // 
            Label_GebDatum.Location = new System.Drawing.Point(3, 113);
            Label_GebDatum.Name = "Label_GebDatum";
            Label_GebDatum.Size = new System.Drawing.Size(88, 13);
            Label_GebDatum.TabIndex = 10;
            Label_GebDatum.Text = "Geb.-Datum:.......";
            Label_GebDatum.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Box_GebDatum
            // 
            Box_GebDatum.Location = new System.Drawing.Point(93, 110);
            Box_GebDatum.Name = "Box_GebDatum";
            Box_GebDatum.Size = new System.Drawing.Size(134, 20);
            Box_GebDatum.TabIndex = 9;
            Box_GebDatum.Text = "Geb.-Datum";
            Box_GebDatum.TextChanged += Box_GebDatum_TextChanged;
            Box_GebDatum.KeyPress += Box_GebDatum_KeyPress;
            Box_GebDatum.Leave += Box_GebDatum_Leave;
            // 
            // Label_Herkunft
            // 
            Label_Herkunft.Location = new System.Drawing.Point(278, 113);
            Label_Herkunft.Name = "Label_Herkunft";
            Label_Herkunft.Size = new System.Drawing.Size(140, 13);
            Label_Herkunft.TabIndex = 16;
            Label_Herkunft.Text = "Herkunft:.......................";
            Label_Herkunft.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Box_Herkunft
            // 
            Box_Herkunft.Location = new System.Drawing.Point(428, 110);
            Box_Herkunft.Name = "Box_Herkunft";
            Box_Herkunft.Size = new System.Drawing.Size(451, 20);
            Box_Herkunft.TabIndex = 15;
            Box_Herkunft.Text = "Herkunft";
            Box_Herkunft.TextChanged += Box_Herkunft_TextChanged;
            Box_Herkunft.KeyPress += Box_Herkunft_KeyPress;
            // 
            // Label_AuftrNr
            // 
            Label_AuftrNr.Location = new System.Drawing.Point(278, 85);
            Label_AuftrNr.Name = "Label_AuftrNr";
            Label_AuftrNr.Size = new System.Drawing.Size(140, 13);
            Label_AuftrNr.TabIndex = 14;
            Label_AuftrNr.Text = "Auftr.-Nr.:.....................";
            Label_AuftrNr.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Label_Test
            // 
            Label_Test.Location = new System.Drawing.Point(278, 59);
            Label_Test.Name = "Label_Test";
            Label_Test.Size = new System.Drawing.Size(140, 13);
            Label_Test.TabIndex = 13;
            Label_Test.Text = "Test:........................";
            Label_Test.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Box_AuftrNr
            // 
            Box_AuftrNr.Location = new System.Drawing.Point(428, 82);
            Box_AuftrNr.Name = "Box_AuftrNr";
            Box_AuftrNr.Size = new System.Drawing.Size(451, 20);
            Box_AuftrNr.TabIndex = 12;
            Box_AuftrNr.Text = "Auftr.-Nr.";
            Box_AuftrNr.TextChanged += Box_AuftrNr_TextChanged;
            Box_AuftrNr.KeyPress += Box_AuftrNr_KeyPress;
            // 
            // Box_Test
            // 
            Box_Test.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            Box_Test.ForeColor = System.Drawing.SystemColors.WindowText;
            Box_Test.Location = new System.Drawing.Point(428, 56);
            Box_Test.Name = "Box_Test";
            Box_Test.Size = new System.Drawing.Size(451, 21);
            Box_Test.TabIndex = 11;
            Box_Test.Text = "Test";
            Box_Test.Enter += Box_Test_Enter;
            // 
            // Label_AuftrDatum
            // 
            Label_AuftrDatum.Location = new System.Drawing.Point(278, 140);
            Label_AuftrDatum.Name = "Label_AuftrDatum";
            Label_AuftrDatum.Size = new System.Drawing.Size(140, 13);
            Label_AuftrDatum.TabIndex = 18;
            Label_AuftrDatum.Text = "Auftr.-Datum:.................";
            Label_AuftrDatum.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Box_AuftrDatum
            // 
            Box_AuftrDatum.Location = new System.Drawing.Point(428, 137);
            Box_AuftrDatum.Name = "Box_AuftrDatum";
            Box_AuftrDatum.Size = new System.Drawing.Size(451, 20);
            Box_AuftrDatum.TabIndex = 17;
            Box_AuftrDatum.Text = "AuftrDatum";
            Box_AuftrDatum.TextChanged += Box_AuftrDatum_TextChanged;
            Box_AuftrDatum.KeyPress += Box_AuftrDatum_KeyPress;
            Box_AuftrDatum.Leave += Box_AuftrDatum_Leave;
            // 
            // printDialog
            // 
            printDialog.UseEXDialog = true;
            // 
            // printDocument
            // 
            printDocument.EndPrint += printDocument_EndPrint;
            printDocument.PrintPage += printDocument_PrintPage;
            // 
            // PreviewDialog
            // 
            PreviewDialog.AutoScrollMargin = new System.Drawing.Size(0, 0);
            PreviewDialog.AutoScrollMinSize = new System.Drawing.Size(0, 0);
            PreviewDialog.ClientSize = new System.Drawing.Size(400, 300);
            PreviewDialog.Document = printDocument;
            PreviewDialog.Enabled = true;
            PreviewDialog.Icon = (System.Drawing.Icon)resources.GetObject("PreviewDialog.Icon");
            PreviewDialog.Name = "PreviewDialog";
            PreviewDialog.Visible = false;
            // 
            // ScanProgressBar
            // 
            ScanProgressBar.ForeColor = System.Drawing.Color.DarkRed;
            ScanProgressBar.Location = new System.Drawing.Point(248, 221);
            ScanProgressBar.Name = "ScanProgressBar";
            ScanProgressBar.Size = new System.Drawing.Size(302, 30);
            ScanProgressBar.Step = 1;
            ScanProgressBar.TabIndex = 20;
            // 
            // SekundenTicker
            // 
            SekundenTicker.Interval = 1000;
            SekundenTicker.Tick += SekundenTicker_Tick;
            // 
            // checkBoxMale
            // 
            checkBoxMale.AutoSize = true;
            checkBoxMale.Location = new System.Drawing.Point(93, 140);
            checkBoxMale.Name = "checkBoxMale";
            checkBoxMale.Size = new System.Drawing.Size(48, 17);
            checkBoxMale.TabIndex = 21;
            checkBoxMale.Text = "male";
            checkBoxMale.UseVisualStyleBackColor = true;
            checkBoxMale.MouseClick += checkBoxMale_MouseClick;
            // 
            // checkBoxFemale
            // 
            checkBoxFemale.AutoSize = true;
            checkBoxFemale.Location = new System.Drawing.Point(170, 140);
            checkBoxFemale.Name = "checkBoxFemale";
            checkBoxFemale.Size = new System.Drawing.Size(57, 17);
            checkBoxFemale.TabIndex = 22;
            checkBoxFemale.Text = "female";
            checkBoxFemale.UseVisualStyleBackColor = true;
            checkBoxFemale.MouseClick += checkBoxFemale_MouseClick;	
            // 
            // tbComment
            // 
            tbComment.AcceptsReturn = true;
            tbComment.AllowDrop = true;
            tbComment.Location = new System.Drawing.Point(25, 487);
            tbComment.MaxLength = 512;
            tbComment.Multiline = true;
            tbComment.Name = "tbComment";
            tbComment.Size = new System.Drawing.Size(475, 36);
            tbComment.TabIndex = 23;
            tbComment.TabStop = false;
            tbComment.Visible = false;
            tbComment.WordWrap = false;
            tbComment.TextChanged += tbComment_TextChanged;
            tbComment.Leave += tbComment_Leave;
            // 
            // BitmapGrafik
            // 
            BitmapGrafik.BackColor = System.Drawing.SystemColors.Control;
            BitmapGrafik.Location = new System.Drawing.Point(1309, 227);
            BitmapGrafik.Name = "BitmapGrafik";
            BitmapGrafik.Size = new System.Drawing.Size(56, 225);
            BitmapGrafik.TabIndex = 19;
            BitmapGrafik.TabStop = false;
            BitmapGrafik.Click += BitmapGrafik_Click;
            // 
            // Startgrafik
            // 
            Startgrafik.Image = Resources.DalneRel;
            Startgrafik.InitialImage = null;
            Startgrafik.Location = new System.Drawing.Point(69, 283);
            Startgrafik.Name = "Startgrafik";
            Startgrafik.Size = new System.Drawing.Size(321, 118);
            Startgrafik.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            Startgrafik.TabIndex = 3;
            Startgrafik.TabStop = false;
            // 
            // lblVersion
            // 
            lblVersion.BackColor = System.Drawing.Color.White;
            lblVersion.Font = new System.Drawing.Font("Arial", 23F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblVersion.ForeColor = System.Drawing.Color.SteelBlue;
            lblVersion.Location = new System.Drawing.Point(397, 175);
            lblVersion.Name = "lblVersion";
            lblVersion.Size = new System.Drawing.Size(337, 43);
            lblVersion.TabIndex = 24;
            lblVersion.Text = "Version 4.04.11";
            lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // tbMixTexte
            // 
            tbMixTexte.BackColor = System.Drawing.Color.White;
            tbMixTexte.CausesValidation = false;
            tbMixTexte.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 0);
            tbMixTexte.Location = new System.Drawing.Point(25, 417);
            tbMixTexte.Multiline = true;
            tbMixTexte.Name = "tbMixTexte";
            tbMixTexte.ReadOnly = true;
            tbMixTexte.Size = new System.Drawing.Size(284, 21);
            tbMixTexte.TabIndex = 25;
            tbMixTexte.Text = "Line 1";
            tbMixTexte.Visible = false;
            // 
            // pbOCR
            // 
            pbOCR.BackColor = System.Drawing.SystemColors.Control;
            pbOCR.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pbOCR.Location = new System.Drawing.Point(923, 41);
            pbOCR.Name = "pbOCR";
            pbOCR.Size = new System.Drawing.Size(100, 50);
            pbOCR.TabIndex = 27;
            pbOCR.TabStop = false;
            pbOCR.Visible = false;
            // 
            // lblOCRText
            // 
            lblOCRText.AutoSize = true;
            lblOCRText.BackColor = System.Drawing.SystemColors.ActiveCaption;
            lblOCRText.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblOCRText.Location = new System.Drawing.Point(1349, 137);
            lblOCRText.Name = "lblOCRText";
            lblOCRText.Size = new System.Drawing.Size(61, 20);
            lblOCRText.TabIndex = 28;
            lblOCRText.Text = "ocrText";
            lblOCRText.Visible = false;
            // 
            // lblOCRPanelID
            // 
            lblOCRPanelID.AutoSize = true;
            lblOCRPanelID.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblOCRPanelID.Location = new System.Drawing.Point(923, 118);
            lblOCRPanelID.Name = "lblOCRPanelID";
            lblOCRPanelID.Size = new System.Drawing.Size(380, 20);
            lblOCRPanelID.TabIndex = 29;
            lblOCRPanelID.Text = "                  OCR                                                                  ";
            lblOCRPanelID.Visible = false;
            // 
            // lblOCRKitID
            // 
            lblOCRKitID.AutoSize = true;
            lblOCRKitID.BackColor = System.Drawing.SystemColors.ActiveCaption;
            lblOCRKitID.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblOCRKitID.Location = new System.Drawing.Point(1344, 157);
            lblOCRKitID.Name = "lblOCRKitID";
            lblOCRKitID.Size = new System.Drawing.Size(66, 20);
            lblOCRKitID.TabIndex = 30;
            lblOCRKitID.Text = "ocrKitID";
            lblOCRKitID.Visible = false;
            // 
            // lblOCRLotNumber
            // 
            lblOCRLotNumber.AutoSize = true;
            lblOCRLotNumber.BackColor = System.Drawing.SystemColors.ActiveCaption;
            lblOCRLotNumber.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblOCRLotNumber.Location = new System.Drawing.Point(1300, 177);
            lblOCRLotNumber.Name = "lblOCRLotNumber";
            lblOCRLotNumber.Size = new System.Drawing.Size(110, 20);
            lblOCRLotNumber.TabIndex = 31;
            lblOCRLotNumber.Text = "ocrLotNumber";
            lblOCRLotNumber.Visible = false;
            // 
            // tbOCRPanelID
            // 
            tbOCRPanelID.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            tbOCRPanelID.Location = new System.Drawing.Point(927, 184);
            tbOCRPanelID.Name = "tbOCRPanelID";
            tbOCRPanelID.Size = new System.Drawing.Size(100, 26);
            tbOCRPanelID.TabIndex = 33;
            tbOCRPanelID.Visible = false;
            // 
            // btOCRUpdate
            // 
            btOCRUpdate.Location = new System.Drawing.Point(1030, 41);
            btOCRUpdate.Name = "btOCRUpdate";
            btOCRUpdate.Size = new System.Drawing.Size(75, 23);
            btOCRUpdate.TabIndex = 34;
            btOCRUpdate.Text = "Change";
            btOCRUpdate.UseVisualStyleBackColor = true;
            btOCRUpdate.Visible = false;
            btOCRUpdate.Click += btOCRUpdate_Click;
            // 
            // Label_Datumsformat
            // 
            Label_Datumsformat.AutoSize = true;
            Label_Datumsformat.Location = new System.Drawing.Point(232, 113);
            Label_Datumsformat.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            Label_Datumsformat.Name = "Label_Datumsformat";
            Label_Datumsformat.Size = new System.Drawing.Size(61, 13);
            Label_Datumsformat.TabIndex = 35;
            Label_Datumsformat.Text = "dd.mm.yyyy";
            // 
            // Bio_Frame
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            AutoScroll = true;
            ClientSize = new System.Drawing.Size(1432, 862);
            Controls.Add(Label_Datumsformat);
            Controls.Add(btOCRUpdate);
            Controls.Add(tbOCRPanelID);
            Controls.Add(lblOCRLotNumber);
            Controls.Add(lblOCRKitID);
            Controls.Add(lblOCRPanelID);
            Controls.Add(lblOCRText);
            Controls.Add(pbOCR);
            Controls.Add(tbMixTexte);
            Controls.Add(lblVersion);
            Controls.Add(tbComment);
            Controls.Add(checkBoxFemale);
            Controls.Add(checkBoxMale);
            Controls.Add(ScanProgressBar);
            Controls.Add(BitmapGrafik);
            Controls.Add(Label_AuftrDatum);
            Controls.Add(Box_AuftrDatum);
            Controls.Add(Label_Herkunft);
            Controls.Add(Box_Herkunft);
            Controls.Add(Label_AuftrNr);
            Controls.Add(Label_Test);
            Controls.Add(Box_AuftrNr);
            Controls.Add(Box_Test);
            Controls.Add(Label_GebDatum);
            Controls.Add(Box_GebDatum);
            Controls.Add(Label_Vorname);
            Controls.Add(Label_Name);
            Controls.Add(Box_Vorname);
            Controls.Add(Box_Name);
            Controls.Add(Tabelle_Listensicht);
            Controls.Add(Startgrafik);
            Controls.Add(Ueberschrift_Qualitaet);
            Controls.Add(Ueberschrift_Messung_vom);
            Controls.Add(menuStrip1);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            MainMenuStrip = menuStrip1;
            Name = "Bio_Frame";
            Text = "Dalnerel";
            FormClosing += Bio_Frame_FormClosing;
            Load += Bio_Frame_Load;
            SizeChanged += Bio_Frame_SizeChanged;
           
            menuStrip1.ResumeLayout(false);
            menuStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)BitmapGrafik).EndInit();
            ((System.ComponentModel.ISupportInitialize)Startgrafik).EndInit();
            ((System.ComponentModel.ISupportInitialize)pbOCR).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
