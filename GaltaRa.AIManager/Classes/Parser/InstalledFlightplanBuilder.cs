using GaltaRa.AIManager.Classes.InstalledFlightplans;
using GaltaRa.AIManager.View;
using GaltaRa.Common.FlightSimulator.Flightplans;
using GaltaRa.Common.Flightplans;
using GaltaRa.Common.Flightplans.Database;
using GaltaRa.Databases.Airports;
using GaltaRa.Databases.Combined;
using GaltaRa.TrafficTools;
using GaltaRa.TrafficTools.Aviation.FlightSimulator;
using GaltaRa.Utilities.FlightSimulator;
using System;
using System.IO;
using System.Linq;

namespace GaltaRa.AIManager.Classes.Parser
{
    /// <summary>
    /// Builds an installed flightplan from a traffic file on disk
    /// </summary>
    class InstalledFlightplanBuilder
    {
        static readonly Lazy<AirportDB> airportDB = new Lazy<AirportDB>(() => new AirportDB());

        /// <summary>
        /// Parses the traffic file from scratch and shows its name in the status bar of the main window
        /// </summary>
        internal InstalledFlightplan buildFromFile(CombinedDB combinedDB, AIManagerWindow AIMW, string file, string CHUIDPath, bool isOCI)
        {
            AIMW.Dispatcher.Invoke(() => AIMW.statusbarLabelProgressText.Text = "Parsing " + Path.GetFileName(file));
            InstalledFlightplan flightplan = FilenameAnalyer.IdentifyDeveloper(new FileInfo(file), FlightplanLoader.LoadFromBGL(combinedDB, airportDB.Value, file, FSType.NONE));
            flightplan.IsOCI = isOCI;
            flightplan.Flightplan.Name = flightplan.Airline;
            return flightplan;
        }

        /// <summary>
        /// Builds the flightplan of the traffic record at the offset (its registration only) with the
        /// database entry of its file; it stays partial in the database until an entry confirms the record
        /// </summary>
        internal InstalledFlightplan buildFromFile(CombinedDB combinedDB, string file, InstalledFlightplanDatabase database, long offset, bool isOCI)
        {
            InstalledFlightplan flightplan = FilenameAnalyer.IdentifyDeveloper(new FileInfo(file), FlightplanLoader.LoadFromBGL(combinedDB, airportDB.Value, file, FSType.NONE));
            string registration = TTools.LoadFromBGL(file, FlightSimVersion.FS_12).Flightplans[TTools.GetRecordOffsets(file).IndexOf(offset)].Registration;
            foreach (Variation_Installed variation in flightplan.Flightplan.Schedule.Variations)
            {
                foreach (Registration other in variation.Registrations.Where(n => n.Registration != registration).ToList())
                    variation.RemoveRegistation(other);
            }
            flightplan.IsOCI = isOCI;
            flightplan.Flightplan.Name = flightplan.Airline;
            flightplan.DBEntry = database.Airlines.FirstOrDefault(n => n.Filename.Equals(Path.GetFileName(file)));
            flightplan.PartialInDatabase = !database.getSendAbleTrafficEntry(offset, database.getFile(new FileInfo(file)));
            return flightplan;
        }
    }
}
