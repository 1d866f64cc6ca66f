/*
 * Shows the state of the OCI add-on as bordered status panels, with buttons that act on it. The
 * constructor builds the page and calls updataLayout. That method reads the controller (add-on
 * presence, SimObjects, flightplans, selected simulator), the saved user settings and the AVSIM
 * login status, and then shows or hides each panel. Most button handlers change state through the
 * controller, the settings or the login provider, then call updataLayout again so the panels
 * follow the change.
 */
using GaltaRa.AIManager.Classes.OnlineFlightplans;
using GaltaRa.AIManager.Controller;
using GaltaRa.AIManager.View.OCI.InitialSetup;
using GaltaRa.Common;
using GaltaRa.Common.FlightSimulator.SimObjects;
using GaltaRa.Common.Logins;
using GaltaRa.Utilities.FlightSimulator;
using Amazon.S3.Model;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace GaltaRa.AIManager.View.Pages.OCI
{
    /// <summary>
    /// Interaktionslogik für OCIOverviewPage.xaml
    /// </summary>
    public partial class OCIOverviewPage : Page
    {
        private AIManagerController controller = null;

        internal OCIOverviewPage(AIManagerController controller)
        {
            // InitializeComponent must run first because updataLayout sets properties on the named
            // XAML elements it creates, and the controller must be stored before updataLayout
            // reads it.
            InitializeComponent();
            this.controller = controller;

            updataLayout();
        }

        /// <summary>
        /// Recomputes every status panel from the controller and the saved settings. When the
        /// add-on is missing, only the package border that says so is shown.
        /// </summary>
        private void updataLayout()
        {
            // This is called before the add-on check, so it runs whether or not the add-on is
            // present.
            controller.DisplayOCIQuickActionButtons();
            //CHECK IF OCI ADDON EXISTS
            if (controller.AIGAIMAddonPresent())
            {
                this.borderPackageNotDetected.Visibility = Visibility.Hidden;
                this.borderPackageDetected.Visibility = Visibility.Visible;

                //check if all SimObjects are OCI
                if (controller.OCI_AllSimObjectContentUpToDate())
                {
                    this.borderSimObjectContentOK.Visibility = Visibility.Visible;
                    // The total counts only SimObjects that carry OCIInformation; with 120
                    // SimObjects of which 80 have it, the text shows 80.
                    this.textblockSimObjectsOKTotalOCISimObjects.Text = (controller.SimObjects.Where(n => n.OCIInformation != null).Count()).ToString();
                    this.borderSimObjectContentNotOK.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.borderSimObjectContentOK.Visibility = Visibility.Hidden;
                    this.borderSimObjectContentNotOK.Visibility = Visibility.Visible;
                }

                //Flightplans
                if (controller.OnlineFlightplans.Where(n => n.Assigned == true).Count() == 0)
                {
                    this.borderFlightplansOK.Visibility = Visibility.Visible;
                    this.textblockFlightplansOKTotalFlightplans.Text = controller.InstalledFlightplans.Where(n => n.IsOCI == true).Count().ToString();
                    this.borderFlightplansNotOK.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.borderFlightplansOK.Visibility = Visibility.Hidden;
                    this.borderFlightplansNotOK.Visibility = Visibility.Visible;
                }

                //Only OCI on MSFS
                {
                    // The warning applies only when MSFS2020 is selected and the load-only-OCI
                    // setting is off; with any other simulator it is hidden whatever the setting.
                    if ((controller.FS_Selected == FSType.MSFS2020) && (Properties.Settings.Default.AIM_MSFS_ONLYLOADOCI == false))
                    {
                        this.borderLoadOnlyOCIDisabled.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.borderLoadOnlyOCIDisabled.Visibility = Visibility.Hidden;
                        // Hidden still reserves layout space in WPF, so the height is set to zero
                        // to let the panels below close up; the optional banners that follow do
                        // the same.
                        this.borderLoadOnlyOCIDisabled.Height = 0;
                    }
                }



                //MSFS Services
                {
                    // Same rule as above: the banner shows only with MSFS2020 selected and
                    // services not yet disabled. buttonDisableMSFSServices_Click sets this setting
                    // to true, which hides the banner on the next refresh.
                    if ((controller.FS_Selected == FSType.MSFS2020) && (Properties.Settings.Default.OCI_MSFS_DISABLESERVICES == false))
                    {
                        this.borderServicesEnabled.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.borderServicesEnabled.Visibility = Visibility.Hidden;
                        this.borderServicesEnabled.Height = 0;
                    }
                }

                //FreewareOnly
                if (Properties.Settings.Default.OCI_ONLYFREEWARE == true)
                {
                    this.borderFreewareOnlyEnabled.Visibility = Visibility.Visible;
                }
                else
                {
                    this.borderFreewareOnlyEnabled.Visibility = Visibility.Hidden;
                    this.borderFreewareOnlyEnabled.Height = 0;
                }


                //MANUAL DOWNLOADS
                if (Properties.Settings.Default.OCI_MANUALDOWNLOADS_ALLOW == false)
                {
                    this.borderSkipDownloadsEnabled.Visibility = Visibility.Visible;
                }
                else
                {
                    this.borderSkipDownloadsEnabled.Visibility = Visibility.Hidden;
                    this.borderSkipDownloadsEnabled.Height = 0;
                }

                // Only the NotLoggedIn status shows the login banner; any other LoginStatus value
                // hides it.
                if (Provider.LoginStatusAVSIM() == LoginStatus.NotLoggedIn)
                {
                    this.borderAVSIMNoLogIn.Visibility = Visibility.Visible;
                }
                else
                {
                    this.borderAVSIMNoLogIn.Visibility = Visibility.Hidden;
                    this.borderAVSIMNoLogIn.Height = 0;
                }



                //CURRENTLY SELECTED PACKAGE
                this.gridCurrentPackagePath.Visibility = Visibility.Visible;
                this.textblockInstallDirectory.Text = controller.AIGAIM_AddonPath;
                this.borderRemoveAddon.Visibility = Visibility.Visible;
            }
            else
            {
                this.borderPackageNotDetected.Visibility = Visibility.Visible;
                this.borderPackageDetected.Visibility = Visibility.Hidden;
                // Without the add-on no status applies. The branch above sets each of these again.
                this.borderSimObjectContentOK.Visibility = this.borderSimObjectContentNotOK.Visibility = this.borderFlightplansOK.Visibility = this.borderFlightplansNotOK.Visibility = Visibility.Collapsed;
                this.borderServicesEnabled.Visibility = this.borderLoadOnlyOCIDisabled.Visibility = this.borderFreewareOnlyEnabled.Visibility = this.borderSkipDownloadsEnabled.Visibility = Visibility.Collapsed;
                this.borderAVSIMNoLogIn.Visibility = this.gridCurrentPackagePath.Visibility = this.borderRemoveAddon.Visibility = Visibility.Collapsed;
            }
        }

        private void buttonInstallOCI_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the setup window closes, so the refresh below sees whatever
            // the setup changed.
            new OCIInitialSetupWindow(controller).ShowDialog();
            updataLayout();
        }

        private void buttonRemoveOCI_Click(object sender, RoutedEventArgs e)
        {
            controller.OCI_RemoveAddon();
            updataLayout();
        }

        private void buttonMoveOCI_Click(object sender, RoutedEventArgs e)
        {
            controller.OCI_MoveAddonFolder();
        }

        private void buttonVerifySetup_Click(object sender, RoutedEventArgs e)
        {
            // The controller call finishes before the refresh, so the content and flightplan
            // panels reflect its result; the two update handlers below follow the same order.
            controller.OCI_VerifyInstalledData();
            updataLayout();
        }

        private void buttonUpdateFlightplans_Click(object sender, RoutedEventArgs e)
        {
            controller.OCI_UpdateAllFlightplans();
            updataLayout();
        }

        private void buttonUpdateModels_Click(object sender, RoutedEventArgs e)
        {
            this.controller.OCI_UpdateSimObjectContent();
            updataLayout();
        }

        private void buttonDisableMSFSServices_Click(object sender, RoutedEventArgs e)
        {
            // The setting is saved before the controller call, so it is already stored if that
            // call throws. The refresh then hides the services banner because the setting is now
            // true.
            Properties.Settings.Default.OCI_MSFS_DISABLESERVICES = true;
            Properties.Settings.Default.Save();
            controller.OCI_MSFS_DisableServices();
            updataLayout();
        }

        private void buttonDisableFreewareOnly_Click(object sender, RoutedEventArgs e)
        {
            // Settings.Save writes the user setting so the change survives a restart; the refresh
            // reads the same setting and hides the freeware banner.
            Properties.Settings.Default.OCI_ONLYFREEWARE = false;
            Properties.Settings.Default.Save();
            updataLayout();
        }

        private void buttonAllowManualDownload_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.OCI_MANUALDOWNLOADS_ALLOW = true;
            Properties.Settings.Default.Save();
            updataLayout();
        }

        private void buttonLoginAVSIM_Click(object sender, RoutedEventArgs e)
        {
            // The login attempt runs before the refresh, so the banner is re-evaluated against the
            // login status after the attempt.
            Provider.LogInCookieAVSIM();
            updataLayout();
        }

        private void buttonEnbaleLoadOCIOnly_Click(object sender, RoutedEventArgs e)
        {
            // Turning this setting on hides the MSFS load-only-OCI warning on the refresh.
            Properties.Settings.Default.AIM_MSFS_ONLYLOADOCI = true;
            Properties.Settings.Default.Save();
            updataLayout();
        }
    }
}
