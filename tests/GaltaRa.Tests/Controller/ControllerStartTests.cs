/*
 * Runs parts of AIManagerController against simulator folders and settings built under a temporary
 * root. It covers the settings defaults, loadP3DData reading config files under PROGRAMDATA,
 * loadMSFSData reading community packages, the AIGAIMAddonPresent check and OCI_UpdateMSFSPackage.
 * The controller is made without its constructor, and its private loaders are invoked by name
 * through reflection, so renaming them breaks these tests only at run time. The two simulator path
 * settings are captured when the instance is made and restored in Dispose. PROGRAMDATA is swapped
 * only around each P3D load.
 */
using GaltaRa.AIManager.Controller;
using GaltaRa.AIManager.Properties;
using GaltaRa.Common.MSFS2020.Packages;
using GaltaRa.Utilities.FlightSimulator;
using System;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xunit;

namespace GaltaRa.Tests.Controller
{
    /// <summary>
    /// The start of the controller on simulator folders made here: the settings it reads, the P3D
    /// configuration with its add-ons, the MSFS packages, the OCI add-on detection and the MSFS
    /// package update. The settings and PROGRAMDATA are process-wide, so these run in the lone
    /// "Online" collection. setOCIPaths cannot run here: both setOCIPathsP3D and setOCIPathsMSFS
    /// hold a MessageBox, and without WPF neither method compiles.
    /// </summary>
    [Collection("Online")]
    public class ControllerStartTests : IDisposable
    {
        /// <summary>
        /// Every test builds its folders under this root, and Dispose deletes it whole.
        /// </summary>
        readonly string root = Directory.CreateTempSubdirectory("aim-start").FullName;
        /// <summary>
        /// Field initializers run before each test changes these settings, so Dispose can restore
        /// the values that were there before.
        /// </summary>
        readonly string savedPath = Settings.Default.FlightSimulator_Path;
        readonly string savedPackagePath = Settings.Default.FlightSimulator_MSFS_PackagePath;

        public void Dispose()
        {
            Settings.Default.FlightSimulator_Path = savedPath;
            Settings.Default.FlightSimulator_MSFS_PackagePath = savedPackagePath;
            Directory.Delete(root, true);
        }

        // The constructor opens the windows: the controller is made without it, with the simulator chosen.
        static AIManagerController controllerFor(FSType fs)
        {
            AIManagerController controller = (AIManagerController)RuntimeHelpers.GetUninitializedObject(typeof(AIManagerController));
            controller.FS_Selected = fs;
            return controller;
        }

        static void call(AIManagerController controller, string method)
        {
            // This finds a parameterless private instance method by name. If GetMethod returns
            // null, the Invoke call throws, so a renamed method fails the test.
            typeof(AIManagerController).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(controller, null);
        }

        // The library joins its config paths with "\": on Linux these are file names in PROGRAMDATA.
        static void loadP3DData(AIManagerController controller, string programData)
        {
            // The variable is process-wide, so it is restored in finally even when the load
            // throws.
            string saved = Environment.GetEnvironmentVariable("PROGRAMDATA");
            Environment.SetEnvironmentVariable("PROGRAMDATA", programData);
            try
            {
                call(controller, "loadP3DData");
            }
            finally
            {
                Environment.SetEnvironmentVariable("PROGRAMDATA", saved);
            }
        }

        static void write(string file, string content)
        {
            // The parent folder is created first, so any nested path can be written in one call.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, content);
        }

        static void writePackage(string dir, string title, params string[] files)
        {
            foreach (string f in files)
                write(Path.Combine(dir, f), "x");
            // The manifest supplies the title, which is what the OCI check compares. layout.json
            // lists every file with a size and date.
            write(Path.Combine(dir, "manifest.json"), "{\"title\":\"" + title + "\",\"creator\":\"me\",\"package_version\":\"1.0.0\"}");
            write(Path.Combine(dir, "layout.json"), "{\"content\":[" + string.Join(",", files.Select(f => "{\"path\":\"" + f + "\",\"size\":1,\"date\":0}")) + "]}");
        }

