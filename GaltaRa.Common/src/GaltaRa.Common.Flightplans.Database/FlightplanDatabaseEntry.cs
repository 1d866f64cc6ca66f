using System.Collections.Generic;
using GaltaRa.Common.Flightplans.Database.Enums;

namespace GaltaRa.Common.Flightplans.Database
{
    /// <summary>
    /// A traffic file as the flightplan database knows it (name, SHA-256 hash, database version,
    /// record offsets), or a custom modification (its text in Filename)
    /// </summary>
    public class FlightplanDatabaseEntry
    {
        public DBEntryType Type { get; set; }
        public string Filename { get; set; } = "";
        public string File_Hash { get; set; } = "";
        public string Database_Version { get; set; } = "";
        public List<long> Offsets { get; } = new List<long>();
    }
}
