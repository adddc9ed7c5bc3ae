using System;

namespace Dalnerel
{
    #region LineArray
    /// <summary>
    /// Splits a text into lines at '\r'. Lines is allocated on first use and then reused, resized
    /// to the number of lines of each text.
    /// </summary>
    public class LineArray
    {
        public string Text { get { return text; } }
        public string[] Lines;

        public void SetText(string t)
        {
            // Text is still empty only before the first call, so only that call allocates the
            // array. Later calls write into the existing Lines.
            if (string.IsNullOrEmpty(Text)) Lines = new string[1];

            text = t;
            c_index = 0;
            Lines[0] = text;

            // Each split skips the '\r' and a '\n' after it. For example "ab\r\ncd" gives
            // Lines[0] = "ab" and Lines[1] = "cd".
            int index = Lines[c_index].IndexOf('\r');

            while (index >= 0)
            {
                c_index++;
                // The array grows one slot at a time, only when a further line appears.
                if (Lines.Length <= c_index)
                    Array.Resize(ref Lines, c_index + 1);

                // The remainder after the break is split off first, while the previous entry still
                // holds the full text. Splitting the other way round would lose the tail.
                Lines[c_index] = Lines[c_index - 1].Substring(index + 1);
                if (Lines[c_index].StartsWith("\n")) Lines[c_index] = Lines[c_index].Substring(1);
                Lines[c_index - 1] = Lines[c_index - 1].Substring(0, index);
                index = Lines[c_index].IndexOf('\r');
            }
            // Lines left over from a longer earlier text are dropped.
            Array.Resize(ref Lines, c_index + 1);
        }

        string text = string.Empty;
        int c_index = 0;
    }
    #endregion
}
