/*
 * Lists the objects that the controller's checkRadioSections returns and lets the user select some
 * or all of them, then asks the controller to insert a default radio section into each selected
 * SimObject.
 */
using GaltaRa.AIManager.Controller;
using GaltaRa.Common.FlightSimulator.SimObjects;
using System.Windows;
using System.Windows.Controls;

namespace GaltaRa.AIManager.View
{
    /// <summary>
    /// Interaction logic for MissingRadioSectionWindow.xaml
    /// </summary>
    public partial class MissingRadioSectionWindow : Window
    {
        AIManagerController ctr;

        internal MissingRadioSectionWindow(AIManagerController ctr)
        {
            this.ctr = ctr;
            InitializeComponent();

            // The list is filled once, when the window is built, and is not reloaded after
            // sections are inserted.
            listBoxObjects.ItemsSource = ctr.checkRadioSections();
        }

        private void buttonSelectAll_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                listBoxObjects.SelectAll();
            }
            catch
            { }
        }

        private void buttonInsertSection_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in listBoxObjects.SelectedItems)
            {
                SimObject obj = item as SimObject;
                // There is one controller call per selected item, in selection order.
                ctr.insertDefaultRadioSection(obj);
            }

        }
    }
}
