/*
 * Lets the user choose a DAS HostOut XML file, a folder of locally stored blot photos and a "mark
 * as processed" flag for an expert-mode import. The choices live in static fields, so they outlast
 * each dialog instance and become the defaults the next time it opens. The constructor copies the
 * statics into the controls. btOK_Click writes them back only when the HostOut file exists, and
 * Cancel leaves them unchanged. CopyLocalBlotPhotosToApexDir reads imageDirectory later, so it
 * copies nothing until a dialog has been confirmed with a non-empty folder.
 */
using System;
using System.IO;
using System.Windows.Forms;


namespace Dalnerel
{
    /// <summary>
    /// Dialog für den DAS-Import im Expertenmodus: HostOut-Datei und Ordner mit den lokal
    /// abgelegten Blotfotos wählen. Die Auswahl steht nach OK in den statischen Feldern, die der
    /// Aufrufer nach ShowDialog liest.
    /// </summary>
    public class DASExpertDialog : Form
    {
        /// <summary>
        /// Written only by btOK_Click, after it has checked that the file exists.
        /// </summary>
        public static string XOutFilename = String.Empty;
        /// <summary>
        /// Stored trimmed. An empty value turns CopyLocalBlotPhotosToApexDir into a no-op.
        /// </summary>
        public static string imageDirectory = String.Empty;
        /// <summary>
        /// Starts as true, so the checkbox is ticked the first time the dialog opens.
        /// </summary>
        public static bool changeFilename = true;

        public DASExpertDialog()
        {
            // Must run before the three assignments below, because it creates the controls they
            // write to.
            InitializeComponent();

            tbXOutFilename.Text = XOutFilename;
            tbImageDirectory.Text = imageDirectory;
            cbChangeFilename.Checked = changeFilename;
        }

        /// <summary>
        /// Kopiert das Blotfoto, dessen Pfad die HostOut-Datei nennt (ImgBlotPlatePath, Pfad am
        /// APEX-Gerät), aus dem gewählten Bildordner an diesen Pfad, damit der Import es dort
        /// öffnen kann. Ohne Bildordner oder ohne gleichnamiges Foto darin bleibt alles wie es ist.
        /// </summary>
        public static void CopyLocalBlotPhotosToApexDir(string apexFilename)
        {
            if (String.IsNullOrEmpty(apexFilename) || String.IsNullOrEmpty(imageDirectory)) return;

            // Der Pfad stammt vom Gerät und trennt mit '\', daher hier selbst zerlegt.
            int verzeichnisLaenge = apexFilename.LastIndexOfAny(new char[] { '\\', '/' }) + 1;
            // Example: for "C:\Apex\Run1\blot.tif" the last separator sits at index 12, so
            // verzeichnisLaenge is 13 and the name is "blot.tif". With imageDirectory "D:\Fotos"
            // this gives "D:\Fotos\blot.tif". A name without any separator gives -1 + 1 = 0, so
            // the whole string is used as the file name.
            string lokal = Path.Combine(imageDirectory, apexFilename.Substring(verzeichnisLaenge));
            if (!File.Exists(lokal)) return;
            // Compares the two resolved full paths without regard to case, so a file is never
            // copied onto itself.
            if (String.Equals(Path.GetFullPath(lokal), Path.GetFullPath(apexFilename), StringComparison.OrdinalIgnoreCase)) return;

            // Kann nicht kopiert werden, meldet der Import das fehlende Bild selbst.
            try
            {
                // The prefix keeps its trailing separator. A length of 0 means there is no
                // directory part to create.
                if (verzeichnisLaenge > 0) Directory.CreateDirectory(apexFilename.Substring(0, verzeichnisLaenge));
                // The overwrite flag replaces any file already at the device path.
                File.Copy(lokal, apexFilename, true);
            }
            catch (Exception e)
            {
                // Only the exception message and both paths are logged. The method then returns
                // normally, so the caller is never told that the copy failed.
                Bio_Frame.m_MainFrame.debugForm.AddText("Copy " + lokal + " --> " + apexFilename + ": " + e.Message);
            }
        }

