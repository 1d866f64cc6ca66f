/*
 * Holds the controller's shared state: windows, the selected simulator and its configuration, the
 * UI-bound collections with thread-safe bags for worker threads, the databases, the OCI add-on
 * paths and flags, and the temp folders under ProgramData. The constructor runs start-up in a
 * fixed order: pre-start screen, update check, simulator selector, then the simulator and game
 * engine read from settings, database connection and online checks, database construction, and
 * loadData behind the start-up screen. P3D_Addons, Fltsims and AIGAIM_AddonPath are worked out
 * again on every read from the configuration, SimObjects and the OCI add-on or package.
 */
using GaltaRa.AIManager.Classes.InstalledFlightplans;
using GaltaRa.AIManager.Classes.OCI.Airports;
using GaltaRa.AIManager.Classes.OCI.Flightplans;
using GaltaRa.AIManager.Classes.OCI.Flightplans.Installation;
using GaltaRa.AIManager.Classes.OnlineFlightplans;
using GaltaRa.AIManager.Classes.Updater;
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.AIManager.Properties;
using GaltaRa.AIManager.View;
using GaltaRa.Common.FlightSimualator.SceneryBGL;
using GaltaRa.Common.FlightSimulator.Airports;
using GaltaRa.Common.FlightSimulator.Config;
using GaltaRa.Common.FlightSimulator.SimObjects;
using GaltaRa.Common.FlightSimulator.SimObjects.OCI;
using GaltaRa.Common.FlightSimulator.Sounds.ATC.EditVoicepack;
using GaltaRa.Common.FlightSimulator.Sounds.ATC.GVP;
using GaltaRa.Common.Flightplans.Database;
using GaltaRa.Common.MSFS2020.Config;
using GaltaRa.Common.MSFS2020.Packages;
using GaltaRa.Common.Prepar3D.Addons;
using GaltaRa.Common.Prepar3D.Config;
using GaltaRa.Databases.AirlineStatus;
using GaltaRa.Databases.Airports;
using GaltaRa.Databases.Combined;
using GaltaRa.Databases.Hosts;
using GaltaRa.Utilities.FlightSimulator;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Data;
using Path = System.IO.Path;

namespace GaltaRa.AIManager.Controller
{
    internal partial class AIManagerController
    {
        #region Windows
        internal AIManagerWindow AIMW;
        internal PreStartUpScreen PreStartUpScreen;
        internal StartUpScreen StartUpScreen;
        internal LoadingWindow loadingWindow;
        #endregion

        #region Simulator
        internal FSType FS_Selected;
        internal FSGameEngine FSGameEngine;
        internal SimConfig SimConfig;
        internal P3DConfig p3dconfig;
        /// <summary>
        /// Set only by loadMSFSData and null before it runs, which AIGAIMAddonPresent checks.
        /// </summary>
        internal IReadOnlyList<Package> MSFS_Packages;

        /// <summary>
        /// The add-ons of the add-ons.cfg files read by loadP3DData, including one registered or removed since
        /// </summary>
        internal List<AddOn> P3D_Addons
        {
            // Without a loaded P3D configuration each read returns a new empty list, so adding to
            // it has no lasting effect.
            get { return p3dconfig == null ? new List<AddOn>() : p3dconfig.AddOns; }
        }
        #endregion

        #region Collections
        internal ObservableCollection<SimObject> SimObjects = new ObservableCollection<SimObject>();
        internal ConcurrentBag<SimObject> SimObjects_threadsafe = new ConcurrentBag<SimObject>();
        internal ObservableCollection<Airport_FlightSimulator> Airports = new ObservableCollection<Airport_FlightSimulator>();
        internal ObservableCollection<InstalledFlightplan> InstalledFlightplans = new ObservableCollection<InstalledFlightplan>();
        /// <summary>
        /// ALRAZO_LoadFlightplans replaces this bag, lets its workers add to it, and copies its
        /// items into InstalledFlightplans on the calling thread.
        /// </summary>
        internal ConcurrentBag<InstalledFlightplan> InstalledFlightplans_threadsafe = new ConcurrentBag<InstalledFlightplan>();
        /// <summary>
        /// Set in the constructor to the default view of InstalledFlightplans, so sorting or
        /// filtering on it applies to every binding of that collection.
        /// </summary>
        internal ICollectionView InstalledFlightplansCollectionView;
        internal ObservableCollection<OnlineFlightplan> OnlineFlightplans = new ObservableCollection<OnlineFlightplan>();
        internal List<EVPModificationFile> OnlineEVPModifications = new List<EVPModificationFile>();
        internal List<InstallableAirport> OnlineAirports = new List<InstallableAirport>();
        internal List<AirlineStatusDBEntry> DefunctAirlines;
        internal OCI_PresetDB OCIPresetDB;
        internal List<AirportBGLInfo> AirportBGLInfos = new List<AirportBGLInfo>();
        /// <summary>
        /// ALRAZO_CheckAndSetup registers the ALRAZO database here, and the ALRAZO load workers
        /// lock this list while they read and save database files.
        /// </summary>
        internal List<InstalledFlightplanDatabase> LocalFlightplanDatabases = new List<InstalledFlightplanDatabase>();
        internal List<Common.FlightSimulator.Flightplans.Variation_Installed> MissingFltsim = new List<Common.FlightSimulator.Flightplans.Variation_Installed>();
        internal string onlineAIMDatabaseVersion;
        internal List<string> splashscreens = new List<string>();
        internal bool onlinecheckdone;

