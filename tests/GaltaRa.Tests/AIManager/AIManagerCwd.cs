using System;
using System.IO;
using Xunit;

namespace GaltaRa.Tests.AIManager
{
    // 001 reads its resources and writes its log relative to the current directory: these tests run alone.
    [CollectionDefinition("AIManagerCwd", DisableParallelization = true)]
    public class AIManagerCwdCollection { }

    static class AIManagerCwd
    {
        /// <summary>
        /// Runs the action with a new temp folder as the current directory
        /// </summary>
        internal static void Run(Action<string> action)
        {
            string dir = Directory.CreateTempSubdirectory("aim").FullName;
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = dir;
            try
            {
                action(dir);
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
                Directory.Delete(dir, true);
            }
        }
    }
}
