using GaltaRa.Common.FlightSimulator.Flightplans;
using GaltaRa.Databases.Combined;
using GaltaRa.Databases.Models;
using System.Linq;
using System.Windows;

namespace GaltaRa.AIManager.View.OCI
{
    /// <summary>
    /// Tells the user which payware model an aircraft needs, where it comes from and whether a
    /// freeware model of the same type exists.
    /// </summary>
    public partial class PaywareModelInformationWindow : Window
    {
        internal PaywareModelInformationWindow(Variation_Setup variation, ModelDBEntry model, CombinedDB combinedDB)
        {
            InitializeComponent();
            this.textBlockAircraft.Text = variation.Title;
            this.textBlockModel.Text = model.Identifyer + " - " + model.DeveloperName;
            this.itemsControlArchives.ItemsSource = model.Archives;
            this.itemsControlURLs.ItemsSource = model.URLS;

            ModelDBEntry freeware = combinedDB.ModelDB.Models.FirstOrDefault(n => n.Short_Identifyer == model.Short_Identifyer && n.Freeware);
            if (freeware != null)
            {
                this.textBlockFreeware.Text = "A freeware model of this type exists: " + freeware.Identifyer + " - " + freeware.DeveloperName;
            }
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
