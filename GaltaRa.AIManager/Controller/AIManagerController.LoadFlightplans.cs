/*
 * Loads installed flight plans from BGL files in parallel. Each database's files each get a
 * BackgroundWorker, and every worker adds its non-boat results to the shared
 * InstalledFlightplans_threadsafe bag, which is recreated on every call. A worker parses one file,
 * runs filename analysis on it, marks whether it came from an OCI directory and links its database
 * entry. The calling thread waits until no worker is busy, pumping the dispatcher in the meantime
 * so that workers can finish and the loading window keeps repainting.
 */
using GaltaRa.AIManager.Classes.Parser;
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.Common.Flightplans.Database;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace GaltaRa.AIManager.Controller
{
    partial class AIManagerController
    {
        #region Loading
        #region Load flight plans                                
        /// <summary>
        /// Starts one BackgroundWorker per BGL file and returns when all of them are done, with
        /// their plans in InstalledFlightplans_threadsafe. Runs on the UI thread, which owns loadingWindow.
        /// </summary>
        private void loadFlightplans_async(FlightplanDatabase[] DBs)
        {
            // A concurrent bag is required because many workers call Add at the same time;
            // replacing it discards results from any earlier call.
            this.InstalledFlightplans_threadsafe = new System.Collections.Concurrent.ConcurrentBag<GaltaRa.AIManager.Classes.InstalledFlightplans.InstalledFlightplan>();
            // The progress bar's range is set from the number of databases, not from the number of
            // files.
            loadingWindow.initProgressBar(0, DBs.Count(), 0);
            loadingWindow.setMessage("Loading flightplans ...");
            var workers = new List<BackgroundWorker>();
            foreach (var database in DBs)
            {
                string dir = database.Directory;
                // && binds tighter than ||, so a directory is OCI if its lowercased path equals
                // OCIHandler.DirectoryMSFS, or if an addon scenery location is set and the path
                // equals it exactly (case-sensitive).
                bool isOCIDirectory = (dir.ToLower().Equals(OCIHandler.DirectoryMSFS) || aigaim_addon_trafficfiles_sceneryLocation != null && dir == aigaim_addon_trafficfiles_sceneryLocation);
                int done = 0;

                foreach (var file in database.filesToAdd)
                {
                    BackgroundWorker worker_FP_ = new BackgroundWorker();
                    worker_FP_.DoWork += (s, args) =>
                    {
                        try
                        {
                            // The BGL is parsed against combinedDB and airportDB for the selected
                            // simulator, and the result, paired with the file, is handed to
                            // FilenameAnalyer.IdentifyDeveloper.
                            var fp = FilenameAnalyer.IdentifyDeveloper(file, GaltaRa.Common.Flightplans.FlightplanLoader.LoadFromBGL(combinedDB, airportDB, file.FullName, FS_Selected));

                            fp.IsOCI = isOCIDirectory;

                            fp.Flightplan.Name = fp.Airline;

                            try
                            {
                                // Each Single throws if there is no match or more than one, either
                                // for the directory or for the filename; the catch then leaves
                                // DBEntry unset.
                                fp.DBEntry = LocalFlightplanDatabases.Where(n => n.Directory == dir).Single().Airlines.Where(n => n.Filename.Equals(file.Name)).Single();
                            }
                            catch (Exception e)
                            {
                                // Only failures from the addon traffic directory are logged; plans
                                // from any other directory go on without a DBEntry and without a
                                // message.
                                if (aigaim_addon_trafficfiles_sceneryLocation != null && dir == aigaim_addon_trafficfiles_sceneryLocation)
                                {
                                    AIManagerLogger.logStackTrace("\t\tERROR! Could not add DB-Entry for: " + fp.Airline + "(" + file.Name + ") -> " + e.Message);
                                }
                            }

                            // Boats are never added to the bag; only the log message tells them
                            // apart.
                            if (fp != null && !fp.Flightplan.IsBoat && fp.Flightplan != null)
                            {
                                try
                                {
                                    InstalledFlightplans_threadsafe.Add(fp);
                                }
                                catch (Exception e)
                                {
                                    throw e;
                                }
                            }
                            else if (!fp.Flightplan.IsBoat)
                            {
                                AIManagerLogger.logStackTrace("\t\tNot added to Installed Flightplans: " + file.Name);
                            }
                            else if (fp.Flightplan.IsBoat)
                            {
                                AIManagerLogger.logStackTrace("\t\tFP is boat: " + file.Name);
                            }

                            done++;
                        }
                        catch (Exception e)
                        {
                            // A failure skips only this file; the other workers keep running.
                            AIManagerLogger.log("ERROR! During flightplan generation of: " + file.Name);
                            AIManagerLogger.logStackTrace(e.Message);
                            AIManagerLogger.logStackTrace(e.StackTrace);
                            done++;
                        }
                    };
                    worker_FP_.RunWorkerAsync();
                    workers.Add(worker_FP_);
                }
            }
            // The workers were created on the UI thread, so their completion is posted to its
            // dispatcher, and IsBusy only turns false once that post runs. Invoking an empty
            // delegate at Background priority first drains the higher-priority work, including
            // those completions and repaints; without it this loop would never end.
            while (workers.Where(n => n.IsBusy).Count() > 0)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(() => { }));
                Thread.Sleep(50);
            }
        }
        #endregion

        #endregion
    }
}
