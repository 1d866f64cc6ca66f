using GaltaRa.AIManager.Classes.InstalledFlightplans;
using GaltaRa.AIManager.Classes.Parser;
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.AIManager.Controller;
using GaltaRa.Common.FlightSimulator.Flightplans;
using GaltaRa.Common.FlightSimulator.SimObjects;
using GaltaRa.Common.FlightSimulator.SimObjects.ESP;
using GaltaRa.Common.FlightSimulator.SimObjects.OCI;
using GaltaRa.Common.Flightplans;
using GaltaRa.Common.Flightplans.Configuration;
using GaltaRa.Common.Flightplans.Configuration.Enum;
using GaltaRa.Common.Flightplans.Database;
using GaltaRa.Databases.Airports;
using GaltaRa.Databases.Combined;
using GaltaRa.TrafficTools;
using GaltaRa.Utilities.FlightSimulator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xunit;

namespace GaltaRa.Tests.AIManager
{
    /// <summary>
    /// The controller's search helpers on plans and aircraft the tests write; the controller is
    /// created without its constructor and given only the fields each helper reads.
    /// </summary>
    [Collection("AIManagerCwd")]
    public class ControllerRulesTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own temporary folder
        /// and its own bare controller, and fields set in one test never reach another.
        /// </summary>
        readonly string dir = Directory.CreateTempSubdirectory("aimctrl").FullName;
        readonly AIManagerController controller = (AIManagerController)RuntimeHelpers.GetUninitializedObject(typeof(AIManagerController));

        public void Dispose()
        {
            // The delete is recursive, so the traffic files, databases and SimObject folders a
            // test wrote are all removed with the folder.
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// A traffic file of the compiler stand-in, loaded and identified as the program does
        /// </summary>
        internal static InstalledFlightplan trafficFile(string dir, string name, string flightplans)
        {
            // The file holds one aircraft, AC#1, titled Airbus A320-200 Lufthansa, then the
            // airports EDDF and EDDM, then the given [Flightplans] lines. Each of those lines is
            // one aircraft record, and its second field is the registration, e.g. D-AIZA.
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, "TRAFFIC-STANDIN\nAIFP=False\n[Aircraft]\nAC#1,450,\"Airbus A320-200 Lufthansa\"\n[Airports]\n" +
                "EDDF,N50* 1.98',E8* 32.57',364\nEDDM,N48* 21.23',E11* 47.17',1487\n[Flightplans]\n" + flightplans);
            File.WriteAllText(Path.Combine(dir, "Airports.csv"), "EDDF;EDDF;EDDF;EDDF;EDDF;EDDF;Frankfurt am Main;Europe/Berlin\n");
            Flightplan_Installed plan = FlightplanLoader.LoadFromBGL(combinedDB(dir), new AirportDB(Path.Combine(dir, "Airports.csv")), path, FSType.P3Dv5);
            // The file's FileInfo is passed in, so the test file names, such as
            // Traffic_LANVORA_DLH_Summer_2023.bgl, are part of the input.
            return FilenameAnalyer.IdentifyDeveloper(new FileInfo(path), plan);
        }

        /// <summary>
        /// Writes an empty model list and two aircraft types, A320 and B738, so the type lookups
        /// below resolve against these two only. Both JSON files in dir are overwritten on every
        /// call.
        /// </summary>
        internal static CombinedDB combinedDB(string dir)
        {
            File.WriteAllText(Path.Combine(dir, "Models.json"), "[]");
            File.WriteAllText(Path.Combine(dir, "Aircraft.json"), "[ { \"AviationDBEntry\": { \"Title\": { \"Code\": \"A320\", \"Name\": \"Airbus A320\" } } }," +
                " { \"AviationDBEntry\": { \"Title\": { \"Code\": \"B738\", \"Name\": \"Boeing 737-800\" } } } ]");
            return new CombinedDB(Path.Combine(dir, "Models.json"), Path.Combine(dir, "Aircraft.json"));
        }

