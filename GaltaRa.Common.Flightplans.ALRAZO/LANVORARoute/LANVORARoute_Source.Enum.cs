/*
 * Local or online origin of a route, with the same values as ALRAZO_ROUTE_SOURCE.
 */
namespace GaltaRa.Common.Flightplans.ALRAZO.LANVORARoute
{

    public enum LANVORARoute_Source
    {
        LOCAL = 0,
        ONLINE = 1
    }
}
