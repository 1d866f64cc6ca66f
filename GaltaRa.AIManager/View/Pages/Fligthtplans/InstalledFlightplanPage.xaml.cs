using GaltaRa.AIManager.Classes.InstalledFlightplans;
using System.Windows;
using System.Windows.Controls;

namespace GaltaRa.AIManager.View.Pages.Fligthtplans
{
    /// <summary>
    /// Lists the installed flightplans. The grid shows the controller's live collection, so a
    /// deleted plan leaves the list at once.
    /// </summary>
    public partial class InstalledFlightplanPage : Page
    {
        private Controller.AIManagerController controller;

        internal InstalledFlightplanPage(Controller.AIManagerController controller)
        {
            this.InitializeComponent();
            this.controller = controller;
            this.dataGridInstalledFlightplans.ItemsSource = controller.InstalledFlightplans;
        }

        private void buttonDelete_Click(object sender, RoutedEventArgs e)
        {
            InstalledFlightplan selected = this.dataGridInstalledFlightplans.SelectedItem as InstalledFlightplan;
            if (selected == null) { return; }
            // The controller asks for confirmation itself.
            this.controller.deleteFlightplan(selected);
        }

        private void buttonRecompile_Click(object sender, RoutedEventArgs e)
        {
            InstalledFlightplan selected = this.dataGridInstalledFlightplans.SelectedItem as InstalledFlightplan;
            if (selected == null) { return; }
            this.controller.recompileFlightplan(selected);
        }
    }
}
