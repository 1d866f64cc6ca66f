/*
 * Three status values; OK is first, so it is the default.
 */
namespace GaltaRa.AIManager.Classes.InstalledFlightplans
{
    internal enum InstalledFlightplanStatus
    {
        OK,
        OUTDATED,
        DEFUNCT
    }
}
