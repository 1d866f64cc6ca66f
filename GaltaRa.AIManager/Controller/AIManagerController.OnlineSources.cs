/*
 * Fills the controller's online collections from a crawler, runs a self-update check, registers
 * the installation with a user database, and merges stock and addon airport BGL entries into one
 * airport list. checkOnlineSources copies the CrawlController results, sets the successor-airline
 * status on flight plans, and raises onlinecheckdone only once every field is assigned.
 * checkForAIMUpdate compares the four-part file version with the crawled online version; when they
 * differ it downloads and unzips the new build and writes a batch script that replaces the program
 * files and restarts the program. assignAirports adds stock airports first, so that addon BGLs can
 * attach to entries that already exist. Several steps call Dispatcher.Invoke with an empty
 * delegate at Background priority, which lets queued higher-priority UI work, such as rendering,
 * run before the method continues.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System.Reflection;

using GaltaRa.AIManager.Classes;
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.AIManager.Classes.OCI.Flightplans;
using GaltaRa.AIManager.Classes.OCI;
using GaltaRa.AIManager.Classes.OCI.Airports;
using GaltaRa.AIManager.Classes.OnlineFlightplans;
using GaltaRa.AIManager.Properties;
using GaltaRa.AIManager.View;

using GaltaRa.Databases.AirlineStatus;

using GaltaRa.Common.FlightSimulator.Sounds.ATC.EditVoicepack;
using GaltaRa.Common.FlightSimualator.SceneryBGL;
using GaltaRa.Common.FlightSimulator.Airports;
using GaltaRa.Common.Software;

using GaltaRa.Utilities.Systems;

using HtmlAgilityPack;

namespace GaltaRa.AIManager.Controller
{
    internal partial class AIManagerController
    {

        #region Methods

        /// <summary>
        /// Does online checks for Flightplans, OnlineDB-Updates and Splashscreens
        /// </summary>
        internal void checkOnlineSources()
        {
            // Clearing first keeps results from an earlier call out of this run, because the
            // collections are refilled only by adding.
            OnlineFlightplans.Clear();
            OnlineEVPModifications.Clear();
            OnlineAirports.Clear();

            AIManagerLogger.log("Start online check");


            // Any exception from the window is swallowed, so the check still runs when the window
            // cannot be disabled.
            try
            {
                AIMW.IsEnabled = false;
            }
            catch { }

            // Stays false if an exception escapes below, because it is set to true only on the
            // last line.
            onlinecheckdone = false;
            // Results are read from the crawler's properties straight after construction, for the
            // selected simulator.
            CrawlController ocic = new CrawlController(FS_Selected);

            foreach (OnlineFlightplan ofp in ocic.OnlineFlightplans)
            {
                OnlineFlightplans.Add(ofp);

                // Exactly one replaced entry must have a NewName that matches the plan's airline.
                // Spaces are removed and case is lowered on the entry side, but the plan's name is
                // only lowercased. For example, NewName "New Air" becomes "newair" and matches a
                // plan airline "NewAir". Zero or duplicate matches fall through to the next test.
                if (ocic.DefunctAirlines.Where(n => n.Status == GaltaRa.Databases.AirlineStatus.AirlineStatus.Replaced && n.NewName.ToLower().Replace(" ", "") == ofp.Airline.ToLower()).Count() == 1)
                {
                    ofp.AirlineStatus = ocic.DefunctAirlines.Where(n => n.Status == GaltaRa.Databases.AirlineStatus.AirlineStatus.Replaced && n.NewName.ToLower().Replace(" ", "") == ofp.Airline.ToLower()).Single();
                }
                else if (ocic.DefunctAirlines.Where(n => n.Status == GaltaRa.Databases.AirlineStatus.AirlineStatus.Replaced && n.Airline.ToLower().Replace(" ", "") == ofp.Airline.ToLower()).Count() == 1)
                {
                    // The plan belongs to the old name of a replaced airline, and this is the
                    // successor's name in the same normalized form.
                    String AirlineName = ocic.DefunctAirlines.Where(x => x.Status == GaltaRa.Databases.AirlineStatus.AirlineStatus.Replaced && x.Airline.ToLower().Replace(" ", "") == ofp.Airline.ToLower()).Single().NewName.ToLower().Replace(" ", "");

                    // When the crawl also holds plans under the successor name, the old airline's
                    // plan is dropped from the shown list. Its status is still set below.
                    if(ocic.OnlineFlightplans.Where(n => n.Airline.ToLower() == AirlineName).Count() > 0)
                    {
                        OnlineFlightplans.Remove(ofp);
                    }
                    
                    ofp.AirlineStatus = ocic.DefunctAirlines.Where(x => x.Status == GaltaRa.Databases.AirlineStatus.AirlineStatus.Replaced && x.Airline.ToLower().Replace(" ", "") == ofp.Airline.ToLower()).Single();
                }
            }

            // EVP modification files are copied across unchanged.
            foreach (EVPModificationFile evpfile in ocic.OnlineEVPFiles)
            {
                OnlineEVPModifications.Add(evpfile);
            }

            foreach (InstallableAirport airport in ocic.OnlineAirports)
            {
                OnlineAirports.Add(airport);

                AIManagerLogger.logStackTrace("Airport: " + airport.ID);
            }
            
            // The database version, splash screens and defunct-airline list are kept for later use
            // by the controller.
            onlineAIMDatabaseVersion = ocic.onlineAIMDatabaseVersion;

            splashscreens = ocic.splashscreens;

            DefunctAirlines = ocic.DefunctAirlines;

            AIManagerLogger.logStackTrace("Finished online operations");
            
            AIManagerLogger.logStackTrace("\tFlightplans: " + OnlineFlightplans.Count);
            AIManagerLogger.logStackTrace("\tEVP-Files: " + OnlineEVPModifications.Count);
            AIManagerLogger.logStackTrace("\tAirports: " + OnlineAirports.Count);
            // Built from a snapshot of the final list, so plans removed above are not part of the
            // preset database.
            OCIPresetDB = new OCI_PresetDB(OnlineFlightplans.ToList<OnlineFlightplan>());

            try
            {
                AIMW.IsEnabled = true;
            }
            catch { }

            // Set only after every collection and field has been assigned, so readers of the flag
            // see complete data.
            onlinecheckdone = true;
        }

        /// <summary>
        /// Checks whether an AIManager-Update is available or not
        /// </summary>
        internal void checkForAIMUpdate()
        {

            AIManagerLogger.log("Perform Update-Check");

            // Setting the text and then pumping the dispatcher shows the message before the
            // network calls block the thread.
            PreStartUpScreen.ProgressTextBlock.Text = "Update Check for AI Manager";

            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background,
                            new ThreadStart(delegate { }));

            try
            {
                LANVORASoftwareVersion localVersion = new LANVORASoftwareVersion()
                {
                    Major = int.Parse(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion.Split('.')[0]),
                    Minor = int.Parse(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion.Split('.')[1]),
                    Build = int.Parse(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion.Split('.')[2]),
                    Revision = int.Parse(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion.Split('.')[3])
                };

                SoftwareUpdater.ServerURL = Settings.Default.Server_FilesURL;
                LANVORASoftwareVersion onlineVersion = SoftwareUpdater.CrawlOnlineVersion(GaltaRa.Common.Software.Software.AIM);

                AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " " + GaltaRa.Common.Software.Software.AIM.ToString() + " - Local: " + localVersion.Major.ToString() + "." + localVersion.Minor.ToString() + "." + localVersion.Build.ToString() + "." + localVersion.Revision.ToString());
                AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " " + GaltaRa.Common.Software.Software.AIM.ToString() + " - Online: " + onlineVersion.Major.ToString() + "." + onlineVersion.Minor.ToString() + "." + onlineVersion.Build.ToString() + "." + onlineVersion.Revision.ToString());

                // A script left over from an earlier update is removed, so any new one is written
                // fresh.
                if (File.Exists("Update.bat")) { File.Delete("Update.bat"); }

                // When no update is required, control skips straight to the "No updates" message.
                if (SoftwareUpdater.UpdateRequired(localVersion, onlineVersion))
                {
                    // Blocks until the user closes the box; the download starts only afterwards.
                    MessageBox.Show("AI Manager will now be automatically updated.\n\nClose this Window to continue.");

                    AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - Update required!");

                    // The zip is saved under a relative name: FilenameAIM followed by the version
                    // and ".zip", such as the prefix plus "2.1.0.5.zip". Unzip below must use the
                    // same name.
                    Web.DownloadFile(onlineVersion.URL, SoftwareUpdater.FilenameAIM + onlineVersion.Major.ToString() + "." + onlineVersion.Minor.ToString() + "." + onlineVersion.Build.ToString() + "." + onlineVersion.Revision.ToString() + ".zip", "", false);

                    AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - Downloaded");

                    // The new build is unpacked into a "tmp" folder next to the executable; the
                    // script copies from there.
                    string newPath = Path.Combine(new System.IO.FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName, "tmp");
                    Zip.Unzip(SoftwareUpdater.FilenameAIM + onlineVersion.Major.ToString() + "." + onlineVersion.Minor.ToString() + "." + onlineVersion.Build.ToString() + "." + onlineVersion.Revision.ToString() + ".zip", newPath, true);

                    AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - Unzipped");

                    if (!Directory.Exists("Update")) { Directory.CreateDirectory("Update"); }

                    // The script runs with relative paths, so it acts on the working directory. It
                    // kills the running executable by name, waits ten seconds, deletes dll,
                    // config, pdb and txt files, copies the tmp contents over, removes tmp and
                    // starts the program again.
                    using (StreamWriter streamWriter = new StreamWriter("Update.bat"))
                    {
                        streamWriter.WriteLine("taskkill /f /im \"" + Path.GetFileName(Environment.ProcessPath) + "\"");
                        streamWriter.WriteLine("TIMEOUT /t 10");
                        streamWriter.WriteLine("del *.dll /F /Q");
                        streamWriter.WriteLine("del *.dll.config /F /Q");
                        streamWriter.WriteLine("del *.pdb /F /Q");
                        streamWriter.WriteLine("del *.txt /F /Q");

                        // Windows version 6.1 gets xcopy; every other version gets robocopy.
                        if (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 1)
                        {
                            streamWriter.WriteLine("xcopy /S /Y \"" + newPath + "\" .");
                        }
                        else
                        {
                            streamWriter.WriteLine("robocopy /S /E \"" + newPath + "\" .");
                        }
                        streamWriter.WriteLine("rd \"" + newPath + "\" /s /q");

                        streamWriter.WriteLine("Start \"\" \"" + Environment.ProcessPath + "\"");
                    }

                    AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - start script");

                    Process.Start("Update.bat");

                    AIMW.Close();

                }

                PreStartUpScreen.ProgressTextBlock.Text = "No updates for AI Manager";

                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background,
                            new ThreadStart(delegate { }));
            }
            catch (Exception ex)
            {
                // Any failure during the check is only logged, and startup continues with the
                // installed version.
                AIManagerLogger.logStackTrace("Unable to check updates");
                AIManagerLogger.logStackTrace(ex.Message);
                AIManagerLogger.logStackTrace(ex.StackTrace);
            }
        }

        /// <summary>
        /// Registers this installation at the user database
        /// </summary>
        private void connectToDatabase()
        {
            try
            {
                int userID;

                // The saved ID is sent to the server, which answers with the ID to store.
                userID = Settings.Default.AIM_UserID;

                string appVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;

                HttpWebRequest wrGETURL;
                // The query carries the user ID, the full file version and the selected simulator,
                // all appended unescaped.
                wrGETURL = (HttpWebRequest)WebRequest.Create(Settings.Default.Server_FilesURL + "aim/aim_user.php?userID=" + userID + "&version=" + appVersion + "&sim=" + FS_Selected);

                HttpWebResponse response = null;
                // Network, parse or save errors end the method silently here. The outer catch logs
                // only errors raised before the request, such as URL creation.
                try
                {
                    response = (HttpWebResponse)wrGETURL.GetResponse();

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        Stream objStream;
                        objStream = response.GetResponseStream();

                        HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();

                        // The response body is parsed as HTML, and its whole inner text must be an
                        // integer; anything else throws and the stored ID stays unchanged.
                        doc.Load(objStream);

                        HtmlNode node = doc.DocumentNode;

                        Settings.Default.AIM_UserID = int.Parse(node.InnerText);

                        // Persists the returned ID, so later runs send it instead of the old
                        // value.
                        Settings.Default.Save();
                    }
                }
                catch
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                AIManagerLogger.logStackTrace("Unable to connect to UserID Database");
                AIManagerLogger.logStackTrace(ex.Message);
                AIManagerLogger.logStackTrace(ex.StackTrace);

            }
        }

        /// <summary>
        /// Builds all infos for each airport, e.g. Code, Name, Frequency
        /// </summary>
        private void assignAirports()
        {
            // The list is rebuilt on every call, so entries never pile up across calls.
            Airports.Clear();

            // Stock airports come first, so the addon pass below can find them and attach to them.
            foreach (AirportBGLInfo airport in AirportBGLInfos.Where(n => n.IsAddon == false))
            {
                Airport_FlightSimulator a = new Airport_FlightSimulator(airport.Code, airport.Name);
                
                // FSX and FSX SE look up the FSX code column; every other simulator uses the P3D
                // column.
                if(FS_Selected == GaltaRa.Utilities.FlightSimulator.FSType.FSXSE || FS_Selected == GaltaRa.Utilities.FlightSimulator.FSType.FSX)
                {
                    a.DBEntry = airportDB[airport.Code, GaltaRa.Databases.General.Code.FSX];
                }
                else
                {
                    a.DBEntry = airportDB[airport.Code, GaltaRa.Databases.General.Code.P3D];
                }

                a.AddBGL(airport);

                Airports.Add(a);

                // Pumping once per airport keeps the UI responsive during long scenery lists.
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background,
                        new ThreadStart(delegate { }));
            }

            // An addon matches an existing entry by ID, then by its database ICAO, then by its
            // database ID. Single throws on zero or several matches, and the catch treats both as
            // no match.
            foreach (AirportBGLInfo fsairport in AirportBGLInfos.Where(n => n.IsAddon == true))
            {
                Airport_FlightSimulator a = null;

                try
                {
                    a = Airports.Where(n => n != null).Where(n => n.ID == fsairport.Code).Single();
                }
                catch
                {

                }

                if (a == null)
                {
                    try
                    {
                        a = Airports.Where(n => n != null).Where(n => n.DBEntry != null && n.DBEntry.ICAO.Equals(fsairport.Code)).Single();
                    }
                    catch
                    {

                    }
                }

                if (a == null)
                {
                    try
                    {
                        a = Airports.Where(n => n != null).Where(n => n.DBEntry != null && n.DBEntry.ID.Equals(fsairport.Code)).Single();
                    }
                    catch
                    {

                    }
                }

                // With no match, a new entry is looked up by the XP code. If that fails, the first
                // result of GetAirports is used; when that is empty, First throws, the miss is
                // logged and DBEntry stays null.
                if (a == null)
                {
                    a = new Airport_FlightSimulator(fsairport.Code, fsairport.Name);
                    a.DBEntry = airportDB[fsairport.Code, GaltaRa.Databases.General.Code.XP];

                    if(a.DBEntry == null)
                    {
                        try
                        {
                            a.DBEntry = airportDB.GetAirports(fsairport.Code).First();
                        }
                        catch
                        {
                            AIManagerLogger.logStackTrace("Unable to locate in DB: " + fsairport.Code);
                        }
                    }

                    Airports.Add(a);
                }

                // The BGL is attached to the matched or the new entry, so one airport can collect
                // both stock and addon BGLs.
                a.AddBGL(fsairport);

                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background,
                        new ThreadStart(delegate { }));
            }
        }

        #endregion

    }
}
