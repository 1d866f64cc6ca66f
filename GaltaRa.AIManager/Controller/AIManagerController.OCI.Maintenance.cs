/*
 * Maintenance routines for installed OCI content. They delete empty or orphaned sim-object
 * folders, rewrite aircraft config entries from OCI information and the combined database, drop
 * duplicate titles, relocate the addon folder, mark payware archives, refresh old model IDs and
 * check installed versions against the database. All of them work on shared controller state:
 * SimObjects, Fltsims, InstalledFlightplans, combinedDB, FS_Selected and PaywareSettingsFile. The
 * long-running steps report progress through the main window's status bar. OCI_IdentifyOldModelIDs
 * passes on the PaywareSettingsFile that OCI_SetUpPaywareInformation builds.
 */
using GaltaRa.AIManager.Classes.InstalledFlightplans;
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.AIManager.Properties;
using GaltaRa.Common;
using GaltaRa.Common.FlightSimulator.Flightplans;
using GaltaRa.Common.FlightSimulator.SimObjects;
using GaltaRa.Common.FlightSimulator.SimObjects.MSFS;
using GaltaRa.Common.FlightSimulator.SimObjects.OCI;
using GaltaRa.Common.MSFS2020;
using GaltaRa.Common.Prepar3D.Addons;
using GaltaRa.Databases.Combined;
using GaltaRa.Databases.Models;
using GaltaRa.Utilities.FlightSimulator;
using GaltaRa.Utilities.Systems;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using System;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Cursors = System.Windows.Input.Cursors;
using Folder = GaltaRa.Utilities.Systems.Folder;
using Path = System.IO.Path;
using System.Windows.Forms.VisualStyles;
using TabControl = System.Windows.Controls.TabControl;
using TextBlock = System.Windows.Controls.TextBlock;
using GaltaRa.Common.Flightplans.Configuration.Enum;


namespace GaltaRa.AIManager.Controller
{
    partial class AIManagerController
    {
        /// <summary>
        /// Collects sim objects to delete in two passes and only then deletes each one through
        /// OCI_RemoveUnusedSimObject, logging it.
        /// </summary>
        internal void OCI_RemoveUnusedSimObjects()
        {
            AIManagerLogger.logStackTrace(DateTime.Now + " Remove unused OCI-SimObjects");

            // Candidates are gathered first so that SimObjects is not changed while it is being
            // enumerated; removal from it happens only in the final loop.
            List<SimObject> simObjects = new List<SimObject>();
            foreach (var n in SimObjects.Where(n => n.OCIInformation != null))
            {
                // An OCI sim object whose aircraft config holds no fltsim entries counts as
                // unused.
                if (n.CFG.Entries.Count == 0)
                    simObjects.Add(n);
            }

            AIManagerLogger.logStackTrace(DateTime.Now + " Remove faulty OCI-SimObjects");
            // Second pass over top-level AIGAIM_* folders. A folder is removed when exactly one
            // sim object points at it and that object has no OCI information. A folder with one
            // plain sim object goes, while a folder with an OCI-backed object or two sim objects
            // stays.
            foreach (string dir in Directory.EnumerateDirectories(aigaim_addon_airplanesLocation, "AIGAIM_*", SearchOption.TopDirectoryOnly))
            {
                //Do not show in objects-folder, but do show in fltsim-folder?!
                if (SimObjects.Where(n => n.Directory == dir && n.OCIInformation != null).Count() == 0 && SimObjects.Where(n => n.Directory == dir).Count() == 1)
                {
                    // Single cannot throw here because the condition above just required exactly
                    // one match for this directory.
                    SimObject so = SimObjects.Where(n => n.Directory == dir).Single();
                    simObjects.Add(so);
                    // Every OCI flightplan variation whose fltsim belongs to the folder being
                    // removed is marked NotInstalled, so flightplan status matches the deletion.
                    foreach (InstalledFlightplan installedFlightplan in InstalledFlightplans.Where(n => n.IsOCI))
                    {
                        foreach (var entry in installedFlightplan.Flightplan.Schedule.Variations)
                        {
                            if (entry.Fltsim != null && entry.Fltsim.CFG.SimObject == so)
                            {
                                entry.Status = global::GaltaRa.Common.Flightplans.Configuration.Enum.Status.NotInstalled;
                            }
                        }
                    }
                }
            }

            foreach (SimObject simObject in simObjects)
            {
                OCI_RemoveUnusedSimObject(simObject);
                AIManagerLogger.logStackTrace("\t" + simObject);
            }
        }

