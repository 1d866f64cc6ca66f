using System.Collections.Generic;
using GaltaRa.Common.FlightSimulator.SimObjects;
using GaltaRa.Common.Flightplans.Configuration;
using GaltaRa.Common.Flightplans.Configuration.Enum;
using GaltaRa.Databases.Combined;

namespace GaltaRa.Common.FlightSimulator.Flightplans
{
    /// <summary>
    /// One aircraft of a flightplan (an AC# of the aircraft file): the title of its fltsim and the
    /// registrations flying it.
    /// </summary>
    public abstract class Variation
    {
        private readonly List<Registration> registrations = new List<Registration>();

        public abstract Variation_Type Type { get; }

        public int AC_Number { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Cruise speed in knots
        /// </summary>
        public int CruiseSpeed { get; set; }

        public Fltsim Fltsim { get; set; }

        public Status Status { get; set; } = Status.NotInstalled;

        public CombinedDBEntry DBEntry { get; set; }

        public AircraftDataSet AircraftDataSet { get; set; }

        public Schedule Schedule { get; internal set; }

        public IEnumerable<Registration> Registrations
        {
            get { return registrations; }
        }

        internal void AddRegistration(Registration registration)
        {
            registrations.Add(registration);
        }

        protected void removeRegistration(Registration registration)
        {
            registrations.Remove(registration);
        }

        public override string ToString()
        {
            return Title;
        }
    }
}
