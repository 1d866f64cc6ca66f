/*
 * Stored in the source attribute as its integer value; online routes are downloaded on every Open.
 */
namespace GaltaRa.Common.Flightplans.ALRAZO
{

    public enum ALRAZO_ROUTE_SOURCE
    {
        LOCAL = 0,
        ONLINE = 1
    }

}
