using System;
using System.Diagnostics;

namespace Dalnerel
{
//    Klasse StoppUhr
//------------------------------
    /// <summary>
    /// Stoppuhr für Scan und DAS-Import. Start() setzt sie zurück und lässt sie neu laufen;
    /// Sekunden liefert die seither vergangenen ganzen Sekunden (0 vor dem ersten Start).
    /// </summary>
    public class StoppUhr
    {
        private Stopwatch uhr = new Stopwatch();

        public void Start()
        {
            uhr.Reset();
            uhr.Start();
        }

        public int Sekunden
        {
            get { return (int)(uhr.ElapsedMilliseconds / 1000); }
        }
    }
}
