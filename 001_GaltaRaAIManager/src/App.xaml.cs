using GaltaRa.AIManager.Classes.Util;
using GaltaRa.AIManager.Controller;
using GaltaRa.AIManager.View;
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
