/*
 * FSX/Prepar3D fltsim section, built either from a parsed aircraft.cfg section or from an
 * AircraftDataSet.
 */
using GaltaRa.Common.Flightplans.Configuration;

namespace GaltaRa.Common.FlightSimulator.SimObjects.ESP
{
    /// <summary>
    /// [fltsim.x] section of FSX/Prepar3D
    /// </summary>
    public class Fltsim_ESP : Fltsim
    {
        public Fltsim_ESP(AircraftCFG_ESP cfg, string sectionName) : base(cfg, sectionName)
        {
        }

        public Fltsim_ESP(AircraftDataSet set) : base(set)
        {
        }
    }
}
