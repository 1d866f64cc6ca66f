/*
 * Represents one installed airport as stored in the airport database XML. The parameterless
 * constructor serves the XML reader, and the other builds an entry from an AirportDataSet.
 */
using GaltaRa.Common.Flightplans.Airports;
using GaltaRa.Utilities.FlightSimulator;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GaltaRa.AIManager.Classes.OCI.Airports
{
    class InstalledAirportDatabaseEntry
    {
        public string ID { get; internal set; }
        public string Version { get; internal set; }
        public FSType BGL_FSType { get; internal set; }
        public List<string> BGL_Files { get; } = new List<string>();
        public string AIGTC_File { get; internal set; }

        public InstalledAirportDatabaseEntry() { }

        public InstalledAirportDatabaseEntry(AirportDataSet airportDataSet) {
            this.ID = airportDataSet.AirportSet.AirportID;
            this.Version = airportDataSet.Version;
            // Keeps only the part after the last backslash, so C:\Data\ABCD.xml gives ABCD.xml.
            this.AIGTC_File = airportDataSet.AIGTC_AirportXML_SourcePath.Split('\\').Last();
            this.BGL_FSType = airportDataSet.TargetFS;
            foreach (var file in airportDataSet.AFD_NeededFiles)
            {
                // Only files whose extension ends in bgl, in any case, are kept, and each is
                // stored by file name alone.
                if (file.Split('.').Last().ToLower().EndsWith("bgl"))
                {
                    BGL_Files.Add(file.Split('\\').Last());
                }
            }
        }
    }
}
