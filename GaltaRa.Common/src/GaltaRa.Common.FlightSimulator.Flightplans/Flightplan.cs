using System.Linq;
using GaltaRa.Common.Aviation.Airports;
using GaltaRa.Utilities.FlightSimulator;

namespace GaltaRa.Common.FlightSimulator.Flightplans
{
    /// <summary>
    /// An airline's AI traffic: its schedule of aircraft variations, registrations and legs.
    /// </summary>
    public abstract class Flightplan
    {
        private readonly Schedule schedule;

        protected Flightplan(Schedule schedule)
        {
            this.schedule = schedule;
            schedule.Airline = this;
        }

        public string Name { get; set; } = "";

        public FSType FSType { get; set; }

        public FlighplanSourceType SourceType { get; set; }

        public Schedule Schedule
        {
            get { return schedule; }
        }

        /// <summary>
        /// Ship traffic: every leg stays at altitude 0. A plan without legs is no boat.
        /// </summary>
        public bool IsBoat
        {
            get
            {
                var legs = schedule.Aircraft.SelectMany(n => n.Legs).ToList();
                return legs.Count > 0 && legs.All(n => n.Altitude == 0);
            }
        }

        /// <summary>
        /// Puts newAirport in place of the airport with the ID oldId, in the airport list and in
        /// every leg.
        /// </summary>
        public void ReplaceAirport(Airport newAirport, string oldId)
        {
            for (int i = 0; i < schedule.Airports.Count; i++)
            {
                if (schedule.Airports[i].ID == oldId)
                    schedule.Airports[i] = newAirport;
            }
            foreach (Leg leg in schedule.Aircraft.SelectMany(n => n.Legs))
            {
                if (leg.DepartureAirport != null && leg.DepartureAirport.ID == oldId)
                    leg.DepartureAirport = newAirport;
                if (leg.ArrivalAirport != null && leg.ArrivalAirport.ID == oldId)
                    leg.ArrivalAirport = newAirport;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
