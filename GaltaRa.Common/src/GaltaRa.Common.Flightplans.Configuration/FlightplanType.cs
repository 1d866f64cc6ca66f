namespace GaltaRa.Common.Flightplans.Configuration
{
    /// <summary>
    /// Kind of traffic a flightplan holds; in file names a tag after the airline, e.g. "DLH(MIL)"
    /// </summary>
    public enum FlightplanType
    {
        SCHEDULED,
        GENERAL_AVIATION_PRIVATE,
        GENERAL_AVIATION_COMMERCIAL,
        MILITARY,
        GOV,
        MEDICAL
    }
}
