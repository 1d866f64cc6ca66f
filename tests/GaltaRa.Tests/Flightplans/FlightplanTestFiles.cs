/*
 * Gives each test its own folder under the system temp path, with helpers that write the Lufthansa
 * flightplan ZIP and small model, aircraft and airport databases there; Dispose deletes the
 * folder. The database helpers rewrite their files on every call and return a new instance each
 * time, so a test can call them as often as it needs.
 */
using System;
using System.IO;
using System.IO.Compression;
using GaltaRa.Databases.Airports;
using GaltaRa.Databases.Combined;

namespace GaltaRa.Tests.Flightplans
{
    /// <summary>
    /// A temp folder with a flightplan ZIP in Traffic Tools format and small databases.
    /// </summary>
    public sealed class FlightplanTestFiles : IDisposable
    {
        /// <summary>
        /// Two aircraft are numbered AC#1 and AC#2, the numbers the flightplan lines refer to, each
        /// followed by a number and a quoted title.
        /// </summary>
        public const string Aircraft =
            "// aircraft\n" +
            "AC#1,450,\"FSPXAI Airbus A320-200 Lufthansa\"\n" +
            "AC#2,490,\"AIA Boeing 747-400 Lufthansa\"\n";

        /// <summary>
        /// Coordinates are written as hemisphere letter, degrees, an asterisk, then decimal
        /// minutes; the last field is the elevation.
        /// </summary>
        public const string Airports =
            "EDDF,N50* 1.98',E8* 32.57',364\n" +
            "EDDM,N48* 21.23',E11* 47.17',1487\n" +
            "KJFK,N40* 38.40',W73* 46.73',13\n";

        /// <summary>
        /// The blank line between the two aircraft lines must be skipped, because the tests expect
        /// exactly these two registrations.
        /// </summary>
        public const string Flightplans =
            "AC#1,D-AIZA,100%,WEEK,IFR,0/06:00,0/07:05,330,F,0100,EDDM,0/08:00,0/09:05,330,F,0101,EDDF\n" +
            "\n" +
            "AC#2,D-ABYA,50%,24Hr,IFR,10:00,19:00,350,R,0400,KJFK,21:00,06:00,340,R,0401,EDDF\n";

        /// <summary>
        /// The 747's replacement attribute names the A320 title. Only the A320 names a model,
        /// FSPXAI_A320_CFM_FSX, which CombinedDB below defines.
        /// </summary>
        public const string Configuration =
            "<FlightplanConfiguration type=\"ALRAZO\" icao=\"DLH\" airline=\"Lufthansa\" atcAirline=\"LUFTHANSA\" season=\"Summer 2023\" logo=\"http://127.0.0.1/logos/dlh.png\">" +
            "<AircraftSet forceReinstallOnSeasonUpdate=\"true\"><Fltsim key=\"ATC_AIRLINE\" value=\"LUFTHANSA\"/>" +
            "<Aircraft title=\"FSPXAI Airbus A320-200 Lufthansa\" url=\"http://127.0.0.1/dlh_a320.zip\" filename=\"dlh_a320.zip\" model=\"FSPXAI_A320_CFM_FSX\"/>" +
            "<Aircraft title=\"AIA Boeing 747-400 Lufthansa\" replacement=\"FSPXAI Airbus A320-200 Lufthansa\"/>" +
            "</AircraftSet></FlightplanConfiguration>";

        public string Dir { get; }

        public FlightplanTestFiles()
        {
            // A fresh GUID makes each folder unique, so tests running in parallel never share
            // files.
            Dir = Path.Combine(Path.GetTempPath(), "fp-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
        }

        public string Path_(params string[] parts)
        {
            // Combines the parts beneath Dir; with no parts, the inner Combine yields an empty
            // string and the result is Dir itself.
            return Path.Combine(Dir, Path.Combine(parts));
        }

        /// <summary>
        /// Packs the given files (name, content) into Dir/name.zip
        /// </summary>
        public string Zip(string name, params string[] nameAndContent)
        {
            string zip = Path_(name + ".zip");
            // Create mode makes a new archive and fails if the file already exists, so each ZIP
            // name can be used only once per instance.
            using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            {
                // Arguments alternate name then content, so the array must hold complete pairs; an
                // odd count throws when reading the last content.
                for (int i = 0; i < nameAndContent.Length; i += 2)
                {
                    // Disposing the writer flushes and closes each entry before the next one is
                    // created.
                    using (StreamWriter writer = new StreamWriter(archive.CreateEntry(nameAndContent[i]).Open()))
                        writer.Write(nameAndContent[i + 1]);
                }
            }
            return zip;
        }

        public string DLHZip()
        {
            // This ZIP name gives the DLH_Summer_2023.zip file name the loader reports. logo.png
            // holds a few text bytes, since the tests only check that it is extracted.
            return Zip("DLH_Summer_2023", "Aircraft_DLH.txt", Aircraft, "Airports_DLH.txt", Airports, "Flightplans_DLH.txt", Flightplans,
                "DLH.xml", Configuration, "logo.png", "png");
        }

        public CombinedDB CombinedDB()
        {
            // Only the FSX A320 model is defined, with short id FSPXAI_A320 and the identifier
            // that the configuration's model attribute names.
            File.WriteAllText(Path_("Models.json"), "[ { \"Identifyer\": \"FSPXAI_A320_CFM_FSX\", \"Short_Identifyer\": \"FSPXAI_A320\", \"DeveloperName\": \"FSPXAI\" } ]");
            // A single aircraft entry with code A320 and its type name, which the A320 variation
            // is matched to.
            File.WriteAllText(Path_("Aircraft.json"), "[ { \"AviationDBEntry\": { \"Title\": { \"Code\": \"A320\", \"Name\": \"Airbus A320-200\" } } } ]");
            return new CombinedDB(Path_("Models.json"), Path_("Aircraft.json"));
        }

        public AirportDB AirportDB()
        {
            // A single semicolon-separated row gives EDDF its name and time zone; EDDM and KJFK
            // have no row.
            File.WriteAllText(Path_("Airports.csv"), "EDDF;EDDF;EDDF;EDDF;EDDF;EDDF;Frankfurt am Main;Europe/Berlin\n");
            return new AirportDB(Path_("Airports.csv"));
        }

        public void Dispose()
        {
            // Any failure while deleting is ignored, so a file still in use does not fail the test
            // that owned the folder.
            try { Directory.Delete(Dir, true); } catch { }
        }
    }
}
