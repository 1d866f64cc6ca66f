/*
 * Builds the scenery and SimObjects folder lists for one chosen simulator by reading its config
 * files. Read first takes the Area.N entries of scenery.cfg, then the Entry.N entries of
 * simobjects.cfg. For Prepar3D v4 to v6 it also loads add-ons.cfg from ProgramData, LocalAppData
 * and AppData. It then adds the folders of every Scenery and SimObjects component those add-ons
 * declare. Results go into the inherited sceneryDirectories and simobjectDirectories lists in that
 * order. The loaded AddonFile objects stay available through AddOns and ProgramDataAddon for later
 * edits.
 */
using GaltaRa.Common.Logger;
using GaltaRa.Common.Prepar3D.Addons;
using GaltaRa.Utilities.FlightSimulator;
using GaltaRa.Utilities.Systems;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GaltaRa.Common.Prepar3D.Config
{
    // GaltaRa.Common.Environment (a namespace) would hide System.Environment here
    using Environment = System.Environment;

    public class P3DConfig : FlightSimulator.Config.SimConfig
    {
        /// <summary>
        /// Holds each add-ons.cfg that loaded without throwing, in the order ProgramData,
        /// LocalAppData, AppData. It stays empty for FSX, FSX:SE and Prepar3D v1 to v3.
        /// </summary>
        private List<AddonFile> addonfiles = new List<AddonFile>();
        /// <summary>
        /// Set only when the ProgramData add-ons.cfg for v4, v5 or v6 loaded, and null otherwise.
        /// Edits to the shared add-on list go through this file.
        /// </summary>
        public AddonFile ProgramDataAddon { get; private set; }
        public List<AddOn> AddOns
        {
            get
            {
                // A new list is built on each read, joining the add-ons of every file in
                // addonfiles order. Adding to or removing from it changes neither the files nor
                // their collections.
                List<AddOn> l = new List<AddOn>();
                foreach (var a in addonfiles)
                {
                    l.AddRange(a.Addons);
                }

                return l;
            }
        }
        private FSType fstype;
        private string flightSimulator_Path;
        /// <summary>
        /// Both fields are set before Read runs because Read uses them to pick and resolve paths.
        /// </summary>
        public P3DConfig(FSType fstype, string fsPath)
        {
            this.fstype = fstype;
            this.flightSimulator_Path = fsPath;
            try
            {
                // Read runs inside the constructor, so an exception stops it partway. The caught
                // error is only logged, and the object keeps whatever directories were added up to
                // that point.
                Read();
            }
            catch (Exception e)
            {
                CommonLogger.logStackTrace("Unable to load config files");
                CommonLogger.logStackTrace(e.Message);
                CommonLogger.logStackTrace(e.StackTrace);
            }
        }

        protected override void Read()
        {
            // Every path hangs off the PROGRAMDATA environment variable. If it is unset,
            // GetEnvironmentVariable returns null and Path.Combine throws ArgumentNullException
            // before any file is read.
            string sceneryCFGPath1 = Path.Combine(Environment.GetEnvironmentVariable("PROGRAMDATA"), "Lockheed Martin\\Prepar3D\\scenery.cfg");
            string simObjectCFGPath1 = Path.Combine(Environment.GetEnvironmentVariable("PROGRAMDATA"), "Lockheed Martin\\Prepar3D\\simobjects.cfg");
            string sceneryCFGPath2 = Path.Combine(Environment.GetEnvironmentVariable("PROGRAMDATA"), "Lockheed Martin\\Prepar3D v2\\scenery.cfg");
            string simObjectCFGPath2 = Path.Combine(Environment.GetEnvironmentVariable("PROGRAMDATA"), "Lockheed Martin\\Prepar3D v2\\simobjects.cfg");
            string sceneryCFGPath3 = Path.Combine(Environment.GetEnvironmentVariable("PROGRAMDATA"), "Lockheed Martin\\Prepar3D v3\\scenery.cfg");
            string simObjectCFGPath3 = Path.Combine(Environment.GetEnvironmentVariable("PROGRAMDATA"), "Lockheed Martin\\Prepar3D v3\\simobjects.cfg");
            string addons4 = Path.Combine(Environment.GetEnvironmentVariable("PROGRAMDATA"), "Lockheed Martin\\Prepar3D v4\\add-ons.cfg");
            string sceneryCFGPath4 = Path.Combine(Environment.GetEnvironmentVariable("PROGRAMDATA"), "Lockheed Martin\\Prepar3D v4\\scenery.cfg");
            string simObjectCFGPath4 = Path.Combine(Environment.GetEnvironmentVariable("PROGRAMDATA"), "Lockheed Martin\\Prepar3D v4\\simobjects.cfg");
            string addon5 = Path.Combine(Environment.GetEnvironmentVariable("PROGRAMDATA"), "Lockheed Martin\\Prepar3D v5\\add-ons.cfg");
            string sceneryCFGPath5 = Path.Combine(Environment.GetEnvironmentVariable("PROGRAMDATA"), "Lockheed Martin\\Prepar3D v5\\scenery.cfg");
            string simObjectCFGPath5 = Path.Combine(Environment.GetEnvironmentVariable("PROGRAMDATA"), "Lockheed Martin\\Prepar3D v5\\simobjects.cfg");
            string addon6 = Path.Combine(Environment.GetEnvironmentVariable("PROGRAMDATA"), "Lockheed Martin\\Prepar3D v6\\add-ons.cfg");
            string sceneryCFGPath6 = Path.Combine(Environment.GetEnvironmentVariable("PROGRAMDATA"), "Lockheed Martin\\Prepar3D v6\\scenery.cfg");
            string simObjectCFGPath6 = Path.Combine(Environment.GetEnvironmentVariable("PROGRAMDATA"), "Lockheed Martin\\Prepar3D v6\\simobjects.cfg");
            string sceneryCFGPathFSX = Path.Combine(Environment.GetEnvironmentVariable("PROGRAMDATA"), "Microsoft\\FSX\\scenery.cfg");
            string sceneryCFGPathFSXSE = Path.Combine(Environment.GetEnvironmentVariable("PROGRAMDATA"), "Microsoft\\FSX-SE\\scenery.cfg");

            // Only the files for the chosen simulator are created here, and neither is read until
            // Open is called.
            INI sceneryFile = null;
            INI simObjectsFile = null;
            // An FSType other than these eight leaves sceneryFile null. Open below then throws, and
            // the constructor logs it.
            switch (fstype)
            {

                case FSType.P3Dv6:
                    sceneryFile = new INI(sceneryCFGPath6);
                    simObjectsFile = new INI(simObjectCFGPath6);
                    break;
                case FSType.P3Dv5:
                    sceneryFile = new INI(sceneryCFGPath5);
                    simObjectsFile = new INI(simObjectCFGPath5);
                    break;
                case FSType.P3Dv4:
                    sceneryFile = new INI(sceneryCFGPath4);
                    simObjectsFile = new INI(simObjectCFGPath4);
                    break;
                case FSType.P3Dv3:
                    sceneryFile = new INI(sceneryCFGPath3);
                    simObjectsFile = new INI(simObjectCFGPath3);
                    break;
                case FSType.P3Dv2:
                    sceneryFile = new INI(sceneryCFGPath2);
                    simObjectsFile = new INI(simObjectCFGPath2);
                    break;
                case FSType.P3Dv1:
                    sceneryFile = new INI(sceneryCFGPath1);
                    simObjectsFile = new INI(simObjectCFGPath1);
                    break;
                case FSType.FSX:
                    sceneryFile = new INI(sceneryCFGPathFSX);
                    break;
                case FSType.FSXSE:
                    sceneryFile = new INI(sceneryCFGPathFSXSE);
                    break;
            }
            

            sceneryFile.Open();
            var sections = sceneryFile.GetSectionsMatching("Area.\\d+");
            foreach (string s in sections)
            {
                // Entries set Active=FALSE are left out.
                if ((sceneryFile[s, "Active"] + "").Trim().ToLower() == "false") { continue; }
                // A non-empty Remote value replaces Local. An error reading Remote is ignored, so
                // Local is kept.
                string rec = sceneryFile[s, "Local"].ToString();
                try
                {
                    string remote = sceneryFile[s, "Remote"].ToString();
                    if (remote != null && remote != "")
                    {
                        rec = remote;
                    }
                }
                catch { }
                // A path without a drive part is taken as relative to the simulator folder. For
                // example, "Scenery\World" with fsPath "C:\P3D" becomes "C:\P3D\Scenery\World".
                if (!rec.Contains(":\\"))
                {
                    rec = flightSimulator_Path + "\\" + rec;
                }
                // Each scenery path is passed through SceneryDirectory.GetPath before it is
                // stored, the same as add-on scenery components below.
                rec = FlightSimulator.SceneryBGL.SceneryDirectory.GetPath(rec);
                sceneryDirectories.Add(rec);
            }
            // FSX and FSX:SE keep neither a simobjects.cfg nor an add-ons.cfg.
            if (simObjectsFile == null) { return; }

            simObjectsFile.Open();
            sections = simObjectsFile.GetSectionsMatching("Entry.\\d+");
            foreach (string s in sections)
            {
                // This is the same Active filter as for scenery. Concatenating with "" turns a
                // null value into "", so an entry without an Active value is kept.
                if ((simObjectsFile[s, "Active"] + "").Trim().ToLower() == "false") { continue; }
                string rec = simObjectsFile[s, "Path"].ToString();
                // Unlike scenery entries, SimObjects paths are stored without
                // SceneryDirectory.GetPath and no Remote value is consulted.
                if (rec.Contains(":\\"))
                {
                    simobjectDirectories.Add(rec);
                }
                else
                {
                    simobjectDirectories.Add(flightSimulator_Path + "\\" + rec);
                }
            }


            // The v4, v5 and v6 branches differ only in the version folder. Each of the three
            // locations has its own try, so a missing or unreadable file skips just that location
            // and loading continues.
            if (fstype == FSType.P3Dv4)
            {
                try
                {
                    // The property is assigned only after the AddonFile constructor returns. If
                    // loading throws, ProgramDataAddon keeps its previous value.
                    ProgramDataAddon = new AddonFile(addons4);
                    addonfiles.Add(ProgramDataAddon);
                }
                catch { }

                try
                {

                    // LocalAppData is the per-user, non-roaming profile folder.
                    addonfiles.Add
                    (
                    new AddonFile
                    (
                        Path.Combine
                        (
                            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                            "Lockheed Martin\\Prepar3D v4\\add-ons.cfg"
                        )
                    )
                    );
                }
                catch { }
                try
                {
                    // ApplicationData is the per-user roaming profile folder.
                    addonfiles.Add
                    (
                    new AddonFile
                    (
                        Path.Combine
                        (
                            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                            "Lockheed Martin\\Prepar3D v4\\add-ons.cfg"
                        )
                    )
                    );
                }
                catch { }
            }
            else if (fstype == FSType.P3Dv5)
            {
                try
                {
                    ProgramDataAddon = new AddonFile(addon5);
                    addonfiles.Add(ProgramDataAddon);
                }
                catch { }

                try
                {

                    addonfiles.Add
                    (
                    new AddonFile
                    (
                        Path.Combine
                        (
                            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                            "Lockheed Martin\\Prepar3D v5\\add-ons.cfg"
                        )
                    )
                    );
                }
                catch { }
                try
                {
                    addonfiles.Add
                    (
                    new AddonFile
                    (
                        Path.Combine
                        (
                            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                            "Lockheed Martin\\Prepar3D v5\\add-ons.cfg"
                        )
                    )
                    );
                }
                catch { }
            }

            else if (fstype == FSType.P3Dv6)
            {
                try
                {
                    ProgramDataAddon = new AddonFile(addon6);
                    addonfiles.Add(ProgramDataAddon);
                }
                catch { }

                try
                {

                    addonfiles.Add
                    (
                    new AddonFile
                    (
                        Path.Combine
                        (
                            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                            "Lockheed Martin\\Prepar3D v6\\add-ons.cfg"
                        )
                    )
                    );
                }
                catch { }
                try
                {
                    addonfiles.Add
                    (
                    new AddonFile
                    (
                        Path.Combine
                        (
                            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                            "Lockheed Martin\\Prepar3D v6\\add-ons.cfg"
                        )
                    )
                    );
                }
                catch { }
            }

            // Every loaded add-on, faulty placeholders included, is walked here. The try around
            // each add-on means a failure drops only the rest of that add-on's components.
            foreach (var addonfile in addonfiles)
            {
                foreach (var addon in addonfile.Addons)
                {
                    try
                    {
                        // ToList takes a snapshot of the filtered components before the loop adds
                        // directories.
                        foreach (var component in addon.Components.Where(n => n.Category == Addons.Category.Scenery).ToList())
                        {
                            string newCompPath = component.Path;
                            newCompPath = FlightSimulator.SceneryBGL.SceneryDirectory.GetPath(newCompPath);
                            // A path that exists as a directory is stored as is. A path starting
                            // with "." is resolved against the add-on's own folder. Any other path
                            // is dropped.
                            if (Directory.Exists(newCompPath))
                            {
                                sceneryDirectories.Add(newCompPath);
                            }
                            else if (newCompPath.StartsWith(".") || newCompPath.StartsWith(".."))
                            {
                                sceneryDirectories.Add(Path.GetFullPath(Path.Combine(addon.Path, newCompPath)));
                            }
                        }
                        // SimObjects components are not passed through SceneryDirectory.GetPath,
                        // unlike scenery components.
                        foreach (var component in addon.Components.Where(n => n.Category == Addons.Category.SimObjects).ToList())
                        {
                            string newCompPath = component.Path;
                            if (Directory.Exists(newCompPath))
                            {
                                simobjectDirectories.Add(newCompPath);
                            }
                            else if (newCompPath.StartsWith(".") || newCompPath.StartsWith(".."))
                            {
                                // For example, addon.Path "D:\Addons\X" and component "..\Shared"
                                // combine to "D:\Addons\X\..\Shared", which GetFullPath turns into
                                // "D:\Addons\Shared".
                                simobjectDirectories.Add(Path.GetFullPath(Path.Combine(addon.Path, newCompPath)));
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }
    }
}
