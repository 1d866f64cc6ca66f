namespace GaltaRa.Common.FlightSimulator.Flightplans
{
    /// <summary>
    /// Where a flightplan was read from: TTools source files (a ZIP), a compiled traffic BGL or an
    /// ALRAZO file.
    /// </summary>
    public enum FlighplanSourceType
    {
        Source,
        BGL,
        ALRAZO
    }
}
