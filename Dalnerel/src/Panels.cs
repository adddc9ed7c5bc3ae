using System;
using System.Collections.Generic;

namespace Dalnerel
{
//    Klasse Panels
//------------------------------
    /// <summary>
    /// Zuordnung Kit-Nummer (0-basierter Index in Ini.m_Kits) zu Panel-ID, der vierstelligen
    /// Nummer, die auf dem Etikett des Streifens steht und per OCR gelesen wird. Die
    /// Veterinärversion hat eine eigene Tabelle.
    /// </summary>
    public class Panels
    {
        private Dictionary<int, string> kit2Panel = new Dictionary<int, string>();
        private Dictionary<string, int> panel2Kit = new Dictionary<string, int>();

        public Panels(bool versionVet)
        {
            if (versionVet)
            {
                Add(40, "5040");        // Allergie Vet
            }
            else
            {
                Add(0, "1001");         // Allergie 33 (Inhalation)
                Add(1, "1002");         // Allergie 28 (Nahrung)
                Add(2, "1003");         // Allergie 18 (Screening, Druck 2x5)
                Add(5, "2005");         // Autoimmun
                Add(6, "2006");         // Autoimmun IgA
                Add(7, "2007");         // Autoimmun IgA total
                Add(10, "3010");        // Infektiologie
                Add(12, "4012");        // Drogen
                Add(21, "9021");        // Systemcheck
                Add(26, "9026");        // Kalibrierung
            }
        }

        private void Add(int kitNr, string panelID)
        {
            kit2Panel.Add(kitNr, panelID);
            panel2Kit.Add(panelID, kitNr);
        }

        // "unknown" für eine Kit-Nummer ohne Panel, auch für -1 (kein Kit).
        public string MapKitNr2PanelID(int kitNr)
        {
            string panelID;
            if (kit2Panel.TryGetValue(kitNr, out panelID)) return panelID;
            return "unknown";
        }

        // -1 für eine unbekannte Panel-ID.
        public int MapPanelID2KitNr(string panelID)
        {
            int kitNr;
            if (panelID != null && panel2Kit.TryGetValue(panelID, out kitNr)) return kitNr;
            return -1;
        }

        public bool IsValidPanelID(string panelID)
        {
            return MapPanelID2KitNr(panelID) != -1;
        }
    }
}
