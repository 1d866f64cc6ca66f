/*
 * Writes the application log to Log_AIManager.txt in the working directory and rotates it at
 * start-up. initialize should run first. It archives the previous log under a name stamped with
 * its last write time, limits how many archives pile up, and starts a fresh log with the running
 * version. log writes a timestamped block, logStackTrace writes a bare line, and both reopen the
 * file on every call.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace GaltaRa.AIManager.Classes.Util
{
    static class AIManagerLogger
    {
        public static void initialize()
        {
            // The pattern matches both the current log and the archived logs, so the count
            // includes the current file.
            string[] logfiles = Directory.GetFiles(".", "Log_AIManager*");

            int logs = logfiles.Length;

            try
            {

                // With three matching files, the current log is archived and then whichever path
                // GetFiles listed second is deleted.
                if (logs == 3)
                {
                    DateTime created = new FileInfo("Log_AIManager.txt").LastWriteTime;

                    // The archive name appends the last write time as yyyyMMdd_HHmmss, with every
                    // field except the year zero-padded to two digits.
                    File.Move("Log_AIManager.txt", "Log_AIManager" + created.Year.ToString() + created.Month.ToString().PadLeft(2, '0') + created.Day.ToString().PadLeft(2, '0') + "_" + created.Hour.ToString().PadLeft(2, '0') + created.Minute.ToString().PadLeft(2, '0') + created.Second.ToString().PadLeft(2, '0') + ".txt");

                    File.Delete(logfiles[1]);
                }
                else if (logs > 0)
                {
                    DateTime created = new FileInfo("Log_AIManager.txt").LastWriteTime;

                    File.Move("Log_AIManager.txt", "Log_AIManager" + created.Year.ToString() + created.Month.ToString().PadLeft(2, '0') + created.Day.ToString().PadLeft(2, '0') + "_" + created.Hour.ToString().PadLeft(2, '0') + created.Minute.ToString().PadLeft(2, '0') + created.Second.ToString().PadLeft(2, '0') + ".txt");
                }
            }
            catch
            {
                
            }

            try
            {
                // Removes the current log when archiving failed, so a new session does not append
                // to an old log.
                System.IO.File.Delete("Log_AIManager.txt");
            }
            catch { }
            log("Running Version: " + Application.ProductVersion);
        }

        /// <summary>
        /// After any exception it calls itself with attempt + 1, so a message gets at most four
        /// write attempts before it is silently dropped.
        /// </summary>
        public static void log(string message, int attempt = 0)
        {
            try
            {
                StreamWriter w = File.AppendText("Log_AIManager.txt");

                w.Write("\r\nLog Entry : ");

                w.WriteLine("{0} {1}", DateTime.Now.ToLongTimeString(),
                            DateTime.Now.ToLongDateString());

                w.WriteLine("  :");

                w.WriteLine("  :{0}", message);

                w.WriteLine("-------------------------------");

                w.Close();
            }
            catch
            {
                if (attempt < 3)
                    AIManagerLogger.log(message, attempt + 1);
            }
        }

        /// <summary>
        /// Writes the text as-is with no header, using the same four-attempt retry.
        /// </summary>
        public static void logStackTrace(string trace, int attempt = 0)
        {

            try
            {
                StreamWriter w = File.AppendText("Log_AIManager.txt");

                w.WriteLine(trace);


                w.Close();
            }
            catch
            {
                if (attempt < 3)
                    AIManagerLogger.logStackTrace(trace, attempt + 1);
            }
        }
    }
}
