/*
 * Downloads and installs aircraft repaints, and does flightplan housekeeping for the controller.
 * downloadRepaint may rewrite the dataset's URL depending on the host, then saves the archive into
 * the temporary repaint folder under its Filename. installRepaint expects the archive at that same
 * path: it unzips it, finds the fltsim config and the section matching the repaint, collects the
 * texture folders and hands them to a modal window. installFltsimWithTexture copies a texture
 * folder into a sim object and registers the fltsim in its config. The other methods remap
 * flightplan airports to simulator IDs, replace an installed plan of the same airline, and cache
 * airline logos as PNG files.
 */
using GaltaRa.AIManager.Classes.InstalledFlightplans;
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.AIManager.View;
using GaltaRa.Common.Aviation.Airports;
using GaltaRa.Common.FlightSimulator.Airports;
using GaltaRa.Common.Flightplans.Configuration;
using GaltaRa.Common.Flightplans.Configuration.Enum;
using GaltaRa.Common.Flightplans.Database;
using GaltaRa.Common.Flightplans.Database.Local;
using GaltaRa.Common.Software;
using GaltaRa.Databases.Hosts;
using GaltaRa.ModelConverter;
using GaltaRa.Utilities.Systems;
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace GaltaRa.AIManager.Controller
{
    internal partial class AIManagerController
    {
        /// <summary>
        /// Writes a PNG only when an image is given and no file of that name exists yet. The
        /// entry's local path is set to the logo folder path even when nothing was written. Every
        /// exception is swallowed; a failure before the last step leaves the entry's path
        /// unchanged.
        /// </summary>
        private void saveAirlineLogo(System.Windows.Media.Imaging.BitmapImage image, string logoName, InstalledFlightplanDatabaseEntry entry)
        {
            try
            {
                if (!Directory.Exists(GaltaRaConstants.GALTARA_FOLDER_LOGOS)) { Directory.CreateDirectory(GaltaRaConstants.GALTARA_FOLDER_LOGOS); }
                if (!File.Exists(Path.Combine(GaltaRaConstants.GALTARA_FOLDER_LOGOS, logoName)) && image != null)
                {
                    using (MemoryStream outStream = new MemoryStream())
                    {
                        // The WPF image is encoded to PNG in memory and reloaded as a
                        // System.Drawing bitmap for saving. The save happens inside the using
                        // block because a GDI+ bitmap needs its source stream to stay open.
                        System.Windows.Media.Imaging.PngBitmapEncoder enc = new System.Windows.Media.Imaging.PngBitmapEncoder();
                        enc.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(image));
                        enc.Save(outStream);
                        System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(outStream);
                        bitmap.Save(Path.Combine(GaltaRaConstants.GALTARA_FOLDER_LOGOS, logoName), System.Drawing.Imaging.ImageFormat.Png);
                    }
                }
                entry.AirlineLogoLocalPath = Path.Combine(GaltaRaConstants.GALTARA_FOLDER_LOGOS, logoName);
            }
            catch { }
        }

        /// <summary>
        /// Changes each airport's ID in place and returns the same flightplan instance. Airports
        /// without a DBEntry keep their ID. Three candidates are tried in order: the ICAO code,
        /// then the simulator-specific code from the airport database, then the plan's own ID. The
        /// first candidate that matches exactly one entry in Airports wins.
        /// </summary>
        private GaltaRa.Common.FlightSimulator.Flightplans.Flightplan changeToLocalAirports(GaltaRa.Common.FlightSimulator.Flightplans.Flightplan flightplan)
        {
            AIManagerLogger.logStackTrace("Check Airport Codes");
            foreach (Airport apt in flightplan.Schedule.Airports)
            {
                string defaultAirportCode = apt.ID;
                if (apt.DBEntry != null)
                {
                    // MSFS2020 reads the P3DV5 column, MSFS2024 reads the entry's ID, and
                    // every other simulator reads FSX.
                    switch (FS_Selected)
                    {
                        case Utilities.FlightSimulator.FSType.MSFS2020:
                            defaultAirportCode = apt.DBEntry.P3DV5;
                            break;
                        case Utilities.FlightSimulator.FSType.MSFS2024:
                            defaultAirportCode = apt.DBEntry.ID;
                            break;
                        default:
                            defaultAirportCode = apt.DBEntry.FSX;
                            break;
                    }
                    // The lookup is skipped only when the simulator code equals both the ID and
                    // the ICAO code. For example, ID "ABC", ICAO "ABC" and code "ABC" leave the
                    // airport untouched.
                    if (defaultAirportCode != apt.ID || defaultAirportCode != apt.ICAO)
                    {
                        Airport_FlightSimulator newApt = null;

                        try
                        {
                            // Single throws when zero or several airports match. The empty catch
                            // then leaves newApt null, so the next fallback runs.
                            newApt = Airports.Where(n => n != null && n.ID != null && n.ID == apt.ICAO).Single();
                        }
                        catch { }

                        if (newApt != null && newApt.ID != "")
                        {
                            apt.ChangeID(newApt.ID);
                            AIManagerLogger.logStackTrace("\t" + apt.ID + "->" + newApt.ID + " based on AirportDB ICAO");
                        }
                        else
                        {
                            try
                            {
                                // This runs when the ICAO lookup found no airport, or found one
                                // with an empty ID.
                                newApt = Airports.Where(n => n != null && n.ID != null && n.ID == defaultAirportCode).Single();
                            }
                            catch { }
                            if (newApt != null && newApt.ID != "")
                            {
                                apt.ChangeID(newApt.ID);
                                AIManagerLogger.logStackTrace("\t" + apt.ID + "->" + newApt.ID + " based on AirportDB default Simulator Code");
                            }
                            else
                            {
                                try
                                {
                                    newApt = Airports.Where(n => n != null && n.ID != null && n.ID == apt.ID).Single();
                                }
                                catch { }
                                if (newApt != null && newApt.ID != "")
                                {
                                    apt.ChangeID(newApt.ID);
                                    AIManagerLogger.logStackTrace("\t" + apt.ID + "->" + newApt.ID + " based on flightplan Airport Code");
                                }
                            }
                        }
                    }
                }
            }
            return flightplan;
        }

        /// <summary>
        /// Looks for the one other installed plan whose airline name matches, ignoring case and
        /// spaces; "Air Example" matches "airexample". With a DBEntry, the name is taken from that
        /// entry cast to the local database type. A failed cast, no match or several matches all
        /// end in the catch, and nothing is removed.
        /// </summary>
        private void removeOldFlightplanByName(InstalledFlightplan newFP)
        {
            try
            {
                if (newFP.DBEntry != null)
                {
                    InstalledFlightplan OldPlan = InstalledFlightplans.Where(n => n != newFP && n.Airline.ToLower().Replace(" ", "").Equals(((LANVORAFlightplanDatabaseLocalEntry)newFP.DBEntry).Airline.ToLower().Replace(" ", ""))).Single();
                    AIManagerLogger.logStackTrace("Deleted old FP: " + OldPlan.File.FullName);
                    removeOldFlightplan(OldPlan, newFP);
                }
                else
                {
                    InstalledFlightplan OldPlan = InstalledFlightplans.Where(n => n != newFP && n.Airline.ToLower().Replace(" ", "").Equals(newFP.Airline.ToLower().Replace(" ", ""))).Single();
                    AIManagerLogger.logStackTrace("Deleted old FP: " + OldPlan.File.FullName);
                    removeOldFlightplan(OldPlan, newFP);
                }
            }
            catch
            {
                AIManagerLogger.logStackTrace("could not find an old flightplan for: " + newFP.Airline);
            }
        }

        /// <summary>
        /// The file is deleted only when its path differs from the new plan's, so a plan written to
        /// the same path keeps its new file. Any currently installed online flightplan is also
        /// dropped from OnlineFlightplans, and the field is cleared, whether or not it relates to
        /// OldPlan.
        /// </summary>
        private void removeOldFlightplan(InstalledFlightplan OldPlan, InstalledFlightplan newPlan)
        {
            if (OldPlan.File.FullName != newPlan.File.FullName)
            {
                OldPlan.deleteFile();
            }
            if (OldPlan != null)
            {
                InstalledFlightplans.Remove(OldPlan);
            }
            if (currentlyInstalledOnlineFlightplan != null)
            {
                OnlineFlightplans.Remove(currentlyInstalledOnlineFlightplan);
                currentlyInstalledOnlineFlightplan = null;
            }
            if (OldPlan.DBEntry != null)
            {
                try
                {
                    // Single requires exactly one local database to hold the entry. Zero or
                    // several such databases throw, which is logged, and no entry is removed.
                    LocalFlightplanDatabases.Where(n => n.Airlines.Contains(OldPlan.DBEntry)).Single().Airlines.Remove(OldPlan.DBEntry);
                }
                catch (Exception ex)
                {
                    AIManagerLogger.logStackTrace("\tUnable to remove old DBEntry");
                    AIManagerLogger.logStackTrace(ex.Message);
                    AIManagerLogger.logStackTrace(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// The URL rewrites are stored on the dataset itself, so anything that reads it later sees
        /// the rewritten URL. The cookie stays empty for every host except the first case below.
        /// </summary>
        internal void downloadRepaint(AircraftDataSet aircraftDataSet, Utilities.FlightSimulator.FSType fs, FlightplanConfiguration flightplanConfiguration, bool async)
        {
            if (!Directory.Exists(AIGAIM_FOLDER_TEMP_REPAINTS)) { Utilities.Systems.Folder.Create(AIGAIM_FOLDER_TEMP_REPAINTS); }
            try
            {
                string cookie = "";


                switch (hostDB.findHostForURL(aircraftDataSet.URL).Name)
                {
                    case "AVSIM":
                        cookie = GaltaRa.Common.Logins.Provider.CookieAVSIM;
                        break;
                    case "FC75":
                        if (fs == Utilities.FlightSimulator.FSType.P3Dv4)
                        {
                            aircraftDataSet.URL = ("https://flyingcarpet75.com/downloads/repaints/" + aircraftDataSet.Filename);
                        }
                        break;
                    case "KPK":
                        if (fs == Utilities.FlightSimulator.FSType.P3Dv4)
                        {
                            aircraftDataSet.URL = ("https://flyingcarpet75.com/downloads/repaints/" + aircraftDataSet.Filename);
                        }
                        break;
                    case "FSAI":
                        // Turns a path-style download link into query-string form: "download/"
                        // becomes "?wpdmpro=", and "/?wpdmdl" becomes "&wpdmdl".
                        aircraftDataSet.URL = (aircraftDataSet.URL.Replace("download/", "?wpdmpro=").Replace("/?wpdmdl", "&wpdmdl"));
                        break;
                    case "JCAI":
                        // Package-style links are replaced by a line from an embedded list. That
                        // line's last path segment must equal the file name with spaces encoded,
                        // so "My Repaint.zip" matches ".../My%20Repaint.zip". With no match, the
                        // URL stays as it was.
                        if (aircraftDataSet.URL.Contains("wpdm-package") || aircraftDataSet.URL.Contains("wpdmdl="))
                        {
                            string targetFile = aircraftDataSet.Filename;
                            var assembly = Assembly.GetExecutingAssembly();

                            using (Stream stream = assembly.GetManifestResourceStream("GaltaRa.AIManager.Resources.AIM.JCAIFileUrls.txt"))
                            using (StreamReader reader = new StreamReader(stream))
                            {
                                string line;
                                while ((line = reader.ReadLine()) != null)
                                {
                                    if (targetFile.Replace(" ", "%20") == line.Split('/').Last())
                                    {
                                        aircraftDataSet.URL = line;
                                        break;
                                    }
                                }
                            }
                        }
                        break;
                }


                // Both branches write to the temporary folder under Filename, the path
                // installRepaint reads. The false branch calls Web.DownloadFile, passing async
                // through as false.
                if (async)
                {
                    aircraftDataSet.Download(Path.Combine(AIGAIM_FOLDER_TEMP_REPAINTS, aircraftDataSet.Filename), cookie);
                }
                else
                {
                    Utilities.Systems.Web.DownloadFile(aircraftDataSet.URL, Path.Combine(AIGAIM_FOLDER_TEMP_REPAINTS, aircraftDataSet.Filename), cookie, async);
                }
            }
            catch (Exception e)
            {
                AIManagerLogger.log("Error while downloading repaint for: " + aircraftDataSet);
                AIManagerLogger.logStackTrace(e.Message);
                AIManagerLogger.logStackTrace(e.StackTrace);
            }
        }
        internal void installRepaint(AircraftDataSet aircraftDataSet, Utilities.FlightSimulator.FSType fs, GaltaRa.Common.FlightSimulator.Flightplans.Variation_Setup ac)
        {
            AIManagerLogger.log("Install repaint for: " + aircraftDataSet.Title + " (" + aircraftDataSet.Modelidentifyer + ")");
            try
            {
                // The extraction folder is the archive name without ".zip" or ".ZIP". If that
                // folder already exists, unzipping is skipped and its current contents are used.
                string targedFolder = Path.Combine(AIGAIM_FOLDER_TEMP_REPAINTS, aircraftDataSet.Filename.Replace(".zip", "").Replace(".ZIP", ""));
                string targetFile = aircraftDataSet.Filename;
                string flightsimCfgFile = Path.Combine(targedFolder, aircraftDataSet.Fltsim_Filename);

                if (!Directory.Exists(targedFolder))
                {
                    AIManagerLogger.logStackTrace("Unzip file");
                    Utilities.Systems.Zip.Unzip(Path.Combine(AIGAIM_FOLDER_TEMP_REPAINTS, targetFile), targedFolder, false);
                }

                // When the fltsim file is not at the top of the extraction, the first match from a
                // recursive search is used. If there is no match, indexing throws, which is
                // logged, and the install stops.
                if (!File.Exists(flightsimCfgFile))
                {
                    try
                    {
                        flightsimCfgFile = Directory.GetFiles(targedFolder, aircraftDataSet.Fltsim_Filename, SearchOption.AllDirectories)[0];
                        AIManagerLogger.logStackTrace("Fltsim-file found");
                    }
                    catch
                    {
                        AIManagerLogger.log("Could not find fltsim-file for: " + aircraftDataSet);
                        return;
                    }
                }

                INI ini = new INI(flightsimCfgFile);
                ini.Open();
                // Each section whose trimmed title equals Fltsim_Title is recorded, so with
                // several matches the last one wins. The texture lookup below reads the recorded
                // section, so it depends on a match having been found.
                foreach (var secName in ini.SectionNames)
                {
                    if (ini[secName, "title"] != null && ini[secName, "title"].ToString().Trim(' ').Equals(aircraftDataSet.Fltsim_Title))
                    {
                        aircraftDataSet.Fltsim_Ini_Section = secName;
                        aircraftDataSet.Fltsim_Ini = ini;
                        AIManagerLogger.logStackTrace("Fltsim-file section found");
                    }
                }

                // The fltsim is built after the section and INI are stored on the dataset.
                var simObjects = findSimObjectBasedOnModel(aircraftDataSet.Modelfolder, aircraftDataSet.Modelfilename);
                var fltsim = new GaltaRa.Common.FlightSimulator.SimObjects.ESP.Fltsim_ESP(aircraftDataSet);

                var folders = new List<string>();
                // Collects every folder named "texture.<value>" anywhere in the extraction, plus
                // its "mips" subfolder when one exists. The window receives these folders.
                foreach (var repaintTexturePath in System.IO.Directory.GetDirectories(targedFolder, "texture." + ini[aircraftDataSet.Fltsim_Ini_Section, "texture"].ToString(), System.IO.SearchOption.AllDirectories))
                {
                    folders.Add(repaintTexturePath);
                    if (System.IO.Directory.Exists(System.IO.Path.Combine(repaintTexturePath, "mips")))
                    {
                        folders.Add(repaintTexturePath + "\\" + "mips");
                    }
                }

                // ShowDialog blocks until the window closes. The variation takes the fltsim only
                // if the dataset's Status is INSTALLED afterwards.
                var installRepaintWindow = new InstallRepaintWindow(fltsim, simObjects, folders, this, aircraftDataSet);
                installRepaintWindow.ShowDialog();
                if (aircraftDataSet.Status == Status.INSTALLED)
                {
                    ac.Fltsim = fltsim;
                    ac.Status = Status.INSTALLED;
                }
            }
            catch (Exception e)
            {
                AIManagerLogger.log("Could not initalize installation of: " + aircraftDataSet.Title + " for " + fs);
                AIManagerLogger.logStackTrace(e.Message);
                AIManagerLogger.logStackTrace(e.StackTrace);
            }
        }

        /// <summary>
        /// A title that findFltsimByTitle already finds is refused with a message. Otherwise the
        /// textures are copied first and the fltsim is then added to the sim object's config. Any
        /// exception is logged, which can leave textures copied without a config entry.
        /// </summary>
        internal void installFltsimWithTexture(GaltaRa.Common.FlightSimulator.SimObjects.Fltsim fltsim, GaltaRa.Common.FlightSimulator.SimObjects.SimObject simObject, string oldFolder)
        {
            try
            {

                if (findFltsimByTitle(fltsim.Title) == null)
                {
                    //Copy Texture
                    copyTextures(oldFolder, Path.Combine(simObject.Directory, "texture." + fltsim.Texture));
                    addNewFltsimToSimObject(fltsim, simObject);
                }
                else
                {
                    MessageBox.Show("The titel '" + fltsim.Title + "' is already used in the Flight Simulator, please use another title");
                }
            }
            catch (Exception e)
            {
                AIManagerLogger.log("Error while installing Fltsim: " + fltsim.Title + " into " + simObject);
                AIManagerLogger.logStackTrace(e.Message);
                AIManagerLogger.logStackTrace(e.StackTrace);
            }
        }

        /// <summary>
        /// After the copy, every immediate subfolder of the destination is deleted, whether it was
        /// copied or was already there. Only top-level files remain; a copied "mips" subfolder, for
        /// example, is removed.
        /// </summary>
        private void copyTextures(string oldFolder, string newFolder)
        {
            Folder.Copy(oldFolder, newFolder, true);
            foreach (var item in System.IO.Directory.GetDirectories(newFolder))
            {
                Folder.Delete(item);
            }
        }

        private void addNewFltsimToSimObject(GaltaRa.Common.FlightSimulator.SimObjects.Fltsim fltsim, GaltaRa.Common.FlightSimulator.SimObjects.SimObject simObject)
        {
            // Registration is delegated entirely to the sim object's config.
            simObject.CFG.addNewAircraft(fltsim);
        }
    }
}
