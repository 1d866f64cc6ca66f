/*
 * Builds a simulator configuration from MSFS package folders. The constructor stores the package
 * root and calls Read. Read scans the Community folder and at most one Official folder, loads each
 * package it finds, and adds the folders that hold scenery BGL files and SimObject configs to the
 * base class's directory lists. ignorePackage later removes one loaded package's directories from
 * those same lists, so it only has an effect after Read has run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GaltaRa.Common.FlightSimulator.Config;
using GaltaRa.Common.Logger;
using GaltaRa.Common.MSFS2020.Packages;

namespace GaltaRa.Common.MSFS2020.Config
{
	public class MSFSConfig : SimConfig
	{
		public IReadOnlyList<Package> MSFS_Packages { get { return msfspackages.AsReadOnly(); } }
		private List<Package> msfspackages = new List<Package>();

		private string packageLocation;

		public MSFSConfig(string packageLocation)
		{
			// Must be assigned before Read, which builds every path from it.
			this.packageLocation = packageLocation;
			Read();
		}

		public void ignorePackage(Package package)
		{
			var dir = package.Location.ToLower();
			// The trailing separator makes the prefix match whole folder names: for Location
			// C:\Pkgs\A the prefix is c:\pkgs\a\, so c:\pkgs\a\scenery matches but c:\pkgs\ab does
			// not; both sides are compared in lowercase.
			var prefix = dir.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			List<string> simReferences = SimObjectDirectories.Where(n => n.ToLower() == dir || n.ToLower().StartsWith(prefix)).ToList();
			List<string> sceRefs = SceneryDirectories.Where(n => n.ToLower() == dir || n.ToLower().StartsWith(prefix)).ToList();

			// Matches are copied with ToList first so that removing them does not alter a sequence
			// still being enumerated.
			foreach(var simref in simReferences)
			{
				simobjectDirectories.Remove(simref);
			}
			foreach(var sceneref in sceRefs)
			{
				sceneryDirectories.Remove(sceneref);
			}
		}

		protected override void Read()
		{
			CommonLogger.log("Check Packages");
			List<string> simPackageDirectories = new List<string>() { Path.Combine(packageLocation, "Community") };
			// OneStore is checked first; Steam is added only when no OneStore folder exists, so at
			// most one Official folder is scanned.
			if(System.IO.Directory.Exists(Path.Combine(packageLocation, "Official", "OneStore")))
			{
				simPackageDirectories.Add(Path.Combine(packageLocation, "Official", "OneStore"));
			}else if(System.IO.Directory.Exists(Path.Combine(packageLocation, "Official", "Steam")))
			{
				simPackageDirectories.Add(Path.Combine(packageLocation, "Official", "Steam"));

			}
			foreach(var dir in simPackageDirectories)
			{
				// The Community folder must exist, because EnumerateDirectories throws when it
				// does not and this loop is outside the try.
				foreach(var subdir in System.IO.Directory.EnumerateDirectories(dir))
				{
					if(System.IO.File.Exists(Path.Combine(subdir, "layout.json")) &&
						System.IO.File.Exists(Path.Combine(subdir, "manifest.json")))
					{
						CommonLogger.logStackTrace("\t" + subdir);
						// A package that fails to load is logged and skipped, but it may already be
						// in msfspackages with some of its directories added.
						try
						{
							Package pack = new Package(subdir);
							msfspackages.Add(pack);
							foreach (PackageContentEntry entry in pack.Content.content)
							{
								FileInfo fi = new FileInfo(Path.Combine(pack.Location, entry.path));
								if(fi.Extension.ToLower() == ".bgl")
								{
									// Add scenery BGL
									if(!this.sceneryDirectories.Contains(fi.DirectoryName))
									{
										this.sceneryDirectories.Add(fi.DirectoryName);
									}
								}else if(fi.Name.ToLower() == "aircraft.cfg")
								{
									// Add Aircraft 
									if(!simobjectDirectories.Contains(System.IO.Directory.GetParent(fi.DirectoryName).FullName))
									{
										simobjectDirectories.Add(System.IO.Directory.GetParent(fi.DirectoryName).FullName);
									}
								}else if(fi.Name.ToLower() == "sim.cfg")
								{
									if(!simobjectDirectories.Contains(System.IO.Directory.GetParent(fi.DirectoryName).FullName))
									{
										simobjectDirectories.Add(System.IO.Directory.GetParent(fi.DirectoryName).FullName);
									}
								}
							}
							CommonLogger.logStackTrace("\t" + pack.Manifest.title);
						}
						catch(Exception e)
						{
							CommonLogger.logStackTrace("\tUnable to load package: " + e.Message);
						}
					}
				}
			}
		}
	}
}
