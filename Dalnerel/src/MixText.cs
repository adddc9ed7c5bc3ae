/*
 * Keeps up to 99 id and legend pairs in a fixed array and stores each id in lower case, so lookups
 * ignore case. Add replaces the entry with a matching id or fills the first empty slot, and the
 * indexer reads a slot by position.
 */
namespace Dalnerel
{
    #region MixText
    public class MixText
    {
        public string Id;

        public string Legend;

        public MixText(string id, string legend)
        {
            Id = id;
            Legend = legend;
        }
    }

    public class MixTexts
    {
        /// <summary>
        /// Nothing is ever removed, so the filled slots stay together from index 0 and null marks
        /// the first free one.
        /// </summary>
        private MixText[] mixTexte;

        public MixTexts()
        {
            mixTexte = new MixText[99];
        }

        public void Add(string id, string legend)
        {
            // exists and indexOf lowercase the searched id too, so adding "ABC" and then "abc"
            // replaces the first entry rather than adding a second.
            MixText   mixText = new MixText(id.ToLower(), legend);

            if (!exists(id))
            {
                int index = nextEntry();
                mixTexte[index] = mixText;
            }
            else
            {
                int index = indexOf(id);
                mixTexte[index] = mixText;
            }
        }

        private int nextEntry()
        {
            // Returns -1 once all 99 slots are taken.
            for (int n = 0; n < mixTexte.Length; n++) if (mixTexte[n] == null) return n;

            return -1;
        }

        private bool exists(string id)
        {
            for (int n = 0; n < mixTexte.Length; n++) if (mixTexte[n] != null)
                    if (mixTexte[n].Id == id.ToLower()) return true;
            return false;
        }

        private int indexOf(string id)
        {
            for (int n = 0; n < mixTexte.Length; n++) if (mixTexte[n] != null)
                    if (mixTexte[n].Id == id.ToLower()) return n;
            return -1;
        }

        public MixText this[int index]
        {
            get
            {
                // Gives null for a slot not yet filled.
                return mixTexte[index];
            }
        }
    }
    #endregion
}
