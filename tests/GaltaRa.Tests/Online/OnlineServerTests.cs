using GaltaRa.AIManager.Classes.Crawler;
using GaltaRa.AIManager.Classes.OnlineFlightplans;
using GaltaRa.AIManager.Classes.OnlineFlightplans.Developer;
using GaltaRa.AIManager.Classes.Updater;
using GaltaRa.AIManager.Controller;
using GaltaRa.AIManager.Properties;
using GaltaRa.Utilities.FlightSimulator;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xunit;

namespace GaltaRa.Tests.Online
{
    // The settings are process-wide and CheckOnline works in the current directory: these tests run alone.
    [CollectionDefinition("Online", DisableParallelization = true)]
    public class OnlineCollection { }

    /// <summary>
    /// Each test fills a temp folder, serves it with the online stand-in on a free 127.0.0.1 port and
    /// points the two server settings at it (the bucket "flightplan-files" is a subfolder).
    /// </summary>
    [Collection("Online")]
    public class OnlineServerTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own temp folder, and xUnit makes a new instance for every
        /// test, so one test never sees another's files.
        /// </summary>
        readonly string folder = Directory.CreateTempSubdirectory("online").FullName;
        readonly HttpListener server;
        readonly string files;

        public OnlineServerTests()
        {
            int port;
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = OnlineServer.Program.Start(folder, port);
            files = "http://127.0.0.1:" + port + "/flightplan-files/";
            // The S3 setting is the bare host. The files setting adds the bucket path and the
            // trailing slash that the expected URLs below are built from.
            Settings.Default.Server_S3ServiceURL = "http://127.0.0.1:" + port;
            Settings.Default.Server_FilesURL = files;
        }

