/*
 * Installs one model entry from the temporary model folder into an add-on SimObject folder for the
 * selected simulator. OCI_InstallModel prepares or reuses the SimObject folder, copies the
 * configuration, air, lightmap, alpha and model files, and writes model.cfg. It then calls
 * OCI_CopyLocalTextureFiles, which it calls only when local textures exist, and
 * OCI_CopyGlobalModelFiles. A folder without oci.xml is rebuilt and registered as a new SimObject;
 * otherwise the matching SimObject already in SimObjects gets another model and OCI entry. Both
 * texture helpers copy files, recompress and resize them for the game engine, and on MSFS write
 * default .json sidecars for .dds files that lack one.
 */
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.AIManager.Properties;
using GaltaRa.AIManager.View.Pages;
using GaltaRa.Common;
using GaltaRa.Common.FlightSimulator.SimObjects;
using GaltaRa.Common.FlightSimulator.SimObjects.ESP;
using GaltaRa.Common.FlightSimulator.Sounds.ATC;
using GaltaRa.Common.MSFS2020;
using GaltaRa.Common.Prepar3D;
using GaltaRa.Common.Prepar3D.Addons;
using GaltaRa.Databases.Models;
using GaltaRa.TrafficTools;
using GaltaRa.Textures.Converter;
using GaltaRa.Textures.Files;
using GaltaRa.Utilities.FlightSimulator;
using GaltaRa.Utilities.Systems;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using GaltaRa.Common.FlightSimulator.SimObjects.OCI;
using GaltaRa.Common.MSFS2020.Textures;
using System.Xml;
using System.Diagnostics.Eventing.Reader;
using System.Xml.Serialization;
using System.Diagnostics.PerformanceData;