        [Fact]
        public void SettingsDefaults_ConvertToTheTypesTheCodeReads()
        {
            (string name, Type type)[] read =
            {
                ("AIM_MSFS_ONLYLOADOCI", typeof(bool)), ("AIM_RecompileAirportsInNonOCIFlightplans", typeof(bool)), ("AIM_UserID", typeof(int)),
                ("FlightSimulator_MSFS_PackagePath", typeof(string)), ("FlightSimulator_Path", typeof(string)), ("FlightSimulator_Version", typeof(string)),
                ("Flightplan_Compiler_Activity_Min", typeof(int)), ("Flightplan_Compiler_Activity_Max", typeof(int)), ("Flightplan_Compiler_UseALRAZO", typeof(bool)),
                ("InstalledFlightplans_DatabaseOnly", typeof(bool)), ("LastDownloadpath", typeof(string)), ("OCIOnly", typeof(bool)),
                ("OCI_LastValidPath_MSFS", typeof(string)), ("OCI_LastValidPath_P3D", typeof(string)), ("OCI_MANUALDOWNLOADS_ALLOW", typeof(bool)),
                ("OCI_MSFS_DISABLESERVICES", typeof(bool)), ("OCI_MSFS_Use2048Texture", typeof(bool)), ("OCI_ONLYFREEWARE", typeof(bool)),
                ("OCI_UseGVPFile", typeof(bool)), ("Server_FilesURL", typeof(string)), ("Server_S3ServiceURL", typeof(string)),
            };
            foreach ((string name, Type type) in read)
            {
                SettingsProperty property = Settings.Default.Properties[name];
                Assert.Equal(type, property.PropertyType);
                // Each default is stored as a string and must convert through the invariant
                // converter into the type the code reads. A malformed "True" or number fails here
                // rather than at start-up.
                Assert.IsType(type, TypeDescriptor.GetConverter(type).ConvertFromInvariantString((string)property.DefaultValue));
            }
            // The compiler draws the activity from Random(min, max + 1), in percent.
            int min = int.Parse((string)Settings.Default.Properties["Flightplan_Compiler_Activity_Min"].DefaultValue, CultureInfo.InvariantCulture);
            int max = int.Parse((string)Settings.Default.Properties["Flightplan_Compiler_Activity_Max"].DefaultValue, CultureInfo.InvariantCulture);
            // Together these checks hold 1 <= min <= max <= 100. If min were above max, the upper
            // bound max + 1 could fall below min, which Random rejects.
            Assert.InRange(min, 1, max);
            Assert.InRange(max, min, 100);
        }

        [Fact]
        public void LoadP3DData_ReadsTheAddonsCfg_AndFindsTheOCIAddonUntilItIsRemoved()
        {
            string programData = Path.Combine(root, "programdata");
            string fs = Path.Combine(root, "P3D");
            string oci = Path.Combine(root, "OCI", "OCI-Configuration");
            string aircraft = Path.Combine(root, "OCI", "SimObjects", "Airplanes");
            Directory.CreateDirectory(aircraft);
            // scenery.cfg and simobjects.cfg give folders relative to the simulator path.
            // add-ons.cfg points at the OCI configuration folder, whose add-on.xml adds the
            // aircraft folder as an absolute path.
            write(Path.Combine(programData, "Lockheed Martin\\Prepar3D v6\\scenery.cfg"), "[Area.001]\r\nTitle=World\r\nLocal=Scenery\\World\r\nActive=TRUE\r\n");
            write(Path.Combine(programData, "Lockheed Martin\\Prepar3D v6\\simobjects.cfg"), "[Entry.0]\r\nPath=SimObjects\\Airplanes\r\n");
            write(Path.Combine(programData, "Lockheed Martin\\Prepar3D v6\\add-ons.cfg"), "[Package.0]\r\nPATH=" + oci + "\r\nTITLE=" + Resources.AIGAIM_OCI_ADDON_NAME + "\r\n");
            write(oci + "\\add-on.xml", "<SimBase.Document Type=\"AddOnXml\" version=\"4,0\" id=\"add-on\"><AddOn.Name>" + Resources.AIGAIM_OCI_ADDON_NAME
                + "</AddOn.Name><AddOn.Component><Category>SimObjects</Category><Path>" + aircraft + "</Path></AddOn.Component></SimBase.Document>");
            // The simulator path is read from settings, and relative config entries are joined to
            // it with a backslash.
            Settings.Default.FlightSimulator_Path = fs;
            AIManagerController controller = controllerFor(FSType.P3Dv6);
            loadP3DData(controller, programData);

            // The simobjects.cfg entry comes first, joined to the simulator path, and the add-on's
            // absolute aircraft folder follows it.
            Assert.Equal(new[] { fs + "\\SimObjects\\Airplanes", aircraft }, controller.SimConfig.SimObjectDirectories);
            Assert.True(controller.AIGAIMAddonPresent());

            // Removing the add-on (as OCI_RemoveAddon does) is seen at once, without loading again.
            controller.p3dconfig.ProgramDataAddon.remove(controller.P3D_Addons.Single());
            Assert.False(controller.AIGAIMAddonPresent());
        }

