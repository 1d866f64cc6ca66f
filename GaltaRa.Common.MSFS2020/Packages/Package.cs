/*
 * Loads and rewrites the manifest.json and layout.json of an MSFS package folder with
 * System.Text.Json. The location constructor resolves the folder and calls Open, which reads the
 * manifest and then the layout. Update rebuilds the layout's file list from disk and saves both
 * files back, so Location, Manifest and Content must already be set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using GaltaRa.Utilities.Systems;

namespace GaltaRa.Common.MSFS2020.Packages
{
	/// <summary>
	/// Object for the MSFS package format. 
	/// </summary>
	public class Package
	{
		public string Location { get; private set; }
		public PackageManifest Manifest { get; internal set; }
		public PackageContent Content { get; internal set;}

		public Package(string location)
		{
			Location = Folder.GetRealPath(location);
			Open();
		}
		/// <summary>
		/// Leaves Location, Manifest and Content null; Open and Update need them to be set first.
		/// </summary>
		public Package()
		{
		}

		public void Open()
		{
			read_Manifest();
			read_Content();
		}


		private void read_Manifest()
		{
			string filename = Path.Combine(Location, "manifest.json");
			string fileContent = File.ReadAllText(filename);
			Manifest = JsonSerializer.Deserialize<PackageManifest>(fileContent);
		}
		private void read_Content()
		{
			string filename = Path.Combine(Location, "layout.json");
			string fileContent = File.ReadAllText(filename);
			Content = JsonSerializer.Deserialize<PackageContent>(fileContent);
		}

		public void Update()
		{
			// Update layout
			List<PackageContentEntry> packageEntries = new List<PackageContentEntry>();
			var path = Location;
			// Guarantees a trailing separator so the prefix removed below also drops it.
			if(!path.EndsWith(Path.DirectorySeparatorChar)) { path += Path.DirectorySeparatorChar; }
			foreach(var file in Directory.EnumerateFiles(Location, "*", SearchOption.AllDirectories))
			{
				if(file.ToLower().EndsWith(".pln") || file.ToLower().EndsWith(".alrazo")) { continue; }
				// Strips the root and its separator: with Location C:\P\A, the file
				// C:\P\A\scenery\x.bgl becomes scenery\x.bgl.
				var relpath = file.Remove(0, path.Length);
				// layout.json and manifest.json are rewritten below, so they are not listed.
				if(relpath.ToLower() == "layout.json" || relpath.ToLower() == "manifest.json") { continue; }
				// Each entry holds the relative path, the byte length and the creation time as a
				// Windows file time.
				var ent = new PackageContentEntry()
				{
					path = relpath,
					size = (int)(new FileInfo(file)).Length,
					date = (new FileInfo(file)).CreationTime.ToFileTime(),
				};
				packageEntries.Add(ent);
			}
			Content.content = packageEntries.ToArray();
			// layout.json is written before the total is summed, so the total counts the new
			// layout and the old manifest, and, unlike the layout, it also counts .pln and .alrazo
			// files.
			Content.Save(path);
			// Update Manifest
			Manifest.total_package_size = new DirectoryInfo(Location)
				.EnumerateFiles("*", SearchOption.AllDirectories)
				.Sum(fi => fi.Length)
				.ToString();

			Manifest.Save(path);
		}
	}

	/// <summary>
	/// Property names stay lowercase to match the JSON keys, because the serializer matches names
	/// exactly by default.
	/// </summary>
	public class PackageManifest
	{
		public string content_type { get; set; }
		public string title { get; set; }
		public string manufacturer { get; set; }
		public string creator { get; set; }
		public string package_version { get; set; }
		public string minimum_game_version { get; set; }
		public string total_package_size { get; set; }
		public void Save(string directory)
		{
			string manifestContent = JsonSerializer.Serialize(this);
			File.WriteAllText(Path.Combine(directory, "manifest.json"), manifestContent);
		}
		/// <summary>
		/// Defaults to an empty array so it is not null when the file has no dependencies key.
		/// </summary>
		public Dependencies[] dependencies { get; set; } = new Dependencies[0];
		public Dictionary<string,ReleaseNotes> release_notes { get; set; } = new Dictionary<string, ReleaseNotes>();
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
			// Serialize writes each backslash as an escaped pair, so the replace turns
			// scenery\\x.bgl in the JSON into scenery/x.bgl.
			var json = JsonSerializer.Serialize(this);
			// Clean up the path separators
			json = json.Replace("\\\\", "/");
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
