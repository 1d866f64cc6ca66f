/*
 * Wraps one installed flightplan file together with its parsed Flightplan_Installed. The
 * constructor normalizes the file name into ShortFilename. Each subclass then runs
 * identifyInformation, which can use the shared helpers checkVersion, identifySeason,
 * removeSeasonFromString and checkNameForRegistraion to fill Airline, Season, Version and the
 * flags. Once a database entry is attached to the Flightplan, Airline and Season come from that
 * entry instead of the parsed values. Status, Outdated and HasReplacement are derived from Defunct
 * and the Replacements list.
 */
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.Common.Aviation.Airports;
using GaltaRa.Common.Environment.DateTime;
using GaltaRa.Common.FlightSimulator.Flightplans;
using GaltaRa.Common.FlightSimulator.SimObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using GaltaRa.Common.FlightSimulator.Airports;
using System.Text.RegularExpressions;
using System.IO;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using GaltaRa.AIManager.Classes.OnlineFlightplans;
using GaltaRa.Common.Flightplans.Database.Local;
using GaltaRa.Common.Flightplans.Database;
using GaltaRa.Common.Flightplans.Generate;
using GaltaRa.Common;
using System.IO.Compression;

namespace GaltaRa.AIManager.Classes.InstalledFlightplans
{
    abstract class InstalledFlightplan : IComparable<InstalledFlightplan>, INotifyPropertyChanged
    {
        private Season season;
        private bool defunct;

        /// <summary>
        /// Holds the file name without extension after removeTrafficAndFS. checkVersion shortens it
        /// further, so its value depends on whether identification has run.
        /// </summary>
        protected string ShortFilename { get; set; }
        public double Version { get; set; } = 1.0;
        public List<string> MissingAircraftTitle { get; set; } = new List<string>();

        /// <summary>
        /// Matches a four-digit year from 1900 to 2099, for example "2023".
        /// </summary>
        private Regex yearRegex = new Regex(@"^(19|20)\d{2}$");
        /// <summary>
        /// Matches a full year range such as "2023-2024"; identifySeason keeps only the first year.
        /// </summary>
        private Regex twoYearLongRegex = new Regex(@"^(19|20)\d{2}-(19|20)\d{2}$");
        /// <summary>
        /// Matches a two-digit range such as "23-24", which gives year 23, not 2023.
        /// </summary>
        private Regex twoYearShortRegex = new Regex(@"^\d{2}-\d{2}$");
        /// <summary>
        /// Matches a combined winter token with a range, such as "wi23-24" or "winter2023-2024".
        /// Group 1 is the word and group 2 the first year.
        /// </summary>
        private Regex seasonCombinedWinter = new Regex(@"^(winter|wi)\s*(\d{4}|\d{2})-(\d{4}|\d{2})$");
        /// <summary>
        /// Matches a combined single-year token such as "su2023" or "fall23", with the same group
        /// layout as the winter pattern.
        /// </summary>
        private Regex seasonCombined = new Regex(@"^(summer|su|fall|fa|spring|sp)\s*(\d{4}|\d{2})$");

        internal abstract void identifyInformation();

        public InstalledFlightplan(FileInfo fileInfo, Flightplan_Installed fp)
        {
            File = fileInfo;
            Flightplan = fp;
            ShortFilename = removeTrafficAndFS(Path.GetFileNameWithoutExtension(File.FullName));
            // Replacements starts empty, so Outdated and HasReplacement can read its Count without
            // a null check.
            Replacements = new List<OnlineFlightplans.OnlineFlightplan>();
        }

        /// <summary>
        /// Links each variation to the aircraft whose title matches without regard to case, and
        /// links back the other way. When titles repeat, the first match wins. A variation with no
        /// match throws inside First, which is caught, so that variation stays unlinked and is added
        /// to missing. FltsimsAssigned ends up true even if the whole loop fails.
        /// </summary>
        public void AssignFltsims(List<Fltsim> allAircraft, List<Variation_Installed> missing)
        {
            try
            {
                foreach (Variation_Installed variation in Flightplan.Schedule.Variations)
                {
                    try
                    {
                        Fltsim fltsim = allAircraft.Where(n =>
                        {
                            // Null aircraft and null aircraft titles are skipped. A null variation
                            // title throws, which sends that variation to missing.
                            return n != null && n.Title != null && n.Title.ToLower().Equals(variation.Title.ToLower());
                        }).First();
                        variation.Fltsim = fltsim;
                        fltsim.Variation = variation;
                    }
                    catch { missing.Add(variation); }
                }
                FltsimsAssigned = true;
            }
            catch { FltsimsAssigned = true; }
        }

