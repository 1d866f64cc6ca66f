using GaltaRa.AIManager.Classes.OnlineFlightplans;
using System.Windows;
using System.Windows.Controls;

namespace GaltaRa.AIManager.View.Pages.Fligthtplans
{
    /// <summary>
    /// Lists the flightplans found online. Install downloads the ZIP and opens the installation
    /// window; Download only saves the ZIP where the user chooses.
    /// </summary>
    public partial class OnlineFlightplanPage : Page
    {
        private Controller.AIManagerController controller;

        internal OnlineFlightplanPage(Controller.AIManagerController controller)
        {
            this.InitializeComponent();
            this.controller = controller;
            this.dataGridOnlineFlightplans.ItemsSource = controller.OnlineFlightplans;
        }

        private void buttonInstall_Click(object sender, RoutedEventArgs e)
        {
            OnlineFlightplan selected = this.dataGridOnlineFlightplans.SelectedItem as OnlineFlightplan;
            if (selected == null) { return; }
            this.controller.installOnlineFlightplan(selected);
        }

        private void buttonDownload_Click(object sender, RoutedEventArgs e)
        {
            // selectDownloadPath ignores a null selection.
            this.controller.selectDownloadPath(this.dataGridOnlineFlightplans.SelectedItem as OnlineFlightplan);
        }
    }
}
