namespace GaltaRa.Databases.AirlineStatus
{
    /// <summary>
    /// An airline's status; NewName is the airline that replaced or bought it.
    /// </summary>
    public class AirlineStatusDBEntry
    {
        public string Airline { get; set; }
        public string NewName { get; set; } = "";
        public AirlineStatus Status { get; set; }
    }
}