        /// <summary>
        /// The folder is deleted recursively before the object leaves SimObjects. If deletion
        /// throws, the object stays listed, the failure is logged and the caller moves on to the
        /// next object.
        /// </summary>
        private void OCI_RemoveUnusedSimObject(SimObject simObject)
        {
            try
            {
                Directory.Delete(simObject.Directory, true);
                SimObjects.Remove(simObject);
            }
            catch (global::System.Exception ex)
            {
                AIManagerLogger.log("Could not delete SimObject Directory: " + simObject.Directory);
                AIManagerLogger.logStackTrace(ex.Message);
                AIManagerLogger.logStackTrace(ex.StackTrace);
            }
        }

        /// <summary>
        /// Entry point that delegates to the private repair routine.
        /// </summary>
        internal void OCI_RepairAircraftCFGs()
        {
            OCI_RepairAircraftCFG();
        }
        /// <summary>
        /// Runs in two phases. First, for each OCI sim object, it corrects each fltsim entry,
        /// strips unwanted keys and saves the config with a backup. Second, it removes the
        /// duplicate entries collected by title. The empty Dispatcher.Invoke calls at Background
        /// priority let pending UI work run so the progress bar repaints during the loops.
        /// </summary>
        private void OCI_RepairAircraftCFG()
        {
            AIMW.statusbarLabelProgressText.Text = "Collecting duplicate Fltsim-Entries";

            // Titles already searched for duplicates, so each title is looked up in Fltsims only
            // once.
            List<string> list = new List<string>();

            List<Fltsim> duplicates = new List<Fltsim>();
            AIManagerLogger.logStackTrace("Repair Fltsim-Entries");
            var oriSimObjects = SimObjects.Where(n => n.OCIInformation != null).ToList();
            AIMW.statusbarLabelProgressText.Text = "Fix OCI SimObject CFG files";
            AIMW.statusbarProgressbar.Value = 0;
            AIMW.statusbarProgressbar.IsIndeterminate = false;
            // Progress step per object; for example, 40 objects give 2.5 per object and reach 100
            // after the last save.
            double percent = (100d / oriSimObjects.Count);
            AIManagerLogger.logStackTrace("Fix OCI-SimObjects");
            AIManagerLogger.logStackTrace("Total OCI-SimObjects: " + oriSimObjects.Count);
            foreach (var simObject in oriSimObjects)
            {
                try
                {
                    foreach (Fltsim fltsim in simObject.CFG.Entries)
                    {
                        try
                        {
                            // The OCI entry is found by matching its ID to the fltsim description.
                            // Single throws on zero or several matches, and the empty catch then
                            // skips the remaining value corrections for this entry while key
                            // cleanup below still runs.
                            ModelDBEntry model = combinedDB.getModelByIdentifyer(simObject.OCIInformation.Entries.Where(n => n.ID == fltsim.Description).Single().ID);
                            OCISimObjectEntry ociInfoEntry = simObject.OCIInformation.Entries.Where(n => n.ID == fltsim.Description).Single();

                            // A non-empty OCI air file wins when it differs. When the air file is
                            // empty and the model supports MSFS2020, the sim key is deleted
                            // instead.
                            if (fltsim.Sim != ociInfoEntry.AirFile && ociInfoEntry.AirFile != "")
                            {
                                //Most entries in the oci-file are missing sim= value
                                fltsim.Sim = simObject.OCIInformation.Entries.Where(n => n.ID == fltsim.Description).Single().AirFile;
                            }
                            else if (model.FSType.Contains(FSType.MSFS2020))
                            {
                                if (ociInfoEntry.AirFile == null || ociInfoEntry.AirFile == "")
                                    ((INI_MSFS)fltsim.CFG.AircraftCFGFile).DeleteKey(fltsim.SectionName, "sim");
                            }
                            // Non-MSFS models take the model folder from the OCI entry. For MSFS
                            // models under an MSFS selection, model is set to the texture name
                            // only when a matching texture.<name> folder exists beside the config.
                            if (fltsim.Model != ociInfoEntry.Modelfolder && !model.FSType.Contains(FSType.MSFS2020))
                                fltsim.Model = simObject.OCIInformation.Entries.Where(n => n.ID == fltsim.Description).Single().Modelfolder;
                            else if (fltsim.Model != fltsim.Texture && this.FS_Selected == FSType.MSFS2020 && model.FSType.Contains(FSType.MSFS2020) && Directory.Exists(Path.Combine(fltsim.CFG.Folder, "texture." + fltsim.Texture)))
                            {
                                fltsim.Model = fltsim.Texture;
                            }
                            // UI type is taken from the database entry for the title and the heavy
                            // flag from the model for the description, overwriting whatever the
                            // file held.
                            if (fltsim.UIType != combinedDB.getEntry(fltsim.Title).Title.Name)
                                fltsim.UIType = combinedDB.getEntry(fltsim.Title).Title.Name;

                            if (fltsim.Heavy != combinedDB.getModelByIdentifyer(fltsim.Description).IsHeavy)
                                fltsim.Heavy = combinedDB.getModelByIdentifyer(fltsim.Description).IsHeavy;

                            // Under MSFS every entry is forced to the airliner role and marked as
                            // air traffic.
                            if (this.FS_Selected == FSType.MSFS2020)
                            {
                                if (fltsim.UITyperole != "Commercial Airliner")
                                    fltsim.UITyperole = "Commercial Airliner";

                                if (!(fltsim as Fltsim_MSFS).IsAirTraffic)
                                    (fltsim as Fltsim_MSFS).IsAirTraffic = true;
                            }
                        }
                        catch
                        {

                        }

                        // Key cleanup: title, sim, model and texture are kept. Keys in the list
                        // below stay unless blank or "false". The MSFS-only keys stay unless
                        // blank. Any other key is deleted. The first check lowercases the name and
                        // the list check does not, so "Panel" falls through to deletion.
                        foreach (string keyName in fltsim.CFG.AircraftCFGFile.GetAllKeyNames(fltsim.SectionName))
                        {
                            if (keyName.ToLower() == "title" || keyName.ToLower() == "sim" || keyName.ToLower() == "model" || keyName.ToLower() == "texture")
                                continue; //Ignore the above

                            if (keyName == "panel" || keyName == "atc_id" || keyName == "atc_airline" || keyName == "ui_manufacturer" || keyName == "ui_type" || keyName == "ui_variation" ||
                             keyName == "ui_typerole" || keyName == "ui_createdby" || keyName == "description" || keyName == "visual_damage" || keyName == "atc_heavy" ||
                                keyName == "atc_parking_codes" || keyName == "atc_parking_types" || keyName == "prop_anim_ratio" || keyName == "atc_model")
                            {
                                // Concatenating "" turns a null result into an empty string, so a
                                // value-less key is treated as blank and removed.
                                string value = fltsim.CFG.AircraftCFGFile[fltsim.SectionName, keyName] + "";

                                if (value != null)
                                {
                                    // For example, "visual_damage=False " lowercases and trims to
                                    // "false" and is deleted, while "0" is kept.
                                    if (value.TrimEnd(' ') == "" || (value).ToLower().TrimEnd(' ') == "false")
                                        fltsim.CFG.AircraftCFGFile.DeleteKey(fltsim.SectionName, keyName);
                                }
                                // A creator field that starts with http is removed even when it is
                                // not blank.
                                if (keyName == "ui_createdby" && value != null && value.TrimEnd(' ').ToLower().StartsWith("http"))
                                {
                                    fltsim.CFG.AircraftCFGFile.DeleteKey(fltsim.SectionName, keyName);
                                }
                            }
                            else
                            {
                                if (this.FS_Selected == FSType.MSFS2020)
                                {
                                    if (keyName.ToLower() == "isairtraffic" || keyName.ToLower() == "isuserselectable" || keyName.ToLower() == "icao_airline")
                                    {
                                        // The read is wrapped so that a failing read leaves value
                                        // null and the key is kept.
                                        string value = null;
                                        try
                                        {
                                            value = fltsim.CFG.AircraftCFGFile[fltsim.SectionName, keyName] + "";
                                        }
                                        catch { }
                                        if (value != null && value.TrimEnd(' ') == "")
                                        {
                                            fltsim.CFG.AircraftCFGFile.DeleteKey(fltsim.SectionName, keyName);
                                        }
                                        // The continue skips the general delete below, so these
                                        // keys survive whenever they are non-blank.
                                        continue;
                                    }
                                }

                                fltsim.CFG.AircraftCFGFile.DeleteKey(fltsim.SectionName, keyName);
                            }
                        }
                        // The duplicate search covers every config through Fltsims, not just this
                        // sim object. All matches except the last are queued, so three entries
                        // with one title lose the first two.
                        if (!list.Contains(fltsim.Title))
                        {
                            list.Add(fltsim.Title);
                            List<Fltsim> fsims = Fltsims.Where<Fltsim>((n) => n.Title == fltsim.Title).ToList();

                            if (fsims.Count > 1)
                            {
                                for (int i = 0; i < fsims.Count - 1; i++)
                                {
                                    duplicates.Add(fsims[i]);
                                }
                            }
                        }
                    }

                    // Saved once per sim object after all its entries. An exception outside the
                    // inner catch skips the save and the progress step for that object and is
                    // logged.
                    simObject.CFG.backupAndSave();
                    AIMW.statusbarProgressbar.Value += percent;
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
                }
                catch (global::System.Exception ex)
                {
                    AIManagerLogger.logStackTrace("unable to fix fltsims in: " + simObject);
                    AIManagerLogger.logStackTrace(ex.Message);
                    AIManagerLogger.logStackTrace(ex.StackTrace);
                }
            }

            AIManagerLogger.logStackTrace("Remove duplicated Fltsim-entries");
            AIMW.statusbarLabelProgressText.Text = "Remove duplicate Fltsim-Entries";
            AIMW.statusbarProgressbar.Value = 0;
            // With no duplicates the loop below does not run.
            percent = (100d / duplicates.Count);
            AIManagerLogger.logStackTrace("\tTotal: " + duplicates.Count);
            foreach (Fltsim fs in duplicates)
            {
                try
                {
                    // Progress advances on success and on failure alike, so the bar reaches its
                    // end even when some removals fail.
                    fs.CFG.remove(fs, true);
                    AIMW.statusbarProgressbar.Value += percent;
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
                    AIManagerLogger.logStackTrace("\tRemoved duplicate Entry: " + fs.Title + " in: " + fs.CFG.Filename);

                }
                catch (global::System.Exception ex)
                {
                    AIMW.statusbarProgressbar.Value += percent;
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
                    AIManagerLogger.logStackTrace("Unable to remove: " + fs.Title);
                    AIManagerLogger.logStackTrace(ex.Message);
                    AIManagerLogger.logStackTrace(ex.StackTrace);
                }
            }
            AIManagerLogger.logStackTrace("Removed all duplicated Fltsim-entries");
        }

