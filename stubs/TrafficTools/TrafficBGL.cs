// Stand-in for the Traffic Tools BGL traffic compiler and reader: stores the traffic as its three TXT sections in a plain text file, not as a BGL.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GaltaRa.TrafficTools
{
    internal static class TrafficBGL
    {
        private const string Header = "TRAFFIC-STANDIN";

        internal static void Write(TTools tt, string path, bool forAIFP)
        {
            List<string> lines = new List<string> { Header, "AIFP=" + forAIFP, "[Aircraft]" };
            lines.AddRange(tt.AircraftLines());
            lines.Add("[Airports]");
            lines.AddRange(tt.AirportLines());
            lines.Add("[Flightplans]");
            lines.AddRange(tt.FlightplanLines());
            File.WriteAllLines(path, lines);
        }

        internal static TTools Read(string path)
        {
            string[] lines = File.ReadAllLines(path);
            if (lines.Length == 0 || lines[0] != Header)
                throw new InvalidDataException("Not a traffic file of the stand-in compiler: " + path);
            int ac = System.Array.IndexOf(lines, "[Aircraft]");
            int apt = System.Array.IndexOf(lines, "[Airports]");
            int fp = System.Array.IndexOf(lines, "[Flightplans]");
            TTools tt = new TTools();
            tt.ReadLines(lines.Skip(ac + 1).Take(apt - ac - 1), lines.Skip(apt + 1).Take(fp - apt - 1), lines.Skip(fp + 1));
            return tt;
        }

        /// <summary>
        /// Byte positions of the lines of the [Flightplans] section
        /// </summary>
        internal static List<long> RecordOffsets(string path)
        {
            List<long> offsets = new List<long>();
            bool inFlightplans = false;
            long position = 0;
            foreach (string line in File.ReadAllText(path).Split('\n'))
            {
                if (inFlightplans && line.Trim() != "")
                    offsets.Add(position);
                if (line.Trim() == "[Flightplans]")
                    inFlightplans = true;
                position += System.Text.Encoding.UTF8.GetByteCount(line) + 1;
            }
            return offsets;
        }
    }
}
