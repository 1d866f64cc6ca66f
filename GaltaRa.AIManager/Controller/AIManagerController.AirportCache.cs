/*
 * Rebuilds the scenery and airport caches for the selected simulator. It reads the previous cache
 * lists from XML files under the program-data folder, then walks every .bgl file in each
 * configured scenery directory. Files whose write time matches the cache reuse their cached
 * airports, while new or changed files are parsed on background workers. Results gather in
 * concurrent bags and are published to AirportBGLInfos and rewritten to disk only after every
 * worker has finished. The rest of the file holds small helpers: text exports, downloading an
 * online flightplan to a user-chosen path, and shutdown cleanup.
 */
using GaltaRa.AIManager.Classes.InstalledFlightplans;
using GaltaRa.AIManager.Classes.OnlineFlightplans;
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.AIManager.Properties;
using GaltaRa.Common.Aviation.Airports;
using GaltaRa.Common.FlightSimualator.SceneryBGL;
using GaltaRa.Common.FlightSimulator.Config;
using GaltaRa.Common.FlightSimulator.Sounds;
using GaltaRa.Utilities.FlightSimulator;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Windows;
using System.Xml;

namespace GaltaRa.AIManager.Controller {
	/// <summary>
	/// Class for managing LANVORA AI Manager - Model, Output and Input
	/// </summary>
	internal partial class AIManagerController {

		#region Airport caching

		/// <summary>
		/// Updates and caches the Scenery database directories and airport-cache
		/// </summary>
		private void updateLocalAirportCache() {
			#region Paths
			// The file names include FS_Selected, so each simulator keeps its own pair of cache
			// files under PROGRAMDATA.
			string sceneryCacheFileName = "GaltaRa\\Cache\\Scenery_" + FS_Selected.ToString() + ".bin";
			string airportsCacheFileName = "GaltaRa\\Cache\\Airports_" + FS_Selected.ToString() + ".bin";

			string sceneryCacheFile = Path.Combine(Environment.GetEnvironmentVariable("PROGRAMDATA"), sceneryCacheFileName);
			string airportsCacheFile = Path.Combine(Environment.GetEnvironmentVariable("PROGRAMDATA"), airportsCacheFileName);

			// Both folder levels are created here so that the cache files can be opened for
			// writing at the end of the method.
			if(!Directory.Exists(Path.Combine(Environment.GetEnvironmentVariable("PROGRAMDATA"), "GaltaRa")))
				Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("PROGRAMDATA"), "GaltaRa"));

