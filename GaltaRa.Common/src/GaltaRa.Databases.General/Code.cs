namespace GaltaRa.Databases.General
{
    /// <summary>
    /// The simulator whose airport code column a lookup reads: FSX, Prepar3D (V5) or X-Plane.
    /// </summary>
    public enum Code
    {
        FSX,
        P3D,
        XP
    }
}
