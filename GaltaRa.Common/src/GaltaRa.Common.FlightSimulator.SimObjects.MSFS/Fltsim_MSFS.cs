using GaltaRa.Common.Flightplans.Configuration;

namespace GaltaRa.Common.FlightSimulator.SimObjects.MSFS
{
    /// <summary>
    /// [fltsim.x] section of MSFS
    /// </summary>
    public class Fltsim_MSFS : Fltsim
    {
        public Fltsim_MSFS(AircraftCFG_MSFS cfg, string sectionName) : base(cfg, sectionName)
        {
        }

        public Fltsim_MSFS(AircraftDataSet set) : base(set)
        {
        }

        /// <summary>
        /// isAirTraffic: the livery may be used for AI traffic
        /// </summary>
        public bool IsAirTraffic
        {
            get { return getValue("isAirTraffic").Trim() == "1"; }
            set { setValue("isAirTraffic", value ? "1" : "0"); }
        }
    }
}
