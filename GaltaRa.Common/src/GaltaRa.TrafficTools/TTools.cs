using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GaltaRa.TrafficTools.Aviation.FlightSimulator;

namespace GaltaRa.TrafficTools
{
    /// <summary>
    /// AI traffic in the three Traffic Tools source files and compiled as traffic BGL.
    /// Aircraft_NAME.txt:    AC#1,460,"Airbus A320 Lufthansa"            (number, cruise speed kts, title)
    /// Airports_NAME.txt:    EDDF,N50* 1.59',E8* 34.29',364              (ID, latitude, longitude, elevation ft)
    /// Flightplans_NAME.txt: AC#1,D-AIAB,100%,WEEK,IFR,0/06:00,0/07:10,330,F,0100,EDDM,0/08:00,0/09:10,330,F,0101,EDDF
    ///   (aircraft, registration, activity, repeat period 24Hr/WEEK/nHr, flight rule, then per leg:
    ///   departure, arrival, flight level, F/R, flight number, destination). The first leg departs
    ///   from the last leg's destination. Times are UTC, "day/hh:mm" (0 = Monday) when the period
    ///   is longer than a day, else "hh:mm". Lines starting with // are comments.
    /// </summary>
    public class TTools
    {
        /// <summary>
        /// Compile the traffic file so that AI Flight Planner can open it
        /// </summary>
        public static bool CompileForAIFP;

        /// <summary>
        /// Name of the traffic: the files are Aircraft_Name.txt ... and Traffic_Name.bgl
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// Folder of the traffic BGL
        /// </summary>
        public string Filepath { get; set; } = "";

        public List<TToolsAircraft> Aircraft { get; } = new List<TToolsAircraft>();

        public List<TToolsAirport> Airports { get; } = new List<TToolsAirport>();

        public List<TToolsFlightplan> Flightplans { get; } = new List<TToolsFlightplan>();

        /// <summary>
        /// Writes Aircraft_Name.txt, Airports_Name.txt and Flightplans_Name.txt into directory
        /// </summary>
        public void WriteSourceFiles(string directory)
        {
            Directory.CreateDirectory(directory);
            File.WriteAllLines(Path.Combine(directory, "Aircraft_" + Name + ".txt"), AircraftLines());
            File.WriteAllLines(Path.Combine(directory, "Airports_" + Name + ".txt"), AirportLines());
            File.WriteAllLines(Path.Combine(directory, "Flightplans_" + Name + ".txt"), FlightplanLines());
        }

        /// <summary>
        /// Compiles the traffic into Filepath\Traffic_Name.bgl
        /// </summary>
        public void WriteTrafficFile()
        {
            TrafficBGL.Write(this, Path.Combine(Filepath, "Traffic_" + Name + ".bgl"), CompileForAIFP);
        }

        public static TTools ReadFiles(string aircraftFile, string airportsFile, string flightplansFile, FlightSimVersion version)
        {
            TTools tt = new TTools();
            tt.Name = Path.GetFileNameWithoutExtension(flightplansFile).Substring("Flightplans_".Length);
            tt.ReadLines(File.ReadAllLines(aircraftFile), File.ReadAllLines(airportsFile), File.ReadAllLines(flightplansFile));
            return tt;
        }

        /// <summary>
        /// Reads a compiled traffic file
        /// </summary>
        public static TTools LoadFromBGL(string path, FlightSimVersion version)
        {
            TTools tt = TrafficBGL.Read(path);
            tt.Name = Path.GetFileNameWithoutExtension(path).Replace("Traffic_", "");
            return tt;
        }

        /// <summary>
        /// The positions of the flightplan records in a compiled traffic file, one per registration
        /// </summary>
        public static List<long> GetRecordOffsets(string path)
        {
            return TrafficBGL.RecordOffsets(path);
        }

        internal IEnumerable<string> AircraftLines()
        {
            return Aircraft.Select(n => "AC#" + n.Number + "," + n.CruiseSpeed + ",\"" + n.Title + "\"");
        }

        internal IEnumerable<string> AirportLines()
        {
            return Airports.Select(n => n.ID + "," + coordinate(n.Latitude, 'N', 'S') + "," + coordinate(n.Longitude, 'E', 'W') + "," + n.Altitude.ToString(CultureInfo.InvariantCulture));
        }

        internal IEnumerable<string> FlightplanLines()
        {
            foreach (TToolsFlightplan fp in Flightplans)
            {
                bool withDay = fp.RepeatHours > 24;
                string line = "AC#" + fp.AircraftNumber + "," + fp.Registration + "," + fp.Activity + "%," + (fp.RepeatHours == 168 ? "WEEK" : fp.RepeatHours + "Hr") + "," + fp.FlightRule;
                foreach (TToolsLeg leg in fp.Legs)
                {
                    line += "," + time(leg.Departure, withDay) + "," + time(leg.Arrival, withDay) + "," + leg.Altitude + "," + leg.Flag + "," + leg.Flightnumber + "," + leg.Destination;
                }
                yield return line;
            }
        }

