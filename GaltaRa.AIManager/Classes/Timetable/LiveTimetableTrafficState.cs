/*
 * Ten live traffic states; ONTIME is first and default, UNKNOWN last.
 */
namespace GaltaRa.AIManager.Classes.Timetable {
    internal enum LiveTimetableTrafficState
    {
        ONTIME,
        DELAYED,
        LANDING,
        LANDED,
        BOARDING,
        GATECLOSED,
        TAXIING,
        TAKEOFF,
        DEPARTED,
        UNKNOWN
    }
}
