using GaltaRa.Common.Aviation.Airports;
using GaltaRa.Common.FlightSimulator.Times;

namespace GaltaRa.Common.FlightSimulator.Flightplans
{
    /// <summary>
    /// One flight of a registration: departure (STD) and arrival (STA) in UTC
    /// </summary>
    public class Leg
    {
        public Registration Aircraft { get; internal set; }

        public Airport DepartureAirport { get; set; }

        public Airport ArrivalAirport { get; set; }

        public ScheduleTime STD { get; set; }

        public ScheduleTime STA { get; set; }

        /// <summary>
        /// Cruise altitude as flight level (330 = 33000 ft)
        /// </summary>
        public int Altitude { get; set; }

        public string Flightnumber { get; set; } = "";

        /// <summary>
        /// IFR or VFR
        /// </summary>
        public string FlightRule { get; set; } = "IFR";

        /// <summary>
        /// The traffic file's letter after the altitude (F or R), kept as read
        /// </summary>
        public string Flag { get; set; } = "F";
    }
}
