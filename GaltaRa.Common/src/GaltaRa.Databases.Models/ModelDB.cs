// Models.json: a JSON array of ModelDBEntry objects with the property names of ModelDBEntry; enums (FSType, Action) are written by name.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GaltaRa.Databases.Models
{
    public class ModelDB
    {
        public List<ModelDBEntry> Models { get; }

        public ModelDB(string file)
        {
            JsonSerializerOptions options = new JsonSerializerOptions() { ReadCommentHandling = JsonCommentHandling.Skip };
            options.Converters.Add(new JsonStringEnumConverter());
            Models = JsonSerializer.Deserialize<List<ModelDBEntry>>(File.ReadAllText(file), options) ?? new List<ModelDBEntry>();
        }

        /// <summary>
        /// The model with this identifyer, or null.
        /// </summary>
        public ModelDBEntry getModelByIdentifyer(string identifyer)
        {
            return Models.FirstOrDefault(n => n.Identifyer == identifyer);
        }
    }
}
