using System;

namespace GaltaRa.Databases.Airports
{
    /// <summary>
    /// One airport of the airport database: its database ID, real ICAO code, the codes the
    /// simulators use for it, and its time zone.
    /// </summary>
    public class AirportDBEntry
    {
        public string ID { get; set; }
        public string ICAO { get; set; }
        public string FSX { get; set; }
        public string P3DV5 { get; set; }
        public string FS9 { get; set; }
        public string XP { get; set; }
        public string Name { get; set; }
        public string TimeZone { get; set; }

        /// <summary>
        /// Set by AirportDB.UpdateAirportTimeZones for the time given there.
        /// </summary>
        public TimeSpan UTCOffset { get; internal set; }
    }
}
