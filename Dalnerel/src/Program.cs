using System;
using System.Windows.Forms;

namespace Dalnerel
{
    static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Must run before any form is created, or the controls keep the classic look.
            Application.EnableVisualStyles();
            // Throws InvalidOperationException if called after the first window exists, so it has
            // to come before Run.
            Application.SetCompatibleTextRenderingDefault(false);
            // PDFsharp findet unter Linux keine Schriften von selbst.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                PdfSharp.Fonts.GlobalFontSettings.FallbackFontResolver = new PdfSharp.Snippets.Font.FailsafeFontResolver();
            // Blocks while running the message loop until this window closes, so the font fallback
            // has to be set beforehand.
            Application.Run(new Bio_Frame());
        }
    }

    // Color structure
    public struct BISColor
    {
        /// <summary>
        /// Being a struct, each assignment or pass copies all fields, so edits to a copy leave the
        /// original unchanged.
        /// </summary>
        public System.Drawing.Color cc;
        public int middle;
        public int low;
        public int high;
        public int chrom;
        public double q;
        public int highlowdominant;
        public int colordominant;
    }

    // Scanner description structure
    public struct ScannerDescription
    {
        public String Manufacturer;
        public String Type;
        public String FaultColor1;
        public System.Drawing.Color Newcolor1;
        public String FaultColor2;
        public System.Drawing.Color Newcolor2;
        public Double OCRCorrection;
    }

    // Scores structure
    public struct Score
    {
        public double value;
        public double sa;
    }
}
