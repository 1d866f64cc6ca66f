/*
 * Handles a general aviation package. Every file is flagged representative and general aviation
 * and gets a default Season, so no season or version is parsed.
 */
using System;
using System.IO;
using GaltaRa.Common.Environment.DateTime;
using GaltaRa.Common.FlightSimulator.Flightplans;

namespace GaltaRa.AIManager.Classes.InstalledFlightplans.Developer
{
    class UGAFlightplan : InstalledFlightplan
    {
        public UGAFlightplan(FileInfo fileInfo, Flightplan_Installed fp) : base(fileInfo, fp)
        {
            Developer = "UGA";
            identifyInformation();
        }

        internal override void identifyInformation()
        {
            // Once the prefixes are removed, the first underscore token is the airline, so
            // "UGA_ABC_Europe" gives "ABC".
            string[] parts = ShortFilename.Replace("UGA_", "").Replace("uga_", "").Replace("UltimateGA_", "").Replace("Ultimate GA_", "").Split('_');
            Representative = true;
            GeneralAviation = true;
            Season = new Season();
            Airline = parts[0];
            Identified = true;
        }
    }
}
