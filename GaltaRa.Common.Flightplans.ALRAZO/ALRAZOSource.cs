using System;
using System.IO;

namespace GaltaRa.Common.Flightplans.ALRAZO
{
    /// <summary>
    /// An ALRAZO file built from a flightplan, saved through a temporary folder of its own.
    /// </summary>
    public class ALRAZOSource : ALRAZOFile
    {
        public void Save(string location)
        {
            Save(location, Path.Combine(Path.GetTempPath(), "ALRAZO_" + Guid.NewGuid().ToString("N")));
        }
    }
}
