using System;
using System.Collections.Generic;
using GaltaRa.Common.Aviation.Position;
using GaltaRa.Common.FlightSimulator.Flightplans;
using GaltaRa.Databases.Airports;

namespace GaltaRa.Common.Aviation.Airports
{
    /// <summary>
    /// An airport as a flightplan names it. ID is the code the simulator or flightplan uses; ICAO is
    /// the real-world code from the airport database, or the code the airport was created with.
    /// </summary>
    public class Airport
    {
        private string icao;

        public Airport(string id)
        {
            this.ID = id;
            this.icao = id;
        }

        public string ID { get; private set; }

        public string ICAO
        {
            get
            {
                if (DBEntry != null && !string.IsNullOrEmpty(DBEntry.ICAO))
                    return DBEntry.ICAO;
                return icao;
            }
        }

        public string Name { get; set; } = "";

        public AirportDBEntry DBEntry { get; set; }

        public Coordinate Location { get; set; }

        /// <summary>
        /// Elevation in feet.
        /// </summary>
        public double Elevation { get; set; }

        /// <summary>
        /// Flightplans serving this airport.
        /// </summary>
        public List<Flightplan> Airlines { get; } = new List<Flightplan>();

        /// <summary>
        /// Gives the airport the code of the simulator's airport; the ICAO code stays.
        /// </summary>
        public void ChangeID(string id)
        {
            this.ID = id;
        }

        /// <summary>
        /// The airport's offset to UTC, as last set by AirportDB.UpdateAirportTimeZones; UTC
        /// without a database entry.
        /// </summary>
        public TimeSpan getUTCOffset()
        {
            if (DBEntry == null)
                return TimeSpan.Zero;
            return DBEntry.UTCOffset;
        }

        public override string ToString()
        {
            return ID;
        }
    }
}
