/*
 * Code-behind that only loads the control's XAML markup in its constructor and adds no logic or
 * state of its own.
 */
using System.Windows;
using System.Windows.Controls;


namespace GaltaRa.AIManager.View.Controlls
{
    /// <summary>
    /// Interaction logic for RegistrationsOverview.xaml
    /// </summary>
    public partial class RegistrationsOverview : UserControl
    {

        public RegistrationsOverview()
        {
            this.InitializeComponent();
        }
    }
}
