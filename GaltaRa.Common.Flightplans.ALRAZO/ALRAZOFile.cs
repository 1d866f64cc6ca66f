/*
 * Loads and writes a flight plan archive: a zip holding one .aigxml schedule plus .aigroute route
 * files. Open reads the archive into three lists that the caller then edits: Route_Information
 * describes each route by title and source, RouteFiles holds parsed routes from the archive plus
 * those downloaded for online entries, and Aircraft holds the schedule tree of aircraft,
 * registrations, legs and sector crossings. Save reverses this through a scratch directory,
 * writing local routes and a Flightplan.aigxml there and then zipping the directory to the target
 * path. Legs refer to routes only by title text, and no link between them is checked here.
 */
using GaltaRa.Common.Flightplans.ALRAZO;
using GaltaRa.Common.Flightplans.ALRAZO.LANVORARoute;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;

namespace GaltaRa.Common.Flightplans.ALRAZO
{

    /// <summary>
    /// Open appends to the lists without clearing them, so calling it twice on the same object
    /// accumulates the contents of both files.
    /// </summary>
    public class ALRAZOFile
    {

        #region Properties

        /// <summary>
        /// Schedule entries in file order; each aircraft owns its registrations, and each
        /// registration owns its legs.
        /// </summary>
        public List<ALRAZO_Aircraft> Aircraft { get; } = new List<ALRAZO_Aircraft>();

        /// <summary>
        /// One entry per route the schedule references, keyed by Title; Save matches route files to
        /// entries by comparing Title with LANVORARouteFile.Name, so the two must agree.
        /// </summary>
        public List<ALRAZO_ROUTE_INFO> Route_Information = new List<ALRAZO_ROUTE_INFO>();
        /// <summary>
        /// Routes read from .aigroute archive entries come first, followed by those downloaded for
        /// ONLINE entries in Route_Information order.
        /// </summary>
        public List<LANVORARouteFile> RouteFiles { get; } = new List<LANVORARouteFile>();

        #endregion

        #region Constructor

        public ALRAZOFile()
        {
        }

        #endregion

        // Methods

