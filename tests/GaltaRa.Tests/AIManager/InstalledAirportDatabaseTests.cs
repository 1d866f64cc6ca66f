/*
 * Checks that InstalledAirportDatabase, built from a database path, reads the airport list, keeps
 * only the first entry of each ID and drops entries whose files are missing from the AIGTC,
 * scenery and texture folders beside the database. It then checks that the cleaned list is written
 * back and that a missing database file is created empty. Each test instance gets its own
 * temporary folder, which Dispose removes again.
 */
using GaltaRa.AIManager.Classes.OCI.Airports;
using GaltaRa.Utilities.FlightSimulator;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace GaltaRa.Tests.AIManager
{
    public class InstalledAirportDatabaseTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so each test gets a fresh folder and no files
        /// are shared between runs.
        /// </summary>
        readonly string dir = Directory.CreateTempSubdirectory("aimtt").FullName;

        public void Dispose()
        {
            // The delete is recursive because the test leaves subfolders and the rewritten
            // database behind.
            Directory.Delete(dir, true);
        }

        [Fact]
        public void InstalledAirports_ReadCleanedOfMissingFilesAndSaved()
        {
            string database = Path.Combine(dir, "InstalledAirports.xml");
            // Only EDDF's three files are written, so every other entry that names a file is
            // missing at least one of them.
            Directory.CreateDirectory(Path.Combine(dir, "AIGTC"));
            Directory.CreateDirectory(Path.Combine(dir, "scenery"));
            Directory.CreateDirectory(Path.Combine(dir, "texture"));
            File.WriteAllText(Path.Combine(dir, "AIGTC", "EDDF.xml"), "x");
            File.WriteAllText(Path.Combine(dir, "scenery", "EDDF.bgl"), "x");
            File.WriteAllText(Path.Combine(dir, "texture", "EDDF.dds"), "x");
            // EDDF appears twice with version 2 first. The files named by EDDM, KJFK and LOWW are
            // never created, and EGLL names no files at all, so EGLL is kept.
            File.WriteAllText(database, "<Airports>" +
                "<Airport id=\"EDDF\" version=\"2\"><AIGTC file=\"EDDF.xml\"/><Scenery fs=\"P3DV5\"><File>EDDF.bgl</File><File>EDDF.dds</File></Scenery></Airport>" +
                "<Airport id=\"EDDF\" version=\"1\"><AIGTC file=\"\"/></Airport>" +
                "<Airport id=\"EDDM\" version=\"1\"><AIGTC file=\"EDDM.xml\"/><Scenery fs=\"P3DV4\"/></Airport>" +
                "<Airport id=\"KJFK\" version=\"1\"><AIGTC file=\"\"/><Scenery fs=\"P3DV6\"><File>KJFK.bgl</File></Scenery></Airport>" +
                "<Airport id=\"LOWW\" version=\"1\"><AIGTC file=\"\"/><Scenery fs=\"P3DV6\"><File>LOWW.dds</File></Scenery></Airport>" +
                "<Airport id=\"EGLL\" version=\"3\"/></Airports>");

            InstalledAirportDatabase airports = new InstalledAirportDatabase(database);

            // The first entry of an ID wins; entries whose AIGTC, scenery or texture file is gone are dropped
            Assert.Equal(new[] { "EDDF:2", "EGLL:3" }, airports.Entries.Select(n => n.ID + ":" + n.Version));
            // The upper-case fs="P3DV5" is read as FSType.P3Dv5, so the parse ignores case.
            Assert.Equal(FSType.P3Dv5, airports.Entries[0].BGL_FSType);
            Assert.Equal(new[] { "EDDF.bgl", "EDDF.dds" }, airports.Entries[0].BGL_Files);
            // What is saved reads back the same
            InstalledAirportDatabase again = new InstalledAirportDatabase(database);
            // The FS type is printed only when there are scenery files, so EGLL's unset type stays
            // out of the comparison. EGLL's trailing empty field shows that a missing AIGTC
            // element reads back as an empty file name.
            Assert.Equal(new[] { "EDDF:2:P3Dv5:EDDF.xml", "EGLL:3::" }, again.Entries.Select(n => n.ID + ":" + n.Version + ":" + (n.BGL_Files.Count > 0 ? n.BGL_FSType.ToString() : "") + ":" + n.AIGTC_File));
            // A missing database starts empty on disk
            Assert.Empty(new InstalledAirportDatabase(Path.Combine(dir, "new.xml")).Entries);
            Assert.True(File.Exists(Path.Combine(dir, "new.xml")));
        }
    }
}
