/*
 * Shows a live timetable's departures or arrivals in a data grid, switched by two radio buttons.
 * Assigning Timetable binds it as DataContext and redraws. The radio handler redraws only when the
 * checked choice differs from the one shown. updateDisplay points the grid at the matching entry
 * list and sets the header and icons. It also rebuilds the airport column in code so it shows the
 * other end of each flight: the departure airport for arrivals, the arrival airport for
 * departures.
 */
namespace GaltaRa.AIManager.View.Controlls
{
	using GaltaRa.AIManager.Classes.Timetable;
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using System.Windows.Media;

	/// <summary>
	/// Interaction logic for LiveTimetable.xaml
	/// </summary>
	public partial class LiveTimetable : UserControl
	{
		/// <summary>
		/// updateDisplay shows any value other than ARRIVING as departures.
		/// </summary>
		private TimetableEntryType display;
		private GaltaRa.AIManager.Classes.Timetable.LiveTimetable timetable;

		internal GaltaRa.AIManager.Classes.Timetable.LiveTimetable Timetable
		{
			get { return timetable; }
			// Setting the timetable also makes it the DataContext for the markup's bindings and
			// shows the list chosen (departures at first).
			set { timetable = value; this.DataContext = value; this.updateDisplay(); }
		}

		public LiveTimetable()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Both radio buttons share this handler; IsChecked.Value throws if a button's IsChecked is
		/// null.
		/// </summary>
		private void RadioButton_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				// Comparing with display avoids redrawing when the chosen list is already shown.
				if (radioButtonDep.IsChecked.Value && display != TimetableEntryType.DEPARTING)
				{
					display = TimetableEntryType.DEPARTING;
					this.updateDisplay();
				}
				else if (radioButtonArr.IsChecked.Value && display != TimetableEntryType.ARRIVING)
				{
					display = TimetableEntryType.ARRIVING;
					this.updateDisplay();
				}
			}
			catch (Exception)
			{
				//To check, whether data grid is available - not initialized at the beginning
			}
		}

		private void updateDisplay()
		{

			try
			{
				if (display == TimetableEntryType.ARRIVING)
				{
					// The grid binds directly to the timetable's lists, so a null Timetable throws
					// here before anything changes, and the catch leaves the grid as it was.
					this.dataGridTimetable.ItemsSource = this.Timetable.TimetableEntriesArrival;
					this.textBlockHeader.Text = "ARRIVALS";
					this.iconArr.Visibility = Visibility.Visible;
					this.iconDep.Visibility = Visibility.Hidden;
				}
				else
				{
					this.dataGridTimetable.ItemsSource = this.Timetable.TimetableEntriesDeparture;
					this.textBlockHeader.Text = "DEPARTURES";
					this.iconArr.Visibility = Visibility.Hidden;
					this.iconDep.Visibility = Visibility.Visible;
				}

				// The cell template is rebuilt on each redraw because its binding path depends on
				// the direction.
				var airportTemplate = new DataTemplate();

				Binding airportBinding = new Binding();

				if (display == TimetableEntryType.ARRIVING)
				{
					airportBinding = new Binding("Flight.DepartureAirport.Name");
				}
				else
				{
					airportBinding = new Binding("Flight.ArrivalAirport.Name");
				}

				// The TextBlock is built in code: light gray, size 13, wrapped, vertically
				// centered, left-aligned, with a 25-unit right margin.
				var airportTextBlockFactory = new FrameworkElementFactory(typeof(TextBlock));
				airportTextBlockFactory.SetBinding(TextBlock.TextProperty, airportBinding);
				airportTextBlockFactory.SetValue(TextBlock.ForegroundProperty, Brushes.LightGray);
				airportTextBlockFactory.SetValue(TextBlock.FontSizeProperty, 13d);
				airportTextBlockFactory.SetValue(TextBlock.TextWrappingProperty, TextWrapping.Wrap);
				airportTextBlockFactory.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
				airportTextBlockFactory.SetValue(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Left);
				airportTextBlockFactory.SetValue(TextBlock.MarginProperty, new Thickness(1, 1, 25, 1));
				airportTemplate.VisualTree = airportTextBlockFactory;
				this.dataGridTemplateColumnAirport.CellTemplate = airportTemplate;

				if (display == TimetableEntryType.ARRIVING)
				{
					// From matches the binding to the departure airport used for arrivals.
					this.dataGridTemplateColumnAirport.Header = "From";
				}
				else
				{
					this.dataGridTemplateColumnAirport.Header = "To";
				}

				if (display == TimetableEntryType.ARRIVING)
				{
					this.dataGridTemplateColumnTime.Header = "Time";
				}
				else
				{
					this.dataGridTemplateColumnTime.Header = "Time";
				}
			}
			catch
			{
				//To check, whether data grid is available - not initialized at the beginning
			}
		}
	}
}
