/*
 * Saves the data set's records either to a tab-separated Unicode .bio file or, chosen by the file
 * extension, to XML. It also adds, deletes, closes and sorts the in-memory chip list. Every method
 * shares the record list ChipArray, the count m_TotalRecords and a one-based cursor m_CurRecNr
 * with its zero-based twin m_CurRecIndex, which walking code moves and must restore. Write_to_File
 * can first ask for a file name, then copies temporary bitmaps into dated folders, can tag origins
 * as system checks, and finally writes one line per record, built field by field in m_Zeile.
 * Records deleted from the middle are parked past m_TotalRecords instead of being removed, and
 * AddNewRecord reuses such entries. Each sort is a selection sort over the first m_TotalRecords
 * entries that sets m_modified only when it swaps.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;

#pragma warning disable CS0436
using static Dalnerel.Bio_Frame;
using DataFormats = System.Windows.Forms.DataFormats;
using DragDropEffects = System.Windows.Forms.DragDropEffects;
using DragEventArgs = System.Windows.Forms.DragEventArgs;

namespace Dalnerel
{
    // DataSet für das Hauptfenster der Applikation
    // für jeden Datensatz wird in diesem Dataset kein separater Datensatz angelegt,
    // sondern es werden wenn notwendig jeweils die Zeiger auf die einzelnen Records umgesetzt.
    public partial class Bio_DataSet
    {
        // Schreiben aller Records in das File mit dem Filename
        public DialogResult Write_to_File(bool select_new, bool saveAsSystemcheck)
        {
            // RetVal keeps Cancel unless the dialog runs; both save paths return their own result,
            // so without a dialog this value is never returned.
            DialogResult RetVal = DialogResult.Cancel;
            string Verzeichnis;
            int lastdot;
            String endung;

            // With select_new false the current m_CurrentFilename is reused unchanged, which
            // CloseDataSet relies on for data sets that already have a real name.
            if (select_new == true)
            {
                SaveFileDialog dlg = new SaveFileDialog();
                // The format of the last save is listed first, so the dialog's default filter
                // proposes the same extension again; the save paths below update
                // Ini.m_DefaultExtension.
                if (Ini.m_DefaultExtension == "xml")
                    dlg.Filter = "Dalnerel-XML-files|*.xml|Dalnerel-Files(*.bio)|*.bio";
                else
                {
                    dlg.Filter = "Dalnerel-files(*.bio)|*.bio|Dalnerel-XML-Files|*.xml";
                }
                // Only the part after the last backslash is offered as the name; a name without a
                // backslash gives LastIndexOf -1, so Substring(0) offers the whole string.
                dlg.FileName = (m_CurrentFilename.Substring(m_CurrentFilename.LastIndexOf("\\") + 1));
                dlg.InitialDirectory = (Ini.FileRoot + "Datenbanken");
                // The folder is created beforehand so the dialog can open in it on a first run;
                // CreateDirectory does nothing when the folder exists.
                Directory.CreateDirectory(dlg.InitialDirectory);
                RetVal = dlg.ShowDialog();

                if (RetVal != DialogResult.OK)
                    return RetVal;

                // The chosen path becomes the data set's file name before anything is written, so
                // it stays even if writing later fails.
                m_CurrentFilename = (dlg.FileName);
            }

            // Reset to First Record

            save_CurRecNr = m_CurRecNr;

            // The bitmap pass walks the records with the shared cursor fields, which is why the
            // current record number is saved just above and put back after the loop.
            if (Ini.m_StoreBitmaps == true)
            {
                GetFirstRecord();
                while (m_CurRecIndex < m_TotalRecords)
                {
                    m_aktChip = (Bio_Chip)ChipArray[m_CurRecIndex];
                    DateTime ZeitStempel = m_aktChip.ZeitStempel;

                    // Only records with a real timestamp qualify, because folder and file names
                    // are built from it; a bitmap path containing "tmp" anywhere (case-sensitive)
                    // marks an image not yet copied into the Bitmaps store.
                    if (ZeitStempel != DateTime.MinValue && !String.IsNullOrEmpty(m_aktChip.BitmapFilename)&&m_aktChip.BitmapFilename.Contains("tmp"))
                    {
                        // Directory der Daten muss ausgelesen werden

                        string bitmapOrdner = String.Format("{0:D2}_{1:D2}_{2:D4}", ZeitStempel.Day, ZeitStempel.Month, ZeitStempel.Year);
                        // Day and month are padded to two digits and the year to four, so day 5 of
                        // month 3 gives a folder starting 05_03_ followed by the year, placed
                        // under FileRoot\Bitmaps.
                        bitmapOrdner = Ini.FileRoot + "Bitmaps\\" + bitmapOrdner;

                        Directory.CreateDirectory(bitmapOrdner);

                        // Hour, minute, second and the record's LfdNr are padded to at least two
                        // digits: 14:07:09 with LfdNr 3 gives 14_07_09_03, and .bmp is appended
                        // below, so records of the same second get different names.
                        string bitmapDatei = String.Format("{0:D2}_{1:D2}_{2:D2}_{3:D2}", ZeitStempel.Hour, ZeitStempel.Minute, ZeitStempel.Second, m_aktChip.LfdNr);

                        bitmapDatei = bitmapOrdner + "\\" + bitmapDatei + ".bmp";

                        // The image is copied, so the temporary file stays where it was.
                        File.Copy(m_aktChip.BitmapFilename, bitmapDatei);
  
                        // The record now points at the copy, so a later save skips it as long as
                        // the new path contains no "tmp".
                        m_aktChip.SetBitmapFilename(bitmapDatei);
                    }

                    // m_CurRecIndex always follows as m_CurRecNr - 1; the loop ends once the index
                    // reaches m_TotalRecords.
                    m_CurRecNr++;
                    m_CurRecIndex = m_CurRecNr - 1;
                }
            }

            // With m_StoreBitmaps off the cursor was never moved, so these lines just write back
            // the same values.
            m_CurRecNr = save_CurRecNr;
            m_CurRecIndex = m_CurRecNr - 1;


            // The tag changes the records in memory, not only the file, so it stays on them
            // afterwards: an empty Herkunft becomes "Systemcheck" and "Lab 2" becomes "Lab 2
            // (Systemcheck)".
            if (saveAsSystemcheck == true)
            {
                // foreach walks the whole list, including entries past m_TotalRecords that
                // DeleteCurrentRecord has parked there.
                foreach (Bio_Chip Chip in ChipArray)
                {
                    string herkunft = Chip.Herkunft;
                    if (herkunft == String.Empty)
                        herkunft = "Systemcheck";
                    else
                        herkunft += " (Systemcheck)";

                    Chip.SetHerkunft(herkunft);
                }
            }


            // The folder ends at the last backslash, or at the last slash of a name from the file
            // dialog under Mono.
            Verzeichnis = m_CurrentFilename.Substring(0, m_CurrentFilename.LastIndexOfAny(new char[] { '\\', '/' }));
            // The target folder must exist before the StreamWriter or the XML export can create
            // the file in it.
            Directory.CreateDirectory(Verzeichnis);

            // Get extension of filename
            lastdot = m_CurrentFilename.LastIndexOf('.');
            // With no dot, LastIndexOf returns -1 and the whole name becomes the extension, so
            // such a name is saved in the .bio format.
            endung = m_CurrentFilename.Substring(lastdot + 1);

            // ToLower makes the check ignore case, so .XML also selects the XML export.
            if (endung.ToLower() == "xml")
            {
                // The format is stored through rkDalnerel only when it changes, so the next save
                // dialog lists it first.
                if (Ini.m_DefaultExtension != "xml")
                {
                    Ini.m_DefaultExtension = "xml";
                    rkDalnerel.SetValue("DefaultExtension", Ini.m_DefaultExtension);
                }
                try
                {
                    // Export errors are shown to the user instead of being thrown on; the Abort
                    // result tells callers such as CloseDataSet to keep the data set open.
                    Datei_Export_XML(m_CurrentFilename);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error Writing File: " + ex.Message, "Abort Writing", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return DialogResult.Abort;
                }

                // As on the .bio path, a successful save leaves the cursor on the first record and
                // clears m_modified.
                GetFirstRecord();

                m_modified = false;
                return DialogResult.OK; ;
            }
            else
            {
                // Any extension other than xml counts as the .bio format, so "bio" becomes the
                // stored default.
                if (Ini.m_DefaultExtension == "xml")
                {
                    Ini.m_DefaultExtension = "bio";
                    rkDalnerel.SetValue("DefaultExtension", Ini.m_DefaultExtension);
                }

                // The file is overwritten, not appended to, and written as UTF-16 little-endian
                // text; a reader must use the same encoding.
                using (StreamWriter writer = new StreamWriter(m_CurrentFilename, false, Encoding.Unicode))
                {
                    // Reset to First Record
                    GetFirstRecord();

                    // Same cursor walk as the bitmap pass; each record becomes exactly one line.
                    while (m_CurRecIndex < m_TotalRecords)
                    {
                        m_aktChip = (Bio_Chip)ChipArray[m_CurRecIndex];

                        // Records without a kit (a typed patient list) are written too, with kit
                        // column 0; Read_from_File opens them again as a half-finished list.
                        {
                            // m_Zeile is a shared field that the Schreibe helpers append to;
                            // clearing it here keeps the previous record's fields out of this
                            // line.
                            m_Zeile = string.Empty;
                            m_Version = m_aktChip.ProgrammVersion;

                            // The first column holds the timestamp and the record's version in one
                            // field, joined by "V".
                            SchreibeDatumUhrzeitVersion(m_aktChip.ZeitStempel, m_Version);
                            SchreibeInt(m_aktChip.LfdNr);
                            // Without stored bitmaps the fixed text NoFile fills the column, so
                            // the layout is the same in both modes.
                            if (Ini.m_StoreBitmaps == true)
                                SchreibeTextmitTab(m_aktChip.BitmapFilename);
                            else
                                SchreibeTextmitTab("NoFile");
                            SchreibeTextmitTab(m_aktChip.Name);
                            SchreibeTextmitTab(m_aktChip.Vorname);

                            // This column holds the birth date when one is set and otherwise the
                            // patient ID, so a reader has to tell the two apart by content.
                            if (m_aktChip.GeburtsDatum == DateTime.MinValue)
                                SchreibeTextmitTab(m_aktChip.PatID);
                            else
                                SchreibeDatum(m_aktChip.GeburtsDatum);

                            SchreibeTextmitTab(m_aktChip.AuftragsNummer);
                            SchreibeTextmitTab(m_aktChip.Herkunft);
                            SchreibeDatum(m_aktChip.AuftragsDatum);

                            // For versions beginning with "3.3", except "3.3.05", the kit number
                            // is replaced by its position in Kit_3_3_Kombatibel; the search covers
                            // its first 180 entries and leaves the number unchanged when none
                            // matches.
                            int testkit = m_aktChip.TestKit;
                            if (m_Version != null && m_Version != string.Empty && m_Version.Substring(0, 3) == "3.3" && m_Version != "3.3.05")
                            {
                                for (int i = 0; i < 180; i++)
                                {
                                    if (testkit == Kit_3_3_Kombatibel[i])
                                    {
                                        testkit = i;
                                        break;
                                    }
                                }
                            }
                            // Kit numbers are stored one higher than the value in testkit: 4 is
                            // written as 5.
                            SchreibeInt(testkit + 1);
                            // The strip distance is stored in tenths and truncated toward zero:
                            // 2.57 becomes 25.
                            SchreibeInt((int)(m_aktChip.streifenAbstand * 10));
                            SchreibeInt(m_aktChip.Invalid);
                            SchreibeInt((int)(m_aktChip.hintergrund));
                            SchreibeInt((int)(m_aktChip.korrigierterHintergrund));

                            // StreifenZahl sets the size of four blocks that follow: grey values,
                            // corrected grey values, U values and background values. With three
                            // strips that is twelve columns after the fourteen fixed ones.
                            int cntMax = m_aktChip.StreifenZahl;
                            for (int cnt = 0; cnt < cntMax; cnt++)
                                SchreibeInt((int)(m_aktChip.GetGrauwert(cnt)));
                            for (int cnt = 0; cnt < cntMax; cnt++)
                                SchreibeInt((int)(m_aktChip.GetKorrGrauwert(cnt)));
                            // U values are stored in thousandths and truncated: 0.1234 is written
                            // as 123.
                            for (int cnt = 0; cnt < cntMax; cnt++)
                                SchreibeIntXS((int)(m_aktChip.GetUwert(cnt) * 1000));
                            for (int cnt = 0; cnt < cntMax; cnt++)
                                SchreibeInt((int)(m_aktChip.GetHintwert(cnt)));

                            // The first measuring strip's von value is only written when the
                            // version is not the empty string, so the column count before the
                            // comment depends on the version.
                            String programmVersion = m_aktChip.ProgrammVersion;
                            if (string.Compare(programmVersion, string.Empty) != 0)
                                SchreibeInt(m_aktChip.MessStreifen[0].von);

                            String kommentar = string.Empty;
                            // Line breaks in the comment become tabs so the whole record stays on
                            // one line. The comment therefore spreads over the trailing tab
                            // columns. Under Mono a line break is "\n" alone.
                            kommentar = (m_aktChip.Comment.Text.Replace("\r\n", "\t").Replace("\n", "\t"));
                            SchreibeTextmitTab(kommentar);

                            // The helpers leave a tab after every field, the last one included, so
                            // each line ends with a tab before the line break.
                            writer.WriteLine(m_Zeile);
                        }

                        m_CurRecNr++;
                        m_CurRecIndex = m_CurRecNr - 1;
                    }

                    // Reset to First Record
                    GetFirstRecord();
                    // The flag is cleared only after every line was written; an exception from the
                    // writer leaves the method, the using block closes the file and m_modified
                    // stays set.
                    m_modified = false;
                    writer.Close();
                }

                return DialogResult.OK; ;
            }
        }

        /// <summary>
        /// Formats the number in plain decimal and appends it to m_Zeile as one tab-terminated
        /// field.
        /// </summary>
        private void SchreibeInt(int Zahl)
        {
            SchreibeTextmitTab(Zahl.ToString());
        }

        /// <summary>
        /// Produces the same output as SchreibeInt; it is used for the U-value block.
        /// </summary>
        private void SchreibeIntXS(int Zahl)
        {
            SchreibeTextmitTab(Zahl.ToString());
        }

        /// <summary>
        /// Every field, even an empty one, adds a tab, so missing values keep later columns in
        /// place; text that holds tabs of its own spreads over several columns, as the comment
        /// does.
        /// </summary>
        private void SchreibeTextmitTab(String Text)
        {
            m_Zeile = m_Zeile + Text + "\t";
        }

        /// <summary>
        /// DateTime.MinValue stands for no date and gives an empty field; other dates use the
        /// current culture's short date pattern, so the text depends on the machine's regional
        /// settings.
        /// </summary>
        private void SchreibeDatum(DateTime Datum)
        {
            if (DateTime.Compare(Datum, DateTime.MinValue) == 0)
                SchreibeTextmitTab("");
            else
                SchreibeTextmitTab(Datum.ToShortDateString());
        }

        private void SchreibeDatumUhrzeitVersion(DateTime Zeit, String Version)
        {
            // The timestamp also uses the current culture's format; an empty version leaves the
            // field ending in "V".
            String feld = Zeit.ToString() + "V" + Version;
            SchreibeTextmitTab(feld);
        }

        // Add a new Record to the end of the Dataset and change to this new Record
        public Bio_Chip AddNewRecord()
        {
            // Capacity grows only when the list is full, to (capacity + 10) × 2: from 0 to 20,
            // from 20 to 60.
            if (ChipArray.Capacity == ChipArray.Count) ChipArray.Capacity = (ChipArray.Capacity + 10) * 2;

            m_TotalRecords++;
            // A new Bio_Chip is created only when no entry exists at that position; entries left
            // by DeleteCurrentRecord or DeleteContents are reused and reset by Initialize below.
            if (ChipArray.Count < m_TotalRecords) ChipArray.Add(new Bio_Chip());

            // The added record becomes the current one.
            m_CurRecNr = m_TotalRecords;
            m_CurRecIndex = m_CurRecNr - 1;

            m_aktChip = (Bio_Chip)ChipArray[m_CurRecIndex];
            m_aktChip.Initialize();
            m_modified = true;
            // LfdNr equals the new record count, so a record added to a set of two gets 3.
            m_aktChip.LfdNr = m_TotalRecords;
            // The main frame is told about the changed current record.
            m_MainFrame.OnChangeAktRecord();

            return m_aktChip;
        }

        // Delete the last Record of the Dataset
        public void DeleteLastRecord()
        {
            if (m_TotalRecords == 0)
                return;
            m_TotalRecords -= 1;
            // After the decrement m_TotalRecords is the index of the last counted record, and that
            // entry is removed from the list itself instead of being parked.
            ChipArray.RemoveAt(m_TotalRecords);
            // The cursor moves to the new last record; with none left the number becomes 0 and the
            // index -1.
            m_CurRecNr = m_TotalRecords;
            m_CurRecIndex = m_CurRecNr - 1;
            m_modified = true;
        }

        // Delete the Record and put to end of Dataset
        public void DeleteCurrentRecord()
        {
            if (m_TotalRecords == 0)
                return;

            // Deleting the last record goes through DeleteLastRecord, which removes the entry from
            // the list.
            if (m_CurRecNr == m_TotalRecords)
            {
                DeleteLastRecord();
                return;
            }
            else
            {
                Object _chip = ChipArray[m_CurRecIndex];

                // Later records move down one slot: with five records and current number 2 (index
                // 1), entries 2 to 4 move to 1 to 3.
                for (int i = m_CurRecIndex; i < (m_TotalRecords - 1); i++)
                    ChipArray[i] = ChipArray[i + 1];

                m_TotalRecords -= 1;
                // The removed chip goes to the first slot past the new count, index 4 in that
                // example, where it is released but kept for AddNewRecord to reuse.
                ChipArray[m_TotalRecords] = _chip;
                ((Bio_Chip)_chip).release();
                // m_CurRecNr is left unchanged, so the cursor now stands on the record that
                // followed the deleted one.
                m_MainFrame.OnChangeAktRecord();

                m_modified = true;

            }
        }

        // Initlaisierung
        private void DeleteContents()
        {
            // Only the counted entries are released; the list keeps them, and AddNewRecord reuses
            // and re-initializes them.
            for (int j = 0; j < m_TotalRecords; j++)
                ((Bio_Chip)ChipArray[j]).release();
            // Number 0 with index -1 is the same empty cursor that DeleteLastRecord leaves.
            m_CurRecNr = 0;
            m_CurRecIndex = -1;
            m_TotalRecords = 0;
            m_modified = false;

            Zustand = Zustand_Leer;
        }

        // Closes and initializes the DataSet
        public void CloseDataSet(bool saveAsSystemcheck)
        {
            int old_CurRecNr;
            DialogResult result;
            MessageBoxButtons buttons;
            MessageBoxDefaultButton default_button;

            // The question is skipped when nothing changed or the main frame's AbortFlag is set;
            // then the data set closes without saving.
            if (m_modified && !m_MainFrame.AbortFlag)
            {

                // If the DataSet is modified, ask the User, if he wants to save the modified DataSet
                buttons = MessageBoxButtons.YesNoCancel;
                default_button = MessageBoxDefaultButton.Button1;
                // Cancel keeps the data set open, No falls through and discards the changes, Yes
                // saves first.
                result = MessageBox.Show(Ini.m_MsgBoxText[16], Ini.m_MsgBoxCaption[16], buttons,
                    MessageBoxIcon.Warning, default_button);

                if (result == DialogResult.Cancel)
                    return;

                // Write_to_File moves the cursor, for example to the first record after writing,
                // so the current number is kept to restore it.
                old_CurRecNr = m_CurRecNr;

                if (result == DialogResult.Yes)
                {
                    // A data set still named ...Temp.bio or ...Temp.xml gets a file dialog so a
                    // real name is chosen; any other is saved under its current name.
                    bool select_new = CurrentFilename.EndsWith("Temp.bio") || CurrentFilename.EndsWith("Temp.xml");
                    // If saving is cancelled or fails, the user's record is restored and the data set
                    // stays open.
                    if (Write_to_File(select_new, saveAsSystemcheck) != DialogResult.OK)
                    {
                        GetSpecRecord(old_CurRecNr);
                        return;
                    }
                }
            }

            // Contents and cursor are reset before the file name is cleared and the main frame
            // starts a new data set.
            DeleteContents();
            Zustand = Zustand_Leer;

            m_CurrentFilename = string.Empty;
            m_MainFrame.NewDataSet();
        }

        #region Sortierung
        /// <summary>
        /// For each position i, the smallest Invalid value from i onward is found and swapped into
        /// place. Among equal values the first one found is kept, yet the swaps can still change
        /// the order of equal records.
        /// </summary>
        public void Sort_by_Qual_up()
        {
            int i;
            int j, JOfMinimum;
            int Minimum;
            object _obj;

            // With fewer than two records there is nothing to sort and the list view is not
            // refreshed.
            if (m_TotalRecords < 2) return;
            for (i = 0; i < m_TotalRecords - 1; i++)
            {
                JOfMinimum = i;
                Minimum = ((Bio_Chip)ChipArray[i]).Invalid;
                for (j = i + 1; j < m_TotalRecords; j++)
                {
                    int invalid = ((Bio_Chip)ChipArray[j]).Invalid;
                    if (Minimum > invalid)
                    {
                        JOfMinimum = j;
                        Minimum = invalid;
                    }
                }
                if (JOfMinimum != i)
                {
                    _obj = ChipArray[i];
                    ChipArray[i] = ChipArray[JOfMinimum];
                    ChipArray[JOfMinimum] = _obj;
                    m_modified = true;
                }
            }
            // The list view is refreshed even when no swap happened.
            m_MainFrame.SetListensicht(true);
            return;
        }

        /// <summary>
        /// Mirror of Sort_by_Qual_up: the largest Invalid value from i onward is swapped into
        /// position i.
        /// </summary>
        public void Sort_by_Qual_down()
        {
            int i;
            int j, JOfMaximum, Maximum;
            object _obj;

            if (m_TotalRecords < 2) return;
            for (i = 0; i < m_TotalRecords - 1; i++)
            {
                JOfMaximum = i;
                Maximum = ((Bio_Chip)ChipArray[i]).Invalid;
                for (j = i + 1; j < m_TotalRecords; j++)
                {
                    int invalid = ((Bio_Chip)ChipArray[j]).Invalid;
                    if (Maximum < invalid)
                    {
                        JOfMaximum = j;
                        Maximum = invalid;
                    }
                }
                if (JOfMaximum != i)
                {
                    _obj = ChipArray[i];
                    ChipArray[i] = ChipArray[JOfMaximum];
                    ChipArray[JOfMaximum] = _obj;
                    m_modified = true;
                }
            }
            m_MainFrame.SetListensicht(true);
            return;
        }

        /// <summary>
        /// Same selection sort, ascending by TestKit number.
        /// </summary>
        public void Sort_by_Test_up()
        {
            int i;
            int j, JOfMinimum;
            int Minimum;
            object _obj;

            if (m_TotalRecords < 2) return;
            for (i = 0; i < m_TotalRecords - 1; i++)
            {
                JOfMinimum = i;
                Minimum = ((Bio_Chip)ChipArray[i]).TestKit;
                for (j = i + 1; j < m_TotalRecords; j++)
                {
                    int _testkit = ((Bio_Chip)ChipArray[j]).TestKit;
                    if (Minimum > _testkit)
                    {
                        JOfMinimum = j;
                        Minimum = _testkit;
                    }
                }
                if (JOfMinimum != i)
                {
                    _obj = ChipArray[i];
                    ChipArray[i] = ChipArray[JOfMinimum];
                    ChipArray[JOfMinimum] = _obj;
                    m_modified = true;
                }
            }
            m_MainFrame.SetListensicht(true);
            return;
        }

        /// <summary>
        /// Same selection sort, descending by TestKit number.
        /// </summary>
        public void Sort_by_Test_down()
        {
            int i;
            int j, JOfMaximum, Maximum;
            object _obj;

            if (m_TotalRecords < 2) return;
            for (i = 0; i < m_TotalRecords - 1; i++)
            {
                JOfMaximum = i;
                Maximum = ((Bio_Chip)ChipArray[i]).TestKit;
                for (j = i + 1; j < m_TotalRecords; j++)
                {
                    int _testkit = ((Bio_Chip)ChipArray[j]).TestKit;
                    if (Maximum < _testkit)
                    {
                        JOfMaximum = j;
                        Maximum = _testkit;
                    }
                }
                if (JOfMaximum != i)
                {
                    _obj = ChipArray[i];
                    ChipArray[i] = ChipArray[JOfMaximum];
                    ChipArray[JOfMaximum] = _obj;
                    m_modified = true;
                }
            }
            m_MainFrame.SetListensicht(true);
            return;
        }

        /// <summary>
        /// Equal timestamps are ordered by LfdNr: two records of the same moment with LfdNr 7 and 4
        /// come out as 4, then 7.
        /// </summary>
        public void Sort_by_Time_up()
        {
            int i;
            int j, JOfMinimum;
            DateTime Minimum;
            int m, nummer;
            object _obj;

            if (m_TotalRecords < 2) return;
            for (i = 0; i < (m_TotalRecords - 1); i++)
            {
                JOfMinimum = i;
                Minimum = ((Bio_Chip)ChipArray[i]).ZeitStempel;
                nummer = ((Bio_Chip)ChipArray[i]).LfdNr;
                for (j = i + 1; j < m_TotalRecords; j++)
                {
                    DateTime ZeitStempel = ((Bio_Chip)ChipArray[j]).ZeitStempel;
                    m = ((Bio_Chip)ChipArray[j]).LfdNr;
                    // The candidate's LfdNr is kept with its timestamp so later ties compare
                    // against the new minimum.
                    if ((Minimum > ZeitStempel) || (Minimum == ZeitStempel && nummer > m))
                    {
                        JOfMinimum = j;
                        Minimum = ZeitStempel;
                        nummer = m;
                    }
                }
                if (JOfMinimum != i)
                {
                    _obj = ChipArray[i];
                    ChipArray[i] = ChipArray[JOfMinimum];
                    ChipArray[JOfMinimum] = _obj;
                    m_modified = true;
                }
            }
            m_MainFrame.SetListensicht(true);
            return;
        }

        /// <summary>
        /// Newest first; for equal timestamps the higher LfdNr comes first.
        /// </summary>
        public void Sort_by_Time_down()
        {
            int i;
            int j, JOfMaximum;
            DateTime Maximum;
            int m, nummer;

            object _obj;

            if (m_TotalRecords < 2) return;
            for (i = 0; i < m_TotalRecords - 1; i++)
            {
                JOfMaximum = i;
                Maximum = ((Bio_Chip)ChipArray[i]).ZeitStempel;
                nummer = ((Bio_Chip)ChipArray[i]).LfdNr;
                for (j = i + 1; j < m_TotalRecords; j++)
                {
                    DateTime ZeitStempel = ((Bio_Chip)ChipArray[j]).ZeitStempel;
                    m = ((Bio_Chip)ChipArray[j]).LfdNr;
                    if ((Maximum < ZeitStempel) || (Maximum == ZeitStempel && nummer < m))
                    {
                        JOfMaximum = j;
                        Maximum = ZeitStempel;
                        nummer = m;
                    }
                }
                if (JOfMaximum != i)
                {
                    _obj = ChipArray[i];
                    ChipArray[i] = ChipArray[JOfMaximum];
                    ChipArray[JOfMaximum] = _obj;
                    m_modified = true;
                }
            }
            m_MainFrame.SetListensicht(true);
            return;
        }

        /// <summary>
        /// Sorts by Name, then Vorname, using culture-sensitive string.Compare; a null string sorts
        /// before any other.
        /// </summary>
        public void Sort_by_Name_up()
        {
            int i;
            int j, JOfMinimum;
            String Minimum, vorname;
            String Name, vn;
            int k;
            object _obj;

            if (m_TotalRecords < 2) return;
            for (i = 0; i < m_TotalRecords - 1; i++)
            {
                JOfMinimum = i;
                Minimum = ((Bio_Chip)ChipArray[i]).Name;
                vorname = ((Bio_Chip)ChipArray[i]).Vorname;
                for (j = i + 1; j < m_TotalRecords; j++)
                {
                    Name = ((Bio_Chip)ChipArray[j]).Name;
                    vn = ((Bio_Chip)ChipArray[j]).Vorname;
                    k = string.Compare(Minimum, Name);
                    if ((k > 0) || (k == 0 && (string.Compare(vorname, vn) > 0)))
                    {
                        JOfMinimum = j;
                        Minimum = Name;
                        vorname = vn;
                    }
                }
                if (JOfMinimum != i)
                {
                    _obj = ChipArray[i];
                    ChipArray[i] = ChipArray[JOfMinimum];
                    ChipArray[JOfMinimum] = _obj;
                    m_modified = true;
                }
            }
            m_MainFrame.SetListensicht(true);
            return;
        }

        /// <summary>
        /// Reverse of Sort_by_Name_up: Name descending, then Vorname descending.
        /// </summary>
        public void Sort_by_Name_down()
        {
            int i;
            int j, JOfMaximum;
            String Maximum, vorname;
            String Name, vn;
            int k;

            object _obj;

            if (m_TotalRecords < 2) return;
            for (i = 0; i < m_TotalRecords - 1; i++)
            {
                JOfMaximum = i;
                Maximum = ((Bio_Chip)ChipArray[i]).Name;
                vorname = ((Bio_Chip)ChipArray[i]).Vorname;
                for (j = i + 1; j < m_TotalRecords; j++)
                {
                    Name = ((Bio_Chip)ChipArray[j]).Name;
                    vn = ((Bio_Chip)ChipArray[j]).Vorname;
                    k = string.Compare(Maximum, Name);
                    if ((k < 0) || (k == 0 && (string.Compare(vorname, vn) < 0)))
                    {
                        JOfMaximum = j;
                        Maximum = Name;
                        vorname = vn;
                    }
                }
                if (JOfMaximum != i)
                {
                    _obj = ChipArray[i];
                    ChipArray[i] = ChipArray[JOfMaximum];
                    ChipArray[JOfMaximum] = _obj;
                    m_modified = true;
                }
            }
            m_MainFrame.SetListensicht(true);
            return;
        }

        /// <summary>
        /// Origins are compared as culture-sensitive text.
        /// </summary>
        public void Sort_by_Herkunft_up()
        {
            int i;
            int j, JOfMinimum;
            String Minimum;
            String herkunft;
            object _obj;

            if (m_TotalRecords < 2) return;
            for (i = 0; i < m_TotalRecords - 1; i++)
            {
                JOfMinimum = i;
                Minimum = ((Bio_Chip)ChipArray[i]).Herkunft;
                for (j = i + 1; j < m_TotalRecords; j++)
                {
                    herkunft = ((Bio_Chip)ChipArray[j]).Herkunft;
                    if (string.Compare(Minimum, herkunft) > 0)
                    {
                        JOfMinimum = j;
                        Minimum = herkunft;
                    }
                }
                if (JOfMinimum != i)
                {
                    _obj = ChipArray[i];
                    ChipArray[i] = ChipArray[JOfMinimum];
                    ChipArray[JOfMinimum] = _obj;
                    m_modified = true;
                }
            }
            m_MainFrame.SetListensicht(true);
            return;
        }

        public void Sort_by_Herkunft_down()
        {
            int i;
            int j, JOfMaximum;
            String Maximum;
            String herkunft;

            object _obj;

            if (m_TotalRecords < 2) return;
            for (i = 0; i < m_TotalRecords - 1; i++)
            {
                JOfMaximum = i;
                Maximum = ((Bio_Chip)ChipArray[i]).Herkunft;
                for (j = i + 1; j < m_TotalRecords; j++)
                {
                    herkunft = ((Bio_Chip)ChipArray[j]).Herkunft;
                    if (string.Compare(Maximum, herkunft) < 0)
                    {
                        JOfMaximum = j;
                        Maximum = herkunft;
                    }
                }
                if (JOfMaximum != i)
                {
                    _obj = ChipArray[i];
                    ChipArray[i] = ChipArray[JOfMaximum];
                    ChipArray[JOfMaximum] = _obj;
                    m_modified = true;
                }
            }
            m_MainFrame.SetListensicht(true);
            return;
        }

        /// <summary>
        /// Versions are compared as text, not by number: "3.10" sorts before "3.9" because '1'
        /// precedes '9'.
        /// </summary>
        public void Sort_by_ProgVers_up()
        {
            int i;
            int j, JOfMinimum;
            String Minimum;
            String version;
            object _obj;

            if (m_TotalRecords < 2) return;
            for (i = 0; i < m_TotalRecords - 1; i++)
            {
                JOfMinimum = i;
                Minimum = ((Bio_Chip)ChipArray[i]).ProgrammVersion;
                for (j = i + 1; j < m_TotalRecords; j++)
                {
                    version = ((Bio_Chip)ChipArray[j]).ProgrammVersion;
                    if (string.Compare(Minimum, version) > 0)
                    {
                        JOfMinimum = j;
                        Minimum = version;
                    }
                }
                if (JOfMinimum != i)
                {
                    _obj = ChipArray[i];
                    ChipArray[i] = ChipArray[JOfMinimum];
                    ChipArray[JOfMinimum] = _obj;
                    m_modified = true;
                }
            }
            m_MainFrame.SetListensicht(true);
            return;
        }

        /// <summary>
        /// Text comparison as in Sort_by_ProgVers_up, largest first.
        /// </summary>
        public void Sort_by_ProgVers_down()
        {
            int i;
            int j, JOfMaximum;
            String Maximum;
            String version;

            object _obj;

            if (m_TotalRecords < 2) return;
            for (i = 0; i < m_TotalRecords - 1; i++)
            {
                JOfMaximum = i;
                Maximum = ((Bio_Chip)ChipArray[i]).ProgrammVersion;
                for (j = i + 1; j < m_TotalRecords; j++)
                {
                    version = ((Bio_Chip)ChipArray[j]).ProgrammVersion;
                    if (string.Compare(Maximum, version) < 0)
                    {
                        JOfMaximum = j;
                        Maximum = version;
                    }
                }
                if (JOfMaximum != i)
                {
                    _obj = ChipArray[i];
                    ChipArray[i] = ChipArray[JOfMaximum];
                    ChipArray[JOfMaximum] = _obj;
                    m_modified = true;
                }
            }
            m_MainFrame.SetListensicht(true);
            return;
        }

        /// <summary>
        /// Order numbers are compared as text, so "100" sorts before "99".
        /// </summary>
        public void Sort_by_AuftrNr_up()
        {
            int i;
            int j, JOfMinimum;
            String Minimum;
            String auftragsNr;
            object _obj;

            if (m_TotalRecords < 2) return;
            for (i = 0; i < m_TotalRecords - 1; i++)
            {
                JOfMinimum = i;
                Minimum = ((Bio_Chip)ChipArray[i]).AuftragsNummer;
                for (j = i + 1; j < m_TotalRecords; j++)
                {
                    auftragsNr = ((Bio_Chip)ChipArray[j]).AuftragsNummer;
                    if (string.Compare(Minimum, auftragsNr) > 0)
                    {
                        JOfMinimum = j;
                        Minimum = auftragsNr;
                    }
                }
                if (JOfMinimum != i)
                {
                    _obj = ChipArray[i];
                    ChipArray[i] = ChipArray[JOfMinimum];
                    ChipArray[JOfMinimum] = _obj;
                    m_modified = true;
                }
            }
            m_MainFrame.SetListensicht(true);
            return;
        }

        /// <summary>
        /// Text comparison as in Sort_by_AuftrNr_up, largest first.
        /// </summary>
        public void Sort_by_AuftrNr_down()
        {
            int i;
            int j, JOfMaximum;
            String Maximum;
            String auftragsNr;

            object _obj;

            if (m_TotalRecords < 2) return;
            for (i = 0; i < m_TotalRecords - 1; i++)
            {
                JOfMaximum = i;
                Maximum = ((Bio_Chip)ChipArray[i]).AuftragsNummer;
                for (j = i + 1; j < m_TotalRecords; j++)
                {
                    auftragsNr = ((Bio_Chip)ChipArray[j]).AuftragsNummer;
                    if (string.Compare(Maximum, auftragsNr) < 0)
                    {
                        JOfMaximum = j;
                        Maximum = auftragsNr;
                    }
                }
                if (JOfMaximum != i)
                {
                    _obj = ChipArray[i];
                    ChipArray[i] = ChipArray[JOfMaximum];
                    ChipArray[JOfMaximum] = _obj;
                    m_modified = true;
                }
            }
            m_MainFrame.SetListensicht(true);
            return;
        }

        /// <summary>
        /// Records without a birth date come first, those with an empty PatID ahead of the rest and
        /// the others by PatID; dated records follow in ascending date order. This matches the file
        /// column that holds either the date or the ID.
        /// </summary>
        public void Sort_by_GebDat_up()
        {

            int i;
            int j, JOfMinimum;
            DateTime Minimum;
            String Name;
            object _obj;
            DateTime Name_Date;
            String check_compare;
            bool do_sort;

            if (m_TotalRecords < 2) return;
            for (i = 0; i < m_TotalRecords - 1; i++)
            {
                JOfMinimum = i;
                Minimum = ((Bio_Chip)ChipArray[i]).GeburtsDatum;
                Name = ((Bio_Chip)ChipArray[i]).PatID;
                for (j = i + 1; j < m_TotalRecords; j++)
                {
                    do_sort = false;
                    Name_Date = ((Bio_Chip)ChipArray[j]).GeburtsDatum;
                    check_compare = ((Bio_Chip)ChipArray[j]).PatID;
                    // A dateless candidate beats a dated minimum, a dated candidate never beats a
                    // dateless one, two dated records compare by date, and two dateless ones by
                    // PatID, with an empty ID counting as smallest.
                    if (Minimum != DateTime.MinValue && Name_Date != DateTime.MinValue)
                        do_sort = (Minimum > Name_Date);
                    else if (Minimum != DateTime.MinValue && Name_Date == DateTime.MinValue)
                        do_sort = true;
                    else if (Minimum == DateTime.MinValue && Name_Date != DateTime.MinValue)
                        do_sort = false;
                    else
                    {
                        if (String.IsNullOrEmpty(check_compare)) do_sort = true;
                        else if (String.IsNullOrEmpty(Name)) do_sort = false;
                        else do_sort = (string.Compare(Name, check_compare) > 0);
                    }

                    if (do_sort)
                    {
                        JOfMinimum = j;
                        // ID and date of the new minimum are taken together so later comparisons
                        // use the new record's key.
                        Name = check_compare;
                        Minimum = Name_Date;

                    }
                }
                if (JOfMinimum != i)
                {
                    _obj = ChipArray[i];
                    ChipArray[i] = ChipArray[JOfMinimum];
                    ChipArray[JOfMinimum] = _obj;
                    m_modified = true;
                }
            }
            m_MainFrame.SetListensicht(true);
            return;
        }

        /// <summary>
        /// Exact reverse of Sort_by_GebDat_up: dated records newest first, then dateless ones by
        /// PatID descending, with empty IDs last.
        /// </summary>
        public void Sort_by_GebDat_down()
        {

            int i;
            int j, JOfMax;
            DateTime Max;
            String Name;
            object _obj;
            DateTime Name_Date;
            String check_compare;
            bool do_sort;

            if (m_TotalRecords < 2) return;
            for (i = 0; i < m_TotalRecords - 1; i++)
            {
                JOfMax = i;
                Max = ((Bio_Chip)ChipArray[i]).GeburtsDatum;
                Name = ((Bio_Chip)ChipArray[i]).PatID;
                for (j = i + 1; j < m_TotalRecords; j++)
                {
                    do_sort = false;

                    Name_Date = ((Bio_Chip)ChipArray[j]).GeburtsDatum;
                    check_compare = ((Bio_Chip)ChipArray[j]).PatID;
                    // Here a dated candidate beats a dateless maximum, and between dateless
                    // records an empty ID never wins.
                    if (Max != DateTime.MinValue && Name_Date != DateTime.MinValue)
                        do_sort = (Max < Name_Date);
                    else if (Max != DateTime.MinValue && Name_Date == DateTime.MinValue)
                        do_sort = false;
                    else if (Max == DateTime.MinValue && Name_Date != DateTime.MinValue)
                        do_sort = true;
                    else
                    {
                        if (String.IsNullOrEmpty(check_compare)) do_sort = false;
                        else if (String.IsNullOrEmpty(Name)) do_sort = true;
                        else do_sort = (string.Compare(Name, check_compare) < 0);
                    }

                    if (do_sort)
                    {
                        JOfMax = j;
                        Name = check_compare;
                        Max = Name_Date;

                    }
                }
                if (JOfMax != i)
                {
                    _obj = ChipArray[i];
                    ChipArray[i] = ChipArray[JOfMax];
                    ChipArray[JOfMax] = _obj;
                    m_modified = true;
                }
            }
            m_MainFrame.SetListensicht(true);
            return;
        }

        /// <summary>
        /// DateTime.MinValue, the value for no date, is the smallest, so records without an order
        /// date come first.
        /// </summary>
        public void Sort_by_AufDat_up()
        {
            int i;
            int j, JOfMinimum;
            DateTime Minimum;
            object _obj;

            if (m_TotalRecords < 2) return;
            for (i = 0; i < m_TotalRecords - 1; i++)
            {
                JOfMinimum = i;
                Minimum = ((Bio_Chip)ChipArray[i]).AuftragsDatum;
                for (j = i + 1; j < m_TotalRecords; j++)
                {
                    DateTime Name_Date = ((Bio_Chip)ChipArray[j]).AuftragsDatum;
                    if (Minimum > Name_Date)
                    {
                        JOfMinimum = j;
                        Minimum = Name_Date;
                    }
                }
                if (JOfMinimum != i)
                {
                    _obj = ChipArray[i];
                    ChipArray[i] = ChipArray[JOfMinimum];
                    ChipArray[JOfMinimum] = _obj;
                    m_modified = true;
                }
            }
            m_MainFrame.SetListensicht(true);
            return;
        }

        /// <summary>
        /// Newest order date first; records without one end up last.
        /// </summary>
        public void Sort_by_AufDat_down()
        {
            int i;
            int j, JOfMax;
            DateTime Max;
            object _obj;

            if (m_TotalRecords < 2) return;
            for (i = 0; i < m_TotalRecords - 1; i++)
            {
                JOfMax = i;
                Max = ((Bio_Chip)ChipArray[i]).AuftragsDatum;
                for (j = i + 1; j < m_TotalRecords; j++)
                {
                    DateTime Name_Date = ((Bio_Chip)ChipArray[j]).AuftragsDatum;

                    if (Max < Name_Date)
                    {
                        JOfMax = j;
                        Max = Name_Date;
                    }
                }
                if (JOfMax != i)
                {
                    _obj = ChipArray[i];
                    ChipArray[i] = ChipArray[JOfMax];
                    ChipArray[JOfMax] = _obj;
                    m_modified = true;
                }
            }
            m_MainFrame.SetListensicht(true);
            return;
        }

        #endregion

        #region Zustand


        /// <summary>
        /// Gives the same constant whatever the data set holds; no record is examined.
        /// </summary>
        private int SatzKomplett()
        {
            return 2;
        }

        /// <summary>
        /// Like SatzKomplett, returns a fixed value without looking at the file or the records.
        /// </summary>
        private int DateiKomplett()
        {
            return 2;
        }

        #endregion
    }
}
