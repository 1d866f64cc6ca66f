/*
 * Checks FlightplanLoader.LoadFromZIPV2 on three ZIPs built by FlightplanTestFiles: a full plan
 * with Traffic Tools text files, a configuration XML and a logo; a ZIP whose legs name unknown
 * aircraft and airports; and one without a flightplans file. A last test replaces an airport in a
 * loaded plan and follows the change into the legs.
 */
using System.IO;
using System.Linq;
using GaltaRa.Common.Environment.DateTime;
using GaltaRa.Common.FlightSimulator.Flightplans;
using GaltaRa.Common.Flightplans;
using GaltaRa.Common.Flightplans.Configuration.Enum;
using GaltaRa.Utilities.FlightSimulator;
using Xunit;

namespace GaltaRa.Tests.Flightplans
{
    public class FlightplanLoaderTests
    {
        [Fact]
        public void LoadFromZIPV2_ReadsTrafficToolsFilesAndConfiguration()
        {
            using (FlightplanTestFiles files = new FlightplanTestFiles())
            {
                string temp = files.Path_("temp");
                Directory.CreateDirectory(temp);
                // This stale file must be gone after loading, which shows that the loader empties
                // the extraction folder before unpacking.
                File.WriteAllText(Path.Combine(temp, "old.txt"), "left from an earlier plan");

                Flightplan_Setup plan = FlightplanLoader.LoadFromZIPV2(files.CombinedDB(), files.AirportDB(), temp, FSType.P3Dv5, files.DLHZip());

                Assert.Empty(plan.Errors);
                Assert.Equal(FlighplanSourceType.Source, plan.SourceType);
                // The ZIP's own file name is kept, while the plan name comes from the
                // configuration's airline attribute.
                Assert.Equal("DLH_Summer_2023.zip", plan.ZIPFilename);
                Assert.Equal("Lufthansa", plan.Name);
                Assert.True(File.Exists(Path.Combine(temp, "logo.png")));
                Assert.False(File.Exists(Path.Combine(temp, "old.txt")));

                // Airports keep the text file's order. N50* 1.98' is 50 + 1.98/60 ≈ 50.033, and
                // W73* 46.73' is −(73 + 46.73/60) ≈ −73.779, negative because of the W.
                Assert.Equal(new[] { "EDDF", "EDDM", "KJFK" }, plan.Schedule.Airports.Select(n => n.ID));
                Assert.Equal(50.033, plan.Schedule.Airports[0].Location.getLAT(), 3);
                Assert.Equal(-73.7788, plan.Schedule.Airports[2].Location.getLON(), 3);
                // Elevation is the last field of the airport line, 1487 for EDDM.
                Assert.Equal(1487, plan.Schedule.Airports[1].Elevation);
                // Only EDDF has a row in the test airport database, so only EDDF gets a DBEntry
                // with a name.
                Assert.Equal("Frankfurt am Main", plan.Schedule.Airports[0].DBEntry.Name);

                // Variations follow the AC# order, so the A320 comes first, and its DBEntry is the
                // test aircraft entry with code A320.
                Variation_Setup a320 = (Variation_Setup)plan.Schedule.Variations[0];
                Assert.Equal("FSPXAI Airbus A320-200 Lufthansa", a320.Title);
                Assert.Equal("A320", a320.DBEntry.Title.Code);
                Registration aiza = a320.Registrations.Single();
                Assert.Equal("D-AIZA", aiza.Registration);
                // The WEEK rotation gives 7, and D-ABYA's 24Hr rotation below gives 1.
                Assert.Equal(7, aiza.Rotation);
                // Each registration refers back to the variation that owns it.
                Assert.Same(a320, aiza.Variation);
                Leg[] legs = aiza.Legs.ToArray();
                Assert.Equal("EDDF", legs[0].DepartureAirport.ID);
                Assert.Equal("EDDM", legs[0].ArrivalAirport.ID);
                Assert.Equal("EDDM", legs[1].DepartureAirport.ID);
                Assert.Equal("0101", legs[1].Flightnumber);
                // A day-prefixed time such as 0/08:00 is read as the time of day 08:00.
                Assert.Equal("08:00", legs[1].STD.TwentyfourHourFormat);
                Assert.Equal(330, legs[1].Altitude);

                Registration abya = plan.Schedule.Aircraft.Single(n => n.Registration == "D-ABYA");
                Assert.Equal(1, abya.Rotation);
                // The 50% field becomes activity level 50.
                Assert.Equal(50, abya.ActivityLevel);
                Assert.Equal("KJFK", abya.Legs.First().ArrivalAirport.ID);

                Assert.Equal(FlightplanConfigurationFileType.ALRAZO, plan.FlightplanConfiguration.ConfigType);
                // The configuration's season text "Summer 2023" compares equal to Season(2023,
                // "Su"), so an abbreviation and the full name are the same season.
                Assert.Equal(new Season(2023, "Su"), plan.FlightplanConfiguration.Season);
                // The Aircraft element's filename and model attributes link the A320 variation to
                // its data set and to the model entry whose developer is FSPXAI.
                Assert.Equal("dlh_a320.zip", a320.AircraftDataSet.Filename);
                Assert.Equal("FSPXAI", a320.AircraftDataSet.ModelDBEntry.DeveloperName);
                // Each data set reaches back through its AircraftSet to the same configuration
                // object the plan holds.
                Assert.Same(plan.FlightplanConfiguration, a320.AircraftDataSet.AircraftSet.FlightplanConfiguration);
                Variation b744 = plan.Schedule.Variations[1];
                // The 747 Aircraft element has only a replacement attribute, so its data set is
                // empty and points to the A320 data set named by that title.
                Assert.True(b744.AircraftDataSet.IsReplacement);
                Assert.True(b744.AircraftDataSet.IsEmpty);
                Assert.Same(a320.AircraftDataSet, b744.AircraftDataSet.Replacement);
            }
        }

