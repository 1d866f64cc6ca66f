/*
 * Reads airline, developer and season from a file name that follows no known developer layout.
 * Season words and years are found anywhere in the name and removed. A short first token then
 * becomes the developer, and the remaining tokens form the airline, which is checked against
 * registration patterns to flag general aviation. checkRepresentativ is not called, so a
 * representative marker in the name has no effect here.
 */
using System;
using System.IO;
using GaltaRa.Common.Environment.DateTime;
using GaltaRa.Common.FlightSimulator.Flightplans;

namespace GaltaRa.AIManager.Classes.InstalledFlightplans.Developer
{
    class NoDeveloperFlightplan : InstalledFlightplan
    {

        public NoDeveloperFlightplan(FileInfo fileInfo, Flightplan_Installed fp) : base(fileInfo, fp)
        {
            identifyInformation();
        }

        internal override void identifyInformation()
        {
            checkVersion();
            string s = ShortFilename;
            identifySeason(s.Split('_'));
            s = removeSeasonFromString(s);
            string[] parts = s.Split('_');
            string airline = "";
            bool[] developerToken = new bool[parts.Length];
            for(int i = 0; i < parts.Length; i++)
            {
                string ss = parts[i].ToLower();
                // "ABC_North_Air_Summer_2023" loses "_Summer" and "_2023" and leaves
                // "ABC_North_Air", so Developer is "ABC" and Airline is "NorthAir". A one-token
                // name keeps that token as the airline and sets no developer.
                if(i == 0 && ss.Length <= 4 && ss.Length >= 1 && parts.Length > 1)
                {
                    Developer = parts[i].ToUpper();
                    developerToken[i] = true;
                }
                else
                {
                    if (!developerToken[i])
                        airline += parts[i];
                }
            }
            Airline = airline;
            checkNameForRegistraion();

            if (Season == null)
            {
                Representative = true;
                Season = new Season();
            }
            Identified = true;
        }
    }
}
