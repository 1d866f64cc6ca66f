/*
 * Tests ALRAZOFile and LANVORARouteFile on files written here. An archive holding a flightplan XML
 * and one route file is opened, saved, and opened again under a German culture, and both reads
 * must agree field by field. The other tests check that a plain XML file is refused as an archive,
 * and that a route file saves what it reads but will not write outside its target folder.
 */
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using GaltaRa.Common.Flightplans.ALRAZO;
using GaltaRa.Common.Flightplans.ALRAZO.LANVORARoute;
using Xunit;

namespace GaltaRa.Tests.ALRAZO
{
    public class ALRAZOFileTests
    {
        /// <summary>
        /// Its name R1 is the title that the flightplan's LANVORARoute element and the leg's
        /// aigroute attribute refer to. The second waypoint carries option 1 with sec 30.
        /// </summary>
        const string Route = "<Route name=\"R1\" rule=\"IFR\" min=\"100\" max=\"350\" alt=\"250\" AIRACCycle=\"2401\" version=\"1.0\"><Waypoints>"
            + "<Waypoint id=\"EDDF\" lat=\"50.03\" lon=\"8.57\" alt=\"364\" kts=\"0\" option=\"0\" />"
            + "<Waypoint id=\"EDDM\" lat=\"48.35\" lon=\"11.78\" alt=\"1487\" kts=\"140\" option=\"1\" sec=\"30\" /></Waypoints></Route>";

        [Fact]
        public void OpenAndSave_RoundTripUnderGermanCulture()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            string file = Path.Combine(dir, "LH.alrazo");
            using (var zip = ZipFile.Open(file, ZipArchiveMode.Create))
            {
                // Each writer is disposed before the next entry is created, because a ZipArchive
                // in Create mode throws if a new entry is created while the previous one is still
                // open.
                void Entry(string name, string text)
                {
                    using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
                        writer.Write(text);
                }
                // The times use a dot as the decimal separator. The title "A320 " has a trailing
                // space, type is 1 and tng is "True".
                Entry("Flightplan.aigxml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><Flightplan version=\"1.0\"><LANVORARoute title=\"R1\" source=\"0\" />"
                    + "<Aircraft id=\"1\" title=\"A320 \" type=\"1\"><Registration id=\"D-ABCD\" rotation=\"7\">"
                    + "<Leg aigroute=\"R1\" alt=\"250\" dep-apt=\"EDDF\" arr-apt=\"EDDM\" dep-time=\"1.5\" arr-time=\"2.25\" callsign=\"DLH\" flightnumber=\"123\" flightrule=\"IFR\" tng=\"True\">"
                    + "<SectorCrossing in=\"1\" out=\"2\" latID=\"3\" lonID=\"4\" /></Leg></Registration></Aircraft></Flightplan>");
                Entry("R1.aigroute", Route);
            }

            var culture = CultureInfo.CurrentCulture;
            // Under de-DE, 1.5 formats as "1,5", so this checks that reading and writing numbers
            // do not depend on the current culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var first = new ALRAZOFile();
                first.Open(file);
                string saved = Path.Combine(dir, "saved.alrazo");
                // The second path is a working folder for the save, and the test later expects it
                // to be gone.
                first.Save(saved, Path.Combine(dir, "tmp"));
                using (var zip = ZipFile.OpenRead(saved))
                {
                    Assert.Equal(new[] { "Flightplan.aigxml", "R1.aigroute" }, zip.Entries.Select(e => e.FullName).OrderBy(n => n));
                    // The raw text is checked because a culture-dependent write of "1,5" could
                    // still read back correctly under the same culture.
                    Assert.Contains("dep-time=\"1.5\" arr-time=\"2.25\"", new StreamReader(zip.GetEntry("Flightplan.aigxml").Open()).ReadToEnd());
                }
                var second = new ALRAZOFile();
                second.Open(saved);

                foreach (var fp in new[] { first, second })
                {
                    var aircraft = Assert.Single(fp.Aircraft);
                    // The title comes back trimmed, and type 1 is read as HELI.
                    Assert.Equal((1, "A320", ALRAZO_AircraftType.HELI), (aircraft.Number, aircraft.Title, aircraft.AircraftType));
                    var registration = Assert.Single(aircraft.Registrations);
                    Assert.Equal(("D-ABCD", 7), (registration.ID, registration.Rotation));
                    var leg = Assert.Single(registration.Legs);
                    Assert.Equal((1.5, 2.25, 250, "EDDF", "EDDM", "R1"), (leg.Departure_Time, leg.Arrival_Time, leg.CruiseAltitude, leg.Departure_Airport, leg.Arrival_Airport, leg.LANVORARouteTitle));
                    Assert.Equal(("DLH", "123", "IFR", true), (leg.Callsign_Airline, leg.Callsign_FlightNumber, leg.FlightRule, leg.TouchAndGo));
                    Assert.Equal(new ALRAZO_SectorCrossing { Inbound = 1, Outbound = 2, LatID = 3, LonID = 4 }, Assert.Single(leg.Crossings));
                    Assert.Equal(("R1", ALRAZO_ROUTE_SOURCE.LOCAL), (Assert.Single(fp.Route_Information).Title, fp.Route_Information[0].Source));
                    var route = Assert.Single(fp.RouteFiles);
                    Assert.Equal(("R1", "EDDF", "EDDM"), (route.Name, route.DepartureID, route.DestinationID));
                }
                // Save removes its working folder once the archive is written.
                Assert.False(Directory.Exists(Path.Combine(dir, "tmp")));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Open_ThrowsOnAFileThatIsNoArchive()
        {
            string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "LH.alrazo");
            File.WriteAllText(file, "<Flightplan version=\"1.0\" />");

            // ZipFile reports data that is not a zip archive with InvalidDataException.
            Assert.Throws<InvalidDataException>(() => new ALRAZOFile().Open(file));
        }

        [Fact]
        public void RouteFile_SavesWhatItReadsAndKeepsToItsDirectory()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            string file = Path.Combine(dir, "in.aigroute");
            File.WriteAllText(file, Route);
            var route = new LANVORARouteFile(file);
            string outDir = Path.Combine(dir, "out");
            Directory.CreateDirectory(outDir);
            // Save takes a folder and names the file after the route name plus ".aigroute", which
            // is the name the next line reads back.
            route.Save(outDir);
            var again = new LANVORARouteFile(Path.Combine(outDir, "R1.aigroute"));

            foreach (var r in new[] { route, again })
            {
                // Both reads must give the same values for every attribute, including the FIR
                // database field that the file does not contain.
                Assert.Equal(("R1", "IFR", 100, 350, 250, "2401", "19700101_0000"), (r.Name, r.FlightRule, r.Altitude_Min, r.Altitude_Max, r.CruiseAlt, r.AIRACCycle, r.LANVORA_FIR_DB));
                Assert.Equal(new[] { ("EDDF", 50.03, 8.57, 364, 0), ("EDDM", 48.35, 11.78, 1487, 140) }, r.Waypoints.Select(w => (w.ID, w.Latitude, w.Longitude, w.Altitude, w.Speed)));
                // Option 1 reads as HOVER, and sec 30 becomes its TotalSeconds.
                Assert.Equal((LANVORARoute_Waypoint_Operation.HOVER, 30), (r.Waypoints[1].WaypointOption.Operation, r.Waypoints[1].WaypointOption.TotalSeconds));
            }

            // A name that climbs out of the target folder is refused with InvalidDataException
            // instead of being written.
            route.Name = "../escape";
            Assert.Throws<InvalidDataException>(() => route.Save(outDir));
        }
    }
}
