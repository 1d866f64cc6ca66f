/*
 * Installs one downloaded repaint into the matching OCI sim object and attaches the resulting
 * Fltsim entry to the given aircraft variation. The extracted archive folder is searched for the
 * fltsim file, and the first section whose title matches becomes a new Fltsim whose Model, Sim and
 * Texture point into the sim object. Texture files are then chosen and copied into a new
 * "texture.<name>" folder, either by regex and name matching with a priority pick or from an
 * explicit path list; IsPathInsideRepaintFolder guards that list. Next the code converts the
 * textures, writes texture.cfg, runs optional lightmap and alpha conversions, and deletes textures
 * identical to base textures. For MSFS it also renames textures, writes json sidecars and a
 * per-repaint model.cfg, and the entry is only added to the sim object CFG near the end. The
 * method relies on shared controller state: combinedDB, hostDB, SimObjects, FSGameEngine,
 * FS_Selected and aigaim_addon_textureLocation.
 */
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.AIManager.Properties;
using GaltaRa.Common.FlightSimulator.Flightplans;
using GaltaRa.Common.FlightSimulator.SimObjects;
using GaltaRa.Common.Flightplans.Configuration;
using GaltaRa.Common.MSFS2020.Textures;
using GaltaRa.Databases.Models;
using GaltaRa.Utilities.FlightSimulator;
using GaltaRa.Utilities.Systems;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace GaltaRa.AIManager.Controller
{
    partial class AIManagerController
    {
        /// <summary>
        /// Resolves both paths with Path.GetFullPath so ".." segments are applied before comparing.
        /// For example, base "C:\t\set" and path "C:\t\set\..\x.dds" resolve to "C:\t\x.dds", which
        /// does not start with "C:\t\set\", so the result is false.
        /// </summary>
        private static bool IsPathInsideRepaintFolder(string baseFolder, string path)
        {
            try
            {
                // Trimming and then re-adding exactly one separator means "C:\t\set2\a.dds" is not
                // accepted as inside "C:\t\set". A base that already ends in a separator also does
                // not end up with a doubled one.
                string fullBase = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string fullPath = Path.GetFullPath(path);
                // The comparison ignores case, matching Windows paths. The base folder itself,
                // without anything below it, does not pass because it lacks the trailing
                // separator.
                return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                // Any exception while resolving the paths, such as invalid characters or a null
                // argument, counts as outside, so the caller skips that entry.
                return false;
            }
        }

        /// <summary>
        /// The set describes the repaint archive and the aircraft is the variation that receives
        /// the Fltsim. Success is only visible through aircraft.Fltsim being set and the log; if no
        /// fltsim file or section matches, the method ends quietly after the texture folder has
        /// already been created.
        /// </summary>
        private void OCI_InstallRepaint(AircraftDataSet set, Variation_Setup aircraft)
        {
            try
            {
                AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - Install: " + set.Title);
                if (set.IsTemp)
                    AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - Install as TEMP!");
                // The model entry drives the sim object lookup, the valid and old texture names,
                // the heavy flag, the model file and the OCI entry lookups below.
                ModelDBEntry model = combinedDB.getModelByIdentifyer(set.Modelidentifyer);

                // The archive is expected to be extracted under the temp repaints folder, named
                // after the file with ".zip", ".ZIP" or ".Zip" removed, so "abc.zip" maps to
                // "<temp>\abc".
                string setfolder = Path.Combine(AIGAIM_FOLDER_TEMP_REPAINTS, set.Filename.Replace(".zip", "").Replace(".ZIP", "").Replace(".Zip", ""));
                string simObjectIdentifyer = Properties.Resources.AIGAIM_OCI_ADDON_SIMOBJECT_PREFIX + model.SimObject_Foldername;
                // Single() throws unless exactly one sim object with OCI information has a
                // directory ending in prefix plus model folder; the outer catch then logs and the
                // install is abandoned.
                SimObject simObject = SimObjects.Where(n => n != null && n.Directory != null && n.OCIInformation != null && n.Directory.EndsWith(simObjectIdentifyer)).Single();

                // The airline name is removed from the aircraft title. For "Airline X A320 -
                // Sharklets" with airline "Airline X" the result is "A320 - Sharklets".
                string variation = aircraft.Title.Replace(set.AircraftSet.FlightplanConfiguration.Airline, "").Trim(' ');
                // The default folder name is "<ICAO>-<Airline>". When the fltsims carry an
                // ATC_AIRLINE key, the text before its first comma replaces the ICAO part.
                string texturefoldername = set.AircraftSet.FlightplanConfiguration.ICAO + "-" + set.AircraftSet.FlightplanConfiguration.Airline;
                if (set.AircraftSet.Fltsims.Where(n => n.Key == Common.FlightSimulator.SimObjects.Enum.FltsimKey.ATC_AIRLINE).Count() > 0)
                    texturefoldername = set.AircraftSet.Fltsims.Where(n => n.Key == Common.FlightSimulator.SimObjects.Enum.FltsimKey.ATC_AIRLINE).First().Value.ToString().Split(',').First() + "-" + set.AircraftSet.FlightplanConfiguration.Airline;

                // Only titles with a " - " separator after the airline get a suffix, so variants
                // of one airline land in different texture folders.
                if (variation.Contains(" - "))
                {
                    // The full aircraft title is split here, and everything after the first " - "
                    // is rejoined with its separators. For "Airline X A320 - Sharklets - Retro"
                    // the value is "Sharklets - Retro", giving "ABC-Airline X_Sharklets - Retro".
                    string[] parts = Regex.Split(aircraft.Title, " - ");
                    string value = "";
                    for (int i = 1; i < parts.Count(); i++)
                        if (i == parts.Count() - 1)
                            value += parts[i];
                        else
                            value += parts[i] + " - ";
                    texturefoldername += "_" + value;
                }
                // Characters that Windows forbids in file names are replaced with underscores,
                // because the name is used both as a folder name and as the fltsim texture value.
                texturefoldername = texturefoldername.Replace('<', '_').Replace('>', '_').Replace(':', '_').Replace('"', '_').Replace('/', '_').Replace('\\', '_').Replace('|', '_').Replace('?', '_').Replace('*', '_');

                // Temp installs get a "_temp" suffix so they do not share a texture folder with a
                // permanent install of the same livery.
                if (aircraft.AircraftDataSet.IsTemp)
                    texturefoldername += "_temp";
                // The folder is "texture.<name>" inside the sim object; the fltsim Texture value
                // set below is the part after "texture.".
                string texturefolder = Path.Combine(simObject.Directory, "texture." + texturefoldername);
                Folder.Create(texturefolder);

                // Stays null until a matching section is found, and it is only dereferenced inside
                // that branch.
                Fltsim fltsim_instance = null;

                AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - Try to find fltsimfile: " + set.Fltsim_Filename + " in " + setfolder);
                // The wildcard pattern is broad, for example "*aircraft.cfg*" also finds
                // "old_aircraft.cfg". The check below keeps only files whose exact name, ignoring
                // case, follows a backslash.
                foreach (string file_search in Directory.GetFiles(setfolder, "*" + set.Fltsim_Filename + "*", SearchOption.AllDirectories))
                {
                    if (file_search.ToLower().EndsWith(@"\" + set.Fltsim_Filename.ToLower()))
                    {
                        AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - Getting Fltsim-Entries from: " + file_search);
                        AIManagerLogger.logStackTrace("\tCheck for: " + set.Fltsim_Title);
                        switch (FSGameEngine)
                        {
                            case Utilities.FlightSimulator.FSGameEngine.Prepar3D:
                                // The INI reader is chosen by engine and stored on the set,
                                // because the Fltsim constructors below read it from there.
                                set.Fltsim_Ini = new INI(file_search);
                                break;
                            case Utilities.FlightSimulator.FSGameEngine.MSFS:
                                set.Fltsim_Ini = new INI_MSFS(file_search);
                                break;
                        }
                        // The file has to be opened before SectionNames or the indexer can be
                        // used.
                        set.Fltsim_Ini.Open();
                        foreach (string fltsimsection in set.Fltsim_Ini.SectionNames)
                        {
                            // The title comparison trims whitespace but is case-sensitive. Because
                            // of the return at the end of this branch, the first matching section
                            // in the first matching file is the only one installed.
                            if (set.Fltsim_Ini[fltsimsection, "title"] != null
                                && set.Fltsim_Ini[fltsimsection, "title"].ToString().Trim().Equals(set.Fltsim_Title))
                            {
                                AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - Found fltsim-section for: " + set.Fltsim_Title);
                                // The section has to be stored on the set before a Fltsim is
                                // constructed from it, because the constructor takes only the set.
                                set.Fltsim_Ini_Section = fltsimsection;
                                switch (FSGameEngine)
                                {
                                    case Utilities.FlightSimulator.FSGameEngine.Prepar3D:
                                        fltsim_instance = new Common.FlightSimulator.SimObjects.ESP.Fltsim_ESP(set);
                                        break;
                                    case Utilities.FlightSimulator.FSGameEngine.MSFS:
                                        fltsim_instance = new Common.FlightSimulator.SimObjects.MSFS.Fltsim_MSFS(set);
                                        break;
                                }
                                // The OCI prefix goes in front of the parsed title, and any switch
                                // words are appended after a space.
                                fltsim_instance.Title = Properties.Resources.AIGAIM_OCI_ADDON_SIMOBJECT_PREFIX + fltsim_instance.Title;
                                if (set.SwitchWords != null && set.SwitchWords != "")
                                    fltsim_instance.Title += " " + set.SwitchWords;
                                // Model and Sim come from the OCI entry whose ID equals the model
                                // identifier. Single() throws if there is not exactly one such
                                // entry, which aborts the install through the outer catch.
                                fltsim_instance.Model = simObject.OCIInformation.Entries.Where(n => n.ID == model.Identifyer).Single().Modelfolder;
                                fltsim_instance.Sim = simObject.OCIInformation.Entries.Where(n => n.ID == model.Identifyer).Single().AirFile;
                                // The Texture value is the folder name without its "texture."
                                // prefix, matching the folder created above.
                                fltsim_instance.Texture = texturefoldername;

                                // The ini's atc_parking_types value is only used when parsing
                                // produced no parking type. If reading it throws, for example
                                // because the key is missing, "GATE" is used.
                                if (fltsim_instance.ParkingType.Count() == 0)
                                {
                                    try
                                    {
                                        fltsim_instance.ParkingTypes = set.Fltsim_Ini[fltsimsection, "atc_parking_types"].ToString();
                                    }
                                    catch
                                    {
                                        fltsim_instance.ParkingTypes = "GATE";
                                    }
                                }

                                try
                                {
                                    // An atc_heavy of "1" forces heavy. A value of "0" makes the
                                    // entry heavy only when the model is heavy. Any other value
                                    // leaves Heavy as constructed, and a read failure sets heavy
                                    // only for heavy models.
                                    switch (set.Fltsim_Ini[fltsimsection, "atc_heavy"].ToString())
                                    {
                                        case "0":
                                            if (model.IsHeavy)
                                                fltsim_instance.Heavy = true;
                                            else
                                                fltsim_instance.Heavy = false;
                                            break;
                                        case "1":
                                            fltsim_instance.Heavy = true;
                                            break;
                                    }
                                }
                                catch
                                {
                                    if (model.IsHeavy)
                                        fltsim_instance.Heavy = true;
                                }
                                // The description carries the model identifier.
                                fltsim_instance.Description = model.Identifyer;

                                // There are two ways to choose textures: with no explicit paths in
                                // the set's XML, files are matched by folder and name; otherwise
                                // the listed paths are used in the else branch.
                                if (set.OCI_TextureFiles.Count == 0)
                                {
                                    AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - No OCI-Texturepaths in XML");
                                    // The regex matches any lowercased path that contains
                                    // "texture.<texture value>\" or "all textures\". Regex-special
                                    // characters in the value are escaped and both slash kinds
                                    // become an escaped backslash. For texture=abc it matches
                                    // "c:\tmp\set\texture.abc\fuse.dds".
                                    Regex regex = new Regex(@".*" + "(texture." + set.Fltsim_Ini[fltsimsection, "texture"].ToString().Replace(@"\", @"\\").Replace("/", @"\\").
                                        Replace(".", @"\.").Replace("!", @"\!").Replace("§", @"\§").Replace("$", @"\$").Replace("%", @"\%").
                                        Replace("&", @"\&").Replace("(", @"\(").Replace(")", @"\)").Replace("=", @"\=").Replace("{", @"\{").
                                        Replace("[", @"\[").Replace("]", @"\]").Replace("}", @"\}").Replace("´", @"\´").Replace("`", @"\`").
                                        Replace("@", @"\@").Replace("€", @"\€").Replace(";", @"\;").Replace(",", @"\,").Replace("+", @"\+").
                                        Replace("~", @"\~").Replace("'", @"'").Replace("#", @"\#").Replace("^", @"\^").Replace("°", @"\°").
                                        Replace("-", @"\-").ToLower().Trim() + "|all textures)" + @"\\.*");
                                    List<Textures.Files.TextureFile> texturefiles = new List<Textures.Files.TextureFile>();
                                    List<string> texturefilesStrings = new List<string>();
                                    // Lower- and upper-case extension patterns are both searched.
                                    // A path listed twice ends up with the same base name and an
                                    // equal priority, so the dedupe step below keeps one entry.
                                    texturefilesStrings.AddRange(Directory.GetFiles(setfolder, "*.dds", SearchOption.AllDirectories));
                                    texturefilesStrings.AddRange(Directory.GetFiles(setfolder, "*.DDS", SearchOption.AllDirectories));
                                    texturefilesStrings.AddRange(Directory.GetFiles(setfolder, "*.bmp", SearchOption.AllDirectories));
                                    texturefilesStrings.AddRange(Directory.GetFiles(setfolder, "*.BMP", SearchOption.AllDirectories));
                                    foreach (string texturefilePath in texturefilesStrings)
                                    {
                                        if (regex.IsMatch(texturefilePath.ToLower()))
                                        {
                                            string tff = texturefilePath.Split('\\').Last();
                                            // Under Prepar3D, files ending in ".png.dds" are
                                            // skipped; other engines accept them.
                                            if (this.FSGameEngine != Utilities.FlightSimulator.FSGameEngine.Prepar3D || !tff.ToLower().EndsWith(".png.dds"))
                                            {
                                                // A file is kept if its full lowercased name, or the
                                                // part before the first dot, is a valid or old
                                                // texture name of the model. "FUSE.png.dds" is
                                                // tested as "fuse.png.dds" and then as "fuse".
                                                if (model.ValidTextureNames.Contains(tff.ToLower()))
                                                    texturefiles.Add(new Textures.Files.TextureFile(texturefilePath));
                                                else if (model.ValidTextureNames.Contains(tff.ToLower().Split('.').First()))
                                                    texturefiles.Add(new Textures.Files.TextureFile(texturefilePath));
                                                else if (model.OldTextureNames.Contains(tff.ToLower()))
                                                    texturefiles.Add(new Textures.Files.TextureFile(texturefilePath));
                                                else if (model.OldTextureNames.Contains(tff.ToLower().Split('.').First()))
                                                    texturefiles.Add(new Textures.Files.TextureFile(texturefilePath));
                                            }
                                        }
                                    }
                                    // Holds one entry per base name (the text before the first
                                    // dot, ignoring case), with the path and the highest priority
                                    // seen so far.
                                    List<Tuple<string, Int32>> texturefilesForCopy = new List<Tuple<string, Int32>>();
                                    foreach (Textures.Files.TextureFile file in texturefiles)
                                    {
                                        string file_filename = file.fileinfo.Name.Split('.')[0];
                                        // Priority comes from the texture file itself, and the
                                        // flag is true only when MSFS2020 is the selected
                                        // simulator.
                                        int prio_value = file.PrioValueForOCI(false);
                                        if (this.FS_Selected == FSType.MSFS2020)
                                            prio_value = file.PrioValueForOCI(true);
                                        Tuple<string, Int32> kept_file_PrioValue = null;
                                        try
                                        {
                                            // Match on the base name of each kept file. For
                                            // "C:\s\texture.x\FUSE.png.dds" it is "FUSE", which
                                            // equals "fuse". When Single() finds no match it
                                            // throws, the throw is swallowed, and the file is
                                            // added as a new entry.
                                            kept_file_PrioValue = texturefilesForCopy.Where(n => n.Item1.Split('\\').Last().Split('.').First().ToLower() == file_filename.ToLower()).Single();
                                        }
                                        catch { }

                                        // A new base name is added. An existing one is replaced
                                        // only by a strictly higher priority, so on a tie the file
                                        // found first is kept.
                                        if (kept_file_PrioValue == null)
                                            texturefilesForCopy.Add(new Tuple<string, Int32>(file.fileinfo.FullName, prio_value));
                                        else if (kept_file_PrioValue.Item2 < prio_value)
                                        {
                                            texturefilesForCopy.Remove(kept_file_PrioValue);
                                            texturefilesForCopy.Add(new Tuple<string, Int32>(file.fileinfo.FullName, prio_value));
                                        }
                                    }
                                    AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - Copy Bestmatches");
                                    foreach (Tuple<string, Int32> _file_filename in texturefilesForCopy)
                                    {
                                        string file_fullName = _file_filename.Item1;
                                        // file_filename keeps all extensions, and filename_only is
                                        // the text before the first dot.
                                        string file_filename = _file_filename.Item1.Split('\\').Last();
                                        string filename_only = file_filename.Split('.').First();

                                        // Old names map to new ones by position, so
                                        // OldTextureNames and ValidTextureNames are read as
                                        // parallel lists. With old "fuse_old" and valid
                                        // "fuselage.dds" at the same index, "fuse_old.dds" becomes
                                        // "FUSELAGE.dds".
                                        if (model.OldTextureNames.Count() > 0)
                                        {
                                            if (model.OldTextureNames.Contains(filename_only.ToLower()))
                                            {
                                                int index = model.OldTextureNames.IndexOf(filename_only.ToLower());
                                                string new_filename = model.ValidTextureNames[index].Split('.').First().ToUpper();
                                                file_filename = file_filename.Replace(filename_only, new_filename);
                                            }
                                        }

                                        // An existing target is never overwritten, so a file
                                        // already in the texture folder is kept.
                                        if (!File.Exists(Path.Combine(texturefolder, file_filename)))
                                        {
                                            AIManagerLogger.logStackTrace("\t\t\t" + file_fullName);
                                            File.Copy(_file_filename.Item1, Path.Combine(texturefolder, file_filename));
                                            // MSFS textures may have a ".json" sidecar, which is
                                            // copied under the same, possibly renamed, file name.
                                            if (File.Exists(file_fullName + ".json") && FSGameEngine == Utilities.FlightSimulator.FSGameEngine.MSFS)
                                            {
                                                File.Copy(file_fullName + ".json", Path.Combine(texturefolder, file_filename + ".json"));
                                                AIManagerLogger.logStackTrace("\t\t\t" + file_fullName + ".json");
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - OCI-Texturepaths in XML");
                                    foreach (string _file in set.OCI_TextureFiles)
                                    {
                                        // Listed paths are appended to the set folder by plain
                                        // concatenation, so each is expected to start with a
                                        // separator. Entries that resolve outside the set folder,
                                        // such as "\..\..\x.dds", are skipped.
                                        string texturefile = setfolder + _file;
                                        if (!IsPathInsideRepaintFolder(setfolder, texturefile))
                                            continue;
                                        string filename_file = texturefile.Split('\\').Last();
                                        // The full lowercased name is checked first, then the base
                                        // name before the first dot; both branches copy under the
                                        // unchanged file name. File.Copy without overwrite throws
                                        // if the target exists, and the outer catch would then end
                                        // the install.
                                        if (model.ValidTextureNames.Contains(filename_file.ToLower()))
                                        {
                                            if (File.Exists(texturefile))
                                            {
                                                AIManagerLogger.logStackTrace("\t\t\t" + texturefile);
                                                File.Copy(texturefile, Path.Combine(texturefolder, Path.GetFileName(texturefile)));
                                                if (File.Exists(texturefile + ".json") && FSGameEngine == Utilities.FlightSimulator.FSGameEngine.MSFS)
                                                {
                                                    File.Copy(texturefile + ".json", Path.Combine(texturefolder, Path.GetFileName(texturefile) + ".json"));
                                                    AIManagerLogger.logStackTrace("\t\t\t" + texturefile + ".json");
                                                }
                                            }
                                        }
                                        else if (model.ValidTextureNames.Contains(filename_file.ToLower().Split('.').First()))
                                        {
                                            AIManagerLogger.logStackTrace("\t\t\t" + texturefile);
                                            if (File.Exists(texturefile))
                                            {
                                                File.Copy(texturefile, Path.Combine(texturefolder, Path.GetFileName(texturefile)));
                                                AIManagerLogger.logStackTrace("\t\t\t" + texturefile);
                                                if (File.Exists(texturefile + ".json") && FSGameEngine == Utilities.FlightSimulator.FSGameEngine.MSFS)
                                                {
                                                    File.Copy(texturefile + ".json", Path.Combine(texturefolder, Path.GetFileName(texturefile) + ".json"));
                                                    AIManagerLogger.logStackTrace("\t\t\t" + texturefile + ".json");
                                                }
                                            }
                                        }
                                    }
                                }

                                // All copied textures are recompressed. Prepar3D textures are
                                // always reduced to 2048 pixels, while MSFS textures are reduced
                                // only when the OCI_MSFS_Use2048Texture setting is on. The boolean
                                // argument differs by engine.
                                switch (FSGameEngine)
                                {
                                    case Utilities.FlightSimulator.FSGameEngine.Prepar3D:
                                        Textures.Converter.TextureConverter.ConvertDirectoryToBestCompression(texturefolder, true);
                                        Textures.Converter.TextureConverter.ReduceDirectoryTo2048Pixels(texturefolder, true);
                                        break;
                                    case Utilities.FlightSimulator.FSGameEngine.MSFS:
                                        Textures.Converter.TextureConverter.ConvertDirectoryToBestCompression(texturefolder, false);
                                        if (Settings.Default.OCI_MSFS_Use2048Texture)
                                            Textures.Converter.TextureConverter.ReduceDirectoryTo2048Pixels(texturefolder, false);
                                        break;
                                }

                                // When the OCI entry uses local textures, fallback.1 points to the
                                // sibling "oci.texture_<short identifier>" folder and fallback.2
                                // to the base texture folder. Otherwise the base folder is
                                // fallback.1. MSFS2020 climbs four levels and other simulators
                                // three.
                                if (simObject.OCIInformation.Entries.Where(n => n.ID == model.Identifyer).Single().LocalTextures == true)
                                {
                                    AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - Write Fallback");
                                    // The file is opened with append false, so an existing
                                    // texture.cfg in the folder is replaced.
                                    using (StreamWriter streamWriter = new StreamWriter(texturefolder + @"\texture.cfg", false, Encoding.Default))
                                    {
                                        streamWriter.WriteLine("[fltsim]");
                                        streamWriter.WriteLine("fallback.1=..\\oci.texture_" + model.Short_Identifyer);
                                        if (FS_Selected == FSType.MSFS2020)
                                            streamWriter.WriteLine("fallback.2=..\\..\\..\\..\\texture");
                                        else
                                            streamWriter.WriteLine("fallback.2=..\\..\\..\\texture");
                                        streamWriter.Close();
                                    }
                                }
                                else
                                {
                                    using (StreamWriter streamWriter = new StreamWriter(texturefolder + @"\texture.cfg", false, Encoding.Default))
                                    {
                                        streamWriter.WriteLine("[fltsim]");
                                        if (FS_Selected == FSType.MSFS2020)
                                            streamWriter.WriteLine("fallback.1=..\\..\\..\\..\\texture");
                                        else
                                            streamWriter.WriteLine("fallback.1=..\\..\\..\\texture");
                                        streamWriter.Close();
                                    }
                                }
                                // Each optional conversion has its own try, so a failure is only
                                // logged and the install continues with the next step.
                                try
                                {
                                    if (simObject.OCIInformation.Entries.Where(n => n.ID == model.Identifyer).Single().DynamicLight)
                                    {
                                        AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - Convert Lightmap to DL");
                                        OCI_DynmiclightmapConversion(simObject, model, fltsim_instance);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    AIManagerLogger.logStackTrace(ex.Message);
                                    AIManagerLogger.logStackTrace(ex.StackTrace);
                                }

                                if (FSGameEngine == Utilities.FlightSimulator.FSGameEngine.MSFS)
                                {
                                    // The lightmap-from-alpha and alpha modification steps run
                                    // only on MSFS and are skipped for General_Aviation and
                                    // KioskGroundServices targets.
                                    if (set.TargetInstallation != TargetInstallation.General_Aviation && set.TargetInstallation != TargetInstallation.KioskGroundServices)
                                    {
                                        try
                                        {
                                            // The lightmap is derived from alpha before the alpha
                                            // modification runs on the same textures.
                                            if (simObject.OCIInformation.Entries.Where(n => n.ID == model.Identifyer).Single().LMFromAlpha)
                                                OCI_LMBasedOnAlpha(simObject, model, fltsim_instance);
                                        }
                                        catch (Exception ex)
                                        {
                                            AIManagerLogger.logStackTrace(ex.Message);
                                            AIManagerLogger.logStackTrace(ex.StackTrace);
                                        }

                                        try
                                        {
                                            if (simObject.OCIInformation.Entries.Where(n => n.ID == model.Identifyer).Single().AlphaConversion)
                                                OCI_RepaintAlphaModification(simObject, model, fltsim_instance);
                                        }
                                        catch (Exception ex)
                                        {
                                            AIManagerLogger.logStackTrace(ex.Message);
                                            AIManagerLogger.logStackTrace(ex.StackTrace);
                                        }
                                    }
                                }

                                // Deletes each repaint texture whose pixels all equal the
                                // same-named file in aigaim_addon_textureLocation. Heights must
                                // match before pixels are compared, and the scan stops at the
                                // first differing pixel. Any exception is logged and ends the
                                // pass, so the remaining files are kept.
                                try
                                {
                                    foreach (string texturefile in Directory.GetFiles(texturefolder))
                                    {
                                        string filename_repaint = texturefile.Split('\\').Last();
                                        if (File.Exists(Path.Combine(aigaim_addon_textureLocation, filename_repaint)))
                                        {
                                            // Both textures are decoded fully from bytes so their
                                            // bitmaps can be compared pixel by pixel.
                                            Textures.Files.DDSImage repaint_texture = new Textures.Files.DDSImage(File.ReadAllBytes(texturefile));
                                            Textures.Files.DDSImage base_texture = new Textures.Files.DDSImage(File.ReadAllBytes(Path.Combine(aigaim_addon_textureLocation, filename_repaint)));
                                            if (repaint_texture.BitmapImage.Height == base_texture.BitmapImage.Height)
                                            {
                                                bool delete = true;
                                                for (int i = 0; i < repaint_texture.BitmapImage.Height; i++)
                                                {
                                                    for (int j = 0; j < repaint_texture.BitmapImage.Width; j++)
                                                    {
                                                        if (repaint_texture.BitmapImage.GetPixel(j, i) != base_texture.BitmapImage.GetPixel(j, i))
                                                        {
                                                            delete = false;
                                                            break;
                                                        }
                                                    }
                                                    if (!delete)
                                                        break;
                                                }
                                                if (delete)
                                                    File.Delete(texturefile);
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    AIManagerLogger.logStackTrace(ex.Message);
                                    AIManagerLogger.logStackTrace(ex.StackTrace);
                                }

                                // The steps below run only under MSFS: renaming to .png.dds,
                                // default json sidecars, the RAMP parking type and a per-repaint
                                // model folder.
                                if (FSGameEngine == Utilities.FlightSimulator.FSGameEngine.MSFS)
                                {
                                    // This applies only to MSFS2020 models with an XML model file.
                                    // Every .dds not already ".png.dds" is moved to an uppercased
                                    // ".PNG.DDS" path and flipped vertically. For example
                                    // "c:\x\texture.a\fuse.dds" becomes
                                    // "C:\X\TEXTURE.A\FUSE.PNG.DDS".
                                    if (model.FSType.Contains(FSType.MSFS2020) && model.MDLFile.ToLower().EndsWith("xml"))
                                        foreach (string file in Directory.EnumerateFiles(texturefolder, "*.dds"))
                                        {
                                            if (!file.ToLower().EndsWith(".png.dds"))
                                            {
                                                // File.Move does not overwrite, so any existing
                                                // target is deleted before the move.
                                                if (File.Exists(file.ToUpper().Replace(".DDS", ".PNG.DDS")))
                                                    File.Delete(file.ToUpper().Replace(".DDS", ".PNG.DDS"));
                                                File.Move(file, file.ToUpper().Replace(".DDS", ".PNG.DDS"));
                                                Textures.Converter.TextureConverter.VFlip_Texture(file.ToUpper().Replace(".DDS", ".PNG.DDS"));
                                                AIManagerLogger.logStackTrace("\t\t\t" + new FileInfo(file).Name + " converted to .png.dds");
                                            }
                                        }

                                    // Each DDS without a sidecar gets a default json with
                                    // USE_MIP_FILTER and MANUAL_MIPS flags. HasTransp is false for
                                    // DXT5 and ATI2 and true for every other compression, and
                                    // SourceFileDate is the file's creation time as a Windows file
                                    // time.
                                    foreach (string file in Directory.EnumerateFiles(texturefolder, "*.DDS"))
                                    {
                                        if (!File.Exists(file + ".json"))
                                        {
                                            List<string> _flags = new List<string>() { TEXTUREFLAG.USE_MIP_FILTER.ToString() };
                                            Textures.Files.TextureFile _file = new Textures.Files.TextureFile(file);
                                            TextureJson textureJson = new TextureJson();
                                            if (_file.Compression == Textures.Files.TextureFileComprassion.DXT5 || _file.Compression == Textures.Files.TextureFileComprassion.ATI2)
                                                textureJson.HasTransp = false;
                                            else
                                                textureJson.HasTransp = true;
                                            _flags.Add(TEXTUREFLAG.MANUAL_MIPS.ToString());
                                            textureJson.SourceFileDate = new FileInfo(file).CreationTime.ToFileTime();
                                            textureJson.Flags = _flags.ToArray();
                                            textureJson.Save(file + ".json");
                                            AIManagerLogger.logStackTrace("\t\t\t" + new FileInfo(file).Name + " added default json file");
                                        }
                                    }

                                    // RAMP is added to the parking types once, and only if it is
                                    // not already present.
                                    if (!fltsim_instance.ParkingType.Contains("RAMP"))
                                        fltsim_instance.ParkingType.Add("RAMP");

                                    // MSFS2020 models get a "model.<texture folder name>" folder
                                    // of their own, and the fltsim Model points to that folder
                                    // instead of the OCI model folder.
                                    if (model.FSType.Contains(FSType.MSFS2020))
                                    {
                                        fltsim_instance.Model = texturefoldername;

                                        string model_directory = Path.Combine(simObject.Directory, "model." + texturefoldername);
                                        Directory.CreateDirectory(model_directory);

                                        if (model.MDLFile.ToLower().EndsWith(".xml"))
                                        {
                                            // With Modelfolder "oci" and model file "x\A320.xml"
                                            // the line is "normal=../model.oci/A320.xml". An empty
                                            // Modelfolder gives "normal=../model/A320.xml".
                                            using (StreamWriter str = new StreamWriter(Path.Combine(model_directory, "model.cfg")))
                                            {
                                                str.WriteLine("[models]");
                                                if (simObject.OCIInformation.Entries.Where(n => n.ID == model.Identifyer).Single().Modelfolder != "")
                                                    str.WriteLine("normal=../model." + simObject.OCIInformation.Entries.Where(n => n.ID == model.Identifyer).Single().Modelfolder + "/" + model.MDLFile.Split('\\').Last());
                                                else
                                                    str.WriteLine("normal=../model/" + model.MDLFile.Split('\\').Last());
                                            }
                                        }
                                        else
                                        {
                                            // Non-XML model files drop a ".MDL" or ".mdl"
                                            // extension, so "A320.mdl" with Modelfolder "oci"
                                            // becomes "normal=../model.oci/A320".
                                            using (StreamWriter str = new StreamWriter(Path.Combine(model_directory, "model.cfg")))
                                            {
                                                str.WriteLine("[models]");
                                                if (simObject.OCIInformation.Entries.Where(n => n.ID == model.Identifyer).Single().Modelfolder != "")
                                                    str.WriteLine("normal=../model." + simObject.OCIInformation.Entries.Where(n => n.ID == model.Identifyer).Single().Modelfolder + "/" + model.MDLFile.Split('\\').Last().Replace(".MDL", "").Replace(".mdl", ""));
                                                else
                                                    str.WriteLine("normal=../model/" + model.MDLFile.Split('\\').Last().Replace(".MDL", "").Replace(".mdl", ""));
                                            }
                                        }
                                    }
                                }

                                // UI fields come from the database entry for the set title and
                                // from the host found for the set URL. If either lookup throws,
                                // the outer catch ends the install before anything is added to the
                                // CFG.
                                fltsim_instance.UIType = combinedDB.getEntry(set.Title).Title.Name;
                                fltsim_instance.UICreatedBy = "Provided by: " + hostDB.findHostForURL(set.URL).Name + " Filename: " + set.Filename;

                                if (FS_Selected == FSType.MSFS2020)
                                {
                                    (fltsim_instance as Common.FlightSimulator.SimObjects.MSFS.Fltsim_MSFS).IsAirTraffic = true;
                                    fltsim_instance.UITyperole = "Commercial Airliner";
                                }

                                AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - Add to CFG");
                                // This is the step that registers the entry in the sim object's
                                // CFG; everything before it only prepared files and the Fltsim
                                // object.
                                simObject.CFG.addNewAircraft(fltsim_instance);

                                AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - Check Fltsim-Errors");
                                try
                                {
                                    // Any exception from the error check is swallowed, so the
                                    // install still counts as done.
                                    fltsim_instance.CheckForErrors(model, FS_Selected);
                                }
                                catch
                                {

                                }

                                AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - Repaint installed");

                                // The caller sees the result through the aircraft: a " (TEMP)"
                                // title suffix for temp sets and the new Fltsim assigned to it.
                                if (set.IsTemp)
                                    aircraft.Title += " (TEMP)";
                                aircraft.Fltsim = fltsim_instance;
                                AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - Aircraft-Title: " + aircraft.Title);
                                if (FSGameEngine == Utilities.FlightSimulator.FSGameEngine.Prepar3D)
                                    OCI_VerifyAirlineCallsign(fltsim_instance.Callsign.ToUpper());
                                // Returning here stops the search, so remaining sections and files
                                // are never examined.
                                return;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any unhandled failure is logged and the method returns. Folders and files
                // created before the failure stay on disk.
                AIManagerLogger.logStackTrace("Unable to install: " + set.Title);
                AIManagerLogger.logStackTrace(ex.Message);
                AIManagerLogger.logStackTrace(ex.StackTrace);
            }
        }
    }
}
