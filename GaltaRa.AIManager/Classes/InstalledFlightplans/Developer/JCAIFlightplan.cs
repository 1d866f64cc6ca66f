/*
 * Parses one developer's flightplan file name into version, airline and season. The constructor
 * sets the developer and calls identifyInformation. That method needs checkVersion and
 * checkRepresentativ to run before it splits the rest of the name on underscores. When Season
 * still reads null afterwards, the plan becomes representative with a default Season.
 */
using System;
using System.IO;
using GaltaRa.Common.Environment.DateTime;
using System.Linq;
using GaltaRa.Common.FlightSimulator.Flightplans;

namespace GaltaRa.AIManager.Classes.InstalledFlightplans.Developer
{
    class JCAIFlightplan : InstalledFlightplan
    {
        public JCAIFlightplan(FileInfo fileInfo, Flightplan_Installed fp) : base(fileInfo, fp)
        {
            Developer = "JCAI";
            identifyInformation();
        }

        internal override void identifyInformation()
        {
            checkVersion();
            checkRepresentativ();
            // Drops the first five characters and throws on a shorter name. For example,
            // "ABCD_DLH_Summer_2023-24_v2" becomes "ABCD_DLH_Summer_2023-24_" after checkVersion
            // and then "DLH_Summer_2023-24" after the trim.
            string s = ShortFilename.Remove(0, 5);
            // checkVersion has removed the suffix; the underscore before it remains.
            if (Version != 1)
                s = s.TrimEnd('_');
            String[] parts = s.Split('_');
            Airline = parts[0];

            if (!Representative)
            {
                // Only the airline_season_year shape sets a season, and a range keeps its first
                // year, so "DLH_Summer_2023-24" gives Season(2023, "Summer"). A year that is not a
                // number makes Int32.Parse throw.
                if (parts.Length == 3)
                {
                    if (parts[2].Contains('-'))
                        Season = new Season(Int32.Parse(parts[2].Split('-')[0]), parts[1]);
                    else
                        Season = new Season(Int32.Parse(parts[2]), parts[1]);
                }
            }

            if (Season == null)
            {
                Representative = true;
                Season = new Season();
            }
            Identified = true;
        }
    }
}
