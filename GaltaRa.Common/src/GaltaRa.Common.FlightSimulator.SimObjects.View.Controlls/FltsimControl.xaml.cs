using System.Collections.Generic;
using System.Windows.Controls;

namespace GaltaRa.Common.FlightSimulator.SimObjects.View.Controlls
{
    /// <summary>
    /// Edits the main keys of a fltsim entry. The DataContext is the Fltsim; every box writes
    /// straight into it.
    /// </summary>
    public partial class FltsimControl : UserControl
    {
        public FltsimControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Offers the parking types of the simulator again with nothing selected. Several types
        /// can still be typed comma separated, e.g. "GATE,RAMP".
        /// </summary>
        public void resetComboBoxTypes()
        {
            this.comboBoxTypes.ItemsSource = new List<string>() { "GATE", "RAMP", "CARGO", "MIL_CARGO", "MIL_COMBAT", "DOCK" };
            this.comboBoxTypes.SelectedIndex = -1;
        }
    }
}
