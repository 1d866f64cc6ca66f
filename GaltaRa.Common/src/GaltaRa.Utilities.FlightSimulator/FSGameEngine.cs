namespace GaltaRa.Utilities.FlightSimulator
{
    /// <summary>
    /// The engine family a simulator runs on: the FSX engine, the Prepar3D engine, and the
    /// Microsoft Flight Simulator engine (2020 and later).
    /// </summary>
    public enum FSGameEngine
    {
        FSX,
        Prepar3D,
        MSFS
    }
}
