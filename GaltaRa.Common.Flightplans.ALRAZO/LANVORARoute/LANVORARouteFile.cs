/*
 * Reads and writes a single route file: an XML Route element with altitude limits, cruise
 * altitude, flight rule, optional AIRAC cycle and airspace database tags, and an ordered list of
 * waypoints, each with an operation code. The constructors load from a path or a stream through
 * open, which sets the properties in turn and fills the Waypoints collection. Save writes the same
 * shape back to Name.aigroute inside a given directory. Every setter raises PropertyChanged so
 * listeners see edits, and DepartureID and DestinationID are derived from the first and last
 * waypoint.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;

namespace GaltaRa.Common.Flightplans.ALRAZO.LANVORARoute
{

    public class LANVORARouteFile : INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name; every setter passes nameof explicitly, so
        /// the CallerMemberName default is not relied on.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged is not null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Fields

        private string name;

        private int alt_max;

        private int alt_min;

        private int cruisealt;

        private string flightrule;

        /// <summary>
        /// The defaults "0000" and "19700101_0000" mean not set: open keeps them when the file
        /// lacks the attribute, and Save omits the attribute while the value still equals them.
        /// </summary>
        private string airraccycle = "0000";

        private string aigfirdb = "19700101_0000";

        #endregion

        #region Properties

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
                NotifyPropertyChanged(nameof(Name));
            }
        }

        public int Altitude_Max
        {
            get
            {
                return alt_max;
            }

            set
            {
                alt_max = value;
                NotifyPropertyChanged(nameof(Altitude_Max));
            }
        }

        public int Altitude_Min
        {
            get
            {
                return alt_min;
            }

            set
            {
                alt_min = value;
                NotifyPropertyChanged(nameof(Altitude_Min));
            }
        }

        public int CruiseAlt
        {
            get
            {
                return cruisealt;
            }

            set
            {
                cruisealt = value;
                NotifyPropertyChanged(nameof(CruiseAlt));
            }
        }

        public string FlightRule
        {
            get
            {
                return flightrule;
            }

            set
            {
                flightrule = value;
                NotifyPropertyChanged(nameof(FlightRule));
            }
        }

        public string AIRACCycle
        {
            get
            {
                return airraccycle;
            }

            set
            {
                airraccycle = value;
                NotifyPropertyChanged(nameof(AIRACCycle));
            }
        }

        public string LANVORA_FIR_DB
        {
            get
            {
                return aigfirdb;
            }

            set
            {
                aigfirdb = value;
                NotifyPropertyChanged(nameof(LANVORA_FIR_DB));
            }
        }


        /// <summary>
        /// Empty when there are no waypoints, because indexing an empty collection throws and the
        /// catch returns "". Being computed, it raises no PropertyChanged when Waypoints changes.
        /// </summary>
        public string DepartureID
        {
            get
            {
                try
                {
                    return Waypoints[0].ID;
                }
                catch
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Last() throws on an empty collection, and the catch turns that into "".
        /// </summary>
        public string DestinationID
        {
            get
            {
                try
                {
                    return Waypoints.Last().ID;
                }
                catch
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Plain auto-properties; unlike the others, they raise no PropertyChanged.
        /// </summary>
        public LANVORARoute_Source Source { get; set; }
        public string URL { get; set; }

        /// <summary>
        /// Get-only, so bindings keep one collection. open appends in document order, so the order
        /// of the Waypoint elements in the file is the route order.
        /// </summary>
        public ObservableCollection<LANVORARoute_Waypoint> Waypoints { get; } = new ObservableCollection<LANVORARoute_Waypoint>();

        #endregion

        #region Constructor

        public LANVORARouteFile()
        {
        }

        /// <summary>
        /// The whole file is read into memory before parsing; on failure the path is printed and
        /// the exception rethrown.
        /// </summary>
        public LANVORARouteFile(string filelocation)
        {
            try
            {
                open(new MemoryStream(File.ReadAllBytes(filelocation)));
            }
            catch
            {
                Console.WriteLine("Unable to load: " + filelocation);
                throw;
            }
        }

        /// <summary>
        /// Unlike the path constructor, this one prints and swallows failures, leaving whatever
        /// properties open had set before the error; ALRAZOFile.Open uses this constructor for
        /// archive entries and downloads.
        /// </summary>
        public LANVORARouteFile(Stream stream)
        {
            try
            {
                open(stream);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Reads the first Route element. name, rule, max, min and alt are required and throw when
        /// missing or, for the last three, not integers; AIRACCycle and LANVORAAirspaceDB are
        /// optional.
        /// </summary>
        private void open(Stream stream)
        {
            var doc = new XmlDocument();

            doc.Load(stream);

            Name = doc.GetElementsByTagName("Route")[0].Attributes["name"].Value;

            FlightRule = doc.GetElementsByTagName("Route")[0].Attributes["rule"].Value;
            if (doc.GetElementsByTagName("Route")[0].Attributes["AIRACCycle"] is not null)
            {
                try
                {
                    AIRACCycle = doc.GetElementsByTagName("Route")[0].Attributes["AIRACCycle"].Value;
                }
                catch
                {
                }
            }

            if (doc.GetElementsByTagName("Route")[0].Attributes["LANVORAAirspaceDB"] is not null)
            {
                try
                {
                    LANVORA_FIR_DB = doc.GetElementsByTagName("Route")[0].Attributes["LANVORAAirspaceDB"].Value;
                }
                catch
                {
                }
            }

            Altitude_Max = int.Parse(doc.GetElementsByTagName("Route")[0].Attributes["max"].Value);
            Altitude_Min = int.Parse(doc.GetElementsByTagName("Route")[0].Attributes["min"].Value);
            CruiseAlt = int.Parse(doc.GetElementsByTagName("Route")[0].Attributes["alt"].Value);

            // GetElementsByTagName finds Waypoint elements at any depth, so the Waypoints wrapper
            // that Save writes is not required when reading.
            foreach (XmlNode newwpnode in doc.GetElementsByTagName("Waypoint"))
            {
                // id, lat, lon and alt are required; lat and lon use invariant parsing to match
                // Save.
                var newwp = new LANVORARoute_Waypoint() { ID = newwpnode.Attributes["id"].Value, Latitude = double.Parse(newwpnode.Attributes["lat"].Value, CultureInfo.InvariantCulture), Longitude = double.Parse(newwpnode.Attributes["lon"].Value, CultureInfo.InvariantCulture), Altitude = int.Parse(newwpnode.Attributes["alt"].Value, CultureInfo.InvariantCulture) };

                // kts is optional; a missing or zero value leaves Speed at its default of 0.
                if (newwpnode.Attributes["kts"] is not null)
                {
                    if (int.Parse(newwpnode.Attributes["kts"].Value) != 0)
                    {
                        try
                        {
                            newwp.Speed = int.Parse(newwpnode.Attributes["kts"].Value);
                        }
                        catch
                        {
                        }
                    }
                }

                // option is required, and its digit equals the LANVORARoute_Waypoint_Operation
                // value. Codes 1–5 also require sec, stored in TotalSeconds; any other code keeps
                // the default option from the waypoint's field initializer, which is FLYOVER with
                // 0 seconds.
                switch (newwpnode.Attributes["option"].Value ?? "")
                {
                    case "0":
                        {
                            newwp.WaypointOption = new LANVORARoute_Waypoint_Option() { Operation = LANVORARoute_Waypoint_Operation.FLYOVER };
                            break;
                        }

                    case "1":
                        {
                            newwp.WaypointOption = new LANVORARoute_Waypoint_Option() { Operation = LANVORARoute_Waypoint_Operation.HOVER };
                            newwp.WaypointOption.TotalSeconds = int.Parse(newwpnode.Attributes["sec"].Value);
                            break;
                        }

                    case "2":
                        {
                            newwp.WaypointOption = new LANVORARoute_Waypoint_Option() { Operation = LANVORARoute_Waypoint_Operation.LANDING };
                            newwp.WaypointOption.TotalSeconds = int.Parse(newwpnode.Attributes["sec"].Value);
                            break;
                        }

                    case "3":
                        {
                            newwp.WaypointOption = new LANVORARoute_Waypoint_Option() { Operation = LANVORARoute_Waypoint_Operation.LANDING_CIRCLE };
                            newwp.WaypointOption.TotalSeconds = int.Parse(newwpnode.Attributes["sec"].Value);
                            break;
                        }

                    case "4":
                        {
                            newwp.WaypointOption = new LANVORARoute_Waypoint_Option() { Operation = LANVORARoute_Waypoint_Operation.LANDIG_ONSIMOBJECT };
                            newwp.WaypointOption.TotalSeconds = int.Parse(newwpnode.Attributes["sec"].Value);
                            break;
                        }

                    case "5":
                        {
                            newwp.WaypointOption = new LANVORARoute_Waypoint_Option() { Operation = LANVORARoute_Waypoint_Operation.FOLLOW_SIMOBJECT };
                            newwp.WaypointOption.TotalSeconds = int.Parse(newwpnode.Attributes["sec"].Value);
                            break;
                        }

                    case "6":
                        {
                            newwp.WaypointOption = new LANVORARoute_Waypoint_Option() { Operation = LANVORARoute_Waypoint_Operation.DROP_WATER };
                            break;
                        }

                    case "7":
                        {
                            newwp.WaypointOption = new LANVORARoute_Waypoint_Option() { Operation = LANVORARoute_Waypoint_Operation.DROP_SIMOBJECT };
                            break;
                        }

                    case "8":
                        {
                            newwp.WaypointOption = new LANVORARoute_Waypoint_Option() { Operation = LANVORARoute_Waypoint_Operation.AIR2AIR_REFUELING_TANKER_DEPLOY };
                            break;
                        }

                    case "9":
                        {
                            newwp.WaypointOption = new LANVORARoute_Waypoint_Option() { Operation = LANVORARoute_Waypoint_Operation.AIR2AIR_REFUELING_TANKER_RETRACT };
                            break;
                        }
                }

                Waypoints.Add(newwp);
            }
        }

        #endregion

        #region Methods
        public void Save(string directory)
        {
            // Name becomes the file name, so it must resolve inside directory or GetRouteFilePath
            // throws; an existing file of that name is overwritten.
            var writer = XmlWriter.Create(GetRouteFilePath(directory, Name + ".aigroute"));
            writer.WriteStartElement("Route");
            writer.WriteAttributeString("name", Name);
            writer.WriteAttributeString("min", Altitude_Min.ToString());
            writer.WriteAttributeString("max", Altitude_Max.ToString());
            writer.WriteAttributeString("alt", CruiseAlt.ToString());
            writer.WriteAttributeString("rule", FlightRule);
            // Optional tags are written only when changed from their defaults, so a route read
            // without them is saved without them.
            if (AIRACCycle != "0000")
            {
                writer.WriteAttributeString("AIRACCycle", AIRACCycle);
            }

            if (LANVORA_FIR_DB != "19700101_0000")
            {
                writer.WriteAttributeString("LANVORAAirspaceDB", LANVORA_FIR_DB);
            }

            writer.WriteAttributeString("version", "1.0");
            writer.WriteStartElement("Waypoints");
            foreach (LANVORARoute_Waypoint waypoint in Waypoints)
            {
                writer.WriteStartElement("Waypoint");
                writer.WriteAttributeString("id", waypoint.ID);
                writer.WriteAttributeString("lat", waypoint.Latitude.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("lon", waypoint.Longitude.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("alt", waypoint.Altitude.ToString(CultureInfo.InvariantCulture));
                // kts is always written, 0 included, and open reads 0 back as unset.
                writer.WriteAttributeString("kts", waypoint.Speed.ToString(CultureInfo.InvariantCulture));
                // The enum's integer value is the option code that open switches on.
                writer.WriteAttributeString("option", ((int)waypoint.WaypointOption.Operation).ToString());
                // Only operations 1–5 carry sec, matching the codes for which open requires it.
                switch (waypoint.WaypointOption.Operation)
                {
                    case LANVORARoute_Waypoint_Operation.HOVER:
                        {
                            writer.WriteAttributeString("sec", waypoint.WaypointOption.TotalSeconds.ToString());
                            break;
                        }

                    case LANVORARoute_Waypoint_Operation.LANDING:
                        {
                            writer.WriteAttributeString("sec", waypoint.WaypointOption.TotalSeconds.ToString());
                            break;
                        }

                    case LANVORARoute_Waypoint_Operation.LANDING_CIRCLE:
                        {
                            writer.WriteAttributeString("sec", waypoint.WaypointOption.TotalSeconds.ToString());
                            break;
                        }

                    case LANVORARoute_Waypoint_Operation.LANDIG_ONSIMOBJECT:
                        {
                            writer.WriteAttributeString("sec", waypoint.WaypointOption.TotalSeconds.ToString());
                            break;
                        }

                    case LANVORARoute_Waypoint_Operation.FOLLOW_SIMOBJECT:
                        {
                            writer.WriteAttributeString("sec", waypoint.WaypointOption.TotalSeconds.ToString());
                            break;
                        }
                }

                writer.WriteEndElement();
            }

            // Closes Waypoints and then Route; Close flushes and releases the file.
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.Close();
        }

        /// <summary>
        /// Returns Name, so string conversions of a route show its title.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Resolves fileName against directory (the current directory when it is null or empty) and
        /// rejects results outside it. The trailing separator stops a sibling folder from passing
        /// the prefix test: with base /data/routes, /data/routes2/x.aigroute does not start with
        /// /data/routes/. A Name such as ../x resolves to /data/x.aigroute and throws
        /// InvalidDataException. The comparison ignores case.
        /// </summary>
        private static string GetRouteFilePath(string directory, string fileName)
        {
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory);
            var fullPath = Path.GetFullPath(Path.Combine(basePath, fileName));
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }

            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException("Route name does not resolve to a file inside " + directory);
            }

            return fullPath;
        }
        #endregion
    }
}
