/*
 * Sets up visual styles and text rendering, then runs Dalnerel_Unistall_Form as the main window
 * until it closes.
 */
using System;
using System.Windows.Forms;

namespace TalmeLin
{
    static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // This must run before any window is created, so it stays ahead of Application.Run.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Dalnerel_Unistall_Form());
        }
    }
}
