/*
 * Checks the airport database built from its shipped data: lookups by code in each simulator's
 * column, the difference between the column-wide search and the indexer, UTC offsets refreshed for
 * a given instant, and how an Airport's ID and ICAO can differ.
 */
using System;
using System.Linq;
using GaltaRa.Common.Aviation.Airports;
using GaltaRa.Databases.Airports;
using GaltaRa.Databases.General;
using Xunit;

namespace GaltaRa.Tests.Databases
{
    public class AirportDBTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each fact, so every test gets its own freshly
        /// loaded database.
        /// </summary>
        private readonly AirportDB db = new AirportDB();

        [Fact]
        public void SimulatorCodeLookup_ReadsThatSimulatorsColumnOfTheShippedData()
        {
            // VOBG resolves to VOBL in the FSX column but not in the P3D one, while VOBL itself is
            // found under P3D; an unknown code gives null instead of throwing.
            Assert.Equal("VOBL", db["VOBG", Code.FSX].ID);
            Assert.Null(db["VOBG", Code.P3D]);
            Assert.Equal("VOBL", db["VOBL", Code.P3D].ID);
            Assert.Null(db["XXXX", Code.XP]);
        }

        [Fact]
        public void GetAirports_MatchesEveryColumn_WhileTheIndexerMatchesOnlyIDAndICAO()
        {
            // The search for LTBA also returns LTFM, which matches in another column, while the
            // indexer returns only LTBA and finds nothing for VOBG.
            Assert.Equal(new[] { "LTBA", "LTFM" }, db.GetAirports("LTBA").Select(n => n.ID));
            Assert.Equal(new[] { "LTBA" }, db["LTBA"].Select(n => n.ID));
            Assert.Empty(db["VOBG"]);
        }

        [Fact]
        public void UpdateAirportTimeZones_GivesTheAirportsOffsetIncludingDaylightSaving()
        {
            Airport frankfurt = new Airport("EDDF") { DBEntry = db["EDDF"].First() };
            Airport sydney = new Airport("YSSY") { DBEntry = db["YSSY"].First() };

            // Mid-January and mid-July instants give the winter and summer offsets: Frankfurt goes
            // from +1 to +2 hours while Sydney goes from +11 to +10, because the two hemispheres
            // shift in opposite months.
            db.UpdateAirportTimeZones(new DateTime(2025, 1, 15, 12, 0, 0, DateTimeKind.Utc));
            Assert.Equal(TimeSpan.FromHours(1), frankfurt.getUTCOffset());
            Assert.Equal(TimeSpan.FromHours(11), sydney.getUTCOffset());

            db.UpdateAirportTimeZones(new DateTime(2025, 7, 15, 12, 0, 0, DateTimeKind.Utc));
            Assert.Equal(TimeSpan.FromHours(2), frankfurt.getUTCOffset());
            Assert.Equal(TimeSpan.FromHours(10), sydney.getUTCOffset());
            // An airport with no database entry reports a zero offset.
            Assert.Equal(TimeSpan.Zero, new Airport("ZZZZ").getUTCOffset());
        }

        [Fact]
        public void ChangeID_KeepsTheICAO_AndAnAirportDBEntryGivesTheRealICAO()
        {
            Airport apt = new Airport("LTBA");
            // ChangeID changes ID but leaves ICAO at the value passed to the constructor.
            apt.ChangeID("LTFM");
            Assert.Equal("LTFM", apt.ID);
            Assert.Equal("LTBA", apt.ICAO);

            // Once a DBEntry is set, ICAO comes from that entry (VOBL) and not from the ID passed
            // to the constructor.
            Airport bengaluru = new Airport("VOBG") { DBEntry = db["VOBG", Code.FSX] };
            Assert.Equal("VOBL", bengaluru.ICAO);
        }
    }
}
