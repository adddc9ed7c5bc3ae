using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Dalnerel.Tests
{
    /// <summary>
    /// Starts Bio_Frame as Program.Main does. The shipped settings file (and the logo placeholder) are
    /// copied into a fresh program folder, so each start writes its data into a folder of its own.
    /// </summary>
    static class Programm
    {
        public static string Ordner;

        public static Bio_Frame Starten(params string[] einstellungen)
        {
            Ordner = Path.Combine(Path.GetTempPath(), "dalnerel-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Ordner);
            foreach (string datei in new[] { "Dalnerel.ini", "Logo.bmp", "Startgrafik3Vet.bmp" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, datei), Path.Combine(Ordner, datei));
            // geänderte Zeilen der Einstellungsdatei, etwa "Version_Vet=ja"
            string ini = Path.Combine(Ordner, "Dalnerel.ini");
            foreach (string e in einstellungen)
                File.WriteAllText(ini, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(ini), "(?m)^" + e.Split('=')[0] + "=.*$", e));
            Bio_Frame.Data_Set = new Bio_DataSet();
            Bio_Frame frame = new Bio_Frame();
            Bio_Frame.Ini.ProgramRoot = Ordner + Path.DirectorySeparatorChar;
            frame.Show();
            Application.DoEvents();
            return frame;
        }

        public static void Beenden(Bio_Frame frame)
        {
            frame.Hide();
            frame.Dispose();
            Application.DoEvents();
        }

        /// <summary>Calls a private member of an object (a menu handler, a field) by name.</summary>
        public static object Rufe(object o, string name, params object[] args)
        {
            var t = o.GetType();
            var m = t.GetMethod(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static);
            return m.Invoke(o, args);
        }

        public static T Feld<T>(object o, string name)
        {
            var t = o.GetType();
            var f = t.GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static);
            return (T)f.GetValue(o);
        }

        /// <summary>Runs a menu handler as a click on the menu item does.</summary>
        public static void Klick(Bio_Frame frame, string handler)
        {
            Rufe(frame, handler, frame, EventArgs.Empty);
            Application.DoEvents();
        }
    }

    /// <summary>
    /// Answers the modal message boxes and dialogs that a job opens, as a user would, and keeps their
    /// texts: a file dialog with its Open or Save button (after typing Datei into it, if given), any other
    /// dialog with the given DialogResult, else with its OK or first button.
    /// </summary>
    sealed class Dialoge : IDisposable
    {
        readonly Timer timer = new Timer { Interval = 200 };
        public readonly List<string> Texte = new List<string>();
        public DialogResult Antwort = DialogResult.None;
        public string Datei;
        public int Dateidialoge;

        public Dialoge()
        {
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (!f.Modal || !f.Visible) continue;
                    List<Control> alle = Alle(f).ToList();
                    Button waehlen = alle.OfType<Button>().FirstOrDefault(k => k.Text == "Open" || k.Text == "Save");
                    if (waehlen != null)
                    {
                        Dateidialoge++;
                        if (Datei != null)
                            alle.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown && c.GetType() == typeof(ComboBox)).Text = Datei;
                        waehlen.PerformClick();
                        continue;
                    }
                    // Mono's message box draws its text itself and keeps it in a field
                    var feld = f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    Texte.Add(f.Text + ": " + (feld != null ? feld.GetValue(f) + " " : "") + string.Join(" ", alle.Select(c => c.Text)));
                    if (Antwort != DialogResult.None) { f.DialogResult = Antwort; continue; }
                    Button b = alle.OfType<Button>().FirstOrDefault(k => k.Text == "OK") ?? alle.OfType<Button>().FirstOrDefault();
                    if (b != null) b.PerformClick(); else f.Close();
                }
            };
            timer.Start();
        }

        public static IEnumerable<Control> Alle(Control c)
        {
            foreach (Control k in c.Controls)
            {
                yield return k;
                foreach (Control kk in Alle(k)) yield return kk;
            }
        }

        public void Dispose() { timer.Stop(); timer.Dispose(); }
    }
}
