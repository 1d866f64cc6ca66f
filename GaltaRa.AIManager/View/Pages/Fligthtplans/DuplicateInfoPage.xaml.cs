using GaltaRa.AIManager.Classes.InstalledFlightplans;
using System.Windows;
using System.Windows.Controls;

namespace GaltaRa.AIManager.View.Pages.Fligthtplans
{
    /// <summary>
    /// Shows the installed flightplans that share an airline, so the surplus ones can be deleted.
    /// </summary>
    public partial class DuplicateInfoPage : Page
    {
        private Controller.AIManagerController controller;

        internal DuplicateInfoPage(Controller.AIManagerController controller)
        {
            this.InitializeComponent();
            this.controller = controller;
            this.dataGridDuplicates.ItemsSource = controller.getDuplicateInstalledFlightplans();
        }

        private void buttonDelete_Click(object sender, RoutedEventArgs e)
        {
            InstalledFlightplan selected = this.dataGridDuplicates.SelectedItem as InstalledFlightplan;
            if (selected == null) { return; }
            this.controller.deleteFlightplan(selected);
            // The list is built anew, so a plan whose airline has no duplicate left drops out.
            this.dataGridDuplicates.ItemsSource = this.controller.getDuplicateInstalledFlightplans();
        }
    }
}