        public void Open(string location)
        {
            // Any exception is printed to the console and rethrown, so the caller still sees the
            // failure; the lists may already be partly filled by then.
            try
            {

                var dirname = new FileInfo(location).Name.Replace(".alrazo", "");

                // The whole archive is read into memory, so the zip is parsed from a MemoryStream
                // rather than from the open file.
                var bytes = File.ReadAllBytes(location);

                var data = new MemoryStream(bytes);

                // Stays an empty stream if no entry ends in .aigxml, in which case doc.Load below
                // throws.
                Stream xml = new MemoryStream();

                var archive = new ZipArchive(data);
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    // If several entries end in .aigxml, the last one in the archive wins.
                    // Matching is case-insensitive on the full entry path, so entries in
                    // subfolders count too.
                    if (entry.FullName.EndsWith(".aigxml", StringComparison.OrdinalIgnoreCase))
                    {
                        xml = entry.Open();
                    }

                    if (entry.FullName.EndsWith(".aigroute", StringComparison.OrdinalIgnoreCase))
                    {
                        // Parsed straight from the entry stream; the stream constructor swallows
                        // parse errors, so a malformed route adds a partly filled object instead
                        // of stopping Open.
                        var routefile = new LANVORARouteFile(entry.Open());
                        RouteFiles.Add(routefile);
                    }
                }

                var doc = new XmlDocument();

                doc.Load(xml);
                var version = doc.GetElementsByTagName("Flightplan")[0].Attributes["version"].Value;
                // Only the first Flightplan element is read, and its version must have the form
                // major.minor with integer parts: "1.0" gives 1 and 0 / 10 = 0 by integer
                // division, while a value without a dot throws.
                double versionpart1 = int.Parse(version.Split('.')[0]);
                var versionpart2 = int.Parse(version.Split('.')[1]) / 10;
                // GetElementsByTagName searches the whole document, so route entries are found at
                // any depth.
                foreach (XmlNode xmlnode in doc.GetElementsByTagName("LANVORARoute"))
                {
                    ALRAZO_ROUTE_INFO info = new ALRAZO_ROUTE_INFO();
                    info.Title = xmlnode.Attributes["title"].Value;
                    // source holds the integer value of ALRAZO_ROUTE_SOURCE (0 local, 1 online);
                    // the cast accepts any integer without checking that it names a member.
                    info.Source = (ALRAZO_ROUTE_SOURCE)int.Parse(xmlnode.Attributes["source"].Value);
                    if (info.Source == ALRAZO_ROUTE_SOURCE.ONLINE)
                    {
                        // A url attribute is required only for online routes; for local ones it is
                        // not read and URL stays null.
                        info.URL = xmlnode.Attributes["url"].Value;
                    }

                    Route_Information.Add(info);
                }

                // Online routes are not stored inside the archive, so each one is fetched from its
                // URL on every Open; a failing download aborts Open through the outer catch.
                foreach (var item in Route_Information)
                {
                    if (item.Source == ALRAZO_ROUTE_SOURCE.ONLINE)
                    {
                        using (var wc = new WebClient())
                        {
                            RouteFiles.Add(new LANVORARouteFile(new MemoryStream(new WebClient().DownloadData(item.URL))));
                        }
                    }
                }

                foreach (XmlNode aircraft in doc.GetElementsByTagName("Aircraft"))
                {
                    var newaircraft = new ALRAZO_Aircraft();
                    // id, title and type are required; a missing attribute makes the indexer
                    // return null and Open fails with a NullReferenceException.
                    newaircraft.Number = int.Parse(aircraft.Attributes["id"].Value);
                    newaircraft.Title = aircraft.Attributes["title"].Value.Trim();
                    newaircraft.Registrations = new List<ALRAZO_Registration>();
                    // type is accepted both as a digit code 0–3 and as the member name that Save
                    // writes. The digit codes map through this switch, not through the enum's
                    // numeric values: AIRPLANE is 1 in the enum but "0" here. Any other text
                    // leaves AircraftType at its default.
                    switch (aircraft.Attributes["type"].Value ?? "")
                    {
                        case "0":
                            {
                                newaircraft.AircraftType = ALRAZO_AircraftType.AIRPLANE;
                                break;
                            }

                        case "1":
                            {
                                newaircraft.AircraftType = ALRAZO_AircraftType.HELI;
                                break;
                            }

                        case "2":
                            {
                                newaircraft.AircraftType = ALRAZO_AircraftType.SEAPLANE;
                                break;
                            }

                        case "3":
                            {
                                newaircraft.AircraftType = ALRAZO_AircraftType.MIXEDSEAPLANE;
                                break;
                            }

                        case "AIRPLANE":
                            {
                                newaircraft.AircraftType = ALRAZO_AircraftType.AIRPLANE;
                                break;
                            }

                        case "HELI":
                            {
                                newaircraft.AircraftType = ALRAZO_AircraftType.HELI;
                                break;
                            }

                        case "SEAPLANE":
                            {
                                newaircraft.AircraftType = ALRAZO_AircraftType.SEAPLANE;
                                break;
                            }

                        case "MIXEDSEAPLANE":
                            {
                                newaircraft.AircraftType = ALRAZO_AircraftType.MIXEDSEAPLANE;
                                break;
                            }
                    }

                    // Registrations
                    foreach (XmlNode registration in aircraft.ChildNodes)
                    {
                        // Only direct children named Registration count; whitespace, comments and
                        // other child nodes fail the name check and are skipped.
                        if (registration.Name == "Registration")
                        {
                            var newregistration = new ALRAZO_Registration();
                            newregistration.ID = registration.Attributes["id"].Value;
                            // rotation must be an integer; it is stored as read and written back
                            // unchanged by Save.
                            newregistration.Rotation = int.Parse(registration.Attributes["rotation"].Value);
                            newregistration.Legs = new List<ALRAZO_Leg>();
                            foreach (XmlNode leg in registration.ChildNodes)
                            {
                                if (leg.Name == "Leg")
                                {
                                    var newleg = new ALRAZO_Leg();
                                    // dep-apt, arr-apt, alt, arr-time, dep-time, aigroute,
                                    // flightnumber and flightrule are required. callsign,
                                    // flightnumber_an and tng are optional and keep their defaults
                                    // ("" or false) when absent.
                                    newleg.Departure_Airport = leg.Attributes["dep-apt"].Value;
                                    newleg.Arrival_Airport = leg.Attributes["arr-apt"].Value;
                                    newleg.CruiseAltitude = int.Parse(leg.Attributes["alt"].Value);
                                    // Times are parsed with the invariant culture, so "12.5" reads
                                    // as twelve and a half on any system locale, matching how Save
                                    // formats them.
                                    newleg.Arrival_Time = double.Parse(leg.Attributes["arr-time"].Value, CultureInfo.InvariantCulture);
                                    newleg.Departure_Time = double.Parse(leg.Attributes["dep-time"].Value, CultureInfo.InvariantCulture);
                                    newleg.LANVORARouteTitle = leg.Attributes["aigroute"].Value;
                                    if (leg.Attributes["callsign"] is not null)
                                    {
                                        newleg.Callsign_Airline = leg.Attributes["callsign"].Value;
                                    }

                                    newleg.Callsign_FlightNumber = leg.Attributes["flightnumber"].Value;
                                    if (leg.Attributes["flightnumber_an"] is not null)
                                    {
                                        newleg.Callsign_FlightNumber_AlphaNumeric = leg.Attributes["flightnumber_an"].Value;
                                    }

                                    newleg.FlightRule = leg.Attributes["flightrule"].Value;
                                    if (leg.Attributes["tng"] is not null)
                                    {
                                        // tng must parse as a boolean ("True" or "False", case
                                        // ignored); Save writes it only when true.
                                        newleg.TouchAndGo = bool.Parse(leg.Attributes["tng"].Value);
                                    }

                                    // SectorCrossings
                                    foreach (XmlNode sectorcrossing in leg.ChildNodes)
                                    {
                                        if (sectorcrossing.Name == "SectorCrossing")
                                        {
                                            var newcrossing = new ALRAZO_SectorCrossing();
                                            newcrossing.Inbound = int.Parse(sectorcrossing.Attributes["in"].Value);
                                            newcrossing.Outbound = int.Parse(sectorcrossing.Attributes["out"].Value);
                                            // latID and lonID are parsed as int and then narrowed
                                            // to UInt16; values outside 0–65535 make Convert throw
                                            // OverflowException.
                                            newcrossing.LatID = Convert.ToUInt16(int.Parse(sectorcrossing.Attributes["latID"].Value));
                                            newcrossing.LonID = Convert.ToUInt16(int.Parse(sectorcrossing.Attributes["lonID"].Value));
                                            newleg.Crossings.Add(newcrossing);
                                        }
                                    }

                                    newregistration.Legs.Add(newleg);
                                }
                            }

                            newaircraft.Registrations.Add(newregistration);
                        }
                    }

                    this.Aircraft.Add(newaircraft);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
                throw;
            }
        }