namespace GaltaRa.AIManager.Controller
{
    internal partial class AIManagerController
    {
        /// <summary>
        /// Reads from AIGAIM_FOLDER_TEMP_MODEL and writes under aigaim_addon_airplanesLocation and
        /// the shared add-on folders, so the entry's files must already be unpacked there.
        /// Per-model subfolders are keyed by modelDBEntry.Folder and modelDBEntry.Identifyer, so
        /// several models can share one SimObject folder. The work runs in a fixed order: directory
        /// setup, then textures and conversion files, then the model copy or conversion, then
        /// model.cfg and global files, then registration and MSFS extras. Errors in the file-copy
        /// steps before registration are not caught here and propagate to the caller.
        /// </summary>
        private void OCI_InstallModel(ModelDBEntry modelDBEntry)
        {
            // These flags start false and are set by the copy steps below. The registration step
            // stores them as OCI information for this identifier.
            bool hasDynamicLights = false;
            bool hasAlphaConversionFiles = false;
            bool hasLocalTextures = false;
            // Set only when the folder is rebuilt. It selects which registration branch runs
            // further down: creating a new SimObject or extending an existing one.
            bool createdSimObjectFolder = false;
            bool hasLMFromAlphaFiles = false;

            #region DirectorySetup

            // The folder name is the add-on prefix resource followed by SimObject_Foldername. The
            // existing-folder branch later finds the SimObject by a directory ending in "\AIGAIM_"
            // plus the same folder name, so both must match for reuse to work.
            string aigaim_simObject = Path.Combine(aigaim_addon_airplanesLocation, Resources.AIGAIM_OCI_ADDON_SIMOBJECT_PREFIX + modelDBEntry.SimObject_Foldername);
            // oci.xml marks a folder that was already installed and registered. Without it, any
            // leftover directory is deleted recursively, together with any models it held, and
            // then recreated empty.
            if (!File.Exists(Path.Combine(aigaim_simObject, "oci.xml")))
            {
                if (Directory.Exists(aigaim_simObject))
                    Directory.Delete(aigaim_simObject, true);
                AIManagerLogger.logStackTrace("Create new SimObject-Folder (" + modelDBEntry.SimObject_Foldername + ")");
                Folder.Create(aigaim_simObject);
                createdSimObjectFolder = true;

                string aigaim_simObject_temp_cfg;
                // An entry with an air file gets only that file copied to the folder root, and a
                // copy already present is kept. Without one, the MSFS configuration set is taken
                // from the directory that holds the CFG file.
                if(modelDBEntry.Airfile != null && modelDBEntry.Airfile != "")
                {
                    string aigaim_simObject_temp_air = Path.Combine(Path.Combine(new string[] { AIGAIM_FOLDER_TEMP_MODEL }), modelDBEntry.Airfile);
                    var info_air = new FileInfo(aigaim_simObject_temp_air);
                    if (!File.Exists(Path.Combine(aigaim_simObject, info_air.Name)))
                    {
                        File.Copy(aigaim_simObject_temp_air, Path.Combine(aigaim_simObject, info_air.Name));
                    }
                }
                else
                {
                    // Fix for MSFS-Conversation
                    string aigaim_simObject_temp_cfg_default = new FileInfo(Path.Combine(Path.Combine(new string[] { AIGAIM_FOLDER_TEMP_MODEL }), modelDBEntry.CFGFile)).DirectoryName;
                    // Only the names in this list that exist in the source directory are copied,
                    // and they overwrite existing copies. Missing ones are skipped silently.
                    List<string> aigaim_simObject_temp_cfgs_files_names = new List<string>
                    {
                        "ai.cfg", "cameras.cfg", "cockpit.cfg", "engines.cfg", "flight_model.cfg",
                        "gameplay.cfg", "systems.cfg", "target_performance.cfg"
                    };

                    foreach (var aigaim_simObject_temp_cfg_file in aigaim_simObject_temp_cfgs_files_names)
                    {
                        string config_path = Path.Combine(aigaim_simObject_temp_cfg_default, aigaim_simObject_temp_cfg_file);
                        if (File.Exists(config_path))
                        {
                            File.Copy(config_path, Path.Combine(aigaim_simObject, aigaim_simObject_temp_cfg_file), true);
                        }
                    }

                    // Every flight file found beside the CFG file is copied to the folder root
                    // under its own name, overwriting existing copies.
                    foreach (var flt in Directory.EnumerateFiles(aigaim_simObject_temp_cfg_default, "*.flt"))
                    {
                        var fi = new FileInfo(flt);
                        File.Copy(flt, Path.Combine(aigaim_simObject, fi.Name), true);
                    }
                }

                 // The entry's CFG file always becomes aircraft.cfg, whatever its source name, but
                 // only if the folder has none yet. This matters only right after the rebuild
                 // above.
                 aigaim_simObject_temp_cfg = Path.Combine(Path.Combine(new string[] { AIGAIM_FOLDER_TEMP_MODEL }), modelDBEntry.CFGFile);
                 if (!File.Exists(Path.Combine(aigaim_simObject, "aircraft.cfg"))) 
                {
                    File.Copy(aigaim_simObject_temp_cfg, Path.Combine(aigaim_simObject, "aircraft.cfg"));
                }
            }


            // Each model gets its own "model.<Folder>" subfolder. It is created on both paths, so
            // a second model added to an existing SimObject still gets its directory.
            string aigaim_simObject_model = Path.Combine(aigaim_simObject, "model." + modelDBEntry.Folder);
            if (!Directory.Exists(aigaim_simObject_model))
            {
                Folder.Create(aigaim_simObject_model);
            }

            #endregion  DirectorySetup

            #region TextureFiles
            // Local textures go into a per-entry folder inside this SimObject. This copy runs
            // before the global files are handled.
            if (modelDBEntry.Texture_Local_Directories.Count != 0)
            {
                hasLocalTextures = true;
                OCI_CopyLocalTextureFiles(modelDBEntry, aigaim_simObject);
            }
            #endregion

            #region DynamicLightConvesion
            // hasDynamicLights is recorded as WITHDYNLIGHTS.
            if (modelDBEntry.DynamicLightConversionLightmaps.Count != 0)
            {
                hasDynamicLights = true;
                // The lightmaps land in oci.dynamiclight under the entry's identifier, so each
                // model in a shared SimObject keeps its own set. Files with the same name
                // overwrite each other.
                string aigaim_simObject_dyn = Path.Combine(aigaim_simObject, "oci.dynamiclight", modelDBEntry.Identifyer);
                if (!Directory.Exists(aigaim_simObject_dyn))
                {
                    Directory.CreateDirectory(aigaim_simObject_dyn);
                }
                foreach (var path in modelDBEntry.DynamicLightConversionLightmaps)
                {
                    string aigaim_simObject_temp_path = Path.Combine(Path.Combine(new string[] { AIGAIM_FOLDER_TEMP_MODEL }), path);
                    var info = new FileInfo(aigaim_simObject_temp_path);
                    File.Copy(aigaim_simObject_temp_path, Path.Combine(aigaim_simObject_dyn, info.Name), true);
                }
            }
            #endregion DynamicLightConvesion

            #region AlphaConvesion
            // hasAlphaConversionFiles is recorded as ALPHA.
            if (modelDBEntry.AlphaConversionFiles.Count != 0)
            {
                hasAlphaConversionFiles = true;
                // Alpha conversion files follow the same pattern under oci.alpha, with one
                // subfolder per identifier and overwriting copies.
                string aigaim_simObject_alpha = Path.Combine(aigaim_simObject, "oci.alpha", modelDBEntry.Identifyer);
                if (!Directory.Exists(aigaim_simObject_alpha))
                {
                    Directory.CreateDirectory(aigaim_simObject_alpha);
                }
                foreach (var path in modelDBEntry.AlphaConversionFiles)
                {
                    string aigaim_simObject_temp_path = Path.Combine(Path.Combine(new string[] { AIGAIM_FOLDER_TEMP_MODEL }), path);
                    var info = new FileInfo(aigaim_simObject_temp_path);
                    File.Copy(aigaim_simObject_temp_path, Path.Combine(aigaim_simObject_alpha, info.Name), true);
                }
            }
            #endregion AlphaConvesion


            #region LMFromAlphaConvesion
            if (modelDBEntry.LightmapBasedOnAlphaFiles.Count != 0)
            {
                hasLMFromAlphaFiles = true;
                // Lightmaps built from alpha files follow the same pattern under oci.lmfromalpha,
                // keyed by the identifier.
                string aigaim_simObject_alpha = Path.Combine(aigaim_simObject, "oci.lmfromalpha", modelDBEntry.Identifyer);
                if (!Directory.Exists(aigaim_simObject_alpha))
                {
                    Directory.CreateDirectory(aigaim_simObject_alpha);
                }
                foreach (var path in modelDBEntry.LightmapBasedOnAlphaFiles)
                {
                    string aigaim_simObject_temp_path = Path.Combine(Path.Combine(new string[] { AIGAIM_FOLDER_TEMP_MODEL }), path);
                    var info = new FileInfo(aigaim_simObject_temp_path);
                    File.Copy(aigaim_simObject_temp_path, Path.Combine(aigaim_simObject_alpha, info.Name), true);
                }
            }
            #endregion LMFromAlphaConvesion


            #region MdlGltfCopy
            // Without a conversion file, the model is copied as is. A name ending in .mdl (any
            // case) is copied as a single file. A name ending in .xml also brings every geometry
            // file listed in its LOD elements. Any other extension copies nothing.
            if (modelDBEntry.ConversionFile == null || modelDBEntry.ConversionFile == "")
            {
                if(modelDBEntry.MDLFile.ToLower().EndsWith(".mdl"))
                {
                    string aigaim_simObject_temp_mdl = Path.Combine(Path.Combine(new string[] { AIGAIM_FOLDER_TEMP_MODEL }), modelDBEntry.MDLFile);
                    AIManagerLogger.logStackTrace("Location of MDL: " + aigaim_simObject_temp_mdl);
                    var f_info = new FileInfo(aigaim_simObject_temp_mdl);
                    // The MDL file keeps its source file name inside the model subfolder and
                    // overwrites an earlier copy.
                    File.Copy(aigaim_simObject_temp_mdl, Path.Combine(aigaim_simObject_model, f_info.Name), true);
                    AIManagerLogger.logStackTrace("File copied to: " + Path.Combine(aigaim_simObject_model, f_info.Name));
                }
                else if (modelDBEntry.MDLFile.ToLower().EndsWith(".xml"))
                {
                    string aigaim_simObject_temp_gltf = Path.Combine(Path.Combine(new string[] { AIGAIM_FOLDER_TEMP_MODEL }), modelDBEntry.MDLFile);
                    string aigaim_simObject_temp_gltf_path = new FileInfo(aigaim_simObject_temp_gltf).DirectoryName;
                    AIManagerLogger.logStackTrace("Location of MDL: " + aigaim_simObject_temp_gltf);
                    var f_info = new FileInfo(aigaim_simObject_temp_gltf);
                    File.Copy(aigaim_simObject_temp_gltf, Path.Combine(aigaim_simObject_model, f_info.Name), true);
                    XmlDocument doc = new XmlDocument();
                    // The model XML is parsed from its temporary location. LOD file names inside
                    // it are resolved against that same directory.
                    doc.Load(aigaim_simObject_temp_gltf);

                    foreach (var lod in doc.GetElementsByTagName("LOD"))
                    {
                        string iModelFile = ((XmlNode)lod).Attributes["ModelFile"].Value;
                        // Each LOD element must carry a ModelFile attribute. The binary
                        // companion's name is derived by lowercasing the name and replacing
                        // ".gltf" with ".bin": "Body_LOD0.gltf" becomes "body_lod0.bin", and both
                        // are copied with overwrite.
                        string sBinFile = iModelFile.ToLower().Replace(".gltf", ".bin");
                        var vG_info = new FileInfo(Path.Combine(aigaim_simObject_temp_gltf_path, iModelFile));
                        var vB_info = new FileInfo(Path.Combine(aigaim_simObject_temp_gltf_path, sBinFile));
                        File.Copy(vG_info.FullName, Path.Combine(aigaim_simObject_model, vG_info.Name), true);
                        AIManagerLogger.logStackTrace("File copied to: " + Path.Combine(aigaim_simObject_model, vG_info.Name));
                        File.Copy(vB_info.FullName, Path.Combine(aigaim_simObject_model, vB_info.Name), true);
                        AIManagerLogger.logStackTrace("File copied to: " + Path.Combine(aigaim_simObject_model, vB_info.Name));
                    }
                }
            
            }
            else
            {
                // With a conversion file, the model is rebuilt rather than copied. The operator
                // file's path comes from replacing ".dat" with "_operator.dat" in the full path:
                // "conv\b738.dat" gives "conv\b738_operator.dat". Every ".dat" in the path is
                // replaced.
                string aigaim_simObject_temp_mdl = Path.Combine(Path.Combine(new string[] { AIGAIM_FOLDER_TEMP_MODEL }), modelDBEntry.ConversionFile);
                string aigaim_simObject_temp_mdl_con = Path.Combine(Path.Combine(new string[] { AIGAIM_FOLDER_TEMP_MODEL }), modelDBEntry.ConversionFile).Replace(".dat", "_operator.dat");



                string aigaim_simObject_temp_mdl_source = Path.Combine(Path.Combine(new string[] { AIGAIM_FOLDER_TEMP_MODEL }), modelDBEntry.MDLFile);
                var f_info = new FileInfo(aigaim_simObject_temp_mdl_source);


                // The converted output is written straight into the model subfolder under the
                // source MDL's file name. The source file itself stays in the temporary folder.
                ModelConverter.ModelConverter.ConvertMDLToMDL(aigaim_simObject_temp_mdl_source, aigaim_simObject_temp_mdl, aigaim_simObject_temp_mdl_con, Path.Combine(aigaim_simObject_model, f_info.Name));
                AIManagerLogger.logStackTrace("MDL-File converted");
            }
            #endregion MdlGltfCopy

            #region Model.cfgCreate
            // model.cfg is rebuilt on every install, so it always names only the model installed
            // last into this subfolder.
            if (File.Exists(Path.Combine(aigaim_simObject_model, "model.cfg")))
            {
                File.Delete(Path.Combine(aigaim_simObject_model, "model.cfg"));
            }
            using (StreamWriter sw = new StreamWriter(Path.Combine(aigaim_simObject_model, "model.cfg"), false, System.Text.Encoding.Default))
            {
                sw.WriteLine("[models]");
                // The name written is the last backslash segment of MDLFile with ".MDL" and ".mdl"
                // removed. "Models\B738\B738.MDL" gives "normal = B738", while an .xml name such
                // as "model\A320.xml" stays "A320.xml".
                sw.WriteLine("normal = " + modelDBEntry.MDLFile.Split('\\').Last().Replace(".MDL", "").Replace(".mdl", ""));
                sw.Close();
            }
            AIManagerLogger.logStackTrace("model.cfg-File created");
            #endregion Model.cfgCreate

            #region GlobalFiles
            // The global files go to the add-on's shared effects, texture and script folders
            // rather than into this SimObject.
            OCI_CopyGlobalModelFiles(modelDBEntry);
            AIManagerLogger.logStackTrace("Global-Files copied");
            #endregion GlobalFiles



            #region OCI_Creation
            // A freshly rebuilt folder is turned into a new SimObject. Any exception inside this
            // block is logged and swallowed, so the MSFS-specific steps at the end still run.
            if (createdSimObjectFolder == true)
            {
                try
                {
                    string simObject_Cfg = Path.Combine(aigaim_simObject, @"aircraft.cfg");
                    // The MSFS and non-MSFS parsers differ, but both remove the sections returned
                    // for "fltsim." and save before the file is read as a SimObject. That way only
                    // the liveries added later by OCI_UpdateCFG remain.
                    if(FSGameEngine == FSGameEngine.MSFS)
                    {
                        var msfs_ini = new INI_MSFS(simObject_Cfg);
                        msfs_ini.Open();

                        var results_msfs = msfs_ini.GetSectionsMatching("fltsim.");

                        foreach (var item in results_msfs)
                        {
                            msfs_ini.DeleteSection(item);
                        }
                        msfs_ini.Save();
                    }
                    else
                    {
                        var ini = new GaltaRa.Utilities.Systems.INI(simObject_Cfg);
                        ini.Open();

                        var results = ini.GetSectionsMatching("fltsim.");

                        foreach (var item in results)
                        {
                            ini.DeleteSection(item);
                        }
                        ini.Save();
                    }

                    AIManagerLogger.logStackTrace("Removed default Fltsims");


                    // The SimObject is parsed from the cleaned aircraft.cfg and added to the
                    // shared SimObjects list before its OCI information is set. A later failure
                    // therefore still leaves it listed.
                    SimObject simObject = createSimObjectFromPath(simObject_Cfg);
                    SimObjects.Add(simObject);
                    AIManagerLogger.logStackTrace("Added SimObject to List");
                    try
                    {
                        // New OCI information starts with ACCFG version "0.0" and a single entry
                        // for this identifier. The values below are recorded against that entry.
                        simObject.OCIInformation = new OCISimObjectInformation();
                        simObject.OCIInformation.Directory = aigaim_simObject;
                        simObject.OCIInformation.ACCFG.s_Version = "0.0";

                        OCISimObjectEntry ociSimObjectEntry = new OCISimObjectEntry(modelDBEntry.Identifyer);
                        simObject.OCIInformation.Entries.Add(ociSimObjectEntry);

                        simObject.UpdateOCIInformation(
                            identifyer: modelDBEntry.Identifyer,
                            type: OCIInformationType.INSTALLED,
                            value: modelDBEntry.Version);
                        simObject.UpdateOCIInformation(
                            identifyer: modelDBEntry.Identifyer,
                            type: OCIInformationType.HASTEXTURES,
                            value: hasLocalTextures);
                        simObject.UpdateOCIInformation(
                            identifyer: modelDBEntry.Identifyer,
                            type: OCIInformationType.WITHDYNLIGHTS,
                            value: hasDynamicLights);

                        simObject.UpdateOCIInformation(
                            identifyer: modelDBEntry.Identifyer,
                            type: OCIInformationType.FOLDER,
                            value: modelDBEntry.Folder);
                        // Only the bare air file name is stored. "Air\B738.air" gives "B738", and
                        // a null Airfile gives an empty string.
                        simObject.UpdateOCIInformation(
                            identifyer: modelDBEntry.Identifyer,
                            type: OCIInformationType.AIR,
                            value: (modelDBEntry.Airfile ?? "").Split('\\').Last().Replace(".air", "").Replace(".AIR", ""));

                        simObject.UpdateOCIInformation(
                            identifyer: modelDBEntry.Identifyer,
                            type: OCIInformationType.DEVELOPER,
                            value: modelDBEntry.DeveloperName);

                        simObject.UpdateOCIInformation(
                            identifyer: modelDBEntry.Identifyer,
                            type: OCIInformationType.ALPHA,
                            value: hasAlphaConversionFiles);

                        simObject.UpdateOCIInformation(
                            identifyer: modelDBEntry.Identifyer,
                            type: OCIInformationType.LMFROMALPHA,
                            value: hasLMFromAlphaFiles);
                    }
                    catch
                    {
                        // A failure while writing the OCI information is only logged. The radio
                        // section, the aircraft.cfg update and the sound setup below still run.
                        AIManagerLogger.logStackTrace("Unable to write oci.xml");
                    }


                    // The radio section is added only when the parsed configuration reports none,
                    // so existing radio settings are kept.
                    if (simObject.CFG.HasRadioSection == false)
                    {
                        simObject.CFG.AddRadioSection();
                        AIManagerLogger.logStackTrace("Added Radio-Section");
                    }

                    OCI_UpdateCFG(simObject, modelDBEntry);
                    AIManagerLogger.logStackTrace("Updated aircraft.cfg");



                    // Any old soundai.cfg is removed first. It is then either rewritten as an
                    // alias or replaced through OCI_InstallSoundAI. SoundAI must be non-null, or
                    // StartsWith throws into the outer catch.
                    if (File.Exists(Path.Combine(simObject.Directory, "soundai", "soundai.cfg")))
                    {
                        File.Delete(Path.Combine(simObject.Directory, "soundai", "soundai.cfg"));
                    }
                    if (modelDBEntry.SoundAI.StartsWith("alias="))
                    {

                        // The soundai folder must already exist for this writer to open the file.
                        using (StreamWriter sw = new StreamWriter(Path.Combine(simObject.Directory, "soundai", "soundai.cfg")))
                        {
                            sw.WriteLine("[fltsim]");
                            // The alias text after "alias=" is joined to the configured simulator
                            // path. "alias=SimObjects\Airplanes\X\soundai" becomes that path under
                            // the simulator root. Every "alias=" occurrence is removed.
                            sw.WriteLine("alias=" + Path.Combine(Settings.Default.FlightSimulator_Path, modelDBEntry.SoundAI.Replace("alias=", "")));
                        }
                    }
                    else
                    {
                        OCI_InstallSoundAI(modelDBEntry, simObject);
                    }

                    // The ATC model callsign is checked only for FSX and Prepar3D engines. It is
                    // read from the General section's atc_model key and uppercased.
                    if (FSGameEngine != FSGameEngine.MSFS)
                    {
                        OCI_VerifyATCModelCallsign(simObject.CFG.AircraftCFGFile["General", "atc_model"].ToString().ToUpper());
                    }
                }
                catch (Exception e)
                {
                    // When this is reached, the files are already copied and the SimObject may
                    // already be in SimObjects. Only the message and stack trace are logged.
                    AIManagerLogger.logStackTrace("Unable to create SimObject-Object");
                    AIManagerLogger.logStackTrace(e.Message);
                    AIManagerLogger.logStackTrace(e.StackTrace);
                }
            }
            else
            {
                try
                {
                    // The match must have a directory and OCI information, and its directory must
                    // end with "\AIGAIM_" plus the folder name. Single throws when no SimObject or
                    // more than one matches, and the outer catch then skips adding the model.
                    SimObject simObject = SimObjects.Single(n => n != null && n.Directory != null && n.OCIInformation != null && n.Directory.EndsWith(@"\AIGAIM_" + modelDBEntry.SimObject_Foldername));
                    // FSX, Prepar3D and MSFS all add the model as a Model_ESP built from Folder
                    // and File. Any other engine value adds no model but still records the OCI
                    // entry.
                    switch (FSGameEngine)
                    {
                        case FSGameEngine.FSX:
                        case FSGameEngine.Prepar3D:
                            Model_ESP model_esp = new Model_ESP(modelDBEntry.Folder, modelDBEntry.File);
                            simObject.Models.Add(model_esp);
                            break;
                        case FSGameEngine.MSFS:
                            Model_ESP model_esp_fsx = new Model_ESP(modelDBEntry.Folder, modelDBEntry.File);
                            simObject.Models.Add(model_esp_fsx);
                            break;
                    }

                   

                    try
                    {
                        // The flag is recomputed from the same lightmap count used above, so it
                        // matches what was copied.
                        hasDynamicLights = false;
                        if (modelDBEntry.DynamicLightConversionLightmaps.Count > 0)
                        {
                            hasDynamicLights = true;
                        }

                        // Another OCI entry for this identifier joins the entries of the other
                        // models already recorded for this SimObject.
                        OCISimObjectEntry ociSimObjectEntry = new OCISimObjectEntry(modelDBEntry.Identifyer);
                        simObject.OCIInformation.Entries.Add(ociSimObjectEntry);

                        simObject.UpdateOCIInformation(
                            identifyer: modelDBEntry.Identifyer,
                            type: OCIInformationType.INSTALLED,
                            value: modelDBEntry.Version);
                        simObject.UpdateOCIInformation(
                            identifyer: modelDBEntry.Identifyer,
                            type: OCIInformationType.HASTEXTURES,
                            value: hasLocalTextures);

                        simObject.UpdateOCIInformation(
                            identifyer: modelDBEntry.Identifyer,
                            type: OCIInformationType.WITHDYNLIGHTS,
                            value: hasDynamicLights);
                        simObject.UpdateOCIInformation(
                            identifyer: modelDBEntry.Identifyer,
                            type: OCIInformationType.ALPHA,
                            value: hasAlphaConversionFiles);

                        simObject.UpdateOCIInformation(
                            identifyer: modelDBEntry.Identifyer,
                            type: OCIInformationType.FOLDER,
                            value: modelDBEntry.Folder);
                        simObject.UpdateOCIInformation(
                            identifyer: modelDBEntry.Identifyer,
                            type: OCIInformationType.AIR,
                            value: (modelDBEntry.Airfile ?? "").Split('\\').Last().Replace(".air", "").Replace(".AIR", ""));

                        simObject.UpdateOCIInformation(
                            identifyer: modelDBEntry.Identifyer,
                            type: OCIInformationType.DEVELOPER,
                            value: modelDBEntry.DeveloperName);

                        simObject.UpdateOCIInformation(
                           identifyer: modelDBEntry.Identifyer,
                           type: OCIInformationType.LMFROMALPHA,
                           value: hasLMFromAlphaFiles);

                        // A model update check is forced only on this path, after the OCI entry
                        // has been extended.
                        OCI_ForceModelUpdateCheckForSimObject(simObject);




                    }
                    catch (Exception a)
                    {
                        AIManagerLogger.logStackTrace("Unable to extend oci.xml");
                        AIManagerLogger.logStackTrace(a.Message);
                        AIManagerLogger.logStackTrace(a.StackTrace);
                    }
                }
                catch (Exception a)
                {
                    AIManagerLogger.logStackTrace("Unable add Model to SimObject");
                    AIManagerLogger.logStackTrace(a.Message);
                    AIManagerLogger.logStackTrace(a.StackTrace);
                }
            }
            #endregion OCI_Creation


            #region MSFS_Specific

            // Runs after either branch, including when registration failed and was logged. The
            // condition uses FS_Selected, not FSGameEngine.
            if(FS_Selected == FSType.MSFS2020)
            {
                OCI_MSFS_InstallVisualLibrary();
                OCI_MSFS_InstallModelBehaviour();
            }

            #endregion MSFS_Specific
        }

