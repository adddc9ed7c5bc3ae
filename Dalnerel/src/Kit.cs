/*
 * One test kit's settings as public fields, stored in Ini.m_Kits by kit number.
 */
using System.Collections.Generic;

namespace Dalnerel
{
    #region Kit
    public class Kit
    {
        public int     Streifenzahl;
        public int     StreifenStart;
        public string  key;
        public string  Bezeichnung;
        public string  BezeichnungEnglisch;
        public string  DAS_short;
        public string  DAS_short2;
        public int     MaxAllergenChars;
        public int     Farbe;
        /// <summary>
        /// PrintSchleifeVet reads Allergen[i] for each i below Streifenzahl, so Streifenzahl must
        /// not exceed 33.
        /// </summary>
        public string[] Allergen = new string[33];

        public Dictionary<string, string> AllergeneNeu = new Dictionary<string, string>();
    }
    #endregion
}
