using GaltaRa.AIManager.Classes.Exceptions;
using GaltaRa.AIManager.Classes.InstalledFlightplans;
using GaltaRa.AIManager.Classes.OCI.Airports;
using GaltaRa.AIManager.Classes.OnlineFlightplans;
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.AIManager.Properties;
using GaltaRa.AIManager.View;
using GaltaRa.Common.FlightSimualator.SceneryBGL;
using GaltaRa.Common.FlightSimulator.Airports;
using GaltaRa.Common.FlightSimulator.Flightplans;
using GaltaRa.Common.FlightSimulator.SimObjects;
using GaltaRa.Common.FlightSimulator.SimObjects.OCI;
using GaltaRa.Common.Flightplans.Airports;
using GaltaRa.Common.Flightplans.Configuration;
using GaltaRa.Common.Flightplans.Configuration.Enum;
using GaltaRa.Databases.Hosts;
using GaltaRa.Databases.Models;
using GaltaRa.Textures.Converter;
using GaltaRa.Utilities.FlightSimulator;
using GaltaRa.Utilities.Systems;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Xml;

namespace GaltaRa.AIManager.Controller
{
    /* OCI Controller - flightplan, airport and model update steps of the OCI process */
    internal partial class AIManagerController
    {
        #region OCI Flightplans
        /// <summary>
        /// One-click install of a flightplan from the installation window: the plan is prepared and
        /// shown in the OCI window, whose Install button runs OCI_InstallProcess.
        /// </summary>
        internal void oneclickInstall(Flightplan_Setup flightplan)
        {
            AIManagerLogger.log("Start OCI for: " + flightplan.ZIPFilename);
            preparOCIInstalltion(flightplan);
            // Same target name as the bulk install, e.g. "ABC.zip" gives "Traffic_ABC".
            OCIWindow ociWindow = new OCIWindow(flightplan, "Traffic_" + flightplan.ZIPFilename.Replace(".zip", "").Replace(".ZIP", ""), this);
            ociWindow.ShowDialog();
            DisplayOCIQuickActionButtons();
        }

        /// <summary>
        /// Links each variation to the OCI fltsim it will use before the install. Variations without a
        /// repaint become "(NO PAINT)", those whose model is missing for the simulator "(NO MODEL)".
        /// The others get the OCI title; an existing fltsim of that title (or its TEMP copy) marks
        /// them INSTALLED, otherwise they wait for download.
        /// </summary>
        private void preparOCIInstalltion(Flightplan_Setup flightplan)
        {
            foreach (Variation_Setup variation in flightplan.Schedule.Variations.Where(n => n != null))
            {
                // A variation the configuration lists no aircraft for gets an empty data set, which
                // the install steps skip. Replacements are resolved by OCI_CheckRepaints.
                if (variation.AircraftDataSet == null)
                    variation.AircraftDataSet = new AircraftDataSet() { Title = variation.Title };
                if (variation.AircraftDataSet.IsReplacement)
                    continue;
                // As in OCI_ReinstallMissingFltsims, a model counts when the simulator (and the
                // freeware setting) has one of its short ID; payware is swapped later by OCI_CheckModels.
                ModelDBEntry model = combinedDB.getModelByIdentifyer(variation.AircraftDataSet.Modelidentifyer);
                if (!variation.AircraftDataSet.IsEmpty && (model == null || combinedDB.getModelByFSVersion(model.Short_Identifyer, FS_Selected, Settings.Default.OCI_ONLYFREEWARE) == null))
                {
                    AIManagerLogger.logStackTrace("No model for: " + variation.Title + " (" + variation.AircraftDataSet.Modelidentifyer + ")");
                    variation.Title = variation.Title.Replace(Resources.AIGAIM_OCI_ADDON_SIMOBJECT_PREFIX, "") + " (NO MODEL)";
                    variation.AircraftDataSet = new AircraftDataSet() { Title = variation.Title };
                    variation.Status = Status.UNABLE_TO_COMPILE;
                    continue;
                }
                if (variation.AircraftDataSet.IsEmpty)
                {
                    if (!variation.Title.Contains("NO PAINT") && !variation.Title.Contains("NO MODEL"))
                        variation.Title = variation.Title.Replace(Resources.AIGAIM_OCI_ADDON_SIMOBJECT_PREFIX, "") + " (NO PAINT)";
                    variation.Status = Status.UNABLE_TO_COMPILE;
                    continue;
                }
                if (!variation.Title.StartsWith(Resources.AIGAIM_OCI_ADDON_SIMOBJECT_PREFIX))
                    variation.Title = Resources.AIGAIM_OCI_ADDON_SIMOBJECT_PREFIX + variation.Title;
                variation.Fltsim = Fltsims.FirstOrDefault(n => n.Title == variation.Title || n.Title == variation.Title + " (TEMP)");
                variation.Status = variation.Fltsim != null ? Status.INSTALLED : Status.ONLINE_AVAILABLE;
            }
        }

