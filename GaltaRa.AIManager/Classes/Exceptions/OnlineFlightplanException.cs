/*
 * Exception carrying a message about an online flightplan.
 */
namespace GaltaRa.AIManager.Classes.Exceptions
{
    class OnlineFlightplanException : System.Exception
    {
        public OnlineFlightplanException(string message) : base(message) { }
    }
}
