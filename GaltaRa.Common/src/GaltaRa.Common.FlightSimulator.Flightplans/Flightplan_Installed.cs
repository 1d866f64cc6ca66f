using GaltaRa.Common.Flightplans.Database;

namespace GaltaRa.Common.FlightSimulator.Flightplans
{
    /// <summary>
    /// A flightplan installed in the simulator (traffic BGL or ALRAZO file).
    /// </summary>
    public class Flightplan_Installed : Flightplan_Setup
    {
        public Flightplan_Installed() : base(null, new Schedule_Installed())
        {
        }

        public new Schedule_Installed Schedule
        {
            get { return (Schedule_Installed)base.Schedule; }
        }

        /// <summary>
        /// The plan's entry in its folder's flightplan database, if any
        /// </summary>
        public InstalledFlightplanDatabaseEntry DBEntry { get; set; }
    }
}
