using GaltaRa.Common.Aviation.Position;

namespace GaltaRa.Common.FlightSimulator.Airports
{
    /// <summary>
    /// A parking spot of a simulator airport.
    /// </summary>
    public class Parking_FlightSimulator
    {
        /// <summary>
        /// Radius in meters.
        /// </summary>
        public double Radius { get; set; }

        public Coordinate Location { get; set; }
    }
}
