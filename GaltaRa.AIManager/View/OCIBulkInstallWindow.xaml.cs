/*
 * Lets the user pause, resume and cancel a bulk install that the controller runs, by setting its
 * OCIBulk_Stop and OCIBulk_Cancel flags; the window starts no work itself. The enabled buttons
 * track the state: Pause and Continue are never enabled together, and Stop turns off all three
 * because nothing here clears a cancel.
 */
using GaltaRa.AIManager.Controller;
using GaltaRa.AIManager.View.OCI.Pages;
using System.Windows;

namespace GaltaRa.AIManager.View
{
    /// <summary>
    /// Interaction logic for OCIBulkInstallWindow.xaml
    /// </summary>
    public partial class OCIBulkInstallWindow : Window
    {
        private AIManagerController controller;
        /// <summary>
        /// Initiate Installation (through constructor)
        /// </summary>
        /// <param name="controller">AIManager controller</param>
        internal OCIBulkInstallWindow(AIManagerController controller)
        {
            InitializeComponent();
            this.controller = controller;
        }

        private void buttonPause_Click(object sender, RoutedEventArgs e)
        {
            // Only a flag is set here, so the install stops whenever the controller next reads it.
            controller.OCIBulk_Stop = true;
            buttonContinue.IsEnabled = true;
            buttonPause.IsEnabled = false;
        }

        private void buttonStop_Click(object sender, RoutedEventArgs e)
        {
            // Cancel leaves OCIBulk_Stop as it is, so a paused run stays paused as well as being
            // cancelled.
            controller.OCIBulk_Cancel = true;
            buttonContinue.IsEnabled = false;
            buttonPause.IsEnabled = false;
            buttonStop.IsEnabled = false;
        }

        private void buttonContinue_Click(object sender, RoutedEventArgs e)
        {
            controller.OCIBulk_Stop = false;
            buttonContinue.IsEnabled = false;
            buttonPause.IsEnabled = true;
        }
    }
}
