/*
 * Rebuilds the controller's in-memory picture of the installed simulator by clearing the shared
 * collections and running one of three staged pipelines: FSX, the listed P3D versions, or MSFS
 * 2020. Each pipeline reads configuration, caches and assigns airports, collects SimObjects and
 * installed flightplans, and for P3D and MSFS loads OCI data when AIGAIMAddonPresent() is true.
 * Slow steps run on BackgroundWorker threads while the UI thread spins in a sleep-and-pump loop,
 * so the startup screen keeps repainting and loadData still returns only after every step has
 * ended. Results that collectFltsimFrom and collectInstalledFlightplansFrom leave in
 * SimObjects_threadsafe and InstalledFlightplans_threadsafe are copied into SimObjects and
 * InstalledFlightplans. Every path then ends with the optional flightplan-database load and
 * mergeCollectedData.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using GaltaRa.AIManager.Classes;
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.AIManager.Exceptions;
using GaltaRa.AIManager.Properties;
using GaltaRa.AIManager.View;
using GaltaRa.Common.FlightSimulator.SimObjects;
using GaltaRa.Common.MSFS2020.Config;
using GaltaRa.Common.MSFS2020.Packages;
using GaltaRa.Utilities.FlightSimulator;

namespace GaltaRa.AIManager.Controller
{
    internal partial class AIManagerController
    {
        #region Class Methods

        #region User / data

        /// <summary>
        ///     Loads data
        /// </summary>
        private void loadData()
        {
            // Disables the main window while the collections below are cleared and refilled; this
            // method does not turn it back on.
            AIMW.IsEnabled = false;
            // Both lists start empty. The P3D and MSFS branches replace them with copies of
            // SimConfig's directory lists, while the FSX branch passes them on as they are.
            List<string> simObjectsPaths = new List<string>();
            List<string> sceneryPaths = new List<string>();
            // Cleared before any branch runs, so a reload starts from empty collections. If no
            // branch matches, they stay empty until the flightplan-database step and the merge at
            // the end.
            SimObjects.Clear();
            Airports.Clear();
            InstalledFlightplans.Clear();
            MissingFltsim.Clear();
            // The first test checks the game engine and the later ones check the selected
            // simulator type. The P3D test lists each version explicitly, so a type missing from
            // that list falls through to the MSFS test, and from there past all three branches.
            if (FSGameEngine == FSGameEngine.FSX)
            {
                AIManagerLogger.log("Load data for " + FS_Selected.ToString() + ": " + Settings.Default.FlightSimulator_Path);

                // Written by the worker delegates and polled by the UI thread. It is reset to
                // false after each wait so the next step can reuse the same flag.
                bool backgroundProgress_done = false;

                AIManagerLogger.logStackTrace(DateTime.Now + " - Load Airports");
                StartUpScreen.startupProgressTextBlock.Text = "Load Airports";

                // Invoking an empty delegate at Background priority on the UI thread returns only
                // after queued work of higher priority has run, such as layout and rendering of
                // the new progress text. This lets each stage show its status while the method
                // keeps the thread.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });

                BackgroundWorker backgroundWorker = new BackgroundWorker();
                backgroundWorker.DoWork += delegate
                {
                    // The airport step reads the scenery folders of scenery.cfg, kept as P3D keeps it.
                    loadP3DData();
                    // Runs on the same worker thread, only after loadP3DData has returned.
                    updateLocalAirportCache();
                };
                // Set from RunWorkerCompleted, which fires even if DoWork threw.
                backgroundWorker.RunWorkerCompleted += delegate
                {
                    backgroundProgress_done = true;
                };
                backgroundWorker.RunWorkerAsync();

                // A BackgroundWorker posts its completion handler back to this UI thread, so the
                // handler can only run during one of these pumps. The 50 ms sleep sets how often
                // the flag is checked, which adds up to about 50 ms after each step ends.
                while (!backgroundProgress_done)
                {
                    Thread.Sleep(50);
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });
                }

                backgroundProgress_done = false;

                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });
                AIManagerLogger.logStackTrace(DateTime.Now + " - Assign Airports");
                StartUpScreen.startupProgressTextBlock.Text = "Assign Airports";

                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });

                // Runs on the UI thread, and only after the airport cache worker has completed.
                assignAirports();
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });

                AIManagerLogger.logStackTrace(DateTime.Now + " - Collect SimObjects from: " + simObjectsPaths.Count + " paths");
                StartUpScreen.startupProgressTextBlock.Text = "Collect SimObjects";
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });

                // In this branch the SimObject scan runs on the UI thread itself, so the startup
                // screen does not repaint until it returns.
                collectFltsimFrom(simObjectsPaths);
                foreach (SimObject simObject in SimObjects_threadsafe)
                {
                    // Each Add raises a collection-change notification for whatever is bound to
                    // SimObjects.
                    SimObjects.Add(simObject);
                }

                ObservableCollection<SimObject> copy_location = SimObjects;
                try
                {
                    // Sorted on a List copy and written back, because ObservableCollection has no
                    // in-place sort.
                    List<SimObject> sortedSimObjects = SimObjects.ToList();
                    // string.CompareTo compares culture-sensitively, so directories "b" and "a"
                    // come out with "a" first. List.Sort is not stable, so entries with equal
                    // Directory values may change their relative order.
                    sortedSimObjects.Sort(delegate (SimObject x, SimObject y) { return x.Directory.CompareTo(y.Directory); });
                    SimObjects.Clear();
                    foreach (SimObject simobj in sortedSimObjects)
                    {
                        SimObjects.Add(simobj);
                    }
                }
                catch (Exception ex)
                {
                    // A null Directory on the left operand makes the comparison throw; the error
                    // and its stack trace are logged and loading goes on.
                    AIManagerLogger.logStackTrace(DateTime.Now + " - Error while sorting SimObject-List");
                    AIManagerLogger.logStackTrace(ex.Message);
                    AIManagerLogger.logStackTrace(ex.StackTrace);

                    SimObjects = copy_location;
                }

                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });

                try
                {
                    // The progress text and log line are set inside the try, so a missing traffic
                    // folder setting still reaches the catch below after the status shows "Collect
                    // Flightplans".
                    StartUpScreen.startupProgressTextBlock.Text = "Collect Flightplans";
                    AIManagerLogger.logStackTrace(DateTime.Now + " - Collect Flightplans from: " + sceneryPaths.Count + " paths");
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });

                    collectInstalledFlightplansFrom(sceneryPaths);
                    foreach (Classes.InstalledFlightplans.InstalledFlightplan installedFlightplan in InstalledFlightplans_threadsafe)
                    {
                        InstalledFlightplans.Add(installedFlightplan);
                    }

                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });
                    AIManagerLogger.logStackTrace(DateTime.Now + " - Collected Flightplans from: " + sceneryPaths.Count + " paths");
                }
                catch (NoTrafficFolderException)
                {
                    // Only this exception type is caught. The user is told to change the settings
                    // and reload, and the method still continues to the steps after the branches.
                    MessageBox.Show("No Traffic folders are set. Open the Settings and make adjustments, after that reload AIM");
                }
            }
            else if (FS_Selected == FSType.P3Dv6 || FS_Selected == FSType.P3Dv5_5 || FS_Selected == FSType.P3Dv5 || FS_Selected == FSType.P3Dv4_5 || FS_Selected == FSType.P3Dv4 || FS_Selected == FSType.P3Dv3 || FS_Selected == FSType.P3Dv2 || FS_Selected == FSType.P3Dv1)
            {
                bool backgroundProgress_done = false;
                AIManagerLogger.log("Load data for " + FS_Selected.ToString() + ": " + Settings.Default.FlightSimulator_Path);

                StartUpScreen.startupProgressTextBlock.Text = "Load configuration files";
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });

                BackgroundWorker backgroundWorker = new BackgroundWorker();
                backgroundWorker.DoWork += delegate
                {
                    loadP3DData();
                    backgroundProgress_done = true;
                };

                backgroundWorker.RunWorkerAsync();

                while (!backgroundProgress_done)
                {
                    Thread.Sleep(50);
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });
                }

                backgroundProgress_done = false;
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });

                // Read only after the configuration worker has been waited for. ToList makes
                // snapshots, so later changes to SimConfig reach these lists only if they are read
                // again, as the MSFS branch does.
                sceneryPaths = SimConfig.SceneryDirectories.ToList();
                simObjectsPaths = SimConfig.SimObjectDirectories.ToList();

                // Becomes true when the GVP worker completes, or at once when the addon is absent.
                // Only the OCI wait further down checks it, so the GVP file loads alongside the
                // airport, SimObject and flightplan steps.
                bool loaded_GVPFile = false;
                if (AIGAIMAddonPresent() == true)
                {
                    BackgroundWorker backgroundWorkerGVP = new BackgroundWorker();
                    backgroundWorkerGVP.DoWork += delegate
                    {
                        try
                        {
                            OCI_LoadGVPFile();
                        }
                        catch (Exception ex)
                        {
                            // The exception is logged with its stack trace and not rethrown.
                            AIManagerLogger.logStackTrace(ex.Message);
                            AIManagerLogger.logStackTrace(ex.StackTrace);
                        }
                    };
                    backgroundWorkerGVP.RunWorkerCompleted += delegate
                    {
                        loaded_GVPFile = true;
                    };

                    backgroundWorkerGVP.RunWorkerAsync();
                }
                else
                {
                    loaded_GVPFile = true;
                }


                AIManagerLogger.logStackTrace(DateTime.Now + " - Load Airports");

                StartUpScreen.startupProgressTextBlock.Text = "Load Airports";

                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });

                BackgroundWorker backgroundWorker2 = new BackgroundWorker();
                // Unlike the FSX branch, the airport cache gets its own worker after the
                // configuration worker, and the GVP worker may still be running beside it.
                backgroundWorker2.DoWork += delegate
                {
                    updateLocalAirportCache();
                };
                backgroundWorker2.RunWorkerCompleted += delegate
                {
                    backgroundProgress_done = true;
                };

                backgroundWorker2.RunWorkerAsync();

                while (!backgroundProgress_done)
                {
                    Thread.Sleep(50);
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });
                }

                backgroundProgress_done = false;
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });
                AIManagerLogger.logStackTrace(DateTime.Now + " - Assign Airports");
                StartUpScreen.startupProgressTextBlock.Text = "Assign Airports";

                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });

                // Runs on the UI thread once the airport cache worker has completed.
                assignAirports();

                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });

                AIManagerLogger.logStackTrace(DateTime.Now + " - Assigned Airports");
                AIManagerLogger.logStackTrace(DateTime.Now + " - Collect SimObjects from: " + simObjectsPaths.Count + " paths");
                StartUpScreen.startupProgressTextBlock.Text = "Collect SimObjects";

                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });

                BackgroundWorker backgroundWorker3 = new BackgroundWorker();
                backgroundWorker3.DoWork += delegate
                {
                    // The scan, the copy from SimObjects_threadsafe, the sort and the payware
                    // setup all run on this worker thread in that order.
                    // OCI_SetUpPaywareInformation is called only after SimObjects has been filled
                    // and sorted.
                    collectFltsimFrom(simObjectsPaths);
                    foreach (SimObject simObject in SimObjects_threadsafe)
                    {
                        SimObjects.Add(simObject);
                    }
                    ObservableCollection<SimObject> copy_location = SimObjects;
                    try
                    {
                        List<SimObject> sortedSimObjects = SimObjects.ToList();
                        sortedSimObjects.Sort(delegate (SimObject x, SimObject y) { return x.Directory.CompareTo(y.Directory); });
                        SimObjects.Clear();
                        foreach (SimObject simobj in sortedSimObjects)
                        {
                            SimObjects.Add(simobj);
                        }
                    }
                    catch (Exception ex)
                    {
                        AIManagerLogger.logStackTrace(DateTime.Now + " - Error while sorting SimObject-List");
                        AIManagerLogger.logStackTrace(ex.Message);
                        AIManagerLogger.logStackTrace(ex.StackTrace);

                        SimObjects = copy_location;
                    }
                    try
                    {
                        OCI_SetUpPaywareInformation();
                    }
                    catch(Exception ex)
                    {
                        // A failure in the payware step is logged and does not stop the load. The
                        // collected SimObjects are left as they are.
                        AIManagerLogger.logStackTrace("Unable to set OCI Payware Infos");
                        AIManagerLogger.logStackTrace(ex.Message);
                        AIManagerLogger.logStackTrace(ex.StackTrace);
                    }

                    // Called from the worker thread, this blocks until the UI thread's pump runs
                    // the empty delegate at Background priority, meaning until the UI has caught
                    // up on higher-priority work.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });
                };
                backgroundWorker3.RunWorkerCompleted += delegate
                {
                    backgroundProgress_done = true;
                };

                backgroundWorker3.RunWorkerAsync();

                while (!backgroundProgress_done)
                {
                    Thread.Sleep(50);
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });
                }

                backgroundProgress_done = false;
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });
                AIManagerLogger.logStackTrace(DateTime.Now + " - Collected SimObjects from: " + simObjectsPaths.Count + " paths");

                AIManagerLogger.logStackTrace(DateTime.Now + " - Collect Flightplans from: " + sceneryPaths.Count + " paths");
                StartUpScreen.startupProgressTextBlock.Text = "Collect Flightplans";

                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });


                BackgroundWorker backgroundWorker4 = new BackgroundWorker();
                backgroundWorker4.DoWork += delegate
                {
                    // Unlike the FSX branch, no NoTrafficFolderException is caught here. Any
                    // exception ends DoWork, and the completion handler, which does not read the
                    // error, still releases the wait.
                    collectInstalledFlightplansFrom(sceneryPaths);
                    foreach (Classes.InstalledFlightplans.InstalledFlightplan installedFlightplan in InstalledFlightplans_threadsafe)
                    {
                        InstalledFlightplans.Add(installedFlightplan);
                    }
                };
                backgroundWorker4.RunWorkerCompleted += delegate
                {
                    backgroundProgress_done = true;
                    // This handler runs on the UI thread, so it can set the progress text directly
                    // along with ending the wait.
                    StartUpScreen.startupProgressTextBlock.Text = "Collected Flightplans";
                };

                backgroundWorker4.RunWorkerAsync();

                while (!backgroundProgress_done)
                {
                    Thread.Sleep(50);
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });
                }

                backgroundProgress_done = false;
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });
                AIManagerLogger.logStackTrace(DateTime.Now + " - Collected Flightplans from: " + sceneryPaths.Count + " paths");
                AIManagerLogger.logStackTrace(DateTime.Now + " - Load OCI Data");
                StartUpScreen.startupProgressTextBlock.Text = "Load OCI Data";

                // The addon check is made again here. The wait on the GVP load sits inside this
                // block, so that load is only joined when this check is true as well.
                if (AIGAIMAddonPresent() == true)
                {
                    BackgroundWorker backgroundWorker5 = new BackgroundWorker();
                    backgroundWorker5.DoWork += delegate
                    {
                        try
                        {
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });
                            // The four OCI steps run in this order on one worker. An exception in
                            // any of them skips the rest, is dropped by the bare catch below, and
                            // still sets the flag, so startup continues.
                            ALRAZO_CheckAndSetup();
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });
                            ALRAZO_LoadFlightplans();
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });
                            OCI_IdentifyOldModelIDs();
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });
                            OCI_CheckEffectsForFSRebornLightsProfessional();
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });
                            backgroundProgress_done = true;
                        }
                        catch
                        {
                            backgroundProgress_done = true;
                        }
                    };

                    backgroundWorker5.RunWorkerAsync();

                    // Waits for both this OCI worker and the GVP worker started earlier. For
                    // example, if the OCI steps are done but the GVP file is still loading, the
                    // loop keeps pumping until loaded_GVPFile turns true.
                    while (!backgroundProgress_done || !loaded_GVPFile)
                    {
                        Thread.Sleep(50);
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });
                    }

                    backgroundProgress_done = false;
                }
            }
            else if (FS_Selected == FSType.MSFS2020)
            {
                bool backgroundProgress_done = false;
                // This branch logs the MSFS package path setting instead of the simulator path.
                AIManagerLogger.log("Load data for " + FS_Selected.ToString() + ": " + Settings.Default.FlightSimulator_MSFS_PackagePath);

                StartUpScreen.startupProgressTextBlock.Text = "Load configuration files";
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });

                BackgroundWorker backgroundWorker = new BackgroundWorker();
                backgroundWorker.DoWork += delegate
                {
                    loadMSFSData();
                    backgroundProgress_done = true;
                };
                backgroundWorker.RunWorkerAsync();

                while (!backgroundProgress_done)
                {
                    Thread.Sleep(50);
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });
                }

                backgroundProgress_done = false;

                // Taken after loadMSFSData has been waited for, and taken again below when only
                // the OCI package is to be loaded.
                sceneryPaths = SimConfig.SceneryDirectories.ToList();
                simObjectsPaths = SimConfig.SimObjectDirectories.ToList();
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });

                AIManagerLogger.logStackTrace(DateTime.Now + " - Load Airports");

                StartUpScreen.startupProgressTextBlock.Text = "Load Airports";

                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });

                BackgroundWorker backgroundWorker2 = new BackgroundWorker();
                backgroundWorker2.DoWork += delegate
                {
                    updateLocalAirportCache();
                };
                backgroundWorker2.RunWorkerCompleted += delegate
                {
                    backgroundProgress_done = true;
                };

                backgroundWorker2.RunWorkerAsync();

                while (!backgroundProgress_done)
                {
                    Thread.Sleep(50);
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });
                }

                backgroundProgress_done = false;
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });
                AIManagerLogger.logStackTrace(DateTime.Now + " - Assign Airports");
                StartUpScreen.startupProgressTextBlock.Text = "Assign Airports";

                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });

                assignAirports();

                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });
                AIManagerLogger.logStackTrace(DateTime.Now + " - Assigned Airports");

                /* ====== ONLY LOAD OCI ================== */
                if (Settings.Default.AIM_MSFS_ONLYLOADOCI)
                {
                    AIManagerLogger.logStackTrace(DateTime.Now + " - Only load OCI package");
                    // Every package whose manifest title differs from the OCI addon name resource
                    // is ignored. The test is an exact, case-sensitive comparison, so a title
                    // differing only in letter case is ignored too. The as-cast gives null when
                    // SimConfig is not an MSFSConfig, and the call then throws. This runs after
                    // the airport steps, so only the directory lists read below can reflect the
                    // ignored packages.
                    foreach (Package package in MSFS_Packages.Where(n => n.Manifest.title != Resources.AIGAIM_OCI_ADDON_NAME_BETA))
                    {
                        (SimConfig as MSFSConfig).ignorePackage(package);
                    }

                    // Read again because the lists taken earlier are ToList copies made before any
                    // package was ignored.
                    sceneryPaths = SimConfig.SceneryDirectories.ToList();
                    simObjectsPaths = SimConfig.SimObjectDirectories.ToList();
                }

                AIManagerLogger.logStackTrace(DateTime.Now + " - Collect SimObjects from: " + simObjectsPaths.Count + " paths");
                StartUpScreen.startupProgressTextBlock.Text = "Collect SimObjects";

                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });

                BackgroundWorker backgroundWorker3 = new BackgroundWorker();
                backgroundWorker3.DoWork += delegate
                {
                    // Made from the worker thread, this waits for the UI thread to pump once
                    // before the scan begins.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });
                    collectFltsimFrom(simObjectsPaths);
                    foreach (SimObject simObject in SimObjects_threadsafe)
                    {
                        SimObjects.Add(simObject);
                    }
                    ObservableCollection<SimObject> copy_location = SimObjects;
                    try
                    {
                        List<SimObject> sortedSimObjects = SimObjects.ToList();
                        sortedSimObjects.Sort(delegate (SimObject x, SimObject y) { return x.Directory.CompareTo(y.Directory); });
                        SimObjects.Clear();
                        foreach (SimObject simobj in sortedSimObjects)
                        {
                            SimObjects.Add(simobj);
                        }
                    }
                    catch (Exception ex)
                    {
                        AIManagerLogger.logStackTrace(DateTime.Now + " - Error while sorting SimObject-List");
                        AIManagerLogger.logStackTrace(ex.Message);
                        AIManagerLogger.logStackTrace(ex.StackTrace);

                        SimObjects = copy_location;
                    }
                    try
                    {
                        // Called only after SimObjects has been filled and sorted; a failure is
                        // logged and loading continues.
                        OCI_SetUpPaywareInformation();
                    }
                    catch (Exception ex)
                    {
                        AIManagerLogger.logStackTrace("Unable to set OCI Payware Infos");
                        AIManagerLogger.logStackTrace(ex.Message);
                        AIManagerLogger.logStackTrace(ex.StackTrace);
                    }
                };
                backgroundWorker3.RunWorkerCompleted += delegate
                {
                    backgroundProgress_done = true;
                };
                backgroundWorker3.RunWorkerAsync();

                while (!backgroundProgress_done)
                {
                    Thread.Sleep(50);
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });
                }

                backgroundProgress_done = false;
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });

                AIManagerLogger.logStackTrace(DateTime.Now + " - Collected SimObjects from: " + simObjectsPaths.Count + " paths");
                AIManagerLogger.logStackTrace(DateTime.Now + " - Collect Flightplans from: " + sceneryPaths.Count + " paths");
                StartUpScreen.startupProgressTextBlock.Text = "Collect Flightplans";

                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });


                BackgroundWorker backgroundWorker4 = new BackgroundWorker();
                backgroundWorker4.DoWork += delegate
                {
                    // As in the P3D branch, no NoTrafficFolderException handler exists here. The
                    // completion handler releases the wait whether or not the collection throws.
                    collectInstalledFlightplansFrom(sceneryPaths);
                    foreach (Classes.InstalledFlightplans.InstalledFlightplan installedFlightplan in InstalledFlightplans_threadsafe)
                    {
                        InstalledFlightplans.Add(installedFlightplan);
                    }
                };
                backgroundWorker4.RunWorkerCompleted += delegate
                {
                    backgroundProgress_done = true;
                };

                backgroundWorker4.RunWorkerAsync();

                while (!backgroundProgress_done)
                {
                    Thread.Sleep(50);
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });
                }

                backgroundProgress_done = false;
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });
                AIManagerLogger.logStackTrace(DateTime.Now + " - Collected Flightplans from: " + sceneryPaths.Count + " paths");
                AIManagerLogger.logStackTrace(DateTime.Now + " - Load OCI Data");
                StartUpScreen.startupProgressTextBlock.Text = "Load OCI Data";

                if (AIGAIMAddonPresent() == true)
                {
                    BackgroundWorker backgroundWorker5 = new BackgroundWorker();
                    backgroundWorker5.DoWork += delegate
                    {
                        // These steps have no try block, and the flag is set from the completion
                        // handler, so an exception in one step skips the later ones while the wait
                        // still ends. OCI_CheckEffectsForFSRebornLightsProfessional is not called
                        // in this branch.
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });
                        ALRAZO_CheckAndSetup();
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });
                        ALRAZO_LoadFlightplans();
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });
                        OCI_IdentifyOldModelIDs();
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });
                    };
                    backgroundWorker5.RunWorkerCompleted += delegate
                    {
                        backgroundProgress_done = true;
                    };

                    backgroundWorker5.RunWorkerAsync();

                    // There is no GVP load in the MSFS branch, so this wait joins only the OCI
                    // worker.
                    while (!backgroundProgress_done)
                    {
                        Thread.Sleep(50);
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });
                    }

                    backgroundProgress_done = false;
                }
            }

            // The traffic folders with a flightplan database were registered while collecting;
            // their plans are loaded here, after the plans collected above were taken over.
            if (!Settings.Default.InstalledFlightplans_DatabaseOnly)
            {
                // The loading window is shown and closed around the call on the UI thread. The
                // copy loop reads InstalledFlightplans_threadsafe right after
                // loadFlightplans_async returns, with no further wait.
                loadingWindow = new LoadingWindow();
                loadingWindow.Show();
                loadFlightplans_async(LocalFlightplanDatabases.ToArray());
                foreach (Classes.InstalledFlightplans.InstalledFlightplan installedFlightplan in InstalledFlightplans_threadsafe)
                {
                    InstalledFlightplans.Add(installedFlightplan);
                }
                loadingWindow.Close();
            }

            // Reached by every path, including when no branch matched.
            StartUpScreen.startupProgressTextBlock.Text = "Merge Data";
            AIMW.statusbarProgressbar.IsIndeterminate = false;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate { });

            // Called last, only after all collect steps and the optional database load have
            // finished.
            mergeCollectedData();
            AIManagerLogger.logStackTrace(DateTime.Now + " - Done loading");
        }
        #endregion
        #endregion
    }
}
