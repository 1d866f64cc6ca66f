using GaltaRa.AIManager.Controller;
using GaltaRa.Utilities.FlightSimulator;
using System.IO;
using System.Windows;

namespace GaltaRa.AIManager.View.OCI.InitialSetup
{
    /// <summary>
    /// Sets up the OCI addon: the user picks a directory and the addon folder is created in it for
    /// the selected simulator.
    /// </summary>
    public partial class OCIInitialSetupWindow : Window
    {
        private AIManagerController controller;

        internal OCIInitialSetupWindow(AIManagerController controller)
        {
            InitializeComponent();
            this.controller = controller;
        }

        private void buttonSelectPath_Click(object sender, RoutedEventArgs e)
        {
            var fbd = new System.Windows.Forms.FolderBrowserDialog();
            fbd.Description = "Select AIGAIM OCI directory";
            if (fbd.ShowDialog() != System.Windows.Forms.DialogResult.OK) { return; }

            // The addon folder gets the same name as when it is moved: the package name for MSFS,
            // "AIGAIM - OCI" for the other simulators.
            if (this.controller.FSGameEngine == FSGameEngine.MSFS)
            {
                this.textBoxPath.Text = Path.Combine(fbd.SelectedPath, "lanvora-aitraffic-oci-beta");
            }
            else
            {
                this.textBoxPath.Text = Path.Combine(fbd.SelectedPath, "AIGAIM - OCI");
            }
            this.buttonSetup.IsEnabled = true;
        }

        private void buttonSetup_Click(object sender, RoutedEventArgs e)
        {
            if (this.controller.FSGameEngine == FSGameEngine.MSFS)
            {
                this.controller.setupAddonForMSFS(this.textBoxPath.Text);
            }
            else
            {
                this.controller.setupAddonForP3D(this.textBoxPath.Text);
            }
            this.Close();
        }
    }
}
