using System.IO;
using System.Text.RegularExpressions;
using GaltaRa.Utilities.FlightSimulator;

namespace GaltaRa.Common.Flightplans.Generate.FlightAware.File
{
    /// <summary>
    /// Reads the information of a generated flightplan file
    /// </summary>
    public static class FlightPlanFile
    {
        /// <summary>
        /// Returns the information of the ALRAZO file; with readTags the OCI identifier at the
        /// end of an OCI file name ("Traffic_..._id.alrazo") becomes its OCI tag.
        /// </summary>
        public static FlightplanInformation read(string path, bool readTags)
        {
            string filename = Path.GetFileName(path);
            return FlightplanInformation.parseFile(filename, FSType.NONE, readTags && Regex.IsMatch(filename, @"^Traffic_.+_[^_]+\.alrazo$", RegexOptions.IgnoreCase));
        }
    }
}
