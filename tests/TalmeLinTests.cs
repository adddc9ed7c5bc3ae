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
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(UninstallKey))
            {
                k.SetValue("InstallLocation", install);
                k.SetValue("DesktopLink", desktop);
                k.SetValue("StartLink", start);
            }
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(@"Software\Dalnerel Image Software Version 3\Dalnerel"))
                k.SetValue("Window_Left", "10");

            var form = new Dalnerel_Unistall_Form();
            form.Show();
            Application.DoEvents();
            Feld<Button>(form, "UninstallButton").PerformClick();
            Application.DoEvents();

            Assert.False(Directory.Exists(install));
            Assert.False(File.Exists(desktop));
            Assert.False(File.Exists(start));
            Assert.Null(Registry.LocalMachine.OpenSubKey(UninstallKey));
            Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\Dalnerel Image Software Version 3\Dalnerel"));
            Assert.Equal("Finish", Feld<Button>(form, "UninstallButton").Text);
            Assert.Equal("Dalnerel Image Software successfully uninstalled", Feld<Label>(form, "UninstallText2").Text);
            Assert.False(Feld<Button>(form, "CancelButtom").Visible);
            form.Dispose();
            Directory.Delete(root, true);
        }
    }
}
