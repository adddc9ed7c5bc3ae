/*
 * Reads a data set of patient records from the file named in m_CurrentFilename with a hand-written
 * tag scanner, and writes single elements when a data set is saved. Read_from_XMLFile walks the
 * root element's software info, timestamp and patient blocks, creating one record per patient and
 * handing each assay block to ReadXMLAssay. Both pull tokens through XML_GetNextItem, which leaves
 * the whole tag, its name and the text before it in the shared fields m_XMLnextItem,
 * m_XMLshortItem and m_XMLInterim, while m_aktChip holds the record being filled. An element's
 * value is therefore taken from m_XMLInterim after its closing tag has been fetched. Structural
 * errors go through XML_Abbruch, which shows a reason number and returns false; exceptions end the
 * read with false and no message.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Globalization;


namespace Dalnerel
{
	public partial class Bio_DataSet
	{
		// Bio_DataSet_XmlReading.cs
		// Klasse, die Datensätze verwaltet. Datensätze können aus einer XML-Datei
		// eingelesen und in eine XML-Datei geschrieben werden.

		//==========================================================
		private bool Read_from_XMLFile()
		{
			// Gliederung:
			// 1.Softwareinfo
			// 2.Timestamp (optional)
			// 3.Patientenblock
			//   a. Patient Name/Vorname
			//   b. Veranlasser
			//   c. Auftragsnummer (optional)
			//   b. TestKit mit dem Einzeltest
			//      als Antigen oder als Allergen

			// Definition: xml_assay: subelement of patient, may occur only once so far

			m_previous_softwareinfo = string.Empty;

			// Not reset per patient, so once any patient in the file has had an assay, it stays
			// true for all later patients.
			bool xmlAssayOccured = false;	// found one assay block
			// Set when a patient block closes before any assay has been read in the file; it
			// decides the final Zustand below.
			bool OldFormat = false;		// not a dalnerel xml file

			//===========================================================================
			try 
			{
				// Any exception thrown while reading, including a failed number conversion in
				// ReadXMLAssay, reaches the outer catch and returns false without a message box.
				using( StreamReader sr = File.OpenText(m_CurrentFilename) )
				{	
					//===========================================================================
					if (!XML_GetNextItem(sr)) return XML_Abbruch(0);
					// The first token must be the XML declaration, whose short name is "?xml";
					// otherwise reason 0.
					if (m_XMLshortItem != "?xml") return XML_Abbruch(0);
					if (!XML_GetNextItem(sr)) return XML_Abbruch(0);
					// The second token must open the root element named by xml_header; otherwise
					// reason 1.
					if (m_XMLshortItem != xml_header) return XML_Abbruch(1);
							
					if (!XML_GetNextItem(sr)) return XML_Abbruch(2);
					// Top-level loop: each pass handles one element and then fetches the next
					// token, until the root's closing tag appears; tags it does not know are
					// passed over one token at a time.
					while (m_XMLshortItem != c_sl+xml_header)
					{	// Read Softwareinfo
						if (m_XMLshortItem == xml_softwareinfo)
						{
							if (!XML_GetNextItem(sr)) return XML_Abbruch(2);
							if (m_XMLshortItem != c_sl+xml_softwareinfo) return XML_Abbruch(3);
							// A version such as "5.01.52" splits into "5", "01", "52"; 52 lies in
							// 49..56, so the file is rejected with reason 6, while "5.01.48"
							// passes. A non-numeric third part throws and ends the read silently.
							string[] numbers = m_XMLInterim.Split(new char[] {'.'});
							// Wenn die Interim im Format x.xx.yy vorliegt (wie üblich)
							// wird geprüft, ob yy zwischen 49 und 56 liegt: dann Abbruch
							if (numbers.Length == 3)
								if (numbers[0] == "5")
									if (numbers[1] == "01")
										if (Convert.ToInt32(numbers[2]) >= 49)
											if (Convert.ToInt32(numbers[2]) <= 56)
												return XML_Abbruch(6);

							// The version "6.03.03" is not stored, so m_previous_softwareinfo
							// keeps its earlier value, which is empty unless another softwareinfo
							// element came first.
							if (m_XMLInterim != "6.03.03")		// jump over an unlucky version number
								m_previous_softwareinfo = m_XMLInterim;
						}
											
						//===========================================================================
						else if (m_XMLshortItem == xml_timestamp)
						{
							if (!XML_GetNextItem(sr)) return XML_Abbruch(2);
							if (m_XMLshortItem != c_sl+xml_timestamp) return XML_Abbruch(3);
							// The parse result is ignored; on failure m_previous_timestamp is set
							// to DateTime.MinValue and reading goes on.
							DateTime.TryParseExact(m_XMLInterim, xml_timestampformat,
													null, DateTimeStyles.AssumeLocal, out m_previous_timestamp);
						}
										
						//===========================================================================
						// Patient und Test einlesen
						else if (m_XMLshortItem == xml_patient)
						{
							// Each patient element creates one new write-protected record, which
							// becomes the target of all following setters until the next patient.
							m_aktChip = AddNewRecord();
							m_aktChip.Set_Schreibschutz();
							// The patient ID is the text between the first and the last quote of
							// the whole tag: id="A7" gives A7, while id="" or a single quote gives
							// an empty ID; a tag without quotes aborts with reason 4.
							int first = m_XMLnextItem.IndexOf('\"');
							int last = m_XMLnextItem.LastIndexOf('\"');
							if (last < 0) return XML_Abbruch(4);
							if (last > (first+1))
								m_aktChip.SetPatID(m_XMLnextItem.Substring(first+1, last-first-1));
							else
								m_aktChip.SetPatID(string.Empty);

							// Read Patient:
							if (!XML_GetNextItem(sr)) return XML_Abbruch(2);
							// Patient loop: the same one-token-per-pass pattern as the top level,
							// ending at the patient's closing tag.
							while ((m_XMLshortItem != c_sl+xml_patient) )
							{
								if (m_XMLshortItem == xml_name)
								{
									if (!XML_GetNextItem(sr)) return XML_Abbruch(2);
									if (m_XMLshortItem != c_sl+xml_name) return XML_Abbruch(3);
									m_aktChip.SetName(m_XMLInterim);
								}
								else if (m_XMLshortItem == xml_firstname)
								{
									if (!XML_GetNextItem(sr)) return XML_Abbruch(2);
									if (m_XMLshortItem != c_sl+xml_firstname) return XML_Abbruch(3);
									m_aktChip.SetVorname(m_XMLInterim);
								}
										
								//===========================================================================
								else if(m_XMLshortItem == xml_dob)
								{
									// Unlike the other branches, the dob, dateoforder, from and
									// onumber branches return false without the XML_Abbruch
									// message box.
									if (!XML_GetNextItem(sr)) return false;
									if (m_XMLshortItem != c_sl+xml_dob) return false;
									try
									{
										// A parsable date, read with the current culture, replaces
										// any ID from the tag with an empty one; text that cannot
										// be parsed becomes the patient ID, and the birth date
										// becomes DateTime.MinValue.
										m_aktChip.SetGeburtsDatum(DateTime.Parse(m_XMLInterim, null, DateTimeStyles.AssumeLocal));
										m_aktChip.SetPatID(string.Empty);
									}
									catch
									{
										m_aktChip.SetGeburtsDatum(DateTime.MinValue);
										m_aktChip.SetPatID(m_XMLInterim);
									}
								}
										
								else if(m_XMLshortItem == xml_dateoforder)
								{
									if (!XML_GetNextItem(sr)) return false;
									if (m_XMLshortItem != c_sl+xml_dateoforder) return false;
									DateTime datum = new DateTime();
									// The date must be exactly eight digits such as 20240131; any
									// other text stores DateTime.MinValue as the order date.
									DateTime.TryParseExact(m_XMLInterim, "yyyyMMdd",
															null, DateTimeStyles.AssumeLocal, out datum);
									m_aktChip.SetAuftragsDatum(datum);
								}
								else if(m_XMLshortItem == xml_from)
								{
									if (!XML_GetNextItem(sr)) return false;
									if (m_XMLshortItem != c_sl+xml_from) return false;
									m_aktChip.SetHerkunft(m_XMLInterim);
								}
								else if(m_XMLshortItem == xml_onumber)
								{
									if (!XML_GetNextItem(sr)) return false;
									if (m_XMLshortItem != c_sl+xml_onumber) return false;
									m_aktChip.SetAuftragsNummer(m_XMLInterim);
								}
										
								//===========================================================================
								// read assay
								else if (m_XMLshortItem == xml_assay)
								{
									// ReadXMLAssay returns with the assay's closing tag as the
									// current token; any failure inside it is reported here as
									// reason 5.
									if (!ReadXMLAssay(sr)) return XML_Abbruch(5);
									xmlAssayOccured = true;
								}
								if (!XML_GetNextItem(sr)) return XML_Abbruch(2);
							}
							// Since xmlAssayOccured carries over from earlier patients, only
							// patients read before the first assay can make the file count as old
							// format.
							OldFormat |= !xmlAssayOccured;
							if (xmlAssayOccured) m_aktChip.SetStandardGrau();
						}
						if (!XML_GetNextItem(sr)) return XML_Abbruch(2);
					}
					if (m_XMLshortItem != c_sl+xml_header) return XML_Abbruch(2);

					//===========================================================================
					if (m_TotalRecords > 0)
					{
						// OldFormat is checked second, so it overrides the "read from file" state
						// when both apply.
						if (xmlAssayOccured) Zustand = Zustand_Gelesen_von_Datei;
						if (OldFormat) Zustand = Zustand_Halbfertig;
						// Selects the first record as current, with a 1-based number and a 0-based
						// index, and marks the freshly read set as unmodified.
						m_CurRecNr = 1;
						m_CurRecIndex = 0;
						m_aktChip = (Bio_Chip)ChipArray[0];
						m_modified = false;
					}
					else
					{
						// A file without any patient leaves an empty set with no current file
						// name.
						m_CurrentFilename = string.Empty;
						Zustand = Zustand_Leer;
					}
					sr.Close();
					// The main frame is told about the new data set only after a successful read,
					// both for filled and for empty sets.
					Bio_Frame.m_MainFrame.NewDataSet();
					return true;
				}
			}	// end try
			catch
			{	return false;
			}
		}	// End of Read_from_XMLFile

		//==================================================================================
		private bool XML_GetNextItem(StreamReader sr)
		{
			// parse the document: alternatingly return the contents as m_xmlNextItem 
			// and its name as m_xmlShortItem and write the stuff inbetween into m_xmlInterim
			char zchn = '\0';
			// StreamReader.Read returns -1 at the end of the stream, which becomes 65535 when cast
			// to char, so this value serves as the end marker.
			char EOF_CHAR = (char)65535;

			m_XMLInterim = string.Empty;

			try
			{
				while ( !( zchn == '<' || zchn == EOF_CHAR ) )
				{	
					zchn = (char)sr.Read();
					// Every character before the next '<' is collected as the text between two
					// tags, so after reading "Doe</name>" m_XMLInterim holds "Doe".
					if (zchn != '<') m_XMLInterim += zchn.ToString();
				}
			}
			catch
			{
				return false;
			}

			// Trimming drops the line breaks and indentation between tags, so an element holding
			// only whitespace yields an empty string.
			m_XMLInterim = m_XMLInterim.Trim();
			// Reaching the end before another '<' returns false; every caller treats that as a
			// structural error.
			if (zchn == EOF_CHAR) return false;
			else
			{
				// The tag text starts with the '<' that ended the scan.
				m_XMLnextItem = string.Empty + zchn.ToString();
				try
				{
					// The tag is read up to and including '>'; a '>' inside an attribute value
					// would end the tag early. A file that ends inside the tag ends the reading.
					while (zchn != '>')
					{	
						zchn = (char)sr.Read();
						if (zchn == EOF_CHAR) return false;
						m_XMLnextItem += zchn.ToString();
					}
				}
				catch
				{
					return false;
				}

				int i = m_XMLnextItem.IndexOf(' ');
				if (i < 0) i = m_XMLnextItem.Length - 1;
				// The name runs from after '<' to the first space, or to before '>': "<patient
				// id=\"7\">" gives "patient", and "</name>" gives "/name", which is why closing
				// tags are compared with c_sl plus the name.
				m_XMLshortItem = m_XMLnextItem.Substring(1, i-1);
				return true;
			}
		}	// End of XML_GetNextItem
		
		//==================================================================
		private bool ReadXMLAssay (StreamReader sr)
		{	// called after receiving the tag "<assay" and before "</assay>"
			// subelements are xml_name and standards or single tests

			// <assay name="screen2" kit="3" values="3" >
			// <testname> Antigen
			//		Block between 2 antigens: occupied by streifenZahl/2
			//		Amount of blocks: <values>
			//		Sequence assumed first -> last
			//   Comment 

			int i = m_XMLnextItem.IndexOf("kit");
			// The kit number is the text between the first two quotes after "kit": for kit="3"
			// values="3" the record gets test kit 3. Without "kit" the assay fails.
			if (i < 0) return false;
			string rest = m_XMLnextItem.Substring(i + 3);
			i = rest.IndexOf( '\"' );
			rest = rest.Substring(i+1);
			int ende = rest.IndexOf( '\"' );
			string s = rest.Substring(0, ende);
			m_aktChip.SetTestKit(Convert.ToInt32(s));

			// Bars of single tests start at index 8, unless the kit's StreifenStart in the ini
			// settings gives another start.
			int ShortKitStart = 8;
			if (Bio_Frame.Ini.m_Kits[m_aktChip.TestKit].StreifenStart != 0 )
			{
				ShortKitStart = Bio_Frame.Ini.m_Kits[m_aktChip.TestKit].StreifenStart;
			}
			// "values" is searched only in the text after the kit value, so it must follow the kit
			// attribute in the tag.
			i = rest.IndexOf("values");
			if (i < 0) return false;
			rest = rest.Substring(i + 6);
			i = rest.IndexOf( '\"' );
			rest = rest.Substring(i+1);
			ende = rest.IndexOf( '\"' );
			s = rest.Substring(0, ende);
			int value = Convert.ToInt32(s);
			// More than 20 values selects the 33 layout, with tests from index 1 and value+3 bars
			// (30 gives 33); otherwise value+8 bars (3 gives 11).
			if (value > 20)
			{
				m_aktChip.SetChip33();
				ShortKitStart = 1;
				m_aktChip.SetStreifenZahl(value+3);
			}
			else
				m_aktChip.SetStreifenZahl(value+8);
				
			// Assay loop: same pattern as the patient loop, ending at the assay's closing tag.
			if (!XML_GetNextItem(sr)) return false;		/* zur Aufnahme des 1. inneren Elements */
			while (m_XMLshortItem != c_sl+xml_assay)
			{
				if (m_XMLshortItem == xml_name)
				{
					if (!XML_GetNextItem(sr)) return false;
					// The assay name is checked for its closing tag but not stored.
					if (m_XMLshortItem != c_sl+xml_name) return false;
				}
				else if (m_XMLshortItem == xml_timestamp)
				{

					if (!XML_GetNextItem(sr)) return false;
					if (m_XMLshortItem != c_sl+xml_timestamp) return false;
					DateTime ts;
					DateTime.TryParseExact(m_XMLInterim, xml_timestampformat,
											null, DateTimeStyles.AssumeLocal, out ts);
					m_aktChip.ZeitStempel = ts;
				}
				else if (m_XMLshortItem == xml_softwareinfo)
				{
					if (!XML_GetNextItem(sr)) return false;
					if (m_XMLshortItem != c_sl+xml_softwareinfo) return false;
					m_aktChip.ProgrammVersion = m_XMLInterim;
				}
				else if (m_XMLshortItem == xml_source)
				{
					if (!XML_GetNextItem(sr)) return false;
					if (m_XMLshortItem != c_sl+xml_source) return false;
					m_aktChip.SetSource(m_XMLInterim);
				}
				else if (m_XMLshortItem == xml_bitmapname)
				{
					if (!XML_GetNextItem(sr)) return false;
					if (m_XMLshortItem != c_sl+xml_bitmapname) return false;
					m_aktChip.SetBitmapFilename(m_XMLInterim);
				}
				else if (m_XMLshortItem == xml_bardist)
				{
					if (!XML_GetNextItem(sr)) return false;
					if (m_XMLshortItem != c_sl+xml_bardist) return false;
					// The bar distance is stored in tenths: 125 in the file becomes 12.5.
					m_aktChip.streifenAbstand = (float)(Convert.ToInt32(m_XMLInterim) / 10d);
				}
				else if (m_XMLshortItem == xml_quality)
				{
					if (!XML_GetNextItem(sr)) return false;
					if (m_XMLshortItem != c_sl+xml_quality) return false;
					m_aktChip.SetInvalid(Convert.ToInt32(m_XMLInterim));
				}
				else if (m_XMLshortItem == xml_comment)
				{
					if (!XML_GetNextItem(sr)) return false;
					if (m_XMLshortItem != c_sl+xml_comment) return false;
					m_aktChip.Comment.SetText(m_XMLInterim);
				}
				else if (m_XMLshortItem == xml_feed)
				{
					if (!XML_GetNextItem(sr)) return false;
					if (m_XMLshortItem != c_sl+xml_feed) return false;
					// The feed value sets the start of bar 0, which the position loop below uses
					// as the base for every bar.
					m_aktChip.SetVon(Convert.ToInt32(m_XMLInterim), 0);
				}
				else if (m_XMLshortItem == xml_bckgnd)
				{
					if (!XML_GetNextItem(sr)) return false;
					if (m_XMLshortItem != c_sl+xml_bckgnd) return false;
					m_aktChip.hintergrund = Convert.ToInt32(m_XMLInterim);
				}
				else if (m_XMLshortItem == xml_bckgnd + "_c")
				{
					if (!XML_GetNextItem(sr)) return false;
					if (m_XMLshortItem != c_sl+xml_bckgnd + "_c") return false;
					m_aktChip.korrigierterHintergrund = Convert.ToInt32(m_XMLInterim);
				}

				// Professional Block for each test between two antigens
				else if (m_XMLshortItem == xml_standard)
				{
					int j = 0;		// j counts the single tests
					i = m_XMLnextItem.IndexOf("number") + 6;
					rest = m_XMLnextItem.Substring(i);
					i = rest.IndexOf( '\"' ) + 1;
					// Only the single character after the first quote is read, so number="2" gives
					// test 2 and bar index 1.
					j = Convert.ToInt32(rest.Substring(i,1));
					int streifenIndex = j-1;
					// In the 33 layout only standards 3, 4 and 5 are accepted, mapped to bars 0,
					// 31 and 32; any other number fails the assay.
					if (m_aktChip.Is_Chip33)
					{
						switch (j)
						{
							case 3:
								streifenIndex = 0;
								break;
							case 4:
							case 5:
								streifenIndex = j+27;
								break;
							default:
								return false;
						}
					}

					if (!XML_GetNextItem(sr)) return false;
					while (m_XMLshortItem != c_sl+xml_standard)
					{
						if (m_XMLshortItem == xml_konz)
						{
							if (!XML_GetNextItem(sr)) return false;
							if (m_XMLshortItem != c_sl+xml_konz) return false;
							double r;
							// The concentration is split by hand at '.' or ',', so both separators
							// work regardless of culture: "12.5" gives 12 + 5/10 = 12.5, and
							// "3,25" gives 3 + 25/100 = 3.25.
							int k = m_XMLInterim.IndexOf('.');
							if (k < 0) k = m_XMLInterim.IndexOf(',');
							if (k < 0)
								r = Convert.ToInt32(m_XMLInterim);
							else
							{
								rest = m_XMLInterim.Substring(0,k);
								r = Convert.ToInt32(rest);
								rest = m_XMLInterim.Substring(k+1);
								r += (Convert.ToInt32(rest) / Math.Pow(10, rest.Length));
							}
							m_aktChip.SetUwert(r, streifenIndex);
						}
						else if(m_XMLshortItem == xml_gray)
						{
							if (!XML_GetNextItem(sr)) return false;
							if (m_XMLshortItem != c_sl+xml_gray) return false;
							m_aktChip.SetGrauwert(Convert.ToInt32(m_XMLInterim), streifenIndex);
						}
						else if(m_XMLshortItem == xml_gray+"_c")
						{
							if (!XML_GetNextItem(sr)) return false;
							if (m_XMLshortItem != c_sl+xml_gray+"_c") return false;
							m_aktChip.SetKorrGrauwert(Convert.ToInt32(m_XMLInterim), streifenIndex);
						}
						else if(m_XMLshortItem == xml_bckgnd)
						{
							if (!XML_GetNextItem(sr)) return false;
							if (m_XMLshortItem != c_sl+xml_bckgnd) return false;
							m_aktChip.SetHintwert(Convert.ToInt32(m_XMLInterim), streifenIndex);
						}
						if (!XML_GetNextItem(sr)) return false;
					}	// while not </standard>
				}	// read standard
				
				// Professional Block for each amount
				else if (m_XMLshortItem == xml_allergen
					|| m_XMLshortItem == xml_antigen)
				{
					double r;
					int j = 0;		// j counts the single tests
					i = m_XMLnextItem.IndexOf("location") + 8;
					rest = m_XMLnextItem.Substring(i);
					i = rest.IndexOf( '\"' ) + 1;
					// The location is the text from the first quote after "location" to the last
					// quote of the tag; it is shifted by the kit's start, so location 1 becomes
					// bar 8 with the default start and bar 1 in the 33 layout.
					j = Convert.ToInt32(rest.Substring(i,rest.LastIndexOf('\"')-i));
					j += ShortKitStart-1;

					if (!XML_GetNextItem(sr)) return false;
					while (m_XMLshortItem != c_sl+xml_allergen
						&& m_XMLshortItem != c_sl+xml_antigen)
					{
						if (m_XMLshortItem == xml_name)
						{
							if (!XML_GetNextItem(sr)) return false;
							if (m_XMLshortItem != c_sl+xml_name) return false;
						}
						else if (m_XMLshortItem == xml_gray)
						{
							if (!XML_GetNextItem(sr)) return false;
							if (m_XMLshortItem != c_sl+xml_gray) return false;
							m_aktChip.SetGrauwert(Convert.ToInt32(m_XMLInterim), j);
						}
						else if (m_XMLshortItem == xml_gray + "_c")
						{
							if (!XML_GetNextItem(sr)) return false;
							if (m_XMLshortItem != c_sl+xml_gray + "_c") return false;
							m_aktChip.SetKorrGrauwert(Convert.ToInt32(m_XMLInterim), j);
						}
						else if (m_XMLshortItem == xml_bckgnd)
						{
							if (!XML_GetNextItem(sr)) return false;
							if (m_XMLshortItem != c_sl+xml_bckgnd) return false;
							m_aktChip.SetHintwert(Convert.ToInt32(m_XMLInterim), j);
						}
						else if (m_XMLshortItem == xml_konz)
						{
							if (!XML_GetNextItem(sr)) return false;
							if (m_XMLshortItem != c_sl+xml_konz) return false;
							int k = m_XMLInterim.IndexOf('.');
							if (k < 0) k = m_XMLInterim.IndexOf(',');
							if (k < 0)
								r = Convert.ToInt32(m_XMLInterim);
							else
							{
								rest = m_XMLInterim.Substring(0,k);
								r = Convert.ToInt32(rest);
								rest = m_XMLInterim.Substring(k+1);
								r += (Convert.ToInt32(rest) / Math.Pow(10, rest.Length));
							}
							m_aktChip.SetUwert(r, j);
						}
						else if (m_XMLshortItem == xml_class)
						{
							if (!XML_GetNextItem(sr)) return false;
							if (m_XMLshortItem != c_sl+xml_class) return false;
							m_aktChip.SetKlasse(Convert.ToInt32(m_XMLInterim), j);
						}
						if (!XML_GetNextItem(sr)) return false;
					}	// while not </allergen>
				}
				// Advances past the element just handled; unknown tags inside the assay are
				// skipped one token at a time.
				if (!XML_GetNextItem(sr)) return false;
			}	// while != "</assay>"

			// calculate positions for all bars
			for (int k = 0; k < m_aktChip.StreifenZahl; k++)
			{
				// Each bar's start is bar 0's start plus k times the distance, truncated: start 40
				// and distance 12.5 give bar 3 a start of 77 and an end of (int)(77.5 +
				// StreifenBreite).
				int erster = m_aktChip.MessStreifen[0].von;
				float abst = m_aktChip.streifenAbstand;
				m_aktChip.SetVon((int)(erster + k*abst), k);
				m_aktChip.SetBis((int)(erster + Bio_Frame.Ini.StreifenBreite + k*abst), k);
			}
			return true;
		}	// End of ReadXMLAssay
				
		/// <summary>
		/// Writes one element on its own line: indentation, the opening tag built from c_a, the
		/// item and c_e, the value, then the closing tag built from c_asl.
		/// </summary>
		private void writeXMLshortItem(StreamWriter sw, string item, string val, string einrueck)
		{
			string s = einrueck + c_a + item + c_e;
			// Every c_a inside the text is replaced with c_space, so the value cannot repeat the
			// marker that starts a tag.
			s += val.Replace(c_a, c_space) + c_asl + item + c_e;
			sw.WriteLine(s);
		}

		private void writeXMLshortItem(StreamWriter sw, string item, int val, string einrueck)
		{
			string s = einrueck + c_a + item + c_e;
			// {0:D} writes the plain integer, such as 42 or -7.
			s += string.Format("{0:D}", val) + c_asl + item + c_e;
			sw.WriteLine(s);
		}

		private void writeXMLshortItem(StreamWriter sw, string item, float val, string einrueck)
		{
			string s = einrueck + c_a + item + c_e;
			// Precision falls as the value grows: 12.7 is written as "12" (truncated), 2.34 as
			// "2.3" and 0.456 as "0.46". With no format provider the current culture may write a
			// comma, which the concentration reader also accepts.
			if (val > 10) s += string.Format("{0:D}", (int)val);
			else if (val > 1) s += string.Format("{0:F1}", val);
			else s += string.Format("{0:F2}", val);
			s += c_asl + item + c_e;
			sw.WriteLine(s);
		}

		private bool XML_Abbruch(int reason)
		{
			MessageBoxButtons b = MessageBoxButtons.OK;
			// Reason codes used by the reader: 0 no XML declaration, 1 wrong root, 2 stream ended,
			// 3 unexpected closing tag, 4 patient tag without quotes, 5 failed assay, 6 rejected
			// software version.
			MessageBox.Show("Error Reading XML-File, Reason: " + string.Format("{0:D}",reason),
				"Abort Reading XML", b ,
				MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
			return false;
		}	// End of XML_Abbruch

	}	// End of class Bio_DataSet
}	// End of namespace Dalnerel
