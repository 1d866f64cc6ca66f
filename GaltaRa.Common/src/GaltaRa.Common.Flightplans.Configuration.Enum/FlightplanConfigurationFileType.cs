namespace GaltaRa.Common.Flightplans.Configuration.Enum
{
    /// <summary>
    /// What a flightplan configuration is for: a one-click install (OCI) or an ALRAZO plan
    /// </summary>
    public enum FlightplanConfigurationFileType
    {
        OCI,
        ALRAZO
    }
}
