/*
 * Code-behind for a WPF user control; its constructor only loads the XAML layout, with no logic of
 * its own.
 */
using System.Windows.Controls;

namespace GaltaRa.AIManager.View.Controlls
{
    /// <summary>
    /// Interaction logic for InstalledFlightplanOverview.xaml
    /// </summary>
    public partial class InstalledFlightplanOverview : UserControl
    {
        public InstalledFlightplanOverview()
        {
            InitializeComponent();
        }
    }
}
