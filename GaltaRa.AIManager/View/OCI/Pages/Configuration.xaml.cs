using GaltaRa.Common.FlightSimulator.Flightplans;
using System.Windows.Controls;

namespace GaltaRa.AIManager.View.OCI.Pages
{
    /// <summary>
    /// Lists the aircraft data sets of the flightplan's OCI configuration: repaint, model and file.
    /// </summary>
    public partial class Configuration : Page
    {
        public Configuration(Flightplan_Setup flightplan)
        {
            InitializeComponent();
            this.DataContext = flightplan;
        }
    }
}
