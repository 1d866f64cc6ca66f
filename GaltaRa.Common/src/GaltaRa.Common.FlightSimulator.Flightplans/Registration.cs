using System.Collections.Generic;

namespace GaltaRa.Common.FlightSimulator.Flightplans
{
    /// <summary>
    /// One airframe of a variation and the legs it flies. Rotation is the length of its repeating
    /// schedule in days (1 = daily, 7 = weekly); ActivityLevel the percentage of the legs flown.
    /// </summary>
    public interface Registration
    {
        string Registration { get; }
        int Rotation { get; }
        int ActivityLevel { get; set; }
        Variation Variation { get; }
        IEnumerable<Leg> Legs { get; }
    }

    internal class RegistrationEntry : Registration
    {
        public string Registration { get; set; }
        public int Rotation { get; set; }
        public int ActivityLevel { get; set; }
        public Variation Variation { get; set; }
        public List<Leg> Legs { get; } = new List<Leg>();

        IEnumerable<Leg> Flightplans.Registration.Legs
        {
            get { return Legs; }
        }
    }
}
