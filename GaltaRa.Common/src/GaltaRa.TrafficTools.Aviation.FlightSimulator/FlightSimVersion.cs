namespace GaltaRa.TrafficTools.Aviation.FlightSimulator
{
    /// <summary>
    /// The simulator generation a traffic file is read or written for (FS_12: FSX and later)
    /// </summary>
    public enum FlightSimVersion
    {
        FS_12
    }
}
