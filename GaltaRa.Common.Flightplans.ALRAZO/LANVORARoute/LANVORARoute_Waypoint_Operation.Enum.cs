/*
 * Operations performed at a waypoint; the integer values are the option codes in route files, so
 * they must not be renumbered.
 */
namespace GaltaRa.Common.Flightplans.ALRAZO.LANVORARoute
{
    public enum LANVORARoute_Waypoint_Operation
    {
        FLYOVER = 0,
        HOVER = 1,
        LANDING = 2,
        LANDING_CIRCLE = 3,
        LANDIG_ONSIMOBJECT = 4,
        FOLLOW_SIMOBJECT = 5,
        DROP_WATER = 6,
        DROP_SIMOBJECT = 7,
        AIR2AIR_REFUELING_TANKER_DEPLOY = 8,
        AIR2AIR_REFUELING_TANKER_RETRACT = 9
    }
}
