using System;
using System.Windows.Forms;


namespace Dalnerel
{
    /// <summary>
    /// Nicht-modales Protokollfenster. Schließen gibt das Fenster frei; die Aufrufer legen dann
    /// beim nächsten Anzeigen ein neues an. Texte an ein geschlossenes Fenster werden verworfen.
    /// </summary>
    public partial class DebugInformation : Form
    {
        public DebugInformation()
        {
            InitializeComponent();
        }

        public void AddText(string text)
        {
            if (IsDisposed) return;
            rtbDebugInformation.AppendText(text + Environment.NewLine);
        }

        public void ClearText()
        {
            if (IsDisposed) return;
            rtbDebugInformation.Clear();
        }

        private void btClose_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
