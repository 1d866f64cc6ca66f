/*
 * Runs a single OCI flight plan install as a small wizard inside pageFrame, with an overview page,
 * an optional configuration page and an installation page, and tracks the current step in the
 * state field. The first constructor opens on the overview, and the user can go to the
 * configuration page and back before installing. The second opens a preset FlightplanOCI straight
 * on the installation page with every button disabled. Both constructors show an Unsupported page,
 * with all buttons off, when the flight plan has no OCI configuration.
 */
using GaltaRa.AIManager.Classes.OCI.Flightplans.Installation;
using GaltaRa.AIManager.Controller;
using GaltaRa.AIManager.View.OCI.Pages;
using GaltaRa.Common.FlightSimulator.Flightplans;
using System;
using System.Windows;

namespace GaltaRa.AIManager.View
{
    /// <summary>
    /// Interaction logic for OCIWindow.xaml
    /// </summary>
    public partial class OCIWindow : Window
    {

        /// <summary>
        /// Starts at the enum's default value and is only changed by the Configuration, Back and
        /// Install handlers; Back does nothing unless this is CONFIGURATION.
        /// </summary>
        private PageState state;
        private Flightplan_Setup flightplan;
        /// <summary>
        /// Only the normal-installation constructor sets this; the preset constructor leaves it
        /// null but also disables Install, so buttonInstall_Click never uses it on that path.
        /// </summary>
        private string filename;
        private AIManagerController ctr;

        /// <summary>
        /// Normal Installation
        /// </summary>
        /// <param name="flightplan">Flightplan to install</param>
        internal OCIWindow(Flightplan_Setup flightplan, string filename, AIManagerController ctr)
        {
            InitializeComponent();
            this.DataContext = flightplan;
            this.flightplan = flightplan;
            this.filename = filename;
            this.ctr = ctr;

            // The null check comes first so that a flight plan without a configuration shows
            // Unsupported instead of throwing.
            if (flightplan.FlightplanConfiguration != null && flightplan.FlightplanConfiguration.ConfigType == Common.Flightplans.Configuration.Enum.FlightplanConfigurationFileType.OCI)
            {
                this.pageFrame.Content = new OCI.Pages.Overview(flightplan);
                this.buttonBack.IsEnabled = false;
                // A null or malformed logo URL throws from the Uri or BitmapImage constructor, and
                // the exception is ignored, leaving the logo empty.
                try
                {
                    imageAirlineLogo.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(flightplan.FlightplanConfiguration.URL_Airline_Logo));
                }
                catch { }
            }
            else
            {
                this.pageFrame.Content = new Unsupported();
                this.buttonBack.IsEnabled = false;
                this.buttonConfiguration.IsEnabled = false;
                this.buttonInstall.IsEnabled = false;
            }

        }

        /// <summary>
        /// Preset Installation
        /// </summary>
        /// <param name="flightplan">Flightplan to install</param>
        internal OCIWindow(FlightplanOCI flightplan, AIManagerController ctr)
        {
            InitializeComponent();
            this.DataContext = flightplan.Flightplan;
            this.flightplan = flightplan.Flightplan;
            this.ctr = ctr;

            if (flightplan.Flightplan.FlightplanConfiguration != null && flightplan.Flightplan.FlightplanConfiguration.ConfigType == Common.Flightplans.Configuration.Enum.FlightplanConfigurationFileType.OCI)
            {
                this.pageFrame.Content = new OCI.Pages.Installation(flightplan);
                this.buttonBack.IsEnabled = false;
                this.buttonConfiguration.IsEnabled = false;
                this.buttonInstall.IsEnabled = false;

                try
                {
                    imageAirlineLogo.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(flightplan.Flightplan.FlightplanConfiguration.URL_Airline_Logo));
                }
                catch { }
            }
            else
            {
                this.pageFrame.Content = new Unsupported();
                this.buttonBack.IsEnabled = false;
                this.buttonConfiguration.IsEnabled = false;
                this.buttonInstall.IsEnabled = false;
            }

        }

        private void buttonBack_Click(object sender, RoutedEventArgs e)
        {
            if (state == PageState.CONFIGURATION)
            {
                this.pageFrame.Content = new OCI.Pages.Overview(this.flightplan);
                state = PageState.OVERVIEW;
                // The top row gets zero height on the overview and installation pages and 75 on
                // the configuration page; the page is centred when the row is hidden and
                // top-aligned when it is shown.
                grid.RowDefinitions[0].Height = new GridLength(0);
                this.buttonBack.IsEnabled = false;
                pageFrame.VerticalAlignment = VerticalAlignment.Center;
            }
        }

        private void buttonConfiguration_Click(object sender, RoutedEventArgs e)
        {
            this.buttonBack.IsEnabled = true;
            state = PageState.CONFIGURATION;
            // The 75-unit row opens here and is closed again by Back and Install.
            grid.RowDefinitions[0].Height = new GridLength(75);
            this.pageFrame.Content = new OCI.Pages.Configuration(this.flightplan);
            this.pageFrame.VerticalAlignment = VerticalAlignment.Top;
        }

        private void buttonInstall_Click(object sender, RoutedEventArgs e)
        {
            // The wrapper is built from the same Flightplan_Setup object that the Overview and
            // Configuration pages were given.
            FlightplanOCI flightplanOCI = new FlightplanOCI(this.flightplan);
            this.pageFrame.Content = new OCI.Pages.Installation(flightplanOCI);
            this.buttonBack.IsEnabled = false;
            this.buttonConfiguration.IsEnabled = false;
            this.buttonInstall.IsEnabled = false;
            state = PageState.INSTALLATION;
            grid.RowDefinitions[0].Height = new GridLength(0);
            this.pageFrame.VerticalAlignment = VerticalAlignment.Center;

            // Close runs only after OCI_InstallProcess returns; the meaning of the two false flags
            // is defined by the controller.
            this.ctr.OCI_InstallProcess(flightplanOCI, filename, false, false);
            this.Close();
        }
    }
}
