using System.Collections.Generic;
using GaltaRa.Databases.Transport;

namespace GaltaRa.Databases.Combined
{
    /// <summary>
    /// An aircraft type together with the short identifyers of the models that depict it.
    /// </summary>
    public class CombinedDBEntry
    {
        public AircraftDBEntry AviationDBEntry { get; set; }
        public List<string> Model_ShortIDs { get; set; } = new List<string>();

        public AircraftTitle Title
        {
            get { return AviationDBEntry?.Title; }
        }
    }
}
