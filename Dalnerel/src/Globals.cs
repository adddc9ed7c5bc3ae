using System;
using System.Collections.Generic;
using System.Drawing;

namespace Dalnerel
{
//    Klasse Globals
//------------------------------
    /// <summary>
    /// Programmweite Einstellungen. Die Panel-Mengen enthalten Kit-Nummern, also 0-basierte
    /// Indizes in Ini.m_Kits (= Bio_Chip.TestKit). Die Autoimmun-Mengen sind verschachtelt:
    /// AutoImmunPanels enthält AutoImmunPanelsIGA, und diese enthält AutoImmunPanelsIGATotal.
    /// </summary>
    public static class Globals
    {
        public static readonly List<int> AutoImmunPanels = new List<int> { 5, 6, 7 };
        public static readonly List<int> AutoImmunPanelsIGA = new List<int> { 6, 7 };
        public static readonly List<int> AutoImmunPanelsIGATotal = new List<int> { 7 };
        public static readonly List<int> InfectologyPanels = new List<int> { 10 };
        public static readonly List<int> DrugPanels = new List<int> { 12 };
        // Kits ohne 18 Streifen, deren Ergebnisse auf den Streifen der Halbseiten (6, 8..17) liegen; keins der mitgelieferten
        public static readonly List<int> PanelsToPrintIn2x5Mode = new List<int>();

        // Kit des Systemchecks: 9999 heißt kein Systemcheck, enableSystemcheck() setzt 21.
        public static int b_KalibIndex1 = 9999;

        // Bilder laden auch ohne Testversion (Expertenmenü), anfangs aus.
        public static bool allowLoadingOfImagesInUserVersion = false;

        // Hinterlegung der Ergebnisbänder beim Druck: rot unter der Mitte, grau von der Mitte bis
        // zum Maximum. Beide Töne sind hell genug für schwarze Schrift und bleiben auf einem
        // Graustufendrucker unterscheidbar (rot wird dunkler gedruckt als grau).
        public static readonly Brush GreyPrintSaveRed = new SolidBrush(Color.FromArgb(255, 170, 170));
        public static readonly Brush GreyPrintSaveGrey = new SolidBrush(Color.FromArgb(220, 220, 220));
    }
}
