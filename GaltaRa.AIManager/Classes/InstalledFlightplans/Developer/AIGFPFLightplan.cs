using System.IO;
using GaltaRa.Common.Environment.DateTime;
using GaltaRa.Common.Aviation.Airports;
using GaltaRa.Common.FlightSimulator.Flightplans;

namespace GaltaRa.AIManager.Classes.InstalledFlightplans.Developer
{
    class AIGFPFLightplan : InstalledFlightplan
    {
        internal AIGFPFLightplan(FileInfo fileInfo, Flightplan_Installed fp) : base(fileInfo, fp)
        {
            // The developer is the second underscore-separated token of the full file name, so
            // "Traffic_LANVORA_..." gives "LANVORA". A name without an underscore throws.
            Developer = fileInfo.Name.Split('_')[1].ToUpper();
            identifyInformation();
        }

        internal override void identifyInformation()
        {

            // The version is removed first, so that neither the season nor the airline takes it
            // in.
            checkVersion();
            checkRepresentativ();
            string s = ShortFilename;
            identifySeason(s.Split('_'));
            s = removeSeasonFromString(s);
            string[] parts = s.Split('_');
            string airline = "";
            bool[] developerToken = new bool[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                string ss = parts[i].ToLower();
                // A short first token of one to four characters is taken as the developer prefix
                // and skipped when more tokens follow. The rest is joined without separators, so
                // "LANVORA_Lufthansa" gives "Lufthansa".
                if (i == 0 && ss.Length <= 4 && ss.Length >= 1 && parts.Length > 1)
                {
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

            // A file with no season is treated as representative and gets a default season.
            if (Season == null)
            {
                Representative = true;
                Season = new Season();
            }
            Identified = true;
        }
    }
}
