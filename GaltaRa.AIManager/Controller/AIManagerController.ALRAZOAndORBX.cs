/*
 * Locates the ALRAZO and PLN traffic folders inside the OCI add-on of the selected simulator,
 * creating them and a local flightplan database on first use, then loads every .alrazo file there
 * in parallel into InstalledFlightplans. Each load worker matches its file against
 * FP_Database.xml, falling back to the file's OCI tag or its file name. The ORBX methods find the
 * ORBX add-on and pack the SimObjects, effects, scripts and textures listed in an XML database
 * into a zip in the model temp folder. OCI_InstallSoundAI puts a sound set into the shared sound
 * folder and links a model's soundai folder to it. ALRAZO_LoadFlightplans reads the folder that
 * ALRAZO_CheckAndSetup sets, so the check has to run first.
 */
using GaltaRa.AIManager.Classes.Exceptions;
using GaltaRa.AIManager.Classes.InstalledFlightplans;
using GaltaRa.AIManager.Classes.OCI.Sounds;
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.AIManager.Properties;
using GaltaRa.Common;
using GaltaRa.Common.FlightSimulator.SimObjects;
using GaltaRa.Common.FlightSimulator.Sounds.ATC;
using GaltaRa.Common.Flightplans;
using GaltaRa.Common.Flightplans.Database;
using GaltaRa.Common.Flightplans.Generate;
using GaltaRa.Common.Flightplans.Generate.FlightAware.File;
using GaltaRa.Common.Logins;
using GaltaRa.Common.MSFS2020.Packages;
using GaltaRa.Common.Prepar3D.Addons;
using GaltaRa.Databases.Models;
using GaltaRa.ModelConverter;
using GaltaRa.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml;

