/*
 * Exports the records of the data set (Bio_Chip objects in ChipArray, up to m_TotalRecords) as
 * tab-separated text, XML, ASTM-style text or an Excel workbook, and imports order numbers and
 * names from a tab-separated file. The text-based writers build each line in the shared m_Zeile
 * field through helpers such as SchreibeTextmitTab and writeXMLshortItem, so m_Zeile is reset
 * before each line. Every export works out a kit's stripe index range from the kit table in
 * Bio_Frame.Ini in the same way, and every export leaves out records whose TestKit is negative.
 * Import moves through the records with GetFirstRecord, GetNextRecord and AddNewRecord, fills them
 * through LeseText, then rewinds to the first record and calls NewDataSet on the main frame.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Text;

namespace Dalnerel
{ 
  public partial class Bio_DataSet
  {
    /// <summary>
    /// Writes all header lines first, one for each kit index from 0 to 179 that at least one record
    /// uses, and then one data line per record that has a kit. A data line lines up with its kit's
    /// header because both skip allergens with empty names and both end with one background column
    /// and the stripe gray columns. The file is overwritten, not appended to, and written as UTF-8.
    /// </summary>
    public void Datei_Export_TXT(string exp_filename)
		{
			string allergen;
      using(StreamWriter Export_File = new StreamWriter(exp_filename, false, Encoding.UTF8))
			{
			  // Take all the tests into account
			  for(int idx = 0;idx < 180;idx++)
				{
				  // Search for a test which matches
          bool found = false;
          // Setting idx_rec to m_TotalRecords ends the scan at the first record that uses kit idx,
          // so each kit gets at most one header.
          for(int idx_rec = 0; idx_rec < m_TotalRecords; idx_rec++)
					{
						if(((Bio_Chip)ChipArray[idx_rec]).TestKit == idx)
						{
							found = true;
							idx_rec = m_TotalRecords;
						}
					}
          // If a test was found write a header
          if(found)
					{
						// The header is gathered in m_Zeile and written as one line at the end, so
						// it must start empty.
						this.m_Zeile = String.Empty;
						// Seven labels come first because each data line writes seven record
						// fields before the kit name. The fields are timestamp with version,
						// LfdNr, name, first name, birth date or ID, order number and order date.
						SchreibeTextmitTab(Bio_Frame.Ini.m_Formtext[0]);
						SchreibeTextmitTab(Bio_Frame.Ini.m_Formtext[1]);
						SchreibeTextmitTab(Bio_Frame.Ini.m_Formtext[3]);
						SchreibeTextmitTab(Bio_Frame.Ini.m_Formtext[4]);
						SchreibeTextmitTab(Bio_Frame.Ini.m_Listtext[2]);
						SchreibeTextmitTab(Bio_Frame.Ini.m_Formtext[6]);
                        SchreibeTextmitTab(Bio_Frame.Ini.m_Formtext[7]);
						// write the 'scat kit name'
                        SchreibeTextmitTab(Bio_Frame.Ini.m_Kits[idx].Bezeichnung);
						// Allergen indices start at 8 unless the kit sets a nonzero StreifenStart.
						// They end before Streifenzahl. For example, Streifenzahl 20 with
						// StreifenStart 0 gives indices 8 to 19, which is twelve columns. A kit
						// with 33 stripes instead uses indices 1 to 30.
						int n_start = 8;
						if (Bio_Frame.Ini.m_Kits[idx].StreifenStart != 0)
						{
							n_start = Bio_Frame.Ini.m_Kits[idx].StreifenStart;
						}
						int n_end = Bio_Frame.Ini.m_Kits[idx].Streifenzahl;
						// Extract the information of the kit
                        if (n_end == 33)
						{
							n_start = 1;
							n_end -= 2;
                        }
						// Only allergens with a name get a header column. The data loop below
						// applies the same test, so the columns stay aligned.
						for(int kit_sub=n_start;kit_sub<n_end;kit_sub++)
						{
							allergen = Bio_Frame.Ini.m_Kits[idx].Allergen[kit_sub];
							if(allergen != String.Empty)
								SchreibeTextmitTab(Bio_Frame.Ini.m_Kits[idx].Allergen[kit_sub]);
						}
						// The trailing labels match the trailing data values: Bckg, then S3 to S1
						// for a kit with 33 stripes, and S5 to S1 for any other kit.
						SchreibeTextmitTab("Bckg");
						// Stripe5 and Stripe4 only for simple kit
            if (!(Bio_Frame.Ini.m_Kits[idx].Streifenzahl == 33))
						{
							SchreibeTextmitTab("S5");
							SchreibeTextmitTab("S4");
						}
						// Stripe 3, 2 and 1 for all kits
						SchreibeTextmitTab("S3");
						SchreibeTextmitTab("S2");
						SchreibeTextmitTab("S1");
			
						Export_File.WriteLine(this.m_Zeile);
					}
				}

			
			  // Data lines come after every header, in record order, and are not grouped under
			  // their own kit's header.
			  for(int rec_idx = 0; rec_idx < m_TotalRecords; rec_idx++)
				{
					Bio_Chip chip =(Bio_Chip)ChipArray[rec_idx];
					// Chips without a kit are left out, as in the XML export.
					if (chip.TestKit < 0) continue;

					this.m_Zeile = String.Empty;
					// The line is rebuilt from empty, and the first of the seven fixed columns is
					// the timestamp together with the program version.
					SchreibeDatumUhrzeitVersion(chip.ZeitStempel, chip.ProgrammVersion);
					SchreibeInt(chip.LfdNr);
					SchreibeTextmitTab(chip.Name);
					SchreibeTextmitTab(chip.Vorname);
					// The vet version writes the birth year minus 1980 with the sex in brackets,
					// so a male with year 1985 gives "5(m)". Otherwise the birth date is written,
					// or PatID when the date was never set (DateTime.MinValue).
					if(Bio_Frame.Ini.Version_Vet)
					{
						if(chip.Sex_Male)
							SchreibeTextmitTab(String.Format("{0:D}(m)", (chip.GeburtsDatum.Year - 1980)));
						else
							SchreibeTextmitTab(String.Format("{0:D}(f)", (chip.GeburtsDatum.Year - 1980)));
					}
					else
					{
						if(chip.GeburtsDatum != DateTime.MinValue)
							SchreibeDatum(chip.GeburtsDatum);
						else
							SchreibeTextmitTab(chip.PatID);
					}
					SchreibeTextmitTab(chip.AuftragsNummer);
					SchreibeDatum(chip.AuftragsDatum);

					SchreibeTextmitTab(Bio_Frame.Ini.m_Kits[chip.TestKit].Bezeichnung);

                    // nl carries the formatted value of the current allergen inside the loop.
                    string nl = String.Empty;
					int n_start = 8;
					if (Bio_Frame.Ini.m_Kits[chip.TestKit].StreifenStart != 0)
					{
						n_start = Bio_Frame.Ini.m_Kits[chip.TestKit].StreifenStart;
					}
					int n_end = Bio_Frame.Ini.m_Kits[chip.TestKit].Streifenzahl;
					// Remove background and isotype
					if(n_end == 33)
					{
						n_start = 1;
						n_end -= 2;
                    }
					for(int kit_sub = n_start;kit_sub < n_end;kit_sub++)
					{
						allergen = Bio_Frame.Ini.m_Kits[chip.TestKit].Allergen[kit_sub];
						double uwert = chip.GetUwert(kit_sub);
						// The precision depends on size. Above 10 the value is truncated to an
						// integer, so 23.7 gives "23". Above 1 it gets one decimal, so 3.46 gives
						// "3.5". Anything else gets two decimals, so 0.456 gives "0.46". Exactly
						// 10 therefore prints "10.0", and exactly 1 prints "1.00". Formatting
						// follows the current culture, so the decimal separator may be a comma.
						if(uwert > 10)
							nl = String.Format("{0:D}",  (int)uwert);
						else
						{
							if(uwert > 1)
								nl = String.Format("{0:F1}", uwert);
							else
								nl = String.Format("{0:F2}", uwert);
						}
						// The value is computed for every index but written only when the allergen
						// has a name, matching the header.
						if(allergen != String.Empty)
							SchreibeTextmitTab(nl);
					}
					// Offer isotype and background for simple and threefold kit
					if(Bio_Frame.Ini.m_Kits[chip.TestKit].Streifenzahl == 33)
					{
						// For kits with 33 stripes, the background is followed by the gray values
						// of indices 32, 31 and 0, which fall under S3, S2 and S1.
						SchreibeTextmitTab(String.Format("{0:F1}", chip.hintergrund));
						SchreibeTextmitTab(String.Format("{0:F1}", chip.GetGrauwert(32)));
						SchreibeTextmitTab(String.Format("{0:F1}", chip.GetGrauwert(31)));
						SchreibeTextmitTab(String.Format("{0:F1}", chip.GetGrauwert(0)));
					}
					else
					{
						// For other kits, the background is followed by the gray values of indices
						// 4 down to 0, which fall under S5 to S1.
						SchreibeTextmitTab(String.Format("{0:F1}", chip.hintergrund));
						SchreibeTextmitTab(String.Format("{0:F1}", chip.GetGrauwert(4)));
						SchreibeTextmitTab(String.Format("{0:F1}", chip.GetGrauwert(3)));
						SchreibeTextmitTab(String.Format("{0:F1}", chip.GetGrauwert(2)));
						SchreibeTextmitTab(String.Format("{0:F1}", chip.GetGrauwert(1)));
						SchreibeTextmitTab(String.Format("{0:F1}", chip.GetGrauwert(0)));
					}
					Export_File.WriteLine(this.m_Zeile);
				}
				// Closing here is followed by the using block's dispose, which has no further
				// effect on an already closed writer.
				Export_File.Close();
			}
		}
		/// <summary>
		/// Reads tab-separated lines of order number, first name and last name, one line per
		/// record. The first line goes into the first existing record, or into a new one when the set
		/// is empty. Each later line moves to the
		/// next record and appends a new one once the end is reached.
		/// </summary>
		public bool Datei_Import()
		{

			OpenFileDialog openFileDialog1 = new OpenFileDialog() ;
			openFileDialog1.Filter = "Tab separated Text file(*.txt)|*.txt";
      // CreateDirectory makes sure the start folder exists and does nothing if it is already
      // there.
      openFileDialog1.InitialDirectory = Bio_Frame.Ini.FileRoot + "Datenbanken";
      Directory.CreateDirectory(openFileDialog1.InitialDirectory);

      // Cancelling the dialog returns false and changes nothing.
      if (openFileDialog1.ShowDialog() != DialogResult.OK)
				return false;
			
			m_CurrentFilename= openFileDialog1.FileName;

			bool first=true;

      try
      {
        using (StreamReader readSpecFile = System.IO.File.OpenText(m_CurrentFilename))
        {

          // The first line is written into the record returned here. When it returns null (an
          // empty set), the condition below makes the first line move on or add a record instead.
          m_aktChip=GetFirstRecord();

          while ((m_Zeile = readSpecFile.ReadLine()) != null)
          {
								 
            // Every line after the first, and a first line when no current record exists, moves to
            // another record before any fields are filled.
            if(!first || m_aktChip == null)
            {
              int alteRecNr = m_CurRecNr;
              m_aktChip=GetNextRecord();
              // When GetNextRecord leaves m_CurRecNr unchanged, there was no record to move to, so
              // a new one is appended. Lines beyond the existing records therefore grow the set.
              if(alteRecNr == m_CurRecNr)
              {
                m_aktChip=AddNewRecord();
              }

            }
            first = false;
            // ReadPointer and EOR are reset so that LeseText starts at the beginning of each new
            // line.
            ReadPointer = 0;
            EOR = false;
            // An empty line sets no field, but it still uses up a record position.
            if(m_Zeile.Length == 0)
              EOR = true;
            // The field order is order number, first name and last name. Each EOR check stops
            // reading further fields once the end of the line has been reached.
            if(!EOR)
              m_aktChip.SetAuftragsNummer(LeseText());
            if(!EOR)
              m_aktChip.SetVorname(LeseText());
            if(!EOR)
              m_aktChip.SetName(LeseText());
          }


          if(m_TotalRecords > 0)
          {
            Zustand = Zustand_Gelesen_von_Datei;
            // The record number starts at 1 while the array index starts at 0, so both are set to
            // the first record.
            m_CurRecNr = 1;
            m_CurRecIndex = 0;
            m_aktChip = (Bio_Chip)ChipArray[0];

            // The data set counts as unmodified right after import.
            m_modified=false;

            // An extension shorter than four characters is replaced with "bio", so "list.txt"
            // becomes "list.bio" for later saves. A name without a dot gives extStart 0 and is
            // kept, and a longer extension is also kept.
            int extStart=m_CurrentFilename.LastIndexOf(".")+1;
            if(extStart>0)
            {
              int Len=m_CurrentFilename.Length-extStart;
              if(Len<4)
                m_CurrentFilename=m_CurrentFilename.Substring(0,extStart)+"bio";

            }
          }
          else
          {
            // When no records were read, the set is marked empty and has no file name.
            Zustand = Zustand_Leer;
            m_CurrentFilename=String.Empty;
          }

          readSpecFile.Close();

          Bio_Frame.m_MainFrame.NewDataSet();
        }
      }
      catch
      {
			  // Any exception during reading leaves m_TotalRecords at 0, and the method still
			  // returns true.
			  m_TotalRecords = 0;
      }
			return true;
		}
		/// <summary>
		/// Writes an XML document with the software info, language and timestamp first. Then one
		/// patient element per record with a kit follows, each holding an assay element with its
		/// standards and allergens. The current record position is saved on entry and restored once
		/// the file is closed.
		/// </summary>
		public void Datei_Export_XML(string exp_filename)
		{
			save_CurRecNr = m_CurRecNr;
			// The indents are 8, 16, 24, 32 and 40 spaces for indent2, indent4, indent5, indent6
			// and indent7.
			string indent2 = "        ";
			string indent4 = indent2 + indent2;
			string indent5 = indent4 + indent2;
			string indent6 = indent4 + indent4;
			string indent7 = indent4 + indent5;
			int n_start = 8;
			using(StreamWriter Export_File = new StreamWriter(exp_filename, false, Encoding.UTF8))
			{
				// The declaration and the root element are wrapped with c_a and c_e in the same
				// way as every other tag.
				Export_File.WriteLine(this.c_a+"?xml version=\"1.0\" encoding=\"UTF-8\"?"+this.c_e);
				Export_File.WriteLine(this.c_a+this.xml_header+this.c_e);
				writeXMLshortItem (Export_File, xml_softwareinfo, "6.03.03", indent2);
				writeXMLshortItem (Export_File, xml_language, Bio_Frame.Ini.m_Sprache, indent2);
				writeXMLshortItem (Export_File, xml_timestamp, DateTime.Now.ToString(xml_timestampformat), indent2);

				// extract every reccord
				for(int idx = 0; idx < m_TotalRecords; idx++)
				{
					Bio_Chip chip =(Bio_Chip)ChipArray[idx];
					if (chip.TestKit >= 0)
					{
						// The ID attribute is PatID, or the name followed by the short birth date
						// in brackets when a birth date is set.
						m_Zeile = indent4+this.c_a+xml_patient+" ID=\"";
						string gebdat = chip.PatID;
						if (chip.GeburtsDatum != DateTime.MinValue)
							gebdat = chip.Name + "("+chip.GeburtsDatum.ToShortDateString()+")";
						m_Zeile+= gebdat+"\""+c_e;
						Export_File.WriteLine(m_Zeile);
						writeXMLshortItem (Export_File, xml_name, chip.Name, indent5);
						writeXMLshortItem (Export_File, xml_firstname, chip.Vorname, indent5);
						if (chip.GeburtsDatum != DateTime.MinValue)
							writeXMLshortItem (Export_File, xml_dob, chip.GeburtsDatum.ToShortDateString(), indent5);
						writeXMLshortItem (Export_File, xml_from, chip.Herkunft, indent5);
						writeXMLshortItem (Export_File, xml_onumber, chip.AuftragsNummer, indent5);
						// The order date is written as yyyyMMdd, for example 20240131 style
						// digits.
						writeXMLshortItem (Export_File, xml_dateoforder, chip.AuftragsDatum.ToString("yyyyMMdd"), indent5);
					}

					if (chip.TestKit >= 0)
					{
						int n_end = Bio_Frame.Ini.m_Kits[chip.TestKit].Streifenzahl;
						// n_end defines '% to show'
						int n_to_show = n_end;
                        if (n_end == 33)
							n_to_show -= 2;

                        // extract the assay
                        m_Zeile = indent5 + this.c_a + this.xml_assay + " kit=\"";
                        m_Zeile += String.Format("{0:D}",(chip.TestKit)) + "\"";
                        // values is n_to_show minus Erster_Messstreifen. For example, 33 stripes
                        // and Erster_Messstreifen 1 give 31 - 1 = 30.
                        m_Zeile += " values=\"" + String.Format("{0:D}", (n_to_show - chip.Erster_Messstreifen)) + "\">";
                        Export_File.WriteLine(m_Zeile);
                        writeXMLshortItem (Export_File, xml_name, Bio_Frame.Ini.m_Kits[chip.TestKit].Bezeichnung, indent6);
                        writeXMLshortItem (Export_File, xml_timestamp, chip.ZeitStempel.ToString(xml_timestampformat), indent6);
                        writeXMLshortItem (Export_File, xml_softwareinfo, chip.ProgrammVersion, indent6);
                        writeXMLshortItem (Export_File, xml_source, chip.Source, indent6);
                        writeXMLshortItem (Export_File, xml_curnbr, chip.LfdNr, indent6);
                        writeXMLshortItem (Export_File, xml_bitmapname, chip.BitmapFilename, indent6);
                        // The stripe distance is multiplied by 10 and truncated, so 2.57 gives 25.
                        writeXMLshortItem (Export_File, xml_bardist, (int)(chip.streifenAbstand*10), indent6);
                        // The quality and comment items appear only when Invalid is nonzero or the
                        // comment text is non-empty.
                        if (chip.Invalid != 0)
                            writeXMLshortItem(Export_File, xml_quality, chip.Invalid, indent6);
                        if (!String.IsNullOrEmpty(chip.Comment.Text))
                            writeXMLshortItem (Export_File, xml_comment, chip.Comment.Text, indent6);
                        writeXMLshortItem (Export_File, xml_bckgnd, (int)chip.hintergrund, indent6);
                        // Items with the "_c" suffix carry the corrected counterpart of the value
                        // before them.
                        writeXMLshortItem (Export_File, xml_bckgnd + "_c", (int)chip.korrigierterHintergrund, indent6);
                        writeXMLshortItem (Export_File, xml_feed, chip.MessStreifen[0].von, indent6);

                        // xml_allergen is a field, so the element name chosen here is used for
                        // every allergen element of this chip.
                        if (chip.Is_AutoimmunOrInfectology)
                            xml_allergen = "antigen";
                        else
							xml_allergen = "allergen";
						// Show the sample stripe
                        if (Bio_Frame.Ini.m_Kits[chip.TestKit].StreifenStart != 0)
                        {
                            n_start = Bio_Frame.Ini.m_Kits[chip.TestKit].StreifenStart;
                        }
                        else
                        {
                            n_start = 8;
                        }

					// Remove background and isotype
						n_end = Bio_Frame.Ini.m_Kits[chip.TestKit].Streifenzahl;
                        if (Bio_Frame.Ini.m_Kits[chip.TestKit].Streifenzahl == 33)
                        {
							n_start = 1;
							n_end -= 2;
						}
                        // Chips flagged Is_Chip33 get three standards numbered 3, 4 and 5, taken
                        // from indices 0, 31 and 32.
                        if (chip.Is_Chip33)
						{
							int[] std_index = { 0, 31, 32 };
							for(int std = 0;std < std_index.Length;std++)
							{
								m_Zeile = indent6+this.c_a+this.xml_standard+" number=\"";
								m_Zeile+= String.Format("{0:D}",(std + 3)) + "\">";
								Export_File.WriteLine(m_Zeile);
								writeXMLshortItem (Export_File, xml_gray, (int)chip.GetGrauwert(std_index[std]), indent7);
                                writeXMLshortItem (Export_File, xml_gray + "_c", (int)chip.GetKorrGrauwert(std_index[std]), indent7);
								writeXMLshortItem (Export_File, xml_bckgnd, (int)chip.GetHintwert(std_index[std]), indent7);
								writeXMLshortItem (Export_File, xml_konz, (float)chip.GetUwert(std_index[std]), indent7);
								m_Zeile = indent6+this.c_asl+this.xml_standard+this.c_e;
								Export_File.WriteLine(m_Zeile);
							}
						}
						else
						{
							// Other chips get standards numbered 1 to n_start, taken from indices
							// 0 to n_start - 1, so they cover exactly the indices below the first
							// allergen. For example, n_start 8 gives eight standards from indices
							// 0 to 7.
							for(int instart = 1;instart <= n_start; instart++)
							{
								m_Zeile = indent6+this.c_a+this.xml_standard+" number=\"";
								m_Zeile+= String.Format("{0:D}",instart) + "\">";
								Export_File.WriteLine(m_Zeile);
								writeXMLshortItem (Export_File, xml_gray, (int)chip.GetGrauwert(instart - 1), indent7);
                                writeXMLshortItem (Export_File, xml_gray + "_c", (int)chip.GetKorrGrauwert(instart - 1), indent7);
								writeXMLshortItem (Export_File, xml_bckgnd, (int)chip.GetHintwert(instart - 1), indent7);
								writeXMLshortItem (Export_File, xml_konz, (float)chip.GetUwert(instart - 1), indent7);
								m_Zeile = indent6+this.c_asl+this.xml_standard+this.c_e;
								Export_File.WriteLine(m_Zeile);
							}
						}

						for(int kit_sub = n_start;kit_sub < n_end;kit_sub++)
						{
							m_Zeile = indent6+this.c_a+this.xml_allergen+" location=\"";
							// Locations are numbered from 1, so with n_start 8 the index 8 is
							// location 1.
							m_Zeile+= String.Format("{0:D}",(kit_sub - n_start+1)) + "\">";
							Export_File.WriteLine(m_Zeile);
							writeXMLshortItem (Export_File, xml_name, Bio_Frame.Ini.m_Kits[chip.TestKit].Allergen[kit_sub], indent7);
							writeXMLshortItem (Export_File, xml_gray, (int)chip.GetGrauwert(kit_sub), indent7);
                            writeXMLshortItem (Export_File, xml_gray + "_c", (int)chip.GetKorrGrauwert(kit_sub), indent7);
							writeXMLshortItem (Export_File, xml_bckgnd, (int)chip.GetHintwert(kit_sub), indent7);
							writeXMLshortItem (Export_File, xml_konz, (float)chip.GetUwert(kit_sub), indent7);
							writeXMLshortItem (Export_File, xml_class, chip.GetKlasse(kit_sub), indent7);
							Export_File.WriteLine(indent6+this.c_asl+this.xml_allergen+this.c_e);
						}
						m_Zeile = indent5+this.c_asl+this.xml_assay+this.c_e;
						Export_File.WriteLine(m_Zeile);

					}
					// The patient element is closed under the same condition that opened it.
					if (chip.TestKit >= 0)
						Export_File.WriteLine(indent4+this.c_asl+this.xml_patient+this.c_e);
				}
				Export_File.WriteLine(this.c_asl+this.xml_header+this.c_e);
			}
			// This returns to the record that was current on entry.
			GetSpecRecord(save_CurRecNr);
		}
		/// <summary>
		/// Converts a file in place by mapping each byte through the m_Ascii2Uni table and writing
		/// the result as UTF-8. The original file is kept beside it with the extension "old".
		/// </summary>
		private void ASCII2Unicode(string filename)
		{
			byte[] inbuffer = new byte[1024];
			char[] outbuffer = new char[1024];

			// open existing file
			Stream s_in = System.IO.File.Open(filename, FileMode.Open, FileAccess.Read);
			int anz = s_in.Read(inbuffer, 0, 1024);
			// check if Unicode already
			if((anz == 0) || ((inbuffer[0]==0xFF) && (inbuffer[1]==0xFE)))
			{
				s_in.Close();
				return;
			}
			// create a temp file
			string filename_tmp = filename.Substring(0,filename.Length-3)+"tmp";
			string filename_old = filename.Substring(0,filename.Length-3)+"old";

			StreamWriter s_out = new StreamWriter(filename_tmp, false, Encoding.UTF8);
			while(anz != 0)
			{
				for(int i=0;i < anz;i++)
				{
					// Each input byte becomes exactly one character, which is why the count anz
					// serves for both buffers.
					outbuffer[i] = Bio_Frame.Ini.m_Ascii2Uni[inbuffer[i]];
				}
				s_out.Write(outbuffer, 0, anz);
				anz = s_in.Read(inbuffer, 0, 1024);
			}
			s_out.Close();
			s_in.Close();
			// The original is renamed to .old first so that the converted .tmp file can take its
			// name.
			System.IO.File.Move(filename, filename_old);
			System.IO.File.Move(filename_tmp, filename);
		}
		/// <summary>
		/// Writes ASTM E1394 style records with '|' between fields and '^' between components.
		/// There is one header record and, for each record with a kit, a patient record, an order
		/// record and one result record per allergen index. A terminator record ends the file.
		/// </summary>
		public void Datei_Export_ASTM(string exp_filename)
		{
			using(StreamWriter Export_File = new StreamWriter(exp_filename, false, Encoding.UTF8))
			{
				m_Zeile = "H|\\^&|||";
				m_Zeile+= "Dalnerel Image Software^6.03.03";
				m_Zeile+= "|||||||P|E1394-97|";

				DateTime TimeStamp = DateTime.Now;
				// The header ends with the export time as yyyyMMddHHmmss.
				m_Zeile+= TimeStamp.ToString("yyyyMMddHHmmss");
				Export_File.WriteLine(m_Zeile);

				// extract every reccord
				for(int idx = 0; idx < m_TotalRecords; idx++)
				{
					Bio_Chip chip =(Bio_Chip)ChipArray[idx];
					if (chip.TestKit < 0) continue;
					m_Zeile = "P|";
					// The patient sequence is the array index plus 1, so skipped records without a
					// kit leave gaps in the numbering.
					m_Zeile+=string.Format("{0:d}||||",(idx + 1));
					m_Zeile+=chip.Name + "^" + chip.Vorname + "||";
					if(Bio_Frame.Ini.Version_Vet)
					{
						if(chip.Sex_Male)
							m_Zeile += String.Format("{0:D}(m)", (chip.GeburtsDatum.Year-1980));
						else
							m_Zeile += String.Format("{0:D}(f)", (chip.GeburtsDatum.Year-1980));
					}
					else
					{
						// A birth date is written as yyyyMMdd. Without one, PatID is written.
						if(chip.GeburtsDatum != DateTime.MinValue)
							m_Zeile += chip.GeburtsDatum.ToString("yyyyMMdd");
						else
							m_Zeile += chip.PatID;
					}
					Export_File.WriteLine(m_Zeile);

					m_Zeile = "O|1|";
					m_Zeile+=chip.AuftragsNummer + "|";
					// LfdNr is split into two components: 1 + (LfdNr-1)/12, then 1 + (LfdNr-1)%12
					// padded to two digits. LfdNr 13 gives "2^01", and LfdNr 12 gives "1^12".
					m_Zeile+=string.Format("{0:d}^{1:d2}|",(1+(chip.LfdNr-1)/12), (1+((chip.LfdNr-1)%12)));
					m_Zeile+="^^^"+ Bio_Frame.Ini.m_Kits[chip.TestKit].Bezeichnung;
					m_Zeile+="|R|";
					// An unset order date leaves the last field empty.
					if(chip.AuftragsDatum != DateTime.MinValue)
						m_Zeile+= chip.AuftragsDatum.ToString("yyyyMMdd");
					Export_File.WriteLine(m_Zeile);

					string nl = String.Empty;
					int n_start = 8;
					if (Bio_Frame.Ini.m_Kits[chip.TestKit].StreifenStart != 0)
					{
						n_start = Bio_Frame.Ini.m_Kits[chip.TestKit].StreifenStart;
					}
					int n_end = Bio_Frame.Ini.m_Kits[chip.TestKit].Streifenzahl;
					// Remove background and isotype
                    if (Bio_Frame.Ini.m_Kits[chip.TestKit].Streifenzahl == 33)
					{
						n_start = 1;
						n_end -= 2;
					}
					for(int kit_sub = n_start;kit_sub < n_end;kit_sub++)
					{
						// Result records are numbered from 1 within each order. Unlike the text
						// export, they include allergens with empty names.
						m_Zeile = String.Format("R|{0:d}|", (kit_sub - n_start + 1));
                        m_Zeile += "^^^" + Bio_Frame.Ini.m_Kits[chip.TestKit].Allergen[kit_sub] + "|";
						double uwert = chip.GetUwert(kit_sub);
						if(uwert > 10)
                            nl = String.Format("{0:D}", (int)uwert);
                        else
						{
							if(uwert > 1)
								nl = String.Format("{0:F1}",uwert);
							else
								nl = String.Format("{0:F2}",uwert);
						}
                        // The comma is replaced so that the value always uses a period, whatever
                        // the culture used by the formatting above.
                        nl = nl.Replace(',', '.');
                        // Every value carries the unit kU/l and the status F, and it is followed
                        // by the chip's timestamp.
                        m_Zeile += nl + "|kU/l||||F|||";
                        m_Zeile += chip.ZeitStempel.ToString("yyyyMMddHHmmss");

						Export_File.WriteLine(m_Zeile);
					}
				}
				m_Zeile = "L|1|N";
				Export_File.WriteLine(m_Zeile);

				Export_File.Close();
			}
		}
		/// <summary>
		/// Fills a new Excel workbook through COM interop with the same layout as the text export.
		/// Header rows come first, then data rows, and the workbook is saved with SaveAs. The
		/// export stops with a warning when Excel cannot be started or reports a version that is
		/// not listed.
		/// </summary>
		public void Datei_Export_XLS(string exp_filename)
		{
            // Use XL for TXT2XLS conversion
            Microsoft.Office.Interop.Excel.Application x_app = null;
            string excelVersion;

            try
            {
                // Creating the application throws when Excel cannot be started through COM. The
                // catch then shows message 17 and returns.
                x_app = new Microsoft.Office.Interop.Excel.Application();
                excelVersion = x_app.Version;
            }

            catch
            {
                MessageBoxButtons msgbuttons = MessageBoxButtons.OK;
                MessageBox.Show(Bio_Frame.Ini.m_MsgBoxText[17] + "(Exception)", Bio_Frame.Ini.m_MsgBoxCaption[17], msgbuttons, MessageBoxIcon.Warning);
                return;
            }

            // Only the version strings 12.0, 14.0, 15.0, 16.0 and 17.0 are accepted. Any other
            // version is shown in the warning before Excel is closed.
            if ((excelVersion != "12.0") &&
                (excelVersion != "14.0") &&
                (excelVersion != "15.0") &&
                (excelVersion != "16.0") &&
                (excelVersion != "17.0")
                )
            {
                MessageBoxButtons msgbuttons = MessageBoxButtons.OK;
                MessageBox.Show(Bio_Frame.Ini.m_MsgBoxText[17] + "(" + excelVersion + ")", Bio_Frame.Ini.m_MsgBoxCaption[17], msgbuttons, MessageBoxIcon.Warning);
                x_app.Quit();
                return;
            }

            // Excel is made visible while the sheet is being filled.
            x_app.Visible = true;

			Microsoft.Office.Interop.Excel._Workbook x_book;
			Microsoft.Office.Interop.Excel._Worksheet x_sheet;

			x_book = x_app.Workbooks.Add(Type.Missing);
			x_sheet = (Microsoft.Office.Interop.Excel._Worksheet)x_book.ActiveSheet;
			x_sheet.Cells[1,1] = "Timestamp";
			// Excel rows and columns start at 1. line_index counts the header rows written so far.
			int line_index = 1;

			for(int idx = 0;idx < 180;idx++)
			{
				bool found = false;
				for(int idx_rec = 0; idx_rec < m_TotalRecords; idx_rec++)
				{
					if(((Bio_Chip)ChipArray[idx_rec]).TestKit == idx)
					{
						found = true;
						idx_rec = m_TotalRecords;
					}
				}
				if(found)
				{
					x_sheet.Cells[line_index,1] = Bio_Frame.Ini.m_Formtext[0];
					x_sheet.Cells[line_index,2] = Bio_Frame.Ini.m_Formtext[1];
					x_sheet.Cells[line_index,3] = Bio_Frame.Ini.m_Formtext[3];
					x_sheet.Cells[line_index,4] = Bio_Frame.Ini.m_Formtext[4];
					x_sheet.Cells[line_index,5] = Bio_Frame.Ini.m_Listtext[2];
					x_sheet.Cells[line_index,6] = Bio_Frame.Ini.m_Formtext[6];
                    x_sheet.Cells[line_index,7] = Bio_Frame.Ini.m_Formtext[7];
                    // Column 8 holds the kit name, and the allergen names start in column 9.
                    x_sheet.Cells[line_index,8] = Bio_Frame.Ini.m_Kits[idx].Bezeichnung;
					int n_start = 8;
					if (Bio_Frame.Ini.m_Kits[idx].StreifenStart != 0)
					{
						n_start = Bio_Frame.Ini.m_Kits[idx].StreifenStart;
					}
					int n_end = Bio_Frame.Ini.m_Kits[idx].Streifenzahl;
					// Remove background and isotype
                    if (Bio_Frame.Ini.m_Kits[idx].Streifenzahl == 33)
					{
						n_start = 1;
						n_end -= 2;
					}
					// num_streifen is one more than the allergen count, so Bckg lands right after
					// the last allergen. For example, indices 8 to 19 fill columns 9 to 20,
					// num_streifen is 13, and Bckg goes to column 21.
					int num_streifen = n_end - n_start + 1;
					// Unlike the text export, allergens with empty names still get their own
					// column here.
					for(int kit_sub = n_start;kit_sub < n_end;kit_sub++)
						x_sheet.Cells[line_index,kit_sub-n_start+9] = Bio_Frame.Ini.m_Kits[idx].Allergen[kit_sub];
					// Offer isotype and background for simple and threefold kit
					if(Bio_Frame.Ini.m_Kits[idx].Streifenzahl == 33)
					{
						x_sheet.Cells[line_index,8+num_streifen] = "Bckg";
						x_sheet.Cells[line_index,9+num_streifen] = "S3";
						x_sheet.Cells[line_index,10+num_streifen] = "S2";
						x_sheet.Cells[line_index,11+num_streifen] = "S1";
                    }
                    else
                    {
						x_sheet.Cells[line_index,8+num_streifen] = "Bckg";
						x_sheet.Cells[line_index,9+num_streifen] = "S5";
						x_sheet.Cells[line_index,10+num_streifen] = "S4";
						x_sheet.Cells[line_index,11+num_streifen] = "S3";
						x_sheet.Cells[line_index,12+num_streifen] = "S2";
						x_sheet.Cells[line_index,13+num_streifen] = "S1";
					}
					line_index++;
				}
			}

			// Data rows start at row idx + line_index. With two header rows, line_index is 3, so
			// record 0 goes to row 3.
			for(int idx = 0; idx < m_TotalRecords; idx++)
			{
				Bio_Chip chip =(Bio_Chip)ChipArray[idx];
				if (chip.TestKit < 0) continue;

				// The first column joins the timestamp and the program version with a "V" between
				// them.
				x_sheet.Cells[idx+line_index,1] = chip.ZeitStempel.ToString()+ "V" + chip.ProgrammVersion;
				x_sheet.Cells[idx+line_index,2] = String.Format("{0:d}", chip.LfdNr);
				x_sheet.Cells[idx+line_index,3] = chip.Name;
				x_sheet.Cells[idx+line_index,4] = chip.Vorname;
				if(Bio_Frame.Ini.Version_Vet)
				{
					if(chip.Sex_Male)
						x_sheet.Cells[idx+line_index,5] = String.Format("{0:D}(m)", (chip.GeburtsDatum.Year-1980));
					else
						x_sheet.Cells[idx+line_index,5] = String.Format("{0:D}(f)", (chip.GeburtsDatum.Year-1980));
				}
				else
				{
					if(chip.GeburtsDatum != DateTime.MinValue)
						x_sheet.Cells[idx+line_index,5] = chip.GeburtsDatum.ToShortDateString();
					else
						x_sheet.Cells[idx+line_index,5] = chip.PatID;
				}
				x_sheet.Cells[idx+line_index,6] = chip.AuftragsNummer;
				x_sheet.Cells[idx+line_index,7] = chip.AuftragsDatum.ToShortDateString();

                x_sheet.Cells[idx+line_index,8] = Bio_Frame.Ini.m_Kits[chip.TestKit].Bezeichnung;
				int n_start = 8;
				if (Bio_Frame.Ini.m_Kits[chip.TestKit].StreifenStart != 0)
				{
					n_start = Bio_Frame.Ini.m_Kits[chip.TestKit].StreifenStart;
				}
				int n_end = Bio_Frame.Ini.m_Kits[chip.TestKit].Streifenzahl;
				if (Bio_Frame.Ini.m_Kits[chip.TestKit].Streifenzahl == 33)
				{
					n_start = 1;
					n_end -= 2;
				}
				int num_streifen = n_end - n_start + 1;
				string nl = string.Empty;
				for(int kit_sub = n_start;kit_sub < n_end;kit_sub++)
				{
					double uwert = chip.GetUwert(kit_sub);
					if(uwert > 10)
						nl = String.Format("{0:D}",  (int)uwert);
					else
					{
						if(uwert > 1)
							nl = String.Format("{0:F1}", uwert);
						else
							nl = String.Format("{0:F2}", uwert);
					}
					// Values use the same three-level formatting as the text export and are stored
					// as strings.
					x_sheet.Cells[idx+line_index,kit_sub-n_start+9] = nl;
				}
				// For chips flagged Is_Chip33, four trailing cells hold the background and the
				// gray values of indices 32, 31 and 0. Other chips get six cells: the background
				// and indices 4 down to 0.
				if(chip.Is_Chip33)
				{
					x_sheet.Cells[idx+line_index,8+num_streifen] = String.Format("{0:F1}", chip.hintergrund);
					x_sheet.Cells[idx+line_index,9+num_streifen] = String.Format("{0:F1}", chip.GetGrauwert(32));
					x_sheet.Cells[idx+line_index,10+num_streifen] = String.Format("{0:F1}", chip.GetGrauwert(31));
					x_sheet.Cells[idx+line_index,11+num_streifen] = String.Format("{0:F1}", chip.GetGrauwert(0));
				}
				else
				{
					x_sheet.Cells[idx+line_index,8+num_streifen] = String.Format("{0:F1}", chip.hintergrund);
					x_sheet.Cells[idx+line_index,9+num_streifen] = String.Format("{0:F1}", chip.GetGrauwert(4));
					x_sheet.Cells[idx+line_index,10+num_streifen] = String.Format("{0:F1}", chip.GetGrauwert(3));
					x_sheet.Cells[idx+line_index,11+num_streifen] = String.Format("{0:F1}", chip.GetGrauwert(2));
					x_sheet.Cells[idx+line_index,12+num_streifen] = String.Format("{0:F1}", chip.GetGrauwert(1));
					x_sheet.Cells[idx+line_index,13+num_streifen] = String.Format("{0:F1}", chip.GetGrauwert(0));
				}
			}
			try
			{
				// Saved in the workbook format chosen by xlWorkbookNormal, in shared access mode.
				// A failed save is caught and its message shown, and Excel is closed anyway.
				x_book.SaveAs(exp_filename,
					Microsoft.Office.Interop.Excel.XlFileFormat.xlWorkbookNormal,
					Type.Missing,
					Type.Missing,
					false,
					false,
					Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlShared,
					Microsoft.Office.Interop.Excel.XlSaveConflictResolution.xlLocalSessionChanges,
					Type.Missing,
					Type.Missing,
					Type.Missing,
					Type.Missing);

            }
			catch(Exception x)
			{
				string x_str=x.ToString();
				MessageBox.Show(x.Message);
			}

            // Excel is closed after the save attempt, whether the save succeeded or not.
            x_app.Quit();
        }
	}
}
