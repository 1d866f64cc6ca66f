/*
 * Keeps the local database package current by comparing the timestamp in its file name with a
 * timestamp reported online. Both stamps are eight date digits, an underscore and four time
 * digits. When the online stamp is strictly later, the old package is deleted, the new zip is
 * downloaded into Resources and extracted over Resources\AIM. All paths are relative to the
 * working directory, and failures in deleting, downloading or extracting are logged or ignored
 * rather than thrown.
 */
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.Utilities.Systems;
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace GaltaRa.AIManager.Classes.Updater
{
    class AIMDatabaseUpdater
    {
        internal static void CheckOnline(string value_online)
        {
            AIManagerLogger.logStackTrace("Online Check - Database");
            string local = LocalVersion();

            // Characters 0–3 are the year, 4–5 the month, 6–7 the day, 8 the underscore, 9–10 the
            // hour and 11–12 the minute. The local stamp is not pattern-checked, so a malformed
            // file name makes Substring or Int32.Parse throw out of this method.
            int local_year = Int32.Parse(local.Substring(0, 4));
            int local_mo = Int32.Parse(local.Substring(4, 2));
            int local_day = Int32.Parse(local.Substring(6, 2));
            int local_hour = Int32.Parse(local.Substring(9, 2));
            int local_minute = Int32.Parse(local.Substring(11, 2));

            DateTime local_version = new DateTime(local_year, local_mo, local_day, local_hour, local_minute, 0);

            AIManagerLogger.logStackTrace("\tLocal: " + local);

            // A null online value only logs the local stamp and does nothing else.
            if (value_online != null)
            {
                if (!Regex.IsMatch(value_online, @"^[0-9]{8}_[0-9]{4}$"))
                {
                    AIManagerLogger.logStackTrace("\tOnline version not recognised");
                    return;
                }

                // The pattern checks digits only, so an impossible value such as month 13 still
                // reaches the DateTime constructor and throws.
                int online_year = Int32.Parse(value_online.Substring(0, 4));
                int online_mo = Int32.Parse(value_online.Substring(4, 2));
                int online_day = Int32.Parse(value_online.Substring(6, 2));
                int online_hour = Int32.Parse(value_online.Substring(9, 2));
                int online_minute = Int32.Parse(value_online.Substring(11, 2));

                DateTime online_version = new DateTime(online_year, online_mo, online_day, online_hour, online_minute, 0);

                AIManagerLogger.logStackTrace("\tOnline: " + value_online);

                // Equal stamps never trigger an update; only a strictly newer online stamp does.
                if ((online_version - local_version).TotalMilliseconds > 0)
                {
                    try
                    {
                        // The old package is removed before the download. If the download then
                        // fails, no versioned zip may remain, and the next LocalVersion call
                        // returns its fallback stamp, so the next check tries again.
                        System.IO.File.Delete(@"Resources\LANVORA_AIMDatabases_" + local + ".zip");
                    }
                    catch { }

                    AIManagerLogger.logStackTrace("\tPerform update");
                    string url = Properties.Settings.Default.Server_FilesURL + Properties.Resources.SERVER_AIMDB_RELATIVEPATH + "LANVORA_AIMDatabases_" + value_online + ".zip";

                    AIManagerLogger.logStackTrace(url);

                    try
                    {
                        Web.DownloadFile(url, @"Resources\LANVORA_AIMDatabases_" + value_online + ".zip", "", false);

                        // Extraction overwrites existing files in Resources\AIM.
                        Zip.UnZipWithOverwrite(@"Resources\LANVORA_AIMDatabases_" + value_online + ".zip", @"Resources\AIM");
                        AIManagerLogger.logStackTrace("Updated");
                    }
                    catch (Exception ex)
                    {
                        AIManagerLogger.logStackTrace("Updated failed");
                        AIManagerLogger.logStackTrace(ex.Message);
                        AIManagerLogger.logStackTrace(ex.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the stamp from the first matching package file the enumeration yields. It
        /// returns the fallback stamp when no file exists, when the Resources folder is missing, or
        /// when the name has too few underscore parts. For a name ending in
        /// _&lt;date&gt;_&lt;time&gt;.zip, the third and fourth underscore parts give date_time
        /// with the extension cut off.
        /// </summary>
        internal static string LocalVersion()
        {
            string version = @"19000101_0000";

            try
            {
                foreach (string path in Directory.EnumerateFiles("Resources", "LANVORA_AIMDatabases_*"))
                {
                    string filename = new FileInfo(path).Name;

                    version = filename.Split('_')[2] + "_" + filename.Split('_')[3].Split('.').First();

                    break;
                }
                return version;
            }
            catch { }

            return version;
        }
    }
}
