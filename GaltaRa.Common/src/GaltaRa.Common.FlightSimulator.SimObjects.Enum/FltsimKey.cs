namespace GaltaRa.Common.FlightSimulator.SimObjects.Enum
{
    /// <summary>
    /// Keys of a [fltsim.x] section that can be searched for or set through a FltsimEntry.
    /// The key name in the aircraft.cfg is the member name in lower case.
    /// </summary>
    public enum FltsimKey
    {
        Title,
        ATC_AIRLINE
    }
}
