/*
 * Builds named presets from an XML file, resolving each listed airline to an online OCI
 * flightplan. If the file does not exist, Presets stays empty.
 */
using GaltaRa.AIManager.Classes.OnlineFlightplans;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace GaltaRa.AIManager.Classes.OCI.Flightplans
{
    class OCI_PresetDB
    {
        public List<OCI_Preset> Presets { get; } = new List<OCI_Preset>();

        public OCI_PresetDB(List<OnlineFlightplan> onlineFlightplans)
        {
            if (!System.IO.File.Exists(Properties.Resources.AIGAIM_OCI_ADDON_PRESET_DATABASE))
            {
                return;
            }
            XmlDocument xml = new XmlDocument();
            xml.Load(Properties.Resources.AIGAIM_OCI_ADDON_PRESET_DATABASE);
            foreach (XmlNode presetNode in xml.GetElementsByTagName("Preset"))
            {
                OCI_Preset preset = new OCI_Preset(presetNode.Attributes["name"].Value);
                foreach (XmlNode child in presetNode.ChildNodes)
                {
                    if (child.Name == "Airline")
                    {
                        // Names are compared in lower case with spaces removed, so Example Air
                        // matches EXAMPLEAIR. Only the first matching OCI flightplan is added.
                        string airlinename = child.Attributes["name"].Value.ToLower().Replace(" ", "");
                        try
                        {
                            preset.Flightplans.Add(onlineFlightplans
                                .Where(n => (n.OCI && n.Airline.ToLower().Replace(" ", "") == airlinename))
                                .First());
                        }
                        catch
                        {
                            // A name with no match is logged to the console and skipped. The
                            // preset is still added, possibly empty.
                            Console.WriteLine("Unable to find preset airline online for: " + airlinename);
                        }
                    }
                }
                Presets.Add(preset);
            }
        }
    }
}
