/*
 * Maintains the OCI addon's installed aircraft, flightplans and working folders. It adds voicepack
 * callsign entries from the online modification files and deletes aircraft.cfg fltsim entries that
 * no OCI flightplan uses. It also compares installed model versions with the model database,
 * starting updates and rewriting cfg and sound settings. Other routines empty the temp folders,
 * delete archives that no database model lists, and uninstall the addon. These routines share the
 * controller's InstalledFlightplans, Fltsims, SimObjects, combinedDB and temp-folder paths.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using GaltaRa.AIManager.Classes;
using GaltaRa.AIManager.Classes.InstalledFlightplans;
using GaltaRa.AIManager.Classes.OCI;
using GaltaRa.AIManager.Classes.OCI.Sounds;
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.AIManager.Properties;
using GaltaRa.AIManager.View;
using GaltaRa.Common.Aviation.Airports;
using GaltaRa.Common.FlightSimulator.Flightplans;
using GaltaRa.Common.FlightSimulator.Sounds.ATC;
using GaltaRa.Common.FlightSimulator.Sounds.ATC.EditVoicepack;
using GaltaRa.Common.FlightSimulator.Sounds.ATC.GVP;
using GaltaRa.Common.FlightSimulator.SimObjects;
using GaltaRa.Common.FlightSimulator.SimObjects.MSFS;
using GaltaRa.Common.Flightplans.Configuration;
using GaltaRa.Common.Flightplans.Configuration.Enum;
using GaltaRa.Common.MSFS2020.Packages;
using GaltaRa.Common.Prepar3D;
using GaltaRa.Common.Prepar3D.Addons;
using GaltaRa.Databases.Combined;
using GaltaRa.Databases.Models;
using GaltaRa.Databases.Transport;
using GaltaRa.Textures;
using GaltaRa.Utilities.FlightSimulator;

namespace GaltaRa.AIManager.Controller
{
	internal partial class AIManagerController
	{
		#region OCI

		/**
		 * VOICEPACK
		 */
		private void OCI_VerifyATCModelCallsign(string callsign)
		{
			// With no GVP file loaded there is nothing to add to, so the method returns silently.
			if (AIGAIM_GVPFile == null)
				return;

			if (AIGAIM_GVPFile.IsIdentifierIsAlreadyInstalled("AC_MODEL " + callsign))
				return;

			// The online lookup upper-cases the callsign, so "b738" is matched against the
			// identifier "AC_MODEL B738"; the method returns when no modification file contains
			// it.
			if (OnlineEVPModifications.Where(n => n.Modifications.Where(x => x.Identifier == "AC_MODEL " + callsign.ToUpper()).Count() > 0).Count() <= 0)
				return;

			// When several files or modifications match, only the first file and its first
			// matching modification are used, and the same GVP file object is passed for both file
			// arguments.
			EVPModificationFile mod = OnlineEVPModifications.Where(n => n.Modifications.Where(x => x.Identifier == "AC_MODEL " + callsign.ToUpper()).Count() > 0).First();
			Common.FlightSimulator.Sounds.ATC.GVP.GVPFile.AddEVPModification(AIGAIM_GVPFile, AIGAIM_GVPFile, mod.Modifications.Where(n => n.Identifier == "AC_MODEL " + callsign.ToUpper()).First());
			AIManagerLogger.logStackTrace($"Added Callsign: {callsign}");
		}

		internal void OCI_CleanProgramDataFolders()
		{
			// Only subdirectories of the repaint temp folder are removed here, while in the
			// flightplan temp folder only top-level files are deleted.
			if (Directory.Exists(AIGAIM_FOLDER_TEMP_REPAINTS))
				foreach (string d in Directory.GetDirectories(AIGAIM_FOLDER_TEMP_REPAINTS))
					Directory.Delete(d, true);

			if (Directory.Exists(AIGAIM_FOLDER_TEMP_FLIGHTPLAN))
				foreach (string f in Directory.GetFiles(AIGAIM_FOLDER_TEMP_FLIGHTPLAN))
					File.Delete(f);

			// Model temp subfolders are cleared with their archives kept, and the repaint folder
			// is then deleted and recreated empty.
			OCI_cleanModelTempFolder(true);
			OCI_cleanRepaintTempFolder();
		}
		
		/// <summary>
		/// Gathers the variation titles of every OCI flightplan and removes each "AIGAIM_" fltsim
		/// whose title is not among them. With no OCI flightplans it returns before removing
		/// anything, and any exception is swallowed, leaving removals already done in place.
		/// </summary>
		internal void OCI_RemoveUnusedEntries()
		{
			#region removing unused fltsim entries

			try
			{
				AIManagerLogger.logStackTrace("Remove unused OCI Fltsim-Entries");
				List<InstalledFlightplan> installedFlightplans = InstalledFlightplans.Where(n => n != null && n.IsOCI).ToList();
				List<string> usedFltsimEntries = new List<string>();

				if (installedFlightplans.Count == 0)
					return;

				foreach (var ifp in installedFlightplans)
					foreach (Variation_Installed vin in ifp.Flightplan.Schedule.Variations)
						usedFltsimEntries.Add(vin.Title);

				AIManagerLogger.logStackTrace($"Total used OCI Fltsim-Entries: {usedFltsimEntries.Count}");

				List<string> entriesToRemove = new List<string>();

				foreach (var fltsim in Fltsims.Where(n => n.Title.StartsWith("AIGAIM_")))
					if (!usedFltsimEntries.Contains(fltsim.Title))
						entriesToRemove.Add(fltsim.Title);

				AIManagerLogger.logStackTrace($"OCI Fltsim-Entries to remove: {entriesToRemove.Count}");

				foreach (var title in entriesToRemove)
					Fltsims.Where(n => n.Title.Equals(title)).Single().removeFromCFG(false);
			}
			catch
			{

			}
			#endregion
		}

		/// <summary>
		/// The first pass queues each entry whose model ID resolves to exactly one database model
		/// and whose simobject folder is the OCI prefix plus that model's folder name. An ID
		/// matching no model, or more than one, is treated as invalid and has its paint entries
		/// stripped. The second pass compares versions, and the method returns true when at least
		/// one update was started.
		/// </summary>
		private bool OCI_ForceModelUpdateCheckForSimObject(SimObject simObject)
		{
			List<string> modelsToUpdate = new List<string>();

			foreach (var section in simObject.OCIInformation.Entries)
			{
				try
				{
					var entry = combinedDB.ModelDB.Models.Where(n => n.Identifyer == section.ID).Single();

					if (simObject.Directory.Split('\\').Last() == Resources.AIGAIM_OCI_ADDON_SIMOBJECT_PREFIX + entry.SimObject_Foldername)
						modelsToUpdate.Add(section.ID);

				}
				catch
				{
					AIManagerLogger.logStackTrace($"OCI Invalid ID: {section.ID}");

					List<Fltsim> fltsims = new List<Fltsim>();
					// Matching fltsims are copied into a separate list first, so removing them
					// from the cfg does not change the sequence being enumerated.
					foreach (var fltsim in simObject.CFG.Entries.Where(n => n.Description == section.ID))
						fltsims.Add(fltsim);

					foreach (var fltsim in fltsims)
					{
						// More than one flightplan using the title makes SingleOrDefault throw,
						// and since this runs inside a catch block that exception leaves the
						// method.
						var ifltplan = InstalledFlightplans.Where(n => n.Flightplan.Schedule.Variations.Where(x => x.Title == fltsim.Title).Count() > 0).SingleOrDefault();
						simObject.CFG.remove(fltsim, false);
						if (ifltplan == null)
							continue;

						foreach (var vin in ifltplan.Flightplan.Schedule.Variations)
							if (vin.Title == fltsim.Title)
							{
								// For example "AIGAIM_Foo" becomes "Foo (NO PAINT)", and the
								// variation is marked as unable to compile before the plan is
								// recompiled.
								vin.Title = fltsim.Title.Replace("AIGAIM_", "") + " (NO PAINT)";
								vin.Status = Common.Flightplans.Configuration.Enum.Status.UNABLE_TO_COMPILE;
							}

						recompileFlightplan(ifltplan);
					}
				}
			}

			bool changed = false;

			foreach (var modelID in modelsToUpdate)
			{
				try
				{
					var entryDB = combinedDB.ModelDB.Models.Where(n => n.Identifyer == modelID).Single();

					// When exactly one model lists this ID among its old identifiers, that model
					// replaces the direct match as the update target.
					if (combinedDB.ModelDB.Models.Where(n => n.Old_Identifyer.Contains(modelID)).Count() == 1)
						entryDB = combinedDB.ModelDB.Models.Where(n => n.Old_Identifyer.Contains(modelID)).Single();

					if(entryDB != null)
					{
						// If the local entry cannot be read, the version stays "0.0", which will
						// differ from the online version and force an update.
						string localModelVersion = "0.0";
						
						try
						{
							localModelVersion = simObject.OCIInformation.Entries.Where(n => n.ID == modelID).Single().Version;
						}
						catch
						{

						}

						string onlineModelVersion = entryDB.Version;

						AIManagerLogger.logStackTrace($"{modelID} - local: {localModelVersion}");
						AIManagerLogger.logStackTrace($"{modelID} - online: {onlineModelVersion}");
						// This is a plain string comparison, so any difference triggers an update;
						// "1.0" and "1.00" count as different.
						if(localModelVersion != onlineModelVersion)
						{
							AIManagerLogger.logStackTrace($"\t->start update");
							OCI_UpdateModel(entryDB, false);
							changed = true;
                        }
					}
				}
				catch(Exception e)
				{
					AIManagerLogger.logStackTrace($"Unable to check update for: {modelID}");
					AIManagerLogger.logStackTrace(e.Message);
					AIManagerLogger.logStackTrace(e.StackTrace);
				}
			}
			return changed;
		}

		/// <summary>
		/// Applies the database's cfg edits, optional MSFS service disabling, wingspan, sound
		/// setup, heavy flags and description repairs, saving several times along the way. An
		/// exception is only logged, so saves made before it remain.
		/// </summary>
		private void OCI_UpdateCFG(SimObject simObject, ModelDBEntry modelDBEntry)
		{
			AIManagerLogger.logStackTrace($"Update aircraft.cfg {simObject.ToString()}");

			try
			{
				if (modelDBEntry.CFGEntries.Count > 0)
				{
					// Edits run in database order, and actions other than Set, DeleteKey and
					// DeleteSection are ignored.
					foreach (CfgDBEntry dbEntry in modelDBEntry.CFGEntries)
						if (dbEntry.Action == CfGDBEntryType.Set)        
							simObject.CFG.SetValue(dbEntry.Section, dbEntry.Key, dbEntry.Value);
						else if (dbEntry.Action == CfGDBEntryType.DeleteKey)
							simObject.CFG.RemoveKey(dbEntry.Section, dbEntry.Key);
						else if (dbEntry.Action == CfGDBEntryType.DeleteSection)
							simObject.CFG.RemoveSection(dbEntry.Section);

					simObject.CFG.backupAndSave();
				}

				simObject.CFG.backupAndSave();

				if(FS_Selected == FSType.MSFS2020 && Settings.Default.OCI_MSFS_DISABLESERVICES)
				{
					(simObject.CFG as AircraftCFG_MSFS).DisableServices();
					simObject.CFG.backupAndSave();
				}

				if(combinedDB.getEntryByIdentifyer(modelDBEntry.Identifyer).AviationDBEntry is AircraftDBEntry)
				{
					// Parking is floored and doubled, so 17.9 becomes 17 and gives a wingspan of
					// 34; the cfg is rewritten only when that differs.
					int wingspan = Convert.ToInt32(Math.Floor(combinedDB.getEntryByIdentifyer(modelDBEntry.Identifyer).AviationDBEntry.Parking)) * 2;

					if (simObject.CFG.Wingspace != wingspan)
						simObject.CFG.UpdateWingspan(wingspan);
				}

				if(!Directory.Exists(Path.Combine(simObject.Directory, "soundai")))
					Directory.CreateDirectory(Path.Combine(simObject.Directory, "soundai"));

				// Any existing soundai.cfg is deleted, leaving the sound setup to either the alias
				// file written below or OCI_InstallSoundAI.
				if(File.Exists(Path.Combine(simObject.Directory, "soundai", "soundai.cfg")))
					File.Delete(Path.Combine(simObject.Directory, "soundai", "soundai.cfg"));

				if (modelDBEntry.SoundAI.StartsWith("alias="))
				{
					using(StreamWriter sw = new StreamWriter(Path.Combine(simObject.Directory, "soundai", "soundai.cfg")))
					{
						sw.WriteLine("[fltsim]");
						// The text after "alias=" is joined to the simulator path, so
						// "alias=SimObjects\\X" becomes "alias=<sim path>\\SimObjects\\X".
						sw.WriteLine("alias=" + Path.Combine(Settings.Default.FlightSimulator_Path, modelDBEntry.SoundAI.Replace("alias=", "")));
					}
				}
				else
					OCI_InstallSoundAI(modelDBEntry, simObject);


				foreach (Fltsim fltsim in simObject.CFG.Entries)
				{
					if (fltsim.Heavy != modelDBEntry.IsHeavy)
					{
						fltsim.Heavy = modelDBEntry.IsHeavy;
						fltsim.CFG.SetValue(fltsim.SectionName, "atc_heavy", fltsim.Heavy);
					}

					// A description that is not an OCI entry ID is replaced by the ID of the
					// single entry whose model folder equals the fltsim's model. With zero or
					// several matches the empty catch leaves it unchanged.
					if(simObject.OCIInformation.Entries.Where(n => n.ID == fltsim.Description).Count() == 0)
					{
						AIManagerLogger.logStackTrace($"\tInvalid fltsim-description for: {fltsim.Title}");

						try
						{
							fltsim.Description = simObject.OCIInformation.Entries.Where(n => n.Modelfolder == fltsim.Model).Single().ID;
							fltsim.CFG.SetValue(fltsim.SectionName, "description", fltsim.Description);
							AIManagerLogger.logStackTrace($"\t\tChanged to: {fltsim.Description}");
						}
						catch
						{

						}
					}
				}

				simObject.CFG.backupAndSave();
			}
			catch (Exception e)
			{
				AIManagerLogger.logStackTrace("Unable to update CFGs");
				AIManagerLogger.logStackTrace(e.Message);
				AIManagerLogger.logStackTrace(e.StackTrace);
			}
		}

		internal void OCI_MSFS_DisableServices()
		{
			// Every simobject with OCI information gets its services disabled and is saved.
			foreach(var simObject in SimObjects.Where(n => n.OCIInformation != null))
			{
				(simObject.CFG as AircraftCFG_MSFS).DisableServices();
				simObject.CFG.backupAndSave();
			}
		}

		/// <summary>
		/// Only an explicit Yes proceeds, and the main window stays disabled during the removal.
		/// For non-MSFS simulators the addon is unregistered and its folder deleted, and the AIGAIM
		/// addon folder is then deleted in its own try, so a failure there is only logged.
		/// Afterwards the addon references, saved path and error flags are reset and data is
		/// reloaded.
		/// </summary>
		internal void OCI_RemoveAddon()
		{
			if (MessageBox.Show("Do you want to remove OCI?", "?", MessageBoxButton.YesNo) != MessageBoxResult.Yes) { }
			else
			{
				AIMW.IsEnabled = false;

				if (FS_Selected != FSType.MSFS2020)
					aigaim_addon.AddonFile.remove(aigaim_addon);

				try
				{
					if (FS_Selected != FSType.MSFS2020)
						Directory.Delete(aigaim_addon.Path, true);
					
					try
					{
						Directory.Delete(AIGAIM_AddonPath, true);
					}
					catch(Exception e)
					{
						AIManagerLogger.log($"Could not remove AIGAIM Addon Directory");
						AIManagerLogger.logStackTrace(e.Message);
						AIManagerLogger.logStackTrace(e.StackTrace);
					}

					try
					{
						MessageBoxResult keepTempData = MessageBox.Show("Do you want to keep the temp-data?", "", MessageBoxButton.YesNo);
						// Program data is deleted only on an explicit No to keeping temp data, and
						// errors here are ignored.
						if (keepTempData == MessageBoxResult.No)
							Directory.Delete(AIGAIM_FOLDER_PROGRAMDATA, true);
					}
					catch { }

					aigaim_addon = null;
					aigaim_package = null;
					
					Settings.Default.OCI_LastValidPath_P3D = "";
					Settings.Default.Save();

					ociAddonEntryMissing = false;
					ociAddonOtherError = false;
					ociAddonXMLMissing = false;

					loadData();
					AIMW.IsEnabled = true;
					MessageBox.Show("AIGAIM - OCI has been removed");
				}
				catch (Exception e)
				{
					AIManagerLogger.log($"Could not remove OCI");
					AIManagerLogger.logStackTrace(e.Message);
					AIManagerLogger.logStackTrace(e.StackTrace);
					AIMW.IsEnabled = true;
					MessageBox.Show("AIGAIM - OCI could not be removed");
				}
			}
		}

		private void OCI_cleanRepaintTempFolder()
		{
			if (Directory.Exists(AIGAIM_FOLDER_TEMP_REPAINTS))
				Directory.Delete(AIGAIM_FOLDER_TEMP_REPAINTS, true);

			// Recreating the folder leaves an empty repaint directory in place for later steps.
			Directory.CreateDirectory(AIGAIM_FOLDER_TEMP_REPAINTS);
		}

		/// <summary>
		/// Subfolders are always removed. With keepZip false, top-level files are deleted too,
		/// except names starting with "fspxai_" in any letter case.
		/// </summary>
		private void OCI_cleanModelTempFolder(bool keepZip)
		{
			foreach (string d in Directory.GetDirectories(AIGAIM_FOLDER_TEMP_MODEL))
				Directory.Delete(d, true);

			if (!keepZip)
			{
				foreach (var file in Directory.GetFiles(AIGAIM_FOLDER_TEMP_MODEL))
					if (!new FileInfo(file).Name.ToLower().StartsWith("fspxai_"))
						File.Delete(file);
			}
				
		}

		private void OCI_RemoveUnusedModelArchives()
		{
			// The keep list holds every model's archive names plus the files of sound sets whose
			// comma-separated ModelIDs include the model. A sound-database failure for a model is
			// swallowed, so that model's sound files are not kept.
			List<string> keepfiles = new List<string>();
			AISoundsDatabase sounddb = new AISoundsDatabase();

			foreach (var entry in combinedDB.ModelDB.Models)
			{
				keepfiles.AddRange(entry.Archives);

                try
                {
					foreach (var set in sounddb.AISoundSets.Where(n => n.ModelIDs.Split(',').Contains(entry.Identifyer)).ToList())
						keepfiles.Add(set.File.Filename);
				}
				catch
                {

                }
			}

			if (!Directory.Exists(AIGAIM_FOLDER_TEMP_MODEL))
				Directory.CreateDirectory(AIGAIM_FOLDER_TEMP_MODEL);

			foreach (var archive in Directory.GetFiles(AIGAIM_FOLDER_TEMP_MODEL))
			{
				FileInfo info = new FileInfo(archive);

				// File names are compared exactly and case-sensitively with the keep list, and any
				// file not listed is deleted.
				if (!keepfiles.Contains(info.Name))
				{
					info = null;
					GC.Collect();
					AIManagerLogger.logStackTrace($"Delete File: {archive}");
					File.Delete(archive);
				}
			}
		}

		#endregion
	}
}