        [Fact]
        public void LoadP3DData_OnFSX_ReadsTheSceneryCfgTheAirportStepNeeds()
        {
            string programData = Path.Combine(root, "programdata");
            // Only scenery.cfg exists for FSX, so the load must not depend on simobjects.cfg or
            // add-ons.cfg.
            write(Path.Combine(programData, "Microsoft\\FSX\\scenery.cfg"), "[Area.001]\r\nTitle=World\r\nLocal=Scenery\\World\r\nActive=TRUE\r\n");
            Settings.Default.FlightSimulator_Path = Path.Combine(root, "FSX");
            AIManagerController controller = controllerFor(FSType.FSX);
            loadP3DData(controller, programData);

            Assert.Equal(new[] { Path.Combine(root, "FSX") + "\\Scenery\\World" }, controller.SimConfig.SceneryDirectories);
            // With no simobjects entries for FSX, the list is empty rather than null.
            Assert.Empty(controller.SimConfig.SimObjectDirectories);
        }

        [Fact]
        public void LoadMSFSData_ReadsThePackages_AndFindsTheOCIPackageByTitleOnceItIsThere()
        {
            // The package path setting is the parent of Community, and each package folder is
            // found inside Community.
            writePackage(Path.Combine(root, "Community", "other"), "Other", "SimObjects/Airplanes/a/aircraft.cfg");
            Settings.Default.FlightSimulator_MSFS_PackagePath = root;
            AIManagerController controller = controllerFor(FSType.MSFS2020);

            call(controller, "loadMSFSData");
            Assert.False(controller.AIGAIMAddonPresent());

            // As setupAddonForMSFS does: the package is written, then the packages are read again.
            writePackage(Path.Combine(root, "Community", "oci"), Resources.AIGAIM_OCI_ADDON_NAME_BETA, "SimObjects/Airplanes/b/aircraft.cfg");
            // The second load rebuilds the package list instead of adding to it, which gives two
            // packages rather than three.
            call(controller, "loadMSFSData");

            Assert.True(controller.AIGAIMAddonPresent());
            Assert.Equal(2, controller.MSFS_Packages.Count);
            // Each package contributes its SimObjects/Airplanes folder. The list is sorted so the
            // comparison does not depend on the order in which packages are read.
            Assert.Equal(new[] { Path.Combine(root, "Community", "oci", "SimObjects", "Airplanes"), Path.Combine(root, "Community", "other", "SimObjects", "Airplanes") },
                controller.SimConfig.SimObjectDirectories.OrderBy(n => n));
        }

        [Fact]
        public void OCI_UpdateMSFSPackage_ListsAnInstalledBGL_SoTheNextLoadFindsItsScenery()
        {
            string oci = Path.Combine(root, "Community", "oci");
            writePackage(oci, Resources.AIGAIM_OCI_ADDON_NAME_BETA, "SimObjects/Airplanes/b/aircraft.cfg");
            Settings.Default.FlightSimulator_MSFS_PackagePath = root;
            AIManagerController controller = controllerFor(FSType.MSFS2020);
            // The update works on this package, so it is set by hand here as the constructor is
            // skipped.
            controller.aigaim_package = new Package(oci);
            // This bgl sits in the package's scenery folder but is not yet listed in layout.json.
            write(Path.Combine(oci, "Scenery", "World", "scenery", "Traffic_ABC.bgl"), "12345");

            // The update lists the new bgl in the package, and the load that follows then takes
            // its folder as a scenery directory.
            controller.OCI_UpdateMSFSPackage();
            call(controller, "loadMSFSData");

            Assert.Equal(new[] { Path.Combine(oci, "Scenery", "World", "scenery") }, controller.SimConfig.SceneryDirectories);
        }
    }
}
