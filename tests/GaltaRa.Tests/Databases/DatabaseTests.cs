/*
 * Exercises three databases built from shipped data through their parameterless constructors: the
 * combined model and aircraft database, the host database that classifies download URLs, and the
 * airline status list. Each test asserts on known entries and on how a lookup behaves when nothing
 * matches.
 */
using System.Linq;
using GaltaRa.Databases.AirlineStatus;
using GaltaRa.Databases.Combined;
using GaltaRa.Databases.Hosts;
using GaltaRa.Utilities.FlightSimulator;
using Xunit;

namespace GaltaRa.Tests.Databases
{
    public class DatabaseTests
    {
        [Fact]
        public void CombinedDB_FindsModelsAndAircraftTypesInTheShippedData()
        {
            CombinedDB db = new CombinedDB();

            Assert.Equal("FSPXAI_A320_CFM_MSFS", db.getModelByFSVersion("FSPXAI_A320", FSType.MSFS2020, true).Identifyer);
            // With the third argument true, TFS_B738 gives null for P3Dv5. With false, it gives
            // TFS_B738_WL, so that flag decides whether a lookup with no direct match falls back
            // to another model or returns null.
            Assert.Null(db.getModelByFSVersion("TFS_B738", FSType.P3Dv5, true));
            Assert.Equal("TFS_B738_WL", db.getModelByFSVersion("TFS_B738", FSType.P3Dv5, false).Identifyer);
            // A model's CFG entries carry an action, and the A320 MSFS model has exactly one, Set.
            Assert.Equal("Set", db.getModelByIdentifyer("FSPXAI_A320_CFM_MSFS").CFGEntries.Single().Action.ToString());

            Assert.Equal(32.3, db.getEntryByIdentifyer("AIA_B744_GE").AviationDBEntry.Parking);
            // getEntry maps a full livery title to its aircraft type's name and code. A title that
            // matches no entry gives null.
            Assert.Equal("Airbus A320-200", db.getEntry("FSPXAI Airbus A320-200 Lufthansa D-AIZA").Title.Name);
            Assert.Equal("B74F", db.getEntry("AIA Boeing 747-400F Cargolux").Title.Code);
            Assert.Null(db.getEntry("Cessna 172"));
        }

        [Fact]
        public void FindHostForURL_MatchesSubdomains_AndNamesAnUnknownHostAfterIt()
        {
            HostDB db = new HostDB();

            Assert.Equal("AVSIM", db.findHostForURL("https://library.avsim.net/download.php?DLID=1").Name);
            Assert.Equal("AVSIM", db.findHostForURL("https://www.avsim.com/files/file/1").Name);
            Assert.True(db.findHostForURL("https://drive.google.com/file/d/x").ManualDownload);
            // A host that is not in the database still yields an entry, named after the URL's host
            // name and not flagged for manual download.
            HostDBEntry unknown = db.findHostForURL("https://files.example.org/a.zip");
            Assert.Equal("files.example.org", unknown.Name);
            Assert.False(unknown.ManualDownload);
        }

        [Fact]
        public void AirlineStatusDB_ReadsStatusAndNewName()
        {
            var list = new AirlineStatusDB().List;

            // Single also proves that each airline name occurs only once in the list.
            AirlineStatusDBEntry alitalia = list.Single(n => n.Airline == "Alitalia");
            Assert.Equal(AirlineStatus.Replaced, alitalia.Status);
            Assert.Equal("ITA Airways", alitalia.NewName);
            Assert.Equal(AirlineStatus.Defunct, list.Single(n => n.Airline == "Air Berlin").Status);
        }
    }
}
