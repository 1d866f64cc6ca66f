using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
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

        public new List<InstalledFlightplanDatabaseEntry> Airlines { get; } = new List<InstalledFlightplanDatabaseEntry>();

        public bool UnabletoLoad { get; private set; }

        protected override void openXML()
        {
            try
            {
                base.openXML();
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.Load(location);
                List<XmlNode> nodes = xmldoc.GetElementsByTagName("Airline").Cast<XmlNode>().ToList();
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
                base.Airlines.Clear();
            }
            catch (Exception e)
            {
                UnabletoLoad = true;
                CommonLogger.logStackTrace("Unable to load flightplan database " + location + ": " + e.Message);
            }
        }

        protected override IEnumerable<LANVORAFlightplanDatabaseLocalEntry> entries()
        {
            return Airlines;
        }
    }
}
