/*
 * Shows one aircraft variation with buttons to download or install its repaint, and forwards both
 * actions to the controller for the currently selected simulator.
 */
using GaltaRa.AIManager.Controller;
using GaltaRa.Common.FlightSimulator.Flightplans;
using System.Windows;
using System.Windows.Controls;

namespace GaltaRa.AIManager.View.Controlls
{
    /// <summary>
    /// Interaction logic for RepaintDownloadAndInstallControll.xaml
    /// </summary>
    public partial class RepaintDownloadAndInstallControll : UserControl
    {
        public Variation_Setup Aircraft { get; private set; }

        private AIManagerController ctr;

        internal RepaintDownloadAndInstallControll(Variation_Setup aircraft, AIManagerController ctr)
        {
            InitializeComponent();

            this.Aircraft = aircraft;

            this.ctr = ctr;

            // The replacement label appears only when the variation has a data set marked as a
            // replacement. A null data set is tolerated here but makes either button throw.
            if (aircraft.AircraftDataSet != null && aircraft.AircraftDataSet.IsReplacement)
            {
                lableReplacement.Visibility = Visibility.Visible;
            }
        }

        private void buttonDownloadPaint_Click(object sender, RoutedEventArgs e)
        {
            // FS_Selected is read at click time, so the simulator selected when the button is
            // pressed is the one used.
            ctr.downloadRepaint(this.Aircraft.AircraftDataSet, ctr.FS_Selected, this.Aircraft.AircraftDataSet.AircraftSet.FlightplanConfiguration, true);
        }

        private void buttonInstallRepaint_Click(object sender, RoutedEventArgs e)
        {
            ctr.installRepaint(this.Aircraft.AircraftDataSet, ctr.FS_Selected, this.Aircraft);
        }
    }
}
