/*
 * Holds an airport id and URL. ReadFile loads the AirportSet from that URL, and AirportSet stays
 * null until ReadFile is called.
 */
using GaltaRa.Common.Flightplans.Airports;

namespace GaltaRa.AIManager.Classes.OCI.Airports
{
    public class InstallableAirport
    {
        public string ID { get; private set; }
        public string URL { get; private set; }
        public AirportSet AirportSet { get; private set; }

        public InstallableAirport(string id, string url)
        {
            ID = id;
            URL = url;
        }

        public void ReadFile()
        {
            AirportSet = AirportSet.ReadFile(URL);
        }
    }
}
