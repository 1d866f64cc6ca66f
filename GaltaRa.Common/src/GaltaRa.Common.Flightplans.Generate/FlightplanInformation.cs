using System.Collections.Generic;
using System.IO;
using System.Linq;
using GaltaRa.Utilities.FlightSimulator;

namespace GaltaRa.Common.Flightplans.Generate
{
    /// <summary>
    /// What the flightplan database knows of a flightplan file: its name and its tags
    /// </summary>
    public class FlightplanInformation
    {
        public string Filename { get; set; }
        public List<FlightplanTag> Tags { get; set; } = new List<FlightplanTag>();

        /// <summary>
        /// The OCI identifier from the OCI tag, "" when the file has none
        /// </summary>
        public string IdentifierOCI
        {
            get { return Tags.OfType<FlightplanOCI>().Select(n => n.IdentifierOCI).FirstOrDefault() ?? ""; }
        }

        /// <summary>
        /// Reads the information from a file name. OCI files end with "_" and their OCI identifier,
        /// e.g. "Traffic_DLH_Summer_2024_a1b2.alrazo".
        /// </summary>
        public static FlightplanInformation parseFile(string filename, FSType fsType, bool isOCI)
        {
            FlightplanInformation information = new FlightplanInformation { Filename = filename };
            if (isOCI)
            {
                information.Tags.Add(new FlightplanOCI { IdentifierOCI = Path.GetFileNameWithoutExtension(filename).Split('_').Last() });
            }
            return information;
        }
    }
}
