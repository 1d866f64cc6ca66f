/*
 * FSX/Prepar3D aircraft.cfg that reuses the base parser and makes its fltsim sections as
 * Fltsim_ESP.
 */
using GaltaRa.Utilities.Systems;

namespace GaltaRa.Common.FlightSimulator.SimObjects.ESP
{
    /// <summary>
    /// aircraft.cfg of FSX/Prepar3D
    /// </summary>
    public class AircraftCFG_ESP : AircraftCFG
    {
        public AircraftCFG_ESP(INI ini, string folder) : base(ini, folder)
        {
        }

        /// <summary>
        /// Factory hook through which the base class creates each [fltsim.x] section object.
        /// </summary>
        protected override Fltsim createFltsim(string sectionName)
        {
            return new Fltsim_ESP(this, sectionName);
        }
    }
}
