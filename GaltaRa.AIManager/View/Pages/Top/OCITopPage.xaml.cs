/*
 * Hosts the OCI area as two tabs, overview and quick installation. Each click swaps a newly built
 * child page into the frame and moves the selected style to the clicked button.
 */
using GaltaRa.AIManager.View.Pages.OCI;
using GaltaRa.AIManager.View.Pages.Settings;
using System.Windows;
using System.Windows.Controls;

namespace GaltaRa.AIManager.View.Pages.Top
{
    public partial class OCITopPage : System.Windows.Controls.Page
    {
        private Controller.AIManagerController controller;
        internal OCITopPage(Controller.AIManagerController controller)
        {
            this.InitializeComponent();
            // The overview is shown first. It receives the constructor argument directly, so it
            // does not depend on the field being set yet.
            this.page.Content = new OCIOverviewPage(controller);
            this.controller = controller;
        }

        private void buttonOverview_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.page.Content = new OCIOverviewPage(controller);
            // Resetting both styles before marking one keeps exactly one tab highlighted.
            resetBackgroundForMainMenu();
            this.buttonOverview.Style = this.FindResource("buttonTopNavigation_Selected") as Style;
        }

        private void buttonQuickInstall_Click(object sender, RoutedEventArgs e)
        {
            this.page.Content = new OCIQuickInstallationPage(controller);
            resetBackgroundForMainMenu();
            this.buttonQuickInstall.Style = this.FindResource("buttonTopNavigation_Selected") as Style;
        }
        
        private void resetBackgroundForMainMenu()
        {
            this.buttonOverview.Style = this.FindResource("buttonTopNavigation") as Style;
            this.buttonQuickInstall.Style = this.FindResource("buttonTopNavigation") as Style;
        }
    }
}
