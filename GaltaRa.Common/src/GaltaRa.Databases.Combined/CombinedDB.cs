// Aircraft.json: a JSON array of {"AviationDBEntry": {"Title": {"Code", "Name"}, "Parking"}, "Model_ShortIDs": [...]}; the models come from Models.json (see ModelDB).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using GaltaRa.Databases.Models;
using GaltaRa.Utilities.FlightSimulator;

namespace GaltaRa.Databases.Combined
{
    /// <summary>
    /// The models joined with the aircraft types they depict.
    /// </summary>
    public class CombinedDB
    {
        public ModelDB ModelDB { get; }

        private readonly List<CombinedDBEntry> entries;

        public CombinedDB() : this(Path.Combine(AppContext.BaseDirectory, "Resources", "AIM", "Models.json"), Path.Combine(AppContext.BaseDirectory, "Resources", "AIM", "Aircraft.json"))
        {
        }

        public CombinedDB(string modelFile, string aircraftFile)
        {
            ModelDB = new ModelDB(modelFile);
            entries = JsonSerializer.Deserialize<List<CombinedDBEntry>>(File.ReadAllText(aircraftFile), new JsonSerializerOptions() { ReadCommentHandling = JsonCommentHandling.Skip }) ?? new List<CombinedDBEntry>();
        }

        public ModelDBEntry getModelByIdentifyer(string identifyer)
        {
            return ModelDB.getModelByIdentifyer(identifyer);
        }

        /// <summary>
        /// The version of a model (by short identifyer) made for the simulator, or null; with
        /// onlyFreeware a payware version does not count.
        /// </summary>
        public ModelDBEntry getModelByFSVersion(string short_Identifyer, FSType fsType, bool onlyFreeware)
        {
            return ModelDB.Models.FirstOrDefault(n => n.Short_Identifyer == short_Identifyer && n.FSType.Contains(fsType) && (n.Freeware || !onlyFreeware));
        }

        /// <summary>
        /// The aircraft type a model depicts, or null.
        /// </summary>
        public CombinedDBEntry getEntryByIdentifyer(string identifyer)
        {
            ModelDBEntry model = getModelByIdentifyer(identifyer);
            if (model == null)
                return null;
            return entries.FirstOrDefault(n => n.Model_ShortIDs.Contains(model.Short_Identifyer));
        }

        /// <summary>
        /// The aircraft type named in an aircraft title, e.g. "FSPXAI Airbus A320-200 Lufthansa"
        /// gives "Airbus A320-200"; the longest type name found in the title wins (case ignored).
        /// Null when the title names no type.
        /// </summary>
        public CombinedDBEntry getEntry(string title)
        {
            return entries.Where(n => n.Title != null && title.IndexOf(n.Title.Name, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderByDescending(n => n.Title.Name.Length).FirstOrDefault();
        }
    }
}