        /// <summary>
        /// Every fltsim of every loaded SimObject
        /// </summary>
        internal List<Fltsim> Fltsims
        {
            // A new list is built on every read and SimObjects without a CFG are skipped, so
            // adding to or removing from the result does not change the SimObjects.
            get { return SimObjects.Where(n => n.CFG != null).SelectMany(n => n.CFG.Entries).ToList(); }
        }
        #endregion

        #region Databases
        internal CombinedDB combinedDB;
        internal AirportDB airportDB;
        internal HostDB hostDB;
        #endregion

        #region OCI
        internal AddOn aigaim_addon;
        internal Package aigaim_package;
        internal string aigaim_addon_trafficfiles_sceneryLocation;
        internal string aigaim_addon_airports_sceneryLocation;
        internal string aigaim_addon_airports_textureLocation;
        internal string aigaim_addon_aigtc_airports_directory;
        internal string aigaim_addon_airplanesLocation;
        internal string aigaim_addon_textureLocation;
        internal string aigaim_addon_scriptLocation;
        internal string aigaim_addon_effectsLocation;
        internal string aigaim_addon_soundaiLocation;
        internal string aigaim_addon_alrazo_directory;
        internal string aigaim_addon_pln_directory;
        internal GVPFile AIGAIM_GVPFile;
        internal PaywareSettingsFile PaywareSettingsFile;
        internal InstalledAirportDatabase installedAirportDatabase_OCI;
        internal FlightplanOCI currentOCIFlightplan;
        internal OnlineFlightplan currentlyInstalledOnlineFlightplan;
        internal string onlineVisLibVersion_MSFS = "0.0.0";
        internal string localVisLibVersion_MSFS = "0.0.0";
        internal string onlineModelBehaviorVersion_MSFS = "0.0.0";
        internal string localModelBehaviorVersion_MSFS = "0.0.0";
        /// <summary>
        /// volatile makes each round of the OCI_InstallSoundAI wait loop read the latest value
        /// written to AsyncDownloadFinished.
        /// </summary>
        internal volatile bool AsyncDownloadFinished;
        internal volatile bool OCIBulk_Cancel;
        internal volatile bool OCIBulk_Stop;
        internal bool ociAddonEntryMissing;
        internal bool ociAddonXMLMissing;
        internal bool ociAddonOtherError;
        internal WebClient WebClient = new WebClient();

        /// <summary>
        /// The OCI base folder: the MSFS package root, or the P3D add-on folder above OCI-Configuration
        /// </summary>
        internal string AIGAIM_AddonPath
        {
            get
            {
                // Under MSFS this is the package folder, or null while no package is set; under
                // P3D it is the full path one level above the add-on's Path, e.g.
                // X\OCI-Configuration gives X, or null without the add-on.
                if (FS_Selected == FSType.MSFS2020)
                {
                    return aigaim_package?.Location;
                }
                return aigaim_addon == null ? null : Path.GetFullPath(Path.Combine(aigaim_addon.Path, ".."));
            }
        }
        #endregion

        #region Folders
        /// <summary>
        /// All temp folders sit under CommonApplicationData, which every user of the machine
        /// shares; OCI_InstallSoundAI and OCI_CollectFTXModels keep their archives in Temp\Model.
        /// </summary>
        static readonly string AIGAIM_FOLDER_PROGRAMDATA = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaRa", "AIGAIM");
        internal static readonly string AIGAIM_FOLDER_TEMP_ONLINE = Path.Combine(AIGAIM_FOLDER_PROGRAMDATA, "Temp", "Online");
        internal static readonly string AIGAIM_FOLDER_TEMP_FLIGHTPLAN = Path.Combine(AIGAIM_FOLDER_PROGRAMDATA, "Temp", "Flightplan");
        internal static readonly string AIGAIM_FOLDER_TEMP_FLIGHTPLANS = Path.Combine(AIGAIM_FOLDER_PROGRAMDATA, "Temp", "Flightplans");
        internal static readonly string AIGAIM_FOLDER_TEMP_REPAINTS = Path.Combine(AIGAIM_FOLDER_PROGRAMDATA, "Temp", "Repaints");
        internal static readonly string AIGAIM_FOLDER_TEMP_TXT2BGL = Path.Combine(AIGAIM_FOLDER_PROGRAMDATA, "Temp", "TXT2BGL");
        internal static readonly string AIGAIM_FOLDER_TEMP_MODEL = Path.Combine(AIGAIM_FOLDER_PROGRAMDATA, "Temp", "Model");
        internal static readonly string CHUIDPath = Path.Combine(AIGAIM_FOLDER_PROGRAMDATA, "CHUID");
        #endregion

