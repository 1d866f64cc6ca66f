/*
 * Reconciles the installed traffic flightplans with the simulator's airport list, its fltsim
 * entries and the online flightplan catalogue, and offers maintenance actions on flightplans and
 * aircraft.cfg files. mergeCollectedData walks every installed flightplan. It resolves each
 * schedule airport against Airports, creating airports that are not found, and rewrites airport
 * codes that resolved under another ID. It then assigns fltsims and may recompile the plan, before
 * assignOnlineInfoToLocalFlightplans marks defunct airlines and collects newer online plans as
 * replacements. The startup screen's progress bar and the main window's status bar are updated on
 * the calling thread, with an empty background-priority dispatcher call after each step so the
 * change is drawn.
 */
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.AIManager.View;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using GaltaRa.Common.Flightplans.Database;
using GaltaRa.AIManager.Classes.InstalledFlightplans;
using GaltaRa.AIManager.Classes.OnlineFlightplans;
using GaltaRa.Common.Aviation.Airports;
using GaltaRa.Common.FlightSimulator.Airports;
using GaltaRa.Common.FlightSimulator.Flightplans;
using GaltaRa.Common.FlightSimulator.SimObjects;
using GaltaRa.Common.FlightSimulator.SimObjects.Enum;
using GaltaRa.Databases.AirlineStatus;

