/*
 * Extends the local flightplan database reader with a record of flightplan files and their OCI
 * tags, and writes the whole database back as one XML file. openXML lets the base class read its
 * data from location, then reads the Flightplan elements of the same file. save writes the Airline
 * elements from entries(), then the Flightplan elements, then whatever writeEntries adds, all
 * inside a Database root. Subclasses change what is saved by overriding entries and writeEntries,
 * so reading and writing stay paired.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using GaltaRa.Common.Flightplans.Database.Local;
using GaltaRa.Common.Flightplans.Generate;

namespace GaltaRa.Common.Flightplans.Database
{
    /// <summary>
    /// The flightplan database file of a traffic folder and the traffic files of that folder
    /// </summary>
    public class FlightplanDatabase : LANVORAFlightplanDatabaseLocal
    {
        public FlightplanDatabase(string path)
        {
            // The folder comes from the full path, so a relative path resolves against the working
            // directory at construction time.
            Directory = Path.GetDirectoryName(Path.GetFullPath(path));
            Open(path);
        }

        /// <summary>
        /// The folder holding the database file
        /// </summary>
        public string Directory { get; private set; }

        /// <summary>
        /// The traffic BGL files (Traffic*.bgl, any case) of the folder
        /// </summary>
        public IEnumerable<FileInfo> filesToAdd
        {
            get
            {
                if (!System.IO.Directory.Exists(Directory))
                    return new List<FileInfo>();
                // Case-insensitive matching finds Traffic*.bgl in any letter case, even on
                // case-sensitive file systems.
                EnumerationOptions options = new EnumerationOptions { MatchCasing = MatchCasing.CaseInsensitive };
                // ToList takes a snapshot, so each read of the property lists the folder again.
                return new DirectoryInfo(Directory).GetFiles("traffic*.bgl", options).ToList();
            }
        }

        /// <summary>
        /// The flightplan files and their tags (OCI identifier) the database records
        /// </summary>
        public List<FlightplanInformation> Flightplans { get; } = new List<FlightplanInformation>();

        public FlightplanInformation getByFlightAwareEntry(FlightplanInformation information)
        {
            // Files match by exact, case-sensitive name; the first match is returned, or null when
            // there is none.
            return Flightplans.FirstOrDefault(n => n.Filename.Equals(information.Filename));
        }

        public void add(FlightplanInformation information, List<FlightplanTag> tags)
        {
            // Removing first keeps at most one record per file name, so adding a file again
            // replaces its tags instead of duplicating the record.
            Flightplans.RemoveAll(n => n.Filename.Equals(information.Filename));
            // Only the file name is copied from the argument; the tags list is stored as passed.
            Flightplans.Add(new FlightplanInformation { Filename = information.Filename, Tags = tags });
        }

        protected override void openXML()
        {
            // The base class reads its own part first. The document is then loaded again to pick
            // up the Flightplan elements it does not handle.
            base.openXML();
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.Load(location);
            foreach (XmlNode node in xmldoc.GetElementsByTagName("Flightplan"))
            {
                FlightplanInformation information = new FlightplanInformation { Filename = node.Attributes["file"].Value };
                // The oci attribute is optional; when present, it becomes the record's only tag.
                if (node.Attributes["oci"] != null)
                    information.Tags.Add(new FlightplanOCI { IdentifierOCI = node.Attributes["oci"].Value });
                Flightplans.Add(information);
            }
        }

        /// <summary>
        /// Writes the database file in the format Open reads
        /// </summary>
        public void save()
        {
            XmlWriterSettings settings = new XmlWriterSettings { Indent = true };
            using (XmlWriter writer = XmlWriter.Create(location, settings))
            {
                writer.WriteStartElement("Database");
                // The virtual entries() decides which list is written, so a subclass can write its
                // own airline entries in place of the base list.
                foreach (LANVORAFlightplanDatabaseLocalEntry entry in entries())
                {
                    InstalledFlightplanDatabaseEntry installed = entry as InstalledFlightplanDatabaseEntry;
                    writer.WriteStartElement("Airline");
                    writer.WriteAttributeString("file", entry.Filename ?? "");
                    write(writer, "ICAO", entry.ICAO);
                    write(writer, "IATA", entry.IATA);
                    write(writer, "Name", entry.Airline);
                    write(writer, "Season", entry.FlightplanSeason);
                    write(writer, "Author", entry.Author);
                    write(writer, "Country", entry.Country);
                    // Logo and LogoLocalPath exist only on installed entries, so other entries
                    // leave these elements out.
                    if (installed != null)
                        write(writer, "Logo", installed.LogoURL);
                    write(writer, "LogoFilename", entry.LogoFilename);
                    if (installed != null)
                        write(writer, "LogoLocalPath", installed.AirlineLogoLocalPath);
                    write(writer, "Type", entry.AirlineType);
                    write(writer, "SourceURL", entry.SourceURL);
                    write(writer, "Callsign", entry.Callsign);
                    write(writer, "GCMap", entry.GCMapURL);
                    writer.WriteEndElement();
                }
                foreach (FlightplanInformation information in Flightplans)
                {
                    writer.WriteStartElement("Flightplan");
                    writer.WriteAttributeString("file", information.Filename);
                    if (information.IdentifierOCI != "")
                        writer.WriteAttributeString("oci", information.IdentifierOCI);
                    writer.WriteEndElement();
                }
                // Subclass elements come last, after all Airline and Flightplan elements.
                writeEntries(writer);
                writer.WriteEndElement();
            }
        }

        protected virtual void writeEntries(XmlWriter writer)
        {
        }

        protected virtual IEnumerable<LANVORAFlightplanDatabaseLocalEntry> entries()
        {
            return Airlines;
        }

        private static void write(XmlWriter writer, string element, string value)
        {
            // Null or empty values are left out entirely, so a reader sees a missing element
            // rather than an empty one.
            if (!string.IsNullOrEmpty(value))
                writer.WriteElementString(element, value);
        }
    }
}