        /// <summary>
        /// Copies effect, global texture and script paths from the entry into the add-on's shared
        /// folders. Empty strings are skipped. Because files from every installed model collect in
        /// these folders, later steps can touch files that other models placed there.
        /// </summary>
        private void OCI_CopyGlobalModelFiles(ModelDBEntry modelDBEntry)
        {
            #region EffectFiles
            if (modelDBEntry.Effects_Directories.Count != 0)
            {
                foreach (var effectPath in modelDBEntry.Effects_Directories.Where(n => n != ""))
                {
                    // The FS Reborn lights check runs once per effect path.
                    if (FSRebornLightsInstalled())
                    {
                        // Only on Prepar3D 4.5, 4.6 and 4.7 with those lights installed are
                        // individual files filtered. Other simulators copy the whole effect folder
                        // even when the lights are installed.
                        if (FS_Selected == FSType.P3D_47 || FS_Selected == FSType.P3D_46 || FS_Selected == FSType.P3Dv4_5)
                        {
                            // First throws when no add-on name contains this text. Single throws
                            // unless exactly one Effects component exists. Either exception aborts
                            // the effect copy and everything after it in this method.
                            var ai_lights_reborn = P3D_Addons.Where(n => n.Name.ToLower().Contains("ai lights reborn")).First();
                            var ai_lights_reborn_effects_component = ai_lights_reborn.Components.Where(n => n.Category == Category.Effects).Single();

                            foreach (var file in Directory.GetFiles(Path.Combine(Path.Combine(new string[] { AIGAIM_FOLDER_TEMP_MODEL }), effectPath)))
                            {
                                string filename = new FileInfo(file).Name;
                                // The file name is checked in the lights add-on's effects folder,
                                // but the copy goes to the add-on's own effects folder with
                                // overwrite. A file already provided there is not duplicated.
                                if (File.Exists(Path.Combine(ai_lights_reborn_effects_component.Path, filename)) == false)
                                {
                                    File.Copy(file, Path.Combine(aigaim_addon_effectsLocation, filename), true);
                                }
                            }
                        }
                        else
                        {
                            Folder.Copy(Path.Combine(Path.Combine(new string[] { AIGAIM_FOLDER_TEMP_MODEL }), effectPath), aigaim_addon_effectsLocation, true);
                        }
                    }
                    else
                    {
                        Folder.Copy(Path.Combine(Path.Combine(new string[] { AIGAIM_FOLDER_TEMP_MODEL }), effectPath), aigaim_addon_effectsLocation, true);
                    }
                }
            }
            #endregion EffectFiles

            #region TextureFiles
            if (modelDBEntry.Texture_Global_Directories.Count != 0)
            {
                foreach (var texturePath in modelDBEntry.Texture_Global_Directories.Where(n => n != ""))
                {
                    // A path ending in .dds or .bmp is one texture file. Any other path is treated
                    // as a directory and copied as a whole.
                    if (texturePath.ToLower().EndsWith(".dds") || texturePath.ToLower().EndsWith(".bmp"))
                    {
                        var fi = new FileInfo(Path.Combine(AIGAIM_FOLDER_TEMP_MODEL, texturePath));
                        File.Copy(fi.FullName, Path.Combine(aigaim_addon_textureLocation, fi.Name), true);
                        // On MSFS, a .json sidecar next to the texture file is copied along with
                        // it, keeping its existing settings.
                        if(File.Exists(fi.FullName + ".json") && FSGameEngine == FSGameEngine.MSFS)
                        {
                            File.Copy(fi.FullName + ".json", Path.Combine(aigaim_addon_textureLocation, fi.Name + ".json"), true);
                        }
                    }
                    else
                    {
                        Folder.Copy(Path.Combine(Path.Combine(new string[] { AIGAIM_FOLDER_TEMP_MODEL }), texturePath), aigaim_addon_textureLocation, true);
                    }

                
                  
                }

                // Conversion covers the whole shared texture folder, not only the files just
                // copied. FSX and Prepar3D always reduce to 2048 pixels, while MSFS does so only
                // when the OCI_MSFS_Use2048Texture setting is on.
                switch(FSGameEngine)
                {
                    case FSGameEngine.FSX:
                    case FSGameEngine.Prepar3D:
                        TextureConverter.ConvertDirectoryToBestCompression(aigaim_addon_textureLocation, true);
                        TextureConverter.ReduceDirectoryTo2048Pixels(aigaim_addon_textureLocation, true);
                        break;
                    case FSGameEngine.MSFS:
                        TextureConverter.ConvertDirectoryToBestCompression(aigaim_addon_textureLocation, false);
                        
                        if (Settings.Default.OCI_MSFS_Use2048Texture == true)
                        {
                            TextureConverter.ReduceDirectoryTo2048Pixels(aigaim_addon_textureLocation, false);
                        }

                        break;
                }

                if (FSGameEngine == FSGameEngine.MSFS)
                {
                    // Every .dds in the shared folder without a sidecar gets a default one, and
                    // existing sidecars are never replaced. Flags are FL_BITMAP_MIPMAP and
                    // NOBC7HWCOMPRESSION. Transparency is on unless the file reads as DXT5, so a
                    // DXT1 texture here is marked transparent.
                    foreach (string fi in Directory.EnumerateFiles(aigaim_addon_textureLocation, "*.dds"))
                    {
                        if(File.Exists(fi + ".json") == false)
                        {
                            List<string> textureFlags = new List<string> { TEXTUREFLAG.FL_BITMAP_MIPMAP.ToString() };

                            TextureFile tf = new TextureFile(fi);
                            GaltaRa.Common.MSFS2020.Textures.TextureJson tj = new Common.MSFS2020.Textures.TextureJson();
                            tj.HasTransp = true;
                            textureFlags.Add(TEXTUREFLAG.NOBC7HWCOMPRESSION.ToString());

                            if (tf.Compression == TextureFileComprassion.DXT5)
                            {
                                tj.HasTransp = false;
                            }
                               
                            // The source date is the file's creation time converted to a Windows
                            // file time, counted in 100-nanosecond ticks since 1601 UTC.
                            tj.SourceFileDate = new FileInfo(fi).CreationTime.ToFileTime();
                            tj.Flags = textureFlags.ToArray();
                            tj.Save(fi + ".json");
                            AIManagerLogger.logStackTrace("\t\t\t" + new FileInfo(fi).Name + " added default json file");
                        }
                    }
                }


            }
            #endregion TextureFiles

            #region LuaFiles
            // Script paths ending in .lua are single files copied with overwrite. Any other path
            // is copied as a directory only if that directory exists, and missing ones are skipped
            // silently.
            if (modelDBEntry.Scripts_Directories.Count != 0)
            {
                foreach (var scriptPath in modelDBEntry.Scripts_Directories.Where(n => n != ""))
                {
                    if (scriptPath.ToLower().EndsWith(".lua"))
                    {
                        var fi = new FileInfo(Path.Combine(AIGAIM_FOLDER_TEMP_MODEL, scriptPath));
                        File.Copy(fi.FullName, Path.Combine(aigaim_addon_scriptLocation, fi.Name), true);
                    }
                    else
                    {
                        if(Directory.Exists(Path.Combine(AIGAIM_FOLDER_TEMP_MODEL, scriptPath)))
                        {
                            Folder.Copy(Path.Combine(AIGAIM_FOLDER_TEMP_MODEL, scriptPath), aigaim_addon_scriptLocation, true);
                        }
                    }
                }
            }
            #endregion LuaFiles


        }

