/*
 * Distinguishes setup variations from installed ones.
 */
namespace GaltaRa.Common.FlightSimulator.Flightplans
{
    public enum Variation_Type
    {
        Setup,
        Installed
    }
}
