/*
 * Runs the uninstall form from start to end against a fake install in a temporary folder: dummy
 * exe files, two link files and an uninstall key under HKLM that points to them. A Dalnerel run
 * first switches on the test version, so the uninstaller asks whether to delete the settings too.
 * Dialoge answers Yes and records the texts it was shown. Parallel test runs are off for the
 * assembly because tests share the registry keys and the static Bio_Frame.Ini.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using TalmeLin;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dalnerel.Tests
{
    public class TalmeLinTests
    {
        const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{288F6CC2-AB54-9F8A-32EC-FF8E0EE00A7D}";

        /// <summary>
        /// Reads a private instance field by reflection. A wrong name makes GetField return null,
        /// and the call then throws a NullReferenceException.
        /// </summary>
        static T Feld<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        [Fact]
        public void Uninstall_entfernt_Ordner_Links_und_Registry()
        {
            string root = Path.Combine(Path.GetTempPath(), "talmelin-" + Guid.NewGuid().ToString("N"));
            string install = Path.Combine(root, "Dalnerel");
            Directory.CreateDirectory(install);
            File.WriteAllText(Path.Combine(install, "TalmeLin.exe"), "x");
            File.WriteAllText(Path.Combine(install, "Dalnerel.exe"), "x");
            string desktop = Path.Combine(root, "Dalnerel.lnk");
            string start = Path.Combine(root, "Dalnerel Start.lnk");
            File.WriteAllText(desktop, "x");
            File.WriteAllText(start, "x");
            // Writing under LocalMachine needs administrator rights, so this test must run
            // elevated.
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(UninstallKey))
            {
                k.SetValue("InstallLocation", install);
                k.SetValue("DesktopLink", desktop);
                k.SetValue("StartLink", start);
            }
            // die Einstellungen eines Dalnerel-Laufs, als Testversion
            Bio_Frame frame = Programm.Starten();
            Programm.Klick(frame, "mnuActivateTestversion_Click");
            Programm.Beenden(frame);

            var form = new Dalnerel_Unistall_Form();
            form.Show();
            // DoEvents lets the form finish showing before the button is clicked.
            Application.DoEvents();
            // die Testversion fragt, ob ihre Einstellungen auch gelöscht werden sollen
            using (Dialoge d = new Dialoge { Antwort = DialogResult.Yes })
            {
                // PerformClick runs the uninstall inside the using block, so Dialoge still catches
                // the question.
                Feld<Button>(form, "UninstallButton").PerformClick();
                Assert.Contains(d.Texte, t => t.StartsWith("Testversion!"));
            }
            Application.DoEvents();

            Assert.False(Directory.Exists(install));
            Assert.False(File.Exists(desktop));
            Assert.False(File.Exists(start));
            Assert.Null(Registry.LocalMachine.OpenSubKey(UninstallKey));
            Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\" + Bio_Frame.Ini.RegSubkey));
            // wie ein neuer Start von Dalnerel: der Schlüssel der Einstellungen wird neu angelegt
            Bio_Frame.Ini.rkDalnerel = Registry.CurrentUser.CreateSubKey(@"Software\" + Bio_Frame.Ini.RegSubkey + @"\Dalnerel");
            Assert.Equal("Finish", Feld<Button>(form, "UninstallButton").Text);
            Assert.Equal("Dalnerel Image Software successfully uninstalled", Feld<Label>(form, "UninstallText2").Text);
            Assert.False(Feld<Button>(form, "CancelButtom").Visible);
            form.Dispose();
            // The recursive delete clears the temporary root, which now holds nothing the
            // uninstall left behind.
            Directory.Delete(root, true);
        }
    }
}
