using System.Windows;
using System.Windows.Controls;
using GaltaRa.Common.Logins;

namespace GaltaRa.AIManager.View.Pages.Settings
{
    /// <summary>
    /// Interaction logic for CookieSettingPage.xaml
    /// </summary>
    public partial class CookieSettingPage : System.Windows.Controls.Page
    {
        public CookieSettingPage()
        {
            this.InitializeComponent();
            this.updateView();
        }

        /// <summary>
        /// Update status in view
        /// </summary>
        private void updateView()
        {
            // Any status other than LOGED_IN shows as logged out. The status is read at
            // construction and after each login or logout, so the text follows the provider.
            if (Provider.LoginStatusAVSIM() == LoginStatus.LOGED_IN)
            {
                this.textBlockStatusAVSIM.Text = "LOGGED IN";
            }
            else
            {
                this.textBlockStatusAVSIM.Text = "LOGGED OUT";
            }
        }

        /// <summary>
        /// On click log in to forum.avsim.net
        /// </summary>
        private void ButtonLoginAVSIM_Click(object sender, RoutedEventArgs e)
        {
            Provider.LogInCookieAVSIM();
            this.updateView();
        }

        /// <summary>
        /// On click log out from forum.avsim.net
        /// </summary>
        private void ButtonLogoutAVSIMForum_Click(object sender, RoutedEventArgs e)
        {
            // Logout selects the provider by name.
            Provider.Logout("AVSIM");
            this.updateView();
        }
    }
}
