/*
 * Parses one developer's flightplan file names into airline and season. identifyInformation strips
 * the version and the prefix and removes four fixed tokens. It then picks one of two layouts: an
 * old one that starts with a season code, and a new one that starts with the airline. If neither
 * parser sets Season, the plan becomes representative with a default Season.
 */
using System;
using System.IO;
using System.Linq;
using GaltaRa.Common.Environment.DateTime;
using GaltaRa.Common.FlightSimulator.Flightplans;
using System.Collections.Generic;
namespace GaltaRa.AIManager.Classes.InstalledFlightplans.Developer
{
    class LANVORAFlightplan : InstalledFlightplan
    {
        public LANVORAFlightplan(FileInfo fileInfo, Flightplan_Installed fp) : base(fileInfo, fp)
        {
            Developer = "LANVORA";
            identifyInformation();
        }

        internal override void identifyInformation()
        {
            checkVersion();
            checkRepresentativ();
            // Drops the prefix "LANVORA_". A shorter ShortFilename throws.
            string s = ShortFilename.Remove(0, 8);
            // These tokens are removed wherever they occur, not only at the end, so they never
            // reach the underscore split.
            s = s.Replace("_FSP", "").Replace("_TFS", "").Replace("_SBAI", "").Replace("_AIA", "");
            // Old names start with a two-letter season and a year beginning with 0 or 1, such as
            // "Su19_DLH". Anything else, for example "DLH_Summer_2023", goes to newFilename.
            if (s.StartsWith("Su0") || s.StartsWith("Su1") || s.StartsWith("Wi0") || s.StartsWith("Wi1"))
                oldFilename(s);
            else
                newFilename(s);
            
            if (Season == null)
            {
                Representative = true;
                Season = new Season();
            }
            Identified = true;
        }

        /// <summary>
        /// "Su19_DLH" gives airline "DLH" and Season(19, "Su"), and "Wi19-20_DLH" gives Season(19,
        /// "Wi"). The season token needs at least four characters. This path sets the season even
        /// for a representative file.
        /// </summary>
        private void oldFilename(String s)
        {
            String[] parts = s.Split('_');

            Airline = parts[1];
            if (!parts[0].Contains("-"))
                Season = new Season(Int32.Parse(parts[0].Remove(0, 2)), parts[0].Remove(2, 2));
            else
                Season = new Season(Int32.Parse(parts[0].Remove(0, 2).Split('-')[0]), parts[0].Substring(0, 2));
        }

        /// <summary>
        /// A bracketed airline suffix is cut off, so "DLH(GA-P)" gives "DLH". "DLH_Su23" gives
        /// Season(23, "Su"), and "DLH_Summer_2023-24" gives Season(2023, "Summer"). Other part
        /// counts, and representative files, leave Season unset.
        /// </summary>
        private void newFilename(String s)
        {
            String[] parts = s.Split('_');
            Airline = parts[0];
            if (Airline.Contains("("))
                Airline = Airline.Split('(').First();

            if (!Representative)
            {
                if (parts.Length == 2)
                {
                    if(!parts[1].Contains("-"))
                        Season = new Season(Int32.Parse(parts[1].Remove(0, 2)), parts[1].Remove(2, 2));
                    else
                        Season = new Season(Int32.Parse(parts[1].Remove(0, 2).Split('-')[0]), parts[1].Substring(0, 2));
                }
                else if (parts.Length == 3)
                {
                    if (!parts[parts.Length - 1].Contains("-"))
                    {
                        Season = new Season(Int32.Parse(parts[2]), parts[1]);
                    }
                    else
                        Season = new Season(Int32.Parse(parts[2].Split('-')[0]), parts[1]);
                }

            }
        }

    }
}
