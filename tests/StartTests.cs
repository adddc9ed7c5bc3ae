/*
 * Starts the whole program through Programm.Starten and checks that Bio_Frame_Load filled the menu
 * from the settings file and created the Datenbanken folder. The finally always ends the frame, so
 * later tests start clean.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Dalnerel.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_laedt_die_Einstellungen_in_Menues_und_Formular()
        {
            Bio_Frame frame = Programm.Starten();
            try
            {
                // the texts come from the shipped settings file, read in Bio_Frame_Load
                Assert.Equal("&File", Programm.Feld<ToolStripMenuItem>(frame, "Menu_Datei").Text);
                Assert.True(Directory.Exists(Bio_Frame.Ini.FileRoot + "Datenbanken"));
            }
            finally { Programm.Beenden(frame); }
        }
    }
}