namespace GaltaRa.AIManager.Controller
{
    internal partial class AIManagerController
    {
        /// <summary>
        /// Sets aigaim_addon_alrazo_directory and aigaim_addon_pln_directory from the OCI add-on,
        /// creates both folders when the ALRAZO folder is absent, and registers the local
        /// flightplan database in LocalFlightplanDatabases. Each Single call throws when the OCI
        /// add-on is missing or listed more than once, so it expects AIGAIMAddonPresent to be true.
        /// </summary>
        internal void ALRAZO_CheckAndSetup()
        {
            // MSFS packages are matched by manifest title with null guards, and the ALRAZO folder
            // sits inside the package's own Traffic Files folder.
            if (FS_Selected == Utilities.FlightSimulator.FSType.MSFS2020)
            {
                AIManagerLogger.logStackTrace("\tPerform ALRAZO-Check");
                aigaim_addon_alrazo_directory = Path.Combine(
                    MSFS_Packages.Where(x => 
                        x != null &&
                        x.Manifest != null &&
                        x.Manifest.title != null &&
                        x.Manifest.title.Equals(Resources.AIGAIM_OCI_ADDON_NAME_BETA)).Single().Location,
                    "Traffic Files",
                    "ALRAZO");

                AIManagerLogger.logStackTrace("\t\tALRAZO-Direcory: " + aigaim_addon_alrazo_directory);

                aigaim_addon_pln_directory = Path.Combine(
                    MSFS_Packages.Where(x =>
                        x != null &&
                        x.Manifest != null &&
                        x.Manifest.title != null &&
                        x.Manifest.title.Equals(Resources.AIGAIM_OCI_ADDON_NAME_BETA)).Single().Location,
                    "Traffic Files",
                    "ALRAZO",
                    "PLN");
                AIManagerLogger.logStackTrace("\t\tPLN-Direcory: " + aigaim_addon_pln_directory);
            }
            else
            {
                AIManagerLogger.logStackTrace("\tPerform ALRAZO-Check");
                // A P3D add-on Path is the configuration folder one level below the add-on root,
                // so ".." steps up before Traffic Files; e.g. a Path of X\OCI-Configuration gives
                // X\OCI-Configuration\..\Traffic Files\ALRAZO.
                aigaim_addon_alrazo_directory = Path.Combine(P3D_Addons.Where(x => x.Name.Equals(Resources.AIGAIM_OCI_ADDON_NAME)).Single().Path, "..", "Traffic Files", "ALRAZO");

                AIManagerLogger.logStackTrace("\t\tALRAZO-Direcory: " + aigaim_addon_alrazo_directory);
                aigaim_addon_pln_directory = Path.Combine(P3D_Addons.Where(x => x.Name.Equals(Resources.AIGAIM_OCI_ADDON_NAME)).Single().Path, "..", "Traffic Files", "ALRAZO", "PLN");
                AIManagerLogger.logStackTrace("\t\tPLN-Direcory: " + aigaim_addon_pln_directory);
            }

            // Setup runs only when the ALRAZO folder itself is missing, and the database file is
            // created only in that case.
            if (!Directory.Exists(aigaim_addon_alrazo_directory))
            {
                AIManagerLogger.logStackTrace("\tSetup directories");
                Directory.CreateDirectory(aigaim_addon_alrazo_directory);
                Directory.CreateDirectory(aigaim_addon_pln_directory);

                //Create local flightplan-database
                if (!File.Exists(Path.Combine(aigaim_addon_alrazo_directory, Resources.AIGAIM_FPDATABASE_NAME)))
                {
                    InstalledFlightplanDatabase d = new InstalledFlightplanDatabase(Path.Combine(aigaim_addon_alrazo_directory, Resources.AIGAIM_FPDATABASE_NAME));
                    // The new database is saved at once so its file exists on disk; the branch
                    // below constructs and registers the database without saving it.
                    LocalFlightplanDatabases.Add(d); d.save();
                    AIManagerLogger.logStackTrace("\tSetup local flightplan database");
                }
            }
            else if (LocalFlightplanDatabases.Where(n => n.Directory == new FileInfo(Path.Combine(aigaim_addon_alrazo_directory, Resources.AIGAIM_FPDATABASE_NAME)).DirectoryName).Count() == 0)
            {
                // Reached when the folder already exists: the database is added only if no loaded
                // database has the ALRAZO folder as its Directory, so calling this method again
                // does not register it twice.
                InstalledFlightplanDatabase d = new InstalledFlightplanDatabase(Path.Combine(aigaim_addon_alrazo_directory, Resources.AIGAIM_FPDATABASE_NAME));
                LocalFlightplanDatabases.Add(d);
                AIManagerLogger.logStackTrace("Loaded local flightplan database");
            }

            // The TC airports folder checked next is only known after setOCIPaths has run, so this
            // call has to come before that check.
            setOCIPaths();

            AIManagerLogger.logStackTrace("\t\tTCAirport-Direcory: " + aigaim_addon_aigtc_airports_directory);
            if (!Directory.Exists(aigaim_addon_aigtc_airports_directory))
            {
                Directory.CreateDirectory(aigaim_addon_aigtc_airports_directory);
            }
        }
        /// <summary>
        /// Starts one BackgroundWorker per .alrazo file found directly in the ALRAZO folder, with
        /// subfolders not searched, waits on the calling thread until all are done, then copies the
        /// results from the concurrent bag into InstalledFlightplans. The bag is replaced first so
        /// items from an earlier load are not copied again; InstalledFlightplans itself is not
        /// cleared here.
        /// </summary>
        private void ALRAZO_LoadFlightplans()
        {
            int numberOfFiles = 0;
            int done = 0;

            InstalledFlightplans_threadsafe = new ConcurrentBag<InstalledFlightplan>();

            AIManagerLogger.logStackTrace("\t\tLoad ALRAZO files");
            //Search all ALRAZO files in Directory
            List<BackgroundWorker> workers = new List<BackgroundWorker>();
            foreach (string file in Directory.GetFiles(aigaim_addon_alrazo_directory))
            {
                // The extension test is case-insensitive, so F.ALRAZO is loaded as well.
                if (file.ToLower().EndsWith(".alrazo"))
                {
                    BackgroundWorker tmpBGW = new BackgroundWorker();
                    // The name is the text after the last backslash; e.g. X\ALRAZO\A_B_12.alrazo
                    // gives A_B_12.alrazo.
                    string name = file.Split('\\').Last();
                    FlightplanInformation fp = null;

                    //Register async a DoWork
                    tmpBGW.DoWork += new DoWorkEventHandler(
                    delegate (object o, DoWorkEventArgs args)
                    {
                        // The sender is this worker itself, whose CancellationPending is checked
                        // below.
                        BackgroundWorker b = o as BackgroundWorker;

                        // The flightplan is parsed from the ALRAZO file with the combined and
                        // airport databases; the FlightplanInformation given here is replaced
                        // inside the lock below.
                        InstalledFlightplan installedFlightplan = new Classes.InstalledFlightplans.Developer.AIGFPFLightplan(new FileInfo(file), Common.Flightplans.FlightplanLoader.LoadFromALRAZO(combinedDB, airportDB, file))
                        {
                            Name = name,
                            FlightplanInformation = fp
                        };

                        // FlightPlanFile.read parses the same file again into the form that
                        // getByFlightAwareEntry looks up.
                        fp = FlightPlanFile.read(file, true);

                        // A cancelled worker returns before it touches any database and adds
                        // nothing to the bag.
                        if (b.CancellationPending == true)
                        {
                            args.Cancel = true;
                            return;
                        }


                        // The folder holding the file is the second-to-last path segment; since
                        // files come straight from the ALRAZO folder, this is ALRAZO, e.g.
                        // X\Traffic Files\ALRAZO\F.alrazo gives ALRAZO, and the installed database
                        // branch is taken.
                        string curDB = file.Split('\\')[file.Split('\\').Length - 2];

                        // Every worker reads, adds to and saves the same database file, so the
                        // lock keeps one worker's save from dropping the entries another added.
                        lock (LocalFlightplanDatabases)
                        {
                            FlightplanDatabase fpdb = null;
                            if (curDB.ToLower().Equals("alrazo"))
                            {
                                fpdb = new InstalledFlightplanDatabase(Path.Combine(aigaim_addon_alrazo_directory, "FP_Database.xml"));
                            }
                            else
                            {
                                fpdb = new FlightplanDatabase(Path.Combine(aigaim_addon_alrazo_directory, curDB, "FP_Database.xml"));
                            }

                            installedFlightplan.FlightplanInformation = fpdb.getByFlightAwareEntry(fp);
                            // A database match whose IdentifierOCI is empty counts as no match.
                            if (installedFlightplan.FlightplanInformation != null && installedFlightplan.FlightplanInformation.IdentifierOCI.Equals(""))
                            {
                                installedFlightplan.FlightplanInformation = null;
                            }

                            //Something wrong
                            if (installedFlightplan.FlightplanInformation == null)
                            {
                                // From here on two fallbacks are tried, first the OCI tag carried
                                // in the file, then the file name.
                                installedFlightplan.FlightplanInformation = null;

                                // When the file has tags and its name matches the OCI filename
                                // pattern, an OCI tag with a non-blank identifier is added to the
                                // database, saved and looked up again, so later loads find it
                                // directly. Without such a tag the information stays null and the
                                // last fallback below applies.
                                if (fp.Tags != null && Regex.IsMatch(name, Resources.AIGAIM_OCI_FILENAME_REGEX))
                                {
                                    // More than one OCI tag makes SingleOrDefault throw, and that
                                    // file is then not added to the bag.
                                    FlightplanTag tag = fp.Tags.Where(n => n is FlightplanOCI).SingleOrDefault();
                                    if (tag != null && ((FlightplanOCI)tag).IdentifierOCI.Trim() != "")
                                    {
                                        fpdb.add(fp, fp.Tags);
                                        fpdb.save();
                                        installedFlightplan.FlightplanInformation = fpdb.getByFlightAwareEntry(fp);
                                    }
                                }
                                else
                                {
                                    // Reached when the file has no tags or its name does not match
                                    // the OCI filename pattern.
                                    if (Regex.IsMatch(name, Resources.AIGAIM_OCI_FILENAME_REGEX))
                                    {
                                        // The identifier is the text after the last underscore
                                        // once .alrazo is removed; e.g. A_B_123.alrazo gives 123,
                                        // and A_B_.alrazo gives an empty string. The removal is
                                        // case-sensitive, so with .ALRAZO the extension stays in
                                        // the last part.
                                        string FPOCIIdentifier = name.Replace(".alrazo", "").Split('_')[name.Replace(".alrazo", "").Split('_').Length - 1];

                                        // The flag passed to parseFile is true only when the name
                                        // yielded a non-blank identifier.
                                        if (FPOCIIdentifier.Trim() != "")
                                        {
                                            installedFlightplan.FlightplanInformation = (FlightplanInformation.parseFile(name, Utilities.FlightSimulator.FSType.NONE, true));
                                        }
                                        else
                                        {
                                            installedFlightplan.FlightplanInformation = (FlightplanInformation.parseFile(name, Utilities.FlightSimulator.FSType.NONE, false));
                                        }
                                    }
                                    else
                                    {
                                        installedFlightplan.FlightplanInformation = (FlightplanInformation.parseFile(name, Utilities.FlightSimulator.FSType.NONE, false));
                                    }
                                }

                                // A file that still has no information gets the information parsed
                                // from the fixed name Invalid_AAA-ZZZZ-XXX.alrazo.
                                if (installedFlightplan.FlightplanInformation == null)
                                {
                                    installedFlightplan.FlightplanInformation = FlightplanInformation.parseFile("Invalid_AAA-ZZZZ-XXX.alrazo", Utilities.FlightSimulator.FSType.NONE, false);
                                }
                            }
                        }

                        // Workers add to the ConcurrentBag at the same time; the UI-bound
                        // InstalledFlightplans is filled only after all of them finish, on the
                        // calling thread.
                        InstalledFlightplans_threadsafe.Add(installedFlightplan);

                        //Completed
                        done++;
                    });

                    numberOfFiles++;
                    workers.Add(tmpBGW);
                    tmpBGW.RunWorkerAsync();
                }
            }

            // Waits in 50 ms steps; on the UI thread the empty Invoke at Background priority lets
            // queued dispatcher work of higher priority, such as rendering, run first, so the
            // window keeps updating during the wait.
            while (workers.Where(n => n.IsBusy).Count() > 0)
            {
                System.Threading.Thread.Sleep(50);
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new System.Threading.ThreadStart(delegate { }));
            }

