/*
 * MSFS SimObject that takes an MSFS aircraft.cfg and passes everything to the base class.
 */
using System.Collections.Generic;

namespace GaltaRa.Common.FlightSimulator.SimObjects.MSFS
{
    /// <summary>
    /// SimObject of MSFS
    /// </summary>
    public class SimObject_MSFS : SimObject
    {
        public SimObject_MSFS(AircraftCFG_MSFS cfg, List<Model> models, List<string> airFiles) : base(cfg, models, airFiles)
        {
        }
    }
}
