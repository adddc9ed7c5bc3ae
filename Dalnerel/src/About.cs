/*
 * Shows the about dialog, appending a fixed version number to the label after designer setup and
 * recording on Close whether Alt was held.
 */
using System;
using System.Windows.Forms;


namespace Dalnerel
{
    public partial class About : Form
    {

        public bool closedWithAlt = false;

        public About()
        {

            InitializeComponent();

            Label_Version.Text = Label_Version.Text + "6.03.03";    
       
        }


        private void Label_Link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.company.example");
        }


        private void btClose_Click(object sender, EventArgs e)
        {
            // Only Alt alone sets the flag; Alt combined with Ctrl or Shift fails the equality and
            // clears it.
            if (ModifierKeys == Keys.Alt)
                closedWithAlt = true;
            else
                closedWithAlt = false;


            Close();                      
        }

    }
}
