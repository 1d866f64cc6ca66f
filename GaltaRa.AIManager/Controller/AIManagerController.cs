/*
 * Chooses which simulator installation to use at startup, and decides which maintenance
 * quick-action buttons on the main window are visible. A button is hidden by setting its Width and
 * Margin to zero. It is shown by restoring automatic width with a 5-unit margin. Each button's
 * state follows a check on installed content or on the OnlineFlightplans list. A single detected
 * installation is saved straight to settings and the splash screen closes. Otherwise the splash
 * selector is enabled, and the caller loops while pumping the dispatcher until a version is
 * picked.
 */
using GaltaRa.AIManager.Classes.OnlineFlightplans;
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.AIManager.Properties;
using GaltaRa.AIManager.View;
using GaltaRa.Common.FlightSimulator;
using GaltaRa.Common.FlightSimulator.Sounds.ATC;
using GaltaRa.Databases;
using GaltaRa.Textures;
using HtmlAgilityPack;
using Microsoft.Win32;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using GaltaRa.ModelConverter;
using GaltaRa.TrafficTools;
using Path = System.IO.Path;
using GaltaRa.Utilities;
using Amazon.S3.Model;

namespace GaltaRa.AIManager.Controller
{
    internal partial class AIManagerController
    {
        #region Properties

        /// <summary>
        /// Indicates if the quick action buttons for OCI maintenance have to be displayed or not
        /// </summary>
        internal void DisplayOCIQuickActionButtons()
        {
            // When the add-on check fails, the four maintenance buttons are collapsed and
            // buttonSetupOCI is left unchanged.
            if (AIGAIMAddonPresent())
            {
                setOCIPaths();

                // Once the add-on is found, the setup button is always collapsed, whatever the
                // later checks return.
                AIMW.buttonSetupOCI.Width = 0;
                AIMW.buttonSetupOCI.Margin = new Thickness(0);

                if (OCI_AllSimObjectContentUpToDate())
                {
                    AIMW.buttonUpdateModels.Width = 0;
                    AIMW.buttonUpdateModels.Margin = new Thickness(0);
                }
                else
                {
                    // A NaN Width lets WPF size the button to its content (Auto), and the 5-unit
                    // margin restores spacing around it.
                    AIMW.buttonUpdateModels.Width = double.NaN;
                    AIMW.buttonUpdateModels.Margin = new Thickness(5);
                }

                // Update is offered only when at least one online flightplan has Assigned set, and
                // the tooltip shows that same count: three assigned plans give "Flightplans to be
                // updated: 3".
                if (OnlineFlightplans.Where(n => (n.Assigned)).Count() == 0)
                {
                    AIMW.buttonUpdateFlightplans.Width = 0;
                    AIMW.buttonUpdateFlightplans.Margin = new Thickness(0);
                }
                else
                {
                    AIMW.buttonUpdateFlightplans.Width = double.NaN;
                    AIMW.buttonUpdateFlightplans.Margin = new Thickness(5);
                    AIMW.buttonUpdateFlightplans.ToolTip = "Flightplans to be updated: " + OnlineFlightplans.Where(n => (n.Assigned)).Count();
                }

                // The unassigned list is queried once here and again for the tooltip, so the
                // number shown comes from the second call.
                if (findUnassignedOnlineFlightplans().Count() == 0)
                {
                    AIMW.buttonInstallFlightplans.Width = 0;
                    AIMW.buttonInstallFlightplans.Margin = new Thickness(0);
                }
                else
                {
                    AIMW.buttonInstallFlightplans.Width = double.NaN;
                    AIMW.buttonInstallFlightplans.Margin = new Thickness(5);
                    AIMW.buttonInstallFlightplans.ToolTip = "Flightplans to be installed: " +
                                                            findUnassignedOnlineFlightplans().Count();
                }

                // The fix button appears only above a threshold: a result of 10 keeps it
                // collapsed, while 11 shows it.
                if (OCI_AllRepaintsInstalled() <= 10)
                {
                    AIMW.buttonFixMissingFltsims.Width = 0;
                    AIMW.buttonFixMissingFltsims.Margin = new Thickness(0);
                }
                else
                {
                    AIMW.buttonFixMissingFltsims.Width = double.NaN;
                    AIMW.buttonFixMissingFltsims.Margin = new Thickness(5);
                }
            }
            else
            {
                AIMW.buttonUpdateModels.Width = 0;
                AIMW.buttonUpdateModels.Margin = new Thickness(0);

                AIMW.buttonUpdateFlightplans.Width = 0;
                AIMW.buttonUpdateFlightplans.Margin = new Thickness(0);

                AIMW.buttonFixMissingFltsims.Width = 0;
                AIMW.buttonFixMissingFltsims.Margin = new Thickness(0);

                AIMW.buttonInstallFlightplans.Width = 0;
                AIMW.buttonInstallFlightplans.Margin = new Thickness(0);
            }
        }

        #endregion

        #region Detect MSFS2020 Path

        /// <summary>
        /// Displays the version selector of sim. Either at the AIManager startup splash screen or the AIManager MSFS2020 installation selector
        /// </summary>
        private void displayFSVersionSelector()
        {
            // Every detected installation is logged with its type, location and package location
            // before any choice is made.
            AIManagerLogger.logStackTrace("Detect Versions");

            var versions = InstalledFSVersions.Get();

            AIManagerLogger.logStackTrace("Found " + versions.Count.ToString() + " installations");
            foreach (var installation in versions)
            {
                AIManagerLogger.logStackTrace("\t" + installation.FSType.ToString() + " : " + installation.Location + installation.PackageLocation);
            }
            // Only a count of exactly one skips the selector, so zero installations also reach the
            // else branch with an empty list.
            if (versions.Count == 1)
            {
                Settings.Default.FlightSimulator_Version = versions[0].FSType.ToString();
                Settings.Default.FlightSimulator_Path = versions[0].Location;

                Settings.Default.Save();

                // The package path is stored only for MSFS2020, in a second Save after version and
                // path are already persisted.
                if (versions[0].FSType == Utilities.FlightSimulator.FSType.MSFS2020)
                {
                    Settings.Default.FlightSimulator_MSFS_PackagePath = versions[0].PackageLocation;
                    Settings.Default.Save();
                }

                PreStartUpScreen.Close();
            }
            else
            {
                PreStartUpScreen.EnableVersionSelection(versions);

                // Polls every 50 ms with no timeout, so the method returns only after the splash
                // screen reports VersionSelected as true.
                while (!PreStartUpScreen.VersionSelected)
                {
                    // After each sleep an empty delegate is queued at Background priority, and
                    // Invoke returns only after higher-priority queued work has run, so the window
                    // can handle input while this loop waits.
                    Thread.Sleep(50);

                    // Force Wait on the UI Thread (Main Thread)
                    System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(delegate { }));
                }
            }
        }

        #endregion
    }
}