        /// <summary>
        /// Installs every online flightplan that is assigned to an installed plan as its newer
        /// version, the same list the OCI overview reports as outdated.
        /// </summary>
        internal void OCI_UpdateAllFlightplans()
        {
            List<OnlineFlightplan> updates = OnlineFlightplans.Where(n => n.Assigned).ToList();
            AIManagerLogger.log("Update OCI flightplans: " + updates.Count);
            if (updates.Count > 0)
                OCI_BulkInstall(updates, !Settings.Default.OCI_MANUALDOWNLOADS_ALLOW);
        }

        /// <summary>
        /// Compiles every installed OCI flightplan again, e.g. after the activity level or the
        /// installed airports have changed.
        /// </summary>
        internal void OCI_RecompileAllFlightplans()
        {
            List<InstalledFlightplan> ociFlightplans = InstalledFlightplans.Where(n => n != null && n.IsOCI).ToList();
            AIMW.statusbarLabelProgressText.Text = "Recompile OCI flightplans";
            AIMW.statusbarProgressbar.IsIndeterminate = false;
            AIMW.statusbarProgressbar.Value = 0;
            foreach (InstalledFlightplan installedFlightplan in ociFlightplans)
            {
                recompileFlightplan(installedFlightplan);
                AIMW.statusbarProgressbar.Value += 100d / ociFlightplans.Count;
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
            }
            AIMW.statusbarLabelProgressText.Text = "Recompiled " + ociFlightplans.Count + " OCI flightplans";
        }

        /// <summary>
        /// Removes the OCI fltsims of the old plan that the new plan does not use any more and
        /// that no other OCI flightplan uses.
        /// </summary>
        private void OCI_RemoveUnusedFltsimsAfterUpdate(Flightplan_Installed oldFlightplan, Flightplan_Setup newFlightplan)
        {
            List<string> used = newFlightplan.Schedule.Variations.Where(n => n != null).Select(n => n.Title).ToList();
            used.AddRange(InstalledFlightplans.Where(n => n.IsOCI && n.Flightplan != oldFlightplan).SelectMany(n => n.Flightplan.Schedule.Variations).Select(n => n.Title));
            foreach (Variation_Installed variation in oldFlightplan.Schedule.Variations.Where(n => n.Fltsim != null && n.Fltsim.Title.StartsWith(Resources.AIGAIM_OCI_ADDON_SIMOBJECT_PREFIX)))
            {
                if (used.Contains(variation.Fltsim.Title) || used.Contains(variation.Fltsim.Title.Replace(" (TEMP)", "")))
                    continue;
                AIManagerLogger.logStackTrace("\tRemove unused Fltsim: " + variation.Fltsim.Title);
                variation.Fltsim.removeFromCFG(false);
                variation.Fltsim = null;
            }
        }

        /// <summary>
        /// Offsets of the traffic records in a traffic BGL, one flight plan each, so every record
        /// can be looked up in the flightplan database.
        /// </summary>
        private List<long> collectFileOffsetsFrom(FileInfo file)
        {
            return TrafficTools.TTools.GetRecordOffsets(file.FullName);
        }
        #endregion

