/*
 * Describes an online flightplan download whose details come from its file name. The constructor
 * trims the inputs, marks the plan as OCI and runs analyseFilename. That method strips the
 * developer prefix and extension, reads a version suffix, takes the airline and an optional
 * bracketed type tag from the first token, and reads the season from the remaining tokens. Every
 * plan starts with a NORMAL airline status.
 */
using GaltaRa.Common.Environment.DateTime;
using GaltaRa.Common.Flightplans.Configuration;
using GaltaRa.Common.Flightplans.Database;
using GaltaRa.Common.Flightplans.Database.Local;
using GaltaRa.Databases.AirlineStatus;
using System;
using System.Linq;

namespace GaltaRa.AIManager.Classes.OnlineFlightplans.Developer
{
    class OnlineOCIReadyFlightplan : OnlineFlightplan
    {

        public OnlineOCIReadyFlightplan(string url, string filename, string developer) : base(url)
        {
            Developer = developer.Trim();
            Filename = filename.Trim();
            OCI = true;
            analyseFilename();
        }

        private void analyseFilename()
        {
            String modifiedFilename = Filename;
            // Removes the developer prefix, the extension and every space, so that the split below
            // starts at the airline. For example, "LANVORA_DLH_Summer_2023v2.zip" with developer
            // "LANVORA" becomes "DLH_Summer_2023v2".
            modifiedFilename = modifiedFilename.Replace(Developer + "_", "").Replace(".zip", "").Replace(" ", "");

            System.Text.RegularExpressions.Regex version = new System.Text.RegularExpressions.Regex(@".*v(\d+)$");
            System.Text.RegularExpressions.Regex beta = new System.Text.RegularExpressions.Regex(@".*b(\d+)$");

            // Same suffix rule as installed plans: "v2" gives 2, "b25" gives 2.5 and no suffix
            // gives 1. The suffix is removed so that it does not end up in the year token.
            if (version.IsMatch(modifiedFilename.ToLower()))
            {
                Version = int.Parse(modifiedFilename.ToLower().Split('v').Last());
                modifiedFilename = modifiedFilename.Replace("v" + modifiedFilename.ToLower().Split('v').Last(), "", StringComparison.OrdinalIgnoreCase);
            }
            else if (beta.IsMatch(modifiedFilename.ToLower()))
            {
                Version = (int.Parse(modifiedFilename.ToLower().Split('b').Last()) / 10.0);
                modifiedFilename = modifiedFilename.Replace("b" + modifiedFilename.ToLower().Split('b').Last(), "", StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                Version = 1;
            }

            String[] parts = modifiedFilename.Split('_');
            // "DLH(GA-P)_Summer_2023" gives airline "DLH" and tag "GA-P", which selects the type;
            // a token without a bracket means scheduled.
            String[] preAirline = parts[0].Split('(');
            Airline = preAirline[0];
            if (preAirline.Count() == 1)
                FPType = FlightplanType.SCHEDULED;
            else
            {
                // An unknown tag gives a scheduled plan and stays in the name, where it affects
                // only the first token and not the season tokens.
                switch (preAirline[1].Replace(")", "").ToUpper())
                {
                    case "GA-P":
                        FPType = FlightplanType.GENERAL_AVIATION_PRIVATE;
                        modifiedFilename = modifiedFilename.Replace("(GA-P)", "");
                        break;

                    case "GA-C":
                        FPType = FlightplanType.GENERAL_AVIATION_COMMERCIAL;
                        modifiedFilename = modifiedFilename.Replace("(GA-C)", "");
                        break;

                    case "MIL":
                        FPType = FlightplanType.MILITARY;
                        modifiedFilename = modifiedFilename.Replace("(MIL)", "");
                        break;

                    case "GOV":
                        FPType = FlightplanType.GOV;
                        modifiedFilename = modifiedFilename.Replace("(GOV)", "");
                        break;

                    case "MED":
                        FPType = FlightplanType.MEDICAL;
                        modifiedFilename = modifiedFilename.Replace("(MED)", "");
                        break;

                    default:
                        FPType = FlightplanType.SCHEDULED;
                        break;
                }
            }
            // A new status entry is built for the parsed airline, always with NORMAL status here.
            AirlineStatus = new AirlineStatusDBEntry { Airline = Airline, Status = global::GaltaRa.Databases.AirlineStatus.AirlineStatus.NORMAL };
            // Split again after the tag is removed. "DLH_Summer_2023" gives Season(2023,
            // "Summer"), and "DLH_Summer_2023-24" gives the first year, 2023.
            parts = modifiedFilename.Split('_');
            // Only three or four parts set a season; any other count leaves it unset.
            if (parts.Length == 3)
            {
                if (!parts[parts.Length - 1].Contains("-"))
                {
                    Season = new Season(Int32.Parse(parts[2]), parts[1]);
                }
                else
                    Season = new Season(Int32.Parse(parts[2].Split('-')[0]), parts[1]);
            }
            else if (parts.Length == 4 && !parts[3].Equals(""))
            {
                if (!parts[2].Contains("-"))
                {
                    Season = new Season(Int32.Parse(parts[2]), parts[1]);
                }
                else
                    Season = new Season(Int32.Parse(parts[2].Split('-')[0]), parts[1]);
                // Only the last character of the fourth token is read, so that token must end in a
                // digit, and "DLH_Summer_2023_r12" gives 2.
                Version = int.Parse(parts[3].Last().ToString());
            }
        }
    }
}
