namespace GaltaRa.Common.Flightplans.Generate
{
    /// <summary>
    /// Marks a piece of information kept with a flightplan file in the flightplan database
    /// </summary>
    public interface FlightplanTag
    {
    }

    /// <summary>
    /// The OCI identifier of a flightplan file
    /// </summary>
    public class FlightplanOCI : FlightplanTag
    {
        public string IdentifierOCI { get; set; } = "";
    }
}
