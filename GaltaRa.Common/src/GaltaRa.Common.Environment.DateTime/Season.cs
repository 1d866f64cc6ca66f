namespace GaltaRa.Common.Environment.DateTime
{
    /// <summary>
    /// The season of a flightplan, e.g. "Summer 2023" or "Wi23-24" (year 2023). A winter season
    /// belongs to the year it starts in. Within a year the seasons follow Spring, Summer, Fall,
    /// Winter, so TimeOfYear orders them (0 = unknown).
    /// </summary>
    public class Season
    {
        private static readonly string[] names = { "", "Spring", "Summer", "Fall", "Winter" };

        /// <summary>
        /// A season with no year and no time of year (representative plans)
        /// </summary>
        public Season()
        {
        }

        /// <summary>
        /// part is the season word or its first two letters ("Su", "summer", "Wi", ...), any case;
        /// a two-digit year counts from 2000.
        /// </summary>
        public Season(int year, string part)
        {
            Year = year < 100 ? 2000 + year : year;
            string p = (part ?? "").Trim().ToLower();
            for (int i = 1; i < names.Length; i++)
            {
                if (p.Length >= 2 && names[i].ToLower().StartsWith(p))
                    TimeOfYear = i;
            }
        }

        public int Year { get; private set; }

        public int TimeOfYear { get; private set; }

        public override bool Equals(object obj)
        {
            Season other = obj as Season;
            return other != null && other.Year == Year && other.TimeOfYear == TimeOfYear;
        }

        public override int GetHashCode()
        {
            return Year * 10 + TimeOfYear;
        }

        public override string ToString()
        {
            if (Year == 0)
                return names[TimeOfYear];
            return (names[TimeOfYear] + " " + Year).Trim();
        }
    }
}
