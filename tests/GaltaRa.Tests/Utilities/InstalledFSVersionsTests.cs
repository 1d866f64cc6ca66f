/*
 * Checks, on Linux only, that InstalledFSVersions.Get finds an MSFS Store install from its
 * UserCfg.opt alone. The test builds a fake local application data tree in a temp folder and
 * points the process at it. It expects exactly one install, whose package location is the path
 * named in the file and whose location is the LocalCache folder.
 */
using System;
using System.IO;
using System.Linq;
using GaltaRa.Common.FlightSimulator;
using GaltaRa.Utilities.FlightSimulator;
using Xunit;

namespace GaltaRa.Tests.Utilities
{
    // The test changes process-wide environment variables: it runs alone.
    [CollectionDefinition("AppDataFolders", DisableParallelization = true)]
    public class AppDataFoldersCollection { }

    [Collection("AppDataFolders")]
    public class InstalledFSVersionsTests
    {
        /// <summary>
        /// On Linux the application data folders follow XDG_DATA_HOME / XDG_CONFIG_HOME, so the
        /// test points them at a temp dir holding an MSFS Store edition UserCfg.opt.
        /// </summary>
        [Fact]
        public void Get_FindsMSFSThroughItsUserCfg()
        {
            // On other systems the test returns at once and is reported as passed.
            if (!OperatingSystem.IsLinux())
            {
                return;
            }
            string dir = Directory.CreateTempSubdirectory().FullName;
            string packages = Path.Combine(dir, "MSFS Packages");
            Directory.CreateDirectory(Path.Combine(packages, "Community"));
            string cache = Path.Combine(dir, "local", "Packages", "Microsoft.FlightSimulator_8wekyb3d8bbwe", "LocalCache");
            Directory.CreateDirectory(cache);
            // The InstalledPackagesPath line is the only part of the file the test checks; the
            // path is written in quotes and is expected back without them.
            File.WriteAllText(Path.Combine(cache, "UserCfg.opt"), "Version 66\r\n{Graphics\r\n}\r\nInstalledPackagesPath \"" + packages + "\"\r\n");

            // The old values are saved so the finally block can restore them, and restoring null
            // removes a variable that was unset before.
            string oldData = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            string oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            try
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(dir, "local"));
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(dir, "roaming"));

                // Single fails on zero or several results, so the empty roaming folder must add no
                // other install.
                InstalledFSVersion msfs = InstalledFSVersions.Get().Single();

                Assert.Equal(FSType.MSFS2020, msfs.FSType);
                Assert.Equal(packages, msfs.PackageLocation);
                Assert.Equal(cache, msfs.Location);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldData);
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfig);
            }
        }
    }
}
