using System;
using System.IO;
using System.Reflection;

namespace GaltaRa.Common.Logger
{
    /// <summary>
    /// Log of the common libraries, one text file beside this assembly. A failed write is retried
    /// a few times and then dropped, so logging never throws to the caller.
    /// </summary>
    public static class CommonLogger
    {
        static string filename = Path.Combine(new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName, "Log_Common.txt");

        const int maxAttempts = 5;

        public static void log(string message, int attempt = 1)
        {
            try
            {
                using (StreamWriter w = File.AppendText(filename))
                {
                    w.Write("\r\nLog Entry : ");
                    w.WriteLine("{0} {1}", DateTime.Now.ToLongTimeString(), DateTime.Now.ToLongDateString());
                    w.WriteLine("  :");
                    w.WriteLine("  :{0}", message);
                    w.WriteLine("-------------------------------");
                }
            }
            catch
            {
                if (attempt < maxAttempts)
                    log(message, attempt + 1);
            }
        }

        public static void logStackTrace(string trace, int attempt = 1)
        {
            try
            {
                using (StreamWriter w = File.AppendText(filename))
                {
                    w.WriteLine(trace);
                }
            }
            catch
            {
                if (attempt < maxAttempts)
                    logStackTrace(trace, attempt + 1);
            }
        }
    }
}
