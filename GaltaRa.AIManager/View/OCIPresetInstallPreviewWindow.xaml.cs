/*
 * Shows a titled preview of online flight plans in a data grid and, on confirmation, hands the
 * whole list to the controller's bulk install and closes.
 */
using GaltaRa.AIManager.Classes.OnlineFlightplans;
using GaltaRa.AIManager.Controller;
using GaltaRa.AIManager.Properties;
using System.Collections.Generic;
using System.Windows;

namespace GaltaRa.AIManager.View
{
    /// <summary>
    /// Interaction logic for OCIPresetInstallPreviewWindow.xaml
    /// </summary>
    public partial class OCIPresetInstallPreviewWindow : Window
    {
        public List<OnlineFlightplan> Flightplans { get; private set; }
        private AIManagerController controller;

        internal OCIPresetInstallPreviewWindow(string title, List<OnlineFlightplan> flightplans, AIManagerController controller)
        {
            this.Flightplans = flightplans;
            InitializeComponent();
            this.controller = controller;
            textblockTitle.Text = title;
            // The grid is bound to the same list object that Button_Click later passes to the
            // controller.
            datagridFlightplans.ItemsSource = Flightplans;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The second argument is the opposite of the setting: with OCI_MANUALDOWNLOADS_ALLOW
            // true the call passes false, and with it false the call passes true.
            if (Settings.Default.OCI_MANUALDOWNLOADS_ALLOW)
            {
                controller.OCI_BulkInstall(Flightplans, false);
            }
            else {
                controller.OCI_BulkInstall(Flightplans, true);
            }
            Close();
        }
    }
}
