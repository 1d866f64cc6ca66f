/*
 * Enables one button per world region when the controller's preset database holds a preset whose
 * name contains that region's key, matched case-insensitively through ToLower. Each region click
 * gathers the flightplans of every preset whose name contains the same key into one list. It then
 * opens OCIPresetInstallPreviewWindow modally with a display title and the controller.
 */
using GaltaRa.AIManager.Classes.OCI.Flightplans;
using GaltaRa.AIManager.Controller;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace GaltaRa.AIManager.View.Pages.OCI
{
    /// <summary>
    /// Interaktionslogik für OCIQuickInstallationPage.xaml
    /// </summary>
    public partial class OCIQuickInstallationPage : Page
    {
        private AIManagerController controller = null;
        internal OCIQuickInstallationPage(AIManagerController controller)
        {
            InitializeComponent();
            this.controller = controller;

            // The code only enables buttons here. The continue after each match means a preset
            // enables at most one button, the first key in the order global, north america, south
            // america, europe, asia, africa. For example, a preset named "Global Europe Mix"
            // enables only the global button, yet the Europe click still includes its flightplans
            // because that handler tests only its own key.
            foreach (OCI_Preset preset in this.controller.OCIPresetDB.Presets)
            {
                // ToLower makes the test case-insensitive, so "GLOBAL" and "Global" both match.
                if (preset.Name.ToLower().Contains("global"))
                {
                    buttonPresetGlobal.IsEnabled = true;
                    continue;
                }

                // Matching the full two-word key keeps North and South America apart; "america"
                // alone would match both.
                if (preset.Name.ToLower().Contains("north america"))
                {
                    buttonPresetNA.IsEnabled = true;
                    continue;
                }

                if (preset.Name.ToLower().Contains("south america"))
                {
                    buttonPresetSA.IsEnabled = true;
                    continue;
                }

                if (preset.Name.ToLower().Contains("europe"))
                {
                    buttonPresetEU.IsEnabled = true;
                    continue;
                }

                if (preset.Name.ToLower().Contains("asia"))
                {
                    buttonPresetAsia.IsEnabled = true;
                    continue;
                }

                if (preset.Name.ToLower().Contains("africa"))
                {
                    buttonPresetAfrica.IsEnabled = true;
                    continue;
                }
            }
        }

        private void buttonPresetGlobal_Click(object sender, RoutedEventArgs e)
        {
            var flightplans = new List<Classes.OnlineFlightplans.OnlineFlightplan>();

            // ToList takes the matching presets first, and their flightplans are combined: presets
            // "Global A" with 3 plans and "Global B" with 5 give a list of 8. AddRange keeps
            // duplicates, so a flightplan listed in both presets appears twice.
            foreach (var preset in controller.OCIPresetDB.Presets.Where(n => n.Name.ToLower().Contains("global")).ToList())
            {
                flightplans.AddRange(preset.Flightplans);
            }

            // The first argument is the display title, separate from the lowercase match key;
            // ShowDialog blocks until the preview closes.
            var preview = new OCIPresetInstallPreviewWindow("Global", flightplans, this.controller);
            preview.ShowDialog();
        }

        private void buttonPresetNA_Click(object sender, RoutedEventArgs e)
        {
            var flightplans = new List<Classes.OnlineFlightplans.OnlineFlightplan>();

            // This gathers flightplans the same way as the global handler, with the key "north
            // america"; the remaining region handlers differ only in key and title.
            foreach (var preset in controller.OCIPresetDB.Presets.Where(n => n.Name.ToLower().Contains("north america")).ToList())
            {
                flightplans.AddRange(preset.Flightplans);
            }

            var preview = new OCIPresetInstallPreviewWindow("North America", flightplans, this.controller);
            preview.ShowDialog();
        }

        private void buttonPresetSA_Click(object sender, RoutedEventArgs e)
        {
            var flightplans = new List<Classes.OnlineFlightplans.OnlineFlightplan>();

            foreach (var preset in controller.OCIPresetDB.Presets.Where(n => n.Name.ToLower().Contains("south america")).ToList())
            {
                flightplans.AddRange(preset.Flightplans);
            }

            var preview = new OCIPresetInstallPreviewWindow("South America", flightplans, this.controller);
            preview.ShowDialog();
        }

        private void buttonPresetEU_Click(object sender, RoutedEventArgs e)
        {
            var flightplans = new List<Classes.OnlineFlightplans.OnlineFlightplan>();

            foreach (var preset in controller.OCIPresetDB.Presets.Where(n => n.Name.ToLower().Contains("europe")).ToList())
            {
                flightplans.AddRange(preset.Flightplans);
            }

            var preview = new OCIPresetInstallPreviewWindow("Europe", flightplans, this.controller);
            preview.ShowDialog();
        }

        private void buttonPresetAfrica_Click(object sender, RoutedEventArgs e)
        {
            var flightplans = new List<Classes.OnlineFlightplans.OnlineFlightplan>();

            foreach (var preset in controller.OCIPresetDB.Presets.Where(n => n.Name.ToLower().Contains("africa")).ToList())
            {
                flightplans.AddRange(preset.Flightplans);
            }

            var preview = new OCIPresetInstallPreviewWindow("Africa", flightplans, this.controller);
            preview.ShowDialog();
        }

        private void buttonPresetAsia_Click(object sender, RoutedEventArgs e)
        {
            var flightplans = new List<Classes.OnlineFlightplans.OnlineFlightplan>();

            foreach (var preset in controller.OCIPresetDB.Presets.Where(n => n.Name.ToLower().Contains("asia")).ToList())
            {
                flightplans.AddRange(preset.Flightplans);
            }

            var preview = new OCIPresetInstallPreviewWindow("Asia", flightplans, this.controller);
            preview.ShowDialog();
        }

        private void buttonPresetOC_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
