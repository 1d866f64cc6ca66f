using GaltaRa.Utilities.FlightSimulator;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GaltaRa.Common.FlightSimulator
{
    /// <summary>
    /// Finds the simulators installed on this machine: FSX and Prepar3D through the install path
    /// their setup writes to the registry (Windows only), MSFS 2020 through the UserCfg.opt of its
    /// Microsoft Store or Steam edition. Only folders that exist are listed.
    /// </summary>
    public static class InstalledFSVersions
    {
        public static List<InstalledFSVersion> Get()
        {
            List<InstalledFSVersion> versions = new List<InstalledFSVersion>();

            if (OperatingSystem.IsWindows())
            {
                addFromRegistry(versions, FSType.FSX, @"SOFTWARE\Microsoft\Microsoft Games\Flight Simulator\10.0", "SetupPath");
                addFromRegistry(versions, FSType.FSXSE, @"SOFTWARE\DovetailGames\FSX", "install_path");
                addFromRegistry(versions, FSType.P3Dv1, @"SOFTWARE\Lockheed Martin\Prepar3D", "SetupPath");
                addFromRegistry(versions, FSType.P3Dv2, @"SOFTWARE\Lockheed Martin\Prepar3D v2", "SetupPath");
                addFromRegistry(versions, FSType.P3Dv3, @"SOFTWARE\Lockheed Martin\Prepar3D v3", "SetupPath");
                addFromRegistry(versions, FSType.P3Dv4, @"SOFTWARE\Lockheed Martin\Prepar3D v4", "SetupPath");
                addFromRegistry(versions, FSType.P3Dv5, @"SOFTWARE\Lockheed Martin\Prepar3D v5", "SetupPath");
                addFromRegistry(versions, FSType.P3Dv6, @"SOFTWARE\Lockheed Martin\Prepar3D v6", "SetupPath");
            }

            // Microsoft Store edition, then Steam edition.
            addFromUserCfg(versions, FSType.MSFS2020, Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Packages", "Microsoft.FlightSimulator_8wekyb3d8bbwe", "LocalCache", "UserCfg.opt"));
            addFromUserCfg(versions, FSType.MSFS2020, Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Microsoft Flight Simulator", "UserCfg.opt"));

            return versions;
        }

        /// <summary>
        /// Looks in the 64-bit and the 32-bit view of HKLM (32-bit setups write below
        /// Wow6432Node).
        /// </summary>
        [System.Runtime.Versioning.SupportedOSPlatform("windows")]
        static void addFromRegistry(List<InstalledFSVersion> versions, FSType type, string key, string valueName)
        {
            foreach (RegistryView view in new[] { RegistryView.Registry64, RegistryView.Registry32 })
            {
                try
                {
                    using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                    using (RegistryKey subKey = baseKey.OpenSubKey(key))
                    {
                        string path = subKey?.GetValue(valueName) as string;
                        if (!string.IsNullOrWhiteSpace(path) && Directory.Exists(path))
                        {
                            versions.Add(new InstalledFSVersion() { FSType = type, Location = path.TrimEnd('\\') });
                            return;
                        }
                    }
                }
                catch (Exception)
                {
                    // No access to the key: this simulator counts as not installed.
                }
            }
        }

        /// <summary>
        /// UserCfg.opt holds the line: InstalledPackagesPath "D:\MSFS"
        /// </summary>
        static void addFromUserCfg(List<InstalledFSVersion> versions, FSType type, string userCfg)
        {
            if (!File.Exists(userCfg))
            {
                return;
            }

            string line = File.ReadLines(userCfg).FirstOrDefault(n => n.TrimStart().StartsWith("InstalledPackagesPath"));
            if (line == null)
            {
                return;
            }

            string packagePath = line.Trim().Substring("InstalledPackagesPath".Length).Trim().Trim('"');
            if (Directory.Exists(packagePath))
            {
                versions.Add(new InstalledFSVersion() { FSType = type, Location = Path.GetDirectoryName(userCfg), PackageLocation = packagePath });
            }
        }
    }
}
