/*
 * Holds a texture's metadata, with Version defaulting to 2. Save overwrites the given file with it
 * as JSON, turning each escaped backslash into a forward slash.
 */
using System;
using System.Text.Json;
using System.IO;


namespace GaltaRa.Common.MSFS.Textures
{
    public class TextureJson
    {
        public int Version { get; set; } = 2;
        public long SourceFileDate { get; set; }
        public string[] Flags { get; set; }
        public bool HasTransp { get; set; }

        public void Save(string filename)
        {
            string json = JsonSerializer.Serialize(this);

            // Der serialisierte JSON-String enthält doppelte Backslashes. diese müssen entfernt werden
            json = json.Replace(@"\\", "/");

            File.WriteAllText(filename, json);
        }
    }

}
