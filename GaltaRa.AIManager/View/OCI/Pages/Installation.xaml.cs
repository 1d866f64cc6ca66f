using GaltaRa.AIManager.Classes.OCI.Flightplans.Installation;
using System.Windows.Controls;

namespace GaltaRa.AIManager.View.OCI.Pages
{
    /// <summary>
    /// Shows the running installation step and its text. Both are bound to the flightplan's
    /// change notifications, so the page follows the controller while it installs.
    /// </summary>
    public partial class Installation : Page
    {
        internal Installation(FlightplanOCI flightplan)
        {
            InitializeComponent();
            this.DataContext = flightplan;
        }
    }
}
