/*
 * Round-trips a Lufthansa plan loaded from the test ZIP through the exporter in three ways: to
 * Traffic Tools text files that are read back, compiled to a traffic BGL and loaded as an
 * installed plan; with one variation switched to another fltsim; and to an ALRAZO file that is
 * loaded back. The legs helper flattens a schedule into a single string, so a setup plan and an
 * installed plan can be compared whole.
 */
using System.IO;
using System.Linq;
using GaltaRa.Common.FlightSimulator.Flightplans;
using GaltaRa.Common.FlightSimulator.SimObjects.ESP;
using GaltaRa.Common.Flightplans;
using GaltaRa.Common.Flightplans.Configuration.Enum;
using GaltaRa.TrafficTools;
using GaltaRa.TrafficTools.Aviation.FlightSimulator;
using GaltaRa.Utilities.FlightSimulator;
using GaltaRa.Utilities.Systems;
using Xunit;

namespace GaltaRa.Tests.Flightplans
{
    public class FlightplanExporterTests
    {
        private static string legs(Flightplan plan)
        {
            // Aircraft are ordered by registration so that list order does not affect the
            // comparison. Each leg is written as departure>arrival, STD and STA in total minutes,
            // FL plus altitude, flight number and rule, so D-AIZA's first leg begins with
            // EDDF>EDDM 360-425 FL330 0100.
            return string.Join("|", plan.Schedule.Aircraft.OrderBy(n => n.Registration).Select(r => r.Registration + " " + r.Rotation + " " + r.ActivityLevel + ":" +
                string.Join(";", r.Legs.Select(l => l.DepartureAirport.ID + ">" + l.ArrivalAirport.ID + " " + l.STD.TotalMinutes + "-" + l.STA.TotalMinutes + " FL" + l.Altitude + " " + l.Flightnumber + " " + l.FlightRule))));
        }

        /// <summary>
        /// The steps of the controller's compileFlightplan: export to TXT, read the files back,
        /// compile and load the traffic file as installed plan.
        /// </summary>
        [Fact]
        public void ExportToAIGTTools_CompiledAndLoadedAsInstalled_KeepsTheSchedule()
        {
            using (FlightplanTestFiles files = new FlightplanTestFiles())
            {
                // The plan is loaded for FSX here, while the compiled file is later loaded as
                // P3Dv4, and the installed plan reports that later simulator.
                Flightplan_Setup setup = FlightplanLoader.LoadFromZIPV2(files.CombinedDB(), files.AirportDB(), files.Path_("temp"), FSType.FSX, files.DLHZip());
                // Setting every registration to 42 makes the activity level distinguishable from
                // the ZIP's 100 and 50 in both the text and the compiled file.
                foreach (Registration registration in setup.Schedule.Aircraft)
                    registration.ActivityLevel = 42;

                TTools tt = FlightplanExporter.ExportToAIGTTools(setup);
                string txt = files.Path_("txt2bgl");
                tt.WriteSourceFiles(txt);
                // The writer produces one aircraft, one airports and one flightplans file named
                // after the airline; sorted by name, index 2 is the flightplans file.
                string[] names = Directory.GetFiles(txt).Select(n => Path.GetFileName(n)).OrderBy(n => n).ToArray();
                Assert.Equal(new[] { "Aircraft_Lufthansa.txt", "Airports_Lufthansa.txt", "Flightplans_Lufthansa.txt" }, names);
                // The exported line keeps the WEEK rotation with day-prefixed times and carries
                // the 42% set above.
                Assert.Contains("AC#1,D-AIZA,42%,WEEK,IFR,0/06:00,0/07:05,330,F,0100,EDDM,0/08:00,0/09:05,330,F,0101,EDDF", File.ReadAllLines(Path.Combine(txt, names[2])));

                // The files are passed in aircraft, airports, flightplans order, which the sorted
                // names give.
                TTools read = TTools.ReadFiles(Path.Combine(txt, names[0]), Path.Combine(txt, names[1]), Path.Combine(txt, names[2]), FlightSimVersion.FS_12);
                // Removing the prefix and extension from Traffic_DLH.bgl leaves DLH. With Filepath
                // set to the temp folder, the compiled file is then expected at Traffic_DLH.bgl
                // there.
                read.Name = "Traffic_DLH.bgl".Replace("Traffic_", "").Replace(".bgl", "");
                read.Filepath = files.Dir;
                // CompileForAIFP is set through the type name, so it is static and stays set for
                // every later compile in the process.
                TTools.CompileForAIFP = true;
                read.WriteTrafficFile();

                Flightplan_Installed installed = FlightplanLoader.LoadFromBGL(files.CombinedDB(), files.AirportDB(), files.Path_("Traffic_DLH.bgl"), FSType.P3Dv4);

                Assert.Equal(FlighplanSourceType.BGL, installed.SourceType);
                Assert.Equal(FSType.P3Dv4, installed.FSType);
                Assert.Equal("DLH", installed.Name);
                // The flattened schedules must match leg for leg, so compiling keeps times,
                // altitudes, flight numbers, rules, rotations and activity levels.
                Assert.Equal(legs(setup), legs(installed));
                Assert.All(installed.Schedule.Variations, n => Assert.Equal(Variation_Type.Installed, n.Type));
                // Variation titles and cruise speeds must survive in order. Airports are compared
                // rounded to three decimals because their coordinates pass through text as degrees
                // and decimal minutes.
                Assert.Equal(setup.Schedule.Variations.Select(n => n.Title + n.CruiseSpeed), installed.Schedule.Variations.Select(n => n.Title + n.CruiseSpeed));
                Assert.Equal(setup.Schedule.Airports.Select(n => n.ID + n.Location.getLAT().ToString("0.000") + n.Location.getLON().ToString("0.000") + n.Elevation),
                    installed.Schedule.Airports.Select(n => n.ID + n.Location.getLAT().ToString("0.000") + n.Location.getLON().ToString("0.000") + n.Elevation));
                // Each installed variation's schedule points back to the installed plan itself as
                // its airline.
                Assert.Same(installed, installed.Schedule.Variations[0].Schedule is Schedule_Installed s ? s.Airline : null);
                Assert.False(installed.IsBoat);
                // The compiled BGL holds two records, matching the plan's two registrations.
                Assert.Equal(2, TTools.GetRecordOffsets(files.Path_("Traffic_DLH.bgl")).Count);
            }
        }

