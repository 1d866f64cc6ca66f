/*
 * Reads and writes the database of an installed flightplan folder. It adds per-airline logo data
 * and a list of file and modification entries with hashes and record offsets. openXML lets the
 * base classes read the file, then turns every base airline entry into an installed entry, takes
 * its Logo and LogoLocalPath from the matching Airline element, and empties the base list. save
 * writes the hiding Airlines list through the entries override, and the Entry elements through
 * writeEntries. PermitDBLoad and getFile let a caller check that a traffic file still has its
 * recorded hash before using its recorded offsets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;
using GaltaRa.Common.Flightplans.Database.Enums;
using GaltaRa.Common.Flightplans.Database.Local;
using GaltaRa.Common.Logger;

namespace GaltaRa.Common.Flightplans.Database
{
    /// <summary>
    /// The flightplan database of a folder with installed flightplans, kept in memory and written
    /// back with save(). A file that cannot be read leaves the database empty and UnabletoLoad
    /// set.
    /// </summary>
    public class InstalledFlightplanDatabase : FlightplanDatabase
    {
        public InstalledFlightplanDatabase(string path) : base(path)
        {
        }

        /// <summary>
        /// This hides the base class's Airlines; after openXML it holds all entries and the base
        /// list is empty. Field initializers run before the base constructor, so this list and
        /// FlightplanDatabaseEntries already exist when that constructor calls Open.
        /// </summary>
        public new List<InstalledFlightplanDatabaseEntry> Airlines { get; } = new List<InstalledFlightplanDatabaseEntry>();

        public bool UnabletoLoad { get; private set; }

        /// <summary>
        /// The traffic files and custom modifications the database records
        /// </summary>
        public List<FlightplanDatabaseEntry> FlightplanDatabaseEntries { get; } = new List<FlightplanDatabaseEntry>();

        public void addCustomModification(string modification)
        {
            // A modification entry carries only a name; its hash, version and offsets stay at the
            // entry's defaults.
            FlightplanDatabaseEntries.Add(new FlightplanDatabaseEntry { Type = DBEntryType.MODIFICATION, Filename = modification });
        }

        /// <summary>
        /// The FILE entry of a traffic file, or an empty one when the database has none
        /// </summary>
        public FlightplanDatabaseEntry getFile(FileInfo file)
        {
            // Only FILE entries match, by exact file name. The fallback entry is not added to the
            // list, so looking up an unknown file leaves the database unchanged.
            return FlightplanDatabaseEntries.FirstOrDefault(n => n.Type == DBEntryType.FILE && n.Filename.Equals(file.Name)) ?? new FlightplanDatabaseEntry { Type = DBEntryType.FILE, Filename = file.Name };
        }

        /// <summary>
        /// True when the file is still the one the database recorded (same SHA-256 hash)
        /// </summary>
        public bool PermitDBLoad(FileInfo file)
        {
            // The whole file is read to hash it, and the stream is closed before the result is
            // returned.
            using (FileStream stream = file.OpenRead())
            {
                // Convert.ToHexString produces uppercase hex, so the comparison ignores case and
                // also matches a hash stored in lowercase.
                return getFile(file).File_Hash.Equals(Convert.ToHexString(SHA256.HashData(stream)), StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// True when the traffic record at the offset is one the entry recorded
        /// </summary>
        public bool getSendAbleTrafficEntry(long offset, FlightplanDatabaseEntry entry)
        {
            // The offsets come from the entry's offsets attribute; a record at any other offset
            // gives false.
            return entry.Offsets.Contains(offset);
        }

        protected override void openXML()
        {
            try
            {
                base.openXML();
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.Load(location);
                List<XmlNode> nodes = xmldoc.GetElementsByTagName("Airline").Cast<XmlNode>().ToList();
                // The i-th base entry is paired with the i-th Airline element. The base reader
                // must therefore yield one entry per Airline element, in document order.
                for (int i = 0; i < base.Airlines.Count; i++)
                {
                    LANVORAFlightplanDatabaseLocalEntry e = base.Airlines[i];
                    InstalledFlightplanDatabaseEntry entry = new InstalledFlightplanDatabaseEntry
                    {
                        Filename = e.Filename,
                        ICAO = e.ICAO,
                        IATA = e.IATA,
                        Airline = e.Airline,
                        FlightplanSeason = e.FlightplanSeason,
                        Author = e.Author,
                        Country = e.Country,
                        AirlineType = e.AirlineType,
                        SourceURL = e.SourceURL,
                        GCMapURL = e.GCMapURL,
                        Callsign = e.Callsign
                    };
                    XmlNode logo = nodes[i]["Logo"];
                    if (logo != null)
                        entry.LogoURL = logo.InnerText.Trim();
                    entry.LogoFilename = e.LogoFilename;
                    XmlNode logoLocal = nodes[i]["LogoLocalPath"];
                    if (logoLocal != null)
                        entry.AirlineLogoLocalPath = logoLocal.InnerText.Trim();
                    Airlines.Add(entry);
                }
                // Clearing the base list leaves Airlines as the only copy, so entries() and
                // callers see each airline once.
                base.Airlines.Clear();
                foreach (XmlNode node in xmldoc.GetElementsByTagName("Entry"))
                {
                    FlightplanDatabaseEntry entry = new FlightplanDatabaseEntry
                    {
                        Type = (DBEntryType)Enum.Parse(typeof(DBEntryType), node.Attributes["type"].Value),
                        Filename = node.Attributes["file"].Value,
                        File_Hash = node.Attributes["hash"]?.Value ?? "",
                        Database_Version = node.Attributes["version"]?.Value ?? ""
                    };
                    string offsets = node.Attributes["offsets"]?.Value ?? "";
                    // A value such as "128,4096" gives offsets 128 and 4096; an empty or missing
                    // attribute gives none.
                    entry.Offsets.AddRange(offsets.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(long.Parse));
                    FlightplanDatabaseEntries.Add(entry);
                }
            }
            catch (Exception e)
            {
                // Any read failure is logged and flagged instead of thrown, so the constructor
                // still completes. The lists keep whatever was added before the failure.
                UnabletoLoad = true;
                CommonLogger.logStackTrace("Unable to load flightplan database " + location + ": " + e.Message);
            }
        }

        protected override void writeEntries(XmlWriter writer)
        {
            foreach (FlightplanDatabaseEntry entry in FlightplanDatabaseEntries)
            {
                writer.WriteStartElement("Entry");
                writer.WriteAttributeString("type", entry.Type.ToString());
                writer.WriteAttributeString("file", entry.Filename);
                writer.WriteAttributeString("hash", entry.File_Hash);
                writer.WriteAttributeString("version", entry.Database_Version);
                // Offsets are joined with commas, the form openXML splits again.
                writer.WriteAttributeString("offsets", string.Join(",", entry.Offsets));
                writer.WriteEndElement();
            }
        }

        protected override IEnumerable<LANVORAFlightplanDatabaseLocalEntry> entries()
        {
            return Airlines;
        }
    }
}