        [Fact]
        public void DoubleRegistrations_RepeatsListedExceptionsAndEmptySlotsSkipped()
        {
            // The null first slot checks that empty slots are skipped. D-AIZA appears in the DLH
            // and the EWG file, and D-AIZB in the DLH and the CSEP file.
            controller.InstalledFlightplans = new ObservableCollection<InstalledFlightplan>
            {
                null,
                trafficFile(dir, "Traffic_LANVORA_DLH_Summer_2023.bgl", "AC#1,D-AIZA,100%,24Hr,IFR,06:00,07:05,330,F,0100,EDDM,08:00,09:05,330,F,0101,EDDF\nAC#1,D-AIZB,100%,24Hr,IFR,06:00,07:05,330,F,0200,EDDM,08:00,09:05,330,F,0201,EDDF\n"),
                trafficFile(dir, "Traffic_LANVORA_EWG_Summer_2023.bgl", "AC#1,D-AIZA,100%,24Hr,IFR,10:00,11:05,330,F,0300,EDDM,12:00,13:05,330,F,0301,EDDF\n"),
                trafficFile(dir, "Traffic_CSEP.bgl", "AC#1,D-AIZB,100%,24Hr,IFR,10:00,11:05,330,F,0400,EDDM,12:00,13:05,330,F,0401,EDDF\n"),
            };

            List<Registration> doubles = controller.checkDoubleRegistration();

            // Only D-AIZA is reported; as the test name says, D-AIZB's repeat in the CSEP file
            // counts as a listed exception.
            Assert.Equal(new[] { "D-AIZA" }, doubles.Select(n => n.Registration));
            // The reported entry points at the very variation object of the EWG file at index 2,
            // the later of the two occurrences in list order.
            Assert.Same(controller.InstalledFlightplans[2].Flightplan.Schedule.Variations[0], doubles[0].Variation);
        }

        [Fact]
        public void DatabaseOnlyLoad_OnePlanPerRecord_PartialUntilTheDatabaseListsIt()
        {
            trafficFile(dir, "Traffic_LANVORA_DLH_Summer_2023.bgl", "AC#1,D-AIZA,100%,24Hr,IFR,06:00,07:05,330,F,0100,EDDM,08:00,09:05,330,F,0101,EDDF\nAC#1,D-AIZB,100%,24Hr,IFR,06:00,07:05,330,F,0200,EDDM,08:00,09:05,330,F,0201,EDDF\n");
            string path = Path.Combine(dir, "Traffic_LANVORA_DLH_Summer_2023.bgl");
            List<long> offsets = TTools.GetRecordOffsets(path);
            // The database entry lists only the first record's offset.
            File.WriteAllText(Path.Combine(dir, "FP_Database.xml"), "<Database><Entry type=\"FILE\" file=\"Traffic_LANVORA_DLH_Summer_2023.bgl\" hash=\"00\" offsets=\"" + offsets[0] + "\" /></Database>");
            InstalledFlightplanDatabase database = new InstalledFlightplanDatabase(Path.Combine(dir, "FP_Database.xml"));

            // Each build loads just the record at the given offset, so each plan holds a single
            // registration.
            InstalledFlightplan first = new InstalledFlightplanBuilder().buildFromFile(combinedDB(dir), path, database, offsets[0], false);
            InstalledFlightplan second = new InstalledFlightplanBuilder().buildFromFile(combinedDB(dir), path, database, offsets[1], false);

            Assert.Equal(new[] { "D-AIZA" }, first.Flightplan.Schedule.Variations.SelectMany(n => n.Registrations).Select(n => n.Registration));
            Assert.False(first.PartialInDatabase);
            Assert.Equal(new[] { "D-AIZB" }, second.Flightplan.Schedule.Variations.SelectMany(n => n.Registrations).Select(n => n.Registration));
            // The second record is not listed in the database, so its plan is marked partial.
            Assert.True(second.PartialInDatabase);
            // Loading this file whole from the database is refused.
            Assert.False(database.PermitDBLoad(new FileInfo(path)));
        }

        [Fact]
        public void OCIPlanCompiledAsBGL_GetsItsEntryInTheSavedFPDatabase()
        {
            // The list starts empty, so addFlightplanDatabaseEntry has to create the database for
            // dir itself.
            controller.LocalFlightplanDatabases = new List<InstalledFlightplanDatabase>();
            Flightplan_Setup plan = new Flightplan_Setup(new FlightplanConfiguration { ConfigType = FlightplanConfigurationFileType.OCI }) { ZIPSourceURL = "http://127.0.0.1/DLH.zip" };

            InstalledFlightplanDatabaseEntry entry = controller.addFlightplanDatabaseEntry(plan, dir, "Traffic_DLH.bgl");

            // Found as OCI_InstallProcess looks it up after the install, and read again at the next start
            Assert.Same(entry, controller.LocalFlightplanDatabases.Where(n => n.Directory == dir).Single().Airlines.Where(n => n.Filename == "Traffic_DLH.bgl").Single());
            // A database read fresh from FP_Database.xml in dir gives back the plan's
            // ZIPSourceURL, so the entry was written to disk and not only kept in memory.
            Assert.Equal("http://127.0.0.1/DLH.zip", new InstalledFlightplanDatabase(Path.Combine(dir, "FP_Database.xml")).Airlines.Single().SourceURL);
        }

