using GaltaRa.AIManager.Controller;
using GaltaRa.Common.FlightSimulator.Flightplans;
using System.Windows.Controls;

namespace GaltaRa.AIManager.View.Pages.Install.Flightplan
{
    /// <summary>
    /// Shows the unpacked ZIP flightplan: its logos and each aircraft with its repaint and status.
    /// </summary>
    public partial class PreviewPage : Page
    {
        internal PreviewPage(Flightplan_Setup flightplan, AIManagerController controller)
        {
            InitializeComponent();
            // A page in a Frame does not inherit the window's DataContext.
            this.DataContext = flightplan;
        }
    }
}