        /// <summary>
        /// Moves the addon folder to a user-chosen parent and then asks for a restart. Choosing to
        /// pick again calls this method recursively and returns, so the outer call does nothing
        /// more. Abort or Cancel in the folder dialog ends it, and any other result continues.
        /// </summary>
        internal void OCI_MoveAddonFolder()
        {
            AIManagerLogger.log("Move OCI-Directory");
            // Cancel here returns before the folder dialog is shown.
            var result = MessageBox.Show("Please select the path, were AIGAIM will place its addon-folder! \n\nIMPORTANT: This can not be the main directory of the Simulator!", "", MessageBoxButton.OKCancel);
            switch (result)
            {
                case MessageBoxResult.OK:
                    break;
                case MessageBoxResult.Cancel:
                    return;
            }
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = "Select AIGAIM OCI directory";

            System.Windows.Forms.DialogResult o = dialog.ShowDialog();
            switch (o)
            {
                case System.Windows.Forms.DialogResult.Abort:
                    return;
                case System.Windows.Forms.DialogResult.Cancel:
                    return;
            }

            if (FS_Selected == FSType.MSFS2020)
            {
                // MSFS target: a fixed-name subfolder under the chosen path.
                string newLocation = Path.Combine(dialog.SelectedPath, "lanvora-aitraffic-oci-beta");
                string oldLocation = AIGAIM_AddonPath;

                result = MessageBox.Show("AIGAIM - OCI will use the following directory:\n\n" + newLocation, "", MessageBoxButton.OKCancel);
                switch (result)
                {
                    case MessageBoxResult.OK:
                        break;
                    case MessageBoxResult.Cancel:
                        MessageBoxResult res = MessageBox.Show("Do you want to select an new directory, or do you want to cancel?", "", MessageBoxButton.OKCancel);
                        switch (res)
                        {
                            case MessageBoxResult.OK:
                                OCI_MoveAddonFolder();
                                return;
                            case MessageBoxResult.Cancel:
                                return;
                        }
                        break;
                }
                // An existing target is refused, so the copy never merges into existing content.
                if (Directory.Exists(newLocation))
                {
                    MessageBox.Show("Directory already present!");
                    return;

                }
                AIManagerLogger.logStackTrace("\tOld: " + oldLocation);
                AIManagerLogger.logStackTrace("\tNew: " + newLocation);
                MessageBox.Show("Process will now start, depending on the size it might take some time!\n\nIf you want to make a backup, do it now.");
                try
                {
                    // Order matters. The content is copied, the old folder is deleted, and then
                    // cmd's mklink /J creates a junction at the old path pointing to the new one,
                    // so the old path keeps resolving. The junction can only be created once the
                    // old folder is gone.
                    GaltaRa.Utilities.Systems.Folder.Copy(oldLocation, newLocation, true);
                    Directory.Delete(oldLocation, true);

                    Process proc = new Process()
                    {
                        StartInfo = new ProcessStartInfo("cmd.exe", " /C mklink /J \"" + oldLocation + "\" \"" + newLocation + "\"")
                        {
                            CreateNoWindow = true,
                            UseShellExecute = false,
                        }
                    };
                    proc.Start();
                    proc.WaitForExit();

                    // The setting is saved only after every step succeeded. On an exception, the
                    // copy or deletion may already have happened depending on which step threw,
                    // and the user gets manual instructions.
                    Settings.Default.OCI_LastValidPath_MSFS = newLocation;
                    Settings.Default.Save();
                    MessageBox.Show("Process done!");
                }
                catch (global::System.Exception ex )
                {
                    MessageBox.Show("Unable to move direcotry!\n\nPlease do the following:\n\n1)Make a backup\n2)Remove your OCI package from Community (Might require to remove via MSFS Content Manager (in Sim)\n3)Setup OCI again, at a location of your choice, ande close AIM\n4)Add the backup content to the new package and restart AIM");
                    AIManagerLogger.logStackTrace(ex.Message);
                    AIManagerLogger.logStackTrace(ex.StackTrace);
                }

            }
            else //P3D / FSX
            {
                // P3D/FSX target folder; the add-on configuration lives in its OCI-Configuration
                // subfolder.
                string oldLocation = AIGAIM_AddonPath;
                string newLocation = Path.Combine(dialog.SelectedPath, "AIGAIM - OCI");
                // The OCI-Configuration folder inside the new location.
                string ociConfigurationLocation = Path.Combine(newLocation, "OCI-Configuration");



                result = MessageBox.Show("AIGAIM - OCI will use the following directory:\n\n" + newLocation, "", MessageBoxButton.OKCancel);
                switch (result)
                {
                    case MessageBoxResult.OK:
                        break;
                    case MessageBoxResult.Cancel:
                        MessageBoxResult res = MessageBox.Show("Do you want to select an new directory, or do you want to cancel?", "", MessageBoxButton.OKCancel);
                        switch (res)
                        {
                            case MessageBoxResult.OK:
                                OCI_MoveAddonFolder();
                                return;
                            case MessageBoxResult.Cancel:
                                return;
                        }
                        break;
                }
                if (Directory.Exists(newLocation))
                {
                    MessageBox.Show("Directory already present!");
                    return;

                }
                AIManagerLogger.logStackTrace("\tOld: " + oldLocation);
                AIManagerLogger.logStackTrace("\tNew: " + newLocation);

                // This copy sits outside any try, so an exception here leaves the method before
                // the deletion prompt.
                GaltaRa.Utilities.Systems.Folder.Copy(oldLocation, newLocation, true);


                // The old folder is deleted only on Yes; references below are rewritten either
                // way.
                result = MessageBox.Show("Should AIM delete the old OCI-Directory now?", "", MessageBoxButton.YesNo);
                switch (result)
                {
                    case MessageBoxResult.Yes:
                        Directory.Delete(oldLocation, true);
                        break;
                }


                // The add-on path, XML file and component paths all move to the new location
                // before the XML and the ini Path key are saved there.
                aigaim_addon.Path = ociConfigurationLocation;
                aigaim_addon.XMLFile = Path.Combine(ociConfigurationLocation, "add-on.xml");
                for (int i = 0; i < aigaim_addon.Components.Count; i++)
                {
                    // String replace rewrites the old path wherever it appears; for example,
                    // oldLocation\Aircraft becomes newLocation\Aircraft.
                    aigaim_addon.Components[i].Path = aigaim_addon.Components[i].Path.Replace(oldLocation, newLocation);
                }

                aigaim_addon.saveXML(ociConfigurationLocation);
                aigaim_addon.AddonFile.ini[aigaim_addon.SectionName, "Path"] = ociConfigurationLocation;
                aigaim_addon.AddonFile.ini.Save();
                // The P3D setting stores the configuration subfolder, whereas the MSFS branch
                // stores the addon folder itself.
                Settings.Default.OCI_LastValidPath_P3D = ociConfigurationLocation;
                Settings.Default.Save();


            }
            // Reached from both branches, including after the MSFS failure message. The only
            // button is OK, so the application shuts down.
            result = MessageBox.Show("Restart AI Manager now!", "Restart", MessageBoxButton.OK);
            if (result == MessageBoxResult.OK)
                Application.Current.Shutdown();
        }

