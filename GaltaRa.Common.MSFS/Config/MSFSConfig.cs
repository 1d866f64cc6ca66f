/*
 * Discovers installed simulator packages under a root folder and turns their layout listings into
 * scenery and SimObject search directories. The constructor stores the root and then runs Read.
 * Read scans Community plus one Official store folder, loads each package with Package, and adds
 * directories to the lists kept by the base config. ignorePackage then strips every directory
 * lying inside a given package, so it only has an effect after Read has filled the lists.
 */
using GaltaRa.Common.FlightSimulator.Config;
using GaltaRa.Common.Logger;
using GaltaRa.Common.MSFS.Packages;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace GaltaRa.Common.MSFS.Config
{
    public class MSFSConfig : SimConfig
    {
        public string PackageLocation { get; private set; }
        /// <summary>
        /// Filled by Read; a package stays here even if reading its layout entries fails partway,
        /// because it is added before the entry loop.
        /// </summary>
        private List<Package> msfspackages = new List<Package>();
        public IReadOnlyList<Package> MSFS_Packages { get { return msfspackages.AsReadOnly(); } }
        public MSFSConfig(string packageLocation) : base()
        {
            // Must be set before Read, which builds every search path from it.
            PackageLocation = packageLocation;
            Read();
        }

        ///<summary>
        /// Ignore all content from a package in the search and use the listed content from the package file
        ///</summary>
        public void ignorePackage(Package package)
        {
            // Matching is case-insensitive; the trailing separator keeps a sibling folder whose
            // name starts with this package's name.
            var dir = package.Location.ToLower();
            var prefix = dir.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // ToList fixes the matches before the removal loops, so the base lists are not changed
            // while being enumerated; e.g. location C:\P\abc matches C:\P\abc\scenery but not
            // C:\P\abcd\scenery.
            var simReferences = SimObjectDirectories.Where(n => n.ToLower() == dir || n.ToLower().StartsWith(prefix)).ToList();
            var sceRefs = SceneryDirectories.Where(n => n.ToLower() == dir || n.ToLower().StartsWith(prefix)).ToList();

            // Removal uses the stored string r, with its original case, so it hits the exact entry
            // that was matched case-insensitively above.
            foreach (var r in simReferences)
                simobjectDirectories.Remove(r);
            foreach (var r in sceRefs)
                sceneryDirectories.Remove(r);
        }

        protected override void Read()
        {
            CommonLogger.log("Check Packages");
            // When both Official stores exist, OneStore wins; Steam is checked only as the
            // fallback.
            var dirs = new List<string>() { Path.Combine(PackageLocation, "Community") };
            if (Directory.Exists(Path.Combine(PackageLocation, "Official", "OneStore")))
            { dirs.Add(Path.Combine(PackageLocation, "Official", "OneStore")); }
            else if (Directory.Exists(Path.Combine(PackageLocation, "Official", "Steam")))
            { dirs.Add(Path.Combine(PackageLocation, "Official", "Steam")); }


            foreach (var d in dirs)
            {
                foreach (var dir in Directory.EnumerateDirectories(d))
                {
                    // Folders missing either JSON file are skipped without being logged.
                    if (File.Exists(Path.Combine(dir, "layout.json"))
                        && File.Exists(Path.Combine(dir, "manifest.json")))
                    {
                        CommonLogger.logStackTrace("\t" + dir);
                        try
                        {
                            var pack = new Package(dir);
                            msfspackages.Add(pack);
                            foreach (var entry in pack.Content.content)
                            {
                                var fi = new FileInfo(Path.Combine(pack.Location, entry.path));
                                if (fi.Extension.ToLower() == ".bgl")
                                {
                                    // A .bgl entry adds its own folder; Contains compares
                                    // case-sensitively, so the same folder written in another case
                                    // is added again.
                                    if (!sceneryDirectories.Contains(fi.DirectoryName))
                                        sceneryDirectories.Add(fi.DirectoryName);
                                }
                                else if (fi.Name.ToLower() == "aircraft.cfg")
                                {
                                    // For aircraft.cfg the grandparent folder is added, e.g.
                                    // SimObjects\Airplanes\X\aircraft.cfg adds
                                    // SimObjects\Airplanes.
                                    if (!simobjectDirectories.Contains(Directory.GetParent(fi.DirectoryName).FullName))
                                        simobjectDirectories.Add(Directory.GetParent(fi.DirectoryName).FullName);
                                }
                                else if (fi.Name.ToLower() == "sim.cfg")
                                {
                                    if (!simobjectDirectories.Contains(Directory.GetParent(fi.DirectoryName).FullName))
                                        simobjectDirectories.Add(Directory.GetParent(fi.DirectoryName).FullName);
                                }
                            }
                            CommonLogger.logStackTrace("\t" + pack.Manifest.title);
                        }
                        catch (System.Exception e)
                        {
                            CommonLogger.logStackTrace("\tUnable to load package: " + e.Message);
                        }
                    }

                }
            }
        }
    }
}