        #region OCI Airports
        /// <summary>
        /// Installs an airport data set: its AFD files from the folder of the airport set file into
        /// the OCI airport scenery (textures into its texture folder), its AIGTC airport XML into the AIGTC folder, and records it in the
        /// installed-airport database.
        /// </summary>
        private void OCI_InstallAirport(AirportDataSet airportDataSet, Airport_FlightSimulator airport, bool skipManualDownload)
        {
            AIManagerLogger.logStackTrace("Install Airport: " + airportDataSet.AirportSet.AirportID + " (" + airportDataSet.Version + ")");
            currentOCIFlightplan.OCIStatusText = "Install Airport: " + airportDataSet.AirportSet.AirportID;
            try
            {
                string setURL = OnlineAirports.Where(n => n.AirportSet == airportDataSet.AirportSet).First().URL;
                string baseURL = setURL.Substring(0, Math.Max(setURL.LastIndexOf('/'), setURL.LastIndexOf('\\')) + 1);
                foreach (string file in airportDataSet.AFD_NeededFiles)
                {
                    string target = Path.Combine(file.ToLower().EndsWith(".bgl") ? aigaim_addon_airports_sceneryLocation : aigaim_addon_airports_textureLocation, file.Split('\\').Last());
                    OCI_DownloadAirportFile(baseURL + file.Replace('\\', '/'), target, skipManualDownload);
                    if (target.ToLower().EndsWith(".bgl"))
                        airport.AddBGL(new AirportBGLInfo() { Code = airportDataSet.AirportSet.AirportID, Path = target, IsAddon = true });
                }
                if (airportDataSet.AIGTC_AirportXML_SourceURL != null && airportDataSet.AIGTC_AirportXML_SourceURL != "")
                {
                    Folder.Create(aigaim_addon_aigtc_airports_directory);
                    OCI_DownloadAirportFile(airportDataSet.AIGTC_AirportXML_SourceURL, Path.Combine(aigaim_addon_aigtc_airports_directory, airportDataSet.AIGTC_AirportXML_SourcePath.Split('\\').Last()), skipManualDownload);
                }
                installedAirportDatabase_OCI.Entries.Add(new InstalledAirportDatabaseEntry(airportDataSet));
                installedAirportDatabase_OCI.Save();
            }
            catch (ManualDownloadException)
            {
                throw;
            }
            catch (Exception e)
            {
                // A failed airport is left out of the database, so the next install tries it again.
                AIManagerLogger.logStackTrace("Unable to install airport: " + airportDataSet.AirportSet.AirportID);
                AIManagerLogger.logStackTrace(e.Message);
                AIManagerLogger.logStackTrace(e.StackTrace);
            }
        }

        /// <summary>
        /// Downloads one airport file. A host that allows no automatic download throws
        /// ManualDownloadException when manual downloads are skipped; otherwise the browser opens and
        /// the user selects the downloaded file.
        /// </summary>
        private void OCI_DownloadAirportFile(string url, string target, bool skipManualDownload)
        {
            HostDBEntry host = hostDB.findHostForURL(url);
            if (host == null || !host.ManualDownload)
            {
                Web.DownloadFile(Web.AdjustURL(url), target, null, false);
                return;
            }
            if (skipManualDownload)
                throw new ManualDownloadException();
            MessageBox.Show("AIM is not able to download the file automatically.\n\nYour default browser will now open, so you can download the file manually. AIM will ask you to select the file in the following steps.");
            Process.Start(new ProcessStartInfo(url.Replace("http://", "https://")) { UseShellExecute = true });
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog() { Filter = new FileInfo(target).Name + "|" + new FileInfo(target).Name };
            if (openFileDialog.ShowDialog() == true)
                File.Copy(openFileDialog.FileName, target, true);
        }
        #endregion

        #region OCI Content
        /// <summary>
        /// Rewrites layout.json and manifest.json of the MSFS OCI package, so MSFS loads the files
        /// added or removed by the OCI.
        /// </summary>
        internal void OCI_UpdateMSFSPackage()
        {
            try
            {
                aigaim_package.Update();
                AIManagerLogger.logStackTrace("Updated MSFS package: " + aigaim_package.Location);
            }
            catch (Exception e)
            {
                AIManagerLogger.logStackTrace("Unable to update MSFS package");
                AIManagerLogger.logStackTrace(e.Message);
                AIManagerLogger.logStackTrace(e.StackTrace);
            }
        }

