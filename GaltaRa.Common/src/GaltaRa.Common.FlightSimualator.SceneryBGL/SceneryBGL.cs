/*
 * Collects the airport idents and names from a compiled scenery BGL. It walks the header's section
 * table, skips every section except airport sections, and follows each subsection to its run of
 * records. Each record is decoded by readAirport. The whole file is read into memory, and the
 * reader seeks to absolute offsets.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using GaltaRa.Utilities.FlightSimulator;

namespace GaltaRa.Common.FlightSimualator.SceneryBGL
{
    /// <summary>
    /// Reads the airport records of a compiled scenery BGL file (FSX, Prepar3D and MSFS layout:
    /// a 0x38 byte header, 20 byte section pointers, 16 byte subsections, airport section type 0x03).
    /// </summary>
    public class SceneryBGL
    {
        private const uint SECTION_AIRPORT = 0x03;
        private const ushort RECORD_AIRPORT_FSX = 0x3C;
        private const ushort SUBRECORD_NAME = 0x19;

        private readonly string file;

        /// <summary>
        /// The record layout is read from each record's id, so every simulator's files read alike.
        /// </summary>
        public SceneryBGL(string file, FSType fsType)
        {
            this.file = file;
        }

        public List<AirportBGLInfo> GetAirportsInFile()
        {
            List<AirportBGLInfo> airports = new List<AirportBGLInfo>();
            byte[] data = File.ReadAllBytes(file);
            using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
            {
                // The section count is stored at offset 0x14 of the header.
                reader.BaseStream.Position = 0x14;
                uint sections = reader.ReadUInt32();

                for (int s = 0; s < sections; s++)
                {
                    // Section entries are 20 bytes each and start right after the 0x38 byte
                    // header. Only the first four of the five uints are read.
                    reader.BaseStream.Position = 0x38 + s * 20;
                    uint type = reader.ReadUInt32();
                    uint sizeFlag = reader.ReadUInt32();
                    uint subsections = reader.ReadUInt32();
                    uint subsectionOffset = reader.ReadUInt32();
                    if (type != SECTION_AIRPORT)
                        continue;

                    // Bit 16 of the flag picks the subsection size. With the bit clear, 0x40000 >>
                    // 14 = 16 bytes; with it set, 0x50000 >> 14 = 20 bytes.
                    uint subsectionSize = ((sizeFlag & 0x10000) | 0x40000) >> 0x0E;
                    for (int i = 0; i < subsections; i++)
                    {
                        // Skips the subsection's first uint to reach its record count and the
                        // absolute offset of its first record.
                        reader.BaseStream.Position = subsectionOffset + i * subsectionSize + 4;
                        uint records = reader.ReadUInt32();
                        long recordOffset = reader.ReadUInt32();

                        for (int r = 0; r < records; r++)
                        {
                            reader.BaseStream.Position = recordOffset;
                            ushort id = reader.ReadUInt16();
                            uint size = reader.ReadUInt32();
                            airports.Add(readAirport(reader, recordOffset, id, size));
                            // Records sit back to back, so each record's size leads to the next
                            // one.
                            recordOffset += size;
                        }
                    }
                }
            }
            return airports;
        }

        private AirportBGLInfo readAirport(BinaryReader reader, long start, ushort id, uint size)
        {
            // The packed ident sits 0x28 bytes into the record. Its low 5 bits are dropped before
            // base 38 decoding.
            reader.BaseStream.Position = start + 0x28;
            AirportBGLInfo airport = new AirportBGLInfo() { Code = decodeIdent(reader.ReadUInt32() >> 5), Name = "", Path = file };

            // Newer simulators write a longer airport header before the subrecords.
            long position = start + (id == RECORD_AIRPORT_FSX ? 0x38 : 0x44);
            // Walks the subrecords while a full 6 byte subrecord header still fits inside the
            // record. The first name subrecord wins; without one, Name stays empty.
            while (position + 6 <= start + size)
            {
                reader.BaseStream.Position = position;
                ushort subId = reader.ReadUInt16();
                uint subSize = reader.ReadUInt32();
                // A size under 6 would not move position past the header, so the walk stops
                // instead of looping or reading backwards.
                if (subSize < 6)
                    break;
                if (subId == SUBRECORD_NAME)
                {
                    // The name payload is the subrecord size minus its 6 byte header, with
                    // trailing NUL padding removed.
                    airport.Name = Encoding.UTF8.GetString(reader.ReadBytes((int)subSize - 6)).TrimEnd('\0');
                    break;
                }
                position += subSize;
            }
            return airport;
        }

        /// <summary>
        /// Idents are packed base 38: blank 0, '0'-'9' 2-11, 'A'-'Z' 12-37.
        /// </summary>
        private static string decodeIdent(uint value)
        {
            StringBuilder ident = new StringBuilder();
            // Digits come out least significant first and are inserted at the front. For example,
            // 459 gives 459 % 38 = 3 ('1'), then 12 ('A'), which reads "A1". A value of 0 gives an
            // empty ident.
            while (value > 0)
            {
                uint c = value % 38;
                value /= 38;
                ident.Insert(0, c == 0 ? ' ' : c < 12 ? (char)('0' + c - 2) : (char)('A' + c - 12));
            }
            return ident.ToString().Trim();
        }
    }
}
