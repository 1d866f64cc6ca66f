/*
 * Parses the flightplan configuration XML into one object that holds the airline data and a flat
 * list of aircraft entries. ReadFile reads the root attributes, then each AircraftSet with its
 * Fltsim, Seek and Aircraft children. Every aircraft entry points back to its set, and every set
 * to the configuration. The configuration keeps only the aircraft entries, so a set is reached
 * through them. Absent attributes take defaults through attribute(), but a present value that does
 * not parse as the expected enum, bool or number makes the read throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using GaltaRa.Common.Environment.DateTime;
using GaltaRa.Common.FlightSimulator.SimObjects;
using GaltaRa.Common.FlightSimulator.SimObjects.Enum;
using GaltaRa.Common.Flightplans.Configuration.Enum;

namespace GaltaRa.Common.Flightplans.Configuration
{
    /// <summary>
    /// The configuration file shipped with a flightplan ZIP: the airline and, for each aircraft
    /// title of the plan, the repaint to install. Plain XML:
    /// &lt;FlightplanConfiguration type="OCI|ALRAZO" icao="" airline="" atcAirline="" season="Summer 2023" logo="url" alrazoOnly="false"&gt;
    ///   &lt;AircraftSet forceReinstall="false" forceReinstallOnSeasonUpdate="false"&gt;
    ///     &lt;Fltsim key="ATC_AIRLINE" value=""/&gt; &lt;Seek key="ATC_AIRLINE" value=""/&gt;
    ///     &lt;Aircraft title="" url="" filename="" model="" modelFolder="" modelFile="" fltsimFile="" fltsimTitle=""
    ///       switchWords="" replacement="" temp="false" target="Airline"&gt;&lt;Texture&gt;file&lt;/Texture&gt;&lt;/Aircraft&gt;
    ///   &lt;/AircraftSet&gt;
    /// &lt;/FlightplanConfiguration&gt;
    /// </summary>
    public class FlightplanConfiguration
    {
        public FlightplanConfigurationFileType ConfigType { get; set; }

        public string ICAO { get; set; } = "";

        public string Airline { get; set; } = "";

        public string ATC_Airline { get; set; } = "";

        public Season Season { get; set; } = new Season();

        public string URL_Airline_Logo { get; set; } = "";

        /// <summary>
        /// The plan may only be installed as an ALRAZO file
        /// </summary>
        public bool IsALRAZOOnly { get; set; }

        /// <summary>
        /// Holds the Aircraft entries of every AircraftSet in document order; the sets themselves
        /// are not listed here.
        /// </summary>
        public List<AircraftDataSet> AircraftDataSets { get; } = new List<AircraftDataSet>();

        /// <summary>
        /// Reads a configuration file; null when the file's root is no FlightplanConfiguration.
        /// </summary>
        public static FlightplanConfiguration ReadFile(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlElement root = doc.DocumentElement;
            // A document of another kind returns null instead of throwing, so a caller can probe
            // several XML files in turn.
            if (root == null || root.Name != "FlightplanConfiguration")
                return null;

            FlightplanConfiguration config = new FlightplanConfiguration
            {
                ConfigType = (FlightplanConfigurationFileType)System.Enum.Parse(typeof(FlightplanConfigurationFileType), attribute(root, "type", "OCI"), true),
                ICAO = attribute(root, "icao", ""),
                Airline = attribute(root, "airline", ""),
                ATC_Airline = attribute(root, "atcAirline", ""),
                URL_Airline_Logo = attribute(root, "logo", ""),
                IsALRAZOOnly = bool.Parse(attribute(root, "alrazoOnly", "false"))
            };
            // The season is expected as two words, name then year. The year is parsed from the
            // second word up to any hyphen, so a split-year season keeps its first year. Any other
            // word count leaves the default Season, and a non-numeric year throws.
            string[] season = attribute(root, "season", "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (season.Length == 2)
                config.Season = new Season(int.Parse(season[1].Split('-')[0]), season[0]);

            // GetElementsByTagName finds AircraftSet elements at any depth below the root, not
            // only direct children.
            foreach (XmlElement setNode in root.GetElementsByTagName("AircraftSet"))
            {
                AircraftSet set = new AircraftSet
                {
                    FlightplanConfiguration = config,
                    ForceReinstall = bool.Parse(attribute(setNode, "forceReinstall", "false")),
                    ForceReinstall_OnSeasonUpdate = bool.Parse(attribute(setNode, "forceReinstallOnSeasonUpdate", "false"))
                };
                // Only direct element children are examined, and elements with other names are
                // ignored.
                foreach (XmlElement node in setNode.ChildNodes.OfType<XmlElement>())
                {
                    switch (node.Name)
                    {
                        case "Fltsim":
                            set.Fltsims.Add(fltsimEntry(node));
                            break;
                        case "Seek":
                            set.Seeks.Add(fltsimEntry(node));
                            break;
                        case "Aircraft":
                            AircraftDataSet ads = new AircraftDataSet
                            {
                                AircraftSet = set,
                                Title = attribute(node, "title", ""),
                                URL = attribute(node, "url", null),
                                Filename = attribute(node, "filename", null),
                                Modelidentifyer = attribute(node, "model", ""),
                                Modelfolder = attribute(node, "modelFolder", ""),
                                Modelfilename = attribute(node, "modelFile", ""),
                                Fltsim_Filename = attribute(node, "fltsimFile", ""),
                                Fltsim_Title = attribute(node, "fltsimTitle", ""),
                                SwitchWords = attribute(node, "switchWords", ""),
                                Replacement_Title = attribute(node, "replacement", ""),
                                IsTemp = bool.Parse(attribute(node, "temp", "false")),
                                TargetInstallation = (TargetInstallation)System.Enum.Parse(typeof(TargetInstallation), attribute(node, "target", "Airline"), true)
                            };
                            // Texture elements are collected at any depth inside this Aircraft
                            // element, each trimmed of surrounding whitespace.
                            foreach (XmlElement texture in node.GetElementsByTagName("Texture"))
                                ads.OCI_TextureFiles.Add(texture.InnerText.Trim());
                            config.AircraftDataSets.Add(ads);
                            break;
                    }
                }
            }
            return config;
        }

        private static FltsimEntry fltsimEntry(XmlElement node)
        {
            // A Fltsim or Seek without a key attribute passes an empty name, which Enum.Parse
            // rejects with an exception.
            return new FltsimEntry((FltsimKey)System.Enum.Parse(typeof(FltsimKey), attribute(node, "key", ""), true), attribute(node, "value", ""));
        }

        private static string attribute(XmlElement node, string name, string defaultValue)
        {
            // An attribute that is present but empty returns empty, not the default; only an
            // absent attribute gets the default.
            return node.HasAttribute(name) ? node.GetAttribute(name) : defaultValue;
        }
    }
}
