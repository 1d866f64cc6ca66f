/*
 * Installs AI flight plans in two ways: compileFlightplan turns a plan into a BGL through TXT
 * files in a temporary folder, and saveALRAZO writes it as an ALRAZO file. recompileFlightplan
 * rewrites an already installed plan with fresh activity levels. Each path first swaps plan
 * airports for local ones through changeToLocalAirports. Both install paths then load the written
 * file back, link its airports to the shared Airports list and its variations to Fltsims, and
 * remove the plan it replaces. They also record a database entry and an airline logo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using GaltaRa.Common.FlightSimulator.Flightplans;
using GaltaRa.AIManager.Classes.Parser;
using GaltaRa.Common.Flightplans.Database;
using GaltaRa.AIManager.Classes.InstalledFlightplans;
using GaltaRa.AIManager.Classes.InstalledFlightplans.Developer;
using GaltaRa.Common.FlightSimulator.Airports;
using GaltaRa.Common.Flightplans;
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.Utilities.FlightSimulator;
using GaltaRa.TrafficTools.Aviation.FlightSimulator;

namespace GaltaRa.AIManager.Controller
{
    internal partial class AIManagerController
    {
        /// <summary>
        /// Compiles a plan into a BGL at location: assigns local airports, randomizes activity,
        /// exports TXT to a temp folder, and compiles it. Then it reloads the BGL, links airports
        /// and fltsims, replaces the older plan, and records plans with a configuration in the
        /// FPDatabase.
        /// </summary>
        internal void compileFlightplan(Flightplan flightplan_input, string location, string filenameNewBGL, GaltaRa.Utilities.FlightSimulator.FSType fsType)
        {
            // Everything before the try below runs unguarded, so an exception from
            // changeToLocalAirports or from Random.Next reaches the caller instead of the log.
            Classes.Util.AIManagerLogger.logStackTrace("Compile Flightplan");

            //Local-Flughäfen zuweisen
            flightplan_input = changeToLocalAirports(flightplan_input);

            Classes.Util.AIManagerLogger.logStackTrace("\tSet Activity-Level: " + Properties.Settings.Default.Flightplan_Compiler_Activity_Min + "% - " + Properties.Settings.Default.Flightplan_Compiler_Activity_Max + "%");

            // Random.Next excludes its upper bound, so the +1 on Max makes Max reachable. With Min
            // 50 and Max 100 the call is Next(50, 101), which yields 50 to 100. Next throws if Min
            // is greater than Max + 1.
            Random randomActivityLevel = new Random();
            int minRandom = Properties.Settings.Default.Flightplan_Compiler_Activity_Min;
            int maxRandom = Properties.Settings.Default.Flightplan_Compiler_Activity_Max + 1;
            foreach (Registration registration in flightplan_input.Schedule.Aircraft)
            {
                registration.ActivityLevel = randomActivityLevel.Next(minRandom, maxRandom);
                // Pauses 20 ms per registration, so a schedule with 50 aircraft spends about one
                // second in this loop.
                System.Threading.Thread.Sleep(20);
            }

            try
            {
                //Flightplan to AIGT-Traffic
                flightplan_input.FSType = fsType;
                // The exporter builds a TTools object from the plan, and WriteSourceFiles writes
                // its aircraft, airports and flightplans TXT files into the temp folder.
                TrafficTools.TTools tt = Common.Flightplans.FlightplanExporter.ExportToAIGTTools(flightplan_input);
                GaltaRa.Utilities.Systems.Folder.Create(AIGAIM_FOLDER_TEMP_TXT2BGL);
                tt.WriteSourceFiles(AIGAIM_FOLDER_TEMP_TXT2BGL);

                Classes.Util.AIManagerLogger.logStackTrace("\tExported TXT files");

                string aircraftFilename = "";
                string airportsFilename = "";
                string flightplansFilename = "";

                // The TXT files are read back as FS_12 whatever fsType was passed in.
                TrafficTools.Aviation.FlightSimulator.FlightSimVersion fsVersion = TrafficTools.Aviation.FlightSimulator.FlightSimVersion.FS_12;
                // Picks the three source files by case-insensitive name prefix. If a prefix
                // matches no file, its path stays empty. If several files share a prefix, the last
                // one enumerated wins.
                foreach (string file in Directory.GetFiles(AIGAIM_FOLDER_TEMP_TXT2BGL))
                {
                    FileInfo fileInfo = new FileInfo(file);

                    if (fileInfo.Name.ToLower().StartsWith("flightplans_"))
                    {
                        flightplansFilename = fileInfo.FullName;
                    }
                    else if (fileInfo.Name.ToLower().StartsWith("aircraft_"))
                    {
                        aircraftFilename = fileInfo.FullName;
                    }
                    else if (fileInfo.Name.ToLower().StartsWith("airports_"))
                    {
                        airportsFilename = fileInfo.FullName;
                    }
                }

                //TXT to BGL
                TrafficTools.TTools tmp = TrafficTools.TTools.ReadFiles(aircraftFilename, airportsFilename, flightplansFilename, fsVersion);
                Classes.Util.AIManagerLogger.logStackTrace("\tLoaded TXT files\n\t\t" + aircraftFilename + "\n\t\t" + airportsFilename + "\n\t\t" + flightplansFilename);

                // The BGL name is derived from filenameNewBGL: "Traffic_Foo.bgl" gives Name "Foo".
                // Replace removes every occurrence, not only a prefix or suffix.
                tmp.Name = filenameNewBGL.Replace("Traffic_", "").Replace(".bgl", "");
                tmp.Filepath = location;
                // CompileForAIFP is set on the type, not on tmp, so it stays set for every later
                // TTools compile in the process.
                TrafficTools.TTools.CompileForAIFP = true;
                tmp.WriteTrafficFile();
                Classes.Util.AIManagerLogger.logStackTrace("\tCompiled to: " + location + "\\" + filenameNewBGL);
                // The temp folder is removed once the BGL is written, and created again at the
                // start of the next compile.
                GaltaRa.Utilities.Systems.Folder.Delete(AIGAIM_FOLDER_TEMP_TXT2BGL);
                Classes.Util.AIManagerLogger.logStackTrace("\tLoaded compiled BGL");

                //Load BGL
                Flightplan_Installed Plan = FlightplanLoader.LoadFromBGL(combinedDB, airportDB, Path.Combine(tmp.Filepath, filenameNewBGL), FS_Selected);
                // Wraps the reloaded BGL and its file into an InstalledFlightplan. Later steps
                // work on this reloaded copy, not on flightplan_input.
                InstalledFlightplan installedPlan = FilenameAnalyer.IdentifyDeveloper(new FileInfo(Path.Combine(tmp.Filepath, filenameNewBGL)), Plan);
                InstalledFlightplans.Add(installedPlan);

                //Refresh list
                InstalledFlightplansCollectionView.Refresh();

                // If the online plan being installed is assigned to an existing installed plan,
                // that plan is the one replaced. Otherwise the replaced plan is found by name.
                if (currentlyInstalledOnlineFlightplan != null && currentlyInstalledOnlineFlightplan.Assigned)
                {
                    removeOldFlightplan(currentlyInstalledOnlineFlightplan.AssignedFlightplan, installedPlan);
                }
                else
                {
                    removeOldFlightplanByName(installedPlan);
                }

                // Iterates by index because a matched airport is written back into the same slot
                // of Schedule.Airports.
                for (int i = 0; i < installedPlan.Flightplan.Schedule.Airports.Count; i++)
                {
                    Common.Aviation.Airports.Airport apt_flightplan = installedPlan.Flightplan.Schedule.Airports[i];

                    Airport_FlightSimulator apt = null;

                    try
                    {
                        // Single throws when no airport or more than one airport has this ID. The
                        // empty catch leaves apt null, and the ICAO lookup below gets a try.
                        apt = Airports.Where(x => x.ID.Equals(apt_flightplan.ID)).Single();
                    }
                    catch
                    {
                        //Could not find airport
                    }

                    if (apt == null)
                    {
                        try
                        {
                            // Fallback that matches the plan's airport ID against the ICAO of each
                            // airport's database entry, again only when exactly one matches.
                            apt = Airports.Where(x => x.DBEntry != null && x.DBEntry.ICAO.Equals(apt_flightplan.ID)).Single();
                        }
                        catch
                        {

                        }
                    }

                    if (apt != null)
                    {
                        apt.Airlines.Add(installedPlan.Flightplan);
                        // Replaces the plan's airport with the shared instance, so the plan and
                        // the Airports list reference the same object.
                        installedPlan.Flightplan.Schedule.Airports[i] = apt;
                    }
                    else
                    {
                        // No known airport matched, so a new one is built with an empty second
                        // argument and the plan's coordinates.
                        Airport_FlightSimulator tmp_apt = new Common.FlightSimulator.Airports.Airport_FlightSimulator(apt_flightplan.ID, "") { Location = apt_flightplan.Location };

                        try
                        {
                            // If the airportDB lookup fails or yields nothing, the catch leaves
                            // DBEntry unset.
                            tmp_apt.DBEntry = airportDB[tmp_apt.ID].First();
                        }
                        catch
                        {
                        }

                        installedPlan.Flightplan.ReplaceAirport(tmp_apt, apt_flightplan.ID);

                        try
                        {
                            tmp_apt.DBEntry = airportDB[tmp_apt.ID].First();
                        }
                        catch
                        {
                        }

                        // Adding the new airport to Airports lets later plans find it by ID in the
                        // first lookup.
                        Airports.Add(tmp_apt);
                        tmp_apt.Airlines.Add(installedPlan.Flightplan);
                    }
                }

                // A variation is marked INSTALLED only when exactly one fltsim has its title. With
                // zero or several matches, Single throws, and the variation keeps its status and
                // stays without a Fltsim.
                foreach (Variation_Installed var in installedPlan.Flightplan.Schedule.Variations)
                {
                    try
                    {
                        var.Fltsim = Fltsims.Where(n => n != null && n.Title != null && n.Title.Equals(var.Title)).Single();
                        var.Status = GaltaRa.Common.Flightplans.Configuration.Enum.Status.INSTALLED;
                    }
                    catch (Exception)
                    {
                        Classes.Util.AIManagerLogger.logStackTrace("\tUnable to assign fltsim entry to: " + var.Title);
                    }
                }

                Classes.Util.AIManagerLogger.logStackTrace("\tInstalled new Plan: " + installedPlan.ToString());

                // The online plan is installed now, so it leaves OnlineFlightplans. Clearing the
                // field keeps later installs from treating it as current.
                if (currentlyInstalledOnlineFlightplan != null)
                {
                    OnlineFlightplans.Remove(currentlyInstalledOnlineFlightplan);
                    currentlyInstalledOnlineFlightplan = null;
                }

                // Only setup plans with a configuration get a database entry and a logo.
                InstalledFlightplanDatabaseEntry newdbEntry = addFlightplanDatabaseEntry(flightplan_input, location, filenameNewBGL);
                // A non-null entry is only returned for a Flightplan_Setup, so the cast to
                // Flightplan_Setup below holds. The logo file name is the last segment of LogoURL,
                // with either slash kind as separator.
                if (newdbEntry != null)
                {
                    installedPlan.DBEntry = newdbEntry;

                    //Airlinelogo kopieren
                    saveAirlineLogo(((Flightplan_Setup)flightplan_input).AirlineLogo, newdbEntry.LogoURL.Replace("\\", "/").Split('/').Last(), newdbEntry);
                }
            }
            catch (Exception ex)
            {
                // Every exception from the try is logged and swallowed, so the caller gets no
                // signal that compiling or installing failed.
                Classes.Util.AIManagerLogger.logStackTrace("Could not compile FP");
                Classes.Util.AIManagerLogger.logStackTrace(ex.Message);
                Classes.Util.AIManagerLogger.logStackTrace(ex.StackTrace);
            }
        }

        /// <summary>
        /// Adds the entry of a plan compiled to filenameNewBGL to the FPDatabase at location and
        /// saves it. Only setup plans with a configuration (ALRAZO or OCI) get one; else null.
        /// </summary>
        internal InstalledFlightplanDatabaseEntry addFlightplanDatabaseEntry(Flightplan flightplan_input, string location, string filenameNewBGL)
        {
            // Plans that are not setup plans, or that have no configuration, get no entry, and
            // compileFlightplan then skips the logo.
            if (!(flightplan_input is Flightplan_Setup) || ((Flightplan_Setup)flightplan_input).FlightplanConfiguration == null)
                return null;

            // The entry is built from the plan's configuration and keeps the BGL file name and the
            // URL of the ZIP it came from.
            InstalledFlightplanDatabaseEntry newdbEntry = new InstalledFlightplanDatabaseEntry(((Flightplan_Setup)flightplan_input).FlightplanConfiguration);
            newdbEntry.Filename = filenameNewBGL;
            newdbEntry.SourceURL = ((Flightplan_Setup)flightplan_input).ZIPSourceURL;

            // A missing FPDatabase file is created. An existing file not yet in
            // LocalFlightplanDatabases is loaded. It is saved with the new entry.
            if (!File.Exists(Path.Combine(location, Properties.Resources.AIGAIM_FPDATABASE_NAME)))
            {
                // A new database is added to LocalFlightplanDatabases and saved empty at once, so
                // the file exists before the entry is added below.
                Classes.Util.AIManagerLogger.logStackTrace("\tCreated new FPDatabase.xml in: " + location);
                InstalledFlightplanDatabase database = new InstalledFlightplanDatabase(Path.Combine(location, Properties.Resources.AIGAIM_FPDATABASE_NAME));
                LocalFlightplanDatabases.Add(database);
                database.save();
            }
            else if (LocalFlightplanDatabases.Where(n => n.Directory == location).Count() == 0)
            {
                //Kurzzeitig hinzufuegen
                var dbTemp = new InstalledFlightplanDatabase(Path.Combine(location, Properties.Resources.AIGAIM_FPDATABASE_NAME));
                // Once added here, the loaded database stays in LocalFlightplanDatabases for later
                // calls.
                LocalFlightplanDatabases.Add(dbTemp);
            }

            // Single throws if no database or several databases match this directory. The
            // exception ends in the catch of compileFlightplan.
            if (!LocalFlightplanDatabases.Where(n => n.Directory == location).Single().UnabletoLoad)
            {
                // The same database is looked up again for the add and again for the save, each
                // time by matching Directory against location.
                LocalFlightplanDatabases.Where(n => n.Directory == location).Single().Airlines.Add(newdbEntry);
                LocalFlightplanDatabases.Where(n => n.Directory == location).Single().save();
                Classes.Util.AIManagerLogger.logStackTrace("\tAdded DB-Entry");
            }
            else
            {
                Classes.Util.AIManagerLogger.logStackTrace("\tFPDatabase marked as unable to load!: " + location);
            }
            // The entry is returned even when the database could not load and nothing was saved,
            // so the caller still attaches it and copies the logo.
            return newdbEntry;
        }

        /// <summary>
        /// Recompile Flightplan - will overwrite fileinfo-path-file
        /// </summary>
        /// <param name="iPlan"></param>
        internal void recompileFlightplan(InstalledFlightplan iPlan)
        {
            Classes.Util.AIManagerLogger.logStackTrace("Recompile: " + iPlan.File.FullName);
            try
            {
                // If changeToLocalAirports returns something other than a Flightplan_Installed,
                // Flightplan becomes null, and the loop below throws into the catch.
                iPlan.Flightplan = changeToLocalAirports(iPlan.Flightplan) as Flightplan_Installed;

                //Activity-Level: Neu randomisieren!
                Random randomActivityLevel = new Random();

                // Same activity range as in compileFlightplan: Max is made inclusive by the +1.
                int minRandom = Properties.Settings.Default.Flightplan_Compiler_Activity_Min;
                int maxRandom = Properties.Settings.Default.Flightplan_Compiler_Activity_Max + 1;
                foreach (Registration registration in iPlan.Flightplan.Schedule.Aircraft)
                {
                    registration.ActivityLevel = randomActivityLevel.Next(minRandom, maxRandom);
                    System.Threading.Thread.Sleep(20);
                }

                // Only BGL and ALRAZO sources are written back. For other source types the new
                // activity levels stay in memory only.
                if (iPlan.Flightplan.SourceType == FlighplanSourceType.BGL)
                {
                    Classes.Util.AIManagerLogger.logStackTrace("Compile to: " + iPlan.File.DirectoryName + "\\" + iPlan.File.Name);

                    //Flightplan to AIGT-Traffic
                    iPlan.Flightplan.FSType = FS_Selected;
                    // Uses the currently selected simulator type, not a value passed in. The TXT
                    // files are still read back as FS_12 below.
                    TrafficTools.TTools tt = Common.Flightplans.FlightplanExporter.ExportToAIGTTools(iPlan.Flightplan);
                    GaltaRa.Utilities.Systems.Folder.Create(AIGAIM_FOLDER_TEMP_TXT2BGL);
                    tt.WriteSourceFiles(AIGAIM_FOLDER_TEMP_TXT2BGL);

                    string aircraftFilename = "";
                    string airportsFilename = "";
                    string flightplansFilename = "";

                    TrafficTools.Aviation.FlightSimulator.FlightSimVersion fsVersion =
                        GaltaRa.TrafficTools.Aviation.FlightSimulator.FlightSimVersion.FS_12;

                    //Find files within the temp directoy
                    foreach (string file in Directory.GetFiles(AIGAIM_FOLDER_TEMP_TXT2BGL))
                    {
                        FileInfo fileInfo = new FileInfo(file);

                        if (fileInfo.Name.ToLower().StartsWith("flightplans_"))
                        {
                            flightplansFilename = fileInfo.FullName;
                        }
                        else if (fileInfo.Name.ToLower().StartsWith("aircraft_"))
                        {
                            aircraftFilename = fileInfo.FullName;
                        }
                        else if (fileInfo.Name.ToLower().StartsWith("airports_"))
                        {
                            airportsFilename = fileInfo.FullName;
                        }
                    }

                    //TXT to BGL
                    TrafficTools.TTools tmp = TrafficTools.TTools.ReadFiles(
                        aircraftFilename, airportsFilename, flightplansFilename,
                        fsVersion);

                    // Name and Filepath come from the existing file, so the compiled BGL
                    // overwrites iPlan.File in place.
                    tmp.Name = iPlan.File.Name.Replace("Traffic_", "").Replace(".bgl", "");
                    tmp.Filepath = iPlan.File.DirectoryName;
                    TrafficTools.TTools.CompileForAIFP = true;
                    tmp.WriteTrafficFile();
                    Classes.Util.AIManagerLogger.logStackTrace("Compiled to: " + iPlan.File.DirectoryName + "\\" + iPlan.File.Name);
                    GaltaRa.Utilities.Systems.Folder.Delete(AIGAIM_FOLDER_TEMP_TXT2BGL);
                }
                else if (iPlan.Flightplan.SourceType == FlighplanSourceType.ALRAZO)
                {
                    // The target file name comes from the plan's DBEntry. If DBEntry is not an
                    // InstalledFlightplanDatabaseEntry, the cast throws into the catch.
                    Classes.Util.AIManagerLogger.logStackTrace("Save to: " + Path.Combine(aigaim_addon_alrazo_directory, ((InstalledFlightplanDatabaseEntry)iPlan.DBEntry).Filename));

                    iPlan.Flightplan.FSType = FS_Selected;
                    Common.Flightplans.ALRAZO.ALRAZOSource ALRAZOSource = FlightplanExporter.ExportToALRAZO(iPlan.Flightplan);
                    ALRAZOSource.Save(Path.Combine(aigaim_addon_alrazo_directory, ((InstalledFlightplanDatabaseEntry)iPlan.DBEntry).Filename));

                    Classes.Util.AIManagerLogger.logStackTrace("Saved to: " + Path.Combine(aigaim_addon_alrazo_directory, ((InstalledFlightplanDatabaseEntry)iPlan.DBEntry).Filename));
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged. The plan's in-memory airports and activity levels may
                // already have changed.
                Classes.Util.AIManagerLogger.logStackTrace(ex.Message);
                Classes.Util.AIManagerLogger.logStackTrace(ex.StackTrace);
            }
        }

        /// <summary>
        /// Writes the plan as an ALRAZO file named by dbEntry into the ALRAZO add-on folder,
        /// registers dbEntry in that folder's FPDatabase and installs the reloaded plan. Nothing
        /// here catches exceptions, so failures reach the caller.
        /// </summary>
        internal void saveALRAZO(Flightplan flightplan, InstalledFlightplanDatabaseEntry dbEntry)
        {
            //Assign local Airports
            flightplan = changeToLocalAirports(flightplan);

            Classes.Util.AIManagerLogger.logStackTrace("Install ALRAZO-File: " + dbEntry.Filename);

            //Save new flightplan
            Common.Flightplans.ALRAZO.ALRAZOSource src = FlightplanExporter.ExportToALRAZO(flightplan);
            Classes.Util.AIManagerLogger.logStackTrace("Save ALRAZO-File: " + dbEntry.Filename);
            src.Save(Path.Combine(aigaim_addon_alrazo_directory, dbEntry.Filename));
            Classes.Util.AIManagerLogger.logStackTrace("Saved to: " + aigaim_addon_alrazo_directory);

            // Creates the FPDatabase file if it is missing and saves it empty. It is not saved
            // again after dbEntry is added below.
            if (!File.Exists(Path.Combine(aigaim_addon_alrazo_directory, Properties.Resources.AIGAIM_FPDATABASE_NAME)))
            {
                Classes.Util.AIManagerLogger.logStackTrace("Add new FPDatabase.xml to: " + aigaim_addon_alrazo_directory);
                InstalledFlightplanDatabase database = new InstalledFlightplanDatabase(Path.Combine(aigaim_addon_alrazo_directory, Properties.Resources.AIGAIM_FPDATABASE_NAME));
                LocalFlightplanDatabases.Add(database);
                database.save();
                Classes.Util.AIManagerLogger.logStackTrace("Added new FPDatabase.xml in: " + aigaim_addon_alrazo_directory);
            }

            // The folder's database is matched by the directory name that FileInfo derives from
            // the database path. Single throws if LocalFlightplanDatabases holds no database, or
            // several, for that folder.
            LocalFlightplanDatabases.Where(n => n.Directory == new FileInfo(Path.Combine(aigaim_addon_alrazo_directory, Properties.Resources.AIGAIM_FPDATABASE_NAME)).DirectoryName)
                .Single().Airlines.Add(dbEntry);


            // Reloads the ALRAZO file just written, so the installed plan reflects what is on
            // disk.
            var plan = new AIGFPFLightplan(
                  new FileInfo(Path.Combine(aigaim_addon_alrazo_directory, dbEntry.Filename)),
                  Common.Flightplans.FlightplanLoader.LoadFromALRAZO(combinedDB, airportDB, Path.Combine(aigaim_addon_alrazo_directory, dbEntry.Filename))
                );

            plan.DBEntry = dbEntry;
            InstalledFlightplans.Add(plan);

            //Airlinelogo kopieren
            saveAirlineLogo((flightplan as Flightplan_Setup).AirlineLogo, dbEntry.LogoURL.Replace("\\", "/").Split('/').Last(), dbEntry);


            // Links airports as in compileFlightplan: by ID first, then by database ICAO, else a
            // new airport is added to Airports.
            for (int i = 0; i < plan.Flightplan.Schedule.Airports.Count; i++)
            {
                Common.Aviation.Airports.Airport apt_flightplan = plan.Flightplan.Schedule.Airports[i];

                Airport_FlightSimulator apt = null;

                try
                {
                    apt = Airports.Where(x => x.ID.Equals(apt_flightplan.ID)).Single();
                }
                catch
                {
                    //Could not find airport
                }

                if (apt == null)
                {
                    try
                    {
                        apt = Airports.Where(x => x.DBEntry != null && x.DBEntry.ICAO.Equals(apt_flightplan.ID)).Single();
                    }
                    catch
                    {

                    }
                }

                if (apt != null)
                {
                    apt.Airlines.Add(plan.Flightplan);
                    plan.Flightplan.Schedule.Airports[i] = apt;
                }
                else
                {
                    Airport_FlightSimulator tmp_apt = new Airport_FlightSimulator(apt_flightplan.ID, "") { Location = apt_flightplan.Location };

                    try
                    {
                        tmp_apt.DBEntry = airportDB[tmp_apt.ID].First();
                    }
                    catch
                    {
                    }

                    plan.Flightplan.ReplaceAirport(tmp_apt, apt_flightplan.ID);

                    Airports.Add(tmp_apt);
                    tmp_apt.Airlines.Add(plan.Flightplan);
                }
            }

            foreach (Variation_Installed var in plan.Flightplan.Schedule.Variations)
            {
                try
                {
                    var.Fltsim = Fltsims.Where(n => n != null && n.Title != null && n.Title.Equals(var.Title)).Single();
                    var.Status = GaltaRa.Common.Flightplans.Configuration.Enum.Status.INSTALLED;
                }
                catch (Exception)
                {
                    Classes.Util.AIManagerLogger.logStackTrace("Unable to assign fltsim entry to: " + var.Title);
                }
            }

            // The plan is replaced only after it was added to InstalledFlightplans and linked
            // above.
            if (currentlyInstalledOnlineFlightplan != null && currentlyInstalledOnlineFlightplan.Assigned)
            {
                removeOldFlightplan(currentlyInstalledOnlineFlightplan.AssignedFlightplan, plan);
            }
            else
            {
                removeOldFlightplanByName(plan);
            }

            Classes.Util.AIManagerLogger.logStackTrace("Installed new Plan: " + flightplan.ToString());

            if (currentlyInstalledOnlineFlightplan != null)
            {
                OnlineFlightplans.Remove(currentlyInstalledOnlineFlightplan);
                currentlyInstalledOnlineFlightplan = null;
            }

        }

        internal void saveALRAZO(Flightplan_Setup flightplan)
        {
            // The entry takes the setup plan's configuration, so that configuration must be
            // present for the entry to carry one.
            InstalledFlightplanDatabaseEntry dbEntry = new Common.Flightplans.Database.InstalledFlightplanDatabaseEntry(flightplan.FlightplanConfiguration);

            // "Foo.zip" becomes "Traffic_Foo.alrazo". Only ".zip" and ".ZIP" are stripped, so
            // "Foo.Zip" becomes "Traffic_Foo.Zip.alrazo".
            dbEntry.Filename = "Traffic_" + flightplan.ZIPFilename.Replace(".zip", "").Replace(".ZIP", "") + ".alrazo";
            dbEntry.SourceURL = flightplan.ZIPSourceURL;

            // Passes the setup plan, so the Flightplan_Setup requirement for the logo in the other
            // overload is met.
            saveALRAZO(flightplan, dbEntry);
        }

    }
}