        [Fact]
        public void LoadFromZIPV2_ListsMissingAircraftAndAirportsAsErrors()
        {
            using (FlightplanTestFiles files = new FlightplanTestFiles())
            {
                // AC#3 does not appear in the aircraft file and LOWW does not appear in the
                // airports file; the D-AAAA line is dropped while D-AIZB is kept.
                string zip = files.Zip("Broken", "Aircraft_X.txt", FlightplanTestFiles.Aircraft, "Airports_X.txt", FlightplanTestFiles.Airports,
                    "Flightplans_X.txt", "AC#3,D-AAAA,100%,24Hr,IFR,06:00,07:00,330,F,1,EDDF\nAC#1,D-AIZB,100%,24Hr,VFR,06:00,07:00,330,F,1,LOWW,08:00,09:00,330,F,2,EDDF\n");

                Flightplan_Setup plan = FlightplanLoader.LoadFromZIPV2(files.CombinedDB(), files.AirportDB(), files.Path_("temp"), FSType.FSX, zip);

                // LOWW is listed once, though two legs use it
                Assert.Equal(new[] { FlightplanLoader.ERROR_AIRCRAFT_MISSING, FlightplanLoader.ERROR_AIRPORT_MISSING }, plan.Errors.Select(n => n.Code));
                // This ZIP has no XML, so the plan has no configuration.
                Assert.Null(plan.FlightplanConfiguration);
                Assert.Equal("D-AIZB", plan.Schedule.Aircraft.Single().Registration);
                // Without a configuration, the name is the part after the underscore in the text
                // file names (X), not the ZIP name.
                Assert.Equal("X", plan.Name);
            }
        }

        [Fact]
        public void LoadFromZIPV2_ThrowsWithoutFlightplansFile()
        {
            using (FlightplanTestFiles files = new FlightplanTestFiles())
            {
                string zip = files.Zip("NoPlans", "Aircraft_X.txt", FlightplanTestFiles.Aircraft, "Airports_X.txt", FlightplanTestFiles.Airports);

                // A ZIP without the flightplans text file makes the loader throw rather than
                // return a plan with errors.
                Assert.Throws<FileNotFoundException>(() => FlightplanLoader.LoadFromZIPV2(files.CombinedDB(), files.AirportDB(), files.Path_("temp"), FSType.FSX, zip));
            }
        }

        [Fact]
        public void ReplaceAirport_ChangesAirportListAndLegs()
        {
            using (FlightplanTestFiles files = new FlightplanTestFiles())
            {
                Flightplan_Setup plan = FlightplanLoader.LoadFromZIPV2(files.CombinedDB(), files.AirportDB(), files.Path_("temp"), FSType.FSX, files.DLHZip());
                // A new airport object with an ID that no file contains is put in place of EDDM.
                Common.Aviation.Airports.Airport local = new Common.Aviation.Airports.Airport("EDDM2");

                // The second argument is the ID to replace; the given object takes its place in
                // the airport list and in every leg.
                plan.ReplaceAirport(local, "EDDM");

                // The new airport keeps EDDM's index in the list, and both the first leg's arrival
                // and the second leg's departure now refer to that same object, while EDDF is
                // untouched.
                Assert.Same(local, plan.Schedule.Airports[1]);
                Leg[] legs = plan.Schedule.Aircraft.First().Legs.ToArray();
                Assert.Same(local, legs[0].ArrivalAirport);
                Assert.Same(local, legs[1].DepartureAirport);
                Assert.Equal("EDDF", legs[1].ArrivalAirport.ID);
            }
        }
    }
}
