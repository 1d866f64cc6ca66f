namespace GaltaRa.Common.Flightplans.Configuration.Enum
{
    /// <summary>
    /// State of an aircraft of a flightplan (variation) or of its repaint (aircraft data set)
    /// </summary>
    public enum Status
    {
        NotInstalled,
        Valid,
        INSTALLED,
        REPAINT_MISSING,
        Edited,
        ONLINE_AVAILABLE,
        OFFLINE,
        UNABLE_TO_COMPILE
    }
}
