/*
 * Updates an installed OCI aircraft model to the version described by a database entry, working
 * only on disk and on the in-memory SimObjects list. The entry's files are downloaded into the
 * temporary model folder, and each later step copies or compares files from there. The steps run
 * in a fixed order. First the matching SimObject is found and its folders are renamed. Then the
 * model, textures, lightmap and alpha conversions and flight dynamics are updated, aircraft.cfg is
 * rebuilt from the new template with the old livery entries, and sound is set up. Last, the new
 * state is recorded in the OCI information. Any failure after the download is logged and does not
 * reach the caller.
 */
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.AIManager.Properties;
using GaltaRa.Common.FlightSimulator.SimObjects;
using GaltaRa.Common.FlightSimulator.SimObjects.OCI;
using GaltaRa.Databases.Models;
using GaltaRa.Textures.Converter;
using GaltaRa.Textures.Files;
using GaltaRa.Utilities.Systems;
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Media.TextFormatting;

namespace GaltaRa.AIManager.Controller
{
    internal partial class AIManagerController { 
        /// <summary>
        /// Applies one model update in place. skipManualDownloads is only passed on to
        /// OCI_DownloadModel. The OCI records change only through UpdateOCIInformation calls on the
        /// SimObject.
        /// </summary>
        private void OCI_UpdateModel(ModelDBEntry modelDBEntry, bool skipManualDownloads) {
            AIManagerLogger.logStackTrace("Update: " + modelDBEntry.Identifyer + " to version: " + modelDBEntry.Version);            
            // The download runs outside the try, so its exceptions reach the caller instead of the
            // log below. Every later step reads its source files from AIGAIM_FOLDER_TEMP_MODEL.
            OCI_DownloadModel(modelDBEntry, skipManualDownloads);
            try {
                // Target folder for the aircraft: the addon airplanes location joined with the OCI
                // prefix and the entry's SimObject_Foldername. Every path built below hangs off
                // this folder.
                string finalDirectory = Path.Combine(aigaim_addon_airplanesLocation, Resources.AIGAIM_OCI_ADDON_SIMOBJECT_PREFIX + modelDBEntry.SimObject_Foldername);
                SimObject simObject = null;
                OCISimObjectEntry ociEntry = null;
                try {
                    // Single throws if no SimObject holds an OCI entry with this ID, or if more
                    // than one does. Both cases fall through to the catch, which tries the old
                    // identifiers instead.
                    simObject = SimObjects.Where(x => x.OCIInformation != null && x.OCIInformation.Entries.Where(y => y.ID == modelDBEntry.Identifyer).Count() > 0).Single();
                    ociEntry = simObject.OCIInformation.Entries.Where(x => x.ID == modelDBEntry.Identifyer).Single();
                } catch {                    
                    // Old identifiers are tried in list order, and the first one that matches
                    // exactly one SimObject and one entry wins. If none match, simObject stays
                    // null, the next access throws, and the outer catch logs the failure.
                    foreach(string oldKey in modelDBEntry.Old_Identifyer) {
                        try {
                            simObject = SimObjects.Where(x => x.OCIInformation != null && x.OCIInformation.Entries.Where(y => y.ID == oldKey).Count() > 0).Single();
                            ociEntry = simObject.OCIInformation.Entries.Where(x => x.ID == oldKey).Single();
                            break;
                        } catch {
                        }
                    }
                }
                // When the stored folder differs from the target name, the whole aircraft folder
                // is moved. The cfg file path, the cfg folder and the OCI directory are then
                // rewritten, so later steps read from the new location.
                if (finalDirectory != simObject.Directory) {
                    Directory.Move(simObject.Directory, finalDirectory);
                    // The cfg file path is updated by plain string replacement of the old folder
                    // prefix. For example, "A\old\aircraft.cfg" becomes "A\new\aircraft.cfg".
                    simObject.CFG.AircraftCFGFile.file = simObject.CFG.AircraftCFGFile.file.Replace(simObject.Directory, finalDirectory);
                    simObject.CFG.Folder = finalDirectory;
                    simObject.OCIInformation.Directory = finalDirectory;
                }
                bool modelChange = false;
                // Model folders are named "model" when Folder is null or empty, otherwise
                // "model.<Folder>". For example, Folder "b" gives "<finalDirectory>\model.b".
                string modelDir = Path.Combine(finalDirectory, "model");                
                if (modelDBEntry.Folder != null && modelDBEntry.Folder != "") {
                    modelDir = Path.Combine(finalDirectory, "model." + modelDBEntry.Folder);
                }
                // A different model folder in the database renames the currently installed folder
                // to the new name. modelChange is set so the livery entries pointing at the old
                // folder are repointed further down.
                if (ociEntry.Modelfolder != modelDBEntry.Folder) {
                    string oldModelDir = Path.Combine(finalDirectory, "model");
                    if (ociEntry.Modelfolder != null && ociEntry.Modelfolder != "") {
                        oldModelDir = Path.Combine(finalDirectory, "model." + ociEntry.Modelfolder);
                    }
                    Directory.Move(oldModelDir, modelDir);
                    modelChange = true;
                    AIManagerLogger.logStackTrace("\tNew Modeldirectory after update");
                }
                // The format change is picked from the target file and the current folder
                // contents. An .mdl target goes MDL to MDL. Otherwise, a model folder with no xml
                // file goes MDL to glTF and one with exactly one xml goes glTF to glTF. With two
                // or more xml files none of these runs.
                if(modelDBEntry.MDLFile.ToLower().EndsWith(".mdl")) {
                    OCI_UpdateModel_Model_MDLtoMDL(modelDBEntry, simObject, modelDir);
                } else if(Directory.EnumerateFiles(modelDir, "*.xml").Count() == 0) {
                    OCI_UpdateModel_Model_MDLtoglTF(modelDBEntry, simObject, modelDir);
                } else if(Directory.EnumerateFiles(modelDir, "*.xml").Count() == 1) {
                   OCI_UpdateModel_Model_glTFtoglTF(modelDBEntry, simObject, modelDir);                    
                }
                // Global model files are copied before textures so the texture handling below
                // works on the updated model folder.
                OCI_CopyGlobalModelFiles(modelDBEntry);
                // With local texture folders present, they are copied into the aircraft folder and
                // the entry is flagged as having textures. Then every livery with a texture suffix
                // gets a texture.cfg whose fallback chain ends in the shared
                // oci.texture_<Short_Identifyer> folder.
                if(modelDBEntry.Texture_Local_Directories.Count != 0) {
                    OCI_CopyLocalTextureFiles(modelDBEntry, finalDirectory);
                    simObject.UpdateOCIInformation(modelDBEntry.Identifyer, OCIInformationType.HASTEXTURES, true);
                    foreach (Common.FlightSimulator.SimObjects.Fltsim configEntry in simObject.CFG.Entries.Where(x => x.Texture.Count() > 0)) {
                        string textureFileDir = Path.Combine(finalDirectory, "texture." + configEntry.Texture);
                        if (Directory.Exists(textureFileDir)) {
                            // append is false, so any existing texture.cfg in that livery folder
                            // is overwritten, not extended.
                            using (StreamWriter fs = new StreamWriter(textureFileDir + "\\texture.cfg", false, Encoding.Default)) {
                                fs.WriteLine("[fltsim]");
                                // The first fallback climbs four folder levels under MSFS2020 and
                                // three otherwise, so the relative path reaches a texture folder
                                // at a different depth per simulator.
                                if (FS_Selected == Utilities.FlightSimulator.FSType.MSFS2020) {
                                    fs.WriteLine("fallback.1=..\\..\\..\\..\\texture");
                                } else {
                                    fs.WriteLine("fallback.1=..\\..\\..\\texture");
                                }
                                fs.WriteLine("fallback.2=..\\oci.texture_" + modelDBEntry.Short_Identifyer);
                                fs.Close();
                            }
                        }
                    }
                } else {
                    // Without local textures, the flag is cleared and the shared oci.texture
                    // folder is deleted. Livery texture.cfg files are rewritten without the second
                    // fallback, so none points at the removed folder. They are rewritten only when
                    // that shared folder existed.
                    simObject.UpdateOCIInformation(modelDBEntry.Identifyer, OCIInformationType.HASTEXTURES, false);
                    if (Directory.Exists(Path.Combine(finalDirectory, "oci.texture_" + modelDBEntry.Short_Identifyer))) {
                        Directory.Delete(Path.Combine(finalDirectory, "oci.texture_" + modelDBEntry.Short_Identifyer), true);
                        foreach (Common.FlightSimulator.SimObjects.Fltsim configEntry in simObject.CFG.Entries.Where(x => x.Texture.Count() > 0 && Directory.Exists(Path.Combine(finalDirectory, "texture." + x.Texture)))) {
                            using (StreamWriter fs = new StreamWriter(Path.Combine(finalDirectory, "texture." + configEntry.Texture) + "\\texture.cfg", false, Encoding.Default)) {
                                fs.WriteLine("[fltsim]");
                                if (FS_Selected == Utilities.FlightSimulator.FSType.MSFS2020) {
                                    fs.WriteLine("fallback.1=..\\..\\..\\..\\texture");
                                } else {
                                    fs.WriteLine("fallback.1=..\\..\\..\\texture");
                                }
                                fs.Close();
                            }
                        }
                    }
                }
                // Dynamic-light lightmaps are processed only while the entry is not yet marked as
                // having dynamic light. The WITHDYNLIGHTS flag is set afterwards whether or not a
                // conversion ran.
                if (modelDBEntry.DynamicLightConversionLightmaps.Count != 0) {
                    if (simObject.OCIInformation.Entries.Where(x => x.ID == modelDBEntry.Identifyer).Single().DynamicLight == false) {
                        // skipConversion starts true and is cleared as soon as any lightmap is new
                        // or differs in colour from its stored copy.
                        bool skipConversion = true;
                        string conversionDir = Path.Combine(finalDirectory, "oci.dynamiclight", modelDBEntry.Identifyer);
                        // Deleting and recreating the folder leaves it empty before the new
                        // lightmaps are copied in, so each lightmap has no stored copy and counts
                        // as new: the liveries have not been converted with it yet.
                        if (Directory.Exists(conversionDir)) {
                            Directory.Delete(conversionDir, true);
                        }
                        if (!Directory.Exists(conversionDir)) {
                            Directory.CreateDirectory(conversionDir);
                        }
                        foreach(string conversionLightmap in modelDBEntry.DynamicLightConversionLightmaps) {
                            // Combining a single-element array returns that element, so this is
                            // the temporary model folder joined with the lightmap's relative path.
                            string tempPath = Path.Combine(Path.Combine(new string[] {AIGAIM_FOLDER_TEMP_MODEL}),conversionLightmap);
                            FileInfo fi = new FileInfo(tempPath);
                            if (File.Exists(Path.Combine(conversionDir, fi.Name))) {
                                Bitmap oldConversion = new Bitmap(Path.Combine(conversionDir, fi.Name));
                                Bitmap newConversion = new Bitmap(tempPath);
                                // Pixels are compared over the stored image's width and height, on
                                // red, green and blue only. Alpha differences alone do not trigger
                                // a conversion.
                                for (int heighCount = 0; heighCount < oldConversion.Height; heighCount ++) {
                                    for (int widthCount = 0; widthCount < oldConversion.Width; widthCount++) {
                                        Color oldPixel = oldConversion.GetPixel(widthCount, heighCount);
                                        Color newPixel = newConversion.GetPixel(widthCount, heighCount);
                                        if (oldPixel.R != newPixel.R || oldPixel.B != newPixel.B || oldPixel.G != newPixel.G) {
                                            skipConversion = false;
                                        }
                                    }
                                }
                            } else {
                                // A lightmap with no stored copy counts as changed.
                                skipConversion = false;
                            }
                            // The new lightmap overwrites the stored copy, so the next update
                            // compares against this version.
                            File.Copy(tempPath, Path.Combine(conversionDir, fi.Name), true);
                        }                        
                        if (!skipConversion) {
                            // Every livery whose description resolves to a model with the same
                            // short identifier is converted. A failing livery is skipped silently
                            // so the rest still convert.
                            foreach (Common.FlightSimulator.SimObjects.Fltsim configEntry in simObject.CFG.Entries) {
                                if (combinedDB.getModelByIdentifyer(configEntry.Description).Short_Identifyer == modelDBEntry.Short_Identifyer) {
                                    try {
                                        OCI_DynmiclightmapConversion(simObject, modelDBEntry, configEntry);
                                    } catch {
                                    }
                                }
                            }
                        }
                    }                    
                    simObject.UpdateOCIInformation(modelDBEntry.Identifyer, OCIInformationType.WITHDYNLIGHTS, true);
                } else {
                    // Without dynamic-light lightmaps the flag is cleared and the stored copies
                    // are removed. A missing folder makes Delete throw, which is ignored.
                    simObject.UpdateOCIInformation(modelDBEntry.Identifyer, OCIInformationType.WITHDYNLIGHTS, false);
                    try {
                        Directory.Delete(Path.Combine(finalDirectory, "oci.dynamiclight", modelDBEntry.Identifyer), true);
                    } catch {}
                }
                // Alpha conversion follows the same compare-and-copy pattern, with two
                // differences. The stored folder is not emptied first, so existing copies are
                // compared against the new files. A file with no stored copy is copied in but does
                // not by itself clear skipConversion.
                if (modelDBEntry.AlphaConversionFiles.Count != 0) {
                    if (simObject.OCIInformation.Entries.Where(x => x.ID == modelDBEntry.Identifyer).Single().AlphaConversion == false) {
                        bool skipConversion = true;
                        string conversionDir = Path.Combine(finalDirectory, "oci.alpha", modelDBEntry.Identifyer);
                        if (!Directory.Exists(conversionDir)) {
                            Directory.CreateDirectory(conversionDir);
                        }
                        foreach (string conversionFile in modelDBEntry.AlphaConversionFiles) {
                            string tempPath = Path.Combine(Path.Combine(new string[] { AIGAIM_FOLDER_TEMP_MODEL }), conversionFile);
                            FileInfo fi = new FileInfo(tempPath);
                            if (File.Exists(Path.Combine(conversionDir, fi.Name))) {
                                using (Bitmap oldConversion = new Bitmap(Path.Combine(conversionDir, fi.Name)))
                                using (Bitmap newConversion = new Bitmap(tempPath)) {
                                    for (int heighCount = 0; heighCount < oldConversion.Height; heighCount++) {
                                        for (int widthCount = 0; widthCount < oldConversion.Width; widthCount++) {
                                            Color oldPixel = oldConversion.GetPixel(widthCount, heighCount);
                                            Color newPixel = newConversion.GetPixel(widthCount, heighCount);
                                            if (oldPixel.R != newPixel.R || oldPixel.B != newPixel.B || oldPixel.G != newPixel.G) {
                                                skipConversion = false;
                                            }
                                        }
                                    }
                                }
                            }
                            File.Copy(tempPath, Path.Combine(conversionDir, fi.Name), true);
                        }
                        if (!skipConversion) {
                            foreach (Common.FlightSimulator.SimObjects.Fltsim configEntry in simObject.CFG.Entries) {
                                if (combinedDB.getModelByIdentifyer(configEntry.Description).Short_Identifyer == modelDBEntry.Short_Identifyer) {
                                    try {
                                        // Unlike the lightmap conversions, a failing livery here
                                        // has its message and stack trace logged before the loop
                                        // moves on.
                                        OCI_RepaintAlphaModification(simObject, modelDBEntry, configEntry);
                                    } catch(Exception ex) {
                                        AIManagerLogger.logStackTrace("Unable to perform alpha conversion");
                                        AIManagerLogger.logStackTrace(ex.Message);
                                        AIManagerLogger.logStackTrace(ex.StackTrace);
                                    }
                                }
                            }
                        }
                    }
                } else {
                    // When alpha conversion had been recorded but the new version has no alpha
                    // files, every cfg entry whose variation is of the Installed type is removed
                    // from the cfg. Its variation is then detached from the Fltsim. Each removal
                    // failure is ignored on its own.
                    if(simObject.OCIInformation.Entries.Where(x => x.ID == modelDBEntry.Identifyer).Single().AlphaConversion == true) {
                        List<Common.FlightSimulator.SimObjects.Fltsim> removeCfgEntries = new List<Common.FlightSimulator.SimObjects.Fltsim>();
                        removeCfgEntries.AddRange(simObject.CFG.Entries.Where(x => ((Common.FlightSimulator.Flightplans.Variation)x.Variation).Type == Common.FlightSimulator.Flightplans.Variation_Type.Installed).ToList());
                        foreach(Common.FlightSimulator.SimObjects.Fltsim removeEntry in removeCfgEntries) {
                            try {
                                removeEntry.removeFromCFG(false);
                                ((Common.FlightSimulator.Flightplans.Variation_Installed)removeEntry.Variation).Fltsim = null;
                            } catch { }
                        }
                    }
                    // The ALPHA flag is cleared and the stored alpha copies are deleted, ignoring
                    // a missing folder.
                    simObject.UpdateOCIInformation(modelDBEntry.Identifyer, OCIInformationType.ALPHA, false);
                    try {
                        Directory.Delete(Path.Combine(finalDirectory, "oci.alpha", modelDBEntry.Identifyer), true);
                    } catch { }
                }
                // Lightmaps built from alpha files use the same change detection as the alpha
                // conversion, keyed by the LMFromAlpha state of the entry and stored under
                // oci.lmfromalpha.
                if (modelDBEntry.LightmapBasedOnAlphaFiles.Count != 0) {
                    if (simObject.OCIInformation.Entries.Where(x => x.ID == modelDBEntry.Identifyer).Single().LMFromAlpha == false) {
                        string conversionDir = Path.Combine(finalDirectory, "oci.lmfromalpha", modelDBEntry.Identifyer);
                        if (!Directory.Exists(conversionDir)) {
                            Directory.CreateDirectory(conversionDir);
                        }
                        bool skipConversion = true;
                        foreach (string conversionFile in modelDBEntry.LightmapBasedOnAlphaFiles) {
                            string tempPath = Path.Combine(Path.Combine(new string[] { AIGAIM_FOLDER_TEMP_MODEL }), conversionFile);
                            FileInfo fi = new FileInfo(tempPath);
                            if (File.Exists(Path.Combine(conversionDir, fi.Name))) {
                                using (Bitmap oldConversion = new Bitmap(Path.Combine(conversionDir, fi.Name)))
                                using (Bitmap newConversion = new Bitmap(tempPath)) {
                                    for (int heighCount = 0; heighCount < oldConversion.Height; heighCount++) {
                                        for (int widthCount = 0; widthCount < oldConversion.Width; widthCount++) {
                                            Color oldPixel = oldConversion.GetPixel(widthCount, heighCount);
                                            Color newPixel = newConversion.GetPixel(widthCount, heighCount);
                                            if (oldPixel.R != newPixel.R || oldPixel.B != newPixel.B || oldPixel.G != newPixel.G) {
                                                skipConversion = false;
                                            }
                                        }
                                    }
                                }
                            }
                            File.Copy(tempPath, Path.Combine(conversionDir, fi.Name), true);
                        }
                        if (!skipConversion) {
                            foreach (Common.FlightSimulator.SimObjects.Fltsim configEntry in simObject.CFG.Entries) {
                                if (combinedDB.getModelByIdentifyer(configEntry.Description).Short_Identifyer == modelDBEntry.Short_Identifyer) {
                                    try {
                                        // Conversion errors for a single livery are swallowed, as
                                        // with the dynamic-light conversion.
                                        OCI_LMBasedOnAlpha(simObject, modelDBEntry, configEntry);
                                    } catch {
                                    }
                                }
                            }
                        }
                    }
                } else {
                    // Dropping the lightmap-from-alpha files removes the Installed-type cfg
                    // entries in the same way as for alpha. Here an exception in removeFromCFG is
                    // not caught locally, so it ends the update through the outer catch.
                    if (simObject.OCIInformation.Entries.Where(x => x.ID == modelDBEntry.Identifyer).Single().LMFromAlpha == true) {
                        List<Common.FlightSimulator.SimObjects.Fltsim> removeCfgEntries = simObject.CFG.Entries.Where(x => ((Common.FlightSimulator.Flightplans.Variation)x.Variation).Type == Common.FlightSimulator.Flightplans.Variation_Type.Installed).ToList();
                        foreach (Common.FlightSimulator.SimObjects.Fltsim removeEntry in removeCfgEntries) {
                            removeEntry.removeFromCFG(false);
                            ((Common.FlightSimulator.Flightplans.Variation_Installed)removeEntry.Variation).Fltsim = null;
                        }
                    }
                    simObject.UpdateOCIInformation(modelDBEntry.Identifyer, OCIInformationType.LMFROMALPHA, false);
                    try {
                        Directory.Delete(Path.Combine(finalDirectory, "oci.lmfromalpha", modelDBEntry.Identifyer), true);
                    } catch { }
                }
                // The flight-model step depends on whether the new and the installed versions use
                // an .air file. Both yes runs AIR. New none but installed yes runs AIR to CFG.
                // Neither runs CFG. A new .air file where none was installed matches no branch.
                // The installed AirFile is only compared with "", not null.
                if(modelDBEntry.Airfile != null && modelDBEntry.Airfile != "" && simObject.OCIInformation.Entries.Where(x => x.ID == modelDBEntry.Identifyer).Single().AirFile != "") {
                    OCI_UpdateModel_FDE_AIR(modelDBEntry, simObject, finalDirectory);
                } else if ((modelDBEntry.Airfile == null || modelDBEntry.Airfile == "") && simObject.OCIInformation.Entries.Where(x => x.ID == modelDBEntry.Identifyer).Single().AirFile != "") {
                    OCI_UpdateModel_FDE_AIRtoCFG(modelDBEntry, simObject, finalDirectory);
                } else if((modelDBEntry.Airfile == null || modelDBEntry.Airfile == "") && simObject.OCIInformation.Entries.Where(x => x.ID == modelDBEntry.Identifyer).Single().AirFile == "") {
                    OCI_UpdateModel_FDE_CFG(modelDBEntry, simObject, finalDirectory);
                }
                // The livery entries are copied into a list before aircraft.cfg is replaced,
                // because the replacement below discards them from the file.
                List<Common.FlightSimulator.SimObjects.Fltsim> fltsimEntries = simObject.CFG.Entries.ToList();
                string configFile = Path.Combine(finalDirectory, "aircraft.cfg");
                if (File.Exists(configFile)) {
                    File.Delete(configFile);
                }
                // The new aircraft.cfg comes from the download. Its own fltsim.* sections are
                // stripped so only the saved livery entries end up in the file.
                File.Copy(Path.Combine(Path.Combine(new string[] { AIGAIM_FOLDER_TEMP_MODEL }), modelDBEntry.CFGFile), configFile);
                INI ini = new INI(configFile);
                ini.Open();
                foreach (string name in ini.GetSectionsMatching("fltsim.")) {
                    ini.DeleteSection(name);
                }
                ini.Save();
                // The SimObject is rebuilt from the new cfg and swapped into SimObjects in place
                // of the old instance. All later steps and the final OCI updates use the new
                // instance.
                SimObject recallSimObject = createSimObjectFromPath(configFile);
                SimObjects.Remove(simObject);
                SimObjects.Add(recallSimObject);
                simObject = recallSimObject;
                foreach (Common.FlightSimulator.SimObjects.Fltsim newEntry in fltsimEntries) {
                    simObject.CFG.addNewAircraft(newEntry);
                }
                foreach (Common.FlightSimulator.SimObjects.Fltsim cfgEntry in simObject.CFG.Entries) {
                    // After a model folder rename, entries still naming the old folder are
                    // switched to the new one, matched by the folder name read before the update.
                    if (cfgEntry.Model.Equals(ociEntry.Modelfolder) & modelChange == true) {
                        cfgEntry.Model = modelDBEntry.Folder;
                        AIManagerLogger.logStackTrace("\tUpdated Modeldirectory for: " + cfgEntry.SectionName);
                    }
                    // For liveries on this model, texture files are kept only if their full
                    // lower-case name or the part before the first dot is a valid texture name.
                    // texture.cfg is always kept. For example, "Fuselage.png.dds" is checked as
                    // "fuselage.png.dds" and as "fuselage".
                    if (cfgEntry.Model.Equals(modelDBEntry.Folder)) {
                        if (Directory.Exists(Path.Combine(simObject.Directory, "texture." + cfgEntry.Texture))) {
                            foreach (string fileName in Directory.EnumerateFiles(Path.Combine(simObject.Directory, "texture." + cfgEntry.Texture))) {
                                string currentFile = new FileInfo(fileName).Name.ToLower();
                                string currentFileColorName = currentFile.Split('.').First();
                                if (!modelDBEntry.ValidTextureNames.Contains(currentFileColorName) && !fileName.ToLower().EndsWith("texture.cfg") && !modelDBEntry.ValidTextureNames.Contains(currentFile)) {
                                    AIManagerLogger.logStackTrace("\tInvalid:" + currentFile);
                                    AIManagerLogger.logStackTrace("\tRemoved: " + fileName);
                                    File.Delete(fileName);
                                }
                            }
                        }                       
                        // The description is set to the current identifier, so lookups by
                        // description, such as the MSFS2020 check just below, resolve to this
                        // model.
                        cfgEntry.Description = modelDBEntry.Identifyer;
                    }
                    // MSFS2020 models without an FSX build get a model.<Texture> folder per
                    // livery, holding a model.cfg that points at the model folder of this update.
                    // glTF keeps the xml file name; MDL drops the extension. For example, MDLFile
                    // "x\a.mdl" with Folder "b" gives "normal=../model.b/a".
                    if (FS_Selected == Utilities.FlightSimulator.FSType.MSFS2020 && combinedDB.getModelByIdentifyer(cfgEntry.Description).Short_Identifyer == modelDBEntry.Short_Identifyer && modelDBEntry.FSType.Contains(Utilities.FlightSimulator.FSType.FSX) == false) {
                        // The per-livery folder is named from the livery's texture suffix, for
                        // example Texture "x" gives "model.x", and is created on first use.
                        string liveryModelDir = Path.Combine(finalDirectory, "model." + cfgEntry.Texture);
                        if (!Directory.Exists(liveryModelDir)) {
                            Directory.CreateDirectory(liveryModelDir);
                        }
                        if (!File.Exists(Path.Combine(liveryModelDir, "model.cfg"))) {
                            File.Delete(Path.Combine(liveryModelDir, "model.cfg"));
                        }
                        if (modelDBEntry.MDLFile.ToLower().EndsWith(".xml")) {
                            using (StreamWriter sw = new StreamWriter(Path.Combine(liveryModelDir, "model.cfg"))) {
                                sw.WriteLine("[models]");                     
                                if (modelDBEntry.Folder != null && modelDBEntry.Folder != "") {
                                    sw.WriteLine("normal=../model." + modelDBEntry.Folder + "/" + modelDBEntry.MDLFile.Split('\\').Last());
                                } else {
                                    sw.WriteLine("normal=../model/" + modelDBEntry.MDLFile.Split('\\').Last());
                                }
                            }
                        } else {
                            using (StreamWriter sw = new StreamWriter(Path.Combine(liveryModelDir, "model.cfg"))) {
                                sw.WriteLine("[models]");
                                if (modelDBEntry.Folder != null && modelDBEntry.Folder != "") {
                                    sw.WriteLine("normal=../model." + modelDBEntry.Folder + "/" + modelDBEntry.MDLFile.Split('\\').Last().Replace(".MDL", "").Replace(".mdl", ""));
                                } else {
                                    sw.WriteLine("normal=../model/" + modelDBEntry.MDLFile.Split('\\').Last().Replace(".MDL", "").Replace(".mdl", ""));
                                }
                            }                            
                        }
                    }
                    // For MSFS2020 glTF models, every .dds in a livery texture folder that is not
                    // already .png.dds is renamed to .png.dds and flipped vertically. Any file
                    // already at the target name is deleted first, because File.Move fails when
                    // the destination exists.
                    if (FS_Selected == Utilities.FlightSimulator.FSType.MSFS2020 && modelDBEntry.MDLFile.ToLower().EndsWith(".xml") && Directory.Exists(Path.Combine(finalDirectory, "texture." + cfgEntry.Texture))) {
                        string texturePath = Path.Combine(finalDirectory, "texture." + cfgEntry.Texture);
                        foreach (string textureFileDDS in Directory.EnumerateFiles(texturePath, "*.dds")) {
                            if (!textureFileDDS.ToLower().EndsWith(".png.dds")) {
                                // The whole path is upper-cased so ".DDS" is found whatever its
                                // case, and Windows paths ignore case. For example,
                                // "...\texture.x\Body.dds" becomes "...\TEXTURE.X\BODY.PNG.DDS".
                                if (File.Exists(textureFileDDS.ToUpper().Replace(".DDS", ".PNG.DDS"))) {
                                    File.Delete(textureFileDDS.ToUpper().Replace(".DDS", ".PNG.DDS"));
                                }
                                File.Move(textureFileDDS, textureFileDDS.ToUpper().Replace(".DDS", ".PNG.DDS"));
                                TextureConverter.VFlip_Texture(textureFileDDS.ToUpper().Replace(".DDS", ".PNG.DDS"));
                                AIManagerLogger.logStackTrace("\t\t\t" + new FileInfo(textureFileDDS).Name + " converted to .png.dds");
                            }
                        }
                        // Each DDS file without a .json sidecar gets one. File matching on Windows
                        // ignores case, so this also covers the files renamed above.
                        foreach (string textureFileDDSJson in Directory.EnumerateFiles(texturePath, "*.DDS")) {
                            if (!File.Exists(textureFileDDSJson + ".json")) {
                                // The flag list starts with G, and Q is appended after the
                                // transparency check.
                                List<string> flags = new List<string>() { Common.MSFS2020.Textures.TEXTUREFLAG.G.ToString() };
                                TextureFile textureFile = new TextureFile(textureFileDDSJson);
                                Common.MSFS2020.Textures.TextureJson textureJson = new Common.MSFS2020.Textures.TextureJson();
                                // DXT1 and uncompressed 565 textures are written as having no
                                // transparency. Every other compression is marked as transparent.
                                if (textureFile.Compression == TextureFileComprassion.DXT1 || textureFile.Compression == TextureFileComprassion.Uncompressed565) {
                                    textureJson.HasTransp = false;
                                } else {
                                    textureJson.HasTransp = true;
                                }
                                flags.Add(Common.MSFS2020.Textures.TEXTUREFLAG.Q.ToString());
                                // The sidecar's source date is the DDS creation time as a Windows
                                // file time.
                                textureJson.SourceFileDate = new FileInfo(textureFileDDSJson).CreationTime.ToFileTime();
                                textureJson.Flags = flags.ToArray();
                                textureJson.Save(textureFileDDSJson + ".json");
                                AIManagerLogger.logStackTrace("\t\t\t" + new FileInfo(textureFileDDSJson).Name + " added default json file");
                            }
                        }
                    }
                }
                // The rebuilt cfg with all livery changes is written before sound handling and the
                // OCI updates.
                simObject.CFG.backupAndSave();
                // Any existing soundai.cfg is removed so either branch below starts clean.
                if (File.Exists(Path.Combine(simObject.Directory, "soundai", "soundai.cfg"))) {
                    File.Delete(Path.Combine(simObject.Directory, "soundai", "soundai.cfg"));
                }
                // An alias sound entry is written as a soundai.cfg pointing into the simulator
                // folder. For example, SoundAI "alias=SimObjects\X" gives
                // "alias=<FlightSimulator_Path>\SimObjects\X". Anything else is installed through
                // OCI_InstallSoundAI.
                if(modelDBEntry.SoundAI.StartsWith("alias=")) {
                    using (StreamWriter sw = new StreamWriter(Path.Combine(simObject.Directory, "soundai", "soundai.cfg"))) {
                        sw.WriteLine("[fltsim]");
                        sw.WriteLine("alias=" + Path.Combine(GaltaRa.AIManager.Properties.Settings.Default.FlightSimulator_Path, modelDBEntry.SoundAI.Replace("alias=", "")));
                    }
                } else {
                    OCI_InstallSoundAI(modelDBEntry, simObject);
                }
                // Version, model folder, folder name and developer are recorded only after all
                // file steps succeed. A failed update keeps the old version recorded.
                SimObjects.Where(x => x == simObject).Single().UpdateOCIInformation(modelDBEntry.Identifyer, OCIInformationType.INSTALLED, modelDBEntry.Version);
                SimObjects.Where(x => x == simObject).Single().UpdateOCIInformation(modelDBEntry.Identifyer, OCIInformationType.FOLDER, modelDBEntry.Folder);
                SimObjects.Where(x => x == simObject).Single().UpdateOCIInformation(modelDBEntry.Identifyer, OCIInformationType.SimObject_Foldername, modelDBEntry.Identifyer);
                SimObjects.Where(x => x == simObject).Single().UpdateOCIInformation(modelDBEntry.Identifyer, OCIInformationType.DEVELOPER, modelDBEntry.DeveloperName);
                // The cfg-level OCI update runs last, after all recorded values are set.
                OCI_UpdateCFG(simObject, modelDBEntry);
            } catch(Exception ex) {
                // Errors are logged and not rethrown, so the caller cannot tell a failed update
                // from a successful one.
                AIManagerLogger.log("Unable to update Model: " + modelDBEntry.Identifyer);
                AIManagerLogger.logStackTrace(ex.Message);
                AIManagerLogger.logStackTrace(ex.StackTrace);
            }
            // These MSFS2020 installs sit outside the try, so they run after a failed update as
            // well as a successful one.
            if(FS_Selected == Utilities.FlightSimulator.FSType.MSFS2020) {
                OCI_MSFS_InstallVisualLibrary();
                OCI_MSFS_InstallModelBehaviour();
            }
        }
    }
}