        public void Save(string location, string tempDir)
        {
            var assemblypath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
            // Clearing any existing temp directory first keeps leftover files out of the new
            // archive. tempDir is deleted with all its contents, so it must not point at a
            // directory holding anything else.
            if (Directory.Exists(tempDir))
            {
                Directory.Delete(tempDir, true);
            }

            Directory.CreateDirectory(tempDir);

            // Save Route Files
            foreach (var routefile in RouteFiles)
            {
                // Each route file is matched to its Route_Information entry by title. When exactly
                // one entry matches and it is LOCAL, the route is written; an ONLINE match is
                // skipped because Open downloads it again. When no entry matches, or more than one
                // does, Single throws and the catch adds a LOCAL entry and writes the file.
                try
                {
                    if (Route_Information.Where((ALRAZO_ROUTE_INFO n) => n.Title == routefile.Name).Single().Source == ALRAZO_ROUTE_SOURCE.LOCAL)
                    {
                        routefile.Save(tempDir);
                    }
                }
                catch
                {
                    Route_Information.Add(new ALRAZO_ROUTE_INFO() { Title = routefile.Name, Source = ALRAZO_ROUTE_SOURCE.LOCAL });
                    routefile.Save(tempDir);
                }
            }

            // GENERATE XML FILE
            var writer = XmlWriter.Create(Path.Combine(tempDir, "Flightplan.aigxml"));


            // Master
            writer.WriteStartElement("Flightplan");
            writer.WriteAttributeString("version", "1.0");

            // ALRAZO XML
            foreach (var LANVORA_ROUTE_INFO in Route_Information)
            {
                // Route entries are written after the route-file loop above because that loop may
                // add entries; writing them earlier would leave those routes unlisted.
                writer.WriteStartElement("LANVORARoute");
                writer.WriteAttributeString("title", LANVORA_ROUTE_INFO.Title);
                // Written as the integer value, the form that Open casts back.
                writer.WriteAttributeString("source", ((int)LANVORA_ROUTE_INFO.Source).ToString());
                if (LANVORA_ROUTE_INFO.Source == ALRAZO_ROUTE_SOURCE.ONLINE)
                {
                    writer.WriteAttributeString("url", LANVORA_ROUTE_INFO.URL);
                }

                writer.WriteEndElement();
            }

            // Aircraft
            foreach (var aircraft in Aircraft)
            {
                writer.WriteStartElement("Aircraft");
                writer.WriteAttributeString("id", aircraft.Number.ToString());
                writer.WriteAttributeString("title", aircraft.Title.Trim());
                // type is written as the member name, for example "HELI", which Open accepts
                // through its name cases.
                writer.WriteAttributeString("type", aircraft.AircraftType.ToString());
                // Registrations and Legs are iterated without a null check, so every aircraft and
                // registration must have its list assigned; Open always assigns them.
                foreach (var registration in aircraft.Registrations)
                {
                    writer.WriteStartElement("Registration");
                    writer.WriteAttributeString("id", registration.ID);
                    writer.WriteAttributeString("rotation", registration.Rotation.ToString());
                    foreach (var leg in registration.Legs)
                    {
                        writer.WriteStartElement("Leg");
                        writer.WriteAttributeString("aigroute", leg.LANVORARouteTitle);
                        writer.WriteAttributeString("alt", leg.CruiseAltitude.ToString());
                        writer.WriteAttributeString("dep-apt", leg.Departure_Airport);
                        writer.WriteAttributeString("arr-apt", leg.Arrival_Airport);
                        // Invariant formatting keeps the decimal separator a dot, so Open can
                        // parse the value back on any locale.
                        writer.WriteAttributeString("dep-time", leg.Departure_Time.ToString(CultureInfo.InvariantCulture));
                        writer.WriteAttributeString("arr-time", leg.Arrival_Time.ToString(CultureInfo.InvariantCulture));
                        // Optional attributes are omitted when empty or false, and Open reads an
                        // absent attribute back as the same default.
                        if (leg.Callsign_Airline != "")
                        {
                            writer.WriteAttributeString("callsign", leg.Callsign_Airline);
                        }

                        writer.WriteAttributeString("flightnumber", leg.Callsign_FlightNumber);
                        if (leg.Callsign_FlightNumber_AlphaNumeric != "")
                        {
                            writer.WriteAttributeString("flightnumber_an", leg.Callsign_FlightNumber_AlphaNumeric);
                        }

                        writer.WriteAttributeString("flightrule", leg.FlightRule);
                        if (leg.TouchAndGo)
                        {
                            writer.WriteAttributeString("tng", leg.TouchAndGo.ToString());
                        }

                        // SectorCrossings
                        foreach (var sectorcrossing in leg.Crossings)
                        {
                            writer.WriteStartElement("SectorCrossing");
                            writer.WriteAttributeString("in", sectorcrossing.Inbound.ToString());
                            writer.WriteAttributeString("out", sectorcrossing.Outbound.ToString());
                            writer.WriteAttributeString("latID", sectorcrossing.LatID.ToString());
                            writer.WriteAttributeString("lonID", sectorcrossing.LonID.ToString());
                            writer.WriteEndElement();
                        }

                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }

            // End Master
            writer.WriteEndElement();
            // Closing flushes the XML and releases the file before the directory is zipped.
            writer.Close();
            // ZipFile.CreateFromDirectory throws if the destination already exists, so any old
            // archive is deleted first.
            if (File.Exists(location))
            {
                File.Delete(location);
            }

            // The archive holds the flat contents of tempDir, the route files and
            // Flightplan.aigxml, without the directory itself as a folder.
            ZipFile.CreateFromDirectory(tempDir, location);
            Directory.Delete(tempDir, true);
        }
    }
}
