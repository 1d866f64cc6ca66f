/*
 * Checks and repairs the installed OCI-flagged flightplans and their sim-object folders so that
 * they match the combined model database. OCI_VerifyInstalledData runs the whole pass in a fixed
 * order: sim-object cleanup and verification, an optional repaint reinstall, callsign checks,
 * archive cleanup, a status report, and, for MSFS2020 only, the package and library steps.
 * Sim-object verification rewrites each livery's texture.cfg fallbacks, drops OCI entries whose
 * database folder no longer matches, and removes fltsims whose textures are missing, which resets
 * the matching flightplan variations. The reinstall path reuses or downloads flightplan zips,
 * queues those still lacking a replacement, and passes them to OCI_BulkRepair once the user
 * confirms. Progress goes to the main window's status bar, with an empty background dispatcher
 * call after each item.
 */
using GaltaRa.AIManager.Classes.InstalledFlightplans;
using GaltaRa.AIManager.Classes.OnlineFlightplans;
using GaltaRa.AIManager.Classes.OnlineFlightplans.Developer;
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.AIManager.Properties;
using GaltaRa.AIManager.View;
using GaltaRa.Common;
using GaltaRa.Common.FlightSimulator.Flightplans;
using GaltaRa.Common.FlightSimulator.SimObjects;
using GaltaRa.Common.FlightSimulator.SimObjects.OCI;
using GaltaRa.Common.Flightplans.Configuration.Enum;
using GaltaRa.Common.Flightplans.Database.Local;
using GaltaRa.Common.Prepar3D.Addons;
using GaltaRa.Databases.Models;
using GaltaRa.Utilities.FlightSimulator;
using GaltaRa.Utilities.Systems;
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
    internal partial class AIManagerController
    {

        /// <summary>
        /// Counts variations of OCI plans that have no fltsim assigned, which are repaints expected
        /// but not present. It returns 0 when no OCI plan is installed.
        /// </summary>
        internal int OCI_AllRepaintsInstalled()
        {
            int j = 0;
            foreach (InstalledFlightplan f in InstalledFlightplans.Where(N => N.IsOCI))
                foreach (Variation_Installed v in f.Flightplan.Schedule.Variations)
                {
                    // Titles marked NO MODEL or NO PAINT are meant to fly without a repaint, so a
                    // null Fltsim on them is not counted.
                    if (v.Fltsim == null && !v.Title.Contains("NO MODEL") && !v.Title.Contains("NO PAINT"))
                    {
                        j++;
                    }
                }
            return j;
        }

        internal void OCI_VerifyInstalledData()
        {
            AIManagerLogger.log("Start OCI verification!");
            // Sim objects are verified before the prompt. The answer only decides whether missing
            // repaints are reinstalled, and every later step runs either way.
            OCI_VerifySimObjects();
            if (MessageBox.Show("Do you want to reinstall missing repaints automatically?", "Reinstall", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                OCI_ReinstallMissingFltsims();
            }
            OCI_VerifyAirlineCallsigns();
            OCI_RemoveUnusedModelArchives();
            // A failing report is logged and swallowed, so the MSFS steps and the final message
            // still run.
            try
            {
                OCI_GenerateStatusReport();
            }
            catch (Exception e)
            {
                AIManagerLogger.logStackTrace("Unable to generate Status-Report");
                AIManagerLogger.logStackTrace(e.Message);
                AIManagerLogger.logStackTrace(e.StackTrace);
            }
            // Only MSFS2020 gets the package, visual library and model behaviour steps. They have
            // already run once inside OCI_UpdateSimObjectContent during OCI_VerifySimObjects.
            if (FS_Selected == FSType.MSFS2020)
            {
                OCI_UpdateMSFSPackage();
                OCI_MSFS_InstallVisualLibrary();
                OCI_MSFS_InstallModelBehaviour();
            }
            MessageBox.Show("Verify Check done!");
        }

        /// <summary>
        /// An INSTALLED variation without NO PAINT flags its plan for reinstall when any of its
        /// model short IDs resolves for the selected simulator under the freeware-only setting. NO
        /// PAINT variations whose models do not resolve are renamed to NO MODEL, and their plan is
        /// re-exported instead.
        /// </summary>
        internal void OCI_ReinstallMissingFltsims()
        {
            AIManagerLogger.logStackTrace("Check for missing fltsim-titles");
            List<OnlineFlightplan> onlineFlightplans = new List<OnlineFlightplan>();
            List<Flightplan_Setup> faultyFlightplans = new List<Flightplan_Setup>();
            List<InstalledFlightplan> OCIInstalled = InstalledFlightplans.Where(n => n.IsOCI).ToList();
            List<InstalledFlightplan> faultyRepaints = new List<InstalledFlightplan>();
            // With no OCI plans, the double division gives positive infinity rather than throwing.
            // The loop then never runs, so the value is never used.
            double increment = (100d / OCIInstalled.Count);
            AIMW.statusbarLabelProgressText.Text = "Scan OCI Airlines";
            AIMW.statusbarProgressbar.Value = 0;
            AIMW.statusbarProgressbar.IsIndeterminate = false;
            foreach (InstalledFlightplan installed in OCIInstalled)
            {
                try
                {
                    // Reinstall takes priority: a plan flagged for reinstall is not also queued
                    // for re-export, even if some of its NO PAINT titles were renamed.
                    bool flightplanNeedsReinstall = false;
                    bool flightplanHasFaultyNoPaints = false;
                    foreach (Variation_Installed Variation_Installed in installed.Flightplan.Schedule.Variations)
                    {
                        if (Variation_Installed.Status == Status.INSTALLED)
                        {
                            if (!Variation_Installed.Title.Contains("NO PAINT"))
                            {
                                // Any exception while reading the model IDs, for example a null
                                // DBEntry, is swallowed. A flag already set before the throw stays
                                // set.
                                try
                                {
                                    foreach (string mid in Variation_Installed.DBEntry.Model_ShortIDs)
                                    {
                                        // One resolvable model is enough to mark the whole plan.
                                        if (combinedDB.getModelByFSVersion(mid, FS_Selected, Settings.Default.OCI_ONLYFREEWARE) != null)
                                        {
                                            flightplanNeedsReinstall = true;
                                        }
                                    }
                                }
                                catch { }
                            }
                            if (Variation_Installed.Title.Contains("NO PAINT"))
                            {
                                try
                                {
                                    foreach (string mid in Variation_Installed.DBEntry.Model_ShortIDs)
                                    {
                                        // For example, "ABC NO PAINT" becomes "ABC NO MODEL" in
                                        // the in-memory plan only. The change is kept on disk only
                                        // through the re-export loop below.
                                        if (combinedDB.getModelByFSVersion(mid, FS_Selected, Settings.Default.OCI_ONLYFREEWARE) == null)
                                        {
                                            flightplanHasFaultyNoPaints = true;
                                            Variation_Installed.Title = Variation_Installed.Title.Replace("NO PAINT", "NO MODEL");
                                        }
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                    if (flightplanNeedsReinstall == true)
                    {
                        // oflp stays null when SourceURL is empty and the filename does not start
                        // with Traffic_LANVORA_. Nothing is then downloaded or queued for this
                        // plan.
                        OnlineOCIReadyFlightplan oflp = null;
                        if (installed.DBEntry.SourceURL != "")
                        {
                            // The zip name and the third argument come from the installed
                            // filename. For example, "Traffic_XYZ_Test.alrazo" gives "XYZ_Test.zip"
                            // and "XYZ".
                            oflp = new OnlineOCIReadyFlightplan(installed.DBEntry.SourceURL, installed.DBEntry.Filename.Replace("Traffic_", "").Replace("bgl", "zip").Replace("alrazo", "zip"), installed.DBEntry.Filename.Replace("Traffic_", "").Split('_').First());
                            // The plan is added before any URL override, and the override changes
                            // only URL. Filename and the third constructor argument keep the
                            // values derived from the installed name.
                            onlineFlightplans.Add(oflp);
                            // Plans from these two hosts are fetched from the CDN instead. The
                            // folder is LANVORA if the name contains "_LANVORA_", and Other if it does
                            // not.
                            if (installed.DBEntry.SourceURL.ToLower().Contains("www.traffic-group.example") || installed.DBEntry.SourceURL.ToLower().Contains("homeserver.example"))
                            {
                                if (installed.DBEntry.Filename.Contains("_LANVORA_"))
                                {
                                    oflp.URL = Settings.Default.Server_FilesURL + "Flightplans/LANVORA/" + installed.DBEntry.Filename.Replace("Traffic_", "").Replace("bgl", "zip").Replace("alrazo", "zip");
                                }
                                else
                                {
                                    oflp.URL = Settings.Default.Server_FilesURL + "Flightplans/Other/" + installed.DBEntry.Filename.Replace("Traffic_", "").Replace("bgl", "zip").Replace("alrazo", "zip");
                                }
                            }
                        }
                        else if (installed.DBEntry.Filename.StartsWith("Traffic_LANVORA_"))
                        {
                            // Plans without a source URL but with a Traffic_LANVORA_ name are
                            // fetched straight from the LANVORA folder. The same derived zip name
                            // serves as the URL tail and as the local filename.
                            oflp = new OnlineOCIReadyFlightplan(Settings.Default.Server_FilesURL + "Flightplans/LANVORA/" + installed.DBEntry.Filename.Replace("Traffic_", "").Replace("bgl", "zip").Replace("alrazo", "zip"), installed.DBEntry.Filename.Replace("Traffic_", "").Replace("bgl", "zip").Replace("alrazo", "zip"), installed.DBEntry.Filename.Replace("Traffic_", "").Split('_').First());
                            onlineFlightplans.Add(oflp);
                        }
                        // Any failure while downloading, unpacking or preparing is swallowed
                        // without a log entry, and that plan is simply not queued.
                        try
                        {
                            if (oflp != null)
                            {
                                Folder.Create(AIGAIM_FOLDER_TEMP_ONLINE);
                                Flightplan_Setup fp = null;
                                // A zip already cached in the temp flightplans folder is reused.
                                // Otherwise it is downloaded to the online temp folder, unpacked
                                // from there, and copied into the cache for later runs. The copy
                                // cannot collide, because this branch runs only when the cached
                                // file is absent.
                                if (Directory.Exists(AIGAIM_FOLDER_TEMP_FLIGHTPLANS) && File.Exists(Path.Combine(AIGAIM_FOLDER_TEMP_FLIGHTPLANS, oflp.Filename)))
                                {
                                    fp = unpackZIPFlightplan(Path.Combine(AIGAIM_FOLDER_TEMP_FLIGHTPLANS, oflp.Filename), oflp.URL);
                                }
                                else
                                {
                                    download(oflp, Path.Combine(AIGAIM_FOLDER_TEMP_ONLINE, oflp.Filename));
                                    fp = unpackZIPFlightplan(Path.Combine(AIGAIM_FOLDER_TEMP_ONLINE, oflp.Filename), oflp.URL);
                                    if (!Directory.Exists(AIGAIM_FOLDER_TEMP_FLIGHTPLANS))
                                    {
                                        Directory.CreateDirectory(AIGAIM_FOLDER_TEMP_FLIGHTPLANS);
                                    }
                                    File.Copy(Path.Combine(AIGAIM_FOLDER_TEMP_ONLINE, oflp.Filename), Path.Combine(AIGAIM_FOLDER_TEMP_FLIGHTPLANS, oflp.Filename));
                                }
                                fp.ZIPSourceURL = oflp.URL;
                                preparOCIInstalltion(fp);
                                // A plan is queued when, after preparation, some installed,
                                // painted variation still has no Replacement. The break makes sure
                                // each plan is added once.
                                foreach (Variation_Setup variation in fp.Schedule.Variations)
                                {
                                    if (variation.Status == Status.INSTALLED && !variation.Title.Contains("NO PAINT") && !variation.Title.Contains("NO MODEL") && variation.AircraftDataSet.Replacement == null)
                                    {
                                        faultyFlightplans.Add(fp);
                                        break;
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else if (flightplanHasFaultyNoPaints == true)
                    {
                        faultyRepaints.Add(installed);
                    }
                }
                catch (Exception e)
                {
                    // A failing plan is logged and skipped. The progress step below still runs for
                    // it.
                    AIManagerLogger.logStackTrace("Unable to fix: " + installed);
                    AIManagerLogger.logStackTrace(e.Message);
                    AIManagerLogger.logStackTrace(e.StackTrace);
                }
                // Each plan adds an equal share, so 4 plans add 25 each and the bar ends at 100.
                AIMW.statusbarProgressbar.Value = AIMW.statusbarProgressbar.Value + increment;
                // Invoking an empty delegate at Background priority returns only after pending
                // higher-priority dispatcher work, such as layout and rendering, has run. This
                // lets the status bar repaint between items.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background,
                                          new ThreadStart(() =>
                                          {
                                          }));
            }
            AIManagerLogger.logStackTrace("Found: " + faultyFlightplans.Count + " faulty flightplans");
            // Each re-export failure is logged and the remaining plans are still written.
            foreach (var faulty in faultyRepaints)
            {
                try
                {
                    // The plan is re-exported so the NO PAINT to NO MODEL renames are kept in the
                    // addon's alrazo file.
                    var fp = GaltaRa.Common.Flightplans.FlightplanExporter.ExportToALRAZO(faulty.Flightplan);
                    // The file is written under the installed plan's own filename in the addon
                    // alrazo directory.
                    fp.Save(Path.Combine(aigaim_addon_alrazo_directory, faulty.DBEntry.Filename));
                }
                catch (Exception ec)
                {
                    AIManagerLogger.logStackTrace(ec.Message);
                    AIManagerLogger.logStackTrace(ec.StackTrace);
                }
            }
            // The prompt and the bulk repair run when at least one plan is queued.
            // Declining returns without repairing.
            if (faultyFlightplans.Count > 0)
            {
                MessageBoxResult result = MessageBox.Show("AIM needs to reinstall " + faultyFlightplans.Count + " flightplans. Do you want to continue now?", "Reinstall", MessageBoxButton.YesNo);
                if (result != MessageBoxResult.Yes)
                {
                    return;
                }
                OCI_BulkRepair(faultyFlightplans);
            }
        }

        /// <summary>
        /// Verifies every non-null sim object that has OCI information. A failure is logged and the
        /// loop moves on, but the bar advances only for objects that verified without error.
        /// </summary>
        internal void OCI_UpdateSimObjectContent()
        {
            List<SimObject> simObjects = SimObjects.Where(n => n != null && n.OCIInformation != null).ToList();
            // Zero objects give an infinite increment, but the loop then never runs.
            double increment = (100d / simObjects.Count());
            AIMW.statusbarProgressbar.IsIndeterminate = false;
            AIMW.statusbarProgressbar.Value = 0;
            AIMW.statusbarLabelProgressText.Text = "Update OCI SimObjects";
            foreach (SimObject simObject in simObjects)
            {
                try
                {
                    OCI_VerifySimObject(simObject);
                    AIMW.statusbarProgressbar.Value = AIMW.statusbarProgressbar.Value + increment;
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background,
                                              new ThreadStart(() =>
                                              {
                                              }));
                }
                catch (Exception e)
                {
                    AIManagerLogger.logStackTrace("Unable to verify: " + simObject);
                    AIManagerLogger.logStackTrace(e.Message);
                    AIManagerLogger.logStackTrace(e.StackTrace);
                }
            }
            if (FS_Selected == FSType.MSFS2020)
            {
                OCI_UpdateMSFSPackage();
                OCI_MSFS_InstallVisualLibrary();
                OCI_MSFS_InstallModelBehaviour();
            }
        }

        /// <summary>
        /// The cleanup steps run before any content update: CFG repair, entry and object removal,
        /// then splitting. Unused sim objects are removed again after the uninstall step, just
        /// before the content update.
        /// </summary>
        private void OCI_VerifySimObjects()
        {
            AIManagerLogger.logStackTrace("Start OCI SimObject verification!");
            OCI_RepairAircraftCFGs();
            OCI_RemoveUnusedEntries();
            OCI_RemoveUnusedSimObjects();
            OCI_RemoveInvalidSimObjects();
            OCI_SplitSimObjects();
            // When the addon checked by FSRebornLightsProfessionalInstalled is present, its
            // effects uninstaller is run once through cmd.exe from that addon's folder. The loop
            // stops after the first addon whose name contains the resource name, compared
            // case-insensitively.
            if (FSRebornLightsProfessionalInstalled())
            {
                foreach (AddOn addon in P3D_Addons)
                {
                    if (addon.Name.ToLower().Contains(Resources.P3DV4_ADDON_NAME_FSRebornProfessional.ToLower()))
                    {
                        // The uninstaller folder is the parent of the single Effects component
                        // path. Single throws if the addon has no Effects component or more than
                        // one, and the exception is not caught here.
                        String pathToUninstall = new FileInfo(Path.Combine(addon.Components.Where(n => n.Category == Category.Effects).Single().Path, "..", "UninstallEffects.exe")).DirectoryName;
                        String arguments = "/C \"UninstallEffects.exe Unistall_Key56453759D63\"";
                        Process proc = new Process
                        {
                            StartInfo = new ProcessStartInfo
                            {
                                CreateNoWindow = true,
                                FileName = "cmd.exe",
                                Arguments = arguments,
                                WorkingDirectory = pathToUninstall
                            }
                        };
                        // WaitForExit blocks until the uninstaller ends, so the following removal
                        // and update steps never overlap with it.
                        proc.Start();
                        proc.WaitForExit();
                        break;
                    }
                }
            }
            OCI_RemoveUnusedSimObjects();
            OCI_UpdateSimObjectContent();
            // The reset notice appears whenever the addon check still reports the addon as
            // installed after the pass.
            if (FSRebornLightsProfessionalInstalled())
            {
                MessageBox.Show("AI Light Reborn Effects has been reset during the process, please perform following steps:\n1)Close AIM\n2)Start AILRP and follow the steps\n3)Start AIM and close after startup.");
            }
        }

        /// <summary>
        /// Brings one sim object in line with the database. Normally the CFG is updated from the
        /// model of the first OCI entry, which throws when there are no entries. Otherwise the
        /// object is fetched again from SimObjects by directory, and Single throws unless exactly
        /// one object matches.
        /// </summary>
        internal void OCI_VerifySimObject(SimObject simObject)
        {
            AIManagerLogger.logStackTrace("Verify: " + simObject.Directory);
            if (!OCI_ForceModelUpdateCheckForSimObject(simObject))
            {
                OCI_UpdateCFG(simObject, combinedDB.getModelByIdentifyer(simObject.OCIInformation.Entries[0].ID));
            }
            else
            {
                //simObject is not valid anymore!
                simObject = SimObjects.Where(n => n.Directory == simObject.Directory).Single();
            }
            // The last path segment is the folder name, for example "...\Airplanes\ABC" gives
            // "ABC". It is compared with the database folder below.
            String folderName = simObject.Directory.Split('\\').Last();
            // The IDs are copied first, so removing entries from OCIInformation.Entries during the
            // loop does not disturb the iteration.
            List<String> models = new List<String>();
            if (!simObject.CFG.HasRadioSection)
            {
                simObject.CFG.AddRadioSection();
            }
            foreach (OCISimObjectEntry entry in simObject.OCIInformation.Entries)
            {
                models.Add(entry.ID);
            }
            // Any exception from reading atc_model or from checking its callsign is ignored.
            try
            {
                OCI_VerifyATCModelCallsign(simObject.CFG.GetValue("General", "atc_model").ToUpper());
            }
            catch { }
            List<OCISimObjectEntry> entriesToRemove = new List<OCISimObjectEntry>();
            List<Fltsim> fltsimsWithoutTexture = new List<Fltsim>();
            foreach (String sectionID in models)
            {

                ModelDBEntry dbEntry = combinedDB.getModelByIdentifyer(sectionID);
                // Single requires exactly one entry with this ID, so a duplicated ID throws here.
                OCISimObjectEntry ociEntry = simObject.OCIInformation.Entries.Where(x => x.ID == sectionID).Single();
                AIManagerLogger.logStackTrace("\t: " + sectionID);
                // An entry whose prefixed database folder differs from this object's folder is
                // dropped, and its fltsims are not examined.
                if (folderName != Properties.Resources.AIGAIM_OCI_ADDON_SIMOBJECT_PREFIX + dbEntry.SimObject_Foldername)
                {
                    entriesToRemove.Add(ociEntry);
                }
                else
                {
                    // The model folder and air file are filled only when empty. Non-empty values
                    // are kept even when the database differs, and nothing is written when the
                    // database value is empty too.
                    if (ociEntry.Modelfolder == null || ociEntry.Modelfolder == "")
                    {
                        if (ociEntry.Modelfolder != dbEntry.Folder)
                        {
                            simObject.UpdateOCIInformation(dbEntry.Identifyer, OCIInformationType.FOLDER, dbEntry.Folder);
                        }
                    }
                    if (ociEntry.AirFile == null || ociEntry.AirFile == "")
                    {
                        // Only the bare air file name is stored, for example "model\abc.air" gives
                        // "abc".
                        if (ociEntry.AirFile != dbEntry.Airfile.Split('\\').Last().Replace(".air", ""))
                        {
                            simObject.UpdateOCIInformation(dbEntry.Identifyer, OCIInformationType.AIR, dbEntry.Airfile.Split('\\').Last().Replace(".air", ""));
                        }
                    }
                    String localTextureDir = Path.Combine(simObject.Directory, "oci.texture_" + dbEntry.Short_Identifyer);
                    // Fltsims belong to this entry when their Description equals the entry ID.
                    foreach (Fltsim fltsim in simObject.CFG.Entries.Where(n => n.Description == ociEntry.ID))
                    {
                        if (fltsim.Callsign != null && fltsim.Callsign != "")
                        {
                            OCI_VerifyAirlineCallsign(fltsim.Callsign.ToUpper());
                        }
                        String textureDirectory = Path.Combine(simObject.Directory, "texture." + fltsim.Texture);
                        String textureCFG = Path.Combine(textureDirectory, "texture.cfg");
                        // When the model has local texture directories, a livery folder holding
                        // only texture.cfg counts as empty. Its texture.cfg then falls back first
                        // to the shared oci.texture folder and then to the model's base texture
                        // folder. Otherwise any file counts as content, and only the base fallback
                        // is written.
                        if (dbEntry.Texture_Local_Directories.Count > 0)
                        {
                            if (!Directory.Exists(textureDirectory))
                            {
                                AIManagerLogger.logStackTrace("\tNo texture directory for: " + fltsim.Title);
                                fltsimsWithoutTexture.Add(fltsim);
                            }
                            else if (Directory.GetFiles(textureDirectory).Count() == 1 && File.Exists(textureCFG))
                            {
                                AIManagerLogger.logStackTrace("\tEmpty texture directory for: " + fltsim.Title);
                                fltsimsWithoutTexture.Add(fltsim);
                            }
                            else
                            {
                                // Creating the StreamWriter with a path overwrites any existing
                                // texture.cfg rather than appending to it.
                                using (StreamWriter sw = new StreamWriter(textureCFG))
                                {
                                    sw.WriteLine("[fltsim]");
                                    sw.WriteLine("fallback.1=..\\oci.texture_" + dbEntry.Short_Identifyer);
                                    // The MSFS layout sits one level deeper, so its fallback
                                    // climbs four levels instead of three.
                                    if (FS_Selected == FSType.MSFS2020)
                                    {
                                        sw.WriteLine("fallback.2=..\\..\\..\\..\\texture");
                                    }
                                    else
                                    {
                                        sw.WriteLine("fallback.2=..\\..\\..\\texture");
                                    }
                                    sw.Close();
                                }
                            }
                        }
                        else
                        {
                            if (!Directory.Exists(textureDirectory))
                            {
                                AIManagerLogger.logStackTrace("\tNo texture directory for: " + fltsim.Title);
                                fltsimsWithoutTexture.Add(fltsim);
                            }
                            else
                            {
                                if (Directory.GetFiles(textureDirectory).Count() == 0)
                                {
                                    AIManagerLogger.logStackTrace("\tEmpty texture directory for: " + fltsim.Title);
                                    fltsimsWithoutTexture.Add(fltsim);
                                }
                                else
                                {
                                    using (StreamWriter sw = new StreamWriter(textureCFG))
                                    {
                                        sw.WriteLine("[fltsim]");
                                        if (FS_Selected == FSType.MSFS2020)
                                        {
                                            sw.WriteLine("fallback.1=..\\..\\..\\..\\texture");
                                        }
                                        else
                                        {
                                            sw.WriteLine("fallback.1=..\\..\\..\\texture");
                                        }
                                        sw.Close();
                                    }
                                }
                                // Mandatory textures are checked only in this branch. Each name
                                // must be a case-insensitive prefix of some file in the livery
                                // folder, so "fuselage" matches "Fuselage_T.dds". The first
                                // missing name marks the fltsim and ends the check.
                                if (!fltsimsWithoutTexture.Contains(fltsim))
                                {
                                    foreach (String mandatoryTextureName in dbEntry.MandatoryTextureNames)
                                    {
                                        bool textureFileFound = false;
                                        foreach (String textureFile in Directory.EnumerateFiles(textureDirectory))
                                        {
                                            if (new FileInfo(textureFile).Name.ToLower().StartsWith(mandatoryTextureName.ToLower()))
                                            {
                                                textureFileFound = true;
                                                break;
                                            }

                                        }
                                        if (!textureFileFound)
                                        {
                                            if (fltsimsWithoutTexture.Contains(fltsim))
                                            {
                                                break;
                                            }
                                            fltsimsWithoutTexture.Add(fltsim);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // A model that needs a shared local texture folder but lacks one is downloaded
                    // and its local textures copied in. A model that needs none has any existing
                    // folder deleted recursively.
                    if (dbEntry.Texture_Local_Directories.Count > 0)
                    {
                        if (!Directory.Exists(localTextureDir))
                        {
                            AIManagerLogger.logStackTrace("\tNo Local texture directory for: " + sectionID);
                            OCI_DownloadModel(dbEntry, false);
                            OCI_CopyLocalTextureFiles(dbEntry, simObject.Directory);
                            AIManagerLogger.logStackTrace("\tAdded Local texture directory for: " + sectionID);
                        }
                    }
                    else
                    {
                        if (Directory.Exists(localTextureDir))
                        {
                            Directory.Delete(localTextureDir, true);
                        }
                    }
                }
                // This runs inside the per-ID loop, so the removals gathered so far are applied
                // and the OCI information is saved after every ID.
                foreach (OCISimObjectEntry ociItem in entriesToRemove)
                {
                    simObject.OCIInformation.Entries.Remove(ociItem);
                }
                simObject.OCIInformation.Save();
            }
            // Each fltsim without usable textures is removed from the CFG. Variations with the
            // same title in the installed plans are then reset to INSTALLED with no Fltsim, which
            // OCI_AllRepaintsInstalled counts as missing. Single throws unless exactly one
            // installed plan has a variation with that title.
            foreach (Fltsim fltsim in fltsimsWithoutTexture)
            {
                AIManagerLogger.logStackTrace("\t");
                simObject.CFG.remove(fltsim, false);
                foreach (Variation_Installed variation in InstalledFlightplans.Where(n => n.Flightplan.Schedule.Variations.Count(x => x.Title == fltsim.Title) > 0).Single().Flightplan.Schedule.Variations.Where(n => n.Title == fltsim.Title))
                {
                    variation.Fltsim = null;
                    variation.Status = Status.INSTALLED;
                }
            }
        }
    }
}
