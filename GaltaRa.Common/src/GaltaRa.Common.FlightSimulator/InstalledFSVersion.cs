using GaltaRa.Utilities.FlightSimulator;

namespace GaltaRa.Common.FlightSimulator
{
    /// <summary>
    /// One simulator installation found on this machine.
    /// </summary>
    public class InstalledFSVersion
    {
        public FSType FSType { get; set; }

        /// <summary>
        /// The simulator folder; for MSFS the folder holding its UserCfg.opt.
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// MSFS only: the InstalledPackagesPath (holds Community and Official).
        /// </summary>
        public string PackageLocation { get; set; }

        /// <summary>
        /// The text the version selector lists.
        /// </summary>
        public override string ToString()
        {
            return FSType.ToString() + " - " + (PackageLocation ?? Location);
        }
    }
}
