using GaltaRa.Common.FlightSimulator.Flightplans;
using System.Windows.Controls;

namespace GaltaRa.AIManager.View.OCI.Pages
{
    /// <summary>
    /// Shows the airline of an OCI flightplan and each of its aircraft with the status the
    /// one-click preparation gave it.
    /// </summary>
    public partial class Overview : Page
    {
        public Overview(Flightplan_Setup flightplan)
        {
            InitializeComponent();
            this.DataContext = flightplan;
        }
    }
}