        /// <summary>
        /// Builds a fresh PaywareSettingsFile from the database, replacing the previous one. It
        /// sets Use on the archive holding each non-freeware model referenced by OCI entries, then
        /// saves. No archive is set back to unused here.
        /// </summary>
        internal void OCI_SetUpPaywareInformation()
        {
            AIManagerLogger.logStackTrace("Set OCI-Payware Information");
            this.PaywareSettingsFile = new PaywareSettingsFile(combinedDB);
            foreach (SimObject simObject in SimObjects.Where(n => n != null && n.OCIInformation != null))
            {
                try
                {
                    foreach (OCISimObjectEntry simObjectOCIEntry in simObject.OCIInformation.Entries)
                    {
                        try
                        {
                            ModelDBEntry mdbEntry = combinedDB.getModelByIdentifyer(simObjectOCIEntry.ID);

                            if (!mdbEntry.Freeware)
                                PaywareSettingsFile.PaywareArchives.Where(n => n.Entries.Contains(mdbEntry)).Single().Use = true;
                        }
                        catch (global::System.Exception ex)
                        {
                            AIManagerLogger.logStackTrace("Unable to set Paywareinfo for: " + simObjectOCIEntry.ID);
                            AIManagerLogger.logStackTrace(ex.Message);
                            AIManagerLogger.logStackTrace(ex.StackTrace);
                        }
                    }
                }
                catch (global::System.Exception ex)
                {
                    AIManagerLogger.logStackTrace(ex.Message);
                    AIManagerLogger.logStackTrace(ex.StackTrace);
                }
            }

            this.PaywareSettingsFile.Save();
        }

