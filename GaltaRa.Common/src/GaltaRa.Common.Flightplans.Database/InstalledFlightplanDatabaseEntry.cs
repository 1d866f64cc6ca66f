using System;
using System.Linq;
using GaltaRa.Common.Environment.DateTime;
using GaltaRa.Common.Flightplans.Configuration;
using GaltaRa.Common.Flightplans.Database.Local;

namespace GaltaRa.Common.Flightplans.Database
{
    /// <summary>
    /// A flightplan installed from a configuration, as listed in its folder's flightplan database
    /// </summary>
    public class InstalledFlightplanDatabaseEntry : LANVORAFlightplanDatabaseLocalEntry
    {
        internal InstalledFlightplanDatabaseEntry()
        {
        }

        public InstalledFlightplanDatabaseEntry(FlightplanConfiguration configuration)
        {
            ICAO = configuration.ICAO;
            Airline = configuration.Airline;
            Callsign = configuration.ATC_Airline;
            FlightplanSeason = configuration.Season.ToString();
            LogoURL = configuration.URL_Airline_Logo;
        }

        /// <summary>
        /// Where the airline logo comes from; LogoFilename is its last part.
        /// </summary>
        public string LogoURL
        {
            get { return logoURL; }
            set
            {
                logoURL = value ?? "";
                LogoFilename = logoURL.Replace("\\", "/").Split('/').Last();
            }
        }

        /// <summary>
        /// The copy of the airline logo on this computer
        /// </summary>
        public string AirlineLogoLocalPath { get; set; }

        /// <summary>
        /// FlightplanSeason ("Summer 2023") as Season; an empty season when it names none.
        /// </summary>
        public Season Season
        {
            get
            {
                string[] parts = (FlightplanSeason ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                int year;
                if (parts.Length == 2 && int.TryParse(parts[1], out year))
                    return new Season(year, parts[0]);
                return new Season();
            }
        }

        private string logoURL = "";
    }
}
