/*
 * Builds a minimal scenery BGL file byte by byte and checks that SceneryBGL lists its airports. A
 * second test reads an AirportSet XML and picks an AirportDataSet by simulator and variant name.
 * packIdent and airportRecord produce the airport records, and the hand-written header and section
 * tables point at them, so every length and offset written in the test must agree with those
 * records.
 */
using System.IO;
using System.Linq;
using System.Text;
using GaltaRa.Common.FlightSimualator.SceneryBGL;
using GaltaRa.Common.Flightplans.Airports;
using GaltaRa.Utilities.FlightSimulator;
using Xunit;

namespace GaltaRa.Tests.Databases
{
    public class SceneryTests
    {
        /// <summary>
        /// Packs an identifier as a base-38 number, with digits mapped to 2–11 and letters from 'A'
        /// upward to 12 and above, then shifts the result left by five bits. For EDDF,
        /// ((16·38+15)·38+15)·38+17 = 900199, which shifts to 28806368.
        /// </summary>
        private static uint packIdent(string ident)
        {
            uint v = 0;
            foreach (char c in ident)
                v = v * 38 + (uint)(char.IsDigit(c) ? c - '0' + 2 : c - 'A' + 12);
            return v << 5;
        }

        /// <summary>
        /// Writes one airport record in this order: a 2-byte id, a 4-byte total size, zero padding
        /// up to offset 0x28, the packed ident at 0x28, padding up to headerSize, then a name
        /// subrecord. headerSize must be at least 0x2C, or the second padding length would be
        /// negative.
        /// </summary>
        private static byte[] airportRecord(ushort id, int headerSize, string icao, string name)
        {
            byte[] nameBytes = Encoding.ASCII.GetBytes(name);
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(id);
            // The total size is the header plus the name subrecord's 2-byte id, its 4-byte size
            // and the name bytes, for example 0x38 + 6 + 17 = 79 for Frankfurt am Main.
            w.Write((uint)(headerSize + 6 + nameBytes.Length));
            // The id (2 bytes) and size (4 bytes) are already written, so 0x28 − 6 zero bytes
            // bring the ident to offset 0x28.
            w.Write(new byte[0x28 - 6]);
            w.Write(packIdent(icao));
            w.Write(new byte[headerSize - 0x2C]);
            // The name subrecord carries its own size, 6 plus the name length, so a reader can
            // step over it.
            w.Write((ushort)0x19);
            w.Write((uint)(6 + nameBytes.Length));
            w.Write(nameBytes);
            return ms.ToArray();
        }

        [Fact]
        public void GetAirportsInFile_ReadsCodeAndNameOfFsxAndNewerAirportRecords()
        {
            // The two records use different ids and header sizes (0x38 and 0x44), so both header
            // layouts must yield the right ident and name.
            byte[] fsx = airportRecord(0x3C, 0x38, "EDDF", "Frankfurt am Main");
            byte[] p3d = airportRecord(0x56, 0x44, "K1G4", "Grand Canyon West");
            string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "APX.bgl");
            using (BinaryWriter w = new BinaryWriter(File.Create(file)))
            {
                // This fixed header is 4+4+8+4+4+32 = 56 bytes, equal to the 0x38 written second,
                // so the section entries start right after it; the 2 matches the two section
                // entries below.
                w.Write(0x19920201u); w.Write(0x38u); w.Write(0ul); w.Write(0x08051803u); w.Write(2u);
                w.Write(new byte[32]);
                // a section the reader skips, then the airport section with one subsection
                w.Write(0x22u); w.Write(1u); w.Write(0u); w.Write(0u); w.Write(0u);
                // Each section entry is five uints (20 bytes), so the two entries end at 0x38 +
                // 40, where this entry points to a 16-byte subsection table.
                w.Write(0x03u); w.Write(1u); w.Write(1u); w.Write((uint)(0x38 + 40)); w.Write(16u);
                // The subsection entry points past its own 16 bytes to the records and gives their
                // combined length; its 2 matches the two records written next.
                w.Write(0u); w.Write(2u); w.Write((uint)(0x38 + 40 + 16)); w.Write((uint)(fsx.Length + p3d.Length));
                w.Write(fsx);
                w.Write(p3d);
            }

            var airports = new SceneryBGL(file, FSType.P3Dv5).GetAirportsInFile();

            Assert.Equal(new[] { "EDDF", "K1G4" }, airports.Select(n => n.Code));
            Assert.Equal(new[] { "Frankfurt am Main", "Grand Canyon West" }, airports.Select(n => n.Name));
            // Every listed airport records the BGL path it was read from.
            Assert.All(airports, n => Assert.Equal(file, n.Path));
        }

        [Fact]
        public void AirportSet_GivesTheDataSetOfTheSimulatorAndVariant()
        {
            string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "EDDF.xml");
            // Two P3Dv5 data sets differ only by Name, and the default one carries the source path
            // and the two File entries that the asserts read.
            File.WriteAllText(file,
                "<AirportSet ID=\"EDDF\">" +
                "<AirportDataSet FS=\"P3Dv5\" Name=\"default\" Version=\"1.2\"><AIGTC_AirportXML SourceURL=\"http://127.0.0.1/EDDF.xml\" SourcePath=\"AIGTC\\EDDF.xml\"/>" +
                "<File>scenery\\EDDF_AFD.bgl</File><File>texture\\EDDF.dds</File></AirportDataSet>" +
                "<AirportDataSet FS=\"P3Dv5\" Name=\"winter\" Version=\"1.0\"/>" +
                "</AirportSet>");

            AirportSet set = AirportSet.ReadFile(file);
            AirportDataSet ads = set.GetAirportDataSetForFS(FSType.P3Dv5, "default");

            // The data set links back to its AirportSet, whose AirportID comes from the ID
            // attribute.
            Assert.Equal("EDDF", ads.AirportSet.AirportID);
            Assert.Equal("1.2", ads.Version);
            Assert.Equal("AIGTC\\EDDF.xml", ads.AIGTC_AirportXML_SourcePath);
            Assert.Equal(2, ads.AFD_NeededFiles.Count);
            // A simulator with no data set in the file gives null rather than throwing.
            Assert.Null(set.GetAirportDataSetForFS(FSType.MSFS2020, "default"));
        }
    }
}
