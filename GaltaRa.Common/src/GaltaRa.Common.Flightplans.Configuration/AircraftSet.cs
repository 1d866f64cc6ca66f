using System.Collections.Generic;
using GaltaRa.Common.FlightSimulator.SimObjects;

namespace GaltaRa.Common.Flightplans.Configuration
{
    /// <summary>
    /// A group of aircraft data sets of a configuration with the fltsim keys they all get and the
    /// keys that find a substitute aircraft.
    /// </summary>
    public class AircraftSet
    {
        public FlightplanConfiguration FlightplanConfiguration { get; internal set; }

        public bool ForceReinstall { get; set; }

        public bool ForceReinstall_OnSeasonUpdate { get; set; }

        /// <summary>
        /// Keys written into every fltsim of the set
        /// </summary>
        public List<FltsimEntry> Fltsims { get; } = new List<FltsimEntry>();

        /// <summary>
        /// Keys a substitute fltsim must match
        /// </summary>
        public List<FltsimEntry> Seeks { get; } = new List<FltsimEntry>();
    }
}
