/*
 * Makes sure each aircraft model a flightplan needs is installed as an OCI sim object, downloading
 * and installing models that lack an entry. OCI_CheckModels walks the non-replacement variations
 * and decides from oci.xml and the loaded SimObjects whether the model identifier already has an
 * entry. For payware models it shows a window that can change the data set, then resolves the
 * model again. OCI_DownloadModel fetches every archive of a model entry into the temp model
 * folder, either by async download with a polling loop or by the user, and unzips each archive,
 * downloading again once if an archive is corrupt.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;

using GaltaRa.AIManager.Classes.Exceptions;
using GaltaRa.AIManager.Classes.OCI.Flightplans.Installation;
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.AIManager.Properties;
using GaltaRa.Common.Flightplans.Configuration;
using GaltaRa.Common.FlightSimulator.Flightplans;
using GaltaRa.Common.FlightSimulator.SimObjects.OCI;
using GaltaRa.Common.Logins;
using GaltaRa.Databases.Hosts;
using GaltaRa.Databases.Models;
using GaltaRa.Utilities.Systems;

namespace GaltaRa.AIManager.Controller
{
    internal partial class AIManagerController
    {
        private void OCI_CheckModels(Flightplan_Setup flightplan, Boolean skipManualDownloads)
        {
            int i = 1;

            // The temp model folder must exist before any archive is downloaded into it or copied
            // there.
            if (!Directory.Exists(Path.Combine(AIGAIM_FOLDER_TEMP_MODEL)))
            {
                Folder.Create(Path.Combine(AIGAIM_FOLDER_TEMP_MODEL));
            }

            // Replacement variations are skipped because they reuse another variation's model.
            // Empty data sets are skipped as well.
            foreach (Variation_Setup variation in flightplan.Schedule.Variations.Where(n => n != null && !n.AircraftDataSet.IsEmpty && !n.AircraftDataSet.IsReplacement))
            {
                AIManagerLogger.log("Check model for: " + variation);

                currentOCIFlightplan.OCIStatusText = "Checking Model for: " + variation.Title + " [" + i.ToString() + "/" + flightplan.Schedule.Variations.Count.ToString() + "]";

                AircraftDataSet aircraftDataSet = variation.AircraftDataSet;

                AIManagerLogger.logStackTrace("Identifyed: " + aircraftDataSet.Modelidentifyer);

                ModelDBEntry model = aircraftDataSet.ModelDBEntry;
                // The sim object folder is the airplanes location plus the OCI prefix and the
                // model's folder name. Only the last backslash segment of MDLFile is kept for the
                // MDL path.
                string Loc_SimObject = Path.Combine(aigaim_addon_airplanesLocation, Resources.AIGAIM_OCI_ADDON_SIMOBJECT_PREFIX + model.SimObject_Foldername);

                string Loc_MDL = Path.Combine(Loc_SimObject, "model." + model.Folder, model.MDLFile.Split('\\').Last());
                string Loc_OCI = Path.Combine(Loc_SimObject, "oci.xml");

                Boolean allRequired = true;

                // A model counts as installed only if oci.xml exists and the one loaded sim object
                // whose directory ends with that folder has exactly one entry with the model's
                // Identifyer. If no sim object or several match, Single throws.
                if (File.Exists(Loc_OCI))
                {
                    if (SimObjects.Where(n => n != null && n.Directory != null && n.Directory.EndsWith(Resources.AIGAIM_OCI_ADDON_SIMOBJECT_PREFIX + model.SimObject_Foldername) && n.OCIInformation != null).Single().OCIInformation.Entries.Where(n => n.ID == model.Identifyer).Count() == 1)
                    {
                        allRequired = false;
                    }
                }

                if (allRequired)
                {
                    AIManagerLogger.logStackTrace("No OCI-Entry found");

                    // Freeware models are downloaded and installed directly, with no user
                    // interaction unless their host needs a manual download.
                    if (model.Freeware)
                    {
                        currentOCIFlightplan.OCIStatusText = "Download Model for: " + variation.Title + " [" + i.ToString() + "/" + flightplan.Schedule.Variations.Count.ToString() + "]";
                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(delegate { }));
                        OCI_DownloadModel(model, skipManualDownloads);
                        currentOCIFlightplan.OCIStatusText = "Install Model for: " + variation.Title + " [" + i.ToString() + "/" + flightplan.Schedule.Variations.Count.ToString() + "]\n\nDeveloped by: " + model.DeveloperName;
                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(delegate { }));
                        OCI_InstallModel(model);
                    }
                    else
                    {
                        ModelDBEntry model_use = model;
                        ModelDBEntry freewareModel = null;

                        // Looks for a freeware model with the same Short_Identifyer. If there is
                        // none or more than one, Single throws, the exception is swallowed and
                        // freewareModel stays null.
                        try
                        {
                            freewareModel = combinedDB.ModelDB.Models.Where(n => n.Short_Identifyer.Equals(model_use.Short_Identifyer) && n.Freeware).Single();
                        }
                        catch { }

                        // The payware window appears only when the first archive of the model is
                        // not already in the temp folder. With skipManualDownloads it throws
                        // instead. Afterwards the model is resolved again from the data set's
                        // Modelidentifyer, which the window may have changed.
                        if (freewareModel == null && !File.Exists(Path.Combine(AIGAIM_FOLDER_TEMP_MODEL, model_use.Archives[0])))
                        {
                            if (skipManualDownloads)
                            {
                                throw new ManualDownloadException();
                            }

                            AIManagerLogger.logStackTrace("No freeware model detected");
                            View.OCI.PaywareModelInformationWindow p = new View.OCI.PaywareModelInformationWindow(variation, model_use, combinedDB);
                            p.ShowDialog();

                            model_use = combinedDB.getModelByIdentifyer(variation.AircraftDataSet.Modelidentifyer);
                        }
                        else if (freewareModel != null && !File.Exists(Path.Combine(AIGAIM_FOLDER_TEMP_MODEL, model_use.Archives[0])))
                        {
                            if (skipManualDownloads)
                            {
                                throw new ManualDownloadException();
                            }

                            AIManagerLogger.logStackTrace("Freeware model detected");
                            View.OCI.PaywareModelInformationWindow p = new View.OCI.PaywareModelInformationWindow(variation, model, combinedDB);
                            p.ShowDialog();

                            model_use = combinedDB.getModelByIdentifyer(variation.AircraftDataSet.Modelidentifyer);
                        }

                        // If the window left the data set empty and no model was resolved, the
                        // variation is skipped. continue also skips the i++ at the end of the
                        // loop.
                        if (model_use == null && variation.AircraftDataSet.IsEmpty)
                        {
                            continue;
                        }

                        string Loc_SimObject2 = Path.Combine(aigaim_addon_airplanesLocation, Resources.AIGAIM_OCI_ADDON_SIMOBJECT_PREFIX + model_use.SimObject_Foldername);
                        string Loc_OCI2 = Path.Combine(Loc_SimObject2, "oci.xml");
                        // The installed check runs again for the possibly different model.
                        // allRequired is still true from the first check at this point.
                        if (File.Exists(Loc_OCI2))
                        {
                            if (SimObjects.Where(n => n != null && n.Directory != null && n.Directory.EndsWith(Resources.AIGAIM_OCI_ADDON_SIMOBJECT_PREFIX + model_use.SimObject_Foldername) && n.OCIInformation != null).Single().OCIInformation.Entries.Where(n => n.ID == model_use.Identifyer).Count() == 1)
                            {
                                allRequired = false;
                            }
                        }

                        // Both operands are bool, so & gives the same result as && here. An empty
                        // data set skips the download even if the model is missing.
                        if (!variation.AircraftDataSet.IsEmpty & allRequired)
                        {
                            currentOCIFlightplan.OCIStatusText = "Download Model for: " + variation.Title + " [" + i.ToString() + "/" + flightplan.Schedule.Variations.Count.ToString() + "]\nModel ID: " + model_use.Identifyer + "\nDeveloped by: " + model.DeveloperName;
                            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(delegate { }));
                            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(delegate { }));
                            OCI_DownloadModel(model_use, skipManualDownloads);
                            currentOCIFlightplan.OCIStatusText = "Install Model for: " + variation.Title + " [" + i.ToString() + "/" + flightplan.Schedule.Variations.Count.ToString() + "]\n\nDeveloped by: " + model.DeveloperName;
                            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(delegate { }));
                            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(delegate { }));
                            OCI_InstallModel(model_use);
                        }
                        else if (allRequired)
                        {
                            // Reached when the model is missing but the data set became empty,
                            // which is treated as the user declining the install.
                            AIManagerLogger.logStackTrace("User skipped installation of Model");
                            currentOCIFlightplan.OCIStatusText = "Skip Model for: " + variation.Title + " [" + i.ToString() + "/" + flightplan.Schedule.Variations.Count.ToString() + "]";
                        }
                        else
                        {
                            AIManagerLogger.logStackTrace("Secondary Model already installed: " + model_use.Identifyer);
                        }
                    }
                }
                else
                {
                    String Path_Model_OCI = Resources.AIGAIM_OCI_ADDON_SIMOBJECT_PREFIX + model.SimObject_Foldername;
                    AIManagerLogger.logStackTrace("Model already installed: " + Path_Model_OCI);
                }

                i++;
            }
        }

        /// <summary>
        /// Index i is shared by URLS, Archives and ArchiveHasSubfolders, so the three lists must
        /// line up. redownload allows one retry: the nested call passes false, so recursion goes at
        /// most one level deep.
        /// </summary>
        private void OCI_DownloadModel(ModelDBEntry modelDBEntry, Boolean skipManualDownload, Boolean redownload = true)
        {
            for (int i = 0; i < modelDBEntry.URLS.Count; i++)
            {
                String Archive = Path.Combine(AIGAIM_FOLDER_TEMP_MODEL, modelDBEntry.Archives[i]);

                // Any existing archive of 1000 bytes or less is treated as broken and deleted so
                // it is fetched again. For example, a 512-byte leftover is removed and the file is
                // downloaded once more.
                if (File.Exists(Archive) == true && new FileInfo(Archive).Length <= 1000)
                {
                    File.Delete(Archive);
                }

                if (File.Exists(Archive) == false)
                {
                    // A null or empty URL starts no download. The code still goes on to the unzip
                    // step for that index.
                    if (modelDBEntry.URLS[i] != "" && modelDBEntry.URLS[i] != null)
                    {
                        AIManagerLogger.logStackTrace("Download:" + modelDBEntry.Identifyer);
                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(delegate { }));
                        // For manual hosts, cancelling the file dialog returns from the whole
                        // method, so any remaining archives of the model are left unprocessed.
                        if (hostDB.findHostForURL(modelDBEntry.URLS[i]).ManualDownload)
                        {
                            if (skipManualDownload)
                            {
                                throw new ManualDownloadException();
                            }

                            AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - Start Download via brwoser");
                            System.Windows.MessageBox.Show("AIM is not able to download the file automatically.\n\nYour default browser will now open, so you can download the file manually. AIM will ask you to select the file in the following steps.");

                            Process.Start(new ProcessStartInfo(modelDBEntry.URLS[i].Replace("http://", "https://")) { UseShellExecute = true });

                            System.Windows.MessageBox.Show("Please select your copy of the following file:\n\n" + modelDBEntry.Archives[i]);

                            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
                            openFileDialog.Filter = modelDBEntry.Archives[i] + "|" + modelDBEntry.Archives[i];

                            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                File.Copy(new FileInfo(openFileDialog.FileName).FullName, Path.Combine(AIGAIM_FOLDER_TEMP_MODEL, modelDBEntry.Archives[i]), true);
                            }
                            else
                            {
                                return;
                            }
                        }
                        else
                        {
                            string Cookies = "";

                            // URLs containing this literal require the login to succeed, and the
                            // provider's cookie is passed along with the download.
                            if (modelDBEntry.URLS[i].Contains("avsim.net"))
                            {
                                if (Common.Logins.Provider.LoginStatusAVSIM() == LoginStatus.LOGIN_FAILED)
                                {
                                    throw new ManualDownloadException();
                                }

                                Cookies = Common.Logins.Provider.CookieAVSIM;
                            }
                            else if (modelDBEntry.URLS[i].Contains("https://1drv.ms"))
                            {
                                // Short share links are rewritten into the OneDrive shares API
                                // form: the UTF-8 URL is base64-encoded, "=" padding is trimmed,
                                // "/" becomes "_" and "+" becomes "-", with "u!" in front and
                                // "/root/content" after. The rewritten URL is stored back into the
                                // entry, so a retry uses it directly.
                                string base64Value = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(modelDBEntry.URLS[i]));
                                modelDBEntry.URLS[i] = "https://api.onedrive.com/v1.0/shares/u!" + base64Value.TrimEnd('=').Replace("/", "_").Replace("+", "-") + "/root/content";
                            }

                            AIManagerLogger.logStackTrace("Download from: " + modelDBEntry.URLS[i]);
                            // Cleared before starting the download. AsyncDownloadCompleted is
                            // passed as the completion callback, and the loop below waits until
                            // this flag is true.
                            AsyncDownloadFinished = false;
                            try
                            {
                                // If starting the download throws, the code falls back to the
                                // manual browser path. That copy does not overwrite an existing
                                // file, and it sets the flag to true so the wait loop is skipped.
                                Web.DownloadFileAsync(modelDBEntry.URLS[i], Archive, Cookies, AsyncDownloadCompleted, OCI_DownloadProgress);
                            }
                            catch
                            {
                                if (skipManualDownload)
                                {
                                    throw new ManualDownloadException();
                                }

                                AIManagerLogger.logStackTrace(DateTime.Now.ToString() + " - Start Download via brwoser");
                                System.Windows.MessageBox.Show("AIM is not able to download the file automatically.\n\nYour default browser will now open, so you can download the file manually. AIM will ask you to select the file in the following steps.");

                                Process.Start(new ProcessStartInfo(modelDBEntry.URLS[i].Replace("http://", "https://")) { UseShellExecute = true });

                                System.Windows.MessageBox.Show("Please select your copy of the following file:\n\n" + modelDBEntry.Archives[i]);

                                System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
                                openFileDialog.Filter = modelDBEntry.Archives[i] + "|" + modelDBEntry.Archives[i];

                                switch (openFileDialog.ShowDialog())
                                {
                                    case System.Windows.Forms.DialogResult.OK:
                                        File.Copy(new FileInfo(openFileDialog.FileName).FullName, Path.Combine(AIGAIM_FOLDER_TEMP_MODEL, modelDBEntry.Archives[i]));
                                        break;
                                    case System.Windows.Forms.DialogResult.Cancel:
                                        return;
                                }

                                AsyncDownloadFinished = true;
                            }

                            // Busy-waits, refreshing the progress text from
                            // CurrentDownloadProgress and yielding to the dispatcher. Errors from
                            // the host lookup or status update are ignored so polling continues.
                            while (AsyncDownloadFinished == false)
                            {
                                try
                                {
                                    string hostname = hostDB.findHostForURL(modelDBEntry.URLS[i]).Name;
                                    currentOCIFlightplan.OCIStatusText = "Download " + modelDBEntry.Identifyer + " - " + currentOCIFlightplan.CurrentDownloadProgress.ToString() + "%\n\nProvided by: " + hostname + "\nDeveloped by: " + modelDBEntry.DeveloperName;
                                }
                                catch
                                {

                                }
                                System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(delegate { }));
                            }
                            AIManagerLogger.logStackTrace("Model downloaded");
                        }
                    }
                }
                else
                {
                    AIManagerLogger.logStackTrace("Model already downloaded");
                }

                // The extraction folder is the archive path with .zip or .rar removed, in either
                // case. For example, "Temp\B738.zip" gives "Temp\B738". Replace acts on the whole
                // path, not only the extension.
                string extractPathmodel = Archive.Replace(".zip", "").Replace(".ZIP", "").Replace(".rar", "").Replace(".RAR", "");

                try
                {
                    currentOCIFlightplan.OCIStatusText = "Unzip: " + Archive;
                }
                catch { }

                System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(delegate { }));

                // Archives without subfolders are extracted into their own folder. Archives marked
                // as having subfolders are extracted straight into the temp model folder.
                if (!modelDBEntry.ArchiveHasSubfolders[i])
                {
                    try
                    {
                        Zip.Unzip(Archive, extractPathmodel, false);
                    }
                    catch
                    {
                        AIManagerLogger.logStackTrace("Model needs to be redownloaded");

                        // Archives with this name prefix are kept when extraction fails. Because
                        // the file still exists, the check below then starts no new download.
                        if (!new FileInfo(Archive).Name.StartsWith("ORBX_Pack_"))
                        {
                            File.Delete(Archive);
                        }

                        if (Directory.Exists(extractPathmodel))
                        {
                            Directory.Delete(extractPathmodel, true);
                        }

                        // A download is attempted again only if the archive was actually deleted
                        // and this is not already the retry call.
                        if (!File.Exists(Archive) && redownload)
                            OCI_DownloadModel(modelDBEntry, skipManualDownload, false);
                    }
                }
                else
                {
                    AIManagerLogger.logStackTrace("Changed Path to: " + extractPathmodel);
                    extractPathmodel = Path.Combine(new String[] { AIGAIM_FOLDER_TEMP_MODEL });

                    try
                    {
                        Zip.Unzip(Archive, extractPathmodel, false);
                    }
                    catch
                    {
                        AIManagerLogger.logStackTrace("Model needs to be redownloaded");
                        // In the subfolder case, the failed archive is always deleted before the
                        // optional single retry.
                        File.Delete(Archive);

                        if (redownload)
                            OCI_DownloadModel(modelDBEntry, skipManualDownload, false);
                    }
                }
            }
        }
    }
}
