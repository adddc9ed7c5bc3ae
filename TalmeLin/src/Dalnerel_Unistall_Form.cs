/*
 * Removes the installed program when the Uninstall button is clicked. On load it reads the install
 * folder and both shortcut paths from the machine-wide uninstall entry; if it is running from
 * inside that folder, it starts a copy of itself elsewhere and quits. The click handler then
 * deletes the program files, the shortcuts, the uninstall entry and the per-user settings keys in
 * four separate try blocks, so a failed step does not stop the later ones. rkUninstall and rkUUID
 * are opened in Load and reused by the click handler, so Load must have finished first.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace TalmeLin
{

    /// <summary>
    /// Uninstall window. Fehlercode collects step markers; empty means every step finished, and any
    /// leftover markers are shown to the user.
    /// </summary>
    public class Dalnerel_Unistall_Form : Form
    {

        /// <summary>
        /// The three path fields come from registry values of the product key; a missing value
        /// leaves the field null.
        /// </summary>
        private string UUID = string.Empty;
        private string InstallLocation = string.Empty;
        private string DesktopLink = string.Empty;
        private string StartLink = string.Empty;
        private string Fehlercode = string.Empty;
        /// <summary>
        /// rkUninstall is the writable Uninstall key, rkUUID the read-only product key below it,
        /// and rkDalnerel the per-user settings key.
        /// </summary>
        RegistryKey rkUninstall;
        RegistryKey rkDalnerel;
        RegistryKey rkUUID;



        public Dalnerel_Unistall_Form()
        {
            InitializeComponent();

        }

        private void Dalnerel_Unistall_Form_Load(object sender, EventArgs e)
        {

            //Software\Microsoft\Windows\CurrentVersion\Uninstall\{288F6CC2-AB54-9F8A-32EC-FF8E0EE00A7D}

            UUID = "{288F6CC2-AB54-9F8A-32EC-FF8E0EE00A7D}";
            rkUninstall = Registry.LocalMachine;
            rkUninstall = rkUninstall.OpenSubKey("SOFTWARE");
            rkUninstall = rkUninstall.OpenSubKey("Microsoft");
            rkUninstall = rkUninstall.OpenSubKey("Windows");
            rkUninstall = rkUninstall.OpenSubKey("CurrentVersion");
            // Only this last level is opened writable, which the DeleteSubKeyTree call on it in
            // the click handler needs; the product key below is only read, so it is opened
            // read-only.
            rkUninstall = rkUninstall.OpenSubKey("Uninstall", true);
            rkUUID = rkUninstall.OpenSubKey(UUID);

   



            // If the uninstall entry is missing, rkUUID is null, the read throws, and the program
            // quits here.
            try
            {
                Fehlercode += "1";
                InstallLocation = (string)rkUUID.GetValue("InstallLocation");
                DesktopLink = (string)rkUUID.GetValue("DesktopLink");
                StartLink = (string)rkUUID.GetValue("StartLink");
                Fehlercode = string.Empty;
            }
            catch
            {
                MessageBox.Show("Failed to start uninstallation");
                this.Close();
                Application.Exit();
                return;
            }

            // Running from the install folder keeps the executable locked, so a copy is started
            // from local app data instead.
            if (Application.StartupPath == InstallLocation)
            {
                string largecopyplace = Application.UserAppDataPath;
                string smallcopyplace = Application.LocalUserAppDataPath;
                string path = Application.ExecutablePath;
                // Takes everything after the last backslash, so the copy keeps the executable's
                // own file name.
                string name = path.Substring(path.LastIndexOf(@"\") + 1);

                string pathdest = smallcopyplace + @"\" + name;
                // File.Copy without overwrite throws if the file exists, so any earlier copy is
                // removed first.
                File.Delete(pathdest);
                File.Copy(path, pathdest);

                Process m_Proc = new Process();
                m_Proc.StartInfo.FileName = pathdest;
                // The copy runs Load again, but from local app data its StartupPath differs from
                // InstallLocation, so it stays open and shows the window.
                m_Proc.Start();

                // This instance closes at once so its executable in the install folder is no
                // longer in use.
                this.Close();
                Application.Exit();

            }
        }





        /// <summary>
        /// Leaves without changing anything; the window has no control box, so this button and the
        /// Uninstall button are the only ways out.
        /// </summary>
        private void CancelButtom_Click(object sender, EventArgs e)
        {
            this.Close();
            Application.Exit();
        }



        private void UninstallButton_Click(object sender, EventArgs e)
        {


            // After success UninstallText3 is hidden and this button reads "Finish", so a second
            // click only exits.
            if (!UninstallText3.Visible)
            {
                this.Close();
                Application.Exit();
                return;
            }



            // Re-read the paths; a failure leaves "1" in Fehlercode.
            try
            {
                // Unlike in Load, a failure here does not stop the handler; the remaining steps
                // then use the paths read during Load.
                Fehlercode += "1";
                InstallLocation = (string)rkUUID.GetValue("InstallLocation");
                DesktopLink = (string)rkUUID.GetValue("DesktopLink");
                StartLink = (string)rkUUID.GetValue("StartLink");
                Fehlercode = string.Empty;
            }
            catch
            {
            }


            // Each block saves the code, appends a marker per step and restores it on success. A
            // failure keeps the marker of the step reached, e.g. "2a" when the folder delete
            // fails.
            try
            {
                string fehlercode1 = Fehlercode;
                Fehlercode += "2";
                File.Delete(InstallLocation + @"\" + "TalmeLin.exe");
                Fehlercode += "a";
                // The recursive delete removes everything left in the install folder, including
                // subfolders.
                Directory.Delete(InstallLocation, true);
                Fehlercode += "3";
                // File.Delete does not throw for a file that is already gone, but a null path from
                // a missing registry value makes it throw, so that step's marker remains.
                File.Delete(DesktopLink);
                Fehlercode += "4";
                File.Delete(StartLink);
                Fehlercode = fehlercode1;
            }
            catch
            {

            }

            try
            {
                string fehlercode2 = Fehlercode;
                Fehlercode += "5";
                // Removes the product entry with all its subkeys; a failure leaves "5" after any
                // earlier markers, e.g. "15" after a failed re-read.
                rkUninstall.DeleteSubKeyTree(UUID);
                Fehlercode = fehlercode2;
            }
            catch
            {
            }
            
            try
            {
                string fehlercode3 = Fehlercode;
                RegistryKey Software = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true);
                // CreateSubKey opens the key, or creates it if absent.
                RegistryKey Dalnerel = Software.CreateSubKey(@"Dalnerel Image Software Version 4");
                Fehlercode += "6";
                rkDalnerel = Dalnerel.CreateSubKey(@"Dalnerel");
                Fehlercode += "7";
                // Trial installs ("ja") keep their settings unless the user agrees to delete them.
                bool testversion = (string)rkDalnerel.GetValue("Testversion") == "ja";


                if (testversion && MessageBox.Show("Sollen die Registry Einträge auch gelöscht werden?", "Testversion!", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    testversion = false;
                }                                                                            

                // A trial install whose user answers No skips the deletion, and the keys opened or
                // created above stay in place.
                if (!testversion)
                {

                    // Every value of the inner key is deleted before the key itself is removed.
                    foreach (string valuename in rkDalnerel.GetValueNames())
                    {
                        rkDalnerel.DeleteValue(valuename);
                    }
                    // Marker 8 stays if either key deletion fails, e.g. when the outer key holds
                    // subkeys other than Dalnerel.
                    Fehlercode += "8";

                    // DeleteSubKey rejects keys with subkeys, so the inner key goes first.
                    Dalnerel.DeleteSubKey("Dalnerel");
                    Software.DeleteSubKey(@"Dalnerel Image Software Version 4");

                }

                // Restoring the value saved at the start of the block clears only this block's
                // markers.
                Fehlercode = fehlercode3;
            }

            catch
            {

            }

            // Any marker left by the four blocks, e.g. "1" or "2a", ends the program with that
            // code shown instead of the finish screen.
            if (!string.IsNullOrEmpty(Fehlercode))
            {
                MessageBox.Show("Uninstall failed (partially?): Error " + Fehlercode);
                this.Close();
                Application.Exit();
                return;
            }



            // Switch the window to its finished state.
            UninstallText4.Visible = false;
            UninstallText3.Visible = false;
            UninstallText1.Visible = false;
            UninstallText2.Text = "Dalnerel Image Software successfully uninstalled";
            CancelButtom.Visible = false;
            UninstallButton.Text = "Finish";
        }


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
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor bearbeitet werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Dalnerel_Unistall_Form));
            this.UninstallButton = new System.Windows.Forms.Button();
            this.UninstallText1 = new System.Windows.Forms.Label();
            this.UninstallText2 = new System.Windows.Forms.Label();
            this.CancelButtom = new System.Windows.Forms.Button();
            this.UninstallText3 = new System.Windows.Forms.Label();
            this.UninstallText4 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // UninstallButton
            // 
            this.UninstallButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this.UninstallButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.UninstallButton.Location = new System.Drawing.Point(411, 451);
            this.UninstallButton.Name = "UninstallButton";
            this.UninstallButton.Size = new System.Drawing.Size(151, 40);
            this.UninstallButton.TabIndex = 0;
            this.UninstallButton.Text = "Uninstall";
            this.UninstallButton.UseVisualStyleBackColor = false;
            this.UninstallButton.Click += new System.EventHandler(this.UninstallButton_Click);
            // 
            // UninstallText1
            // 
            this.UninstallText1.AutoSize = true;
            this.UninstallText1.BackColor = System.Drawing.Color.Transparent;
            this.UninstallText1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.UninstallText1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            this.UninstallText1.Location = new System.Drawing.Point(25, 46);
            this.UninstallText1.Name = "UninstallText1";
            this.UninstallText1.Size = new System.Drawing.Size(258, 20);
            this.UninstallText1.TabIndex = 1;
            this.UninstallText1.Text = "This programm removes (uninstalls)";
            // 
            // UninstallText2
            // 
            this.UninstallText2.AutoSize = true;
            this.UninstallText2.BackColor = System.Drawing.Color.Transparent;
            this.UninstallText2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.UninstallText2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            this.UninstallText2.Location = new System.Drawing.Point(145, 87);
            this.UninstallText2.Name = "UninstallText2";
            this.UninstallText2.Size = new System.Drawing.Size(295, 20);
            this.UninstallText2.TabIndex = 2;
            this.UninstallText2.Text = "Dalnerel Image Software Version 6";
            // 
            // CancelButtom
            // 
            this.CancelButtom.BackColor = System.Drawing.Color.Red;
            this.CancelButtom.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CancelButtom.Location = new System.Drawing.Point(655, 451);
            this.CancelButtom.Name = "CancelButtom";
            this.CancelButtom.Size = new System.Drawing.Size(93, 40);
            this.CancelButtom.TabIndex = 4;
            this.CancelButtom.Text = "Cancel";
            this.CancelButtom.UseVisualStyleBackColor = false;
            this.CancelButtom.Click += new System.EventHandler(this.CancelButtom_Click);
            // 
            // UninstallText3
            // 
            this.UninstallText3.AutoSize = true;
            this.UninstallText3.BackColor = System.Drawing.Color.Transparent;
            this.UninstallText3.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.UninstallText3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            this.UninstallText3.Location = new System.Drawing.Point(25, 148);
            this.UninstallText3.Name = "UninstallText3";
            this.UninstallText3.Size = new System.Drawing.Size(304, 100);
            this.UninstallText3.TabIndex = 5;
            this.UninstallText3.Text = "from your computer.\r\n\r\nYour data will rest on your computer, but\r\ncustomization a" +
    "nd registration information\r\nwill be lost. ";
            // 
            // UninstallText4
            // 
            this.UninstallText4.AutoSize = true;
            this.UninstallText4.BackColor = System.Drawing.Color.Transparent;
            this.UninstallText4.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.UninstallText4.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            this.UninstallText4.Location = new System.Drawing.Point(25, 302);
            this.UninstallText4.Name = "UninstallText4";
            this.UninstallText4.Size = new System.Drawing.Size(646, 40);
            this.UninstallText4.TabIndex = 6;
            this.UninstallText4.Text = "Press \"Uninstall\" to continiue uninstallation,\r\npress \"Cancel\" to quit this prog" +
    "ram and leave Dalnerel Image Software on your computer. ";
            // 
            // Dalnerel_Unistall_Form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.ClientSize = new System.Drawing.Size(825, 536);
            this.ControlBox = false;
            this.Controls.Add(this.UninstallText4);
            this.Controls.Add(this.UninstallText3);
            this.Controls.Add(this.CancelButtom);
            this.Controls.Add(this.UninstallText2);
            this.Controls.Add(this.UninstallText1);
            this.Controls.Add(this.UninstallButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Dalnerel_Unistall_Form";
            this.ShowInTaskbar = false;
            this.Text = "TalmeLin";
            this.Load += new System.EventHandler(this.Dalnerel_Unistall_Form_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button UninstallButton;
        private System.Windows.Forms.Label UninstallText1;
        private System.Windows.Forms.Label UninstallText2;
        private System.Windows.Forms.Button CancelButtom;
        private System.Windows.Forms.Label UninstallText3;
        private System.Windows.Forms.Label UninstallText4;
    }
}