        [Fact]
        public void OCIContentUpToDate_OnP3DWithCurrentModels()
        {
            // Unlike combinedDB(dir), the parameterless CombinedDB must know TFS_B738_WL. Its
            // version is copied into the entry so that the model counts as current.
            controller.combinedDB = new CombinedDB();
            SimObject b738 = simObject("B738", "[fltsim.0]\ntitle=Boeing 737-800 Lufthansa\n");
            b738.OCIInformation = new OCISimObjectInformation();
            b738.OCIInformation.Entries.Add(new OCISimObjectEntry("TFS_B738_WL") { Version = controller.combinedDB.getModelByIdentifyer("TFS_B738_WL").Version });
            controller.SimObjects = new ObservableCollection<SimObject> { b738 };
            controller.FS_Selected = FSType.P3Dv5;
            // The MSFS library versions as the online lookup leaves them; P3D has no MSFS packages.
            controller.onlineVisLibVersion_MSFS = controller.onlineModelBehaviorVersion_MSFS = "1.0.0";
            controller.localVisLibVersion_MSFS = controller.localModelBehaviorVersion_MSFS = "0.0.0";

            // With P3Dv5 selected, the MSFS versions may differ (1.0.0 online against 0.0.0 local)
            // without making the content out of date.
            Assert.True(controller.OCI_AllSimObjectContentUpToDate());
        }

        [Fact]
        public void OCIInvalidModelID_FltsimUsedByNoPlanIsRemoved()
        {
            // This database has no models, so the model ID OLD_B738 in the OCI entry is unknown to
            // it.
            controller.combinedDB = combinedDB(dir);
            SimObject b738 = simObject("B738", "[fltsim.0]\ntitle=AIGAIM_Boeing 737-800 Lufthansa\ndescription=OLD_B738\n");
            b738.OCIInformation = new OCISimObjectInformation();
            b738.OCIInformation.Entries.Add(new OCISimObjectEntry("OLD_B738"));
            // There are no installed plans, so no plan uses the fltsim.
            controller.InstalledFlightplans = new ObservableCollection<InstalledFlightplan>();
            MethodInfo check = typeof(AIManagerController).GetMethod("OCI_ForceModelUpdateCheckForSimObject", BindingFlags.NonPublic | BindingFlags.Instance);

            // The check returns false, and the fltsim is taken out of the SimObject's aircraft.cfg
            // entries.
            Assert.False((bool)check.Invoke(controller, new object[] { b738 }));
            Assert.Empty(b738.CFG.Entries);
        }

