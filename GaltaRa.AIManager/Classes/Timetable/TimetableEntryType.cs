/*
 * Timetable entry direction, with departing fixed at 0 and arriving at 1.
 */
namespace GaltaRa.AIManager.Classes.Timetable
{
    enum TimetableEntryType
    {
        DEPARTING = 0,
        ARRIVING = 1
    }
}
