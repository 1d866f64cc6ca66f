using GaltaRa.Utilities.Systems;

namespace GaltaRa.Common.FlightSimulator.SimObjects.MSFS
{
    /// <summary>
    /// aircraft.cfg of MSFS
    /// </summary>
    public class AircraftCFG_MSFS : AircraftCFG
    {
        // Ground services an AI aircraft should not call
        private static readonly string[] SERVICES = { "FUELTRUCK", "BAGGAGE_LOADER", "CATERING_TRUCK", "BOARDING_RAMP", "GROUND_POWER_UNIT", "PUSHBACK", "SMALL_PUSHBACK", "MARSHALLER", "JETWAY" };

        public AircraftCFG_MSFS(INI ini, string folder) : base(ini, folder)
        {
        }

        protected override Fltsim createFltsim(string sectionName)
        {
            return new Fltsim_MSFS(this, sectionName);
        }

        /// <summary>
        /// Turns off every ground service in [SERVICES] (in memory; backupAndSave writes it)
        /// </summary>
        public void DisableServices()
        {
            foreach (string service in SERVICES)
            {
                SetValue("SERVICES", service, 0);
            }
        }
    }
}
