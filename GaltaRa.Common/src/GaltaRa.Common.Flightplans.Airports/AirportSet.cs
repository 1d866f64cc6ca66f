// Airport set XML: <AirportSet ID="EDDF"><AirportDataSet FS="P3Dv5" Name="default" Version="1.0"><AIGTC_AirportXML SourceURL="..." SourcePath="..."/><File>scenery\EDDF_AFD.bgl</File>...</AirportDataSet>...</AirportSet>
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GaltaRa.Utilities.FlightSimulator;

namespace GaltaRa.Common.Flightplans.Airports
{
    /// <summary>
    /// The installable versions of one airport, one data set per simulator and variant.
    /// </summary>
    public class AirportSet
    {
        public string AirportID { get; private set; }

        private readonly List<AirportDataSet> dataSets = new List<AirportDataSet>();

        /// <summary>
        /// Reads an airport set from a file path or URL.
        /// </summary>
        public static AirportSet ReadFile(string url)
        {
            XElement root = XDocument.Load(url).Root;
            AirportSet set = new AirportSet() { AirportID = (string)root.Attribute("ID") };
            foreach (XElement xds in root.Elements("AirportDataSet"))
            {
                XElement aigtc = xds.Element("AIGTC_AirportXML");
                set.dataSets.Add(new AirportDataSet()
                {
                    AirportSet = set,
                    TargetFS = FSTypeExtension.Parse((string)xds.Attribute("FS")),
                    Name = (string)xds.Attribute("Name") ?? "default",
                    Version = (string)xds.Attribute("Version") ?? "",
                    AIGTC_AirportXML_SourceURL = (string)aigtc?.Attribute("SourceURL") ?? "",
                    AIGTC_AirportXML_SourcePath = (string)aigtc?.Attribute("SourcePath") ?? "",
                    AFD_NeededFiles = xds.Elements("File").Select(n => n.Value.Trim()).ToList()
                });
            }
            return set;
        }

        /// <summary>
        /// The data set of the named variant for the simulator, or null.
        /// </summary>
        public AirportDataSet GetAirportDataSetForFS(FSType fsType, string name)
        {
            return dataSets.FirstOrDefault(n => n.TargetFS == fsType && n.Name == name);
        }
    }
}
