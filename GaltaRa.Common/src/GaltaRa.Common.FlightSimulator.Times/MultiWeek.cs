namespace GaltaRa.Common.FlightSimulator.Times
{
    /// <summary>
    /// Schedules that repeat after a number of days (1 = daily, 7 = weekly, 14 = two weeks ...).
    /// Day 0 of every cycle is a Monday; cycles are counted from 1 January of the year 1, a Monday.
    /// </summary>
    public static class MultiWeek
    {
        /// <summary>
        /// The day of the rotation cycle that the date falls on (0 .. rotation - 1); 0 for a
        /// rotation of a day or less.
        /// </summary>
        public static int CalculateRepeatDay(System.DateTime dateUTC, int rotation)
        {
            if (rotation <= 1)
                return 0;
            long day = dateUTC.Date.Ticks / System.TimeSpan.TicksPerDay;
            return (int)(day % rotation);
        }
    }
}
