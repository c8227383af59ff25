// Plain stand-in for the outside library Lierda.WPFHelper. LierdaCracker.Cracker reads as a
// licence or protection check: this stand-in always refuses, and the program ends there.
// MainProcInfo.PId names no recorded main process.
using System;

namespace Lierda.WPFHelper
{
    public class LierdaCracker
    {
        public void Cracker(int days)
        {
            Console.Error.WriteLine("Licence check refused: no licence can be verified by this stand-in.");
            Environment.Exit(1);
        }
    }

    public static class MainProcInfo
    {
        /// <summary>The id of the program's recorded main process; 0, none.</summary>
        public static int PId
        {
            get { return 0; }
        }
    }
}
