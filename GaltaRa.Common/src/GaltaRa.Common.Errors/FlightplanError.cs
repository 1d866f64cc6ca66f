namespace GaltaRa.Common.Errors
{
    /// <summary>
    /// A fault found in a flightplan while loading it
    /// </summary>
    public class FlightplanError
    {
        public FlightplanError(int code, string message)
        {
            Code = code;
            Message = message;
        }

        public int Code { get; private set; }

        public string Message { get; private set; }
    }
}