            foreach (InstalledFlightplan x in InstalledFlightplans_threadsafe)
            {
                InstalledFlightplans.Add(x);
            }

            AIManagerLogger.logStackTrace("\t\tLoaded ALRAZO files");
        }
        /// <summary>
        /// Returns the Path of the first P3D add-on whose lower-cased name starts with the ORBX
        /// traffic title, or an empty string when none matches, because First throws on no match
        /// and the empty catch keeps the initial value.
        /// </summary>
        internal string OCI_GetORBXAIAddonDirectory()
        {
            string directory = "";
            string addonname = "orbx ai traffic australia and new zealand";

            try
            {
                directory = P3D_Addons.Where(n => n.Name.ToLower().StartsWith(addonname)).First().Path;
            }
            catch { }

            return directory;
        }
        /// <summary>
        /// Returns the trimmed text of the last PackageName child of any General element in the
        /// ORBX pack database, or ORBX_PACK when there is none; Load throws when the database file
        /// is missing or malformed.
        /// </summary>
        private string OCI_GetORBXPACKFilename()
        {
            string filename = "ORBX_PACK";

            XmlDocument xDoc = new XmlDocument();
            xDoc.Load(Resources.AIGAIM_OCI_ADDON_ORBXPACK_DATABASE);

            foreach (XmlNode y in xDoc.GetElementsByTagName("General"))
            {
                foreach (XmlNode z in y.ChildNodes)
                {
                    if (z.Name == "PackageName")
                    {
                        filename = z.InnerText.Trim();
                    }
                }
            }

            return filename;
        }
        /// <summary>
        /// Copies the SimObject folders, effects, scripts and textures named in the ORBX pack
        /// database from the given add-on folder into ORBX_TEMP under the OCI base folder, strips
        /// the copied aircraft down, zips ORBX_TEMP into the model temp folder and deletes it.
        /// Listed items missing from the add-on are logged and skipped; any exception is logged and
        /// ends the run without being rethrown.
        /// </summary>
        internal void OCI_CollectFTXModels(string locationAddon)
        {
            try
            {
                List<string> simobject = new List<string>();
                List<string> effects = new List<string>();
                List<string> scripts = new List<string>();
                List<string> textures = new List<string>();

                XmlDocument xDoc = new XmlDocument();
                xDoc.Load(Resources.AIGAIM_OCI_ADDON_ORBXPACK_DATABASE);

                // Only direct children with the matching name are read from each of these
                // elements, and their text is trimmed, so an Effect whose text is " a.fx " adds
                // a.fx.
                XmlNodeList xlist_ORBX_SimObjects = xDoc.GetElementsByTagName("ORBX_SimObjects");
                XmlNodeList xlist_ORBX_Effects = xDoc.GetElementsByTagName("ORBX_Effects");
                XmlNodeList xlist_ORBX_Scripts = xDoc.GetElementsByTagName("ORBX_Scripts");
                XmlNodeList xlist_ORBX_Textures = xDoc.GetElementsByTagName("ORBX_Textures");

                foreach (XmlNode y in xlist_ORBX_SimObjects)
                {
                    foreach (XmlNode z in y.ChildNodes)
                    {
                        if (z.Name.Equals("SimObjectFolder"))
                        {
                            simobject.Add(z.InnerText.Trim());
                        }
                    }
                }

                foreach (XmlNode y in xlist_ORBX_Effects)
                {
                    foreach (XmlNode z in y.ChildNodes)
                    {
                        if (z.Name.Equals("Effect"))
                        {
                            effects.Add(z.InnerText.Trim());
                        }
                    }
                }

                foreach (XmlNode y in xlist_ORBX_Scripts)
                {
                    foreach (XmlNode z in y.ChildNodes)
                    {
                        if (z.Name.Equals("Script"))
                        {
                            scripts.Add(z.InnerText.Trim());
                        }
                    }
                }

                foreach (XmlNode y in xlist_ORBX_Textures)
                {
                    foreach (XmlNode z in y.ChildNodes)
                    {
                        if (z.Name.Equals("Texture"))
                        {
                            textures.Add(z.InnerText.Trim());
                        }
                    }
                }

                // CreateDirectory leaves an existing folder as it is; the Texture subfolder uses
                // the same name as the add-on's Texture folder read below.
                Directory.CreateDirectory(Path.Combine(AIGAIM_AddonPath, "ORBX_TEMP"));
                Directory.CreateDirectory(Path.Combine(AIGAIM_AddonPath, "ORBX_TEMP", "SimObjects"));
                Directory.CreateDirectory(Path.Combine(AIGAIM_AddonPath, "ORBX_TEMP", "Effects"));
                Directory.CreateDirectory(Path.Combine(AIGAIM_AddonPath, "ORBX_TEMP", "Texture"));
                Directory.CreateDirectory(Path.Combine(AIGAIM_AddonPath, "ORBX_TEMP", "Scripts"));

                AIManagerLogger.log("Collect ORBX-Data");
                foreach (string x in simobject)
                {
                    // SimObject folders are looked up under SimObjects\Airplanes of the add-on,
                    // while effects, scripts and textures come from top-level folders.
                    string source = Path.Combine(locationAddon, "SimObjects", "Airplanes", x);

                    if (Directory.Exists(source))
                    {
                        AIManagerLogger.logStackTrace("Copy: " + source);
                        Utilities.Systems.Folder.Copy(source, Path.Combine(AIGAIM_AddonPath, "ORBX_TEMP", "SimObjects", x), true);
                    }
                    else
                    {
                        AIManagerLogger.logStackTrace("Not found: " + source);
                    }
                }

                foreach (string x in effects)
                {
                    string source = Path.Combine(locationAddon, "Effects", x);

                    if (File.Exists(source))
                    {
                        AIManagerLogger.logStackTrace("Copy: " + source);
                        // File.Copy without overwrite throws when the target exists, e.g. when one
                        // effect is listed twice, which ends the whole run in the catch block.
                        File.Copy(source, Path.Combine(AIGAIM_AddonPath, "ORBX_TEMP", "Effects", x));
                    }
                    else
                    {
                        AIManagerLogger.logStackTrace("Not found: " + source);
                    }
                }

                foreach (string x in scripts)
                {
                    string source = Path.Combine(locationAddon, "Scripts", x);

                    if (File.Exists(source))
                    {
                        AIManagerLogger.logStackTrace("Copy: " + source);
                        File.Copy(source, Path.Combine(AIGAIM_AddonPath, "ORBX_TEMP", "Scripts", x));
                    }
                    else
                    {
                        AIManagerLogger.logStackTrace("Not found: " + source);
                    }
                }

                foreach (string x in textures)
                {
                    string source = Path.Combine(locationAddon, "Texture", x);

                    if (File.Exists(source))
                    {
                        AIManagerLogger.logStackTrace("Copy: " + source);
                        File.Copy(source, Path.Combine(AIGAIM_AddonPath, "ORBX_TEMP", "Texture", x));
                    }
                    else
                    {
                        AIManagerLogger.logStackTrace("Not found: " + source);
                    }
                }

                // Each copied aircraft folder loses every subfolder whose lower-cased path
                // contains "texture.", e.g. texture.1, and every aircraft.cfg section whose name
                // starts with fltsim, so the zip carries no liveries or fltsim entries.
                foreach (string directory in Directory.GetDirectories(Path.Combine(AIGAIM_AddonPath, "ORBX_TEMP", "SimObjects")))
                {
                    foreach (string x in Directory.GetDirectories(directory))
                    {
                        if (x.ToLower().Contains("texture."))
                        {
                            Directory.Delete(x, true);
                        }
                    }

                    Utilities.Systems.INI iNI = new Utilities.Systems.INI(Path.Combine(directory, "aircraft.cfg"));
                    iNI.Open();

                    foreach (string section in iNI.SectionNames)
                    {
                        if (section.ToLower().StartsWith("fltsim"))
                        {
                            iNI.DeleteSection(section);
                        }
                    }

                    iNI.Save();
                }

                // The same PackageName lookup as OCI_GetORBXPACKFilename, but with
                // ORBX_Aircraft.zip as the default name.
                string filename = "ORBX_Aircraft.zip";

                foreach (XmlNode y in xDoc.GetElementsByTagName("General"))
                {
                    foreach (XmlNode z in y.ChildNodes)
                    {
                        if (z.Name == "PackageName")
                        {
                            filename = z.InnerText.Trim();
                        }
                    }
                }

                // An older zip of the same name is deleted before the new one is created from
                // ORBX_TEMP.
                if (File.Exists(Path.Combine(AIGAIM_FOLDER_TEMP_MODEL, filename)))
                {
                    File.Delete(Path.Combine(AIGAIM_FOLDER_TEMP_MODEL, filename));
                }
                Utilities.Systems.Zip.Create(Path.Combine(AIGAIM_AddonPath, "ORBX_TEMP"), Path.Combine(AIGAIM_FOLDER_TEMP_MODEL, filename));

                // ORBX_TEMP is removed once zipped, so the zip in the model temp folder is the
                // only output.
                Directory.Delete(Path.Combine(AIGAIM_AddonPath, "ORBX_TEMP"), true);
            }
            catch (Exception ex)
            {
                AIManagerLogger.log("Unbale to collect ORBX Data");
                AIManagerLogger.logStackTrace(ex.Message);
                AIManagerLogger.logStackTrace(ex.StackTrace);
                // The half-filled temp folder goes, so the next run does not fail on the files it kept.
                if (AIGAIM_AddonPath != null && Directory.Exists(Path.Combine(AIGAIM_AddonPath, "ORBX_TEMP")))
                {
                    Directory.Delete(Path.Combine(AIGAIM_AddonPath, "ORBX_TEMP"), true);
                }
            }
        }
        /// <summary>
        /// Makes sure the sound set named by modelDBEntry.SoundAI is in the shared sound folder at
        /// the version the SimObject records, downloading it or asking the user for the archive
        /// when needed. The SimObject's soundai folder is then pointed at that set: by an alias in
        /// soundai.cfg for ESP sets, by a directory junction otherwise.
        /// </summary>
        private void OCI_InstallSoundAI(Databases.Models.ModelDBEntry modelDBEntry, SimObject ociSimObject)
        {
            if (!Directory.Exists(Path.Combine(aigaim_addon_soundaiLocation, "..")))
            {
                Directory.CreateDirectory(Path.Combine(aigaim_addon_soundaiLocation, ".."));
            }
            if (!Directory.Exists(aigaim_addon_soundaiLocation))
            {
                Directory.CreateDirectory(aigaim_addon_soundaiLocation);
            }

            AISoundsDatabase aiSoundsDatabase = new AISoundsDatabase();

            // Sets are matched by DirectoryName equal to the model's SoundAI value; a fresh
            // AISoundsDatabase is built on each call.
            List<AISoundSet> x = aiSoundsDatabase.AISoundSets.Where(n => n.DirectoryName == modelDBEntry.SoundAI).ToList();

            AISoundSet aiSoundSet = null;

            // One match is used as is; with several, the ESP set is taken for Prepar3D and the
            // MSFS set for MSFS, and Single throws unless exactly one set of that engine exists.
            // With no match, or several under the FSX engine, aiSoundSet stays null and reading
            // its File throws.
            if (x.Count == 1)
                aiSoundSet = x[0];
            else if (x.Count > 1)
            {
                if (FSGameEngine == Utilities.FlightSimulator.FSGameEngine.Prepar3D)
                    aiSoundSet = x.Where(n => n.FSEngine == "ESP").Single();
                else if (FSGameEngine == Utilities.FlightSimulator.FSGameEngine.MSFS)
                    aiSoundSet = x.Where(n => n.FSEngine == "MSFS").Single();
            }

            AISoundFile aiSoundFile = aiSoundSet.File;

            bool alreadyInstalled = false;

            AISoundVersionsFile aiSoundVersionsFile = new AISoundVersionsFile();
            string dest_Path = Path.Combine(aigaim_addon_soundaiLocation, modelDBEntry.SoundAI);

            // Without oci_soundinfo.xml the recorded version starts at 0.1; it is replaced by the
            // set's version after a successful copy.
            if (!File.Exists(Path.Combine(dest_Path, "oci_soundinfo.xml")))
            {
                aiSoundVersionsFile.s_Version = "0.1";
            }
            else
            {
                aiSoundVersionsFile.read(Path.Combine(dest_Path, "oci_soundinfo.xml"));
            }


            // The set counts as installed only when soundai.cfg exists and the database version
            // equals the version the SimObject records; on a mismatch the folder is deleted so the
            // copy starts clean, and a folder without soundai.cfg is kept and copied over.
            if (Directory.Exists(dest_Path))
            {
                if (File.Exists(Path.Combine(dest_Path, "soundai.cfg")))
                {
                    if (aiSoundSet.Version == ociSimObject.OCIInformation.SOUNDAI.Version)
                    {
                        alreadyInstalled = true;
                    }
                    else
                    {
                        Directory.Delete(dest_Path, true);
                    }
                }
            }
            
            if (!alreadyInstalled)
            {
                AIManagerLogger.logStackTrace("Install SoundAI for: " + modelDBEntry.Identifyer);
                // An archive already in the model temp folder is reused, so no second download
                // takes place.
                if (!File.Exists(Path.Combine(AIGAIM_FOLDER_TEMP_MODEL, aiSoundFile.Filename)))
                {
                    AIManagerLogger.logStackTrace("Download");

                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new System.Threading.ThreadStart(delegate { }));

                    //Download
                    //  -> Manual
                    if (hostDB.findHostForURL(aiSoundFile.URL).ManualDownload)
                    {
                        // Hosts marked for manual download open the URL in the browser with http
                        // switched to https, and the file the user picks is copied over any
                        // existing archive; cancelling the dialog copies nothing.
                        AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - Start Download via brwoser");
                        System.Windows.MessageBox.Show("AIM is not able to download the file automatically.\n\nYour default browser will now open, so you can download the file manually. AIM will ask you to select the file in the following steps.");

                        Process.Start(new ProcessStartInfo(aiSoundFile.URL.Replace("http://", "https://")) { UseShellExecute = true });
                        System.Windows.MessageBox.Show("Please select your copy of the following file:\n\n" + aiSoundFile.Filename);

                        System.Windows.Forms.OpenFileDialog manualFileDialog = new System.Windows.Forms.OpenFileDialog();
                        manualFileDialog.Filter = aiSoundFile.Filename + "|" + aiSoundFile.Filename;
                        if (manualFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            File.Copy(new FileInfo(manualFileDialog.FileName).FullName, Path.Combine(AIGAIM_FOLDER_TEMP_MODEL, aiSoundFile.Filename), true);
                        }
                    }
                    //  -> Automatic
                    else
                    {
                        string cookie = "";
                        // avsim.net URLs need a login: a failed login throws
                        // ManualDownloadException out of this method, otherwise the AVSIM cookie
                        // is sent with the request.
                        if (aiSoundFile.URL.Contains("avsim.net"))
                        {
                            if (Common.Logins.Provider.LoginStatusAVSIM() == LoginStatus.LOGIN_FAILED)
                                throw new ManualDownloadException();
                            else
                                cookie = GaltaRa.Common.Logins.Provider.CookieAVSIM;
                        }

                        AIManagerLogger.logStackTrace("Download from: " + aiSoundFile.URL);

                        // The wait loop below runs until this flag is true; it is cleared here and
                        // set in the fallback path when no async download runs.
                        AsyncDownloadFinished = false;

                        try
                        {
                            Utilities.Systems.Web.DownloadFileAsync(Utilities.Systems.Web.AdjustURL(aiSoundFile.URL), Path.Combine(AIGAIM_FOLDER_TEMP_MODEL, aiSoundFile.Filename), cookie, new AsyncCompletedEventHandler(AsyncDownloadCompleted), new DownloadProgressChangedEventHandler(OCI_DownloadProgress));
                        }
                        catch
                        {
                            // Reached when starting the download throws: the user is sent to the
                            // browser and asked to pick the file instead.
                            AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - Start Download via brwoser");
                            System.Windows.MessageBox.Show("AIM is not able to download the file automatically.\n\nYour default browser will now open, so you can download the file manually. AIM will ask you to select the file in the following steps.");

                            Process.Start(new ProcessStartInfo(aiSoundFile.URL.Replace("http://", "https://")) { UseShellExecute = true });
                            System.Windows.MessageBox.Show("Please select your copy of the following file:\n\n" + aiSoundFile.Filename);

                            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
                            openFileDialog.Filter = aiSoundFile.Filename + "|" + aiSoundFile.Filename;
                            switch (openFileDialog.ShowDialog())
                            {
                                case System.Windows.Forms.DialogResult.OK:
                                    File.Copy(new FileInfo(openFileDialog.FileName).FullName, Path.Combine(AIGAIM_FOLDER_TEMP_MODEL, aiSoundFile.Filename));
                                    break;

                                case System.Windows.Forms.DialogResult.Cancel:
                                    // Cancelling returns from the method, so nothing is unzipped,
                                    // installed or linked.
                                    return;
                            }

                            AsyncDownloadFinished = true;
                        }

                        // Refreshes the status text with the progress stored on
                        // currentOCIFlightplan and pumps the dispatcher each round; errors while
                        // building the text are ignored.
                        while (!AsyncDownloadFinished)
                        {
                            try
                            {
                                string y = hostDB.findHostForURL(Path.Combine(AIGAIM_FOLDER_TEMP_MODEL, aiSoundFile.Filename)).Name;
                                currentOCIFlightplan.OCIStatusText = "Download Soundpack: " + currentOCIFlightplan.CurrentDownloadProgress + "%\n\nDeveloped by: " + aiSoundFile.Author + "\n";
                            }
                            catch { }

                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new System.Threading.ThreadStart(delegate { }));
                        }

                        AIManagerLogger.logStackTrace("Model downloaded");
                    }
                }

