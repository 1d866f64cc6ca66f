namespace GaltaRa.Databases.Transport
{
    /// <summary>
    /// An aircraft type: its type code (e.g. "A320") and the name shown for it (e.g. "Airbus A320-200").
    /// </summary>
    public class AircraftTitle
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
