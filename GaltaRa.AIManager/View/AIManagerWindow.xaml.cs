/*
 * Main window code-behind that hands every user action to one AIManagerController. Initialize
 * stores the controller, builds the flightplan, OCI and settings pages around it, and fills the
 * timetable airport list and start time. Button and menu handlers then either call a controller
 * method directly or open a window built on the controller. Closing passes through to the
 * controller as well.
 */
using GaltaRa.AIManager.Classes.Timetable;
using GaltaRa.AIManager.Controller;
using GaltaRa.AIManager.View.OCI.InitialSetup;
using GaltaRa.AIManager.View.Pages.Top;
using GaltaRa.Common.FlightSimulator.Airports;
using System;
using System.Globalization;
using System.Windows;

namespace GaltaRa.AIManager.View
{
	/// <summary>
	/// Interaction logic for AIManagerWindow.xaml, the main window (AIMW) of the controller
	/// </summary>
	public partial class AIManagerWindow : Window
	{
		/// <summary>
		/// Stays null until Initialize runs; every click handler uses it without a check, so
		/// Initialize must run before the window takes input.
		/// </summary>
		private AIManagerController controller;

		public AIManagerWindow()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Builds the three top pages once the controller has loaded its data.
		/// </summary>
		internal void Initialize(AIManagerController controller)
		{
			this.controller = controller;
			this.frameFlightplans.Content = new FlightplansTopPage(controller);
			this.frameOCI.Content = new OCITopPage(controller);
			this.frameSettings.Content = new SettingsTopPage(controller);
			this.comboBoxTimetableAirport.ItemsSource = controller.Airports;
			// Uses the same invariant yyyy-MM-dd HH:mm pattern that menuItemLiveTimetable_Click
			// asks for, so the prefilled value always parses.
			this.textBoxTimetableTimeUTC.Text = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
		}

		private void buttonSetupOCI_Click(object sender, RoutedEventArgs e)
		{
			new OCIInitialSetupWindow(controller).ShowDialog();
		}

		private void buttonUpdateModels_Click(object sender, RoutedEventArgs e)
		{
			controller.OCI_UpdateSimObjectContent();
		}

		private void buttonUpdateFlightplans_Click(object sender, RoutedEventArgs e)
		{
			controller.OCI_UpdateAllFlightplans();
		}

		private void buttonInstallFlightplans_Click(object sender, RoutedEventArgs e)
		{
			// The unassigned online flightplans are looked up at click time and handed straight to
			// the bulk install.
			controller.OCI_BulkInstall(controller.findUnassignedOnlineFlightplans(), false);
		}

		private void buttonFixMissingFltsims_Click(object sender, RoutedEventArgs e)
		{
			controller.OCI_ReinstallMissingFltsims();
		}

		private void menuItemLiveTimetable_Click(object sender, RoutedEventArgs e)
		{
			Airport_FlightSimulator airport = comboBoxTimetableAirport.SelectedItem as Airport_FlightSimulator;
			DateTime timeUTC;
			// AssumeUniversal reads text without an offset as UTC, and AdjustToUniversal returns a
			// UTC DateTime. For example, "2024-05-01 14:30" becomes 14:30 UTC, while text with
			// "+02:00" becomes 12:30 UTC.
			if (airport == null || !DateTime.TryParse(textBoxTimetableTimeUTC.Text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out timeUTC))
			{
				MessageBox.Show("Choose an airport and a UTC time (yyyy-MM-dd HH:mm) first.");
				return;
			}
			LiveTimetable timetable = new LiveTimetable(controller, timeUTC);
			timetable.Airport = airport;
			// Show rather than ShowDialog, so the timetable viewer stays open next to the main
			// window.
			new LiveTimeTableViewer(timetable).Show();
		}

		private void menuItemMissingRadioSections_Click(object sender, RoutedEventArgs e)
		{
			new MissingRadioSectionWindow(controller).ShowDialog();
		}

		private void menuItemExportFlightplansAsTXT_Click(object sender, RoutedEventArgs e)
		{
			controller.ExportFlightplansAsTXT();
		}

		private void menuItemExportMissingTXT_Click(object sender, RoutedEventArgs e)
		{
			controller.ExportMissingTXT();
		}

		private void menuItemAbout_Click(object sender, RoutedEventArgs e)
		{
			new AboutWindow().ShowDialog();
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Uses the null-conditional call because the window can be closed before Initialize
			// has set the controller.
			controller?.OnClosing();
		}
	}
}
