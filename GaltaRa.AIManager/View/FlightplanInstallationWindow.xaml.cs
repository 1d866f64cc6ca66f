/*
 * Previews a flight plan and offers two install routes, enabled according to the selected
 * simulator. One-click install goes through the controller and closes the window. Manual install
 * keeps the window open and swaps its frame to an install page. Other simulators get only manual
 * install, MSFS2020 gets both, and P3Dv4 gets only one-click.
 */
using System.Windows;
using System.Windows.Controls;
using GaltaRa.AIManager.View.Pages.Install.Flightplan;
using GaltaRa.Utilities.FlightSimulator;

namespace GaltaRa.AIManager.View
{
    /// <summary>
    /// Interaktionslogik für FlightplanInstallationWindow.xaml
    /// </summary>
    public partial class FlightplanInstallationWindow : Window
    {
        GaltaRa.AIManager.Controller.AIManagerController controller;
        GaltaRa.Common.FlightSimulator.Flightplans.Flightplan_Setup flightplan;

        internal FlightplanInstallationWindow(GaltaRa.AIManager.Controller.AIManagerController controller, GaltaRa.Common.FlightSimulator.Flightplans.Flightplan_Setup flightplan)
        {
            InitializeComponent();
            this.controller = controller;
            this.flightplan = flightplan;

            // The frame starts on the preview and is replaced only by the manual install button.
            pageFrame.Content = new PreviewPage(flightplan, controller);

            // One-click install is offered only for MSFS2020 and P3Dv4.
            if(controller.FS_Selected != FSType.MSFS2020 && controller.FS_Selected != FSType.P3Dv4)
            {
                buttonInstallOCI.IsEnabled = false;
            }

            // On P3Dv4 only one-click install is available.
            if(controller.FS_Selected == FSType.P3Dv4)
            {
                buttonInstallManual.IsEnabled = false;
            }
        }

        private void buttonInstallOCI_Click(object sender, RoutedEventArgs e)
        {
            // The window closes as soon as oneclickInstall returns.
            controller.oneclickInstall(flightplan);
            this.Close();           
        }

        private void buttonInstallManual_Click(object sender, RoutedEventArgs e)
        {
            // The install page receives this window, so it runs inside the same frame.
            pageFrame.Content = new InstallPage(flightplan, controller, this);
        }
    }
}
