/*
 * Writes a two-airline XML database into a fresh temp folder, opens it with
 * LANVORAFlightplanDatabaseLocal, and checks how each Airline element's file attribute and child
 * elements are read into an entry.
 */
using System.IO;
using GaltaRa.Common.Flightplans.Database.Local;
using Xunit;

namespace GaltaRa.Tests.Database
{
    public class LocalFlightplanDatabaseTests
    {
        [Fact]
        public void Open_ReadsAirlinesFromXml()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            string file = Path.Combine(dir, "Flightplans.xml");
            // The ICAO text has spaces around it and the logo path mixes both separator kinds, so
            // the asserts show that Open trims the text and keeps only the logo's file name.
            File.WriteAllText(file, "<Database><Airline file=\"a.alrazo\"><ICAO> DLH </ICAO><IATA>LH</IATA><Name>Lufthansa</Name>"
                + "<Callsign>LUFTHANSA</Callsign><Logo>img\\logos/dlh.png</Logo></Airline><Airline file=\"b.alrazo\"><ICAO>AFR</ICAO></Airline></Database>");

            var db = new LANVORAFlightplanDatabaseLocal();
            db.Open(file);

            Assert.Equal(2, db.Airlines.Count);
            var dlh = db.Airlines[0];
            Assert.Equal("a.alrazo", dlh.Filename);
            Assert.Equal("DLH", dlh.ICAO);
            Assert.Equal("LH", dlh.IATA);
            Assert.Equal("Lufthansa", dlh.Airline);
            Assert.Equal("LUFTHANSA", dlh.Callsign);
            Assert.Equal("dlh.png", dlh.LogoFilename);
            // The second airline has only an ICAO element, so Open still reads an entry when the
            // other fields are absent.
            Assert.Equal("AFR", db.Airlines[1].ICAO);
        }
    }
}
