using System.Collections.Generic;
using System.Linq;
using GaltaRa.Common.Aviation.Airports;

namespace GaltaRa.Common.FlightSimulator.Flightplans
{
    /// <summary>
    /// The aircraft variations of a flightplan, their registrations and the airports they serve.
    /// </summary>
    public class Schedule
    {
        private readonly List<Variation> variations = new List<Variation>();

        public Flightplan Airline { get; internal set; }

        public List<Airport> Airports { get; } = new List<Airport>();

        public List<Variation> Variations
        {
            get { return variations; }
        }

        /// <summary>
        /// The registrations of all variations
        /// </summary>
        public IEnumerable<Registration> Aircraft
        {
            get { return variations.SelectMany(n => n.Registrations).ToList(); }
        }

        public void AddVariation(Variation variation)
        {
            variation.Schedule = this;
            variations.Add(variation);
        }

        public void RemoveVariation(Variation variation)
        {
            variations.Remove(variation);
        }
    }
}