        /// <summary>
        /// Converts every OCI texture (shared, local and livery folders) to the compression and size
        /// the simulator needs, as a model install does.
        /// </summary>
        internal void OCI_VerifyTextureFormat()
        {
            List<string> textureDirectories = new List<string>() { aigaim_addon_textureLocation };
            foreach (SimObject simObject in SimObjects.Where(n => n != null && n.OCIInformation != null))
                textureDirectories.AddRange(Directory.EnumerateDirectories(simObject.Directory, "*texture*"));
            AIMW.statusbarLabelProgressText.Text = "Verify OCI texture format";
            AIMW.statusbarProgressbar.IsIndeterminate = false;
            AIMW.statusbarProgressbar.Value = 0;
            foreach (string textureDirectory in textureDirectories.Where(n => n != null && Directory.Exists(n)))
            {
                try
                {
                    AIManagerLogger.logStackTrace("Verify textures: " + textureDirectory);
                    // FSX/P3D always get MIPs and 2048 pixels, MSFS only when the setting asks.
                    TextureConverter.ConvertDirectoryToBestCompression(textureDirectory, FSGameEngine != FSGameEngine.MSFS);
                    if (FSGameEngine != FSGameEngine.MSFS || Settings.Default.OCI_MSFS_Use2048Texture)
                        TextureConverter.ReduceDirectoryTo2048Pixels(textureDirectory, FSGameEngine != FSGameEngine.MSFS);
                }
                catch (Exception e)
                {
                    AIManagerLogger.logStackTrace("Unable to verify textures: " + textureDirectory);
                    AIManagerLogger.logStackTrace(e.Message);
                }
                AIMW.statusbarProgressbar.Value += 100d / textureDirectories.Count;
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
            }
            MessageBox.Show("Texture check done!");
        }

        /// <summary>
        /// Removes OCI SimObjects that cannot be verified or flown: no OCI entry, no aircraft.cfg or
        /// no model folder. Their variations become NotInstalled.
        /// </summary>
        internal void OCI_RemoveInvalidSimObjects()
        {
            AIManagerLogger.logStackTrace(DateTime.Now + " Remove invalid OCI-SimObjects");
            foreach (SimObject simObject in SimObjects.Where(n => n != null && n.OCIInformation != null && (n.OCIInformation.Entries.Count == 0 || !File.Exists(Path.Combine(n.Directory, "aircraft.cfg")) || !Directory.EnumerateDirectories(n.Directory, "model*").Any())).ToList())
            {
                foreach (Variation_Installed variation in InstalledFlightplans.Where(n => n.IsOCI).SelectMany(n => n.Flightplan.Schedule.Variations).Where(n => n.Fltsim != null && n.Fltsim.CFG != null && n.Fltsim.CFG.SimObject == simObject))
                {
                    variation.Fltsim = null;
                    variation.Status = Status.NotInstalled;
                }
                OCI_RemoveUnusedSimObject(simObject);
                AIManagerLogger.logStackTrace("\t" + simObject);
            }
        }

        /// <summary>
        /// Moves each model whose database folder differs from the SimObject it sits in into its own
        /// SimObject, together with its fltsims and their texture folders.
        /// </summary>
        internal void OCI_SplitSimObjects()
        {
            AIManagerLogger.logStackTrace(DateTime.Now + " Split OCI-SimObjects");
            foreach (SimObject simObject in SimObjects.Where(n => n != null && n.OCIInformation != null).ToList())
            {
                foreach (OCISimObjectEntry entry in simObject.OCIInformation.Entries.ToList())
                {
                    ModelDBEntry model = combinedDB.getModelByIdentifyer(entry.ID);
                    string targetDirectory = model == null ? null : Path.Combine(aigaim_addon_airplanesLocation, Resources.AIGAIM_OCI_ADDON_SIMOBJECT_PREFIX + model.SimObject_Foldername);
                    if (model == null || simObject.Directory == targetDirectory)
                        continue;
                    try
                    {
                        AIManagerLogger.logStackTrace("\tMove " + entry.ID + " to " + targetDirectory);
                        List<Fltsim> fltsims = simObject.CFG.Entries.Where(n => n.Description == entry.ID).ToList();
                        OCI_DownloadModel(model, false);
                        OCI_InstallModel(model);
                        SimObject target = SimObjects.Where(n => n.Directory == targetDirectory).Single();
                        foreach (Fltsim fltsim in fltsims)
                        {
                            string textureDirectory = Path.Combine(simObject.Directory, "texture." + fltsim.Texture);
                            if (Directory.Exists(textureDirectory) && !Directory.Exists(Path.Combine(targetDirectory, "texture." + fltsim.Texture)))
                                Directory.Move(textureDirectory, Path.Combine(targetDirectory, "texture." + fltsim.Texture));
                            simObject.CFG.remove(fltsim, true);
                            target.CFG.addNewAircraft(fltsim);
                        }
                        target.CFG.backupAndSave();
                        simObject.OCIInformation.Entries.Remove(entry);
                        simObject.OCIInformation.Save();
                    }
                    catch (Exception e)
                    {
                        AIManagerLogger.logStackTrace("Unable to split: " + simObject);
                        AIManagerLogger.logStackTrace(e.Message);
                        AIManagerLogger.logStackTrace(e.StackTrace);
                    }
                }
            }
        }

