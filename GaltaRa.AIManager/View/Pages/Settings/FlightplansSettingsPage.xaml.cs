/*
 * Sets up the flight plan settings page, hiding one panel on the FSX engine, and filters typing in
 * numeric text boxes so only values from 1 to 100 can be entered.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace GaltaRa.AIManager.View.Pages.Settings
{
    public partial class FlightplansSettingsPage : System.Windows.Controls.Page
    {
        internal FlightplansSettingsPage(Controller.AIManagerController controller)
        {
            this.InitializeComponent();
            if (controller.FSGameEngine == Utilities.FlightSimulator.FSGameEngine.FSX)
            {
                stackpanelALRAZO.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Appends the typed text to the box's current text and parses the result. With "10",
        /// typing "0" gives 100 and is allowed, and "5" gives 105 and is blocked. A first "0" gives
        /// 0 and is blocked. Handled set to true discards the keystroke.
        /// </summary>
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[0-9]");
            if (regex.IsMatch(e.Text))
            {
                int setting_value = int.Parse((sender as TextBox).Text + e.Text);
                if (setting_value > 0 && setting_value <= 100)
                {
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }
            }
            else
            {
                e.Handled = true;
            }
        }
    }
}
