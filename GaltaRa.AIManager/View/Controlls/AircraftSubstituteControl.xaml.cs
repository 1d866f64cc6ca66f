/*
 * Lets the user pick a substitute Fltsim model for one Variation_Setup aircraft. The constructor
 * fills the combo box with candidates from the controller. If the aircraft has a data set, its
 * seeks are tried first; otherwise a title pattern is built from the flight plan configuration's
 * airline. The search button replaces the candidates with those matching a pattern the user types.
 * Picking an entry writes it back to the aircraft and marks it Edited.
 */
namespace GaltaRa.AIManager.View.Controlls
{
    using GaltaRa.AIManager.Controller;
    using GaltaRa.Common.FlightSimulator.Flightplans;
    using GaltaRa.Common.FlightSimulator.SimObjects;
    using GaltaRa.Common.Flightplans.Configuration;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for AircraftSubstituteControl.xaml
    /// </summary>
    public partial class AircraftSubstituteControl : UserControl
    {
        private AIManagerController controller;
        private Variation_Setup aircraft;
        private FlightplanConfiguration flightplanConfiguration;

        /// <summary>
        /// The aircraft must not be null, since its Title is read right away; the configuration may
        /// be null.
        /// </summary>
        internal AircraftSubstituteControl(AIManagerController ctr, Variation_Setup ac, FlightplanConfiguration flightplanConfiguration)
        {
            this.controller = ctr;
            this.aircraft = ac;
            this.flightplanConfiguration = flightplanConfiguration;

            this.InitializeComponent();

            this.textBlockTitle.Text = this.aircraft.Title;

            if (this.aircraft.AircraftDataSet != null)
            {
                // The seeks of the aircraft's own set are the first choice for finding candidates.
                List<Fltsim> fittingFltsims = this.controller.findSubstitute(this.aircraft, this.aircraft.AircraftDataSet.AircraftSet.Seeks);
                if (fittingFltsims.Count > 0)
                {
                    this.updateComboBox(fittingFltsims);
                }
                else
                {
                    // When the seeks find nothing, fall back to models whose atc_airline contains
                    // the configured ATC airline (any atc_airline with no configuration).
                    this.updateComboBox(this.controller.findSubsitutesByPatters(this.aircraft, "atc_airline=*" + this.flightplanConfiguration?.ATC_Airline + "*"));
                }
            }
            else
            {
                if (this.flightplanConfiguration != null)
                {
                    // Example: an Airline of ABC gives the pattern title=*ABC*.
                    this.updateComboBox(this.controller.findSubsitutesByPatters(this.aircraft, "title=*" + this.flightplanConfiguration.Airline + "*"));
                }
                else
                {
                    // With no configuration the pattern is title=*, with no airline to narrow it.
                    this.updateComboBox(this.controller.findSubsitutesByPatters(this.aircraft, "title=*"));
                }

            }
        }

        /// <summary>
        /// Clears the list before adding, so each call replaces the candidates rather than
        /// appending to them.
        /// </summary>
        private void updateComboBox(List<Fltsim> fltsims)
        {
            this.comboBoxSubsitutes.Items.Clear();
            foreach (Fltsim fltsim in fltsims)
            {
                this.comboBoxSubsitutes.Items.Add(fltsim);
            }
        }

        private void comboBoxSubsitutes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An empty selection yields null here through the as-cast.
            this.aircraft.Fltsim = this.comboBoxSubsitutes.SelectedItem as Fltsim;
            // Any change of selection marks the aircraft as edited.
            this.aircraft.Status = GaltaRa.Common.Flightplans.Configuration.Enum.Status.Edited;

        }

        private void buttonSearch_Click(object sender, RoutedEventArgs e)
        {
            // The text is passed as typed, so it should follow the key=*value* form the
            // constructor builds.
            this.updateComboBox(this.controller.findSubsitutesByPatters(this.aircraft, this.textBoxSearchPattern.Text));
        }
    }
}
