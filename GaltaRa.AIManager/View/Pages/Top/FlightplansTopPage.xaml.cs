/*
 * Hosts the flight plan area as a row of tabs. Each navigation button puts a freshly built child
 * page into the frame, resets all tab styles, and then marks its own button selected. Every child
 * page receives the shared controller. A separate button installs a flight plan from a ZIP chosen
 * in a file dialog.
 */
using GaltaRa.AIManager.View.Pages.Fligthtplans;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace GaltaRa.AIManager.View.Pages.Top
{
    public partial class FlightplansTopPage : System.Windows.Controls.Page
    {
        private Controller.AIManagerController controller;
        internal FlightplansTopPage(Controller.AIManagerController controller)
        {
            this.InitializeComponent();
            this.controller = controller;
            // The installed flight plan list is the starting view.
            this.page.Content = new InstalledFlightplanPage(controller);
        }

        private void buttonInstalled_Click(object sender, RoutedEventArgs e)
        {
            // A new page is built on each click, so a child page's state is not kept between
            // visits.
            this.page.Content = new InstalledFlightplanPage(controller);
            // Styles are reset before the clicked button is marked; the reverse order would undo
            // the selection.
            resetBackgroundForMainMenu();
            this.buttonInstalled.Style = this.FindResource("buttonTopNavigation_Selected") as Style;
        }
        private void buttonOnline_Click(object sender, RoutedEventArgs e)
        {
            this.page.Content = new OnlineFlightplanPage(controller);
            resetBackgroundForMainMenu();
            this.buttonOnline.Style = this.FindResource("buttonTopNavigation_Selected") as Style;
        }

        private void buttonDuplicates_Click(object sender, RoutedEventArgs e)
        {
            this.page.Content = new DuplicateInfoPage(controller);
            resetBackgroundForMainMenu();
            this.buttonDuplicates.Style = this.FindResource("buttonTopNavigation_Selected") as Style;
        }

        private void buttonErrors_Click(object sender, RoutedEventArgs e)
        {
            this.page.Content = new ErrorInfoPage(controller);
            resetBackgroundForMainMenu();
            this.buttonErrors.Style = this.FindResource("buttonTopNavigation_Selected") as Style;
        }

        private void buttonInstallZIP_Click(object sender, RoutedEventArgs e)
        {
            // Uses the WinForms dialog from the System.Windows.Forms import. Any result but OK,
            // such as Cancel, leaves without installing. This handler changes neither the shown
            // page nor the tab styles.
            OpenFileDialog openFileDialog = new OpenFileDialog();
            var result = openFileDialog.ShowDialog();

            if (result != DialogResult.OK) { return; }

            this.controller.installZIPFlightplan(openFileDialog.FileName, "");
        }

        private void resetBackgroundForMainMenu()
        {
            // FindResource throws when a key cannot be found, so both style keys must exist in
            // reachable resources.
            this.buttonDuplicates.Style = this.FindResource("buttonTopNavigation") as Style;
            this.buttonErrors.Style = this.FindResource("buttonTopNavigation") as Style;
            this.buttonInstalled.Style = this.FindResource("buttonTopNavigation") as Style;
            this.buttonInstallLocalZIP.Style = this.FindResource("buttonTopNavigation") as Style;
            this.buttonOnline.Style = this.FindResource("buttonTopNavigation") as Style;
        }
    }
}
