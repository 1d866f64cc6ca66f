/*
 * Code-behind that only loads the control's XAML markup in its constructor and adds no logic or
 * state of its own.
 */
using GaltaRa.AIManager.Controller;
using GaltaRa.Common.Flightplans.Database;
using System.Windows.Controls;

namespace GaltaRa.AIManager.View.Controlls
{
	/// <summary>
	/// Interaction logic for InstalledFPDBControll.xaml
	/// </summary>
	public partial class InstalledFPDBControll : UserControl
	{

		public InstalledFPDBControll()
		{
			InitializeComponent();
		}
	}
}