        /// <summary>
        /// Writes aircraft.cfg with CRLF line endings into dir/name, reads it through INI and
        /// AircraftCFG_ESP against combinedDB(dir), and wraps it with the given models. Each call
        /// also rewrites the JSON files of combinedDB.
        /// </summary>
        SimObject simObject(string name, string cfg, params Model[] models)
        {
            string folder = Path.Combine(dir, name);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "aircraft.cfg"), cfg.Replace("\n", "\r\n"));
            AircraftCFG_ESP aircraftCFG = new AircraftCFG_ESP(new GaltaRa.Utilities.Systems.INI(Path.Combine(folder, "aircraft.cfg")), folder);
            aircraftCFG.readCFGFiles(combinedDB(dir));
            return new SimObject_ESP(aircraftCFG, models.ToList(), null);
        }

        [Fact]
        public void Substitutes_SameAircraftTypeOrUnknownTypeMatchingAFilter()
        {
            controller.SimObjects = new ObservableCollection<SimObject>
            {
                simObject("A320", "[fltsim.0]\ntitle=Airbus A320 Lufthansa\natc_airline=LUFTHANSA\n\n[fltsim.1]\ntitle=Airbus A320 Condor\natc_airline=CONDOR\n"),
                simObject("B738", "[fltsim.0]\ntitle=Boeing 737-800 Lufthansa\natc_airline=LUFTHANSA\n"),
                simObject("Other", "[fltsim.0]\ntitle=Unknown jet Lufthansa\natc_airline=LUFTHANSA\n"),
            };
            // The variation's type is the A320 entry from combinedDB(dir).
            Variation_Setup a320 = new Variation_Setup { DBEntry = combinedDB(dir).getEntry("Airbus A320") };

            // Of the four fltsims: A320 Lufthansa matches both type and pattern; Unknown jet
            // Lufthansa has no known type but matches the pattern; B738 Lufthansa is a different
            // type; A320 Condor fails the pattern.
            List<Fltsim> found = controller.findSubsitutesByPatters(a320, "atc_airline=LUFT*");

            Assert.Equal(new[] { "Airbus A320 Lufthansa", "Unknown jet Lufthansa" }, found.Select(n => n.Title));
        }

        /// <summary>
        /// The merge of the load links each installed plan to the fltsims; an aircraft no fltsim has
        /// is listed, and the Tools menu's ExportMissingTXT writes its title.
        /// </summary>
        [Fact]
        public void MissingFltsims_AnAircraftNotInstalled_IsExportedByTitle()
        {
            InstalledFlightplan dlh = trafficFile(dir, "Traffic_LANVORA_DLH_Summer_2023.bgl", "AC#1,D-AIZA,100%,24Hr,IFR,06:00,07:05,330,F,0100,EDDM,08:00,09:05,330,F,0101,EDDF\n");
            // The only installed fltsim is a B738, so the plan's A320-200 aircraft finds no
            // fltsim.
            controller.SimObjects = new ObservableCollection<SimObject> { simObject("B738", "[fltsim.0]\ntitle=Boeing 737-800 Lufthansa\n") };
            controller.MissingFltsim = new List<Variation_Installed>();

            // The variation that finds no fltsim is added to MissingFltsim.
            dlh.AssignFltsims(controller.Fltsims, controller.MissingFltsim);

            AIManagerCwd.Run(cwd =>
            {
                // Writes MissingFltsim.txt into the working directory, one title per line.
                controller.ExportMissingTXT();
                Assert.Equal(new[] { "Airbus A320-200 Lufthansa" }, File.ReadAllLines(Path.Combine(cwd, "MissingFltsim.txt")));
            });
        }

        [Fact]
        public void SimObjectsByModel_ExactFileOrPrefixBeforeTheStar()
        {
            SimObject b738 = simObject("B738", "[fltsim.0]\ntitle=Boeing 737-800 Lufthansa\n", new Model_ESP("model.B737", "B737_800.mdl"));
            SimObject b733 = simObject("B733", "[fltsim.0]\ntitle=Boeing 737-300 Lufthansa\n", new Model_ESP("model.b737", "b733.mdl"));
            controller.SimObjects = new ObservableCollection<SimObject> { b738, b733 };
            MethodInfo find = typeof(AIManagerController).GetMethod("findSimObjectBasedOnModel", BindingFlags.NonPublic | BindingFlags.Instance);
            Func<string, string, object> call = (folder, name) => find.Invoke(controller, new object[] { folder, name });

            // Both the folder and the model name are compared ignoring case, and the name is
            // compared without .mdl, so b737_800 finds only the B738.
            Assert.Equal(new[] { b738 }, call("b737", "b737_800"));
            // A trailing star matches names that start with the text before it, so b737* takes
            // B737_800 but not b733.
            Assert.Equal(new[] { b738 }, call("B737", "b737*"));
            // A lone star matches every model in the folder, returned in SimObjects order.
            Assert.Equal(new[] { b738, b733 }, call("b737", "*"));
            // No model sits in a folder matching a320, so the result is an empty list, not null.
            Assert.Empty((List<SimObject>)call("a320", "b737*"));
        }

        [Fact]
        public void CollectFTXModels_AFailedRunLeavesNoTempFolder()
        {
            string addon = Path.Combine(dir, "ORBX");
            // This creates an empty FTX_A320 aircraft folder in the add-on; ORBXPacks.xml below
            // names it as an ORBX SimObject folder.
            Directory.CreateDirectory(Path.Combine(addon, "SimObjects", "Airplanes", "FTX_A320"));
            controller.FS_Selected = FSType.P3Dv5;
            // Only the add-on path is set. The temporary folder the test checks,
            // dir/OCI/ORBX_TEMP, sits beside its OCI-Configuration folder.
            controller.aigaim_addon = new GaltaRa.Common.Prepar3D.Addons.AddOn { Path = Path.Combine(dir, "OCI", "OCI-Configuration") };

            AIManagerCwd.Run(cwd =>
            {
                Directory.CreateDirectory(Path.Combine(cwd, "Resources", "AIM"));
                File.WriteAllText(Path.Combine(cwd, "Resources", "AIM", "ORBXPacks.xml"), "<ORBX><ORBX_SimObjects><SimObjectFolder>FTX_A320</SimObjectFolder></ORBX_SimObjects></ORBX>");
                // The copied aircraft has no aircraft.cfg, so the run stops
                controller.OCI_CollectFTXModels(addon);
            });

            // The run stopped, yet its temporary folder is gone.
            Assert.False(Directory.Exists(Path.Combine(dir, "OCI", "ORBX_TEMP")));
        }

        [Fact]
        public void ReadBGL_AFileOutsideTheSizeRange_IsNotLeftLocked()
        {
            string path = Path.Combine(dir, "Traffic_DLH.bgl");
            // The file is 100 zero bytes, and the two ints passed to readBGL put this size outside
            // its range, so readBGL returns null.
            File.WriteAllBytes(path, new byte[100]);
            MethodInfo read = typeof(AIManagerController).GetMethod("readBGL", BindingFlags.NonPublic | BindingFlags.Instance, new[] { typeof(string), typeof(int), typeof(int) });

            Assert.Null(read.Invoke(controller, new object[] { path, 50, 10 }));
            // Opening with FileShare.None throws if readBGL left a handle open, and that fails the
            // test.
            new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None).Dispose();
        }

        [Fact]
        public void AircraftCFGParser_FltsimsOfP3DAndMSFSFiles()
        {
            // Two fltsims and a General section; the same text is checked both as a P3D file and
            // as an MSFS file.
            string cfg = "[fltsim.0]\ntitle=Airbus A320 Lufthansa\natc_airline=LUFTHANSA\n\n[fltsim.1]\ntitle=Boeing 737-800 Condor\natc_airline=CONDOR\n\n[General]\natc_type=AIRBUS\n";
            foreach (FSType fs in new[] { FSType.P3Dv5, FSType.MSFS2020 })
            {
                string folder = Path.Combine(dir, fs.ToString());
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, "aircraft.cfg"), cfg.Replace("\n", "\r\n"));

                AircraftCFGParser parser = new AircraftCFGParser(new FileInfo(Path.Combine(folder, "aircraft.cfg")), combinedDB(dir), fs);

                Assert.Equal(new[] { "Airbus A320 Lufthansa", "Boeing 737-800 Condor" }, parser.getAircraft().Select(n => n.Title));
                Assert.Equal(new[] { "LUFTHANSA", "CONDOR" }, parser.getAircraft().Select(n => n.Callsign));
                // The type codes are resolved against combinedDB(dir), which knows only A320 and
                // B738.
                Assert.Equal(new[] { "A320", "B738" }, parser.getAircraft().Select(n => n.AircraftDBEntry.Title.Code));
                // getAircraft hands back the cfg's own Entries list, not a copy of it.
                Assert.Same(parser.getCFG().Entries, parser.getAircraft());
            }
            // A file that cannot be read gives no aircraft
            Assert.Empty(new AircraftCFGParser(new FileInfo(Path.Combine(dir, "aircraft.cfg")), combinedDB(dir), FSType.P3Dv5).getAircraft());
        }
    }

    /// <summary>
    /// This class shares the AIManagerCwd collection, so its working-directory changes never
    /// overlap the controller tests.
    /// </summary>
    [Collection("AIManagerCwd")]
    public class AIManagerLoggerTests
    {
        [Fact]
        public void Logger_WritesEntriesAndGivesUpWhenTheLogCannotBeWritten()
        {
            AIManagerCwd.Run(cwd =>
            {
                AIManagerLogger.log("first entry");
                AIManagerLogger.logStackTrace("trace line");
                string text = File.ReadAllText(Path.Combine(cwd, "Log_AIManager.txt"));
                // Each entry carries the message after two spaces and a colon.
                Assert.Contains("  :first entry", text);
                // logStackTrace writes its text and a newline as the last thing in the file.
                Assert.EndsWith("trace line" + Environment.NewLine, text);

                File.Delete(Path.Combine(cwd, "Log_AIManager.txt"));
                // A folder with the log's name makes every further write fail.
                Directory.CreateDirectory(Path.Combine(cwd, "Log_AIManager.txt"));
                // The test passes only if these calls swallow the failure instead of throwing.
                AIManagerLogger.log("lost entry");
                AIManagerLogger.logStackTrace("lost trace");
            });
        }
    }
}
