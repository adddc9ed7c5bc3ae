// Stand-in for FlexibleMessageBox (namespace TCD), an outside message box component that sizes
// itself to long texts and takes a font. A small replacement, not the component itself: it hands
// on to System.Windows.Forms.MessageBox.Show, which cannot use the font set in FONT.
using System.Drawing;
using System.Windows.Forms;

namespace TCD
{
    public static class FlexibleMessageBox
    {
        public static Font FONT = SystemFonts.MessageBoxFont;

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }
}
