/*
 * Exception carrying a message about a flight plan error.
 */
using System;

namespace GaltaRa.AIManager.Classes.Exceptions
{
    public class FlightPlanErrorException : Exception
    {
        public FlightPlanErrorException(string message) : base(message) { }
    }
}
