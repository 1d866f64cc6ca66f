using GaltaRa.AIManager.Controller;
using GaltaRa.AIManager.View.Controlls;
using GaltaRa.Common.FlightSimulator.Flightplans;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace GaltaRa.AIManager.View.Pages.Install.Flightplan
{
    /// <summary>
    /// Manual installation: every aircraft gets a substitute choice and, when the plan brings a
    /// repaint for it, the repaint download and install. Install compiles the plan to a BGL the
    /// user places.
    /// </summary>
    public partial class InstallPage : Page
    {
        private Flightplan_Setup flightplan;
        private AIManagerController controller;
        private FlightplanInstallationWindow window;

        internal InstallPage(Flightplan_Setup flightplan, AIManagerController controller, FlightplanInstallationWindow window)
        {
            InitializeComponent();
            this.flightplan = flightplan;
            this.controller = controller;
            this.window = window;

            foreach (Variation_Setup variation in flightplan.Schedule.Variations)
            {
                this.stackPanelAircraft.Children.Add(new AircraftSubstituteControl(controller, variation, flightplan.FlightplanConfiguration) { Margin = new Thickness(0, 5, 0, 0) });
                if (variation.AircraftDataSet != null)
                {
                    this.stackPanelAircraft.Children.Add(new RepaintDownloadAndInstallControll(variation, controller));
                }
            }
        }

        private void buttonInstall_Click(object sender, RoutedEventArgs e)
        {
            // The same target dialog and compile call as merging flightplans.
            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.FileName = "Traffic_" + Path.GetFileNameWithoutExtension(this.flightplan.ZIPFilename) + ".bgl";
            if (sfd.ShowDialog() != System.Windows.Forms.DialogResult.OK) { return; }

            FileInfo target = new FileInfo(sfd.FileName);
            this.controller.compileFlightplan(this.flightplan, target.DirectoryName, target.Name, this.controller.FS_Selected);
            this.window.Close();
        }
    }
}
