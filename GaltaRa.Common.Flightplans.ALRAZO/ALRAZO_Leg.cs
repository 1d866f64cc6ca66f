/*
 * One scheduled flight between two airports: its times, altitude, flight rule, callsign parts and
 * the title of the route it flies, plus its sector crossings.
 */
using System.Collections.Generic;

namespace GaltaRa.Common.Flightplans.ALRAZO
{
    public class ALRAZO_Leg
    {
        public string Departure_Airport { get; set; }
        public string Arrival_Airport { get; set; }
        public double Departure_Time { get; set; }
        public double Arrival_Time { get; set; }
        public string FlightRule { get; set; }
        public int CruiseAltitude { get; set; }
        public string LANVORARouteTitle { get; set; }
        /// <summary>
        /// An empty string means the attribute is absent; Save omits callsign and flightnumber_an
        /// when they are empty.
        /// </summary>
        public string Callsign_Airline { get; set; } = "";
        public string Callsign_FlightNumber { get; set; } = "";
        public string Callsign_FlightNumber_AlphaNumeric { get; set; } = "";
        public bool WaterTakeoff { get; set; }
        public bool WaterLanding { get; set; }
        public bool TouchAndGo { get; set; }
        public List<ALRAZO_SectorCrossing> Crossings = new List<ALRAZO_SectorCrossing>();




    }
}
