/*
 * Code-behind for a WPF user control that only loads the layout defined in its XAML.
 */
using System.Windows.Controls;

namespace GaltaRa.AIManager.View.Controlls
{
    /// <summary>
    /// Interaction logic for FlightplanOverview.xaml
    /// </summary>
    public partial class FlightplanOverview : UserControl
    {
        public FlightplanOverview()
        {
            InitializeComponent();
        }
    }
}
