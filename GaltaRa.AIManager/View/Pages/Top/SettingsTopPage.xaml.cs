/*
 * Hosts the settings area as three tabs, each swapping a new settings page into the frame, with
 * all pages sharing one controller. The save button writes the application settings. Then, when
 * only freeware is allowed, it switches off every payware archive and writes the payware file.
 * This pairs with the OCI page, where saving payware selections can clear the freeware-only flag
 * in memory for this save to persist.
 */
using System.Windows;
using System.Windows.Controls;

namespace GaltaRa.AIManager.View.Pages.Top
{
    public partial class SettingsTopPage : System.Windows.Controls.Page
    {
        private Controller.AIManagerController ctr;
        internal SettingsTopPage(Controller.AIManagerController ctr)
        {
            this.InitializeComponent();
            this.ctr = ctr;
            // Flight plan settings are the starting tab.
            this.page.Content = new Settings.FlightplansSettingsPage(ctr);
        }

        /// <summary>
        /// When only freeware is allowed, this turns off every payware archive and writes the
        /// payware file, if there is one. It always returns true.
        /// </summary>
        private bool validateSettings()
        {
            if (Properties.Settings.Default.OCI_ONLYFREEWARE && this.ctr.PaywareSettingsFile != null)
            {
                // Each archive is switched off in memory first, then a single Save writes them
                // all.
                foreach (Common.FlightSimulator.SimObjects.OCI.PaywareArchive archiveInfo in this.ctr.PaywareSettingsFile.PaywareArchives) { archiveInfo.Use = false; }
                this.ctr.PaywareSettingsFile.Save();
            }
            return true;
        }

        private void buttonFlightplans_Click(object sender, RoutedEventArgs e)
        {
            this.page.Content = new Settings.FlightplansSettingsPage(ctr);
            resetBackgroundForMainMenu();
            this.buttonFlightplans.Style = this.FindResource("buttonTopNavigation_Selected") as Style;
        }

        private void buttonCookies_Click(object sender, RoutedEventArgs e)
        {
            this.page.Content = new Settings.CookieSettingPage();
            resetBackgroundForMainMenu();
            this.buttonCookies.Style = this.FindResource("buttonTopNavigation_Selected") as Style;
        }

        private void buttonOCI_Click(object sender, RoutedEventArgs e)
        {
            this.page.Content = new Settings.AIGAIMOCISettingsPage(ctr);
            resetBackgroundForMainMenu();
            this.buttonAIGAIMOCIAddonSettings.Style = this.FindResource("buttonTopNavigation_Selected") as Style;
        }

        private void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            // The freeware-only value just saved decides whether validateSettings clears the
            // payware archives. It changes only the payware file, not these settings, so nothing
            // is left unsaved by this order.
            Properties.Settings.Default.Save();
            validateSettings();
        }

        private void resetBackgroundForMainMenu()
        {
            this.buttonAIGAIMOCIAddonSettings.Style = this.FindResource("buttonTopNavigation") as Style;
            this.buttonCookies.Style = this.FindResource("buttonTopNavigation") as Style;
            this.buttonFlightplans.Style = this.FindResource("buttonTopNavigation") as Style;
        }
    }
}
