/*
 * Turns three kinds of traffic input into a flightplan object with variations, registrations, legs
 * and airports. LoadFromZIPV2 and LoadFromBGL both get a Traffic Tools model and pass it to fill.
 * fill creates the variations through the given factory, links each flightplan to its variation by
 * aircraft number, and records missing aircraft and airports as errors rather than failing. The
 * ZIP loader then attaches the configuration's aircraft data sets. LoadFromALRAZO builds the same
 * structures directly from the ALRAZO file. All loaders share airport(), which keeps one Airport
 * object per ID in a per-load dictionary and in the schedule's airport list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GaltaRa.Common.Aviation.Airports;
using GaltaRa.Common.Aviation.Position;
using GaltaRa.Common.Errors;
using GaltaRa.Common.FlightSimulator.Flightplans;
using GaltaRa.Common.FlightSimulator.Times;
using GaltaRa.Common.Flightplans.ALRAZO;
using GaltaRa.Common.Flightplans.Configuration;
using GaltaRa.Common.Logger;
using GaltaRa.Databases.Airports;
using GaltaRa.Databases.Combined;
using GaltaRa.TrafficTools;
using GaltaRa.TrafficTools.Aviation.FlightSimulator;
using GaltaRa.Utilities.FlightSimulator;
using GaltaRa.Utilities.Systems;

namespace GaltaRa.Common.Flightplans
{
    /// <summary>
    /// Reads flightplans: a ZIP with Traffic Tools source files (to install), a compiled traffic
    /// BGL or an ALRAZO file (installed).
    /// </summary>
    public static class FlightplanLoader
    {
        /// <summary>Error code: a registration flies an aircraft number the aircraft file lacks</summary>
        public const int ERROR_AIRCRAFT_MISSING = 1;
        /// <summary>Error code: a leg goes to an airport the airports file lacks</summary>
        public const int ERROR_AIRPORT_MISSING = 2;

        /// <summary>
        /// Unpacks the ZIP into tempDirectory (emptied first) and reads its Aircraft_*.txt,
        /// Airports_*.txt and Flightplans_*.txt, found by name prefix in any folder of the ZIP,
        /// and the FlightplanConfiguration XML, if one is there. The logos stay in tempDirectory
        /// for the caller.
        /// </summary>
        public static Flightplan_Setup LoadFromZIPV2(CombinedDB combinedDB, AirportDB airportDB, string tempDirectory, FSType fsType, string zipFile)
        {
            CommonLogger.logStackTrace("Load flightplan ZIP: " + zipFile);
            // The temp folder is deleted before unzipping, so files left by an earlier ZIP cannot
            // be picked up by the search below.
            Folder.Delete(tempDirectory);
            Zip.Unzip(zipFile, tempDirectory, true);

            string aircraftFile = null, airportsFile = null, flightplansFile = null;
            FlightplanConfiguration configuration = null;
            // Files are searched in all subfolders; when several match one prefix, the last one
            // enumerated wins.
            foreach (string file in Directory.GetFiles(tempDirectory, "*", SearchOption.AllDirectories))
            {
                string name = Path.GetFileName(file).ToLower();
                if (name.EndsWith(".txt") && name.StartsWith("aircraft_"))
                    aircraftFile = file;
                else if (name.EndsWith(".txt") && name.StartsWith("airports_"))
                    airportsFile = file;
                else if (name.EndsWith(".txt") && name.StartsWith("flightplans_"))
                    flightplansFile = file;
                else if (name.EndsWith(".xml") && configuration == null)
                    configuration = FlightplanConfiguration.ReadFile(file);
            }
            // All three text files are required; the configuration is optional.
            if (aircraftFile == null || airportsFile == null || flightplansFile == null)
                throw new FileNotFoundException("The ZIP lacks one of Aircraft_*.txt, Airports_*.txt, Flightplans_*.txt: " + zipFile);

            TTools tt = TTools.ReadFiles(aircraftFile, airportsFile, flightplansFile, FlightSimVersion.FS_12);

            Flightplan_Setup flightplan = new Flightplan_Setup(configuration)
            {
                FSType = fsType,
                SourceType = FlighplanSourceType.Source,
                ZIPFilename = Path.GetFileName(zipFile),
                Name = configuration != null && configuration.Airline != "" ? configuration.Airline : tt.Name
            };
            // The factory makes fill create setup variations here, and installed ones in
            // LoadFromBGL.
            fill(flightplan, tt, combinedDB, airportDB, () => new Variation_Setup());

            if (configuration != null)
            {
                foreach (Variation variation in flightplan.Schedule.Variations)
                {
                    // Titles are matched exactly; a variation without a matching Aircraft entry
                    // gets null.
                    variation.AircraftDataSet = configuration.AircraftDataSets.FirstOrDefault(n => n.Title == variation.Title);
                }
                foreach (AircraftDataSet set in configuration.AircraftDataSets)
                {
                    // Each data set is linked to the model database entry of its model identifier.
                    set.ModelDBEntry = combinedDB.getModelByIdentifyer(set.Modelidentifyer);
                }
            }
            return flightplan;
        }

        /// <summary>
        /// Reads a compiled traffic file
        /// </summary>
        public static Flightplan_Installed LoadFromBGL(CombinedDB combinedDB, AirportDB airportDB, string bglFile, FSType fsType)
        {
            TTools tt = TTools.LoadFromBGL(bglFile, FlightSimVersion.FS_12);
            Flightplan_Installed flightplan = new Flightplan_Installed
            {
                FSType = fsType,
                SourceType = FlighplanSourceType.BGL,
                Name = tt.Name
            };
            fill(flightplan, tt, combinedDB, airportDB, () => new Variation_Installed());
            return flightplan;
        }

        /// <summary>
        /// Reads an ALRAZO file. Its leg times are hours from the start of the rotation; its
        /// airports have no position.
        /// </summary>
        public static Flightplan_Installed LoadFromALRAZO(CombinedDB combinedDB, AirportDB airportDB, string alrazoFile)
        {
            ALRAZOFile file = new ALRAZOFile();
            file.Open(alrazoFile);

            Flightplan_Installed flightplan = new Flightplan_Installed
            {
                SourceType = FlighplanSourceType.ALRAZO,
                Name = Path.GetFileNameWithoutExtension(alrazoFile).Replace("Traffic_", "")
            };
            Dictionary<string, Airport> airports = new Dictionary<string, Airport>();
            foreach (ALRAZO_Aircraft aircraft in file.Aircraft)
            {
                // The variation is linked to the combined database by its exact aircraft title.
                Variation_Installed variation = new Variation_Installed { AC_Number = aircraft.Number, Title = aircraft.Title, DBEntry = combinedDB.getEntry(aircraft.Title) };
                flightplan.Schedule.AddVariation(variation);
                // Null registration or leg lists are treated as empty.
                foreach (ALRAZO_Registration reg in aircraft.Registrations ?? new List<ALRAZO_Registration>())
                {
                    // ALRAZO files carry no activity level, so every registration gets 100.
                    RegistrationEntry registration = new RegistrationEntry { Registration = reg.ID, Rotation = reg.Rotation, ActivityLevel = 100, Variation = variation };
                    foreach (ALRAZO_Leg l in reg.Legs ?? new List<ALRAZO_Leg>())
                    {
                        registration.Legs.Add(new Leg
                        {
                            Aircraft = registration,
                            DepartureAirport = airport(flightplan, airports, airportDB, l.Departure_Airport, null),
                            ArrivalAirport = airport(flightplan, airports, airportDB, l.Arrival_Airport, null),
                            STD = time(l.Departure_Time),
                            STA = time(l.Arrival_Time),
                            Altitude = l.CruiseAltitude,
                            FlightRule = l.FlightRule,
                            Flightnumber = l.Callsign_FlightNumber
                        });
                    }
                    variation.AddRegistration(registration);
                }
            }
            return flightplan;
        }

        private static ScheduleTime time(double hours)
        {
            // Hours are rounded to whole minutes and split into day, hour and minute: 26.5 hours
            // give 1590 minutes, which is day 1, hour 2, minute 30.
            int minutes = (int)Math.Round(hours * 60);
            return new ScheduleTime(minutes / (24 * 60), minutes / 60 % 24, minutes % 60);
        }

        /// <summary>
        /// Builds the schedule from the traffic: one variation per aircraft, the registrations
        /// with their legs (the first leg leaves from the last leg's destination) and the airports.
        /// </summary>
        private static void fill(Flightplan_Setup flightplan, TTools tt, CombinedDB combinedDB, AirportDB airportDB, Func<Variation> newVariation)
        {
            Dictionary<string, Airport> airports = new Dictionary<string, Airport>();
            // Airports from the airports file are created first, so they carry the file's position
            // and elevation; airports met only in legs get neither.
            foreach (TToolsAirport apt in tt.Airports)
            {
                airport(flightplan, airports, airportDB, apt.ID, apt);
            }

            foreach (TToolsAircraft aircraft in tt.Aircraft)
            {
                Variation variation = newVariation();
                variation.AC_Number = aircraft.Number;
                variation.Title = aircraft.Title;
                variation.CruiseSpeed = aircraft.CruiseSpeed;
                variation.DBEntry = combinedDB.getEntry(aircraft.Title);
                flightplan.Schedule.AddVariation(variation);
            }

            foreach (TToolsFlightplan fp in tt.Flightplans)
            {
                // The first variation with the flightplan's aircraft number is used. Without one,
                // the registration is skipped and an error is recorded.
                Variation variation = flightplan.Schedule.Variations.FirstOrDefault(n => n.AC_Number == fp.AircraftNumber);
                if (variation == null)
                {
                    flightplan.Errors.Add(new FlightplanError(ERROR_AIRCRAFT_MISSING, fp.Registration + ": aircraft AC#" + fp.AircraftNumber + " is not in the aircraft file"));
                    continue;
                }
                // RepeatHours is divided by 24 in integer arithmetic to give the rotation in days:
                // 168 gives 7, and 36 gives 1.
                RegistrationEntry registration = new RegistrationEntry { Registration = fp.Registration, Rotation = fp.RepeatHours / 24, ActivityLevel = fp.Activity, Variation = variation };
                for (int i = 0; i < fp.Legs.Count; i++)
                {
                    TToolsLeg leg = fp.Legs[i];
                    // Each leg leaves from the previous leg's destination, and the first leg from
                    // the last leg's destination. With destinations B, C, A, the legs run A to B,
                    // B to C and C to A.
                    string departure = fp.Legs[(i + fp.Legs.Count - 1) % fp.Legs.Count].Destination;
                    foreach (string id in new[] { departure, leg.Destination })
                    {
                        // The check runs before airport() below adds a missing ID to the
                        // dictionary. A missing airport is therefore reported only on the leg
                        // where it first appears.
                        if (!airports.ContainsKey(id))
                            flightplan.Errors.Add(new FlightplanError(ERROR_AIRPORT_MISSING, fp.Registration + ": airport " + id + " is not in the airports file"));
                    }
                    registration.Legs.Add(new Leg
                    {
                        Aircraft = registration,
                        DepartureAirport = airport(flightplan, airports, airportDB, departure, null),
                        ArrivalAirport = airport(flightplan, airports, airportDB, leg.Destination, null),
                        STD = new ScheduleTime(leg.Departure.Days, leg.Departure.Hours, leg.Departure.Minutes),
                        STA = new ScheduleTime(leg.Arrival.Days, leg.Arrival.Hours, leg.Arrival.Minutes),
                        Altitude = leg.Altitude,
                        Flag = leg.Flag,
                        Flightnumber = leg.Flightnumber,
                        FlightRule = fp.FlightRule
                    });
                }
                variation.AddRegistration(registration);
            }
        }

        /// <summary>
        /// The plan's airport with this ID, added to its schedule on first use with the airport
        /// database's entry
        /// </summary>
        private static Airport airport(Flightplan flightplan, Dictionary<string, Airport> airports, AirportDB airportDB, string id, TToolsAirport source)
        {
            Airport apt;
            // An existing airport is returned unchanged, so a later source does not update its
            // position.
            if (!airports.TryGetValue(id, out apt))
            {
                apt = new Airport(id);
                if (source != null)
                {
                    apt.Location = new Coordinate(source.Latitude, source.Longitude);
                    apt.Elevation = source.Altitude;
                }
                // The first airport database match is attached, or the default when there is none.
                apt.DBEntry = airportDB[id].FirstOrDefault();
                airports.Add(id, apt);
                // Each ID joins the schedule's airport list once, when it is created.
                flightplan.Schedule.Airports.Add(apt);
            }
            return apt;
        }
    }
}