        /**
         * VOICEPACK
         */
        private void OCI_VerifyAirlineCallsign(string callsign)
        {
            if (AIGAIM_GVPFile == null)
                return;

            if (AIGAIM_GVPFile.IsIdentifierIsAlreadyInstalled("AIRLINE " + callsign))
                return;

            // The first online modification file carrying the identifier is applied.
            var mod = OnlineEVPModifications.SelectMany(n => n.Modifications).FirstOrDefault(x => x.Identifier == "AIRLINE " + callsign.ToUpper());
            if (mod == null)
                return;
            Common.FlightSimulator.Sounds.ATC.GVP.GVPFile.AddEVPModification(AIGAIM_GVPFile, AIGAIM_GVPFile, mod);
            AIManagerLogger.logStackTrace($"Added Callsign: {callsign}");
        }

        private void OCI_VerifyAirlineCallsigns()
        {
            AIManagerLogger.logStackTrace("Verify OCI airline callsigns");
            foreach (string callsign in SimObjects.Where(n => n != null && n.OCIInformation != null).SelectMany(n => n.CFG.Entries).Where(n => n.Callsign != null && n.Callsign != "").Select(n => n.Callsign.ToUpper()).Distinct().ToList())
                OCI_VerifyAirlineCallsign(callsign);
        }

        private void OCI_DownloadProgress(object sender, DownloadProgressChangedEventArgs e)
        {
            currentOCIFlightplan.CurrentDownloadProgress = e.ProgressPercentage;
        }
        #endregion

        #region OCI Model Update
        // The model files of the old format are removed, then the new model is copied or converted
        // from AIGAIM_FOLDER_TEMP_MODEL as on a first install.
        private void OCI_UpdateModel_Model_MDLtoMDL(ModelDBEntry modelDBEntry, SimObject simObject, string modelDir)
        {
            foreach (string file in Directory.EnumerateFiles(modelDir, "*.mdl").ToList())
                File.Delete(file);
            OCI_UpdateModel_CopyModel(modelDBEntry, modelDir);
        }

        private void OCI_UpdateModel_Model_MDLtoglTF(ModelDBEntry modelDBEntry, SimObject simObject, string modelDir)
        {
            OCI_UpdateModel_Model_MDLtoMDL(modelDBEntry, simObject, modelDir);
        }

        private void OCI_UpdateModel_Model_glTFtoglTF(ModelDBEntry modelDBEntry, SimObject simObject, string modelDir)
        {
            foreach (string file in Directory.EnumerateFiles(modelDir).Where(n => n.ToLower().EndsWith(".xml") || n.ToLower().EndsWith(".gltf") || n.ToLower().EndsWith(".bin")).ToList())
                File.Delete(file);
            OCI_UpdateModel_CopyModel(modelDBEntry, modelDir);
        }

