using GaltaRa.AIManager.Classes.InstalledFlightplans;
using System.Windows;
using System.Windows.Controls;

namespace GaltaRa.AIManager.View.Pages.Fligthtplans
{
    /// <summary>
    /// Shows the faulty fltsims, the airports no scenery provides and the registrations used more
    /// than once. A double registration can be removed from one of the flightplans that use it.
    /// </summary>
    public partial class ErrorInfoPage : Page
    {
        private Controller.AIManagerController controller;

        internal ErrorInfoPage(Controller.AIManagerController controller)
        {
            this.InitializeComponent();
            this.controller = controller;
            this.dataGridFaultyFltsims.ItemsSource = controller.findFautyFltsim();
            this.dataGridMissingAirports.ItemsSource = controller.findMissingAirports();
            this.dataGridDoubleRegistrations.ItemsSource = controller.checkDoubleRegistration();
        }

        private void dataGridDoubleRegistrations_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string registration = this.dataGridDoubleRegistrations.SelectedValue as string;
            this.dataGridRegistrationFlightplans.ItemsSource = registration == null ? null : this.controller.findFlightplanBasedOnRegistration(registration);
        }

        private void buttonRemoveRegistration_Click(object sender, RoutedEventArgs e)
        {
            string registration = this.dataGridDoubleRegistrations.SelectedValue as string;
            InstalledFlightplan selected = this.dataGridRegistrationFlightplans.SelectedItem as InstalledFlightplan;
            if (registration == null || selected == null) { return; }
            // The controller asks for confirmation and recompiles the plan.
            this.controller.removeRegistrationFromFlightplan(registration, selected);
            this.dataGridDoubleRegistrations.ItemsSource = this.controller.checkDoubleRegistration();
        }
    }
}