namespace GaltaRa.AIManager.Controller
{
    internal partial class AIManagerController
    {
        #region MergeData
        private void mergeCollectedData()
        {
            // Declared outside the try so the whole merge shares one progress increment.
            double step = 0;

            try
            {
                AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - Merge Data");
                AIManagerLogger.logStackTrace("\tAirports: " + Airports.Count.ToString());
                AIManagerLogger.logStackTrace("\tFlightplans: " + InstalledFlightplans.Count.ToString());

                // Null entries are excluded from the count because the loop below skips them and
                // only advances the bar for non-null entries.
                int countFP = InstalledFlightplans.Where(x => x != null).Count();
                StartUpScreen.startupProgressBar.Value = 0;
                StartUpScreen.startupProgressBar.IsIndeterminate = false;
                StartUpScreen.startupProgressTextBlock.Text = "Merge Data";
                // With 50 non-null plans each one adds 2 to the bar, reaching 100 at the end; with
                // none the result is infinity, but nothing is ever added.
                step = 100.0 / countFP;

                foreach (InstalledFlightplan installed in InstalledFlightplans)
                {
                    if (installed != null && installed.Flightplan != null)
                    {
                        try
                        {
                            // fpChanged records whether any airport code in this plan had to be
                            // rewritten, which later decides whether a recompile is offered.
                            bool fpChanged = false;
                            List<Airport_FlightSimulator> newAPTs = new List<Airport_FlightSimulator>();
                            List<Airport_FlightSimulator> fpApts = new List<Airport_FlightSimulator>();

                            for (int i = 0; i < installed.Flightplan.Schedule.Airports.Count; i++)
                            {
                                Airport airport_fp = installed.Flightplan.Schedule.Airports[i];
                                Airport_FlightSimulator airportFS = null;

                                // The lookups form a fallback chain: First() throws when nothing
                                // matches, and a null code in a database entry throws inside
                                // Equals; either way control drops to the next lookup. The order
                                // is simulator ID, then ICAO, P3D V5, FSX and FS9 codes from the
                                // airport's DBEntry.
                                try
                                {
                                    //get airport by id
                                    airportFS = Airports.Where(n => n.ID.Equals(airport_fp.ID)).First();
                                }
                                catch
                                {
                                    try
                                    {
                                        //get airport by id defined in the flightplan
                                        airportFS = Airports.Where(n => n.DBEntry != null && n.DBEntry.ICAO.Equals(airport_fp.ID)).First();
                                    }
                                    catch
                                    {
                                        try
                                        {
                                            //get airport by id defined in the flightplan (P3D V5)
                                            airportFS = Airports.Where(n => n.DBEntry != null && n.DBEntry.P3DV5.Equals(airport_fp.ID)).First();
                                        }
                                        catch
                                        {
                                            try
                                            {
                                                //get airport by id defined in the flightplan (FSX)
                                                airportFS = Airports.Where(n => n.DBEntry != null && n.DBEntry.FSX.Equals(airport_fp.ID)).First();
                                            }
                                            catch
                                            {
                                                try
                                                {
                                                    //get airport by id defined in the flightplan (FS9)
                                                    airportFS = Airports.Where(n => n.DBEntry != null && n.DBEntry.FS9.Equals(airport_fp.ID)).First();
                                                }
                                                catch
                                                {
                                                    //no airport found. create placeholder
                                                }
                                            }
                                        }
                                    }
                                }

                                // The flightplan is recorded in the airport's Airlines whether the
                                // airport matched on its own ID or only through one of the
                                // alternative codes.
                                if (airportFS != null)
                                {
                                    //airport found
                                    fpApts.Add(airportFS);
                                    airportFS.Airlines.Add(installed.Flightplan);

                                    // A match found through ICAO, P3D V5, FSX or FS9 gives an
                                    // airport whose ID differs from the code in the schedule. For
                                    // example, a plan using the FSX code of an airport whose
                                    // simulator ID is the ICAO code gets that code replaced.
                                    if (airport_fp.ID != airportFS.ID)
                                    {
                                        AIManagerLogger.logStackTrace("Fixed Airport: Old (" + airport_fp.ID + ") -> New (" + airportFS.ID + ")");

                                        //Fix airport id in flightplan if airport was found
                                        installed.Flightplan.ReplaceAirport(airportFS, airport_fp.ID);
                                        fpChanged = true;
                                    }
                                }
                                else
                                {
                                    //airport not found => create new one
                                    Airport_FlightSimulator apt = new Airport_FlightSimulator(airport_fp.ID, string.Empty);
                                    apt.DBEntry = airport_fp.DBEntry;
                                    apt.Location = airport_fp.Location;
                                    apt.Elevation = airport_fp.Elevation;
                                    apt.Airlines.Add(installed.Flightplan);
                                    // New airports are gathered here and only added to the shared
                                    // Airports list after the whole schedule has been scanned.
                                    newAPTs.Add(apt);
                                }
                            }

                            //Add new airports to the list 
                            foreach (Airport_FlightSimulator newApt in newAPTs)
                            {
                                // Once in Airports, a placeholder is matched by ID in the first
                                // lookup when a later flightplan uses the same code, so no second
                                // placeholder is created for it.
                                Airports.Add(newApt);
                                fpApts.Add(newApt);
                            }

                            //Ensure new ids in the flightplans
                            foreach (Airport_FlightSimulator apt in fpApts)
                            {
                                try
                                {
                                    // Unlike the call above, which passed the old code from the
                                    // schedule, this passes each resolved airport with its own ID.
                                    // It covers matched and placeholder airports alike, and a
                                    // failure for one airport is logged without stopping the
                                    // others.
                                    installed.Flightplan.ReplaceAirport(apt, apt.ID);
                                }
                                catch (Exception ex)
                                {
                                    AIManagerLogger.logStackTrace("Unable to replace Airport " + apt + " in " + installed.File.Name);
                                    AIManagerLogger.logStackTrace(ex.Message);
                                    AIManagerLogger.logStackTrace(ex.StackTrace);
                                }
                            }

                            // Fltsim assignment runs for every plan, changed or not; a failure is
                            // logged and the merge of this plan continues.
                            try
                            {
                                //Assign Fltsims
                                installed.AssignFltsims(Fltsims, MissingFltsim);
                            }
                            catch (Exception ex)
                            {
                                AIManagerLogger.logStackTrace("Unable to asign fltsims: " + installed.File.Name);
                                AIManagerLogger.logStackTrace(ex.Message);
                                AIManagerLogger.logStackTrace(ex.StackTrace);
                            }

                            if (fpChanged)
                            {
                                // OCI plans are recompiled without asking the user; a recompile
                                // failure is logged and does not affect the remaining plans.
                                if (installed.IsOCI)
                                {
                                    //recompile
                                    try
                                    {
                                        recompileFlightplan(installed);
                                    }
                                    catch (Exception ex)
                                    {
                                        AIManagerLogger.logStackTrace("Unable to recompile: " + installed.File.Name);
                                        AIManagerLogger.logStackTrace(ex.Message);
                                        AIManagerLogger.logStackTrace(ex.StackTrace);
                                    }
                                }
                                else
                                {
                                    if (!installed.IsOCI)
                                    {
                                        // Checks whether all aircraft share one rotation. rot
                                        // keeps the first non-zero rotation seen. For rotations
                                        // 1,1,2 the third entry differs and the loop stops with
                                        // false. For 0,3,3 the leading 0 leaves rot at 0, the next
                                        // entry sets it to 3, and the result stays true. An empty
                                        // aircraft list also gives true.
                                        bool onlyMainRotation = true;
                                        int rot = 0;

                                        foreach (Registration item in installed.Flightplan.Schedule.Aircraft)
                                        {
                                            if (rot == 0)
                                                rot = item.Rotation;
                                            else
                                            {
                                                if (rot != item.Rotation)
                                                {
                                                    onlyMainRotation = false;
                                                    break;
                                                }
                                            }
                                        }

                                        // A non-OCI plan is only offered for recompiling when it
                                        // has a single rotation, comes from source data and the
                                        // user setting allows it; the user still has to confirm.
                                        if (onlyMainRotation && installed.Flightplan.SourceType == FlighplanSourceType.Source && Properties.Settings.Default.AIM_RecompileAirportsInNonOCIFlightplans)
                                        {
                                            if (System.Windows.MessageBox.Show("AIM has detected that some Airports in this flightplan are using invalid Airport-Codes for your setup:\n\n" + installed.File.FullName + "\n\nDo you want AIM to fix the codes and recompile the flightplan?", "Recompile Flightplan?", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                            {
                                                recompileFlightplan(installed);
                                            }
                                            else
                                                AIManagerLogger.logStackTrace("User decided not to recompile the flightplan: " + installed.File.FullName);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Catches anything thrown while merging this plan so that one broken
                            // plan does not stop the others; the progress bar is still advanced
                            // below.
                            AIManagerLogger.logStackTrace("Unable to merge: " + installed.File.Name);
                            AIManagerLogger.logStackTrace(ex.Message);
                            AIManagerLogger.logStackTrace(ex.StackTrace);
                        }

                        // The empty delegate is invoked synchronously at Background priority, so
                        // pending higher-priority dispatcher work such as rendering runs first and
                        // the new bar value becomes visible during the loop.
                        StartUpScreen.startupProgressBar.Value += step;
                        //Wait for the UI to update
                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                                                              new System.Threading.ThreadStart(() => { }));
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception here ends the loop for all remaining plans, but control still
                // continues to the online assignment below.
                AIManagerLogger.logStackTrace(ex.Message);
                AIManagerLogger.logStackTrace(ex.StackTrace);
            }

            try
            {
                // Runs even when the merge above failed; any exception it lets through is
                // discarded without logging.
                assignOnlineInfoToLocalFlightplans();
            }
            catch
            {
            }

            AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - Data Merged");
        }

        /// <summary>
        /// For each non-null installed plan, first decides whether its airline is defunct, then
        /// compares it with every online plan to collect newer versions in installed.Replacements.
        /// The plan's Season must be set for the comparison; plans without a season or marked
        /// defunct get no replacement list assigned here.
        /// </summary>
        internal void assignOnlineInfoToLocalFlightplans()
        {
            AIManagerLogger.logStackTrace("Assign Online Data");

            foreach (InstalledFlightplan installed in InstalledFlightplans.Where(n => n != null))
            {
                AIManagerLogger.logStackTrace("\tInstalled airline: " + installed.Airline);

                try
                {
                    // Airline names are compared lowercased with spaces removed, so "Air Foo" and
                    // "airfoo" count as the same airline; only entries with status Defunct mark
                    // the installed plan.
                    if (DefunctAirlines != null && DefunctAirlines.Where(n => (n.Airline.ToLower().Replace(" ", "") == installed.Airline.ToLower().Replace(" ", ""))
                                                                                && (n.Status == GaltaRa.Databases.AirlineStatus.AirlineStatus.Defunct)).Count() > 0)
                    {
                        //skip installed Fps because they are no longer in use
                        installed.Defunct = true;
                        AIManagerLogger.logStackTrace("\tdefunct");
                    }

                    if (installed.Season != null && !installed.Defunct)
                    {
                        // The replacement list is recreated on every call, so running this again
                        // does not keep replacements from an earlier run.
                        installed.Replacements = new List<OnlineFlightplan>();

                        // Representative installed plans are never compared with the online list.
                        if (OnlineFlightplans != null && OnlineFlightplans.Count > 0 && !installed.Representative && installed.Season != null)
                        {
                            foreach (OnlineFlightplan online in OnlineFlightplans)
                            {
                                try
                                {
                                    // These normalised names also drop hyphens and are used only
                                    // by the last branch below; "Air-Foo" and "Air Foo" both
                                    // become "airfoo".
                                    string _installedAirline = installed.Airline.ToLower().Replace(" ", "").Replace("-", "");
                                    string _onlineAirline = online.Airline.ToLower().Replace(" ", "").Replace("-", "");

                                    // First case: the online plan belongs to an airline marked
                                    // Bought, and the installed plan carries the old name.
                                    if (online.AirlineStatus.Status == AirlineStatus.Bought
                                        && (online.AirlineStatus.Airline.ToLower().Replace(" ", "") == installed.Airline.ToLower().Replace(" ", "")))
                                    {
                                        assignOnlineInfoToLocalFlightplan(online, installed);

                                        // These counts compare Airline names exactly, not
                                        // normalised. When exactly one installed plan has the old
                                        // name and exactly one has the new name, the old-name plan
                                        // is marked defunct; the counts guarantee that Single()
                                        // finds one element.
                                        if (InstalledFlightplans.Where(n => n != null && n.Airline == online.AirlineStatus.Airline).Count() == 1
                                            && InstalledFlightplans.Where(n => n != null && n.Airline == online.AirlineStatus.NewName).Count() == 1)
                                        {
                                            //remove local copy because there is a bought copy with a new name
                                            InstalledFlightplans.Where(n => n != null && n.Airline == online.AirlineStatus.Airline).Single().Defunct = true;
                                        }
                                    }
                                    else if (online.AirlineStatus.Status == AirlineStatus.Bought
                                        && online.AirlineStatus.NewName.ToLower().Replace(" ", "") == installed.Airline.ToLower().Replace(" ", ""))
                                    {
                                        assignOnlineInfoToLocalFlightplan(online, installed);
                                    }
                                    else if (!online.Representative && _installedAirline.Equals(_onlineAirline))
                                    {
                                        assignOnlineInfoToLocalFlightplan(online, installed);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failure with one online plan is logged and the loop moves
                                    // on to the next online plan.
                                    AIManagerLogger.log("Error while assigning " + installed.ToString() + " to " + installed.ToString() + " -> " + ex.Message);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Reached when, for example, the defunct lookup throws; the plan is logged and
                    // the loop moves on to the next installed plan.
                    AIManagerLogger.logStackTrace("Unable to check defunct status for: " + installed.Airline);
                    AIManagerLogger.logStackTrace(ex.Message);
                    AIManagerLogger.logStackTrace(ex.StackTrace);

                    continue;
                }
            }
        }

        /// <summary>
        /// Decides whether an online plan is newer than an installed one by comparing Year, then
        /// TimeOfYear, then Version, in that order. A newer plan is added to installed.Replacements
        /// and linked to the installed plan. Otherwise the online plan is flagged Outdated. For
        /// example, installed 2019 with version 2 against online 2019 with the same TimeOfYear and
        /// version 3 gives a replacement, while an equal version 2 marks the online plan outdated.
        /// installed.Replacements must already exist and both seasons must be set; the caller
        /// ensures this for the installed plan.
        /// </summary>
        private void assignOnlineInfoToLocalFlightplan(OnlineFlightplan online, InstalledFlightplan installed)
        {
            if (online.Season.Year > installed.Season.Year)
            {
                installed.Replacements.Add(online);
                online.assignToInstalledFlightplan(installed);
            }
            else if (online.Season.Year == installed.Season.Year)
            {
                if (online.Season.TimeOfYear > installed.Season.TimeOfYear)
                {
                    installed.Replacements.Add(online);
                    online.assignToInstalledFlightplan(installed);
                }
                else if (online.Season.TimeOfYear == installed.Season.TimeOfYear)
                {
                    if (online.Version > installed.Version)
                    {
                        installed.Replacements.Add(online);
                        online.assignToInstalledFlightplan(installed);
                    }
                    else
                    {
                        // Outdated is only ever set here, never cleared, so an online plan stays
                        // flagged once any installed plan compares as equal or newer.
                        online.Outdated = true;
                        AIManagerLogger.logStackTrace("\toutdated");
                    }
                }
                else
                {
                    online.Outdated = true;
                    AIManagerLogger.logStackTrace("\toutdated");
                }
            }
            else
            {
                online.Outdated = true;
                AIManagerLogger.logStackTrace("\toutdated");
            }
        }
        #endregion MergeData

        /// <summary>
        /// Deletes an installed flightplan after two confirmations: the first decides whether to
        /// delete at all, the second whether the related fltsim entries and textures go too. The
        /// plan is then unlinked from its local database and removed from InstalledFlightplans.
        /// </summary>
        internal void deleteFlightplan(InstalledFlightplan flightplan)
        {
            try
            {
                MessageBoxResult mbr = System.Windows.MessageBox.Show("Do you want to delete this traffic file?", "Delete File", MessageBoxButton.YesNo);

                if (mbr == MessageBoxResult.Yes)
                {
                    MessageBoxResult mbrFltSim = System.Windows.MessageBox.Show("Do you want to delete all related fltsim entries and textures?", "Delete File", MessageBoxButton.YesNo);

                    if (mbrFltSim == MessageBoxResult.Yes)
                        flightplan.deleteFileAndFltsim();
                    else
                        flightplan.deleteFile();

                    // Single() throws when no database, or more than one, contains the entry; that
                    // exception is swallowed so the plan is still removed from the list below.
                    if (flightplan.DBEntry != null)
                    {
                        try
                        {
                            LocalFlightplanDatabases.Where(n => n.Airlines.Contains(flightplan.DBEntry)).Single().Airlines.Remove(flightplan.DBEntry);
                        }
                        catch
                        {
                        }
                    }

                    InstalledFlightplans.Remove(flightplan);
                }
            }
            catch (Exception ex)
            {
                // If deleting the file throws, execution jumps here before the plan is removed
                // from InstalledFlightplans, so it stays in the list.
                AIManagerLogger.log("Unable to remove: " + flightplan);
                AIManagerLogger.logStackTrace(ex.Message);
                AIManagerLogger.log(ex.StackTrace);
                System.Windows.MessageBox.Show("Error while deleting the FP! See the log for more information!");
            }
        }

        /// <summary>
        /// Hands the fltsim back to the configuration file it belongs to, which writes the change.
        /// </summary>
        internal void updateFltsim(Fltsim fltsim)
        {
            fltsim.CFG.updateFltsim(fltsim);
        }

        /// <summary>
        /// Reloads every sim object's configuration against the combined database so the in-memory
        /// data matches the files on disk.
        /// </summary>
        internal void reloadSimObjects()
        {
            foreach (GaltaRa.Common.FlightSimulator.SimObjects.SimObject simObject in SimObjects)
            {
                simObject.CFG.reload(combinedDB);
            }
        }

        /// <summary>
        /// Collects aircraft and ground-traffic sim objects whose configuration has no radio
        /// section; other categories are never reported, and the list is empty when all have one.
        /// </summary>
        internal List<GaltaRa.Common.FlightSimulator.SimObjects.SimObject> checkRadioSections()
        {
            List<GaltaRa.Common.FlightSimulator.SimObjects.SimObject> simObjects = new List<GaltaRa.Common.FlightSimulator.SimObjects.SimObject>();

            foreach (GaltaRa.Common.FlightSimulator.SimObjects.SimObject simObject in SimObjects)
            {
                if (simObject.Category == Category.Aircraft || simObject.Category == Category.GroundTraffic)
                {
                    if (!simObject.CFG.HasRadioSection)
                    {
                        simObjects.Add(simObject);
                    }
                }
            }

            return simObjects;
        }

        internal void insertDefaultRadioSection(GaltaRa.Common.FlightSimulator.SimObjects.SimObject simObject)
        {
            simObject.CFG.AddRadioSection();
        }

        /// <summary>
        /// Renumbers the fltsim sections of every aircraft.cfg outside the simulator's own
        /// SimObjects folder, after the user confirms.
        /// </summary>
        internal void renumberAllFltsimSections()
        {
            MessageBoxResult msbr = System.Windows.MessageBox.Show("All aircraft.cfg files outside of the default Simulator directories will be affected by this action! Do you want to perform the renumbering?" +
                "\n\nProcede only when you are sure that there are no [ and ] outside the sectionnames in the aircraft.cfgs!", "?", MessageBoxButton.YesNo);

            if (msbr == MessageBoxResult.Yes)
            {
                AIMW.statusbarLabelProgressText.Text = "Renumbering Fltsim-Sections";
                AIMW.statusbarProgressbar.Value = 0;
                // The step is based on all sim objects, but only those outside the default folder
                // advance the bar. With 10 objects, 4 of them inside the default folder, the bar
                // ends at 60.
                double step = 100.0 / SimObjects.Count;

                foreach (GaltaRa.Common.FlightSimulator.SimObjects.SimObject simObject in SimObjects)
                {
                    // The folder test is a case-insensitive prefix match of the object's directory
                    // against FlightSimulator_Path combined with "SimObjects".
                    if (!simObject.Directory.ToLower().StartsWith(Path.Combine(Properties.Settings.Default.FlightSimulator_Path, "SimObjects").ToLower()))
                    {
                        simObject.CFG.renumberFltsims();
                        // Reloading right after renumbering keeps the loaded fltsim data in step
                        // with the rewritten file.
                        simObject.CFG.reload(combinedDB);

                        AIMW.statusbarProgressbar.Value += step;
                        //Wait for the UI to update
                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                                                              new System.Threading.ThreadStart(() => { }));
                    }
                }

                AIMW.statusbarLabelProgressText.Text = "Done!";
            }
        }

        /// <summary>
        /// Merges several installed plans into one new traffic file. The first plan fixes the
        /// simulator type, and plans of any other type are skipped. Airports are collected once per
        /// ID, all variations are appended and renumbered, and the result is compiled to a file the
        /// user picks. The list must contain at least one plan, since plans2Merge[0] is read
        /// directly.
        /// </summary>
        [Obsolete]
        internal void mergeFlightplans(List<InstalledFlightplan> plans2Merge)
        {
            AIManagerLogger.log("Start merging Flightplans");
            Flightplan_Setup fpmerged = new Flightplan_Setup(null);
            fpmerged.FSType = plans2Merge[0].Flightplan.FSType;

            foreach (InstalledFlightplan installed in plans2Merge)
            {
                if (installed.Flightplan.FSType == fpmerged.FSType)
                {
                    AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - Added: " + installed.File.FullName);
                    Flightplan_Setup fp = installed.Flightplan;

                    // Every schedule airport is cast to Airport_FlightSimulator, so an airport of
                    // any other type throws here.
                    foreach (var apt in fp.Schedule.Airports.Cast<Airport_FlightSimulator>())
                    {
                        if (fpmerged.Schedule.Airports.Where(n => n.ID == apt.ID).Count() == 0)
                        {
                            fpmerged.Schedule.Airports.Add(new Common.Aviation.Airports.Airport(apt.ID));
                        }

                        // Detaches the source plan from each airport's Airlines. This runs before
                        // the save dialog, so it happens whether or not the merge is saved.
                        apt.Airlines.Remove(fp);
                    }

                    foreach (GaltaRa.Common.FlightSimulator.Flightplans.Variation_Installed var in fp.Schedule.Variations)
                    {
                        fpmerged.Schedule.AddVariation(var);
                    }
                }
                else
                {
                    AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - Skipped (Wrong FS-Type): " + installed.File.FullName);
                    continue;
                }
            }

            // Aircraft numbers are reassigned as 1..n in variation order, so numbers taken from
            // different source plans do not collide.
            for (int i = 0; i < fpmerged.Schedule.Variations.Count; i++)
            {
                fpmerged.Schedule.Variations[i].AC_Number = i + 1;
            }

            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.FileName = "Traffic_.bgl";

            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // An existing file at the chosen path is deleted before compiling.
                if (File.Exists(sfd.FileName))
                    File.Delete(sfd.FileName);

                string dir = new FileInfo(sfd.FileName).DirectoryName;
                AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - Compile: " + sfd.FileName);

                try
                {
                    compileFlightplan(fpmerged, dir, new FileInfo(sfd.FileName).Name, fpmerged.FSType);

                    // Source files are deleted and removed from the list only after
                    // compileFlightplan returns without throwing; if it throws, the sources stay
                    // in place.
                    foreach (InstalledFlightplan installed in plans2Merge.Where(n => n.Flightplan.FSType == fpmerged.FSType))
                    {
                        installed.deleteFile();
                        InstalledFlightplans.Remove(installed);
                    }
                }
                catch (Exception ex)
                {
                    AIManagerLogger.logStackTrace(ex.Message);
                    AIManagerLogger.logStackTrace(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Finds registrations used more than once across all installed plans, skipping the
        /// airlines in the exception list (exact, case-sensitive name match). The first occurrence
        /// of each registration is remembered and every later one is reported. A registration used
        /// three times therefore yields two entries. Matching is exact string equality on the
        /// registration, and the result is sorted by registration.
        /// </summary>
        internal List<Registration> checkDoubleRegistration()
        {
            List<string> _registrations = new List<string>();
            List<Registration> _issues = new List<Registration>();
            List<string> exceptions = new List<string>() { "CSEP", "FTXGATraffic" };

            foreach (InstalledFlightplan installed in InstalledFlightplans)
            {
                if (installed != null && !exceptions.Contains(installed.Airline))
                {
                    foreach (Registration registration in installed.Flightplan.Schedule.Aircraft)
                    {
                        if (!_registrations.Contains(registration.Registration))
                        {
                            _registrations.Add(registration.Registration);
                        }
                        else
                        {
                            _issues.Add(registration);
                        }
                    }
                }
            }

            _issues = _issues.OrderBy(n => n.Registration).ToList();

            return _issues;
        }
    }
}