        /// <summary>
        /// Runs the start of AIM: update check, simulator selection, online sources, databases and
        /// the loading of all data, while the splash screens are shown.
        /// </summary>
        internal AIManagerController(AIManagerWindow AIMW)
        {
            this.AIMW = AIMW;
            // The view is taken before any data is loaded, so it follows InstalledFlightplans from
            // the start.
            InstalledFlightplansCollectionView = CollectionViewSource.GetDefaultView(InstalledFlightplans);

            PreStartUpScreen = new PreStartUpScreen();
            PreStartUpScreen.Show();

            checkForAIMUpdate();
            displayFSVersionSelector();

            // The simulator is read from settings only after the selector step, so the choice made
            // there is used.
            FS_Selected = FSTypeExtension.Parse(Settings.Default.FlightSimulator_Version);
            // MSFS2020 maps to the MSFS engine, FSX and FSXSE to FSX, and every other type to
            // Prepar3D.
            FSGameEngine = FS_Selected == FSType.MSFS2020 ? FSGameEngine.MSFS : (FS_Selected == FSType.FSX || FS_Selected == FSType.FSXSE ? FSGameEngine.FSX : FSGameEngine.Prepar3D);
            AIManagerLogger.log("Selected: " + FS_Selected.ToString());

            connectToDatabase();
            checkOnlineSources();

            // The online database version is checked before CombinedDB, AirportDB and HostDB are
            // constructed.
            AIMDatabaseUpdater.CheckOnline(onlineAIMDatabaseVersion);
            combinedDB = new CombinedDB();
            airportDB = new AirportDB();
            hostDB = new HostDB();

            // StartUpScreen receives the splashscreens list as it stands after the online checks.
            StartUpScreen = new StartUpScreen(splashscreens);
            StartUpScreen.Show();

            // loadData runs on this thread while the start-up screen is open, and the screen
            // closes when it returns.
            loadData();

            StartUpScreen.Close();
        }

        /// <summary>
        /// True when the OCI add-on is installed: the P3D add-on with the OCI name, or the MSFS package with the OCI title
        /// </summary>
        internal bool AIGAIMAddonPresent()
        {
            // Under MSFS this is false while packages are not loaded; both checks compare names
            // exactly, case included, and ALRAZO_CheckAndSetup further needs exactly one match.
            if (FS_Selected == FSType.MSFS2020)
            {
                return MSFS_Packages != null && MSFS_Packages.Any(n => n != null && n.Manifest != null && n.Manifest.title == Resources.AIGAIM_OCI_ADDON_NAME_BETA);
            }
            return P3D_Addons.Any(n => n.Name == Resources.AIGAIM_OCI_ADDON_NAME);
        }

        /// <summary>
        /// Sets the OCI paths of the selected simulator
        /// </summary>
        private void setOCIPaths()
        {
            // ALRAZO_CheckAndSetup calls this after it has set up the ALRAZO folders.
            if (FS_Selected == FSType.MSFS2020)
            {
                setOCIPathsMSFS();
            }
            else
            {
                setOCIPathsP3D();
            }
        }

        /// <summary>
        /// Reads the P3D configuration files and the installed add-ons
        /// </summary>
        private void loadP3DData()
        {
            // SimConfig holds this same P3DConfig object, so P3D_Addons and SimConfig share one
            // set of add-ons.
            p3dconfig = new P3DConfig(FS_Selected, Settings.Default.FlightSimulator_Path);
            SimConfig = p3dconfig;
        }

        /// <summary>
        /// Reads the MSFS packages
        /// </summary>
        private void loadMSFSData()
        {
            // MSFS_Packages keeps the packages read here and is not read again unless this method
            // runs again.
            MSFSConfig msfsConfig = new MSFSConfig(Settings.Default.FlightSimulator_MSFS_PackagePath);
            SimConfig = msfsConfig;
            MSFS_Packages = msfsConfig.MSFS_Packages;
        }
    }
}
