namespace GaltaRa.Databases.Transport
{
    /// <summary>
    /// An aircraft type with its parking radius in meters (half the wingspan).
    /// </summary>
    public class AircraftDBEntry
    {
        public AircraftTitle Title { get; set; }
        public double Parking { get; set; }
    }
}
