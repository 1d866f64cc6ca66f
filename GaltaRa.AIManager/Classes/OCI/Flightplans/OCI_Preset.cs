/*
 * Named group of online flightplans. The name is fixed at construction, and OCI_PresetDB fills the
 * list.
 */
using GaltaRa.AIManager.Classes.OnlineFlightplans;
using System.Collections.Generic;

namespace GaltaRa.AIManager.Classes.OCI.Flightplans
{
    public class OCI_Preset
    {
        public List<OnlineFlightplan> Flightplans { get; private set; } = new List<OnlineFlightplan>();
        public string Name { get; private set; }

        public OCI_Preset(string name)
        {
            Name = name;
        }
    }
}
