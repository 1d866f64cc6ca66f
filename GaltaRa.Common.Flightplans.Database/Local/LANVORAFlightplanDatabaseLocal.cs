/*
 * Reads a list of airline entries from an XML file into memory. Open stores the path and calls
 * openXML only if a file exists there. openXML turns each Airline element into an entry, taking
 * its file attribute and any known child elements, and adds it to Airlines. Airlines is never
 * cleared, so calling Open again adds to the entries already loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace GaltaRa.Common.Flightplans.Database.Local
{
    public class LANVORAFlightplanDatabaseLocal
    {
        /// <summary>
        /// Entries are added in document order, one per Airline element, and duplicates are kept.
        /// </summary>
        public List<LANVORAFlightplanDatabaseLocalEntry> Airlines { get; } = new List<LANVORAFlightplanDatabaseLocalEntry>();
        /// <summary>
        /// Open sets this before openXML runs, and openXML loads from it.
        /// </summary>
        protected string location;

        public virtual void Open(string location)
        {
            this.location = location;

            // A path with no file behind it raises nothing and leaves the list as it was.
            if (File.Exists(location))
            {
                try
                {
                    openXML();
                } catch (Exception e)
                {
                    throw e;
                }
            }
        }

        protected virtual void openXML()
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.Load(location);

            // GetElementsByTagName finds Airline elements at any depth, not only directly under
            // the root.
            foreach (XmlNode node in xmldoc.GetElementsByTagName("Airline"))
            {
                LANVORAFlightplanDatabaseLocalEntry entry = new LANVORAFlightplanDatabaseLocalEntry
                {
                    Filename = node.Attributes["file"].Value
                };

                
                foreach (XmlNode n in node.ChildNodes)
                {
                    // An exception while reading one child is caught here, so that field keeps its
                    // default and the rest of the entry still loads.
                    try
                    {
                        // Children with other names are ignored, and if a name repeats, its later
                        // value wins.
                        switch (n.Name)
                        {
                            case "ICAO":
                                entry.ICAO = n.InnerText.Trim(); break;
                            case "IATA":
                                entry.IATA = n.InnerText.Trim(); break;
                            case "Name":
                                entry.Airline = n.InnerText.Trim(); break;
                            case "Season":
                                entry.FlightplanSeason = n.InnerText.Trim(); break;
                            case "Author":
                                entry.Author = n.InnerText.Trim(); break;
                            case "Country":
                                entry.Country = n.InnerText.Trim(); break;
                            case "Logo":
                                // Backslashes become slashes and only the last segment is kept, so
                                // "img\\logos/abc.png" becomes "abc.png". LogoFilename writes the
                                // same property, so the later of the two wins.
                                entry.LogoFilename = n.InnerText.Trim().Replace("\\", "/").Split(new char[] { '/' }).Last(); break;
                            case "LogoFilename":
                                entry.LogoFilename = n.InnerText.Trim(); break;
                            case "Type":
                                entry.AirlineType = n.InnerText.Trim(); break;
                            case "SourceURL":
                                entry.SourceURL = n.InnerText.Trim(); break;
                            case "Callsign":
                                entry.Callsign = n.InnerText.Trim(); break;
                            case "GCMap":
                                entry.GCMapURL = n.InnerText.Trim(); break;
                        }
                    }
                    catch { }
                }

                Airlines.Add(entry);
            }
        }
    }

    public class LANVORAFlightplanDatabaseLocalEntry
    {
        public string Filename { get; set; }
        public string ICAO { get; set; }
        public string IATA { get; set; }
        public string Airline { get; set; }
        public virtual string FlightplanSeason { get; set; }
        public string Author { get; set; }
        public string Country { get; set; }
        public string LogoFilename { get; set; }
        public virtual string AirlineType { get; set; }
        public string SourceURL { get; set; }
        public string GCMapURL { get; set; }
        /// <summary>
        /// Callsign starts as an empty string, while the other properties stay null when their
        /// element is absent.
        /// </summary>
        public string Callsign { get; set; } = "";
    }
}
