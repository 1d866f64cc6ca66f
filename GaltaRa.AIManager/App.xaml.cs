using GaltaRa.AIManager.Classes.Util;
using GaltaRa.AIManager.Controller;
using GaltaRa.AIManager.View;
using System;
using System.Windows;

namespace GaltaRa.AIManager
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		/// <summary>
		/// Starts the logger, the main window and its controller, which runs the start of AIM, then shows the main window.
		/// </summary>
		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
			// AIM reads and writes its files (log, Resources, updates) relative to its own folder.
			Environment.CurrentDirectory = AppContext.BaseDirectory;
			AIManagerLogger.initialize();

			AIManagerWindow window = new AIManagerWindow();
			MainWindow = window;
			AIManagerController controller = new AIManagerController(window);
			window.Initialize(controller);

			ShutdownMode = ShutdownMode.OnMainWindowClose;
			window.Show();
			window.IsEnabled = true;
		}
	}
}
