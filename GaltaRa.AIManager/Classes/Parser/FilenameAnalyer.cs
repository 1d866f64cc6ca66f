/*
 * Picks the installed-flightplan subclass for a file by looking for a developer prefix in its file
 * name, and falls back to a plan with no developer.
 */
using GaltaRa.AIManager.Classes.InstalledFlightplans;
using GaltaRa.AIManager.Classes.InstalledFlightplans.Developer;
using System;
using System.IO;
using System.Linq;
using GaltaRa.Common.FlightSimulator.Flightplans;

namespace GaltaRa.AIManager.Classes.Parser
{
    static class FilenameAnalyer
    {
        public static InstalledFlightplan IdentifyDeveloper(FileInfo info, Flightplan_Installed flightplan)
        {
            string filename = info.Name;

            // The first two prefixes match only all-upper or all-lower spellings, so a mixed-case
            // spelling falls through. The third group is checked case-insensitively. The order of
            // the checks decides the result when a name contains more than one prefix.
            if(filename.Contains("LANVORA_") || filename.Contains("lanvora_"))
            {
                return new LANVORAFlightplan(info, flightplan);
            }
            else if(filename.Contains("JCAI_") || filename.Contains("jcai_"))
            {
                return new JCAIFlightplan(info, flightplan);
            }
            else if(filename.ToLower().Contains("uga_") || filename.ToLower().Contains("ultimatega_") || filename.ToLower().Contains("ultimate ga_"))
            {
                return new UGAFlightplan(info, flightplan);
            }
            else
            {
                return new NoDeveloperFlightplan(info, flightplan);
            }
        }
    }
}
