/*
 * Installs online flightplan packages (OCI), either as a bulk run over chosen online plans or as a
 * bulk repair of installed plans, and both feed each plan through OCI_InstallProcess. A bulk
 * install downloads each zip into the temp online folder, unpacks it, caches a copy in the temp
 * flightplans folder and shows an installation page before calling the process. A repair opens one
 * OCIWindow per plan instead. Shared state links the steps: currentlyInstalledOnlineFlightplan
 * tells the process which earlier install to update, and the OCIBulk_Stop and OCIBulk_Cancel flags
 * pause or end a bulk run. The process checks models, repaints and airports in that order, then
 * saves ALRAZO or compiles a BGL, optionally saves a GVP file, reports missing fltsims or
 * textures, clears temp folders and deletes the cached zip. The empty Background-priority
 * Dispatcher.Invoke calls let queued higher-priority work, such as rendering, run first, so status
 * text and progress bars repaint during the long loop.
 */
using GaltaRa.AIManager.Classes.Exceptions;
using GaltaRa.AIManager.Classes.InstalledFlightplans;
using GaltaRa.AIManager.Classes.OCI.Flightplans.Installation;
using GaltaRa.AIManager.Classes.OnlineFlightplans;
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.AIManager.View;
using GaltaRa.Common.FlightSimulator.Flightplans;
using GaltaRa.Common.FlightSimulator.Sounds.ATC.GVP;
using GaltaRa.Common.Flightplans.Database;
using GaltaRa.Common.Flightplans.Database.Local;
using GaltaRa.Databases.Combined;
using GaltaRa.Textures;
using GaltaRa.Utilities;
using GaltaRa.Utilities.FlightSimulator;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace GaltaRa.AIManager.Controller
{
    /* OCI Controller - Code behind methods describing the internal OCI process */
    partial class AIManagerController
    {
        // BULK OCI
        internal void OCI_BulkInstall(List<OnlineFlightplan> selectedFps, bool skipManualDownload)
        {
            AIManagerLogger.log("Start BULK-OCI");

            // Progressbar one FP-Package
            double progressbarStepForOneFPPackage = 100.0 / selectedFps.Count;

            this.AIMW.statusbarLabelProgressText.Text = "Bulk install of " + selectedFps.Count + " airlines";
            // The status bar runs from 0 to 100 in steps of 100 divided by the plan count, for
            // example 25 per plan for 4 plans; with an empty list the step is infinite, but the
            // loop never runs, so the value stays 0.
            this.AIMW.statusbarProgressbar.Value = 0.0;
            this.AIMW.statusbarProgressbar.IsIndeterminate = false;

            try
            {
                OCIBulkInstallWindow bulkOCIWindow = new OCIBulkInstallWindow(this);
                // The bulk window's own bar counts packages rather than percent: its maximum is
                // the plan count and it goes up by one per package.
                bulkOCIWindow.progressBar.Maximum = selectedFps.Count();
                bulkOCIWindow.Show();
                // The main window stays disabled for the whole run and is enabled again after the
                // outer catch, so an error thrown outside the per-package handler still leaves it
                // usable.
                AIMW.IsEnabled = false; // Disable main window MW

                foreach (OnlineFlightplan fp in selectedFps)
                {
                    // While paused, the loop sleeps 50 ms and pumps the dispatcher each time, so
                    // the UI keeps responding and the flags can change; it leaves when Stop is
                    // cleared or Cancel is set.
                    while (OCIBulk_Stop && !OCIBulk_Cancel) { Thread.Sleep(50); Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { })); }
                    // Cancel is checked only before a package starts, so a package already
                    // installing always runs to completion. Stop also ends a pause.
                    if (OCIBulk_Cancel) { break; }

                    // Each package has its own try, so a failing package is logged and the run
                    // goes on to the next one, and the progress bars still advance for it.
                    try
                    {
                        // Install OCI FP
                        currentlyInstalledOnlineFlightplan = fp;
                        GaltaRa.Utilities.Systems.Folder.Create(AIGAIM_FOLDER_TEMP_ONLINE);
                        // The package is downloaded under its own Filename into the temp online
                        // folder and then unpacked from there, keeping its source URL.
                        download(fp, Path.Combine(AIGAIM_FOLDER_TEMP_ONLINE, fp.Filename));
                        Flightplan_Setup newFlightplan = unpackZIPFlightplan(Path.Combine(AIGAIM_FOLDER_TEMP_ONLINE, fp.Filename), fp.URL);
                        // The copy into the temp flightplans folder happens only when no file of
                        // that name is there yet, so an earlier cached zip is kept and File.Copy
                        // never meets an existing target.
                        if (!Directory.Exists(AIGAIM_FOLDER_TEMP_FLIGHTPLANS))
                        Directory.CreateDirectory(AIGAIM_FOLDER_TEMP_FLIGHTPLANS);
                        if (!File.Exists(Path.Combine(AIGAIM_FOLDER_TEMP_FLIGHTPLANS, fp.Filename)))
                        File.Copy(Path.Combine(AIGAIM_FOLDER_TEMP_ONLINE, fp.Filename), Path.Combine(AIGAIM_FOLDER_TEMP_FLIGHTPLANS, fp.Filename));
                        // OCI_InstallProcess takes the last '/' segment of this URL as the cached
                        // zip name, for example ".../ABC.zip" gives "ABC.zip", to find that cached
                        // copy and to delete it later.
                        newFlightplan.ZIPSourceURL = fp.URL;

                        preparOCIInstalltion(newFlightplan);
                        FlightplanOCI flightplanOCI = new FlightplanOCI(newFlightplan);

                        // The installation page is bound to the same FlightplanOCI whose status
                        // fields the install process updates, so the page follows each step.
                        bulkOCIWindow.pageFrame.Content = new View.OCI.Pages.Installation(flightplanOCI);
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { })); // without this the GUI didnt update for the loop number :O

                        // The target name is "Traffic_" plus the zip name with ".zip" or ".ZIP"
                        // removed, for example "ABC.zip" gives "Traffic_ABC"; the false argument
                        // keeps the normal force-reinstall handling.
                        this.OCI_InstallProcess(flightplanOCI, "Traffic_" + newFlightplan.ZIPFilename.Replace(".zip", "").Replace(".ZIP", ""), false, skipManualDownload);
                    }
                    catch (ManualDownloadException e)
                    {
                        // A ManualDownloadException, which the install process throws when skip
                        // mode meets an ALRAZO-only plan, skips only this package, and it is still
                        // counted in the progress.
                        AIManagerLogger.logStackTrace("Skip installation becuase of manual download!");
                    }
                    catch (Exception e)
                    {
                        AIManagerLogger.logStackTrace("Error while BULK-OCI: " + fp);
                        AIManagerLogger.logStackTrace(e.Message);
                        AIManagerLogger.logStackTrace(e.StackTrace);
                    }

                    // Progressbar value +1
                    this.AIMW.statusbarProgressbar.Value += progressbarStepForOneFPPackage;
                    // Advances the bulk window's package counter, matching the Maximum set from
                    // the plan count.
                    bulkOCIWindow.progressBar.Value++;
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { })); // without this the GUI didnt update for the loop number :O
                }

                // The MSFS package update runs once after the loop, not per package, and it also
                // runs after a cancel has ended the loop.
                if (FS_Selected == FSType.MSFS2020)
                    OCI_UpdateMSFSPackage();

                bulkOCIWindow.Close();

                // Both flags are reset after the window closes, so the next bulk run starts
                // neither paused nor cancelled.
                OCIBulk_Cancel = false;
                OCIBulk_Stop = false;
            }
            catch (Exception e)
            {
                AIManagerLogger.logStackTrace("Error while BULK-OCI process");
                AIManagerLogger.logStackTrace(e.Message);
                AIManagerLogger.logStackTrace(e.StackTrace);
            }


            AIMW.IsEnabled = true;
            // Refreshes the quick action buttons once the run is over, whatever its outcome.
            DisplayOCIQuickActionButtons();
        }

        // BULK OCI FIX!
        internal void OCI_BulkRepair(List<Flightplan_Setup> selectedFps)
        {
            AIManagerLogger.log("Start BULK-OCI");

            // Progressbar one FP-Package
            double progressbarStepForOneFPPackage = 100.0 / selectedFps.Count;

            this.AIMW.statusbarLabelProgressText.Text = "Bulk install of " + selectedFps.Count + " airlines";
            this.AIMW.statusbarProgressbar.Value = 0.0;
            this.AIMW.statusbarProgressbar.IsIndeterminate = false;

            try
            {
                OCIWindow OCIMW = null;
                AIMW.IsEnabled = false; // Disable main window MW

                //FORCE automatic download in BULK-MODE
                bool skipManualDownload = true;
                // A repair downloads automatically by default; only the manual-downloads setting
                // lets a repair stop for manual downloads.
                if (Properties.Settings.Default.OCI_MANUALDOWNLOADS_ALLOW)
                {
                    skipManualDownload = false;
                }

                // A repair starts from no online plan, so OCI_InstallProcess takes no plan left
                // over from an earlier install as the repaired plan's previous install.
                currentlyInstalledOnlineFlightplan = null;

                foreach (Flightplan_Setup fp in selectedFps)
                {
                    try
                    {
                        // Install OCI FP
                        FlightplanOCI flightplanOCI = new FlightplanOCI(fp);
                        // Each plan gets its own OCIWindow, which shows progress and is closed
                        // when that plan is done or fails.
                        OCIMW = new OCIWindow(flightplanOCI, this);
                        OCIMW.Show();
                        OCIMW.Focus();

                        // The target name follows the same "Traffic_" rule as a bulk install,
                        // built from the plan's own ZIPFilename.
                        this.OCI_InstallProcess(flightplanOCI, "Traffic_" + fp.ZIPFilename.Replace(".zip", "").Replace(".ZIP", ""), true, skipManualDownload); // ignoreForceReinstall = true!

                        OCIMW.Close();
                    }
                    catch (ManualDownloadException e)
                    {
                        AIManagerLogger.logStackTrace("Skip installation becuase of manual download!");

                        // Closing sits in its own try so a failed close cannot end the repair
                        // loop.
                        try { OCIMW.Close(); } catch { }
                    }
                    catch (Exception e)
                    {
                        AIManagerLogger.logStackTrace("Error while BULK-OCI: " + fp);
                        AIManagerLogger.logStackTrace(e.Message);
                        AIManagerLogger.logStackTrace(e.StackTrace);

                        try { OCIMW.Close(); } catch { }
                    }

                    // Progressbar value +1
                    this.AIMW.statusbarProgressbar.Value += progressbarStepForOneFPPackage;
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { })); // without this the GUI didnt update for the loop number :O
                }

                // As in a bulk install, the MSFS package update runs once after every plan has
                // been tried.
                if (FS_Selected == FSType.MSFS2020)
                    OCI_UpdateMSFSPackage();
            }
            catch (Exception e)
            {
                AIManagerLogger.logStackTrace("Error while BULK-OCI process");
                AIManagerLogger.logStackTrace(e.Message);
                AIManagerLogger.logStackTrace(e.StackTrace);
            }

            // Copy CFG config for paints into new user data folder
            try
            {
                // The aircraft CFG repair runs after the main try, so it also runs when the repair
                // loop failed, and it has its own error log.
                OCI_RepairAircraftCFG();
            }
            catch (Exception e)
            {
                AIManagerLogger.logStackTrace("Error while OCI_RepairAircraftCFG process");
                AIManagerLogger.logStackTrace(e.Message);
                AIManagerLogger.logStackTrace(e.StackTrace);
            }

            // The main window is enabled again even when the CFG repair failed.
            AIMW.IsEnabled = true;
        }


        /* OCI INSTALLATION PROCESS */
        internal void OCI_InstallProcess(FlightplanOCI flightplan_OCI, string filename, bool ignoreForceReinstall, bool skipManualDownload)
        {
            // Set global package variable
            currentOCIFlightplan = flightplan_OCI;

            // Get currently installed flightplan
            InstalledFlightplan currentlyInstalledFP = null;
            // Reading through a null currentlyInstalledOnlineFlightplan throws; the empty catch
            // swallows it and leaves currentlyInstalledFP null, which later skips the cleanup of
            // unused fltsims.
            try
            {
                currentlyInstalledFP = currentlyInstalledOnlineFlightplan.AssignedFlightplan;
            }
            catch { }

            // Sets the first status and pumps the dispatcher, so the page shows "Preparing..."
            // before any work starts.
            flightplan_OCI.OCIStatus = OCIStatus.READY;
            flightplan_OCI.OCIStatusText = "Preparing...";
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));


            //Sync to local packages-folder
            try
            {
                // Caches the zip, named by the last URL segment, in the temp flightplans folder if
                // it is not there yet; any failure, such as a missing source in the temp online
                // folder, is ignored.
                if (!Directory.Exists(AIGAIM_FOLDER_TEMP_FLIGHTPLANS))
                    Directory.CreateDirectory(AIGAIM_FOLDER_TEMP_FLIGHTPLANS);

                if (!File.Exists(Path.Combine(AIGAIM_FOLDER_TEMP_FLIGHTPLANS, flightplan_OCI.Flightplan.ZIPSourceURL.Split('/').ToList().Last())))
                    File.Copy(Path.Combine(AIGAIM_FOLDER_TEMP_ONLINE, flightplan_OCI.Flightplan.ZIPSourceURL.Split('/').ToList().Last()), Path.Combine(AIGAIM_FOLDER_TEMP_FLIGHTPLANS, flightplan_OCI.Flightplan.ZIPSourceURL.Split('/').ToList().Last()));
            }
            catch { }



            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
            flightplan_OCI.OCIStatus = OCIStatus.MODELS;
            flightplan_OCI.OCIStatusText = "Checking models...";
            // The model, repaint and airport checks run in this fixed order and are not wrapped in
            // a try, so anything they throw ends the install and reaches the caller.
            OCI_CheckModels(flightplan_OCI.Flightplan, skipManualDownload);
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
            flightplan_OCI.OCIStatus = OCIStatus.REPAINTS;
            flightplan_OCI.OCIStatusText = "Checking repaints...";
            // Repaints are the only check given the earlier install and the ignoreForceReinstall
            // flag.
            OCI_CheckRepaints(flightplan_OCI.Flightplan, currentlyInstalledFP, skipManualDownload, ignoreForceReinstall);
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
            flightplan_OCI.OCIStatus = OCIStatus.AIRPORTS;
            flightplan_OCI.OCIStatusText = "Checking airports...";
            OCI_CheckAirports(flightplan_OCI.Flightplan, skipManualDownload);
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));


            // Created before the branch. Filename is set per branch to ".alrazo" or ".bgl".
            InstalledFlightplanDatabaseEntry dbEntry = new InstalledFlightplanDatabaseEntry(flightplan_OCI.Flightplan.FlightplanConfiguration);

            // Only when an earlier install was found are fltsims from the old plan that the new
            // plan does not use removed, and this happens before the new plan is saved.
            if (currentlyInstalledFP != null)
                OCI_RemoveUnusedFltsimsAfterUpdate(currentlyInstalledFP.Flightplan, flightplan_OCI.Flightplan);


            // MSFS 2020 always takes the ALRAZO path and never compiles a BGL.
            if (Properties.Settings.Default.Flightplan_Compiler_UseALRAZO
               || FS_Selected == FSType.MSFS2020)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
                flightplan_OCI.OCIStatus = OCIStatus.FLIGHTPLAN;
                flightplan_OCI.OCIStatusText = "Save ALRAZO...";
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
                // ALRAZO is checked and set up before the entry is saved.
                ALRAZO_CheckAndSetup();

                // Filename and SourceURL are set before saveALRAZO, and the entry is then looked
                // up again to mark it as OCI.
                dbEntry.Filename = filename + ".alrazo";
                dbEntry.SourceURL = flightplan_OCI.Flightplan.ZIPSourceURL;
                saveALRAZO(flightplan_OCI.Flightplan, dbEntry);

                // Single throws unless saveALRAZO registered exactly one entry matching dbEntry.
                InstalledFlightplans.Where(n => n.DBEntry != null && n.DBEntry == dbEntry).Single().IsOCI = true;
            }
            else
            {
                // Stays true unless the ALRAZO-only prompt below saves the plan as ALRAZO instead.
                bool shouldCompileBGL = true;
                // If flightplan is ALRAZO only -> warn user
                if (!Properties.Settings.Default.Flightplan_Compiler_UseALRAZO && flightplan_OCI.Flightplan.FlightplanConfiguration.IsALRAZOOnly)
                {
                    // In skip mode there is no prompt. The exception makes a bulk run skip this
                    // ALRAZO-only plan.
                    if (skipManualDownload)
                        throw new ManualDownloadException();

                    // Yes saves the plan as ALRAZO exactly as the main ALRAZO branch does; No
                    // returns at once and skips the GVP save, the fltsim report and all temp
                    // cleanup.
                    if (MessageBox.Show("This is an ALRAZO-Exclusive flightplan! It can not be compiled as a BGL traffic file.\n\n Do you want to save it as ALRAZO?\n\n(If no the install process will end now!)", "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
                        flightplan_OCI.OCIStatus = OCIStatus.FLIGHTPLAN;
                        flightplan_OCI.OCIStatusText = "Save ALRAZO...";
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
                        ALRAZO_CheckAndSetup();

                        dbEntry.Filename = filename + ".alrazo";
                        dbEntry.SourceURL = flightplan_OCI.Flightplan.ZIPSourceURL;
                        saveALRAZO(flightplan_OCI.Flightplan, dbEntry);

                        InstalledFlightplans.Where(n => n.DBEntry != null && n.DBEntry == dbEntry).Single().IsOCI = true;

                        shouldCompileBGL = false;
                    }
                    else
                    {
                        return; // End install process
                    }
                }


                if (shouldCompileBGL)
                {
                    #region FSX
                    // The BGL entry name is needed by the database lookup further down, which
                    // looks for filename plus ".bgl".
                    dbEntry.Filename = filename + ".bgl";

                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
                    flightplan_OCI.OCIStatus = OCIStatus.FLIGHTPLAN;
                    flightplan_OCI.OCIStatusText = "Compiling BGL...";
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
                    // The plan's FSType is set to FSX before compiling, whichever non-MSFS
                    // simulator is selected, and the BGL goes into the addon traffic scenery
                    // location.
                    flightplan_OCI.Flightplan.FSType = FSType.FSX;
                    compileFlightplan(flightplan_OCI.Flightplan, aigaim_addon_trafficfiles_sceneryLocation, filename + ".bgl", FSType.FSX);
                    #endregion
                }
            }

            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));

            // The GVP file goes into the simulator's ATC sound directory and is never written for
            // MSFS 2020; a failure is logged and does not stop the install.
            if (Properties.Settings.Default.OCI_UseGVPFile && FS_Selected != FSType.MSFS2020)
            {
                try
                {
                    flightplan_OCI.OCIStatusText = "Save GVP File...";
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
                    AIGAIM_GVPFile.save(Path.Combine(Properties.Settings.Default.FlightSimulator_Path, Properties.Resources.FS_SOUND_ATC_DIRECTORY, Properties.Resources.AIGAIM_OCI_ADDON_GVP));
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
                }
                catch (Exception e)
                {
                    AIManagerLogger.logStackTrace("Unabale to save GVP");
                    AIManagerLogger.logStackTrace(e.Message);
                    AIManagerLogger.logStackTrace(e.StackTrace);
                }
            }


            // Check if any fltsim are missing (after the installation process!)
            try
            {
                // Finds the compiled BGL entry in the local database for the addon traffic
                // directory; when no single entry has that name, as after an ALRAZO save, Single
                // throws and the empty catch skips the whole report.
                InstalledFlightplanDatabaseEntry entry = LocalFlightplanDatabases.Where(n => n.Directory == aigaim_addon_trafficfiles_sceneryLocation).Single().Airlines.Where(n => n.Filename == filename + ".bgl").Single();
                InstalledFlightplans.Where(n => n.DBEntry != null && n.DBEntry == entry).Single().IsOCI = true;
                // The plan holds the entry compileFlightplan made; the report and cleanup use it.
                dbEntry = entry;
                bool hasErrors = false;
                string errorMessage = "";
                foreach (Variation_Installed variation in InstalledFlightplans.Where(n => n.DBEntry != null && n.DBEntry == dbEntry).Single().Flightplan.Schedule.Variations)
                {
                    // A variation without a fltsim is an error unless its title contains "NO
                    // PAINT"; all problems are gathered into one message instead of one box per
                    // variation.
                    if (variation.Fltsim == null && !variation.Title.Contains("NO PAINT"))
                    {
                        hasErrors = true;
                        errorMessage += "Fltsim missing: " + variation.Title + "\n";
                    }
                    else if (variation.Fltsim != null)
                    {
                        // The fltsim is checked against its model from the combined database, and
                        // only errors whose key is "TEXTURE", in any case, are reported.
                        variation.Fltsim.CheckForErrors(combinedDB.getModelByIdentifyer(variation.Fltsim.Description), FS_Selected);
                        if (variation.Fltsim.Errors.Where(n => n.KeyName.ToUpper() == "TEXTURE").Count() > 0)
                        {
                            hasErrors = true;
                            errorMessage += "Missing texture: " + variation.Title + "\n";
                        }
                    }
                }
                if (hasErrors)
                {
                    MessageBox.Show(errorMessage, "ERROR!", MessageBoxButton.OK);
                }
            }
            catch
            {
                // Nothing
            }


            // Removing temp model folder
            try
            {
                // Deletes only the subfolders of the temp model folder, so files lying directly in
                // it stay; errors are ignored.
                foreach (string dir in Directory.GetDirectories(AIGAIM_FOLDER_TEMP_MODEL))
                    Directory.Delete(dir, true);
            }
            catch { }

            // Removing temp repaint folder
            try
            {
                // Same cleanup for the temp repaint folder: subfolders are removed and any error
                // is ignored.
                foreach (string dir in Directory.GetDirectories(AIGAIM_FOLDER_TEMP_REPAINTS))
                    Directory.Delete(dir, true);
            }
            catch { }

            //Delete .zip-Package in MSFS-packages folder
            try
            {
                // The cached zip in the temp flightplans folder is deleted only when no variation
                // title contains "NO MODEL" and no fltsim is missing outside "NO PAINT" titles;
                // texture errors do not keep it.
                Schedule_Installed scheduleInstalledTest = InstalledFlightplans.Where(n => n.DBEntry != null && n.DBEntry == dbEntry).Single().Flightplan.Schedule;
                bool hasTemplatePaints = false;
                bool hasErrors = false;
                foreach (Variation_Installed variation in scheduleInstalledTest.Variations)
                {
                    if (variation.Title.Contains("NO MODEL"))
                    {
                        hasTemplatePaints = true;
                    }
                    else if (variation.Fltsim == null && !variation.Title.Contains("NO PAINT"))
                    {
                        hasErrors = true;
                    }
                }
                if (!hasTemplatePaints && !hasErrors)
                {
                    File.Delete(Path.Combine(AIGAIM_FOLDER_TEMP_FLIGHTPLANS, flightplan_OCI.Flightplan.ZIPSourceURL.Split('/').ToList().Last()));
                }
            }
            catch { }
        }
    }
}
