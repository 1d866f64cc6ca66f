/*
 * FSX/Prepar3D SimObject that takes an ESP aircraft.cfg and passes everything to the base class.
 */
using System.Collections.Generic;

namespace GaltaRa.Common.FlightSimulator.SimObjects.ESP
{
    /// <summary>
    /// SimObject of FSX/Prepar3D
    /// </summary>
    public class SimObject_ESP : SimObject
    {
        public SimObject_ESP(AircraftCFG_ESP cfg, List<Model> models, List<string> airFiles) : base(cfg, models, airFiles)
        {
        }
    }
}
