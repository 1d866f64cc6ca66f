/*
 * Loads a simulator package folder's manifest.json and layout.json into typed objects, and can
 * rebuild both and write them back. The path-taking constructor resolves the folder and calls
 * Open, which deserializes the manifest and then the layout. Update needs both loaded: it replaces
 * the layout's entry list from the files on disk, saves layout.json, recomputes the manifest's
 * total size and saves manifest.json. PackageContent.Save turns backslashes into forward slashes,
 * while PackageManifest.Save writes its JSON unchanged.
 */
using GaltaRa.Utilities.Systems;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace GaltaRa.Common.MSFS.Packages
{
    public class Package
    {
        public string Location { get; private set; } = null;
        public PackageManifest Manifest { get; internal set; } = null;
        public PackageContent Content { get; internal set; } = null;


        /// <summary>
        /// load the package details
        /// </summary>
        public Package(string location)
        {
            this.Location = Folder.GetRealPath(location);
            Open();
        }

        public Package() : base()
        {
        }

        public void Open()
        {
            read_Manifest();
            read_Content();
        }

        private void read_Manifest()
        {
            // System.Text.Json matches keys to property names case-sensitively by default, so the
            // manifest properties carry the file's own lowercase key names.
            Manifest = JsonSerializer.Deserialize<PackageManifest>(File.ReadAllText(Path.Combine(Location, "manifest.json")));
        }

        private void read_Content()
        {
            Content = JsonSerializer.Deserialize<PackageContent>(File.ReadAllText(Path.Combine(Location, "layout.json")));
        }

        public void Update()
        {
            var content = new List<PackageContentEntry>();
            var path = Location;
            // The trailing separator makes the prefix length cover it, so stored entries are
            // relative, without a leading slash.
            if (!path.EndsWith(Path.DirectorySeparatorChar))
            { path += Path.DirectorySeparatorChar; }
            foreach (var file in Directory.EnumerateFiles(Location, "*", SearchOption.AllDirectories))
            {
                // Files ending in .pln or .alrazo, in any case, are kept out of the file list.
                if (!file.ToLower().EndsWith(".pln") && !file.ToLower().EndsWith(".alrazo"))
                {
                    // Strips the folder prefix: with Location C:\P\abc, C:\P\abc\scenery\x.bgl
                    // becomes scenery\x.bgl, which Save later writes as scenery/x.bgl.
                    var filepath = file.Remove(0, path.Length);
                    // layout.json and manifest.json are rewritten below, so they are not listed.
                    if (filepath.ToLower() == "layout.json" || filepath.ToLower() == "manifest.json")
                    { continue; }
                    // date holds the creation time as a Windows file time, counted in
                    // 100-nanosecond intervals since 1601 UTC.
                    var entry = new PackageContentEntry()
                    {
                        path = filepath,
                        size = (int)new FileInfo(file).Length,
                        date = new FileInfo(file).CreationTime.ToFileTime()
                    };
                    content.Add(entry);
                }
            }
            // Replaces the whole list, so entries loaded from the old layout.json are dropped;
            // Content must be non-null, which Open ensures.
            Content.content = content.ToArray();
            Content.Save(path);
            // The total counts every file, including the .pln and .alrazo files left out of the
            // list, and is stored as a decimal string.
            Manifest.total_package_size = new DirectoryInfo(Location).EnumerateFiles("*", SearchOption.AllDirectories).Sum(fi => fi.Length).ToString();
            // The size is summed after layout.json is rewritten but before this write, so it
            // counts the new layout file and the previous manifest file.
            Manifest.Save(path);
        }
    }

    public class PackageManifest
    {
        public string content_type { get; set; }
        public string title { get; set; }
        public string manufacturer { get; set; }
        public string creator { get; set; }
        public string package_version { get; set; }
        public string minimum_game_version { get; set; }
        public string total_package_size { get; set; }
        /// <summary>
        /// These defaults stay when the JSON omits the keys, so such a manifest serializes them as
        /// [] and {} rather than null.
        /// </summary>
        public Dependencies[] dependencies { get; set; } = new Dependencies[0];
        public Dictionary<string, ReleaseNotes> release_notes { get; set; } =
                    new Dictionary<string, ReleaseNotes>();

        public void Save(string directory)
        {
            if (File.Exists(Path.Combine(directory, "manifest.json")))
            {
                File.Delete(Path.Combine(directory, "manifest.json"));
            }
            // Unlike PackageContent.Save, backslashes here are left escaped as the serializer
            // wrote them.
            using (var output = new StreamWriter(Path.Combine(directory, "manifest.json")))
            {
                output.Write(JsonSerializer.Serialize(this));
            }
        }
    }

    public class ReleaseNotes
    {
        public string LastUpdate { get; set; }
        public string OlderHistory { get; set; }
    }

    public class Dependencies
    {
        public string name { get; set; }
        public string package_version { get; set; }
    }

    public class PackageContent
    {
        public PackageContentEntry[] content { get; set; }
        public void Save(string directory)
        {
            string json = JsonSerializer.Serialize(this);

            // Der serialisierte JSON-String enthält doppelte Backslashes. diese müssen entfernt werden
            json = json.Replace(@"\\", "/");

            // WriteAllText overwrites an existing layout.json, so no delete step is needed here,
            // unlike in PackageManifest.Save.
            File.WriteAllText(Path.Combine(directory, "layout.json"), json);
        }
    }

    public class PackageContentEntry
    {
        public string path { get; set; }
        public int size { get; set; }
        public long date { get; set; }
    }
}
