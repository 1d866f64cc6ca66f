/*
 * Checks that InstalledFlightplanDatabase saves its airline entries and reads them back, and that
 * it flags a file it cannot parse. An entry is built from the shared test configuration XML, given
 * a file name and a source URL, saved, and then read by a second instance on the same path.
 */
using System.IO;
using System.Linq;
using GaltaRa.Common.Environment.DateTime;
using GaltaRa.Common.Flightplans.Configuration;
using GaltaRa.Common.Flightplans.Database;
using Xunit;

namespace GaltaRa.Tests.Flightplans
{
    public class InstalledFlightplanDatabaseTests
    {
        [Fact]
        public void Save_WritesEntriesThatOpenReadsBack()
        {
            using (FlightplanTestFiles files = new FlightplanTestFiles())
            {
                File.WriteAllText(files.Path_("DLH.xml"), FlightplanTestFiles.Configuration);
                string path = files.Path_("FPDatabase.xml");
                InstalledFlightplanDatabase database = new InstalledFlightplanDatabase(path);
                // A path with no file yet still opens without the flag, and Directory is the
                // folder that holds the path.
                Assert.False(database.UnabletoLoad);
                Assert.Equal(files.Dir, database.Directory);

                // Airline, callsign, logo URL and season come from the configuration's attributes;
                // the file name and source URL are set by hand.
                InstalledFlightplanDatabaseEntry entry = new InstalledFlightplanDatabaseEntry(FlightplanConfiguration.ReadFile(files.Path_("DLH.xml")));
                entry.Filename = "Traffic_DLH.bgl";
                entry.SourceURL = "http://127.0.0.1/DLH.zip";
                database.Airlines.Add(entry);
                database.save();

                // A second instance opens the saved file, so these values come from disk and not
                // from the first object.
                InstalledFlightplanDatabaseEntry read = new InstalledFlightplanDatabase(path).Airlines.Single();
                Assert.Equal("Traffic_DLH.bgl", read.Filename);
                Assert.Equal("Lufthansa", read.Airline);
                Assert.Equal("LUFTHANSA", read.Callsign);
                Assert.Equal("http://127.0.0.1/DLH.zip", read.SourceURL);
                Assert.Equal("http://127.0.0.1/logos/dlh.png", read.LogoURL);
                // The logo file name is the last segment of the logo URL, and the season text
                // "Summer 2023" compares equal to Season(2023, "Summer").
                Assert.Equal("dlh.png", read.LogoFilename);
                Assert.Equal(new Season(2023, "Summer"), read.Season);
            }
        }

        [Fact]
        public void Open_UnreadableFileMarksDatabase()
        {
            using (FlightplanTestFiles files = new FlightplanTestFiles())
            {
                // The XML stops in the middle of an attribute, so parsing fails.
                File.WriteAllText(files.Path_("FPDatabase.xml"), "<Database><Airline file=");

                InstalledFlightplanDatabase database = new InstalledFlightplanDatabase(files.Path_("FPDatabase.xml"));

                // A failed load sets UnabletoLoad instead of throwing, and leaves the airline list
                // empty.
                Assert.True(database.UnabletoLoad);
                Assert.Empty(database.Airlines);
            }
        }
    }
}