        /// <summary>
        /// Copies an entry's local textures into "oci.texture_" plus Short_Identifyer inside the
        /// given SimObject folder. It then applies the same engine-specific compression, resizing
        /// and MSFS sidecar generation as the global texture step, limited to that folder.
        /// </summary>
        private void OCI_CopyLocalTextureFiles(ModelDBEntry modelDBEntry, string simObject_directory)
        {

            // The folder is keyed by the short identifier, so two entries sharing one short
            // identifier write into the same folder.
            string local_texture_path = Path.Combine(simObject_directory, "oci.texture_" + modelDBEntry.Short_Identifyer);
            if (!Directory.Exists(local_texture_path))
            {
                Directory.CreateDirectory(local_texture_path);
            }

            foreach (var texturePath in modelDBEntry.Texture_Local_Directories.Where(n => n != ""))
            {
                if (texturePath.ToLower().EndsWith(".dds") || texturePath.ToLower().EndsWith(".bmp"))
                {
                    var fi = new FileInfo(Path.Combine(AIGAIM_FOLDER_TEMP_MODEL, texturePath));
                    File.Copy(fi.FullName, Path.Combine(local_texture_path, fi.Name), true);

                    if (File.Exists(fi.FullName + ".json") && FSGameEngine == FSGameEngine.MSFS)
                    {
                        File.Copy(fi.FullName + ".json", Path.Combine(local_texture_path, fi.Name + ".json"), true);
                    }
                }
                else
                {
                    // A non-file path is copied as a directory into the local folder. Files
                    // already there with the same names are overwritten.
                    Folder.Copy(Path.Combine(Path.Combine(new string[] { AIGAIM_FOLDER_TEMP_MODEL }), texturePath), local_texture_path, true);
                }
            }

            // FSX and Prepar3D always convert and reduce to 2048 pixels. MSFS reduces only when
            // the OCI_MSFS_Use2048Texture setting is on.
            switch (FSGameEngine)
            {
                case FSGameEngine.FSX:
                case FSGameEngine.Prepar3D:
                    TextureConverter.ConvertDirectoryToBestCompression(local_texture_path, true);
                    TextureConverter.ReduceDirectoryTo2048Pixels(local_texture_path, true);
                    break;
                case FSGameEngine.MSFS:
                    TextureConverter.ConvertDirectoryToBestCompression(local_texture_path, false);
                    if (Settings.Default.OCI_MSFS_Use2048Texture == true)
                    {
                        TextureConverter.ReduceDirectoryTo2048Pixels(local_texture_path, false);
                    }
                    break;
            }

            if (FSGameEngine == FSGameEngine.MSFS)
            {
                foreach (string fi in Directory.EnumerateFiles(local_texture_path, "*.dds"))
                {
                    if (File.Exists(fi + ".json") == false)
                    {
                        List<string> textureFlags = new List<string> { TEXTUREFLAG.FL_BITMAP_MIPMAP.ToString() };

                        TextureFile tf = new TextureFile(fi);
                        GaltaRa.Common.MSFS2020.Textures.TextureJson tj = new Common.MSFS2020.Textures.TextureJson();

                        // Unlike the global texture step, both DXT1 and DXT5 are marked without
                        // transparency here, and every other compression is marked transparent. A
                        // DXT1 file gets HasTransp false, and a texture with any other compression
                        // gets true.
                        if (tf.Compression == TextureFileComprassion.DXT1 || tf.Compression == TextureFileComprassion.DXT5)
                        {
                            tj.HasTransp = false;
                        }
                        else
                        {
                            tj.HasTransp = true;
                        }

                        textureFlags.Add(TEXTUREFLAG.NOBC7HWCOMPRESSION.ToString());
                        tj.SourceFileDate = new FileInfo(fi).CreationTime.ToFileTime();
                        tj.Flags = textureFlags.ToArray();
                        tj.Save(fi + ".json");

                        AIManagerLogger.logStackTrace("\t\t\t" + new FileInfo(fi).Name + " added default json file");
                    }
                }
            }

        }

    }
}
