/*
 * Hosts the live timetable control and gives it the timetable that was passed to the constructor.
 */
using GaltaRa.AIManager.Classes.Timetable;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace GaltaRa.AIManager.View
{
    /// <summary>
    /// Interaktionslogik für LiveTimeTableViewer.xaml
    /// </summary>
    public partial class LiveTimeTableViewer : Window
    {
        internal LiveTimeTableViewer(LiveTimetable timetable)
        {
            InitializeComponent();
            // The control gets the same timetable object, and the window keeps no other state.
            controlLiveTimetable.Timetable = timetable;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
    }
}