        /// <summary>
        /// Each OCI sim object updates its own old IDs from the database, the selected simulator
        /// and the current payware file. A failure is logged and the next object is processed.
        /// </summary>
        internal void OCI_IdentifyOldModelIDs()
        {
            AIManagerLogger.logStackTrace("\t\tIdentify old ModelIDs");

            foreach (SimObject simObject in SimObjects.Where(n => n != null && n.OCIInformation != null))
            {
                try
                {
                    simObject.OCIInformation.UpdateOldIDs(this.combinedDB, this.FS_Selected, PaywareSettingsFile);
                }
                catch (global::System.Exception ex)
                {
                    AIManagerLogger.logStackTrace("Could not Update old ID for: " + simObject);
                    AIManagerLogger.logStackTrace(ex.Message);
                    AIManagerLogger.logStackTrace(ex.StackTrace);
                }
            }
            AIManagerLogger.logStackTrace("\t\tIdentified old ModelIDs");
        }

        /// <summary>
        /// Returns false at the first entry whose database version differs from the installed one
        /// or whose lookup throws, for example an unknown ID. Otherwise it goes on to the MSFS
        /// library checks.
        /// </summary>
        internal bool OCI_AllSimObjectContentUpToDate()
        {
            // With no OCI SimObjects this returns true without running the visual-library and
            // model-behaviour checks.
            if (SimObjects.Where(n => n != null && n.OCIInformation != null).Count() == 0)
                return true;

            foreach (SimObject simObject in SimObjects.Where(n => n != null && n.OCIInformation != null))
            {
                foreach (OCISimObjectEntry entry in simObject.OCIInformation.Entries)
                {
                    try
                    {
                        string versionDB = combinedDB.getModelByIdentifyer(entry.ID).Version;
                        string versionSimOBject = entry.Version;

                        // An exact string comparison, so "1.0" and "1.00" count as different
                        // versions.
                        if (versionDB != versionSimOBject)
                            return false;
                    }
                    catch
                    {
                        return false;
                    }
                }
            }

            // The MSFS libraries count only for MSFS.
            if (FS_Selected == FSType.MSFS2020 && OCI_MSFS_VisLibUpdateRequired())
                return false;
            if (FS_Selected == FSType.MSFS2020 && OCI_MSFS_ModelBehaviourUpdateRequired())
                return false;

            return true;
        }
    }
}
