/*
 * Keeps the MSFS visual and model-behaviour libraries current, and walks a flightplan's variations
 * to make sure each repaint is present. The version checks fill cached online and local version
 * strings on demand, treating "0.0.0" as "not read yet". The install methods delete the old
 * package folder, download a zip into the temp model folder, unzip it into the Community folder
 * and then copy the online version into the local cache. OCI_CheckRepaints decides for each
 * variation whether to reuse an installed fltsim, force a reinstall, download and install, or
 * redirect to a replacement. OCI_RepaintDownload gets the archive automatically or from the user,
 * waits until DownloadStatus reaches 100 and unzips it, with one retry. Progress goes out through
 * currentOCIFlightplan, and empty Background dispatcher invokes let the UI redraw between steps.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using GaltaRa.AIManager.Classes.Crawler;
using GaltaRa.AIManager.Classes.Exceptions;
using GaltaRa.AIManager.Classes.InstalledFlightplans;
using GaltaRa.AIManager.Classes.OCI.Flightplans.Installation;
using GaltaRa.AIManager.Classes.Updater;
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.AIManager.Properties;
using GaltaRa.AIManager.View;
using GaltaRa.Common;
using GaltaRa.Common.Aviation;
using GaltaRa.Common.Aviation.Position;
using GaltaRa.Common.FlightSimulator;
using GaltaRa.Common.FlightSimulator.Flightplans;
using GaltaRa.Common.FlightSimulator.Sounds.ATC;
using GaltaRa.Common.FlightSimulator.SimObjects;
using GaltaRa.Common.Flightplans.Configuration;
using GaltaRa.Common.Flightplans.Configuration.Enum;
using GaltaRa.Common.Flightplans.Database.Local;
using GaltaRa.Common.MSFS2020.Packages;
using GaltaRa.Databases.Hosts;
using GaltaRa.Utilities.FlightSimulator;
using GaltaRa.Utilities.Systems;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using Thread = System.Threading.Thread;

// ReSharper disable LocalizableElement

namespace GaltaRa.AIManager.Controller
{
    partial class AIManagerController
    {
        #region OCI Update Check - MSFS

        /// <summary>
        /// Returns true when the visual library must be installed again. The online version is
        /// fetched only while its cached value is still "0.0.0". The local version is read from the
        /// single installed package that matches. If no package or more than one package matches,
        /// Single throws and the method returns true without comparing versions.
        /// </summary>
        private bool OCI_MSFS_VisLibUpdateRequired()
        {
            AIManagerLogger.logStackTrace("OCI - Check MSFS VisLib");
            Package oci_VisLibPackage = null;
            if (onlineVisLibVersion_MSFS == "0.0.0")
            {
                onlineVisLibVersion_MSFS = LANVORAFilesCrawler.GetOnlineMSFSVisualLibVersion();
                AIManagerLogger.logStackTrace("\tOnline:" + onlineVisLibVersion_MSFS);
            }

            if (localVisLibVersion_MSFS == "0.0.0")
            {
                try
                {
                    // A package matches either by the configured resource name, compared
                    // case-insensitively, or by an exact title and creator pair. This lets two
                    // naming schemes count as the same library.
                    oci_VisLibPackage = MSFS_Packages.Where(n => n.Manifest.title.ToLower() == Resources.AIGAIM_OCI_ADDON_MSFS_VISUALLIB_NAME.ToLower() || (n.Manifest.title == "Effect Library" && n.Manifest.creator == "Alpha India Group")).Single();
                    localVisLibVersion_MSFS = oci_VisLibPackage.Manifest.package_version;
                    AIManagerLogger.logStackTrace("\tLocal:" + localVisLibVersion_MSFS);
                }
                catch
                {
                    return true;
                }
            }
            // This is exact string inequality, not version ordering. Any difference triggers an
            // install, including an online version lower than the local one. Once the local
            // version is cached, the package lookup above is skipped on later calls.
            if (onlineVisLibVersion_MSFS != localVisLibVersion_MSFS)
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Depends on OCI_MSFS_VisLibUpdateRequired having filled onlineVisLibVersion_MSFS, because
        /// the archive name is built from it. For example, the prefix plus "1.4.0" plus ".zip" is
        /// both the temp file name and the last segment of the download URL.
        /// </summary>
        private void OCI_MSFS_InstallVisualLibrary()
        {
            if (OCI_MSFS_VisLibUpdateRequired())
            {
                string VisualLibName = Resources.AIGAIM_OCI_ADDON_MSFS_VISUALLIB_PREFIX + onlineVisLibVersion_MSFS + ".zip";
                string DownloadURL = Settings.Default.Server_FilesURL + Resources.SERVER_OCI_ADDON_MSFS_VISUALLIB_RELATIVPATH + "/" + VisualLibName;
                AIMW.statusbarLabelProgressText.Text = "Update OCI VisLib";
                // Errors while locating or deleting the old package are swallowed. A first
                // install, where no package exists and Single throws, therefore still goes on to
                // the download.
                try
                {
                    Package oci_VisLibPackage = MSFS_Packages.Where(n => n.Manifest.title.ToLower() == Resources.AIGAIM_OCI_ADDON_MSFS_VISUALLIB_NAME.ToLower() || (n.Manifest.title == "Effect Library" && n.Manifest.creator == "Alpha India Group")).Single();
                    if (oci_VisLibPackage != null)
                    {
                        Directory.Delete(oci_VisLibPackage.Location, true);
                    }
                    if (oci_VisLibPackage != null && Directory.Exists(oci_VisLibPackage.Location))
                    {
                        Directory.Delete(oci_VisLibPackage.Location, true);
                    }
                }
                catch
                {

                }
                // The archive goes into the temp model folder first and is then extracted into
                // Community, under the library's configured directory name.
                Web.DownloadFile(DownloadURL, Path.Combine(AIGAIM_FOLDER_TEMP_MODEL, VisualLibName), null, false);
                Zip.Unzip(Path.Combine(AIGAIM_FOLDER_TEMP_MODEL, VisualLibName), Path.Combine(Settings.Default.FlightSimulator_MSFS_PackagePath, "Community", Resources.AIGAIM_OCI_ADDON_MSFS_VISUALLIB_DIRECTORY), false);
                // Caching the online version as local means a later check in the same session
                // returns false without scanning the packages again.
                localVisLibVersion_MSFS = onlineVisLibVersion_MSFS;
            }
        }

        /// <summary>
        /// Same lazy-cache and exact-comparison rules as the visual library check, applied to the
        /// model behaviour package. A missing or ambiguous package makes it return true.
        /// </summary>
        private bool OCI_MSFS_ModelBehaviourUpdateRequired()
        {
            AIManagerLogger.logStackTrace("OCI - Check Model Bahavior");
            Package oci_MSFS_ModelBehaviorPackage = null;
            if (onlineModelBehaviorVersion_MSFS == "0.0.0")
            {
                onlineModelBehaviorVersion_MSFS = LANVORAFilesCrawler.GetOnlineMSFSModelBehaviorVersion();
                AIManagerLogger.logStackTrace("\tOnline:" + onlineModelBehaviorVersion_MSFS);
            }

            if (localModelBehaviorVersion_MSFS == "0.0.0")
            {
                try
                {
                    oci_MSFS_ModelBehaviorPackage = MSFS_Packages.Where(n => n.Manifest.title.ToLower() == Resources.AIGAIM_OCI_ADDON_MSFS_MODELBEHAVIOR_NAME.ToLower() || (n.Manifest.title == "Model Behavior Library" && n.Manifest.creator == "Alpha India Group")).Single();
                    localModelBehaviorVersion_MSFS = oci_MSFS_ModelBehaviorPackage.Manifest.package_version;
                    AIManagerLogger.logStackTrace("\tLocal:" + localModelBehaviorVersion_MSFS);
                }
                catch
                {
                    return true;
                }
            }
            if (onlineModelBehaviorVersion_MSFS != localModelBehaviorVersion_MSFS)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Installs in the same order as the visual library: check, remove the old package folder,
        /// download, unzip into Community, update the cache. It relies on the check having set
        /// onlineModelBehaviorVersion_MSFS.
        /// </summary>
        private void OCI_MSFS_InstallModelBehaviour()
        {
            if (OCI_MSFS_ModelBehaviourUpdateRequired())
            {
                string Filename = Resources.AIGAIM_OCI_ADDON_MSFS_MODELBEHAVIOR_PREFIX + onlineModelBehaviorVersion_MSFS + ".zip";
                string DownloadURL = Settings.Default.Server_FilesURL + Resources.SERVER_OCI_ADDON_MSFS_MODELBEHAVIOR_RELATIVPATH + "/" + Filename;
                AIMW.statusbarLabelProgressText.Text = "Update OCI ModelBehavior";
                try
                {
                    Package oci_MSFS_ModelBehaviorPackage = MSFS_Packages.Where(n => n.Manifest.title.ToLower() == Resources.AIGAIM_OCI_ADDON_MSFS_MODELBEHAVIOR_NAME.ToLower() || (n.Manifest.title == "Model Behavior Library" && n.Manifest.creator == "Alpha India Group")).Single();
                    if (oci_MSFS_ModelBehaviorPackage != null)
                    {
                        Directory.Delete(oci_MSFS_ModelBehaviorPackage.Location, true);
                    }
                    if (oci_MSFS_ModelBehaviorPackage != null && Directory.Exists(oci_MSFS_ModelBehaviorPackage.Location))
                    {
                        Directory.Delete(oci_MSFS_ModelBehaviorPackage.Location, true);
                    }
                }
                catch
                {

                }
                Web.DownloadFile(DownloadURL, Path.Combine(AIGAIM_FOLDER_TEMP_MODEL, Filename), null, false);
                Zip.Unzip(Path.Combine(AIGAIM_FOLDER_TEMP_MODEL, Filename), Path.Combine(Settings.Default.FlightSimulator_MSFS_PackagePath, "Community", Resources.AIGAIM_OCI_ADDON_MSFS_MODELBEHAVIOR_DIRECTORY), false);
                localModelBehaviorVersion_MSFS = onlineModelBehaviorVersion_MSFS;
            }
        }
        #endregion
        #region OCI Repaint Check
        /// <summary>
        /// Handles each non-null variation that has a non-empty data set. The counter i only
        /// advances for these variations, while the displayed total is the count of all variations.
        /// The forced-reinstall step runs before the install decision so that a reset status sends
        /// the variation down the download path in the same pass.
        /// </summary>
        private void OCI_CheckRepaints(Flightplan_Setup flightplan, InstalledFlightplan oldFP, bool skipManualDownloads, bool ignoreForceReinstall)
        {
            int i = 1;
            foreach (Variation_Setup Variation in flightplan.Schedule.Variations.Where(n => n != null && !n.AircraftDataSet.IsEmpty))
            {
                AIManagerLogger.log("Check Repaint: " + Variation.Title);
                AircraftDataSet aircraftDataSet = Variation.AircraftDataSet;


                // For temp data sets, both branches look for exactly one fltsim titled with the
                // variation title plus " (TEMP)". A single match marks the variation INSTALLED and
                // binds it to that fltsim. Zero or several matches make Single throw, and the
                // variation is left unchanged.
                if (Variation.AircraftDataSet.IsTemp)
                {
                    if (Variation.Fltsim != null && !Variation.Fltsim.Title.EndsWith(" (TEMP)"))
                    {
                        Fltsim existingFltSim = null;
                        try
                        {
                            existingFltSim = Fltsims.Where(n => n.Title == Variation.Title + " (TEMP)").Single();
                        }
                        catch
                        {

                        }
                        if (existingFltSim != null)
                        {
                            Variation.Status = Status.INSTALLED;
                            Variation.Fltsim = existingFltSim;
                        }
                    }
                    else
                    {
                        Fltsim existingFltSim = null;
                        try
                        {
                            existingFltSim = Fltsims.Where(n => n.Title == Variation.Title + " (TEMP)").Single();
                        }
                        catch
                        {

                        }
                        if (existingFltSim != null)
                        {
                            Variation.Status = Status.INSTALLED;
                            Variation.Fltsim = existingFltSim;
                        }
                    }
                }
                currentOCIFlightplan.OCIStatusText = "Checking Repaint for: " + Variation.Title + " [" + i + "/" + flightplan.Schedule.Variations.Count + "]";
                // Invoking an empty delegate at Background priority blocks until the dispatcher
                // has handled its higher-priority work, so the new status text is drawn before the
                // next step.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate
                {

                }));
                // A forced reinstall removes the installed fltsim entry from the cfg and resets
                // the status to ONLINE_AVAILABLE. The branch below then downloads and installs
                // again. ignoreForceReinstall suppresses both forced paths.
                if (aircraftDataSet.AircraftSet.ForceReinstall && !ignoreForceReinstall)
                {
                    AIManagerLogger.logStackTrace(DateTime.Now + " - Reinstall Forced");
                    if (Variation.Status == Status.INSTALLED)
                    {
                        AIManagerLogger.logStackTrace(DateTime.Now + " - Remove Assigned Fltsim-Entry");
                        Variation.Fltsim.removeFromCFG(false);
                        AIManagerLogger.logStackTrace(DateTime.Now + " - Removed Assigned Fltsim-Entry");
                        Variation.Fltsim = null;
                        Variation.Status = Status.ONLINE_AVAILABLE;
                    }


                }
                else if (aircraftDataSet.AircraftSet.ForceReinstall_OnSeasonUpdate && !ignoreForceReinstall)
                {
                    // A season-based reinstall needs a previously installed flightplan to compare
                    // against. When oldFP is null it never forces, and it forces only when the
                    // stored season differs from the new configuration's season.
                    if (oldFP != null)
                    {
                        if (!oldFP.Season.Equals(flightplan.FlightplanConfiguration.Season))
                        {
                            AIManagerLogger.logStackTrace(DateTime.Now + " - Reinstall Forced");
                            if (Variation.Status == Status.INSTALLED)
                            {
                                AIManagerLogger.log(DateTime.Now + " - Remove Assigned Fltsim-Entry");
                                Variation.Fltsim.removeFromCFG(false);
                                AIManagerLogger.log(DateTime.Now + " - Removed Assigned Fltsim-Entry");
                                Variation.Fltsim = null;
                                Variation.Status = Status.ONLINE_AVAILABLE;
                            }
                        }
                    }
                }

                


                // Installed variations only get their fltsim entries updated. Non-replacement
                // variations are downloaded and then installed. Replacement variations are just
                // pointed at another variation's title and database entry.
                if (Variation.Status == Status.INSTALLED)
                {
                    OCI_UpdateFltsimEntries(aircraftDataSet);
                }
                else if (!aircraftDataSet.IsReplacement)
                {
                    currentOCIFlightplan.OCIStatusText = "Download Repaint for: " + Variation.Title + " [" + i + "/" + flightplan.Schedule.Variations.Count + "]";
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate
                    {

                    }));
                    OCI_RepaintDownload(aircraftDataSet, skipManualDownloads);
                    // The provider name comes from the host database entry for the data set URL,
                    // so that lookup must succeed here as well.
                    currentOCIFlightplan.OCIStatusText = "Install Repaint for: " + Variation.Title + "[" + i + " / " + flightplan.Schedule.Variations.Count + "]\n\nModel developed by: " + aircraftDataSet.ModelDBEntry.DeveloperName + "\nRepaint provided by: " + hostDB.findHostForURL(aircraftDataSet.URL).Name;
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate
                    {

                    }));
                    OCI_InstallRepaint(aircraftDataSet, Variation);
                }
                else if (aircraftDataSet.IsReplacement)
                {
                    // Renames the variation to "AIGAIM_" plus the replacement title, adding "
                    // (TEMP)" for temp replacements. It takes DBEntry from the first variation
                    // whose title matches with or without the prefix. For example, replacement
                    // "B738 X" gives "AIGAIM_B738 X". If nothing matches, First throws.
                    if (aircraftDataSet.Replacement.IsTemp)
                    {
                        AIManagerLogger.logStackTrace(DateTime.Now + " - " + Variation.Title + " replaced by " + aircraftDataSet.Replacement_Title + " (TEMP)");
                        Variation.Title = "AIGAIM_" + aircraftDataSet.Replacement_Title + " (TEMP)";
                        Variation.DBEntry = flightplan.Schedule.Variations.Where(n => n.Title == aircraftDataSet.Replacement_Title + " (TEMP)" || n.Title == "AIGAIM_" + aircraftDataSet.Replacement_Title + " (TEMP)").First().DBEntry;
                    }
                    else
                    {
                        AIManagerLogger.log(DateTime.Now + " - " + Variation.Title + " replaced by " + aircraftDataSet.Replacement_Title);
                        Variation.Title = "AIGAIM_" + aircraftDataSet.Replacement_Title;
                        Variation.DBEntry = flightplan.Schedule.Variations.Where(n => n.Title == aircraftDataSet.Replacement_Title || n.Title == "AIGAIM_" + aircraftDataSet.Replacement_Title).First().DBEntry;
                    }

                }

                i++;
            }
           


            
        }
        /// <summary>
        /// The download is skipped when DownloadStatus is already 100 or the archive already exists
        /// in the temp repaints folder. Extraction below still runs in either case.
        /// </summary>
        private void OCI_RepaintDownload(AircraftDataSet set, bool skipManualDownload)
        {
            if (set.DownloadStatus != 100 && !File.Exists(Path.Combine(AIGAIM_FOLDER_TEMP_REPAINTS, set.Filename)))
            {
                AIManagerLogger.logStackTrace(DateTime.Now + " - Downloading (" + set.Filename + ") from: " + set.URL);
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate
                {

                }));
                HostDBEntry host = hostDB.findHostForURL(set.URL);
                // For manual hosts, skipManualDownload throws ManualDownloadException so the
                // caller can defer the variation. Otherwise the browser opens on the URL, with
                // http upgraded to https, and a file dialog filtered to the exact file name asks
                // for the copy.
                if (host.ManualDownload)
                {
                    if (skipManualDownload)
                    {
                        throw new ManualDownloadException();
                    }

                    AIManagerLogger.logStackTrace(DateTime.Now + " - Start Download via brwoser");
                    MessageBox.Show("AIM is not able to download the file automatically.\n\nYour default browser will now open, so you can download the file manually. AIM will ask you to select the file in the following steps.");
                    Process.Start(new ProcessStartInfo(set.URL.Replace("http://", "https://")) { UseShellExecute = true });
                    MessageBox.Show("Please select your copy of the following file:\n\n" + set.Filename);
                    OpenFileDialog ofd = new OpenFileDialog
                    {
                        Filter = set.Filename + "|" + set.Filename
                    };
                    if (ofd.ShowDialog() == DialogResult.OK)
                    {
                        System.IO.FileInfo m_sourceFile = new FileInfo(ofd.FileName);
                        System.IO.File.Copy(m_sourceFile.FullName, Path.Combine(AIGAIM_FOLDER_TEMP_REPAINTS, set.Filename), true);
                        // Every data set in the configuration that shares this URL is marked as
                        // downloaded, so a shared archive is not requested again for the other
                        // variations.
                        foreach (AircraftDataSet aircraftDataSet in set.AircraftSet.FlightplanConfiguration.AircraftDataSets.Where(n => n.URL == set.URL))
                        {
                            aircraftDataSet.DownloadStatus = 100;
                        }
                    }
                    else
                    {
                        // Cancelling marks all data sets with this URL OFFLINE. The wait loop
                        // below then exits at once.
                        foreach (AircraftDataSet aircraftDataSet in set.AircraftSet.FlightplanConfiguration.AircraftDataSets.Where(n => n.URL == set.URL))
                        {
                            aircraftDataSet.Status = Status.OFFLINE;
                        }
                    }
                }
                else
                {
                    // A host whose lowercased name contains the literal, while the login check
                    // reports LOGIN_FAILED, throws ManualDownloadException instead of attempting
                    // the download.
                    if (host.Name.ToLower().Contains("avsim") && GaltaRa.Common.Logins.Provider.LoginStatusAVSIM() == GaltaRa.Common.Logins.LoginStatus.LOGIN_FAILED)
                    {
                        throw new ManualDownloadException();
                    }
                    // The download runs with FSType.FSX, and its completion is seen only through
                    // set.DownloadStatus, which the loop below polls.
                    downloadRepaint(set, FSType.FSX, set.AircraftSet.FlightplanConfiguration, true);
                }

                // Polls until DownloadStatus is 100 and leaves early if the set goes OFFLINE. Each
                // pass refreshes the progress text and yields to the dispatcher.
                while (set.DownloadStatus != 100)
                {
                    if (set.Status == Status.OFFLINE)
                    {
                        AIManagerLogger.logStackTrace(DateTime.Now + " - File offline");
                        break;
                    }
                    currentOCIFlightplan.OCIStatusText = "Download Repaint " + set.Title + " - " + set.DownloadStatus + "%\n\nModel developed by: " + set.ModelDBEntry.DeveloperName + "\nRepaint provided by: " + hostDB.findHostForURL(set.URL).Name;
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate
                    {

                    }));
                }
                AIManagerLogger.logStackTrace(DateTime.Now + " - Downloaded (" + set.Filename + ") from: " + set.URL);
            }
            else
            {
                AIManagerLogger.logStackTrace("File already downloaded: " + set.Filename);
            }




            // The extraction folder is the archive name without its extension, in three casings.
            // For example, "pack.Zip" gives "pack". If that folder already exists, extraction is
            // skipped completely.
            string tempEntryDir = Path.Combine(AIGAIM_FOLDER_TEMP_REPAINTS, set.Filename.Replace(".zip", "").Replace(".ZIP", "").Replace(".Zip", ""));
            if (!Directory.Exists(tempEntryDir))
            {
                try
                {
                    Thread.Sleep(1000);
                    Zip.Unzip(Path.Combine(AIGAIM_FOLDER_TEMP_REPAINTS, set.Filename), tempEntryDir, false);
                    AIManagerLogger.logStackTrace(DateTime.Now + " - Unziped: " + tempEntryDir);
                }
                catch
                {
                    // When the first unzip fails, the code waits, deletes the archive and resets
                    // DownloadStatus to 0 so the wait loop below runs again. It then downloads
                    // once more automatically, with the same login rule.
                    Thread.Sleep(15000);
                    AIManagerLogger.logStackTrace(DateTime.Now + " - Downloading again!");

                    File.Delete(Path.Combine(AIGAIM_FOLDER_TEMP_REPAINTS, set.Filename));
                    set.DownloadStatus = 0;
                    HostDBEntry host = hostDB.findHostForURL(set.URL);

                    if (host.Name.ToLower().Contains("avsim") && GaltaRa.Common.Logins.Provider.LoginStatusAVSIM() == GaltaRa.Common.Logins.LoginStatus.LOGIN_FAILED)
                    {
                        throw new ManualDownloadException();
                    }
                    downloadRepaint(set, FSType.FSX, set.AircraftSet.FlightplanConfiguration, true);
                    while (set.DownloadStatus != 100)
                    {
                        if (set.Status == Status.OFFLINE)
                        {
                            AIManagerLogger.logStackTrace(DateTime.Now + " - File offline");
                            break;
                        }
                        currentOCIFlightplan.OCIStatusText = "Download Repaint " + set.Title + " - " + set.DownloadStatus + "%";
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate
                        {

                        }));
                    }
                    // A second unzip failure falls back to the manual browser path, or throws when
                    // manual downloads are being skipped.
                    try
                    {
                        Thread.Sleep(1000);
                        Zip.Unzip(Path.Combine(AIGAIM_FOLDER_TEMP_REPAINTS, set.Filename), tempEntryDir, false);
                        AIManagerLogger.logStackTrace(DateTime.Now + " - Unziped: " + tempEntryDir);
                    }
                    catch
                    {
                        if (skipManualDownload)
                        {
                            throw new ManualDownloadException();
                        }

                        AIManagerLogger.logStackTrace(DateTime.Now + " - Start Download via brwoser");
                        MessageBox.Show("AIM is not able to download the file automatically.\n\nYour default browser will now open, so you can download the file manually. AIM will ask you to select the file in the following steps.");
                        Process.Start(new ProcessStartInfo(set.URL.Replace("http://", "https://")) { UseShellExecute = true });
                        MessageBox.Show("Please select your copy of the following file:\n\n" + set.Filename);
                        OpenFileDialog ofd = new OpenFileDialog
                        {
                            Filter = set.Filename + "|" + set.Filename
                        };
                        // After the user selects a file, it is copied, all data sets with the same
                        // URL are marked as downloaded, and it is unzipped directly. Cancelling
                        // leaves the extraction folder absent.
                        if (ofd.ShowDialog() == DialogResult.OK)
                        {
                            System.IO.FileInfo m_sourceFile = new FileInfo(ofd.FileName);
                            System.IO.File.Copy(m_sourceFile.FullName, Path.Combine(AIGAIM_FOLDER_TEMP_REPAINTS, set.Filename), true);
                            foreach (AircraftDataSet aircraftDataSet in set.AircraftSet.FlightplanConfiguration.AircraftDataSets.Where(n => n.URL == set.URL))
                            {
                                aircraftDataSet.DownloadStatus = 100;
                            }
                            Zip.Unzip(Path.Combine(AIGAIM_FOLDER_TEMP_REPAINTS, set.Filename), tempEntryDir, false);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
