using System.IO;
using GaltaRa.AIManager.Properties;

namespace GaltaRa.AIManager.Classes.Util
{
    /// <summary>
    /// Locations of the OCI package
    /// </summary>
    static class OCIHandler
    {
        /// <summary>
        /// Traffic folder of the MSFS OCI package, reached through its junction in the Community
        /// folder; lower-cased, as callers compare it with a lower-cased directory.
        /// </summary>
        public static string DirectoryMSFS
        {
            get { return Path.Combine(Settings.Default.FlightSimulator_MSFS_PackagePath, "Community", "lanvora-aitraffic-oci-beta", "Scenery", "World", "scenery").ToLower(); }
        }
    }
}
