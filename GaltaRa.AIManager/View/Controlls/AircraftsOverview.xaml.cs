/*
 * Code-behind that only loads the control's XAML markup in its constructor and adds no logic or
 * state of its own.
 */
using System.Windows.Controls;

namespace GaltaRa.AIManager.View.Controlls
{
    /// <summary>
    /// Interaction logic for AircraftsOverview.xaml
    /// </summary>
    public partial class AircraftsOverview : UserControl
    {

        public AircraftsOverview()
        {
            this.InitializeComponent();
        }
    }
}
