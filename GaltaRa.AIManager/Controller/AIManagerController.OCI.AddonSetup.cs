/*
 * Creates, registers and locates the OCI add-on folder tree for either Prepar3D (P3D) or MSFS, and
 * keeps the effect files in step with another add-on. setupAddonForP3D and setupAddonForMSFS build
 * the folders in a user-chosen directory, register them as a P3D add-on or write an MSFS package
 * manifest, and save the configuration path to the settings. They then create the flight plan
 * database. setOCIPathsP3D reads each folder from the registered add-on's components, while
 * setOCIPathsMSFS builds them from the package location. Both fill the shared aigaim_* path fields
 * and installedAirportDatabase_OCI. OCI_CheckEffectsForFSRebornLightsProfessional reads
 * aigaim_addon_effectsLocation, so the path setup has to run before it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using GaltaRa.AIManager.Classes.OCI;
using GaltaRa.AIManager.Classes.OCI.Airports;
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.Common.Prepar3D;
using GaltaRa.Common.Prepar3D.Addons;
using GaltaRa.Utilities.Systems;
using GaltaRa.Common.Flightplans.Database;
using GaltaRa.AIManager.Properties;
using GaltaRa.Common;
using System.Linq;
using System.Diagnostics;
using System.Drawing.Imaging;

namespace GaltaRa.AIManager.Controller
{
    /// <summary>
    /// Controller-Class for the global GaltaRa AI Manager application
    /// </summary>
    partial class AIManagerController
    {
        #region --- P3D - OCI ---

        /// <summary>
        /// Sets all folder paths for the OCI-Componentns
        /// The Paths are read from the components of the installed addon.
        /// </summary>
        private void setOCIPathsP3D()
        {
            // Each inner block logs its own message and rethrows, so the first missing component
            // ends all later lookups here. The catch at the end then logs the exception, shows a
            // message box and returns without throwing, and the fields not yet reached keep their
            // earlier values.
            try
            {
                #region Get Addon
                try
                {
                    // P3D_Addons must already be loaded. Single() throws if no add-on, or more
                    // than one, carries the name that setupAddonForP3D gives the add-on.
                    aigaim_addon = P3D_Addons.Where(x => x.Name.Equals(Resources.AIGAIM_OCI_ADDON_NAME)).Single();
                }
                catch (Exception ex)
                {
                    AIManagerLogger.logStackTrace("Unable to detect Addon");
                    throw ex;
                }
                #endregion

                #region Traffic Files

                #region traffic 

                try
                {
                    // The traffic and airport components share the Scenery category, so the
                    // component name tells them apart. Single() throws if that name is missing or
                    // appears twice.
                    aigaim_addon_trafficfiles_sceneryLocation = aigaim_addon.Components.Where(x => x.Category == Common.Prepar3D.Addons.Category.Scenery).Single(x => x.Name == "AIGAIM AI Traffic Files").Path;
                }
                catch (Exception ex)
                {
                    AIManagerLogger.logStackTrace("Unable to find Traffic Scenery Component");
                    throw ex;
                }

                #endregion

                #region airport

                try
                {
                    // The texture, AIGTC and airport database paths below are all built from this
                    // value, so it has to be resolved before them.
                    aigaim_addon_airports_sceneryLocation = aigaim_addon.Components.Where(x => x.Category == Common.Prepar3D.Addons.Category.Scenery).Single(x => x.Name == "AIGAIM Airports").Path;
                }
                catch (Exception ex)
                {
                    AIManagerLogger.logStackTrace("Unable to find Airport Scenery Component");
                    throw ex;
                }

                try
                {
                    // The ".." climbs out of the airport scenery folder, and FullName folds it
                    // away: "X\Airports\scenery" becomes "X\Airports\texture". This matches the
                    // layout that setupAddonForP3D creates.
                    aigaim_addon_airports_textureLocation = new DirectoryInfo(Path.Combine(aigaim_addon_airports_sceneryLocation, "..", "texture")).FullName;
                }
                catch (Exception ex)
                {
                    AIManagerLogger.logStackTrace("Unable to set texture directory");
                    throw ex;
                }

                try
                {
                    // DirectoryInfo does not need the folder to exist, so the path is built even
                    // though setup makes no AIGTC folder. The catch below does not rethrow, so a
                    // failure here leaves the field unchanged and the lookups go on.
                    aigaim_addon_aigtc_airports_directory = new DirectoryInfo(Path.Combine(aigaim_addon_airports_sceneryLocation, "..", "AIGTC")).FullName;
                }
                catch (Exception ex)
                {

                }

                #endregion

                #endregion

                #region simobjects
                try
                {
                    // Single() without a predicate requires exactly one SimObjects component. The
                    // same rule applies to Texture, Scripts and Effects below.
                    aigaim_addon_airplanesLocation = aigaim_addon.Components.Where(x => x.Category == Common.Prepar3D.Addons.Category.SimObjects).Single().Path;
                }
                catch (Exception ex)
                {
                    AIManagerLogger.logStackTrace("Unable to find SimObject Component");
                    throw ex;
                }
                #endregion

                #region texture

                try
                {
                    aigaim_addon_textureLocation = aigaim_addon.Components.Where(x => x.Category == Common.Prepar3D.Addons.Category.Texture).Single().Path;
                }
                catch (Exception ex)
                {
                    AIManagerLogger.logStackTrace("Unable to find Texture Component");
                    throw ex;
                }

                #endregion

                #region scripts

                try
                {
                    aigaim_addon_scriptLocation = aigaim_addon.Components.Where(x => x.Category == Common.Prepar3D.Addons.Category.Scripts).Single().Path;
                }
                catch (Exception ex)
                {
                    AIManagerLogger.logStackTrace("Unable to find Scripts Component");
                    throw ex;
                }

                #endregion

                #region effects

                try
                {
                    aigaim_addon_effectsLocation = aigaim_addon.Components.Where(x => x.Category == Common.Prepar3D.Addons.Category.Effects).Single().Path;
                }
                catch (Exception ex)
                {
                    AIManagerLogger.logStackTrace("Unable to find Effects Component");
                    throw ex;
                }

                #endregion

                #region sound

                try
                {
                    // No component of the add-on describes sound, so this path is built from
                    // AIGAIM_AddonPath rather than read from the components.
                    aigaim_addon_soundaiLocation = Path.Combine(AIGAIM_AddonPath, "Sound", "AI");
                }
                catch (Exception ex)
                {
                    AIManagerLogger.logStackTrace("Unable to build Soundpath");
                    throw ex;
                }

                #endregion


                // There may be a missconfiguration. To avoid crashes use default value!
                try
                {
                    AIManagerLogger.logStackTrace("\t\tLoad locla airport database");
                    // Set Local Airport Database
                    installedAirportDatabase_OCI = new InstalledAirportDatabase(Path.Combine(aigaim_addon_airports_sceneryLocation, "..", Resources.AIGAIM_OCI_ADDON_INSTALLEDAIRPORTS_DATABASE_FILENAME));
                }
                catch (Exception ex)
                {
                    // If the database cannot be loaded, its file is deleted and an empty one is
                    // created in its place. For example, "X\Airports\scenery\..\<db file>"
                    // resolves to "X\Airports\<db file>". If this second attempt also throws, the
                    // exception reaches the outer catch.
                    if (File.Exists(Path.Combine(aigaim_addon_airports_sceneryLocation, "..", Resources.AIGAIM_OCI_ADDON_INSTALLEDAIRPORTS_DATABASE_FILENAME)))
                    {
                        File.Delete(Path.Combine(aigaim_addon_airports_sceneryLocation, "..", Resources.AIGAIM_OCI_ADDON_INSTALLEDAIRPORTS_DATABASE_FILENAME));
                    }
                    installedAirportDatabase_OCI = new InstalledAirportDatabase(Path.Combine(aigaim_addon_airports_sceneryLocation, "..", Resources.AIGAIM_OCI_ADDON_INSTALLEDAIRPORTS_DATABASE_FILENAME));
                }
            }
            catch (Exception ex2)
            {
                AIManagerLogger.logStackTrace(ex2.Message);
                AIManagerLogger.logStackTrace(ex2.StackTrace);
                // The caller gets no exception. Only the log and this message show that the paths
                // were left incomplete.
                MessageBox.Show("AIM is unable to set OCI Paths! Please report this with the AIM Log files in the LANVORA Forum!. Any OCI installation will cause problems until this problem is fixed!");
                return;
            }
        }

        /// <summary>
        /// Sets all folder paths for the OCI-Componentns
        /// The Paths are built from the location of the installed OCI package.
        /// </summary>
        private void setOCIPathsMSFS()
        {
            try
            {
                // Packages with a null manifest or a null title are skipped. The title must equal
                // the one that setupAddonForMSFS writes into the manifest. Single() throws if no
                // package or more than one matches, and the outer catch only logs that, with no
                // message box.
                Common.MSFS2020.Packages.Package AMSFS_OCIPackage = MSFS_Packages.Where(n => n != null && n.Manifest != null && n.Manifest.title != null && n.Manifest.title.Equals(Resources.AIGAIM_OCI_ADDON_NAME_BETA)).Single();
                string location = AMSFS_OCIPackage.Location;
                // A location longer than 120 characters only triggers a warning, and the method
                // goes on setting the paths.
                if (location.Length > 120) MessageBox.Show("Your OCI installation is located in a directory that will come close to the maximum path-length of 255 characters!\n\nTo make sure AIM runs without issues it is suggested to move the OCI package somewhere else.\n\nUse the Move-Option in the OCI settings to relocate the package add to a junction-link in your community directory so MSFS and AIM can detect the new OCI loaction without issues.");

                // The matched package is kept in the shared field for other code in the class.
                aigaim_package = AMSFS_OCIPackage;

                #region Traffic Files

                #region traffic 

                try
                {
                    // In the MSFS layout, traffic files and airports share one scenery folder, so
                    // this path and the airport scenery path below are identical.
                    // setupAddonForMSFS creates them the same way.
                    aigaim_addon_trafficfiles_sceneryLocation = Path.Combine(location, "Scenery", "World", "scenery");
                }
                catch (Exception ex)
                {
                }

                #endregion

                #region airport

                try
                {
                    aigaim_addon_airports_sceneryLocation = Path.Combine(location, "Scenery", "World", "scenery");
                }
                catch (Exception ex)
                {

                }

                try
                {
                    aigaim_addon_airports_textureLocation = Path.Combine(location, "Scenery", "World", "texture");
                }
                catch (Exception ex)
                {

                }

                try
                {
                    // Setup creates the "Airports" folder but not "AIGTC". Path.Combine only joins
                    // strings, so the path is set either way.
                    aigaim_addon_aigtc_airports_directory = Path.Combine(location, "Airports", "AIGTC");
                }
                catch (Exception ex)
                {

                }
                #endregion

                #endregion

                #region simobjects
                try
                {
                    // The "Airplanes" subfolder matches the SimObjects directory that
                    // setupAddonForMSFS creates.
                    aigaim_addon_airplanesLocation = Path.Combine(location, "SimObjects", "Airplanes");
                }
                catch (Exception ex)
                {
                }
                #endregion

                #region texture

                try
                {
                    aigaim_addon_textureLocation = Path.Combine(location, "Texture");
                }
                catch (Exception ex)
                {
                }

                #endregion

                #region scripts

                try
                {
                    aigaim_addon_scriptLocation = Path.Combine(location, "Scripts");
                }
                catch (Exception ex)
                {
                }

                #endregion

                #region effects

                try
                {
                    aigaim_addon_effectsLocation = Path.Combine(location, "Effects");
                }
                catch (Exception ex)
                {
                }

                #endregion

                #region sound

                try
                {
                    // Unlike the P3D branch, the sound path is taken from the package location.
                    // Setup creates no "Sound" folder.
                    aigaim_addon_soundaiLocation = Path.Combine(location, "Sound", "AI");
                }
                catch (Exception ex)
                {
                }

                #endregion

                try
                {
                    // The database path climbs out of AIGTC: "L\Airports\AIGTC\..\<db file>"
                    // becomes "L\Airports\<db file>". On failure the error is only logged. Unlike
                    // the P3D branch, the file is not deleted and recreated, and
                    // installedAirportDatabase_OCI keeps its previous value.
                    AIManagerLogger.logStackTrace("\t\tLoad locla airport database");
                    // Set Local Airport Database
                    installedAirportDatabase_OCI = new InstalledAirportDatabase(Path.Combine(aigaim_addon_aigtc_airports_directory, "..", Resources.AIGAIM_OCI_ADDON_INSTALLEDAIRPORTS_DATABASE_FILENAME));
                }
                catch (Exception ex)
                {
                    AIManagerLogger.logStackTrace("Unable to load Airport-DB");
                }
            }
            catch (Exception ex2)
            {
                AIManagerLogger.logStackTrace(ex2.Message);
                AIManagerLogger.logStackTrace(ex2.StackTrace);
            }
        }
        #endregion


        /// <summary>
        /// Action for the Setup Button in the OCI Management Section
        /// Create a new addon and asign all necessary components and create the folder structure.
        /// </summary>
        /// <param name="selectedPath">The Path where all files will be stored while the creation of the addon</param>
        internal void setupAddonForP3D(String selectedPath)
        {
            // If the add-on is already present, the method returns at once, without a message, and
            // creates nothing.
            if (AIGAIMAddonPresent())
            {
                return;
            }

            try
            {
                // A null ProgramDataAddon means the P3D add-on configuration has not been read,
                // and the add-on cannot be registered without it.
                if (p3dconfig.ProgramDataAddon == null)
                {
                    MessageBox.Show("Please restart AIM! AIM needs to read some P3D files before you can start the setup.");
                    return;
                }

                AIManagerLogger.log("Setup OCI for P3D");
                AIManagerLogger.logStackTrace("\tLocation: " + selectedPath);

                #region create folderstructur
                // Path.Combine with a single element returns that element unchanged, so
                // BASE_DIRECTORY equals selectedPath.
                String BASE_DIRECTORY = Path.Combine(new String[] { selectedPath });
                String OCI_DIRECTORY = Path.Combine(BASE_DIRECTORY, "OCI-Configuration");
                String WORLD_SCENERY_DIRECTORY = Path.Combine(BASE_DIRECTORY, "Traffic Files", "scenery");
                String AIRPORT_SCENERY_DIRECTORY = Path.Combine(BASE_DIRECTORY, "Airports", "scenery");
                String AIRPORT_TEXTURE_DIRECTORY = Path.Combine(BASE_DIRECTORY, "Airports", "texture");
                String SIMOBJECTS_DIRECTORY = Path.Combine(BASE_DIRECTORY, "SimObjects");
                String EFFECTS_DIRECTORY = Path.Combine(BASE_DIRECTORY, "Effects");
                String TEXTURE_DIRECTORY = Path.Combine(BASE_DIRECTORY, "Texture");
                String SCRIPTS_DIRECTORY = Path.Combine(BASE_DIRECTORY, "Scripts");

                // Each parent folder is created before its children. The component paths below
                // point into this tree.
                Folder.Create(BASE_DIRECTORY);
                Folder.Create(OCI_DIRECTORY);

                Folder.Create(Path.Combine(BASE_DIRECTORY, "Traffic Files"));
                Folder.Create(WORLD_SCENERY_DIRECTORY);

                Folder.Create(Path.Combine(BASE_DIRECTORY, "Airports"));
                Folder.Create(AIRPORT_SCENERY_DIRECTORY);
                Folder.Create(AIRPORT_TEXTURE_DIRECTORY);

                Folder.Create(SIMOBJECTS_DIRECTORY);
                Folder.Create(EFFECTS_DIRECTORY);
                Folder.Create(Path.Combine(EFFECTS_DIRECTORY, "texture"));
                Folder.Create(TEXTURE_DIRECTORY);
                Folder.Create(SCRIPTS_DIRECTORY);

                #endregion

                #region create P3D Addon
                // setOCIPathsP3D finds the two Scenery components only by these exact names,
                // so they must stay identical there. The remaining components are found by
                // category alone, so each of those categories may hold only one component.
                AddOn addon = new AddOn();
                // setOCIPathsP3D finds the add-on by this exact resource name with Single(), so no
                // other installed add-on may share it.
                addon.Name = Resources.AIGAIM_OCI_ADDON_NAME;
                // addon.xml is written to this folder by saveXML below, so the add-on's own path
                // is the configuration folder rather than the base folder.
                addon.Path = OCI_DIRECTORY;
                addon.Description = "The default Skyline Traffic Addon for adding AI Traffic by the OCI-Modul of LANVORA AI Manager";

                // Add 'AI Traffic' Component
                Common.Prepar3D.Addons.Component component_tffc = new Common.Prepar3D.Addons.Component();
                component_tffc.Category = Common.Prepar3D.Addons.Category.Scenery;
                component_tffc.Name = "AIGAIM AI Traffic Files";
                component_tffc.Path = WORLD_SCENERY_DIRECTORY;
                addon.Components.Add(component_tffc);

                // Add 'AI Traffic Airports' Component
                Common.Prepar3D.Addons.Component component_airp = new Common.Prepar3D.Addons.Component();
                component_airp.Category = Common.Prepar3D.Addons.Category.Scenery;
                component_airp.Name = "AIGAIM Airports";
                component_airp.Path = AIRPORT_SCENERY_DIRECTORY;
                addon.Components.Add(component_airp);

                // Add 'SimObjects' Component
                Common.Prepar3D.Addons.Component component_aso = new Common.Prepar3D.Addons.Component();
                // This component gets no Name, because setOCIPathsP3D finds it by its SimObjects
                // category alone.
                component_aso.Category = Common.Prepar3D.Addons.Category.SimObjects;
                component_aso.Path = SIMOBJECTS_DIRECTORY;
                addon.Components.Add(component_aso);

                // Add 'Effects' Component
                Common.Prepar3D.Addons.Component component_eff = new Common.Prepar3D.Addons.Component();
                component_eff.Category = Common.Prepar3D.Addons.Category.Effects;
                component_eff.Path = EFFECTS_DIRECTORY;
                addon.Components.Add(component_eff);

                // Add 'Texture' Component
                Common.Prepar3D.Addons.Component component_tex = new Common.Prepar3D.Addons.Component();
                component_tex.Category = Common.Prepar3D.Addons.Category.Texture;
                component_tex.Path = TEXTURE_DIRECTORY;
                addon.Components.Add(component_tex);

                // Add 'Scripts' Component
                Common.Prepar3D.Addons.Component component_script = new Common.Prepar3D.Addons.Component();
                component_script.Category = Common.Prepar3D.Addons.Category.Scripts;
                component_script.Path = SCRIPTS_DIRECTORY;
                addon.Components.Add(component_script);

                //---------------------------------------
                // Save addon.xml and install addon in P3D

                addon.saveXML(OCI_DIRECTORY);
                // Registers the add-on in the P3D configuration. The section loop below then reads
                // that configuration back.
                p3dconfig.ProgramDataAddon.addNewAddon(addon);

                aigaim_addon = addon;

                // Searches the configuration for the section titled "AIGAIM AI Traffic" and
                // records its name on the add-on. A section whose title lookup throws is skipped.
                // If no title matches, SectionName is left unset.
                foreach (String section in p3dconfig.ProgramDataAddon.ini.SectionNames)
                {
                    try
                    {
                        if (p3dconfig.ProgramDataAddon.ini[section, "title"].ToString() == "AIGAIM AI Traffic")
                        {
                            aigaim_addon.SectionName = section;
                            break;
                        }
                    }
                    catch (Exception ex) { }
                }
                #endregion
                #region Save OCI Data
                // Save OCI-Path in Settings
                Properties.Settings.Default.OCI_LastValidPath_P3D = OCI_DIRECTORY;
                // Saving the settings here keeps the configuration path even if a later step
                // throws.
                Properties.Settings.Default.Save();

                // Set OCI-Paths
                setOCIPaths();

                // Update warning for P3D Payware
                OCI_SetUpPaywareInformation();

                // Create FP-Database
                InstalledFlightplanDatabase fpdatabase = new InstalledFlightplanDatabase(Path.Combine(WORLD_SCENERY_DIRECTORY, Resources.AIGAIM_FPDATABASE_NAME));
                // The flight plan database lives in the traffic scenery folder. It is added to the
                // shared list before it is first saved.
                LocalFlightplanDatabases.Add(fpdatabase);
                fpdatabase.save();

                // File.Create returns an open stream, and Close releases the handle at once. The
                // empty file's name is the notice itself.
                File.Create(Path.Combine(BASE_DIRECTORY, "DON'T MOVE OR MODIFY ANYTHING IN THIS DIRECTORY!!!!!!!")).Close();
                using (StreamWriter sw = new StreamWriter(Path.Combine(BASE_DIRECTORY, "Copyright.txt")))
                {
                    sw.WriteLine("COPYRIGHT!!!");
                    sw.WriteLine("- The copyright of each installed file remains by the original author. Your are not allowed to modify and/or upload it without the written premission of the author.");
                    sw.WriteLine("- You are not allowed to distribute the files without the written premission of the author.");
                }
                // The GVP file is loaded last, after setOCIPaths has set the path fields.
                OCI_LoadGVPFile();
                #endregion
            }
            catch (Exception ex)
            {
                // Errors are only logged. Folders and files created before the failure stay on
                // disk, and the settings keep any path already saved.
                AIManagerLogger.log("Error wile creating Addon");
                AIManagerLogger.logStackTrace(ex.Message);
                AIManagerLogger.logStackTrace(ex.StackTrace);
            }
        }

        /// <summary>
        /// Builds the same kind of setup as an MSFS package. It creates the folder tree and writes
        /// the manifest and content files. If the folder is outside the Community folder, it links
        /// it there, and it then resolves the paths and creates the flight plan database. Like the
        /// P3D setup, it returns at once when the add-on is already present.
        /// </summary>
        internal void setupAddonForMSFS(String selectedPath)
        {
            if (AIGAIMAddonPresent())
            {
                return;
            }

            try
            {
                // A null package list means the MSFS packages have not been read yet. Without
                // them, setOCIPathsMSFS could not find the new package by its title.
                if (MSFS_Packages == null)
                {
                    MessageBox.Show("Please restart AIM! AIM needs to read some MSFS files before you can start the setup.");
                    return;
                }

                AIManagerLogger.log("Setup OCI for MSFS");
                AIManagerLogger.logStackTrace("\tLocation: " + selectedPath);

                #region create folderstructur
                String BASE_DIRECTORY = Path.Combine(new String[] { selectedPath });
                String OCI_DIRECTORY = Path.Combine(BASE_DIRECTORY, "OCI-Configuration");
                // World and airport scenery are the same folder in this layout, so Folder.Create
                // is called twice for it below.
                String WORLD_SCENERY_DIRECTORY = Path.Combine(BASE_DIRECTORY, "Scenery", "World", "scenery");
                String AIRPORT_SCENERY_DIRECTORY = Path.Combine(BASE_DIRECTORY, "Scenery", "World", "scenery");
                String AIRPORT_TEXTURE_DIRECTORY = Path.Combine(BASE_DIRECTORY, "Scenery", "World", "texture");
                // SimObjects\Airplanes here must match the path that setOCIPathsMSFS builds.
                String SIMOBJECTS_DIRECTORY = Path.Combine(BASE_DIRECTORY, "SimObjects", "Airplanes");
                String EFFECTS_DIRECTORY = Path.Combine(BASE_DIRECTORY, "Effects");
                String TEXTURE_DIRECTORY = Path.Combine(BASE_DIRECTORY, "Texture");
                String SCRIPTS_DIRECTORY = Path.Combine(BASE_DIRECTORY, "Scripts");

                Folder.Create(BASE_DIRECTORY);
                Folder.Create(OCI_DIRECTORY);

                Folder.Create(Path.Combine(BASE_DIRECTORY, "Scenery"));
                Folder.Create(Path.Combine(BASE_DIRECTORY, "Scenery", "World"));
                Folder.Create(WORLD_SCENERY_DIRECTORY);

                Folder.Create(AIRPORT_SCENERY_DIRECTORY);
                Folder.Create(AIRPORT_TEXTURE_DIRECTORY);

                // Only "Airports" is created. The AIGTC path that setOCIPathsMSFS builds below it
                // is not.
                Folder.Create(Path.Combine(BASE_DIRECTORY, "Airports"));

                Folder.Create(Path.Combine(BASE_DIRECTORY, "SimObjects"));
                Folder.Create(SIMOBJECTS_DIRECTORY);

                Folder.Create(EFFECTS_DIRECTORY);
                Folder.Create(Path.Combine(EFFECTS_DIRECTORY, "texture"));

                Folder.Create(TEXTURE_DIRECTORY);
                Folder.Create(SCRIPTS_DIRECTORY);

                #endregion

                #region Create MSFS-Package
                // Create MSFS Package
                Common.MSFS2020.Packages.PackageManifest packageManifest = new Common.MSFS2020.Packages.PackageManifest
                {
                    title = Resources.AIGAIM_OCI_ADDON_NAME_BETA,
                    creator = "GaltaRa",
                    manufacturer = "",
                    total_package_size = new DirectoryInfo(BASE_DIRECTORY).EnumerateFiles("*", SearchOption.AllDirectories).Sum(fi => fi.Length).ToString(),
                    minimum_game_version = "1.9.5",
                    content_type = "MISC",
                    package_version = "0.1.0",

                    release_notes = new Dictionary<string, Common.MSFS2020.Packages.ReleaseNotes>()
                    {
                        { "neutral", new Common.MSFS2020.Packages.ReleaseNotes
                        {
                            LastUpdate = "",
                            OlderHistory = ""
                        }}
                    }
                };
                // total_package_size was summed when the manifest object was built, before the
                // manifest or any other file was written. In a new empty folder the folder tree
                // holds no files yet, so the size is "0". The title must match the one
                // setOCIPathsMSFS searches for.
                packageManifest.Save(BASE_DIRECTORY);

                // Create MSFS Package Content
                Common.MSFS2020.Packages.PackageContent packageContent = new Common.MSFS2020.Packages.PackageContent();
                // A content file with default values is saved next to the manifest in the package
                // root.
                packageContent.Save(BASE_DIRECTORY);

                // Create Link
                if (!selectedPath.ToLower().StartsWith(Path.Combine(Properties.Settings.Default.FlightSimulator_MSFS_PackagePath, "Community").ToLower()))
                {
                    // A junction is made only when selectedPath does not already start with
                    // "<package path>\Community", compared in lower case. For example,
                    // "d:\msfs\community\oci" with package path "D:\MSFS" is already inside, so no
                    // link is made. The link name in Community is fixed.
                    String LINK_DIRECTORY = Path.Combine(Properties.Settings.Default.FlightSimulator_MSFS_PackagePath, "Community", "lanvora-aitraffic-oci-beta");
                    // Both paths are placed inside double quotes on a cmd command line. A double
                    // quote would end a quoted argument early, and cmd expands %, so paths with
                    // either character are logged and no link is made. Setup carries on without
                    // the link.
                    if (LINK_DIRECTORY.IndexOfAny(new char[] { '"', '%' }) >= 0 || BASE_DIRECTORY.IndexOfAny(new char[] { '"', '%' }) >= 0)
                    {
                        AIManagerLogger.logStackTrace("Unable to create the link to the OCI package: the path contains unsupported characters");
                    }
                    else
                    {
                        // Runs "cmd /C mklink /J <link> <target>" with no window and without the
                        // shell. The exit code is not read, so the only sign of a failed link is a
                        // package that setOCIPathsMSFS cannot find.
                        using (Process p = new Process
                        {
                            StartInfo = new ProcessStartInfo("cmd.exe", " /C mklink /J \"" + LINK_DIRECTORY + "\" \"" + (BASE_DIRECTORY) + "\"")
                            {
                                CreateNoWindow = true,
                                UseShellExecute = false
                            }
                        })
                        {
                            p.Start();
                            // Waiting ensures the junction exists before the packages are read
                            // and the package is looked up by its title.
                            p.WaitForExit();
                        }
                    }
                }

                loadMSFSData();


                #endregion

                #region Save OCI Data
                // Save OCI-Path in Settings
                Properties.Settings.Default.OCI_LastValidPath_MSFS = OCI_DIRECTORY;
                // Saving the settings here keeps the MSFS configuration path even if a later step
                // throws.
                Properties.Settings.Default.Save();

                // Set OCI-Paths
                setOCIPathsMSFS();


                // Update warning for P3D Payware
                OCI_SetUpPaywareInformation();

                // Create FP-Database
                InstalledFlightplanDatabase fpdatabase = new InstalledFlightplanDatabase(Path.Combine(WORLD_SCENERY_DIRECTORY, Resources.AIGAIM_FPDATABASE_NAME));
                LocalFlightplanDatabases.Add(fpdatabase);
                fpdatabase.save();

                File.Create(Path.Combine(BASE_DIRECTORY, "DON'T MOVE OR MODIFY ANYTHING IN THIS DIRECTORY!!!!!!!")).Close();
                using (StreamWriter sw = new StreamWriter(Path.Combine(BASE_DIRECTORY, "Copyright.txt")))
                {
                    sw.WriteLine("COPYRIGHT!!!");
                    sw.WriteLine("- The copyright of each installed file remains by the original author. Your are not allowed to modify and/or upload it without the written premission of the author.");
                    sw.WriteLine("- You are not allowed to distribute the files without the written premission of the author.");
                }

                // The MSFS setup ends by showing the quick action buttons. This branch does not
                // call OCI_LoadGVPFile.
                DisplayOCIQuickActionButtons();
                #endregion
            }
            catch (Exception ex)
            {
                AIManagerLogger.log("Error wile creating Addon");
                AIManagerLogger.logStackTrace(ex.Message);
                AIManagerLogger.logStackTrace(ex.StackTrace);
            }
        }

        /// <summary>
        /// Returns false for MSFS without looking at any add-on. For P3D it returns true if any
        /// add-on name contains either resource name, ignoring case. So it is also true when only
        /// the professional variant is installed.
        /// </summary>
        private bool FSRebornLightsInstalled()
        {
            if (FS_Selected == Utilities.FlightSimulator.FSType.MSFS2020) return false;
            foreach (AddOn addon in P3D_Addons)
            {
                if (addon.Name.ToLower().Contains(Resources.P3DV4_ADDON_NAME_FSReborn.ToLower()) || addon.Name.ToLower().Contains(Resources.P3DV4_ADDON_NAME_FSRebornProfessional.ToLower()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same check as above, but only for the professional name. MSFS again returns false
        /// without any search.
        /// </summary>
        private bool FSRebornLightsProfessionalInstalled()
        {
            if (FS_Selected == Utilities.FlightSimulator.FSType.MSFS2020) return false;
            foreach (AddOn addon in P3D_Addons)
            {
                if (addon.Name.ToLower().Contains(Resources.P3DV4_ADDON_NAME_FSRebornProfessional.ToLower()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Toggles files in the OCI effects folder based on the other add-on's Effects folder. An
        /// OCI file that has a same-named file there is renamed with ".ailrp" appended, for example
        /// "a.fx" becomes "a.fx.ailrp". A ".ailrp" file with no such match is renamed back, so
        /// "b.fx.ailrp" becomes "b.fx". If the target name already exists, the source file is
        /// deleted instead, so one copy remains.
        /// </summary>
        private void OCI_CheckEffectsForFSRebornLightsProfessional()
        {
            if (FSRebornLightsProfessionalInstalled())
            {
                // The timestamp goes only into the log line below.
                DateTime dt = DateTime.Now;
                AIManagerLogger.logStackTrace(dt.ToString() + " - Detect Additional AILRP-Effects");

                #region Get Location AILRP-Effects
                // First() throws if no add-on matches or it has no Effects component. Nothing here
                // catches that, so the exception reaches the caller.
                String SourceDirectory = P3D_Addons.Where(n => n.Name.ToLower().Contains(Resources.P3DV4_ADDON_NAME_FSRebornProfessional.ToLower())).First().Components.Where(n => n.Category == Category.Effects).First().Path;
                AIManagerLogger.logStackTrace("\tAILRP-Effects: " + SourceDirectory);
                #endregion

                #region Check Effects

                #region Collect Installed Effects
                List<string> found_Effects = new List<string>();
                foreach (String file_path in System.IO.Directory.GetFiles(SourceDirectory))
                {
                    // Only top-level files are collected. Splitting on '\\' and taking the last
                    // part leaves the bare file name, which is compared with FileInfo.Name below.
                    found_Effects.Add(file_path.Split('\\').Last());

                }
                AIManagerLogger.logStackTrace("\tFound AILRP-Effects: " + found_Effects.Count());
                #endregion

                #region check
                // Check installed effects
                foreach (String file_path in System.IO.Directory.GetFiles(this.aigaim_addon_effectsLocation))
                {
                    try
                    {
                        FileInfo fi = new FileInfo(file_path);

                        // EndsWith is case-sensitive, so a name ending in ".AILRP" goes to the
                        // else branch and is treated as an active effect.
                        if (file_path.EndsWith(".ailrp"))
                        {
                            // Replace removes every occurrence of ".ailrp" in the name, not only
                            // the suffix. For example, "a.fx.ailrp" is compared as "a.fx".
                            if (!found_Effects.Contains(fi.Name.Replace(".ailrp", "")))
                            {
                                try
                                {
                                    // The file is enabled only if no active file of the same name
                                    // is already there, because File.Move throws when the target
                                    // exists.
                                    if (!File.Exists(file_path.Replace(".ailrp", "")))
                                    {
                                        File.Move(file_path, file_path.Replace(".ailrp", ""));
                                        AIManagerLogger.logStackTrace("\tEnabled: " + fi.Name);
                                    } else
                                    {
                                        // An active copy already exists, so the disabled copy is
                                        // removed, leaving one file.
                                        File.Delete(file_path);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    AIManagerLogger.logStackTrace(ex.Message);
                                    AIManagerLogger.logStackTrace(ex.StackTrace);
                                }
                            }
                        }
                        else
                        {
                            if (found_Effects.Contains(fi.Name))
                            {
                                try
                                {
                                    // The file is disabled only if no ".ailrp" copy exists yet.
                                    // Otherwise the move would throw on the existing target.
                                    if (!File.Exists(file_path + ".ailrp"))
                                    {
                                        File.Move(file_path, file_path + ".ailrp");
                                        AIManagerLogger.logStackTrace("\tDisabled: " + fi.Name);
                                    } else
                                    {
                                        // A disabled copy already exists, so the active file is
                                        // removed. The effect then stays disabled.
                                        File.Delete(file_path);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    AIManagerLogger.logStackTrace(ex.Message);
                                    AIManagerLogger.logStackTrace(ex.StackTrace);
                                }
                            }
                        }
                    }
                    catch (Exception ex){
                        // A failure on one file is logged, and the loop moves on to the next file.
                        AIManagerLogger.logStackTrace(ex.Message);
                        AIManagerLogger.logStackTrace(ex.StackTrace);
                    }

                }
                #endregion

                #endregion
            }
        }
    }
}