        /// <summary>
        /// Copies the model (a .mdl, or a .xml with the gltf/bin pair of each LOD) or converts it with
        /// its conversion file, then writes model.cfg.
        /// </summary>
        private void OCI_UpdateModel_CopyModel(ModelDBEntry modelDBEntry, string modelDir)
        {
            FileInfo source = new FileInfo(Path.Combine(AIGAIM_FOLDER_TEMP_MODEL, modelDBEntry.MDLFile));
            if (modelDBEntry.ConversionFile != null && modelDBEntry.ConversionFile != "")
            {
                string conversionFile = Path.Combine(AIGAIM_FOLDER_TEMP_MODEL, modelDBEntry.ConversionFile);
                ModelConverter.ModelConverter.ConvertMDLToMDL(source.FullName, conversionFile, conversionFile.Replace(".dat", "_operator.dat"), Path.Combine(modelDir, source.Name));
            }
            else
            {
                File.Copy(source.FullName, Path.Combine(modelDir, source.Name), true);
                if (source.Name.ToLower().EndsWith(".xml"))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(source.FullName);
                    foreach (XmlNode lod in doc.GetElementsByTagName("LOD"))
                    {
                        string modelFile = lod.Attributes["ModelFile"].Value;
                        File.Copy(Path.Combine(source.DirectoryName, modelFile), Path.Combine(modelDir, modelFile), true);
                        File.Copy(Path.Combine(source.DirectoryName, modelFile.ToLower().Replace(".gltf", ".bin")), Path.Combine(modelDir, modelFile.ToLower().Replace(".gltf", ".bin")), true);
                    }
                }
            }
            using (StreamWriter sw = new StreamWriter(Path.Combine(modelDir, "model.cfg"), false, System.Text.Encoding.Default))
            {
                sw.WriteLine("[models]");
                sw.WriteLine("normal = " + modelDBEntry.MDLFile.Split('\\').Last().Replace(".MDL", "").Replace(".mdl", ""));
            }
            AIManagerLogger.logStackTrace("\tModel updated: " + Path.Combine(modelDir, source.Name));
        }

        /// <summary>
        /// Replaces the model's .air file and points its fltsims at the new one.
        /// </summary>
        private void OCI_UpdateModel_FDE_AIR(ModelDBEntry modelDBEntry, SimObject simObject, string directory)
        {
            OCISimObjectEntry entry = simObject.OCIInformation.Entries.First(n => n.ID == modelDBEntry.Identifyer || modelDBEntry.Old_Identifyer.Contains(n.ID));
            FileInfo air = new FileInfo(Path.Combine(AIGAIM_FOLDER_TEMP_MODEL, modelDBEntry.Airfile));
            if (File.Exists(Path.Combine(directory, entry.AirFile + ".air")))
                File.Delete(Path.Combine(directory, entry.AirFile + ".air"));
            File.Copy(air.FullName, Path.Combine(directory, air.Name), true);
            foreach (Fltsim fltsim in simObject.CFG.Entries.Where(n => n.Sim == entry.AirFile))
                fltsim.Sim = air.Name.Replace(".air", "");
            simObject.UpdateOCIInformation(entry.ID, OCIInformationType.AIR, air.Name.Replace(".air", ""));
            AIManagerLogger.logStackTrace("\tAir file updated: " + air.Name);
        }

        /// <summary>
        /// The model has no .air file any more: the old one is deleted and the MSFS cfg files take
        /// its place.
        /// </summary>
        private void OCI_UpdateModel_FDE_AIRtoCFG(ModelDBEntry modelDBEntry, SimObject simObject, string directory)
        {
            OCISimObjectEntry entry = simObject.OCIInformation.Entries.First(n => n.ID == modelDBEntry.Identifyer || modelDBEntry.Old_Identifyer.Contains(n.ID));
            if (File.Exists(Path.Combine(directory, entry.AirFile + ".air")))
                File.Delete(Path.Combine(directory, entry.AirFile + ".air"));
            simObject.UpdateOCIInformation(entry.ID, OCIInformationType.AIR, "");
            OCI_UpdateModel_FDE_CFG(modelDBEntry, simObject, directory);
        }

        /// <summary>
        /// Copies the MSFS flight model cfg files and every .flt beside the model's aircraft.cfg,
        /// overwriting the installed ones.
        /// </summary>
        private void OCI_UpdateModel_FDE_CFG(ModelDBEntry modelDBEntry, SimObject simObject, string directory)
        {
            string source = new FileInfo(Path.Combine(AIGAIM_FOLDER_TEMP_MODEL, modelDBEntry.CFGFile)).DirectoryName;
            foreach (string file in new string[] { "ai.cfg", "cameras.cfg", "cockpit.cfg", "engines.cfg", "flight_model.cfg", "gameplay.cfg", "systems.cfg", "target_performance.cfg" }.Select(n => Path.Combine(source, n)).Where(File.Exists).Concat(Directory.EnumerateFiles(source, "*.flt")).ToList())
                File.Copy(file, Path.Combine(directory, new FileInfo(file).Name), true);
            AIManagerLogger.logStackTrace("\tFlight model files updated from: " + source);
        }
        #endregion
    }
}