                //Unzip
                try
                {
                    // The archive is extracted beside itself into a folder named after it without
                    // .zip, e.g. Pack.zip into Pack; the set's SourceDirectory is taken relative
                    // to the model temp folder and copied into the shared sound folder under the
                    // SoundAI name.
                    Utilities.Systems.Zip.Unzip(Path.Combine(AIGAIM_FOLDER_TEMP_MODEL, aiSoundFile.Filename), Path.Combine(AIGAIM_FOLDER_TEMP_MODEL, aiSoundFile.Filename).Replace(".zip", ""), false);

                    Utilities.Systems.Folder.Copy(Path.Combine(Path.Combine(new string[]{ AIGAIM_FOLDER_TEMP_MODEL }), aiSoundSet.SourceDirectory), Path.Combine(aigaim_addon_soundaiLocation, modelDBEntry.SoundAI), true);

                    // Invariant culture makes the stored version use a decimal point whatever the
                    // system locale, e.g. 1.2 and not 1,2.
                    aiSoundVersionsFile.s_Version = aiSoundSet.Version.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    aiSoundVersionsFile.save(Path.Combine(dest_Path, "oci_soundinfo.xml"));

                    AIManagerLogger.logStackTrace("\tSucess");
                    // Only a successful install updates the SimObject's recorded sound version; a
                    // failure is logged and the link step below still runs.
                    ociSimObject.UpdateOCISoundAIInformation(aiSoundSet.Version);
                }
                catch (Exception ex)
                {
                    AIManagerLogger.logStackTrace("\tfailed!");
                    AIManagerLogger.logStackTrace(ex.Message);
                    AIManagerLogger.logStackTrace(ex.StackTrace);
                }
            }

            // ESP sets are referenced by an alias in soundai.cfg: under MSFS a relative path up to
            // Sound\AI, under P3D a path built from the add-on folder's parent.
            if (aiSoundSet.FSEngine == "ESP")
            {
                // StreamWriter replaces any existing soundai.cfg and throws when the soundai
                // folder does not exist.
                using (StreamWriter sw = new StreamWriter(Path.Combine(ociSimObject.Directory, "soundai", "soundai.cfg")))
                {
                    sw.WriteLine("[fltsim]");

                    if (FS_Selected == Utilities.FlightSimulator.FSType.MSFS2020)
                    {
                        sw.WriteLine("alias=..\\..\\..\\..\\Sound\\AI\\" + modelDBEntry.SoundAI);
                    }
                    else
                    {
                        string path = Path.Combine(aigaim_addon.Path, "..", "Sound", "AI", modelDBEntry.SoundAI);
                        sw.WriteLine("alias=" + path);
                    }
                }
            }
            else
            {
                // The paths are checked for invalid characters before they are quoted into the cmd
                // command line.
                if (Path.Combine(ociSimObject.Directory, "soundai").IndexOfAny(Path.GetInvalidPathChars()) >= 0 || dest_Path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
                    throw new ArgumentException("Invalid characters in sound directory: " + modelDBEntry.SoundAI);

                // An existing soundai folder or junction is removed first, since mklink /J fails
                // when the link path already exists.
                if (Directory.Exists(Path.Combine(ociSimObject.Directory, "soundai")))
                    Directory.Delete(Path.Combine(ociSimObject.Directory, "soundai"), true);

                // cmd runs mklink /J to make soundai a directory junction to the shared sound
                // folder, both paths quoted; WaitForExit holds the method until cmd has finished.
                ProcessStartInfo psi = new ProcessStartInfo("cmd.exe", " /C mklink /J \"" + Path.Combine(ociSimObject.Directory, "soundai") + "\" \"" + dest_Path + "\"");
                psi.CreateNoWindow = true; psi.UseShellExecute = false;
                Process executeMKLINK = System.Diagnostics.Process.Start(psi);
                executeMKLINK.WaitForExit();
            }
        }
        /// <summary>
        /// Writes List.bat into the working directory with a bare recursive DIR of the OCI base
        /// folder redirected to OCI_FileOverview.txt, then starts it; Process.Start returns without
        /// waiting for the listing.
        /// </summary>
        internal void OCI_ListAllFilesinAddon()
        {
            // A null AIGAIM_AddonPath makes Path.Combine throw before List.bat is written.
            string directory = Path.Combine(AIGAIM_AddonPath);

            using (StreamWriter sw = new StreamWriter("List.bat"))
            {
                sw.WriteLine("DIR /B /S \"" + directory + "\" > OCI_FileOverview.txt");
            }

            Process.Start("List.bat");
        }
        /// <summary>
        /// Sets the INSTALLED version of every OCI entry on every SimObject that has OCI
        /// information to 0, then runs OCI_VerifySimObjects and shows Done.
        /// </summary>
        internal void OCI_ResetModelVersions()
        {
            foreach (SimObject obj in SimObjects.Where(n => n.OCIInformation != null))
            {
                foreach (Common.FlightSimulator.SimObjects.OCI.OCISimObjectEntry entry in obj.OCIInformation.Entries)
                {
                    obj.UpdateOCIInformation(entry.ID, Common.FlightSimulator.SimObjects.OCI.OCIInformationType.INSTALLED, 0);
                }
            }

            OCI_VerifySimObjects();

            System.Windows.MessageBox.Show("Done");
        }
    }
}