        public void Dispose()
        {
            server.Close();
            // An IOException while deleting is swallowed, so a file still held open does not turn
            // a passed test into a failure.
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        byte[] put(string key, string content)
        {
            string path = Path.Combine(folder, "flightplan-files", key);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return File.ReadAllBytes(path);
        }

        byte[] putZip(string key, string entry, string content)
        {
            string path = Path.Combine(folder, "flightplan-files", key);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Create mode starts a new archive holding the one named entry. Both usings close
            // before the bytes are read, since the archive is only complete once it is disposed.
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            using (StreamWriter w = new StreamWriter(zip.CreateEntry(entry).Open()))
            {
                w.Write(content);
            }
            return File.ReadAllBytes(path);
        }

        [Fact]
        public void Crawl_ListsPlansSplashScreensAndDatabaseVersion_WithoutArchivedOrInactive()
        {
            put("Resources/AIM_data/Database/LANVORA_AIMDatabases_20240301_1200.zip", "db");
            put("Resources/AIM_data/Splashscreens/P3D/splash1.png", "png");
            put("Resources/AIM_data/Splashscreens/P3D/inactive/old.png", "png");
            put("Resources/AIM_data/Splashscreens/MSFS/msfs.png", "png");
            put("Flightplans/LANVORA/LANVORA_ABC_Summer_2023.zip", "zip");
            // Archived: a newer season that would replace the current plan if it were listed.
            put("Flightplans/LANVORA/archive/LANVORA_ABC_Summer_2024.zip", "zip");
            put("Flightplans/Other/XYZ_DEF_Winter_2023.zip", "zip");
            put("Flightplans/Other/archive/XYZ_GHI_Winter_2022.zip", "zip");

            // The constructor performs the crawl, and the assertions read its results straight
            // after it returns.
            CrawlController crawl = new CrawlController(FSType.P3Dv5);

            // The version is the file name's last two underscore parts without .zip: 20240301_1200
            // from LANVORA_AIMDatabases_20240301_1200.zip.
            Assert.Equal("20240301_1200", crawl.onlineAIMDatabaseVersion);
            // For P3Dv5 only the P3D splash folder counts, and its inactive subfolder is left out,
            // so of three images only splash1.png is listed, as a full files URL.
            Assert.Equal(new[] { files + "Resources/AIM_data/Splashscreens/P3D/splash1.png" }, crawl.splashscreens);
            // Plans in archive subfolders are not listed, so each airline appears once: ABC from
            // the current 2023 plan and DEF from the Other folder.
            Assert.Equal(new[] { "ABC", "DEF" }, crawl.OnlineFlightplans.Select(n => n.Airline).OrderBy(n => n));
            OnlineFlightplan abc = crawl.OnlineFlightplans.Single(n => n.Airline == "ABC");
            Assert.Equal(files + "Flightplans/LANVORA/LANVORA_ABC_Summer_2023.zip", abc.URL);
            Assert.Equal(2023, abc.Season.Year);
            // The developer comes from the file name's first part, XYZ, not from the folder name
            // Other.
            Assert.Equal("XYZ", crawl.OnlineFlightplans.Single(n => n.Airline == "DEF").Developer);
        }

        [Fact]
        public void MSFSLibraryVersions_AreReadFromTheListedZipNames()
        {
            put("Resources/OCI/MSFS/VisualLibrary/galtara-aim-visuallibrary_1.2.3.zip", "zip");
            put("Resources/OCI/MSFS/ModelBehavior/galtara-aim-modelbehavior_0.9.1.zip", "zip");

            Assert.Equal("1.2.3", LANVORAFilesCrawler.GetOnlineMSFSVisualLibVersion());
            Assert.Equal("0.9.1", LANVORAFilesCrawler.GetOnlineMSFSModelBehaviorVersion());
        }

        [Fact]
        public void OCIReadyPlan_FourPartNameWithSeasonRange_TakesFirstYearAndVersion()
        {
            // The name splits into XYZ, DEF, Winter, 2023-24 and 2. The season range gives its
            // first year, and the fifth part becomes the version.
            OnlineOCIReadyFlightplan plan = new OnlineOCIReadyFlightplan(files + "x.zip", "XYZ_DEF_Winter_2023-24_2.zip", "XYZ");

            Assert.Equal(2023, plan.Season.Year);
            Assert.Equal(2.0, plan.Version);
        }

        [Fact]
        public void DatabaseUpdater_DownloadsAndUnpacksNewerDatabase()
        {
            putZip("Resources/AIM_data/Database/LANVORA_AIMDatabases_20240301_1200.zip", "Airports.xml", "<Airports />");
            // The work folder gets a Resources subfolder before the call, and the updater's output
            // is looked for below it.
            string work = Directory.CreateDirectory(Path.Combine(folder, "work")).FullName;
            Directory.CreateDirectory(Path.Combine(work, "Resources"));
            // CheckOnline works relative to the current directory, which is process-wide. The
            // finally puts it back even if the call throws, so later tests do not run inside a
            // folder that Dispose deletes.
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = work;
            try
            {
                AIMDatabaseUpdater.CheckOnline("20240301_1200");
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }

            Assert.Equal("<Airports />", File.ReadAllText(Path.Combine(work, @"Resources\AIM", "Airports.xml")));
        }

        [Fact]
        public void FlightplanDownload_SavesTheZipAndMarksThePlanDownloaded()
        {
            byte[] zip = putZip("Flightplans/LANVORA/LANVORA_ABC_Summer_2023.zip", "Traffic_ABC.txt", "AC#1");
            OnlineOCIReadyFlightplan plan = new OnlineOCIReadyFlightplan(files + "Flightplans/LANVORA/LANVORA_ABC_Summer_2023.zip", "LANVORA_ABC_Summer_2023.zip", "LANVORA");
            string target = Path.Combine(folder, "LANVORA_ABC_Summer_2023.zip");
            // The controller's constructor opens the windows; download needs only its WebClient.
            AIManagerController controller = (AIManagerController)RuntimeHelpers.GetUninitializedObject(typeof(AIManagerController));
            controller.WebClient = new WebClient();

            // download is private, so it is found and called by reflection with the plan and the
            // target file. Any exception it throws arrives wrapped in a TargetInvocationException.
            typeof(AIManagerController).GetMethod("download", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(controller, new object[] { plan, target });

            // The saved file must match the zip bytes as stored on disk, and the plan must record
            // where it went.
            Assert.Equal(zip, File.ReadAllBytes(target));
            Assert.True(plan.Downloaded);
            Assert.Equal(target, plan.DownloadLocation);
        }
    }
}
