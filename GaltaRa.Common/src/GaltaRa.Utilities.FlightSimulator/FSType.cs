namespace GaltaRa.Utilities.FlightSimulator
{
    /// <summary>
    /// The supported simulators, one member each. The settings store the member name
    /// (ToString()).
    /// </summary>
    public enum FSType
    {
        NONE,
        FSX,
        FSXSE,
        P3Dv1,
        P3Dv2,
        P3Dv3,
        P3Dv4,
        P3Dv4_5,
        P3D_46,
        P3D_47,
        P3Dv5,
        P3Dv5_5,
        P3Dv6,
        MSFS2020,
        MSFS2024,
    }
}