			if (!Directory.Exists(Path.Combine(Environment.GetEnvironmentVariable("PROGRAMDATA"), "GaltaRa", "Cache")))
				Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("PROGRAMDATA"), "GaltaRa", "Cache"));
			#endregion
			#region Load Cached SceneryBGL
			// These are concurrent bags because background workers add airports to newAirportCache
			// from pool threads while this loop keeps running.
			ConcurrentBag<SceneryBGLInfo> newSceneryCache = new ConcurrentBag<SceneryBGLInfo>();
			ConcurrentBag<AirportBGLInfo> newAirportCache = new ConcurrentBag<AirportBGLInfo>();


			AIManagerLogger.logStackTrace("\tLoad Scenery cache");
			List<SceneryBGLInfo> cachedSBInfo = new List<SceneryBGLInfo>();
			if (File.Exists(sceneryCacheFile)) {
				AIManagerLogger.logStackTrace("\t" + sceneryCacheFile);
				using (var stream = File.Open(sceneryCacheFile, FileMode.Open)) {
					// If the file is missing or cannot be deserialized, the list stays empty and
					// every scenery file is treated as new below.
					try {
						XmlDictionaryReader reader = XmlDictionaryReader.CreateTextReader(stream, new XmlDictionaryReaderQuotas());
						DataContractSerializer ser = new DataContractSerializer(typeof(List<SceneryBGLInfo>));

						cachedSBInfo = (List<SceneryBGLInfo>)ser.ReadObject(reader, true);
					} catch (Exception e) {
						AIManagerLogger.logStackTrace(e.Message);
						AIManagerLogger.logStackTrace(e.StackTrace);
					}
				}
			}
			#endregion
			#region Load Cached AirportBGL
			
			AIManagerLogger.logStackTrace("\tLoad Airport cache");
			List<AirportBGLInfo> cachedApInfo = new List<AirportBGLInfo>();
			if (File.Exists(airportsCacheFile)) {
				AIManagerLogger.logStackTrace("\t" + airportsCacheFile);
				using (var stream = File.Open(airportsCacheFile, FileMode.Open)) {
					try {
						XmlDictionaryReader reader = XmlDictionaryReader.CreateTextReader(stream, new XmlDictionaryReaderQuotas());
						DataContractSerializer ser = new DataContractSerializer(typeof(List<AirportBGLInfo>));

						cachedApInfo = (List<AirportBGLInfo>)ser.ReadObject(reader, true);
					} catch (Exception e) {
						AIManagerLogger.logStackTrace(e.Message);
						AIManagerLogger.logStackTrace(e.StackTrace);
					}
				}
			}
			#endregion

			AIManagerLogger.logStackTrace("\tCheck scenery files");
			bool slowLoading = false;
			// An empty scenery list means a first run or a failed read. Only in that case is the
			// user asked about slow mode, which limits how many parse workers run at once.
			if(cachedSBInfo.Count == 0 && MessageBox.Show("This is the first time the scenery-cache is generated for your Sim. If you have a lot of scenery installed it is suggested to run in a slower collection-mode that will reduce the required memory (RAM).\n\nDo you want to run in slow-mode?", "?", MessageBoxButton.YesNo) == MessageBoxResult.Yes) {
				slowLoading = true;
			}
			List<BackgroundWorker> threadWatches = new List<BackgroundWorker>();

			
			foreach (string sceneryDir in SimConfig.SceneryDirectories) {
				if (slowLoading) {
					// Finished workers are pruned so that the busy count below only scans workers
					// still in the list.
					threadWatches.RemoveAll(n => !n.IsBusy);
				}
				if (Directory.Exists(sceneryDir)) {


					//search for bgl-files
					string[] files = Directory.GetFiles(sceneryDir, "*.bgl");
					for(int i = 0; i < files.Length; i++) {
						string sceneryFile = files[i];
						FileInfo fInfo = new FileInfo(sceneryFile);

						SceneryBGLInfo sbInfo = null;

						try {
							// Single throws when there is no match or when more than one entry has
							// this path. In either case sbInfo stays null and the file is
							// reparsed.
							sbInfo = cachedSBInfo.Where(n => n.Path == sceneryFile).Single();
						} catch {
							//File has not been cached
						}
						// Because && binds tighter than ||, this reads as "cached but changed, or
						// not cached". For example, a file cached at 10:00 but now written at
						// 10:05 is reparsed.
						if (sbInfo != null && fInfo.LastWriteTime != sbInfo.LastChanged || sbInfo == null) {
							AIManagerLogger.logStackTrace("\t\tNew file: " + sceneryFile);
							#region Update SBGL
							sbInfo = new SceneryBGLInfo() {
								FSType = FS_Selected,
								Path = sceneryFile,
								LastChanged = fInfo.LastWriteTime
							};

							
							BackgroundWorker t = new BackgroundWorker();
							// Blocks while more than ten listed workers are busy. The empty
							// delegate queued at Background priority gives the dispatcher a chance
							// to handle pending work between checks.
							while (slowLoading && threadWatches.Where(n => n.IsBusy).Count() > 10) {
								Thread.Sleep(50);
								Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(delegate { }));
							}
							threadWatches.Add(t);
							
							// sceneryFile is declared inside the loop, so each worker captures its
							// own path.
							t.DoWork += new DoWorkEventHandler(delegate (object s, DoWorkEventArgs args) {
								try {
									SceneryBGL sBGL = new SceneryBGL(sceneryFile, FS_Selected);
									foreach (AirportBGLInfo ap in sBGL.GetAirportsInFile()) {
										// For other simulators, an airport counts as an addon
										// unless its file path starts with the sim's scenery
										// folder. The comparison is a case-insensitive prefix
										// match; for example, a file under C:\FSX\Scenery\... with
										// the sim path C:\FSX is not an addon.
										if (FS_Selected != FSType.MSFS2020) {
											if (!sceneryFile.ToLower().StartsWith(Path.Combine(Settings.Default.FlightSimulator_Path, "scenery").ToLower())) {
												ap.IsAddon = true;
											}
										} else {
											// For MSFS2020, files under an fs-base path contribute
											// airports only if the path also contains \apx, and
											// those airports are not flagged. Airports from every
											// other path are addons.
											if(sceneryFile.ToLower().Contains(@"\fs-base")) {
												if (!sceneryFile.ToLower().Contains(@"\apx"))
													continue;
											} else {
												ap.IsAddon = true;
											}
										}
										newAirportCache.Add(ap);
									}
								} catch { }
							});
							t.RunWorkerAsync();
							#endregion
						} else {
							#region Update ABGL (Airport)
							// An unchanged file skips parsing, and its airports are copied from
							// the cached list by matching path.
							foreach (AirportBGLInfo ap in cachedApInfo.Where(n => n.Path == sceneryFile)) {
								newAirportCache.Add(ap);
							}
							#endregion
						}
						// The entry is stored whatever the parse outcome, with the file's current
						// write time. A file whose parse threw is therefore not retried until it
						// changes again.
						newSceneryCache.Add(sbInfo);
					}
				}
			}
			// All workers must finish before the bag is read; otherwise airports added late would
			// be missing from both the list and the cache file.
			while (threadWatches.Where(n => n.IsBusy).Count() > 0) {
				Thread.Sleep(50);
				Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(delegate { }));
			}

			this.AirportBGLInfos = newAirportCache.ToList();

			if (File.Exists(sceneryCacheFile)) {
				File.Delete(sceneryCacheFile);
			}
			// The plain DataContract XML written here is what the text reader at the top of the
			// method reads back on the next run.
			using (Stream f = File.Open(sceneryCacheFile, FileMode.Create)) {
				new DataContractSerializer(typeof(List<SceneryBGLInfo>)).WriteObject(f, newSceneryCache.ToList());
			}

			if (File.Exists(airportsCacheFile)) {
				File.Delete(airportsCacheFile);
			}
			File.Delete(airportsCacheFile);
			using (Stream f = File.Open(airportsCacheFile, FileMode.Create)) {
				new DataContractSerializer(typeof(List<AirportBGLInfo>)).WriteObject(f, newAirportCache.ToList());
			}
		}
		#endregion
		#region Misc

		/// <summary>
		/// The relative path puts the file in the current working directory. It holds one title per
		/// missing variation.
		/// </summary>
		internal void ExportMissingTXT() {
			if (File.Exists("MissingFltsim.txt")) {
				File.Delete("MissingFltsim.txt");
			}
			List<string> fltsim = new List<string>();
			foreach(Common.FlightSimulator.Flightplans.Variation_Installed v in this.MissingFltsim) {
				fltsim.Add(v.Title);
			}
			File.WriteAllLines("MissingFltsim.txt", fltsim);
		}

		#endregion

		#region OnlineFlightplan
		/// <summary>
		/// A single leading space is stripped from the file name, and the dialog starts in the
		/// folder remembered from the last download.
		/// </summary>
		internal void selectDownloadPath(OnlineFlightplan fp) {
			if (fp == null)
				return;

			var saveFileDialog = new Microsoft.Win32.SaveFileDialog();
			string fileName = fp.Filename;
			if(fileName.StartsWith(" ")) {
				fileName = fileName.Remove(0, 1);
			}
			saveFileDialog.FileName = Path.Combine(Settings.Default.LastDownloadpath, fileName);
			if(saveFileDialog.ShowDialog() == true) {
				//Download
				try {
					download(fp, saveFileDialog.FileName);
					// The folder is derived by removing "\name" from the chosen path, so
					// C:\Downloads\a.zip becomes C:\Downloads. download logs and swallows its own
					// errors, so the folder is saved even when the download fails.
					Settings.Default.LastDownloadpath = Path.GetFullPath(saveFileDialog.FileName.Replace("\\" + Path.GetFileName(saveFileDialog.FileName), ""));
					Settings.Default.Save();
				} catch {
					AIManagerLogger.log("Error while downloading file: " + fp.URL + " to location: " + saveFileDialog.FileName);
				}
			}
		}

		private void download(OnlineFlightplan fp, string location) {

			try {
				// DownloadFile runs synchronously, and downloadedTo is called only after it
				// returns without an exception.
				WebClient.DownloadFile(fp.URL, location);
				fp.downloadedTo(location);
			} catch (Exception e) {
				AIManagerLogger.log("Error while downloading file: " + fp.URL + " to location: " + location);
				AIManagerLogger.logStackTrace(e.Message);
				AIManagerLogger.logStackTrace(e.StackTrace);
			}
		}
		#endregion

		#region ExportFlightplans

		internal void ExportFlightplansAsTXT() {
			// The file is overwritten, not appended, and is written in the system default
			// encoding, with one line per installed flightplan giving its full path and airline.
			using (StreamWriter f = new StreamWriter("AIGAIM_Export_Flightplans.txt", false, Encoding.Default)) {
				f.WriteLine("LANVORA AI Manager - Export: Installed Flightplans");
				foreach (InstalledFlightplan iF in InstalledFlightplans) {
					f.WriteLine(iF.File.FullName + " - " + iF.Airline);
				}
			}
		}

		#endregion

		#region OnClosing
		internal void OnClosing() {
			OCI_cleanRepaintTempFolder();
			OCI_cleanModelTempFolder(true);

			// Deletion errors are ignored so that the process is still killed. Kill ends it at
			// once, without normal application shutdown.
			try {
				Directory.Delete(AIGAIM_FOLDER_TEMP_FLIGHTPLAN, true);
			} catch { }
			Process.GetCurrentProcess().Kill();
		}
		#endregion
		#region WebClient
		/// <summary>
		/// The flag is set whether the download completed, failed or was cancelled, because e is
		/// not inspected.
		/// </summary>
		private void AsyncDownloadCompleted(object sender, AsyncCompletedEventArgs e) {
			AsyncDownloadFinished = true;
		}
		#endregion
	}
}
