/*
 * Drives the OCI settings page for MSFS 2020 and 2024. It binds the payware archive list to a
 * grid, and it enables setup or removal of the add-on depending on whether the controller finds it
 * installed. It also manages a directory junction in the simulator's Community folder that points
 * at the package. Most buttons pass straight to controller methods, and the page keeps only the
 * controller reference and its control state. Three handlers build the same Community path, so a
 * change to that folder name must be made in all three.
 */
using GaltaRa.AIManager.View.OCI.InitialSetup;
using GaltaRa.Common.FlightSimulator.SimObjects.OCI;
using System.Windows;
using System.Windows.Controls;

namespace GaltaRa.AIManager.View.Pages.Settings
{
    public partial class AIGAIMOCISettingsPage : System.Windows.Controls.Page
    {
        private Controller.AIManagerController controller;
        internal AIGAIMOCISettingsPage(Controller.AIManagerController controller)
        {
            this.InitializeComponent();
            this.controller = controller;

            // With no payware file the grid stays unbound. An exception while reading the archive
            // list is caught and reported, so the page still opens.
            if (this.controller.PaywareSettingsFile != null)
            {
                try
                {
                    this.dataGridPayware.ItemsSource = this.controller.PaywareSettingsFile.PaywareArchives;
                }
                catch
                {
                    MessageBox.Show("AIM was unable to load any Payware information. If this is your first start of AIM this is ok, if not then please report to the Forum");
                }
            }
            //only show if used with MSFS2020 or MSFS2024
            if (this.controller.FS_Selected != Utilities.FlightSimulator.FSType.MSFS2020 && this.controller.FS_Selected != Utilities.FlightSimulator.FSType.MSFS2024)
            {
                // Disabling the page disables every control inside it, so nothing on it can be
                // used with other simulators. The visibility block below still runs for them.
                this.IsEnabled = false;
            }
            else if (this.controller.AIGAIMAddonPresent())
            {
                // With the add-on found, setup is blocked and removal is offered. When it is
                // absent, the buttons keep their markup defaults.
                this.buttonSetupAIGAIMAddon.IsEnabled = false;
                this.buttonRemoveAIGAIMAddon.IsEnabled = true;
                this.labelPath.Text = this.controller.AIGAIM_AddonPath;
            }
            // Hidden keeps each control's layout space, so the panel does not shift. MSFS2024
            // drops the ATC file option. Every other simulator, including those that disabled the
            // page above, hides the four MSFS2024-only controls.
            if (this.controller.FS_Selected == Utilities.FlightSimulator.FSType.MSFS2024)
            {
                this.checkBoxATCFile.Visibility = Visibility.Hidden;
            }
            else
            {
                this.checkBoxReducedTextureMSFS.Visibility = Visibility.Hidden;
                this.buttonCreateJunctionLink.Visibility = Visibility.Hidden;
                this.checkBoxDisableServides.Visibility = Visibility.Hidden;
                this.checkBoxOnlyLoadOCI.Visibility = Visibility.Hidden;
            }
        }

        private void buttonSetupAIGAIMAddon_Click(object sender, RoutedEventArgs e)
        {
            OCIInitialSetupWindow ocilaunch = new OCIInitialSetupWindow(this.controller);
            // ShowDialog blocks until the setup window closes, so the presence check below sees
            // the outcome of that setup. If the add-on is still absent, the buttons stay as they
            // were.
            ocilaunch.ShowDialog();
            if (this.controller.AIGAIMAddonPresent())
            {
                this.buttonSetupAIGAIMAddon.IsEnabled = false;
                this.labelPath.Text = this.controller.AIGAIM_AddonPath;
                this.buttonRemoveAIGAIMAddon.IsEnabled = true;
                return;
            }
        }

        /// <summary>
        /// MSFS loads the OCI package while the Community folder links to it. Activate links the
        /// current package; Deactivate removes only that link, never a real folder.
        /// </summary>
        private void buttonActivateAIGAIMAddon_Click(object sender, RoutedEventArgs e)
        {
            // Same Community path as the deactivate and junction-link handlers; all three must
            // match.
            string junctionPath = System.IO.Path.Combine(Properties.Settings.Default.FlightSimulator_MSFS_PackagePath, "Community", "lanvora-aitraffic-oci-beta");
            string path = this.controller.AIGAIM_AddonPath;
            // Refuses when the controller knows no add-on path, or when anything already sits at
            // the link location, since an existing junction also counts as a directory. It also
            // refuses when either path holds a double quote or percent sign, which would end the
            // quoted argument or trigger variable expansion in the cmd command line.
            if (path == null || System.IO.Directory.Exists(junctionPath) || (junctionPath + path).IndexOfAny(new char[] { '"', '%' }) >= 0)
            {
                MessageBox.Show("The OCI package is already active or can not be linked. Use 'Create junction link' to select it.");
                return;
            }
            // mklink is a cmd built-in. WaitForExit holds the UI until cmd ends, so any link it
            // made exists before the restart prompt appears.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("cmd.exe", " /C mklink /J \"" + junctionPath + "\" \"" + path + "\"") { CreateNoWindow = true, UseShellExecute = false }).WaitForExit();
            MessageBox.Show("Restart AIM now.");
        }

