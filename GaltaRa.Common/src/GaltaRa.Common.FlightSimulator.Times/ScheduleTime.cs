using System;

namespace GaltaRa.Common.FlightSimulator.Times
{
    /// <summary>
    /// A time in a repeating schedule: the day of the rotation cycle (0 = Monday) and the time of
    /// day, in UTC unless made local with ToLocal.
    /// </summary>
    public class ScheduleTime
    {
        public ScheduleTime(int day, int hour, int minute)
        {
            Day = day;
            Hour = hour;
            Minute = minute;
        }

        public int Day { get; private set; }
        public int Hour { get; private set; }
        public int Minute { get; private set; }

        /// <summary>
        /// Minutes since the start of the cycle
        /// </summary>
        public int TotalMinutes
        {
            get { return (Day * 24 + Hour) * 60 + Minute; }
        }

        /// <summary>
        /// This time of day on the date of reference (which is on the schedule's day)
        /// </summary>
        public System.DateTime AsDateTimeUTC(System.DateTime reference)
        {
            return new System.DateTime(reference.Year, reference.Month, reference.Day, Hour, Minute, 0, DateTimeKind.Utc);
        }

        /// <summary>
        /// The same moment at a place with the given offset to UTC; a time before Monday 00:00
        /// wraps to the end of the week.
        /// </summary>
        public ScheduleTime ToLocal(TimeSpan utcOffset)
        {
            int minutes = TotalMinutes + (int)utcOffset.TotalMinutes;
            if (minutes < 0)
                minutes += 7 * 24 * 60;
            return new ScheduleTime(minutes / (24 * 60), minutes / 60 % 24, minutes % 60);
        }

        public string TwentyfourHourFormat
        {
            get { return Hour.ToString().PadLeft(2, '0') + ":" + Minute.ToString().PadLeft(2, '0'); }
        }
    }
}
