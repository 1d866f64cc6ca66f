/*
 * Asks the user which installed flight simulator to use before the main program starts. The
 * version grid stays hidden until EnableVersionSelection receives the installed versions, and that
 * method preselects the one that matches the saved setting. Confirming saves the type, path and,
 * for MSFS2020, the package path, then sets VersionSelected and closes, so the caller can tell a
 * real choice from the window just being closed.
 */
using GaltaRa.AIManager.Properties;
using GaltaRa.Common.FlightSimulator;
using GaltaRa.Utilities.FlightSimulator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace GaltaRa.AIManager.View
{
	/// <summary>
	/// Interaction logic for PreStartUpScreen.xaml
	/// </summary>
	public partial class PreStartUpScreen : Window
	{
		/// <summary>
		/// Stays false unless button_Click has saved a choice.
		/// </summary>
		internal bool VersionSelected;

		public PreStartUpScreen()
		{
			this.InitializeComponent();
			this.gridVersion.Visibility = Visibility.Hidden;
		}

		internal void EnableVersionSelection(List<InstalledFSVersion> installed)
		{
			this.comboBoxFSVersions.ItemsSource = installed;
			this.gridVersion.Visibility = Visibility.Visible;

			// Single throws when the saved type is not installed or is listed twice, and a null
			// setting throws on ToUpper; each of these falls back to the first entry. A saved
			// value that matches no case leaves nothing selected.
			try
			{
				// The stored name is FSType.ToString() (e.g. "P3Dv4"); the labels are upper case.
				switch (Settings.Default.FlightSimulator_Version.ToUpper())
				{
					case "FSX":
						this.comboBoxFSVersions.SelectedItem = installed.Where(n => n.FSType == FSType.FSX).Single();
						break;

					case "FSXSE":
						this.comboBoxFSVersions.SelectedItem = installed.Where(n => n.FSType == FSType.FSXSE).Single();
						break;

					case "P3DV1":
						this.comboBoxFSVersions.SelectedItem = installed.Where(n => n.FSType == FSType.P3Dv1).Single();
						break;
						

					case "P3DV2":
						this.comboBoxFSVersions.SelectedItem = installed.Where(n => n.FSType == FSType.P3Dv2).Single();
						break;

					case "P3DV3":
						this.comboBoxFSVersions.SelectedItem = installed.Where(n => n.FSType == FSType.P3Dv3).Single();
						break;

					case "P3DV4":
						this.comboBoxFSVersions.SelectedItem = installed.Where(n => n.FSType == FSType.P3Dv4).Single();
						break;

					case "P3DV5":
						this.comboBoxFSVersions.SelectedItem = installed.Where(n => n.FSType == FSType.P3Dv5).Single();
						break;

					case "P3DV6":
						this.comboBoxFSVersions.SelectedItem = installed.Where(n => n.FSType == FSType.P3Dv6).Single();
						break;

					case "MSFS2020":
						this.comboBoxFSVersions.SelectedItem = installed.Where(n => n.FSType == FSType.MSFS2020).Single();
						break;
				}
			}
			catch
			{
				this.comboBoxFSVersions.SelectedIndex = 0;
			}
		}

		private void button_Click(object sender, RoutedEventArgs e)
		{
			InstalledFSVersion selected = comboBoxFSVersions.SelectedItem as InstalledFSVersion;
			// Nothing chosen yet: the window stays open until a version is picked.
			if (selected == null) { return; }
			Settings.Default.FlightSimulator_Version = selected.FSType.ToString();
			Settings.Default.FlightSimulator_Path = selected.Location.ToString();
			if (selected.FSType == FSType.MSFS2020)
			{
				// For other simulator types, any package path saved earlier is left unchanged.
				Settings.Default.FlightSimulator_MSFS_PackagePath = selected.PackageLocation;
			}
			// The values are saved to disk before VersionSelected is set and the window closes.
			Settings.Default.Save();
			this.VersionSelected = true;
			this.Close();
		}
	}
}
