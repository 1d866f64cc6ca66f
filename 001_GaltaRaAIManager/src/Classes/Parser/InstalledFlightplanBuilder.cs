using GaltaRa.AIManager.Classes.InstalledFlightplans;
using GaltaRa.AIManager.View;
using GaltaRa.Common.Flightplans;
using GaltaRa.Common.Flightplans.Database;
using GaltaRa.Databases.Combined;
using GaltaRa.Utilities.FlightSimulator;
using System.IO;
using System.Linq;

namespace GaltaRa.AIManager.Classes.Parser
{
    /// <summary>
    /// Builds an installed flightplan from a traffic file on disk
    /// </summary>
    class InstalledFlightplanBuilder
    {
        /// <summary>
        /// Parses the traffic file from scratch and shows its name in the status bar of the main window
        /// </summary>
        internal InstalledFlightplan buildFromFile(CombinedDB combinedDB, AIManagerWindow AIMW, string file, string CHUIDPath, bool isOCI)
        {
            AIMW.Dispatcher.Invoke(() => AIMW.statusbarLabelProgressText.Text = "Parsing " + Path.GetFileName(file));
            InstalledFlightplan flightplan = FilenameAnalyer.IdentifyDeveloper(new FileInfo(file), FlightplanLoader.LoadFromBGL(combinedDB, null, file, FSType.NONE));
            flightplan.IsOCI = isOCI;
            flightplan.Flightplan.Name = flightplan.Airline;
            return flightplan;
        }

        /// <summary>
        /// Builds the flightplan of a traffic file with the database entry of its file; it stays partial
        /// in the database until an entry confirms the record at the offset
        /// </summary>
        internal InstalledFlightplan buildFromFile(CombinedDB combinedDB, string file, InstalledFlightplanDatabase database, long offset, bool isOCI)
        {
            InstalledFlightplan flightplan = FilenameAnalyer.IdentifyDeveloper(new FileInfo(file), FlightplanLoader.LoadFromBGL(combinedDB, null, file, FSType.NONE));
            flightplan.IsOCI = isOCI;
            flightplan.Flightplan.Name = flightplan.Airline;
            flightplan.DBEntry = database.Airlines.FirstOrDefault(n => n.Filename.Equals(Path.GetFileName(file)));
            flightplan.PartialInDatabase = !database.getSendAbleTrafficEntry(offset, database.getFile(new FileInfo(file)));
            return flightplan;
        }
    }
}