        internal void ReadLines(IEnumerable<string> aircraftLines, IEnumerable<string> airportLines, IEnumerable<string> flightplanLines)
        {
            foreach (string line in content(aircraftLines))
            {
                string[] p = line.Split(new[] { ',' }, 3);
                Aircraft.Add(new TToolsAircraft { Number = acNumber(p[0]), CruiseSpeed = int.Parse(p[1].Trim()), Title = p[2].Trim().Trim('"') });
            }
            foreach (string line in content(airportLines))
            {
                string[] p = line.Split(',');
                Airports.Add(new TToolsAirport { ID = p[0].Trim(), Latitude = coordinate(p[1]), Longitude = coordinate(p[2]), Altitude = double.Parse(p[3].Trim(), CultureInfo.InvariantCulture) });
            }
            foreach (string line in content(flightplanLines))
            {
                string[] p = line.Split(',').Select(n => n.Trim()).ToArray();
                TToolsFlightplan fp = new TToolsFlightplan
                {
                    AircraftNumber = acNumber(p[0]),
                    Registration = p[1],
                    Activity = int.Parse(p[2].TrimEnd('%')),
                    RepeatHours = p[3].ToUpper() == "WEEK" ? 168 : int.Parse(p[3].ToUpper().Replace("HR", "")),
                    FlightRule = p[4]
                };
                for (int i = 5; i + 5 < p.Length; i += 6)
                {
                    fp.Legs.Add(new TToolsLeg
                    {
                        Departure = time(p[i]),
                        Arrival = time(p[i + 1]),
                        Altitude = int.Parse(p[i + 2]),
                        Flag = p[i + 3],
                        Flightnumber = p[i + 4],
                        Destination = p[i + 5]
                    });
                }
                Flightplans.Add(fp);
            }
        }

        private static IEnumerable<string> content(IEnumerable<string> lines)
        {
            return lines.Select(n => n.Trim()).Where(n => n != "" && !n.StartsWith("//"));
        }

        private static int acNumber(string s)
        {
            return int.Parse(s.Trim().ToUpper().Replace("AC#", ""));
        }

        /// <summary>
        /// "N50* 1.59'" (degrees and decimal minutes) to 50.0265
        /// </summary>
        private static double coordinate(string s)
        {
            s = s.Trim();
            double sign = (s[0] == 'S' || s[0] == 'W') ? -1 : 1;
            string[] p = s.Substring(1).TrimEnd('\'').Split('*');
            return sign * (double.Parse(p[0].Trim(), CultureInfo.InvariantCulture) + double.Parse(p[1].Trim(), CultureInfo.InvariantCulture) / 60.0);
        }

        private static string coordinate(double value, char positive, char negative)
        {
            double abs = Math.Abs(value);
            int degrees = (int)abs;
            double minutes = Math.Round((abs - degrees) * 60.0, 2);
            if (minutes >= 60)
            {
                degrees++;
                minutes = 0;
            }
            return (value < 0 ? negative : positive) + degrees.ToString() + "* " + minutes.ToString("0.00", CultureInfo.InvariantCulture) + "'";
        }

        private static TimeSpan time(string s)
        {
            int day = 0;
            if (s.Contains("/"))
            {
                day = int.Parse(s.Split('/')[0]);
                s = s.Split('/')[1];
            }
            string[] hm = s.Split(':');
            return new TimeSpan(day, int.Parse(hm[0]), int.Parse(hm[1]), 0);
        }

        private static string time(TimeSpan t, bool withDay)
        {
            return (withDay ? t.Days + "/" : "") + t.Hours.ToString("00") + ":" + t.Minutes.ToString("00");
        }
    }

    public class TToolsAircraft
    {
        public int Number { get; set; }
        public int CruiseSpeed { get; set; }
        public string Title { get; set; }
    }

    public class TToolsAirport
    {
        public string ID { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>
        /// Elevation in feet
        /// </summary>
        public double Altitude { get; set; }
    }

    public class TToolsFlightplan
    {
        public int AircraftNumber { get; set; }
        public string Registration { get; set; }
        /// <summary>
        /// Percent of the legs flown
        /// </summary>
        public int Activity { get; set; } = 100;
        /// <summary>
        /// Hours after which the schedule repeats (24 = daily, 168 = weekly)
        /// </summary>
        public int RepeatHours { get; set; } = 24;
        public string FlightRule { get; set; } = "IFR";
        public List<TToolsLeg> Legs { get; } = new List<TToolsLeg>();
    }

    public class TToolsLeg
    {
        /// <summary>
        /// Day of the cycle (Days) and UTC time of departure
        /// </summary>
        public TimeSpan Departure { get; set; }
        public TimeSpan Arrival { get; set; }
        /// <summary>
        /// Flight level
        /// </summary>
        public int Altitude { get; set; }
        public string Flag { get; set; } = "F";
        public string Flightnumber { get; set; }
        public string Destination { get; set; }
    }
}
