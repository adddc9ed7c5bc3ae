/*
 * Keeps two integer tables keyed by kit token, which are filled through the Add methods and handed
 * out by reference, not copied, through the getters.
 */
using System;
using System.Collections.Generic;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;

namespace Dalnerel
{
//    Klasse Bio_Ini_AllgemeinBlock 
//------------------------------        
    public class Bio_Ini_AllgemeinBlock
    {
        private Dictionary<String, int> kitStreifen;
        private Dictionary<String, int> kitStreifenStart;

        public Bio_Ini_AllgemeinBlock()
        {
            kitStreifen = new Dictionary<string, int>();
            kitStreifenStart = new Dictionary<string, int>();
        }

        public void AddKitStreifen(string token, int value)
        {
            // Dictionary.Add throws ArgumentException on a duplicate token, so each token can be
            // added only once per table. A null token throws ArgumentNullException.
            kitStreifen.Add(token, value); ;
        }
        public void AddKitStreifenStart(string token, int value)
        {
            kitStreifenStart.Add(token, value); ;
        }

        // Lesezugriffe für Bio_Ini, Schlüssel ist das Kit-Token.
        public Dictionary<String, int> GetAllKitStreifen() { return kitStreifen; }
        public Dictionary<String, int> GetAllKitStreifenStart() { return kitStreifenStart; }
    }
}
