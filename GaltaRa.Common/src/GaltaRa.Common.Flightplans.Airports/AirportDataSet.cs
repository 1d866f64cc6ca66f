using System.Collections.Generic;
using GaltaRa.Utilities.FlightSimulator;

namespace GaltaRa.Common.Flightplans.Airports
{
    /// <summary>
    /// One installable version of an airport for one simulator: its scenery files and its AIGTC
    /// airport XML.
    /// </summary>
    public class AirportDataSet
    {
        public AirportSet AirportSet { get; internal set; }
        public FSType TargetFS { get; internal set; }
        public string Name { get; internal set; }
        public string Version { get; internal set; }
        public string AIGTC_AirportXML_SourceURL { get; internal set; }
        public string AIGTC_AirportXML_SourcePath { get; internal set; }
        public List<string> AFD_NeededFiles { get; internal set; }
    }
}