        /// <summary>
        /// The install page's substitute (AircraftSubstituteControl links the chosen fltsim and marks
        /// the variation edited) is the aircraft compileFlightplan compiles.
        /// </summary>
        [Fact]
        public void ExportToAIGTTools_EditedVariation_CompilesTheSubstitute()
        {
            using (FlightplanTestFiles files = new FlightplanTestFiles())
            {
                Flightplan_Setup setup = FlightplanLoader.LoadFromZIPV2(files.CombinedDB(), files.AirportDB(), files.Path_("temp"), FSType.FSX, files.DLHZip());
                // A one-section aircraft.cfg yields a single fltsim with the Condor title, which
                // replaces the A320 variation's aircraft.
                File.WriteAllText(files.Path_("aircraft.cfg"), "[fltsim.0]\r\ntitle=Airbus A320 Condor\r\n");
                AircraftCFG_ESP cfg = new AircraftCFG_ESP(new INI(files.Path_("aircraft.cfg")), files.Dir);
                cfg.readCFGFiles(files.CombinedDB());
                setup.Schedule.Variations[0].Fltsim = cfg.Entries[0];
                // Linking the fltsim and marking the variation Edited makes the exporter use that
                // fltsim's title, while the 747 keeps its own.
                setup.Schedule.Variations[0].Status = Status.Edited;

                TTools tt = FlightplanExporter.ExportToAIGTTools(setup);

                Assert.Equal(new[] { "Airbus A320 Condor", "AIA Boeing 747-400 Lufthansa" }, tt.Aircraft.Select(n => n.Title));
            }
        }

        /// <summary>
        /// The controller's saveALRAZO: the exported plan is saved and read back as installed plan.
        /// </summary>
        [Fact]
        public void ExportToALRAZO_SavedAndLoaded_KeepsTheSchedule()
        {
            using (FlightplanTestFiles files = new FlightplanTestFiles())
            {
                Flightplan_Setup setup = FlightplanLoader.LoadFromZIPV2(files.CombinedDB(), files.AirportDB(), files.Path_("temp"), FSType.FSX, files.DLHZip());
                foreach (Registration registration in setup.Schedule.Aircraft)
                    registration.ActivityLevel = 100;

                // Save writes the ALRAZO file, which LoadFromALRAZO then reads back using the same
                // databases.
                FlightplanExporter.ExportToALRAZO(setup).Save(files.Path_("Traffic_DLH.alrazo"));
                Flightplan_Installed installed = FlightplanLoader.LoadFromALRAZO(files.CombinedDB(), files.AirportDB(), files.Path_("Traffic_DLH.alrazo"));

                Assert.Equal(FlighplanSourceType.ALRAZO, installed.SourceType);
                Assert.Equal(legs(setup), legs(installed));
                // Only the three airports the legs use come back, sorted here because the saved
                // order is not asserted. EDDF is matched again to the test airport database entry.
                Assert.Equal(new[] { "EDDF", "EDDM", "KJFK" }, installed.Schedule.Airports.Select(n => n.ID).OrderBy(n => n));
                Assert.Equal("Frankfurt am Main", installed.Schedule.Airports.Single(n => n.ID == "EDDF").DBEntry.Name);
            }
        }
    }
}
