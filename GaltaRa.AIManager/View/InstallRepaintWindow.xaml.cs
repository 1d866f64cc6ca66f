/*
 * Lets the user install a repaint. The user picks a sim object that has no OCI information and a
 * texture folder, and edits the fltsim entry through a bound control. Install hands the fltsim,
 * sim object and texture to the controller and, when an aircraft data set was passed in, marks it
 * INSTALLED. Selecting a sim object overwrites fltsim.Sim.
 */
using GaltaRa.Common.FlightSimulator.SimObjects;
using GaltaRa.AIManager.Controller;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace GaltaRa.AIManager.View
{
    /// <summary>
    /// Interaktionslogik für InstallRepaintWindow.xaml
    /// </summary>
    public partial class InstallRepaintWindow : Window
    {
        private Fltsim fltsim;
        private AIManagerController ctr;
        private Common.Flightplans.Configuration.AircraftDataSet ads;

        internal InstallRepaintWindow(Fltsim fltsim, List<SimObject> simObjects, List<string> textureFolders, AIManagerController ctr, Common.Flightplans.Configuration.AircraftDataSet ads)
        {
            this.ctr = ctr;
            this.fltsim = fltsim;
            InitializeComponent();

            // When the caller supplies no sim objects, the controller's full list is used instead;
            // OCI objects are filtered out in both cases.
            if(simObjects.Count > 0)
            {
                comboBoxSimObjects.ItemsSource = simObjects.Where(n => n.OCIInformation == null);
                // Selecting index 0 raises SelectionChanged, so fltsim.Sim is filled in from the
                // first object before the user changes anything.
                comboBoxSimObjects.SelectedIndex = 0;
            }
            else
            {
                comboBoxSimObjects.ItemsSource = ctr.SimObjects.Where(n => n.OCIInformation == null);
                comboBoxSimObjects.SelectedIndex = 0;
            }
            
            controlFltsimEntry.resetComboBoxTypes();
            controlFltsimEntry.DataContext = fltsim;
            comboBoxTexture.ItemsSource = textureFolders;
            comboBoxTexture.SelectedIndex = 0;
            
            if(ads != null)
            {
                this.ads = ads;
            }
        }

        private void buttonInstall_Click(object sender, RoutedEventArgs e)
        {
            // If either selection is empty, the click does nothing and the window stays open.
            if (comboBoxSimObjects.SelectedItem != null && comboBoxTexture.SelectedItem != null )
            {
                ctr.installFltsimWithTexture(fltsim, (SimObject)comboBoxSimObjects.SelectedItem, (string)comboBoxTexture.SelectedItem);
                if (ads != null)
                {
                    ads.Status = Common.Flightplans.Configuration.Enum.Status.INSTALLED;
                }
                this.Close();
            }
        }

        private void ComboBoxSimObjects_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Lowercasing before the replace also catches ".AIR": for example "Model.AIR" gives
            // the Sim value "model".
            this.fltsim.Sim = ((SimObject)comboBoxSimObjects.SelectedItem).AirFiles[0].ToLower().Replace(".air", "");
        }
    }
}
