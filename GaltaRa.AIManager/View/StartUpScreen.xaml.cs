/*
 * Shows a splash image chosen at random from the given list of image URIs; on any failure the
 * image stays empty.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace GaltaRa.AIManager.View
{
	/// <summary>
	/// Interaction logic for StartUpScreen.xaml
	/// </summary>
	public partial class StartUpScreen : Window
	{
	
		public StartUpScreen(List<string> screens)
		{
			InitializeComponent();
			randomize(screens);
		}

		private void randomize(List<string> screens)
		{
			try
			{
				Random r = new Random();
				// The upper bound is exclusive, so id runs from 1 to Count; for example, 3 screens
				// give 1, 2 or 3. An empty list yields 1, and the indexing then throws and is
				// caught.
				int id = r.Next(1, screens.Count + 1);

				this.image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(screens[id - 1]));
			}
			catch { }
		}
	}
}
