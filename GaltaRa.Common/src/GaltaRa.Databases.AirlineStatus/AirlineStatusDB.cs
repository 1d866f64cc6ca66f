// AirlineStatus.csv: one airline a line, "Airline;Status (Defunct/Replaced/Bought);NewName"; lines starting with '#' are comments.
using System;
using System.Collections.Generic;
using System.IO;

namespace GaltaRa.Databases.AirlineStatus
{
    public class AirlineStatusDB
    {
        public List<AirlineStatusDBEntry> List { get; } = new List<AirlineStatusDBEntry>();

        /// <summary>
        /// The default file is found relative to the application's base directory, not the working
        /// directory.
        /// </summary>
        public AirlineStatusDB() : this(Path.Combine(AppContext.BaseDirectory, "Resources", "AIM", "AirlineStatus.csv"))
        {
        }

        public AirlineStatusDB(string file)
        {
            foreach (string line in File.ReadAllLines(file))
            {
                // A '#' after leading spaces does not mark a comment, because StartsWith checks
                // the untrimmed line.
                if (line.Trim() == "" || line.StartsWith("#"))
                    continue;
                string[] v = line.Split(';');
                // Status is matched ignoring case. A line with no ';' or an unknown status throws
                // and stops the whole load. NewName is "" when there is no third field.
                List.Add(new AirlineStatusDBEntry()
                {
                    Airline = v[0].Trim(),
                    Status = (AirlineStatus)Enum.Parse(typeof(AirlineStatus), v[1].Trim(), true),
                    NewName = v.Length > 2 ? v[2].Trim() : ""
                });
            }
        }
    }
}
