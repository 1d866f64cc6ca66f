/*
 * Appends timestamped entries and raw stack traces to one text file beside the executing assembly.
 * initialize deletes that file so a run starts fresh; both writers append to it and, on any
 * exception, retry by recursion, then drop the text silently.
 */
using System;
using System.IO;
using System.Reflection;

namespace GaltaRa.Textures
{
    public static class TextureLogger
    {
        /// <summary>
        /// Resolves to the directory holding the executing assembly, not the process working
        /// directory.
        /// </summary>
        static string filename = Path.Combine(new System.IO.FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName, @"Log_Texture.txt");

        const int maxAttempts = 5;

        public static void initialize()
        {
            File.Delete(filename);
        }

        public static void log(string message)
        {
            log(message, 1);
        }

        static void log(string message, int attempt)
        {
            try
            {
            // The writer is disposed on exception too, so a retry can open the file again.
            using StreamWriter sw = File.AppendText(filename);
            sw.Write("\r\nLog Entry : ");
            sw.WriteLine("{0} {1}", DateTime.Now.ToLongTimeString(),DateTime.Now.ToLongDateString());
            sw.WriteLine("  :");
            sw.WriteLine("  :{0}", message);
            sw.WriteLine("-------------------------------");
 
            sw.Close();
            }
			catch
			{
				// Attempts count from 1, so with maxAttempts at 5 there are at most five tries
				// before the message is lost.
				if (attempt < maxAttempts)
					log(message, attempt + 1);
			}

        }
		
		        public static void logStackTrace(string trace)
        {
            logStackTrace(trace, 1);
        }

        static void logStackTrace(string trace, int attempt)
        {
			try
			{
            using StreamWriter sw = File.AppendText(filename);
            // Written as-is with no header or timestamp, so it reads as part of the entry before
            // it.
            sw.WriteLine(trace);
            sw.Close();
			}
			catch
			{
				if (attempt < maxAttempts)
					logStackTrace(trace, attempt + 1);
			}
        }

    }
}
