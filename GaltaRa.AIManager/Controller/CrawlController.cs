/*
 * Gathers online data once, at construction. It first loads the airline status list, then takes
 * online flight plans, EVP files, airports, the database version and splash screens from a
 * LANVORAFilesCrawler. Last, it filters the flight plans down to one per airline. Each fetch has
 * its own try, so a failure only logs and leaves the initial values in place. clearList must run
 * after the status list is loaded, because it reads DefunctAirlines.
 */
using GaltaRa.AIManager.Classes.OCI.Airports;
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.Common.FlightSimulator.Sounds.ATC.EditVoicepack;
using GaltaRa.Databases.AirlineStatus;
using GaltaRa.AIManager.Classes.OnlineFlightplans;
using System;
using System.Collections.Generic;
using System.Linq;
using GaltaRa.Utilities.FlightSimulator;
using GaltaRa.AIManager.Classes.Crawler;

namespace GaltaRa.AIManager.Controller
{
    class CrawlController
    {
        /// <summary>
        /// The initial empty lists let consumers read every property even when crawling fails.
        /// </summary>
        internal List<OnlineFlightplan> OnlineFlightplans { get; private set; } = new List<OnlineFlightplan>();
        internal List<EVPModificationFile> OnlineEVPFiles { get; private set; } = new List<EVPModificationFile>();
        internal List<InstallableAirport> OnlineAirports { get; private set; } = new List<InstallableAirport>();
        internal List<AirlineStatusDBEntry> DefunctAirlines { get; private set; } = new List<AirlineStatusDBEntry>();
        internal string onlineAIMDatabaseVersion { get; private set; } = "19000101_0000";
        internal List<string> splashscreens { get; private set; } = new List<string>();

        public CrawlController(FSType fSType) 
        {
            AIManagerLogger.log("Start Crawling");
            OnlineFlightplans = new List<OnlineFlightplan>();

            AIManagerLogger.logStackTrace("Check Defunct");

            //Defuncted
            try
            {
                AirlineStatusDB DefunctAirlinesDB = new AirlineStatusDB();
                // If this throws, DefunctAirlines stays empty and clearList drops or redirects no
                // airline.
                DefunctAirlines = DefunctAirlinesDB.List;
            }
            catch (Exception) { AIManagerLogger.logStackTrace("Unable to crawl defunct data"); }

            AIManagerLogger.logStackTrace(DefunctAirlines.Count.ToString() + " defuncted airlines found");
            try
            {
                // If a later step throws, lists filled by earlier steps keep their entries, while
                // the version and splash screens keep their initial values.
                LANVORAFilesCrawler afc = new LANVORAFilesCrawler(fSType);
                OnlineFlightplans.AddRange(afc.OnlineFiles);
                OnlineEVPFiles.AddRange(afc.OnlineEVPFiles);
                OnlineAirports.AddRange(afc.OnlineAirports);
                onlineAIMDatabaseVersion = afc.Online_AIMDatabaseVersion;
                splashscreens = afc.OnlineSplachScreens;
            }
            catch (Exception e)
            {
                AIManagerLogger.logStackTrace(e.Message);
                AIManagerLogger.logStackTrace(e.StackTrace);
            };

            clearList();          
        }

        /// <summary>
        /// Builds the list anew in input order, so for ties the result depends on which plan comes
        /// later. The empty catch drops any plan whose comparison throws.
        /// </summary>
        private void clearList()
        {
            var cleanList = new List<OnlineFlightplan>();
            foreach (var oF in OnlineFlightplans)
            {
                try
                {
                    // This lookup only ignores case, while the status checks below also strip
                    // spaces, so "Air X" and "AirX" count as different airlines here.
                    var listed = cleanList.Find(x => x.Airline.ToLower() == oF.Airline.ToLower());

                    // Plans of an airline marked Defunct are never added.
                    if (DefunctAirlines.Where(n => n.Airline.ToLower().Replace(" ", "") == oF.Airline.ToLower().Replace(" ", "") && n.Status == AirlineStatus.Defunct).Count() <= 0)
                    {
                        // Example: "Air X" is Replaced by "Air Y". If no Air Y plan is listed yet,
                        // the Air X plan is added and skips the season and version comparison. If
                        // exactly one is listed, that plan gets this status entry and the Air X
                        // plan is dropped. If there are several, the next entry is tried.
                        if (DefunctAirlines.Where(n => n.Airline.ToLower().Replace(" ", "") == oF.Airline.ToLower().Replace(" ", "") && n.Status == AirlineStatus.Replaced).Count() > 0)
                        {
                            foreach (var AL in DefunctAirlines.Where(n => n.Airline.ToLower().Replace(" ", "") == oF.Airline.ToLower().Replace(" ", "") && n.Status == AirlineStatus.Replaced))
                            {
                                var airline_new = AL.NewName.Replace(" ", "");
                                if (cleanList.Where(n => n.Airline.ToLower().Replace(" ", "") == airline_new.ToLower()).Count() == 0)
                                {
                                    cleanList.Add(oF);
                                    break;
                                }
                                else if (cleanList.Where(n => n.Airline.ToLower().Replace(" ", "") == airline_new.ToLower()).Count() == 1)
                                {
                                    cleanList.Where(n => n.Airline.ToLower().Replace(" ", "") == airline_new.ToLower()).Single().AirlineStatus = AL;
                                    break;
                                }
                            }
                        }
                        else if (listed == null) //no airlines already in list
                        {
                            cleanList.Add(oF);
                        }
                        else if (listed.Season.Year < oF.Season.Year) //check for a newer year
                        {
                            cleanList.Remove(listed);
                            cleanList.Add(oF);
                        }
                        else if (listed.Season.Year == oF.Season.Year && listed.Season.TimeOfYear < oF.Season.TimeOfYear) //check if for a more recent time within the same year
                        {
                            cleanList.Remove(listed);
                            cleanList.Add(oF);
                        }
                        else if (listed.Season.Year == oF.Season.Year && listed.Season.TimeOfYear == oF.Season.TimeOfYear && listed.Version < oF.Version) //check if its the same time within the same year, but it's a newer version
                        {
                            cleanList.Remove(listed);
                            cleanList.Add(oF);
                        }
                        else if (listed.Season.Year == oF.Season.Year && listed.Season.TimeOfYear == oF.Season.TimeOfYear && listed.Version == oF.Version && !listed.SpecialModelString.Equals(oF.SpecialModelString)) //check if its the same time within the same year and same version but it's a new special model
                        {
                            cleanList.Remove(listed);
                            cleanList.Add(oF);
                        }
                    }

                    // Removing a plan that was never added does nothing. If it had displaced an
                    // earlier plan, that plan is already gone, so neither remains.
                    if (Properties.Settings.Default.OCIOnly && !oF.OCI)
                    {
                        cleanList.Remove(oF);
                    }
                }
                catch { }
            }
            OnlineFlightplans = cleanList;
        }
    }
}
