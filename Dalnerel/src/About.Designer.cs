namespace Dalnerel
{
    partial class About
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(About));
            this.Label_Version = new System.Windows.Forms.Label();
            this.Label_Adresse = new System.Windows.Forms.Label();
            this.Label_Link = new System.Windows.Forms.LinkLabel();
            this.btClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // Label_Version
            // 
            this.Label_Version.Location = new System.Drawing.Point(44, 36);
            this.Label_Version.Name = "Label_Version";
            this.Label_Version.Size = new System.Drawing.Size(240, 23);
            this.Label_Version.TabIndex = 0;
            this.Label_Version.Text = "Dalnerel Image Software Version ";
            // 
            // Label_Adresse
            // 
            this.Label_Adresse.AutoSize = true;
            this.Label_Adresse.Location = new System.Drawing.Point(44, 59);
            this.Label_Adresse.Name = "Label_Adresse";
            this.Label_Adresse.Size = new System.Drawing.Size(286, 104);
            this.Label_Adresse.TabIndex = 1;
            this.Label_Adresse.Text = "(c)\r\nDalnerel Gmbh\r\nGes. f. Beispielverfahren mbH\r\nMuster" +
    "straße 1\r\nD-00000 Beispielstadt\r\n\r\nTel. (+49) 000 0000 000\r\nEmail: office@company.example";
            // 
            // Label_Link
            // 
            this.Label_Link.AutoSize = true;
            this.Label_Link.LinkVisited = true;
            this.Label_Link.Location = new System.Drawing.Point(44, 202);
            this.Label_Link.Name = "Label_Link";
            this.Label_Link.Size = new System.Drawing.Size(93, 13);
            this.Label_Link.TabIndex = 2;
            this.Label_Link.TabStop = true;
            this.Label_Link.Text = "www.company.example";
            this.Label_Link.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.Label_Link_LinkClicked);
            // 
            // btClose
            // 
            this.btClose.Location = new System.Drawing.Point(370, 227);
            this.btClose.Name = "btClose";
            this.btClose.Size = new System.Drawing.Size(75, 23);
            this.btClose.TabIndex = 3;
            this.btClose.Text = "Close";
            this.btClose.UseVisualStyleBackColor = true;
            this.btClose.Click += new System.EventHandler(this.btClose_Click);
            // 
            // About
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(457, 262);
            this.Controls.Add(this.btClose);
            this.Controls.Add(this.Label_Link);
            this.Controls.Add(this.Label_Adresse);
            this.Controls.Add(this.Label_Version);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "About";
            this.Text = "About";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label Label_Version;
        private System.Windows.Forms.Label Label_Adresse;
        private System.Windows.Forms.LinkLabel Label_Link;
        private System.Windows.Forms.Button btClose;
    }
}
