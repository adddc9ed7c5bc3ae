/*
 * Displays a release history in a rich text box by building one RTF document as a string and
 * assigning it to the box once, while the form is constructed. Releases are listed newest first,
 * each as a bold orange version heading followed by black item lines. The Close button only closes
 * the form.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;


namespace Dalnerel
{
    public partial class LatestChanges : Form
    {
        public LatestChanges()
        {
            InitializeComponent();

            // Must follow InitializeComponent, because rtbLatestChanges is null until the designer
            // code creates it; swapping the two lines would throw a NullReferenceException.
            enterText();

        }

        private void btClose_Click(object sender, EventArgs e)
        {
            Close(); 
        }

        /// <summary>
        /// Builds the whole document by appending RTF control words to one string, then hands it to
        /// the control in a single Rtf assignment, so the markup is parsed once rather than after
        /// each entry.
        /// </summary>
        private void enterText()
        {
            rtbLatestChanges.Clear();

            // The color table starts with a bare semicolon, which RTF treats as entry 0, the
            // default color; the listed colors therefore take indices 1 to 16, so cf1 selects
            // black and cf2 orange. Reordering or inserting entries shifts every index used below.
            string txtFile = "{\\rtf1\\pc {\\colortbl;" +
                                        "\\red0\\green0\\blue0;" +       // Cm1    black   Color
                                        "\\red255\\green140\\blue0;" +   // Cm2    orange  Color
                                        "\\red0\\green255\\blue255;" +   // Cm3    cyan    Color
                                        "\\red0\\green255\\blue0;" +     // Cm4    green   Color
                                        "\\red255\\green0\\blue255;" +   // Cm5    magenta Color
                                        "\\red255\\green0\\blue0;" +     // Cm6       red     Color
                                        "\\red255\\green255\\blue0;" +   // Cm7    yellow  Color
                                        "\\red255\\green255\\blue255;" + // Cm8    white   Color
                                        "\\red0\\green0\\blue128;" +     // Cm9    navy    Color
                                        "\\red0\\green128\\blue128;" +   // Cm10   dk cyan Color
                                        "\\red0\\green128\\blue0;" +     // Cm11   dk grn  Color
                                        "\\red128\\green0\\blue128;" +   // Cm12   dk prpl Color
                                        "\\red128\\green0\\blue0;" +     // Cm13      medium red
                                        "\\red128\\green128\\blue0;" +   // Cm14   olive   Color
                                        "\\red128\\green128\\blue128;" + // Cm15   dk gray Color
                                        "\\red192\\green192\\blue192;}";   // Cm16   lt gray Color
                
            // Font sizes are in half points: fs30 gives a 15 point title, fs24 below gives 12
            // points, and fs18 returns to 9 point body text; b0 ends the bold run.
            txtFile += "\\b \\fs30 Welcome to BIS - Dalnerel Imaging Software. \\b0 \\fs18 \\par";
            // A second par right after a paragraph leaves an empty line, which separates the
            // title, the intro and each release block.
            txtFile += "\\par";

            txtFile += "\\b \\fs24 These changes, modifications, or additions have been applied to BIS: \\b0 \\fs18 \\par";
            txtFile += "\\par";

            // Each release block repeats one pattern: a bold orange version heading, then cf1 to
            // switch back to black for its items. A new release goes above this block to keep the
            // newest-first order, and its number should match the version appended to the label in
            // the About form.
            txtFile += "\\b \\f1\\cb1\\cf2 6.03.03 \\b0 \\par";
            txtFile += "\\f1\\cb1\\cf1";                
            // Each item line is followed by a par so the next item starts on its own paragraph.
            txtFile += "{ •  Reevaluation if PID is changed.";                                                
            txtFile += "\\par";
            txtFile += "\\par";

            txtFile += "\\b \\f1\\cb1\\cf2 6.03.02 \\b0 \\par";
            txtFile += "\\f1\\cb1\\cf1";
            txtFile += "{ •  Restricted evaluation if standard is missing.";
            txtFile += "\\par";
            txtFile += "\\par";

            txtFile += "\\b \\f1\\cb1\\cf2 6.03.01 \\b0 \\par";
            txtFile += "\\f1\\cb1\\cf1";
            txtFile += "{ •  Improved evaluation if standards show high values.";
            txtFile += "\\par";
            txtFile += "\\par";

            // Releases with several changes list one line per change, each ended by its own par,
            // before the doubled par that closes the block.
            txtFile += "\\b \\f1\\cb1\\cf2 6.02.05 \\b0 \\par";
            txtFile += "\\f1\\cb1\\cf1";
            txtFile += "{ •  Added Latest Changes information.";
            txtFile += "\\par";
            txtFile += "{ •  Size of text entries Name and First Name limited to 20 characters.";
            txtFile += "\\par";
            txtFile += "{ •  Size of text entries Order # and Origin limited to 25 characters.";
            txtFile += "\\par";
            txtFile += "{ •  Size of text entries in doctor's address limited to 30 characters.";
            txtFile += "\\par";
            txtFile += "{ •  Position of panel is included in the title of the standard curve window.";
            txtFile += "\\par";
            txtFile += "{ •  Improved display of results on screen.";
            txtFile += "\\par";
            txtFile += "\\par";


            txtFile += "\\b \\f1\\cb1\\cf2 6.02.01 \\b0 \\par";
            txtFile += "\\f1\\cb1\\cf1";
            txtFile += "{ •  Checking of scanner type. Checks if the installed scanner is approved by Dalnerel.";
            txtFile += "\\par";
            txtFile += "{ •  Detection of glue residues on the panel. Improved evaluation, if residues exist.";
            txtFile += "\\par";
            txtFile += "\\par";

            txtFile += "\\b \\f1\\cb1\\cf2 6.01.35 \\b0 \\par";
            txtFile += "\\f1\\cb1\\cf1";
            txtFile += "{ •  No results, if the panel quality is insufficient.";
            txtFile += "\\par";
            txtFile += "{ •  Additional comment if panel quality is poor.";
            txtFile += "\\par";
            txtFile += "\\par";

            txtFile += "\\b \\f1\\cb1\\cf2 6.01.33 \\b0 \\par";
            txtFile += "\\f1\\cb1\\cf1";
            txtFile += "{ •  Improved presentation of autoimmune results on the monitor.";
            txtFile += "\\par";
            txtFile += "{ •  Additional display of english panel name, if translated panel name differs from english one.";
            txtFile += "\\par";
            txtFile += "\\par";

            txtFile += "\\b \\f1\\cb1\\cf2 6.01.29 \\b0 \\par";
            txtFile += "\\f1\\cb1\\cf1";
            txtFile += "{ •  Languages Estonian and Slovakian added.";
            txtFile += "\\par";
            txtFile += "{ •  All languages in the Customize-Menu are complemented by corresponding ISO 639-1 code.";
            txtFile += "\\par";
            txtFile += "\\par";

            txtFile += "\\b \\f1\\cb1\\cf2 6.01.25 \\b0 \\par";
            txtFile += "\\f1\\cb1\\cf1";
            txtFile += "{ •  Archive functions for blotphotos and hostout files of APEX machines.";
            txtFile += "\\par";
            txtFile += "\\par";

            txtFile += "\\b \\f1\\cb1\\cf2 6.01.17 \\b0 \\par";
            txtFile += "\\f1\\cb1\\cf1";      
            txtFile += "{ •  New panels added: Fungal Components, Insect Venoms Components, RecPollen-IT 10-I, Gulf Food 30.";
            txtFile += "\\par";
            txtFile += "\\par";

            txtFile += "\\b \\f1\\cb1\\cf2 6.01.11 \\b0 \\par";
            txtFile += "\\f1\\cb1\\cf1";
            txtFile += "{ •  New panel added: Atopic India 30.";
            txtFile += "\\par";
            txtFile += "{ •  Language Latvian added.";
            txtFile += "\\par";
            txtFile += "\\par";

            // Assigning Rtf makes the control parse the accumulated markup and replace its content
            // with the formatted result.
            rtbLatestChanges.Rtf = txtFile;
                        
        }

  
    }
}