        /// <summary>
        /// Opens the file picker in the folder of the current entry if that file exists, otherwise
        /// in the configured import folder. Cancelling keeps the text as it was.
        /// </summary>
        private void btXOutFilename_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog Inputfile = new OpenFileDialog())
            {
                Inputfile.Filter = "DAS-HostOut(*.xml)|*.xml";
                Inputfile.DefaultExt = "xml";
                if (File.Exists(tbXOutFilename.Text))
                    Inputfile.InitialDirectory = Path.GetDirectoryName(tbXOutFilename.Text);
                else
                    Inputfile.InitialDirectory = Bio_Frame.Ini.DAS_Import_Dir;
                if (Inputfile.ShowDialog(this) == DialogResult.OK)
                    tbXOutFilename.Text = Inputfile.FileName;
            }
        }

        /// <summary>
        /// Preselects the typed folder only if it exists. Cancelling keeps the text.
        /// </summary>
        private void btImageDirectory_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog ordner = new FolderBrowserDialog())
            {
                if (Directory.Exists(tbImageDirectory.Text))
                    ordner.SelectedPath = tbImageDirectory.Text;
                if (ordner.ShowDialog(this) == DialogResult.OK)
                    tbImageDirectory.Text = ordner.SelectedPath;
            }
        }

        /// <summary>
        /// btOK has no DialogResult of its own, so only the assignment at the end closes the
        /// dialog. Enter reaches this check too, because btOK is the AcceptButton.
        /// </summary>
        private void btOK_Click(object sender, EventArgs e)
        {
            // Ohne vorhandene HostOut-Datei bleibt der Dialog offen.
            if (!File.Exists(tbXOutFilename.Text))
            {
                tbXOutFilename.Focus();
                return;
            }

            XOutFilename = tbXOutFilename.Text;
            // Trimming turns a whitespace-only entry into an empty string, which disables the
            // photo copy.
            imageDirectory = tbImageDirectory.Text.Trim();
            changeFilename = cbChangeFilename.Checked;
            DialogResult = DialogResult.OK;
        }


        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// btCancel carries DialogResult.Cancel and is the CancelButton, so both Escape and Cancel
        /// close the dialog without touching the static fields.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblXOutFilename = new System.Windows.Forms.Label();
            this.tbXOutFilename = new System.Windows.Forms.TextBox();
            this.btXOutFilename = new System.Windows.Forms.Button();
            this.lblImageDirectory = new System.Windows.Forms.Label();
            this.tbImageDirectory = new System.Windows.Forms.TextBox();
            this.btImageDirectory = new System.Windows.Forms.Button();
            this.cbChangeFilename = new System.Windows.Forms.CheckBox();
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblXOutFilename
            // 
            this.lblXOutFilename.AutoSize = true;
            this.lblXOutFilename.Location = new System.Drawing.Point(12, 15);
            this.lblXOutFilename.Name = "lblXOutFilename";
            this.lblXOutFilename.Text = "HostOut file:";
            // 
            // tbXOutFilename
            // 
            this.tbXOutFilename.Location = new System.Drawing.Point(110, 12);
            this.tbXOutFilename.Name = "tbXOutFilename";
            this.tbXOutFilename.Size = new System.Drawing.Size(380, 20);
            this.tbXOutFilename.TabIndex = 0;
            // 
            // btXOutFilename
            // 
            this.btXOutFilename.Location = new System.Drawing.Point(496, 10);
            this.btXOutFilename.Name = "btXOutFilename";
            this.btXOutFilename.Size = new System.Drawing.Size(75, 23);
            this.btXOutFilename.TabIndex = 1;
            this.btXOutFilename.Text = "Browse...";
            this.btXOutFilename.UseVisualStyleBackColor = true;
            this.btXOutFilename.Click += new System.EventHandler(this.btXOutFilename_Click);
            // 
            // lblImageDirectory
            // 
            this.lblImageDirectory.AutoSize = true;
            this.lblImageDirectory.Location = new System.Drawing.Point(12, 45);
            this.lblImageDirectory.Name = "lblImageDirectory";
            this.lblImageDirectory.Text = "Image folder:";
            // 
            // tbImageDirectory
            // 
            this.tbImageDirectory.Location = new System.Drawing.Point(110, 42);
            this.tbImageDirectory.Name = "tbImageDirectory";
            this.tbImageDirectory.Size = new System.Drawing.Size(380, 20);
            this.tbImageDirectory.TabIndex = 2;
            // 
            // btImageDirectory
            // 
            this.btImageDirectory.Location = new System.Drawing.Point(496, 40);
            this.btImageDirectory.Name = "btImageDirectory";
            this.btImageDirectory.Size = new System.Drawing.Size(75, 23);
            this.btImageDirectory.TabIndex = 3;
            this.btImageDirectory.Text = "Browse...";
            this.btImageDirectory.UseVisualStyleBackColor = true;
            this.btImageDirectory.Click += new System.EventHandler(this.btImageDirectory_Click);
            // 
            // cbChangeFilename
            // 
            this.cbChangeFilename.AutoSize = true;
            this.cbChangeFilename.Location = new System.Drawing.Point(110, 72);
            this.cbChangeFilename.Name = "cbChangeFilename";
            this.cbChangeFilename.TabIndex = 4;
            this.cbChangeFilename.Text = "Mark HostOut file as processed after the import";
            this.cbChangeFilename.UseVisualStyleBackColor = true;
            // 
            // btOK
            // 
            this.btOK.Location = new System.Drawing.Point(415, 105);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(75, 23);
            this.btOK.TabIndex = 5;
            this.btOK.Text = "OK";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // btCancel
            // 
            this.btCancel.Location = new System.Drawing.Point(496, 105);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 6;
            this.btCancel.Text = "Cancel";
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.UseVisualStyleBackColor = true;
            // 
            // DASExpertDialog
            // 
            this.AcceptButton = this.btOK;
            this.CancelButton = this.btCancel;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(583, 140);
            this.Controls.Add(this.lblXOutFilename);
            this.Controls.Add(this.tbXOutFilename);
            this.Controls.Add(this.btXOutFilename);
            this.Controls.Add(this.lblImageDirectory);
            this.Controls.Add(this.tbImageDirectory);
            this.Controls.Add(this.btImageDirectory);
            this.Controls.Add(this.cbChangeFilename);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.btCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DASExpertDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "DAS - Expert";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblXOutFilename;
        private System.Windows.Forms.TextBox tbXOutFilename;
        private System.Windows.Forms.Button btXOutFilename;
        private System.Windows.Forms.Label lblImageDirectory;
        private System.Windows.Forms.TextBox tbImageDirectory;
        private System.Windows.Forms.Button btImageDirectory;
        /// <summary>
        /// Its state is only copied into changeFilename on OK. Nothing in this class acts on that
        /// value.
        /// </summary>
        private System.Windows.Forms.CheckBox cbChangeFilename;
        private System.Windows.Forms.Button btOK;
        private System.Windows.Forms.Button btCancel;
    }
}
