/*
 * Holds static state shared by every Bio_Frame instance: a stopwatch for scan timing, column
 * headers, the Ini and dataset objects, a raw-save flag preset to false, and a camera callback
 * signature.
 */
using System;
using System.Windows.Forms; // UserControl
using System.IO;            // File
using System.Media;
using System.Threading;     //Thread 
using System.Xml;           // XMLText

namespace Dalnerel
{
//    public class Bio_Frame
//--------------------------
    public partial class Bio_Frame : Form
    {
        //Zeitmanagement der Probenbearbeitung (Kontrolle)
        static StoppUhr ScanZeitUhr = new StoppUhr();
        /// <summary>
        /// The array only reserves eleven slots, all null, so each header must be created before it
        /// is used.
        /// </summary>
        static ColumnHeader[] Spaltenkopf = new ColumnHeader[11];

        public static Bio_Ini Ini = new Bio_Ini();
        public static Bio_DataSet Data_Set = new Bio_DataSet();
        private static bool bSaveRaw = false;


        public delegate int KameraCallback(IntPtr pBuf, int lBufferSize, int pCBContext);
    }
}
