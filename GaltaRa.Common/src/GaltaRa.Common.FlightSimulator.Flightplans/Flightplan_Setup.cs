using System.Collections.Generic;
using System.Windows.Media.Imaging;
using GaltaRa.Common.Errors;
using GaltaRa.Common.Flightplans.Configuration;

namespace GaltaRa.Common.FlightSimulator.Flightplans
{
    /// <summary>
    /// A flightplan to install, as unpacked from its ZIP, with its configuration (may be null).
    /// </summary>
    public class Flightplan_Setup : Flightplan
    {
        public Flightplan_Setup(FlightplanConfiguration flightplanConfiguration) : this(flightplanConfiguration, new Schedule())
        {
        }

        protected Flightplan_Setup(FlightplanConfiguration flightplanConfiguration, Schedule schedule) : base(schedule)
        {
            FlightplanConfiguration = flightplanConfiguration;
        }

        public FlightplanConfiguration FlightplanConfiguration { get; set; }

        public string ZIPSourceURL { get; set; }

        public string ZIPFilename { get; set; }

        public BitmapImage DeveloperLogo { get; set; }

        public BitmapImage AirlineLogo { get; set; }

        /// <summary>
        /// Faults found while loading; a plan with errors is not installed.
        /// </summary>
        public List<FlightplanError> Errors { get; } = new List<FlightplanError>();
    }
}