        public FileInfo File { get; set; }
        internal bool Identified { get; set; }

        /// <summary>
        /// Once a database entry exists, it decides the airline and the setter's value is no longer
        /// returned. The entry must be an LANVORAFlightplanDatabaseLocalEntry, or the cast throws.
        /// </summary>
        public string Airline
        {
            get
            {
                if (DBEntry != null)
                    return ((LANVORAFlightplanDatabaseLocalEntry)DBEntry).Airline;
                return airline;
            }
            set
            {
                airline = value;
                NotifyPropertyChanged("Airline");
            }
        }
        /// <summary>
        /// Empty until a database entry exists; that entry must be of the same type as for Airline.
        /// </summary>
        public string ICAO
        {
            get
            {
                if (DBEntry != null)
                    return ((LANVORAFlightplanDatabaseLocalEntry)DBEntry).ICAO;
                return "";
            }
        }
        public string IATA
        {
            get
            {
                if (DBEntry != null)
                    return ((LANVORAFlightplanDatabaseLocalEntry)DBEntry).IATA;
                return "";
            }
        }
        public string Callsign
        {
            get
            {
                // A non-empty database callsign wins; otherwise the first variation's aircraft
                // supplies it. Any failure, such as no variations, an unlinked aircraft or a
                // database entry of another type, gives an empty string.
                try
                {
                    if (DBEntry != null && ((LANVORAFlightplanDatabaseLocalEntry)DBEntry).Callsign != "")
                        return ((LANVORAFlightplanDatabaseLocalEntry)DBEntry).Callsign;
                    return Flightplan.Schedule.Variations[0].Fltsim.Callsign;
                }
                catch
                {
                    return "";
                }
            }
        }
        public string Developer { get; set; }
        public Season Season
        {
            get
            {
                // As with Airline, a database entry overrides the parsed value, so a subclass
                // testing Season == null sees the entry's season once DBEntry is set.
                if (DBEntry != null)
                    return DBEntry.Season;
                return season;
            }
            set
            {
                season = value;
                NotifyPropertyChanged("Season");
            }
        }
        public bool IsOCI { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The flightplan database record of an ALRAZO file (identifier, tags)
        /// </summary>
        public FlightplanInformation FlightplanInformation { get; set; }
        /// <summary>
        /// True while the plan was built from the flightplan database alone and no database entry confirmed its file
        /// </summary>
        public bool PartialInDatabase { get; set; }
        /// <summary>
        /// Stored on the wrapped Flightplan, so setting it changes what Airline, Season, ICAO, IATA
        /// and Callsign return.
        /// </summary>
        public InstalledFlightplanDatabaseEntry DBEntry
        {
            get
            {
                return Flightplan.DBEntry;
            }
            set
            {
                Flightplan.DBEntry = value;
            }
        }
        internal bool Representative { get; set; }
        internal bool GeneralAviation { get; set; }
        public InstalledFlightplanStatus Status
        {
            get
            {
                // A defunct plan reports DEFUNCT even when replacements exist.
                if (Defunct)
                {
                    return InstalledFlightplanStatus.DEFUNCT;
                }
                else if (HasReplacement)
                {
                    return InstalledFlightplanStatus.OUTDATED;
                }
                else
                {
                    return InstalledFlightplanStatus.OK;
                }
            }
        }
        public bool Defunct
        {
            get
            {
                return defunct;
            }
            set
            {
                defunct = value;
                NotifyPropertyChanged("Defunct");
                // Outdated is derived from Defunct, so its change is raised here as well.
                NotifyPropertyChanged("Outdated");
            }
        }
        public bool Outdated
        {
            get
            {
                if (Defunct)
                    return true;
                if (Replacements.Count > 0)
                    return true;
                return false;
            }
        }

        public bool HasReplacement
        {
            get
            {
                if (Replacements.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        public List<OnlineFlightplans.OnlineFlightplan> Replacements { get; set; }
        public List<Airport> MissingAirports
        {
            get
            {
                // Rebuilt on each read from the schedule's airports; an airport counts as missing
                // when its AirportBGLs list is empty.
                List<Airport> res = new List<Airport>();
                foreach (Airport airport in Flightplan.Schedule.Airports)
                {
                    if ((airport as Airport_FlightSimulator).AirportBGLs.Count == 0)
                        res.Add(airport);
                }
                return res;
            }
        }

        public Flightplan_Installed Flightplan { get; internal set; }
        internal bool FltsimsAssigned { get; private set; }
        internal bool AddedMissingFltsimsToController { get; set; }

        private string airline = "";

        internal void deleteFileAndFltsim()
        {
            // A failure to remove a variation's aircraft entry is logged rather than stopping the
            // loop, so one bad entry does not keep the file from being deleted.
            foreach (Variation_Installed variation in Flightplan.Schedule.Variations)
            {
                try
                {
                    variation.Fltsim.removeFromCFG(false);
                }
                catch (Exception e)
                {
                    AIManagerLogger.log("Could not remove Fltsim-Entry for: " + variation.Title);
                    AIManagerLogger.logStackTrace(e.Message);
                    AIManagerLogger.logStackTrace(e.StackTrace);
                }
            }
            deleteFile();
        }

        internal void deleteFile()
        {
            // Detaches the plan from each airport's airline list before deleting the file. A
            // failed detach is ignored and a failed delete is only logged, so the caller gets no
            // signal either way.
            foreach (Airport airport in Flightplan.Schedule.Airports)
            {
                try
                {
                    airport.Airlines.Remove(Flightplan);
                }
                catch
                {
                }
            }
            try
            {
                File.Delete();
            }
            catch
            {
                AIManagerLogger.log("Could not delete traffic file for " + Airline);
            }
        }

        public void checkRepresentativ()
        {
            // The marker is matched without regard to case. A name without it leaves an earlier
            // true value in place.
            if (File.Name.ToLower().Contains("representative"))
            {
                Representative = true;
            }
        }

        /// <summary>
        /// Must run before any parsing of ShortFilename, because it removes the version suffix.
        /// "..._v3" gives 3, "..._b25" gives 2.5 (as online plans read it), and no suffix gives 1.
        /// </summary>
        public void checkVersion()
        {
            Regex version = new Regex(@".*v(\d+)$");
            Regex beta = new Regex(@".*b(\d+)$");

            if (version.IsMatch(ShortFilename.ToLower()))
            {
                // The regex guarantees that the text after the last 'v' is digits, so "dlh_v12"
                // gives 12.
                Version = int.Parse(ShortFilename.ToLower().Split('v').Last());
                ShortFilename = ShortFilename.Replace("v" + Version, "", StringComparison.OrdinalIgnoreCase);
            }
            else if (beta.IsMatch(ShortFilename.ToLower()))
            {
                // A beta suffix follows the same rule divided by ten, so "b7" gives 0.7.
                Version = (int.Parse(ShortFilename.ToLower().Split('b').Last()) / 10.0);
                ShortFilename = ShortFilename.Replace("b" + ShortFilename.ToLower().Split('b').Last(), "", StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                Version = 1;
            }
        }

        /// <summary>
        /// Sets Season from a season word and a year token ("Summer_2023", first year of a range)
        /// or from the first combined token ("su2023", "wi23-24"). Other names leave it unset.
        /// </summary>
        protected void identifySeason(String[] split)
        {
            String word = null;
            int year = 0;
            foreach (String s in split)
            {
                String lower = s.ToLower();
                // A later year token overwrites an earlier one, and ranges keep their first half,
                // so "2023-24" gives 2023 and "23-24" gives 23.
                if (yearRegex.IsMatch(s) || twoYearLongRegex.IsMatch(s) || twoYearShortRegex.IsMatch(s))
                    year = Int32.Parse(s.Split('-')[0]);
                else if (lower.Equals("summer") || lower.Equals("winter") || lower.Equals("fall") || lower.Equals("spring"))
                    word = s;
                else if (seasonCombined.IsMatch(lower) || seasonCombinedWinter.IsMatch(lower))
                {
                    // The first combined token wins at once and any separate word and year are
                    // ignored. "wi23-24" gives Season(23, "wi"), with the word lowercased.
                    Match m = seasonCombined.IsMatch(lower) ? seasonCombined.Match(lower) : seasonCombinedWinter.Match(lower);
                    Season = new Season(Int32.Parse(m.Groups[2].Value), m.Groups[1].Value);
                    return;
                }
            }
            if (word != null && year != 0)
                Season = new Season(year, word);
        }

        /// <summary>
        /// Strips the same tokens that identifySeason reads, so the remainder is airline and
        /// developer text; "ABC_DLH_Summer_2023" gives "ABC_DLH".
        /// </summary>
        protected string removeSeasonFromString(String inputString)
        {
            String s = inputString;
            foreach (String ss in inputString.Split('_'))
            {
                String lower = ss.ToLower();
                if (yearRegex.IsMatch(ss) || twoYearLongRegex.IsMatch(ss) || twoYearShortRegex.IsMatch(ss))
                {
                    // The underscore form is removed first so the separator goes too, and the bare
                    // form then catches a token at the start of the name. Replace removes every
                    // occurrence of the text.
                    s = s.Replace("_" + ss, "");
                    s = s.Replace(ss, "");
                }
                else if (lower.Equals("summer") || lower.Equals("winter") || lower.Equals("fall") || lower.Equals("spring"))
                {
                    s = s.Replace("_" + ss, "");
                    s = s.Replace(ss, "");
                }
                else
                {
                    if (seasonCombined.IsMatch(lower) || seasonCombinedWinter.IsMatch(lower))
                    {
                        s = s.Replace("_" + ss, "");
                        s = s.Replace(ss, "");
                        // Stops at the first combined token, matching identifySeason, which also
                        // reads only the first.
                        break;
                    }
                }
            }
            return s;
        }

        /// <summary>
        /// Flags general aviation when the whole airline text looks like an aircraft registration,
        /// for example "N123AB" or "D-ABCD"; "DLH" matches none. The flag is never cleared here.
        /// </summary>
        internal void checkNameForRegistraion()
        {
            Regex N = new Regex(@"^N[1-9][0-9]{0,4}$|^N[1-9][0-9]{0,3}[A-Z]$|^N[1-9][0-9]{0,2}[A-Z]{2}$");
            Regex B = new Regex(@"^[A-Z]{1}-[A-Z]{4}$|^B-([0-9]{3,4}|[A-Z]{3,4})$");
            Regex EC = new Regex(@"^[A-Z]{2}-[A-Z]{3}$|^[A-Z][0-9]-[A-Z]{3}$|^[0-9][A-Z]-[A-Z]{3}$");
            Regex HL = new Regex(@"^HL[0-9]{4}$");

            if (N.IsMatch(Airline) || B.IsMatch(Airline) || EC.IsMatch(Airline) || HL.IsMatch(Airline))
            {
                GeneralAviation = true;
            }
        }

        /// <summary>
        /// Moves the file, then rebuilds File and ShortFilename and reruns the subclass parser so
        /// Airline, Season and Version match the new name. The Flightplan's Name then takes the new
        /// Airline. If the move throws, the error is logged and nothing else changes.
        /// </summary>
        public void rename(string newFilename)
        {
            try
            {
                System.IO.File.Move(File.FullName, Path.Combine(File.DirectoryName, newFilename));
                File = new FileInfo(Path.Combine(File.DirectoryName, newFilename));
                ShortFilename = removeTrafficAndFS(Path.GetFileNameWithoutExtension(File.FullName));
                identifyInformation();
                Flightplan.Name = Airline;
            }
            catch (Exception e)
            {
                AIManagerLogger.logStackTrace(e.Message);
                AIManagerLogger.logStackTrace(e.StackTrace);
            }
        }

        public int CompareTo(InstalledFlightplan other)
        {
            // Sorts by Airline, which comes from the database entry when one exists.
            return Airline.CompareTo(other.Airline);
        }

        /// <summary>
        /// For example, "Traffic_LANVORA_DLH_FSX" becomes "LANVORA_DLH". Spaces are removed before
        /// "000_".
        /// </summary>
        internal string removeTrafficAndFS(string s)
        {
            return s.Replace("Traffic_", "").Replace("traffic_", "").Replace("_FSX", "").Replace("_fsx", "").Replace("_FS9", "").Replace("_fs9", "").Replace(" ", "").Replace("000_", "");
        }

        public override string ToString()
        {
            // Season is null-checked, so a plan printed before identification shows only the
            // airline.
            return Airline + " " + Season?.ToString();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Callers pass the property name explicitly; the caller-name default applies only to calls
        /// without one.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