        private void buttonDeactivateAIGAIMAddon_Click(object sender, RoutedEventArgs e)
        {
            System.IO.DirectoryInfo junction = new System.IO.DirectoryInfo(System.IO.Path.Combine(Properties.Settings.Default.FlightSimulator_MSFS_PackagePath, "Community", "lanvora-aitraffic-oci-beta"));
            // A plain folder lacks the ReparsePoint attribute, so it takes this branch and is left
            // untouched.
            if (!junction.Exists || !junction.Attributes.HasFlag(System.IO.FileAttributes.ReparsePoint))
            {
                MessageBox.Show("The OCI package is not linked into the Community folder.");
                return;
            }
            // Deleting a junction removes the link only; the package it points to stays.
            junction.Delete();
            MessageBox.Show("Restart AIM now.");
        }

        /// <summary>
        /// The clean, verify, move, texture-check and recompile handlers pass straight to the
        /// controller and change nothing on this page.
        /// </summary>
        private void buttonCleanTempData_Click(object sender, RoutedEventArgs e)
        {
            this.controller.OCI_CleanProgramDataFolders();
        }

        private void buttonVerifySetup_Click(object sender, RoutedEventArgs e)
        {
            this.controller.OCI_VerifyInstalledData();
        }

        private void buttonRemoveAIGAIMAddon_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the setup handler, this resets the buttons and path label without calling
            // AIGAIMAddonPresent again after the controller call.
            this.controller.OCI_RemoveAddon();
            this.labelPath.Text = "";
            this.buttonSetupAIGAIMAddon.IsEnabled = true;
            this.buttonRemoveAIGAIMAddon.IsEnabled = false;
        }

        /// <summary>
        /// Activate or deactivate optional payware by format
        /// </summary>
        private void ButtonSavePaywareSettings_Click(object sender, RoutedEventArgs e)
        {
            // Archives are written before the check. Selecting any payware clears the
            // freeware-only flag, which is never set back to true here and persists only on a
            // later Settings.Default.Save(). With no payware file there is nothing to save.
            if (this.controller.PaywareSettingsFile == null) { return; }
            this.controller.PaywareSettingsFile.Save();
            bool at_least_one_used = false;

            // Stops at the first archive with Use set. For Use values false, true, false, the loop
            // breaks on the second archive and the flag is cleared. If no archive is used, the
            // flag keeps its value.
            foreach (PaywareArchive archive in controller.PaywareSettingsFile.PaywareArchives)
            {
                if (!at_least_one_used && archive.Use)
                {
                    at_least_one_used = true;
                    break;
                }
            }
            if (at_least_one_used)
            {
                Properties.Settings.Default.OCI_ONLYFREEWARE = false;
            }
        }

        private void buttonMoveDirectoryAIGAIMAddon_Click(object sender, RoutedEventArgs e)
        {
            this.controller.OCI_MoveAddonFolder();
        }

        private void buttonResetSimObjects_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("Do you want to reset your OCI SimObjects (only model data)?", "?", MessageBoxButton.YesNo);
            // Only No returns early; Yes, or any other result, falls through to the reset.
            if (result == MessageBoxResult.Yes) { }
            else if (result == MessageBoxResult.No) { return; }
            this.controller.OCI_ResetModelVersions();
        }

        private void buttonVerifyTextureFormat_Click(object sender, RoutedEventArgs e)
        {
            this.controller.OCI_VerifyTextureFormat();
        }

        private void buttonRecompileFlightplans_Click(object sender, RoutedEventArgs e)
        {
            this.controller.OCI_RecompileAllFlightplans();
        }

        private void buttonCreateJunctionLink_Click(object sender, RoutedEventArgs e)
        {
            string path = "";
            MessageBoxResult result = MessageBox.Show("Use this option only if your community directory no longer has a valid link to your outside OCI-Directory!\n\nIn the next window select your lanvora-aitraffic-oci-beta directory.", "", MessageBoxButton.OKCancel);
            // Only Cancel returns here; OK goes on to the folder picker.
            if (result == MessageBoxResult.OK)
            { }
            else if (result == MessageBoxResult.Cancel)
            { return; }

            // Uses the WinForms folder dialog. Abort or Cancel ends the handler, and any other
            // result takes SelectedPath as the link target.
            var fbd = new System.Windows.Forms.FolderBrowserDialog();
            fbd.Description = "Select AIGAIM OCI directory";
            var fbd_result = fbd.ShowDialog();

            if (fbd_result == System.Windows.Forms.DialogResult.Abort) { return; }
            else if (fbd_result == System.Windows.Forms.DialogResult.Cancel) { return; }
            path = fbd.SelectedPath;

            // Any exception while building the path or starting cmd is swallowed, so in that case
            // the user sees no message.
            try
            {
                string junctionPath = System.IO.Path.Combine(Properties.Settings.Default.FlightSimulator_MSFS_PackagePath, "Community", "lanvora-aitraffic-oci-beta");
                // Same rule as the activate handler: a double quote or percent sign in either path
                // would break the quoted cmd arguments.
                if (junctionPath.Contains("\"") || junctionPath.Contains("%") || path.Contains("\"") || path.Contains("%"))
                {
                    MessageBox.Show("The selected directory contains unsupported characters.");
                    return;
                }
                // mklink is a cmd built-in, hence cmd.exe /C. The junction is created at
                // Community\lanvora-aitraffic-oci-beta under the package path and points to the chosen
                // folder.
                System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo("cmd.exe", " /C mklink /J \"" + junctionPath + "\" \"" + path + "\"")
                { CreateNoWindow = true, UseShellExecute = false };
                System.Diagnostics.Process.Start(psi).WaitForExit();
                MessageBox.Show("Restart AIM now.");
            }
            catch { }
        }
    }
}
