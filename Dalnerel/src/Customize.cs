/*
 * Customize is a settings dialog that moves values between Bio_Frame.Ini and the controls. The
 * constructor builds the controls and then fills them from the Ini fields. btOK_Click compares
 * each control with the value it was loaded from, and only values that differ are stored. Cancel
 * writes nothing, because CancelButton closes the form without any handler. Both Browse buttons
 * share WaehleBild, which only changes a text box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;


namespace Dalnerel
{
    /// <summary>
    /// Kundeneinstellungen: Sprache, Arzt, Adresszeilen 0 bis 7, Adressgrafik und Logo. Geänderte
    /// Werte gehen in den Registry-Schlüssel Bio_Frame.rkDalnerel (HKCU\Software\&lt;RegSubkey&gt;\Dalnerel),
    /// wo Bio_Ini.Initialize sie beim nächsten Start über die Werte der Ini-Datei legt.
    /// Der Aufrufer liest danach ok (mit OK geschlossen) und modified (etwas wurde geändert).
    /// </summary>
    public class Customize : Form
    {
        /// <summary>
        /// Set only in btOK_Click, so closing with Cancel or Escape leaves it false.
        /// </summary>
        public bool ok = false;
        /// <summary>
        /// Becomes true as soon as at least one value has been written.
        /// </summary>
        public bool modified = false;

        /// <summary>
        /// The array slots stay null until InitializeComponent creates the eight boxes.
        /// </summary>
        private TextBox[] tbAdresse = new TextBox[8];

        public Customize()
        {
            // Must run before the filling below, because tbAdresse[i] is still null until this
            // call.
            InitializeComponent();

            // Die Einträge enden auf das 3-stellige Sprachkürzel, z. B. "English en-".
            List<string> sprachen = Bio_Frame.Ini.getAllLanguagesForMenu();
            cbSprache.Items.AddRange(sprachen.ToArray());
            // An entry is selected only if its last three characters equal m_Sprache; if none
            // matches, nothing is selected.
            foreach (string s in sprachen)
                if (Kuerzel(s) == Bio_Frame.Ini.m_Sprache) cbSprache.SelectedItem = s;

            tbArzt.Text = Bio_Frame.Ini.m_Arzt ?? String.Empty;
            for (int i = 0; i < 8; i++)
                tbAdresse[i].Text = Bio_Frame.Ini.m_Adresse[i] ?? String.Empty;
            tbAdrGrafik.Text = Bio_Frame.Ini.m_AdrGrafik ?? String.Empty;
            tbLogoFile.Text = Bio_Frame.Ini.m_LogoFile ?? String.Empty;
        }

        private static string Kuerzel(string sprache)
        {
            // For "English en-" this returns "en-"; strings shorter than three characters are
            // returned whole.
            return sprache.Length < 3 ? sprache : sprache.Substring(sprache.Length - 3);
        }

        // Schreibt den Wert nur, wenn er sich vom geladenen unterscheidet.
        private void Speichere(string name, string alt, string neu)
        {
            // A null loaded value counts as empty, so an empty box over a missing Ini value writes
            // nothing.
            if ((alt ?? String.Empty) == neu) return;
            Bio_Frame.rkDalnerel.SetValue(name, neu);
            modified = true;
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            // With no selected entry, the language value is not saved.
            if (cbSprache.SelectedItem != null)
                Speichere("Sprache", Bio_Frame.Ini.m_Sprache, Kuerzel((string)cbSprache.SelectedItem));
            Speichere("Arzt", Bio_Frame.Ini.m_Arzt, tbArzt.Text);
            for (int i = 0; i < 8; i++)
                Speichere("Adresse" + i, Bio_Frame.Ini.m_Adresse[i], tbAdresse[i].Text);
            Speichere("AdrGrafik", Bio_Frame.Ini.m_AdrGrafik, tbAdrGrafik.Text);
            Speichere("LogoFile", Bio_Frame.Ini.m_LogoFile, tbLogoFile.Text);

            ok = true;
            // Setting DialogResult closes the modal dialog.
            DialogResult = DialogResult.OK;
        }

        private void btAdrGrafik_Click(object sender, EventArgs e)
        {
            WaehleBild(tbAdrGrafik);
        }

        private void btLogoFile_Click(object sender, EventArgs e)
        {
            WaehleBild(tbLogoFile);
        }

        private void WaehleBild(TextBox tb)
        {
            using (OpenFileDialog bild = new OpenFileDialog())
            {
                // Two filter pairs: the image extensions first, then all files.
                bild.Filter = "Bitmaps (*.bmp;*.jpg;*.png;*.gif)|*.bmp;*.jpg;*.png;*.gif|*.*|*.*";
                // Opens on the current path; if the dialog is cancelled, the text box keeps its
                // value.
                bild.FileName = tb.Text;
                if (bild.ShowDialog(this) == DialogResult.OK)
                    tb.Text = bild.FileName;
            }
        }


        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Address boxes sit 26 pixels apart from y=72 and take TabIndex 2 to 9, so the controls
        /// after them start at 10.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblSprache = new System.Windows.Forms.Label();
            this.cbSprache = new System.Windows.Forms.ComboBox();
            this.lblArzt = new System.Windows.Forms.Label();
            this.tbArzt = new System.Windows.Forms.TextBox();
            this.lblAdresse = new System.Windows.Forms.Label();
            this.lblAdrGrafik = new System.Windows.Forms.Label();
            this.tbAdrGrafik = new System.Windows.Forms.TextBox();
            this.btAdrGrafik = new System.Windows.Forms.Button();
            this.lblLogoFile = new System.Windows.Forms.Label();
            this.tbLogoFile = new System.Windows.Forms.TextBox();
            this.btLogoFile = new System.Windows.Forms.Button();
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblSprache
            // 
            this.lblSprache.AutoSize = true;
            this.lblSprache.Location = new System.Drawing.Point(12, 15);
            this.lblSprache.Name = "lblSprache";
            this.lblSprache.Text = "Language:";
            // 
            // cbSprache
            // 
            this.cbSprache.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSprache.Location = new System.Drawing.Point(120, 12);
            this.cbSprache.Name = "cbSprache";
            this.cbSprache.Size = new System.Drawing.Size(250, 21);
            this.cbSprache.TabIndex = 0;
            // 
            // lblArzt
            // 
            this.lblArzt.AutoSize = true;
            this.lblArzt.Location = new System.Drawing.Point(12, 45);
            this.lblArzt.Name = "lblArzt";
            this.lblArzt.Text = "Doctor:";
            // 
            // tbArzt
            // 
            this.tbArzt.Location = new System.Drawing.Point(120, 42);
            this.tbArzt.Name = "tbArzt";
            this.tbArzt.Size = new System.Drawing.Size(340, 20);
            this.tbArzt.TabIndex = 1;
            // 
            // lblAdresse
            // 
            this.lblAdresse.AutoSize = true;
            this.lblAdresse.Location = new System.Drawing.Point(12, 75);
            this.lblAdresse.Name = "lblAdresse";
            this.lblAdresse.Text = "Address:";
            // 
            // tbAdresse[0..7]
            // 
            for (int i = 0; i < 8; i++)
            {
                this.tbAdresse[i] = new System.Windows.Forms.TextBox();
                this.tbAdresse[i].Location = new System.Drawing.Point(120, 72 + i * 26);
                this.tbAdresse[i].Name = "tbAdresse" + i;
                this.tbAdresse[i].Size = new System.Drawing.Size(340, 20);
                this.tbAdresse[i].TabIndex = 2 + i;
                this.Controls.Add(this.tbAdresse[i]);
            }
            // 
            // lblAdrGrafik
            // 
            this.lblAdrGrafik.AutoSize = true;
            this.lblAdrGrafik.Location = new System.Drawing.Point(12, 291);
            this.lblAdrGrafik.Name = "lblAdrGrafik";
            this.lblAdrGrafik.Text = "Address graphic:";
            // 
            // tbAdrGrafik
            // 
            this.tbAdrGrafik.Location = new System.Drawing.Point(120, 288);
            this.tbAdrGrafik.Name = "tbAdrGrafik";
            this.tbAdrGrafik.Size = new System.Drawing.Size(340, 20);
            this.tbAdrGrafik.TabIndex = 10;
            // 
            // btAdrGrafik
            // 
            this.btAdrGrafik.Location = new System.Drawing.Point(466, 286);
            this.btAdrGrafik.Name = "btAdrGrafik";
            this.btAdrGrafik.Size = new System.Drawing.Size(75, 23);
            this.btAdrGrafik.TabIndex = 11;
            this.btAdrGrafik.Text = "Browse...";
            this.btAdrGrafik.UseVisualStyleBackColor = true;
            this.btAdrGrafik.Click += new System.EventHandler(this.btAdrGrafik_Click);
            // 
            // lblLogoFile
            // 
            this.lblLogoFile.AutoSize = true;
            this.lblLogoFile.Location = new System.Drawing.Point(12, 321);
            this.lblLogoFile.Name = "lblLogoFile";
            this.lblLogoFile.Text = "Logo file:";
            // 
            // tbLogoFile
            // 
            this.tbLogoFile.Location = new System.Drawing.Point(120, 318);
            this.tbLogoFile.Name = "tbLogoFile";
            this.tbLogoFile.Size = new System.Drawing.Size(340, 20);
            this.tbLogoFile.TabIndex = 12;
            // 
            // btLogoFile
            // 
            this.btLogoFile.Location = new System.Drawing.Point(466, 316);
            this.btLogoFile.Name = "btLogoFile";
            this.btLogoFile.Size = new System.Drawing.Size(75, 23);
            this.btLogoFile.TabIndex = 13;
            this.btLogoFile.Text = "Browse...";
            this.btLogoFile.UseVisualStyleBackColor = true;
            this.btLogoFile.Click += new System.EventHandler(this.btLogoFile_Click);
            // 
            // btOK
            // 
            this.btOK.Location = new System.Drawing.Point(385, 356);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(75, 23);
            this.btOK.TabIndex = 14;
            this.btOK.Text = "OK";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(466, 356);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 15;
            this.btCancel.Text = "Cancel";
            this.btCancel.UseVisualStyleBackColor = true;
            // 
            // Customize
            // 
            this.AcceptButton = this.btOK;
            this.CancelButton = this.btCancel;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(553, 391);
            this.Controls.Add(this.lblSprache);
            this.Controls.Add(this.cbSprache);
            this.Controls.Add(this.lblArzt);
            this.Controls.Add(this.tbArzt);
            this.Controls.Add(this.lblAdresse);
            this.Controls.Add(this.lblAdrGrafik);
            this.Controls.Add(this.tbAdrGrafik);
            this.Controls.Add(this.btAdrGrafik);
            this.Controls.Add(this.lblLogoFile);
            this.Controls.Add(this.tbLogoFile);
            this.Controls.Add(this.btLogoFile);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.btCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Customize";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Customize";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblSprache;
        private System.Windows.Forms.ComboBox cbSprache;
        private System.Windows.Forms.Label lblArzt;
        private System.Windows.Forms.TextBox tbArzt;
        private System.Windows.Forms.Label lblAdresse;
        private System.Windows.Forms.Label lblAdrGrafik;
        private System.Windows.Forms.TextBox tbAdrGrafik;
        private System.Windows.Forms.Button btAdrGrafik;
        private System.Windows.Forms.Label lblLogoFile;
        private System.Windows.Forms.TextBox tbLogoFile;
        private System.Windows.Forms.Button btLogoFile;
        private System.Windows.Forms.Button btOK;
        private System.Windows.Forms.Button btCancel;
    }
}
