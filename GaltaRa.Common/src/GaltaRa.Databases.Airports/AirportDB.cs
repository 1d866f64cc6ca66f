// Airports.csv: one airport a line, "ID;ICAO;FSX;P3DV5;FS9;XP;Name;TimeZone" (IANA time zone id); lines starting with '#' are comments.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GaltaRa.Databases.General;

namespace GaltaRa.Databases.Airports
{
    public class AirportDB
    {
        private readonly List<AirportDBEntry> entries = new List<AirportDBEntry>();

        public AirportDB() : this(Path.Combine(AppContext.BaseDirectory, "Resources", "AIM", "Airports.csv"))
        {
        }

        public AirportDB(string file)
        {
            foreach (string line in File.ReadAllLines(file))
            {
                if (line.Trim() == "" || line.StartsWith("#"))
                    continue;
                string[] v = line.Split(';');
                entries.Add(new AirportDBEntry()
                {
                    ID = v[0].Trim(),
                    ICAO = v[1].Trim(),
                    FSX = v[2].Trim(),
                    P3DV5 = v[3].Trim(),
                    FS9 = v[4].Trim(),
                    XP = v[5].Trim(),
                    Name = v[6].Trim(),
                    TimeZone = v[7].Trim()
                });
            }
        }

        /// <summary>
        /// The airport a simulator knows under the code, or null.
        /// </summary>
        public AirportDBEntry this[string code, Code simulator]
        {
            get
            {
                switch (simulator)
                {
                    case Code.FSX:
                        return entries.FirstOrDefault(n => n.FSX == code);
                    case Code.P3D:
                        return entries.FirstOrDefault(n => n.P3DV5 == code);
                    default:
                        return entries.FirstOrDefault(n => n.XP == code);
                }
            }
        }

        /// <summary>
        /// The airports with this database ID or ICAO code.
        /// </summary>
        public IEnumerable<AirportDBEntry> this[string id]
        {
            get
            {
                return entries.Where(n => n.ID == id || n.ICAO == id);
            }
        }

        /// <summary>
        /// The airports that have the code in any column: ID, ICAO or a simulator's code.
        /// </summary>
        public IEnumerable<AirportDBEntry> GetAirports(string code)
        {
            return entries.Where(n => n.ID == code || n.ICAO == code || n.FSX == code || n.P3DV5 == code || n.FS9 == code || n.XP == code);
        }

        /// <summary>
        /// Sets each airport's UTC offset to the one its time zone has at the given UTC time, so
        /// daylight saving time is taken into account.
        /// </summary>
        public void UpdateAirportTimeZones(DateTime utc)
        {
            DateTime time = DateTime.SpecifyKind(utc, DateTimeKind.Utc);
            Dictionary<string, TimeZoneInfo> zones = new Dictionary<string, TimeZoneInfo>();
            foreach (AirportDBEntry entry in entries.Where(n => n.TimeZone != ""))
            {
                if (!zones.ContainsKey(entry.TimeZone))
                {
                    try
                    {
                        zones[entry.TimeZone] = TimeZoneInfo.FindSystemTimeZoneById(entry.TimeZone);
                    }
                    catch (TimeZoneNotFoundException)
                    {
                        zones[entry.TimeZone] = TimeZoneInfo.Utc;
                    }
                }
                entry.UTCOffset = zones[entry.TimeZone].GetUtcOffset(time);
            }
        }
    }
}
