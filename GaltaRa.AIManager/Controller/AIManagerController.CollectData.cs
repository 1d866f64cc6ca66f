/*
 * Reads add-on data from disk for the AI manager and summarises it. Flightplan collection walks
 * the traffic directories and starts one BackgroundWorker per accepted traffic BGL. Each worker
 * either parses its file or builds plans from the directory's InstalledFlightplanDatabase, and
 * adds them to InstalledFlightplans_threadsafe. SimObject collection starts a worker per
 * SimObjects root and another per aircraft folder, turning each aircraft.cfg into an MSFS or ESP
 * SimObject with its model folders, AIR files and any oci.xml or oci.cfg data. The calling thread
 * waits on these workers by polling while pumping the WPF dispatcher, and OCI_GenerateStatusReport
 * reads the InstalledFlightplans and SimObjects lists to write a plain-text report.
 */
using GaltaRa.AIManager.Classes.InstalledFlightplans;
using GaltaRa.AIManager.Classes.Parser;
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.AIManager.Exceptions;
using GaltaRa.AIManager.Properties;
using GaltaRa.AIManager.View;
using GaltaRa.Common.FlightSimulator.Flightplans;
using GaltaRa.Common.FlightSimulator.Sounds.ATC.GVP;
using GaltaRa.Common.Flightplans.Database;
using GaltaRa.Common.Flightplans.Database.Enums;
using GaltaRa.Common.FlightSimulator.SimObjects;
using GaltaRa.Common.FlightSimulator.SimObjects.OCI;
using GaltaRa.Common.FlightSimulator.Sounds.ATC;
using GaltaRa.Common.Prepar3D.Addons;
using GaltaRa.Databases.Combined;
using GaltaRa.Utilities.FlightSimulator;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace GaltaRa.AIManager.Controller
{
    internal partial class AIManagerController
    {
        /// <summary>
        /// Writes a report of OCI flightplans and SimObjects to OCI_StatusReport.txt, a path
        /// relative to the process's current directory; StreamWriter opens it without appending, so
        /// each call replaces the previous report. Status bar controls are set directly and the
        /// dispatcher is pumped after each item so the bar repaints during the loop.
        /// </summary>
        internal void OCI_GenerateStatusReport()
        {
            AIManagerLogger.logStackTrace("Generate Status Report");
            // Each OCI flightplan advances the bar by an equal share of 100; for example 4 plans
            // give steps of 25. With no OCI plans the division yields infinity, but the loop below
            // then never adds it.
            var ProgressBarStep = 100.0 / InstalledFlightplans.Where(n => n.IsOCI).Count();
            AIMW.statusbarProgressbar.IsIndeterminate = false;
            AIMW.statusbarProgressbar.Value = 0;
            AIMW.statusbarLabelProgressText.Text = "Generate StatusReport: Flightplans";

            using (StreamWriter sr = new StreamWriter("OCI_StatusReport.txt"))
            {
                sr.WriteLine("OCI Addon Status-Report");
                sr.WriteLine("Generated: " + DateTime.UtcNow.ToString() + " UTC");
                sr.WriteLine("-----------------------------------------");
                sr.WriteLine("Addon:");
                #region OCI-Addon
                // For MSFS2020 the location comes from aigaim_package; for other simulators it
                // comes from aigaim_addon, plus its "active" value from the add-on's ini section.
                // Each line sits in its own empty catch, so any exception while reading it just
                // leaves that line out of the report.
                if (FS_Selected == FSType.MSFS2020)
                {
                    try { sr.WriteLine("\tLocation:" + aigaim_package.Location); } catch { }
                }
                else
                {
                    try { sr.WriteLine("\tLocation:" + aigaim_addon.Path); } catch { }
                    try { sr.WriteLine("\tStatus: Enabled=" + aigaim_addon.AddonFile.ini[aigaim_addon.SectionName, "active"]); } catch { }
                }

                #endregion
                sr.WriteLine("-----------------------------------------");
                sr.WriteLine("Flightplans");
                foreach (var inflp in InstalledFlightplans.Where(n => n.IsOCI))
                {
                    sr.WriteLine("\t" + inflp.File.Name);
                    // A plan counts as having a valid entry only when DBEntry is not null.
                    if (inflp.DBEntry != null) { sr.WriteLine("\tValid Database-Entry"); }
                    else { sr.WriteLine("\tMissing Database-Entry"); }
                    foreach (var v in inflp.Flightplan.Schedule.Variations)
                    {
                        // A variation without a matched Fltsim is reported unless its title
                        // contains NO PAINT or NO MODEL; Contains is case-sensitive, so a title
                        // with "No Paint" is still reported.
                        if (v.Fltsim == null && !v.Title.Contains("NO PAINT") && !v.Title.Contains("NO MODEL"))
                        {
                            sr.WriteLine("\tMissing Fltsim-Entry: " + v.Title);
                        }
                    }
                    AIMW.statusbarProgressbar.Value += ProgressBarStep;
                    // Invoking an empty delegate at Background priority makes the dispatcher run
                    // queued work of higher priority first, such as rendering, which lets the
                    // progress bar repaint inside this synchronous loop.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background,
                                                      new ThreadStart(() => { }));
                }

                sr.WriteLine("-----------------------------------------");
                sr.WriteLine("SimObjects");
                AIMW.statusbarProgressbar.Value = 0;
                AIMW.statusbarLabelProgressText.Text = "Generate StatusReport: SimObjects";
                // Progress restarts from 0 for the second section, with a step computed from the
                // number of SimObjects that carry OCI information.
                ProgressBarStep = 100.0 / SimObjects.Where(n => n.OCIInformation != null).Count();
                foreach (var simobj in SimObjects.Where(n => n.OCIInformation != null))
                {
                    sr.WriteLine(simobj.ToString());
                    sr.WriteLine("\tDirectory: " + simobj.Directory);
                    foreach (OCISimObjectEntry entry in simobj.OCIInformation.Entries)
                    {
                        // Each OCI entry is checked in its own try, so any exception, from the
                        // model lookup or the file system, is logged and skips only that entry's
                        // remaining checks.
                        try
                        {
                            sr.WriteLine("\tOCI Entry: " + entry.ID + " Version: " + entry.Version);
                            // The local texture folder is oci.texture_ plus the model's
                            // Short_Identifyer from the model database; for example
                            // Short_Identifyer "B738" gives oci.texture_B738 under the SimObject
                            // folder. Nothing is written when LocalTextures is false.
                            if (!Directory.Exists(Path.Combine(simobj.Directory, "oci.texture_" + combinedDB.ModelDB.getModelByIdentifyer(entry.ID).Short_Identifyer)) && entry.LocalTextures)
                            {
                                sr.WriteLine("\t\tLocal Texture directory: Missing");
                            }
                            else if (Directory.Exists(Path.Combine(simobj.Directory, "oci.texture_" + combinedDB.ModelDB.getModelByIdentifyer(entry.ID).Short_Identifyer)) && entry.LocalTextures)
                            {
                                sr.WriteLine("\t\tLocal Texture directory: OK");
                            }

                            // Dynamic light files are expected in oci.dynamiclight\<entry ID>, and
                            // the line is written only when DynamicLight is set.
                            if (!Directory.Exists(Path.Combine(simobj.Directory, "oci.dynamiclight", entry.ID)) && entry.DynamicLight)
                            {
                                sr.WriteLine("\t\tDynamicLight directory: Missing");
                            }
                            else if (Directory.Exists(Path.Combine(simobj.Directory, "oci.dynamiclight", entry.ID)) && entry.DynamicLight)
                            {
                                sr.WriteLine("\t\tDynamicLight directory: OK");
                            }

                            // A null or empty Modelfolder means the plain "model" folder;
                            // otherwise the suffix is appended, so Modelfolder "wl" checks
                            // model.wl.
                            string ModelFolder = "model";
                            if (entry.Modelfolder != null && entry.Modelfolder != "")
                            {
                                ModelFolder = "model." + entry.Modelfolder;
                            }
                            if (Directory.Exists(Path.Combine(simobj.Directory, ModelFolder)))
                            {
                                sr.WriteLine("\t\tModel directory: OK");
                            }
                            else
                            {
                                sr.WriteLine("\t\tModel directory: Missing");
                            }

                            // AIR files are checked only for simulators other than MSFS2020; for
                            // MSFS2020 neither branch writes a line. The expected name is AirFile
                            // with ".air" appended.
                            if (File.Exists(Path.Combine(simobj.Directory, entry.AirFile + ".air")) && FS_Selected != FSType.MSFS2020)
                            {
                                sr.WriteLine("\t\tAIR-File: OK");
                            }
                            else
                            {
                                if (FS_Selected != FSType.MSFS2020)
                                {
                                    sr.WriteLine("\t\tAir-File: Missing");
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            AIManagerLogger.logStackTrace(e.Message);
                            AIManagerLogger.logStackTrace(e.StackTrace);
                        }
                    }
                    // Every Fltsim in the object's aircraft.cfg is checked for its
                    // texture.<Texture> folder and, when that folder has files, for each mandatory
                    // texture of the model named by its Description.
                    foreach (Fltsim fltsim in simobj.CFG.Entries)
                    {
                        try
                        {
                            sr.WriteLine("\tFltsim: " + fltsim.Title);
                            var texturepath = Path.Combine(simobj.Directory, "texture." + fltsim.Texture);
                            if (Directory.Exists(texturepath))
                            {
                                sr.WriteLine("\t\tTexture Directory: OK");
                                // A texture folder that exists but holds no files directly inside
                                // it is reported as missing all textures.
                                if (Directory.EnumerateFiles(texturepath).Count() == 0)
                                {
                                    sr.WriteLine("\t\tTexture Files: Missing all");
                                }
                                else
                                {
                                    // Description serves as the model ID here; without it the
                                    // mandatory names cannot be looked up, and continue moves on
                                    // to the next Fltsim.
                                    if (fltsim.Description == null || fltsim.Description == "")
                                    {
                                        sr.WriteLine("\t\tMissing ID in Fltsim-Entry -> Unable to check textures");
                                        continue;
                                    }

                                    try
                                    {
                                        // A mandatory texture counts as present when any file name
                                        // in the folder starts with it, ignoring case; for example
                                        // "fuselage" is satisfied by "Fuselage_T.dds". Each
                                        // missing name gets its own line.
                                        foreach (var texture in combinedDB.getModelByIdentifyer(fltsim.Description).MandatoryTextureNames)
                                        {
                                            bool found = false;
                                            foreach (var file in Directory.EnumerateFiles(texturepath))
                                            {
                                                if (new FileInfo(file).Name.ToLower().StartsWith(texture.ToLower()))
                                                {
                                                    found = true;
                                                    break;
                                                }
                                            }
                                            if (!found)
                                            {
                                                sr.WriteLine("\t\tTexture Files: Missing " + texture);
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        // Errors from the model lookup are only logged, so the
                                        // report shows no texture result for this Fltsim.
                                        AIManagerLogger.logStackTrace("Unable to find ID for: " + fltsim.Title);
                                        AIManagerLogger.logStackTrace(e.Message);
                                        AIManagerLogger.logStackTrace(e.StackTrace);
                                    }
                                }
                            }
                            else
                            {
                                sr.WriteLine("\t\tTexture Directory: Missing");
                            }
                        }
                        catch (Exception e)
                        {
                            AIManagerLogger.logStackTrace(e.Message);
                            AIManagerLogger.logStackTrace(e.StackTrace);
                        }
                    }
                    // Advances the bar once per SimObject, after all of its OCI entries and
                    // Fltsims have been written.
                    AIMW.statusbarProgressbar.Value += ProgressBarStep;
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background,
                                                      new ThreadStart(() => { }));
                }
            }
        }

        /// <summary>
        /// Prepares the add-on's GVP file in the simulator's ATC sound folder and loads it into
        /// AIGAIM_GVPFile. An Ignore.txt in that folder ends the method before anything else,
        /// including the deletion below. When the file is missing and OCI_UseGVPFile is on, a copy
        /// is made from USEnglishBig.gvp or from the first similarly named file, then retitled and
        /// saved.
        /// </summary>
        private void OCI_LoadGVPFile()
        {
            var FinalLog = DateTime.Now.ToString() + " - Load GVP File";
            AIManagerLogger.logStackTrace(FinalLog);
            if (File.Exists(Path.Combine(Properties.Settings.Default.FlightSimulator_Path, Resources.FS_SOUND_ATC_DIRECTORY, "Ignore.txt")))
            {
                AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - User does not want the GVP file loaded");
                return;
            }
            var GVPFileLocation = Path.Combine(Properties.Settings.Default.FlightSimulator_Path, Resources.FS_SOUND_ATC_DIRECTORY, Resources.AIGAIM_OCI_ADDON_GVP);

            bool newFile = false;
            //Check if GVP file exists
            if (!File.Exists(GVPFileLocation))
            {
                // A missing file with the setting off ends here without creating anything.
                if (!Properties.Settings.Default.OCI_UseGVPFile)
                {
                    FinalLog = DateTime.Now.ToString() + " - User does not want the GVP files loaded";
                    AIManagerLogger.logStackTrace(FinalLog);
                    return;
                }
                var standardGVPFile = Path.Combine(Properties.Settings.Default.FlightSimulator_Path, Resources.FS_SOUND_ATC_DIRECTORY, "USEnglishBig.gvp");
                if (File.Exists(standardGVPFile))
                {
                    File.Copy(standardGVPFile, GVPFileLocation);
                }
                else
                {
                    // Fallback scan: the first file whose lowercase name starts with
                    // "usenglishbig." is copied, whatever its extension, and break stops after
                    // that one copy.
                    foreach (string file in Directory.GetFiles(Path.Combine(Properties.Settings.Default.FlightSimulator_Path, Resources.FS_SOUND_ATC_DIRECTORY)))
                    {

                        if (new FileInfo(file).Name.ToLower().StartsWith("usenglishbig."))
                        {
                            File.Copy(file, GVPFileLocation);
                            break;
                        }

                    }

                }
                // Marks the file as newly created so that, after loading, its title is set and it
                // is saved once.
                newFile = true;
            }
            else
            {
                // An existing file with the setting off is deleted, and the method returns without
                // loading anything.
                if (!Properties.Settings.Default.OCI_UseGVPFile)
                {
                    FinalLog = DateTime.Now.ToString() + " - User does not want the GVP file loaded";
                    AIManagerLogger.logStackTrace(FinalLog);
                    File.Delete(GVPFileLocation);
                    AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - GVP file has been deleted");
                    return;
                }
            }

            // Loads from the target path, whether the file was just copied or already there.
            AIGAIM_GVPFile = new GVPFile(GVPFileLocation);
            if (newFile)
            {
                AIGAIM_GVPFile.SetTitle("USEnglishBigLANVORA");
                AIGAIM_GVPFile.save(GVPFileLocation);
            }
            AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - Loaded GVP File");
        }

        /// <summary>
        /// A null list shows a message and throws NoTrafficFolderException to the caller. Null
        /// entries and directories that do not exist are skipped, and an exception from one
        /// directory is logged so that the remaining directories are still read.
        /// </summary>
        private void collectInstalledFlightplansFrom(List<string> directories)
        {
            if (directories != null)
            {
                foreach (var path in directories)
                {
                    if (path != null)
                    {
                        try
                        {
                            if (Directory.Exists(path)) { collectInstalledFlightplansFrom(path); }
                        }
                        catch (Exception e)
                        {
                            AIManagerLogger.logStackTrace("Unable to load FP from: " + path);
                            AIManagerLogger.logStackTrace(e.Message);
                            AIManagerLogger.logStackTrace(e.StackTrace);
                        }
                    }
                }
            }
            else
            {
                MessageBox.Show("No traffic folder location selected");
                throw new NoTrafficFolderException("");
            }
        }

        /// <summary>
        /// Collects the flightplans of one traffic directory, one BackgroundWorker per accepted
        /// BGL, and blocks until every started worker has counted itself done.
        /// </summary>
        private void collectInstalledFlightplansFrom(string dir)
        {
            try
            {
                var directory = new DirectoryInfo(dir);
                // Only the top level of the directory is searched; names matched by *Traffic*.bgl
                // are filtered again further below.
                var files = directory.GetFiles("*Traffic*.bgl", SearchOption.TopDirectoryOnly);
                AIManagerLogger.logStackTrace("Collect flightplans from: " + dir);
                AIManagerLogger.logStackTrace("\tFiles in directory: " + files.Length);

                //Yes, this is quite a bad implementation
                var isOCIDirectory = false;
                // The comparison is an exact, case-sensitive string match, so a path that differs
                // only in case or by a trailing separator is not treated as the OCI directory.
                if (dir.Equals(aigaim_addon_trafficfiles_sceneryLocation))
                {
                    isOCIDirectory = true;
                }
                // One database per traffic directory. It is registered only if its file lies in
                // this directory and no database for the same Directory is already listed. It is
                // added before any worker starts, so the workers can find it.
                if (LocalFlightplanDatabases.Where(x => x.Directory.Equals(dir)).Count() == 0 && File.Exists(Path.Combine(dir, Resources.AIGAIM_FPDATABASE_NAME)))
                {
                    var db = new InstalledFlightplanDatabase(Path.Combine(dir, Resources.AIGAIM_FPDATABASE_NAME));
                    LocalFlightplanDatabases.Add(db);                    
                }
                // count is changed only on this thread and only before the wait loop; done is
                // raised by the workers through Interlocked.Increment.
                var count = 0;
                var done = 0;

                foreach (FileInfo file in files)
                {
                    // The name must begin with "traffic" in any case, and names beginning with
                    // trafficboats or trafficcarriers are left out; for example Traffic_Europe.bgl
                    // is read, while MyTraffic.bgl matches the search pattern but is skipped here.
                    if (file.Name.ToLower().StartsWith("traffic") && !file.Name.ToLower().StartsWith("trafficboats") && !file.Name.ToLower().StartsWith("trafficcarriers"))
                    {
                        var backgroundWorker = new BackgroundWorker();

                        backgroundWorker.DoWork += delegate (object s, DoWorkEventArgs args)
                        {
                            try
                            {
                                // database is a deferred query, so each Count() or First() below
                                // re-runs it against the current list.
                                var database = LocalFlightplanDatabases.Where(x => x.Directory.Equals(dir));
                                // Without the database-only setting, a file is parsed only when
                                // its directory has no registered database and its name does not
                                // contain "old". The parse runs inside the lock on
                                // LocalFlightplanDatabases, so these workers parse one file at a
                                // time.
                                if (!Properties.Settings.Default.InstalledFlightplans_DatabaseOnly)
                                {
                                    lock (LocalFlightplanDatabases)
                                    {
                                        if (database.Count() == 0 && !file.Name.ToLower().Contains("old"))
                                        {
                                            AIManagerLogger.logStackTrace("Parsing from scratch:" + file.FullName);                                       
                                            InstalledFlightplan inflp = new InstalledFlightplanBuilder()
                                              .buildFromFile(combinedDB, AIMW, file.FullName, CHUIDPath, isOCIDirectory);
                                            InstalledFlightplans_threadsafe.Add(inflp);
                                        }
                                    }
                                }
                                else
                                {// Just use the DB but try to be fast
                                    database.First().addCustomModification(file.Name + ": " + "ed44c349037c9272f7a8deec8b9323addc2b49cb1fa3a18739b85b7eb06eeb4b");
                                    // In database-only mode, First() needs a database registered
                                    // for this directory; without one it throws, the catch logs
                                    // the error and the file yields no plans. One
                                    // InstalledFlightplan is built for each offset returned by
                                    // collectFileOffsetsFrom, with the database and that offset
                                    // passed to the builder.
                                    var fileOffsets = collectFileOffsetsFrom(file);
                                    foreach (var fileOffset in fileOffsets)
                                    {
                                        bool alternative_install = false;
                                        // When PermitDBLoad rejects the file, its hash and the
                                        // stored entry are logged, and every FILE entry is tried
                                        // with getSendAbleTrafficEntry for this offset; any
                                        // success sets alternative_install.
                                        if (!database.First().PermitDBLoad(file))
                                        {
                                            AIManagerLogger.logStackTrace("Error in database");
                                            AIManagerLogger.logStackTrace("Check: " + file.Name + " with Hash: " + HashBuilders.HashFromFile(file.FullName));
                                            AIManagerLogger.logStackTrace("Try to fix using again the current DB Entry: " + file.FullName);
                                            AIManagerLogger.logStackTrace("DB Entry Filename: " + database.First().getFile(file).Filename);
                                            AIManagerLogger.logStackTrace("DB Entry Filehash: " + database.First().getFile(file).File_Hash);
                                            AIManagerLogger.logStackTrace("DB Entry Version: " + database.First().getFile(file).Database_Version);
                                            foreach (var entry in database.First().FlightplanDatabaseEntries)
                                            {
                                                if (entry.Type == DBEntryType.FILE)
                                                {
                                                    if (database.First().getSendAbleTrafficEntry(fileOffset, entry))
                                                    {
                                                        AIManagerLogger.logStackTrace("Found DB Entry: " + entry.Filename);
                                                        alternative_install = true;
                                                    }
                                                }
                                            }
                                        }
                                        // These two lines are logged for every offset, whether or
                                        // not the database check above failed.
                                        AIManagerLogger.logStackTrace("No DBEntry found for file (parse from scratch): " + file.FullName);
                                        AIManagerLogger.logStackTrace("DB Entry Filehash: " + database.First().getFile(file).File_Hash);
                                        InstalledFlightplan inflp = new InstalledFlightplanBuilder().buildFromFile(combinedDB,
                                              file.FullName, database.First(), fileOffset, isOCIDirectory);

                                        // A plan found through the alternative search has
                                        // PartialInDatabase cleared after it is built.
                                        if (alternative_install) { inflp.PartialInDatabase = false; }
                                        InstalledFlightplans_threadsafe.Add(inflp);
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                AIManagerLogger.log("ERROR! During flightplan generation of: " + file.Name);
                                AIManagerLogger.logStackTrace(e.Message);
                                AIManagerLogger.logStackTrace(e.StackTrace);
                            }
                            // The wait loop below ends only when every worker it counted has
                            // reached this line, whether its file was read or not.
                            Interlocked.Increment(ref done);
                        };

                        // Counting before RunWorkerAsync ensures count already includes this
                        // worker before the worker can raise done.
                        count++;
                        backgroundWorker.RunWorkerAsync();

                    }
                }
                // When no file was accepted, both counters are 0 and the loop is skipped at once.
                while (count != done) // Keep the Task alive until Flightplans are done (and save)
                {                  
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(() => { }));
                    Thread.Sleep(50);
                }
                AIManagerLogger.logStackTrace("Collected flightplans from: " + dir);
            }
            catch (Exception e)
            {
                // Any exception outside the workers, such as one from the directory listing, is
                // logged and the directory is given up; the list overload then continues with the
                // next one.
                AIManagerLogger.log("ERROR! While working on: " + dir);
                AIManagerLogger.logStackTrace(e.Message);
                AIManagerLogger.logStackTrace(e.StackTrace);
            }
        }
        /// <summary>
        /// The lists are cleared first, so every call rebuilds them from the given directories. Each
        /// directory gets its own worker, and the method returns only when all of them are done.
        /// </summary>
        private void collectFltsimFrom(List<string> directories)
        {
            SimObjects.Clear();
            SimObjects_threadsafe.Clear();

            // The workers are kept so the wait loop below can poll IsBusy.
            var backgrounds = new List<BackgroundWorker>();

            foreach (var directory in directories)
            {
                var backgroundWorker = new BackgroundWorker();
                backgroundWorker.DoWork += delegate (object s, DoWorkEventArgs args)
                {
                    collectSimObjectsFromDirectory(directory);
                };
                backgroundWorker.RunWorkerAsync();
                backgrounds.Add(backgroundWorker);
            }
            // IsBusy turns false only when a worker's completion has been delivered through the
            // synchronization context captured by RunWorkerAsync. When that context is the WPF
            // dispatcher, this loop must pump it, or the completion is never processed.
            while (backgrounds.Where(n => n.IsBusy).Count() > 0)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(() => { }));
                Thread.Sleep(50);
            }
            AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - Collected SimObjects: " + SimObjects_threadsafe.Count);
        }

        /// <summary>
        /// Scans each immediate subfolder of one SimObjects root in its own worker and waits for
        /// all of them; a root that does not exist is only logged as ignored.
        /// </summary>
        private void collectSimObjectsFromDirectory(string directory)
        {
            if (Directory.Exists(directory))
            {
                var backgrounds = new List<BackgroundWorker>();
                foreach (string simObjectFolder in Directory.GetDirectories(directory))
                {
                    var backgroundWorker = new BackgroundWorker();
                    backgrounds.Add(backgroundWorker);
                    backgroundWorker.DoWork += delegate (object s, DoWorkEventArgs args)
                    {
                        // Only a file named aircraft.cfg directly in the folder is read; its
                        // subfolders are not searched.
                        foreach (string cfgFilename in Directory.GetFiles(
                                        simObjectFolder,
                                        "aircraft.cfg"))
                        {
                            SimObject simObject = null;
                            // An aircraft.cfg already held in SimObjects, with exactly one match,
                            // is reused and not added again; zero or several matches lead to a new
                            // object. When called through collectFltsimFrom, SimObjects has just
                            // been cleared, so every cfg is built anew.
                            if (SimObjects.Where(n => n.CFG.Filename.Equals(cfgFilename)).Count() == 1)
                            {
                                simObject = SimObjects.Where(n => n.CFG.Filename.Equals(cfgFilename)).Single();
                            }
                            if (simObject == null) {
                                try
                                {
                                    simObject = createSimObjectFromPath(cfgFilename);
                                    // A null result, which createSimObjectFromPath returns after
                                    // any failure it catches, is logged and not added.
                                    if (simObject != null)
                                    {
                                        SimObjects_threadsafe.Add(simObject);
                                    }
                                    else
                                    {
                                        AIManagerLogger.logStackTrace("\t" + cfgFilename + " : Could not create SimObject");
                                    }
                                }
                                catch (Exception e)
                                {
                                    AIManagerLogger.logStackTrace("\t" + cfgFilename + " : " + e.Message);
                                    AIManagerLogger.logStackTrace("\t" + e.StackTrace);
                                }
                            }                            
                        }
                    };
                    backgroundWorker.RunWorkerCompleted += delegate (object s, RunWorkerCompletedEventArgs args)
                    {
                    };

                    backgroundWorker.RunWorkerAsync();
                }
                // This loop polls every 10 ms instead of 50 ms.
                while (backgrounds.Where(n => n.IsBusy).Count() > 0)
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(() => { }));
                    Thread.Sleep(10);
                }
                return;
            }
            AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - Ignored Location: " + directory);
        }

        /// <summary>
        /// Builds one SimObject from an aircraft.cfg path. The parser turns the file into an
        /// AircraftCFG, models and AIR files are read from cfg.Folder, and FS_Selected picks the
        /// MSFS or ESP SimObject type. Any exception in these steps, including a cast to the wrong
        /// AircraftCFG subtype, is logged and yields null.
        /// </summary>
        private SimObject createSimObjectFromPath(string cfgFile)
        {
            try
            {
                var cfgFI = new FileInfo(cfgFile);
                var dir = cfgFI.Directory.FullName;
                var cp = new AircraftCFGParser(cfgFI, combinedDB, FS_Selected);
                AircraftCFG cfg = cp.getCFG();
                List<Model> models = findModelFoldersAndFiles(cfg.Folder);
                List<String> airFiles = findAirFiles(cfg.Folder);
                SimObject simObject = null;

                if (FS_Selected == FSType.MSFS2020)
                {
                    simObject = new Common.FlightSimulator.SimObjects.MSFS.SimObject_MSFS(
                        (Common.FlightSimulator.SimObjects.MSFS.AircraftCFG_MSFS)cfg, models, airFiles);
                }
                else
                {
                    simObject = new Common.FlightSimulator.SimObjects.ESP.SimObject_ESP(
                       (Common.FlightSimulator.SimObjects.ESP.AircraftCFG_ESP)cfg,
                       models,
                       airFiles);
                }

                // OCI data is optional: oci.xml takes precedence over oci.cfg, and only oci.xml is
                // passed through RepairXML. A failure here is logged and the SimObject is still
                // returned; if RepairXML throws, OCIInformation stays set to the unrepaired data.
                try
                {
                    if (File.Exists(Path.Combine(dir, "oci.xml")))
                    {
                        simObject.OCIInformation = new OCISimObjectInformation(Path.Combine(dir, "oci.xml"));
                        simObject.OCIInformation.RepairXML(combinedDB, FS_Selected, PaywareSettingsFile);
                    }
                    else
                    {
                        if (File.Exists(Path.Combine(dir, "oci.cfg")))
                        {
                            simObject.OCIInformation = new OCISimObjectInformation(Path.Combine(dir, "oci.cfg"));
                        }
                        
                    }
                }
                catch
                {
                    AIManagerLogger.logStackTrace("Unable to load oci.xml in:" + dir);
                }

                if (simObject == null)
                {
                    AIManagerLogger.logStackTrace("Unable to create SimObject for:" + dir);
                }
                if (simObject.CFG == null)
                {
                    AIManagerLogger.logStackTrace("No CFG Object:" + dir);
                }

                return simObject;
            }
            catch (Exception e)
            {
                AIManagerLogger.logStackTrace("Unable to create SimObject for:" + cfgFile );
                AIManagerLogger.logStackTrace(e.Message);
                AIManagerLogger.logStackTrace(e.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Returns one Model per model folder of a SimObject. A folder whose name starts with
        /// "model" in any case and has no subfolders is itself one model; a model folder with
        /// subfolders yields one model per subfolder, and the files at its own top level are not
        /// read.
        /// </summary>
        private List<Model> findModelFoldersAndFiles(string directory)
        {
            List<Model> return_models = new List<Model>();
            DirectoryInfo CFGFolder = new DirectoryInfo(directory);
            foreach (DirectoryInfo modelDirectory in CFGFolder.GetDirectories())
            {
                if (modelDirectory.Name.ToLower().StartsWith("model"))
                {
                    if (Directory.GetDirectories(modelDirectory.FullName).Count() == 0)
                    {
                        // shortFolder is the path relative to the SimObject folder; for example
                        // C:\Sim\A\model.b738 under C:\Sim\A gives model.b738.
                        var shortFolder = modelDirectory.FullName.Replace(directory + "\\", "");
                        var folder = modelDirectory.FullName;
                        var information = modelDirectory.GetFiles("*", SearchOption.AllDirectories);
                        List<string> info = new List<string>();
                        //Get Current Model from CFG File
                        string ModelID = "";
                        // Each .mdl name is listed, while each .cfg overwrites ModelID, so with
                        // several .cfg files the last one enumerated wins.
                        foreach (var file in information)
                        {
                            switch (file.Extension.ToLower())
                            {
                                case ".cfg":
                                    ModelID = getCurrentModelFromCFG(file.FullName);
                                    break;
                                case ".mdl":
                                    info.Add(file.Name);
                                    break;
                                default:
                                    break;
                            }
                        }
                        var model = new Common.FlightSimulator.SimObjects.ESP.Model_ESP(shortFolder, info, ModelID);
                        #region FS9-MDL-Check
                        // Only an existing .mdl named by ModelID is checked: its bytes 8 to 11 are
                        // read as ASCII, and the model is flagged IsFS9MDL when they spell MDL8.
                        // The model is added either way.
                        if (File.Exists(Path.Combine(folder, ModelID.Trim() + ".mdl")))
                        {
                            byte[] data = File.ReadAllBytes(Path.Combine(folder, ModelID.Trim() + ".mdl"));
                            ASCIIEncoding enc = new ASCIIEncoding();
                            var fs_tag = enc.GetString(new byte[] { data[8], data[9], data[10], data[11] });
                            if (fs_tag == "MDL8") { model.IsFS9MDL = true; }
                        }
                        #endregion
                        return_models.Add(model);
                    }
                    else
                    {
                        foreach (string subdirectory in Directory.GetDirectories(modelDirectory.FullName))
                        {
                            // Subfolder paths are made relative in the same way, for example
                            // model.b738\main.
                            var shortFolder = subdirectory.Replace(directory + "\\", "");
                            var folder = subdirectory;
                            var information = Directory.GetFiles(subdirectory, "*", SearchOption.AllDirectories);
                            List<string> info = new List<string>();
                            //Get Current Model from CFG File
                            string ModelID = "";
                            foreach (var f in information)
                            {
                                var file = new FileInfo(f);
                                switch (file.Extension.ToLower())
                                {
                                    case ".cfg":
                                        ModelID = getCurrentModelFromCFG(file.FullName);
                                        break;
                                    case ".mdl":
                                        info.Add(file.Name);
                                        break;
                                    default:
                                        break;
                                }
                            }
                            var model = new Common.FlightSimulator.SimObjects.ESP.Model_ESP(shortFolder, info, ModelID);
                            #region FS9-MDL-Check
                            // Here the model is added inside the try, so a subfolder model whose
                            // ModelID .mdl cannot be read is dropped without a log entry.
                            try
                            {
                                byte[] data = File.ReadAllBytes(Path.Combine(folder, ModelID.Trim() + ".mdl"));
                                ASCIIEncoding enc = new ASCIIEncoding();
                                var fs_tag = enc.GetString(new byte[] { data[8], data[9], data[10], data[11] });
                                if (fs_tag == "MDL8") { model.IsFS9MDL = true; }

                                return_models.Add(model);
                            }
                            catch
                            {
                                //Do nothing
                            }
                            #endregion
                        }
                    }
                }
            }
            return return_models;
        }

        /// <summary>
        /// Reads the "normal" key of the [models] section with the project's INI class. Appending
        /// "" turns a null value into an empty string, and any exception from the lookup also
        /// leaves "", which makes the .mdl path checked later just ".mdl".
        /// </summary>
        string getCurrentModelFromCFG(string location)
        {
            var retval = "";
            var ini = new GaltaRa.Utilities.Systems.INI(location);
            ini.Open();
            try
            {
                retval = ini["models", "normal"] + "";
            }
            catch
            {
                // Do nothing
            }
            return retval;
        }

        /// <summary>
        /// Lists the names of files directly in the folder whose extension is exactly ".air"; the
        /// comparison is case-sensitive, so a file named X.AIR is not listed.
        /// </summary>
        private List<string> findAirFiles(string directory)
        {
            List<string> return_list = new List<string>();


            DirectoryInfo CFGFolder = new DirectoryInfo(directory);

            foreach (FileInfo file in CFGFolder.GetFiles())
            {
                if (file.Extension.Equals(".air"))
                {
                    return_list.Add(file.Name);
                }
            }

            return return_list;
        }

        /// <summary>
        /// Rebuilds the SimObject lists from the simulator's configured SimObject directories,
        /// which collectFltsimFrom clears first.
        /// </summary>
        internal void reloadCFGs()
        {
            collectFltsimFrom(SimConfig.SimObjectDirectories.ToList());
        }
    }
}
