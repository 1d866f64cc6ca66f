using System.Collections.Generic;
using System.Linq;

namespace GaltaRa.Common.FlightSimulator.Flightplans
{
    /// <summary>
    /// The schedule of an installed flightplan; its variations are Variation_Installed.
    /// </summary>
    public class Schedule_Installed : Schedule
    {
        public new Flightplan_Installed Airline
        {
            get { return (Flightplan_Installed)base.Airline; }
        }

        public new IReadOnlyList<Variation_Installed> Variations
        {
            get { return base.Variations.OfType<Variation_Installed>().ToList(); }
        }
    }
}
