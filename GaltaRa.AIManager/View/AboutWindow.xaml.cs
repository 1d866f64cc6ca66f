/*
 * Shows the program's file version and the local database version, and opens clicked links outside
 * the window.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace GaltaRa.AIManager.View
{
    /// <summary>
    /// Interaktionslogik für AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();

            lableAIMVersion.Text = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
            lableDatabaseVersion.Text = Classes.Updater.AIMDatabaseUpdater.LocalVersion();
        }

        private void Hyperlink_Click(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute hands the URL to the system's registered handler instead of starting
            // it as a program; Handled stops navigation inside the window.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }
    }
}
