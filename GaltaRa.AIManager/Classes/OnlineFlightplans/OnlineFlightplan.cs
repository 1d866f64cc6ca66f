/*
 * Describes a flightplan package offered for download, and works out most of what it is from the
 * package's file name. Once Filename and Developer are set, analyseFilename strips the developer
 * prefix, the extension and the spaces. It then reads a version suffix and an optional
 * special-model tag, and splits what is left on underscores into airline, season name and year.
 * The object also records whether and where it was downloaded, and it can be linked to an
 * installed flightplan through assignToInstalledFlightplan. Install raises PropertyChanged so
 * bound views update, and instances sort by airline.
 */
using GaltaRa.AIManager.Classes.InstalledFlightplans;
using GaltaRa.Common.Environment.DateTime;
using GaltaRa.Common.Flightplans.Configuration;
using GaltaRa.Databases.AirlineStatus;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace GaltaRa.AIManager.Classes.OnlineFlightplans
{
    [Serializable]
    public abstract class OnlineFlightplan : IComparable<OnlineFlightplan>, INotifyPropertyChanged
    {
        public string Developer { get; set; }
        public string Airline { get; set; }
        public Season Season { get; set; }
        public double Version { get; set; }
        public FlightplanType FPType { get; set; }
        public bool OCI { get; set; }
        public bool ALRAZO { get; set; }
        public bool Representative { get; set; }

        /// <summary>
        /// Set to true will install the ALM to the flight simulator
        /// </summary>
        public bool Install
        {
            get
            {
                return this.install;
            }

            set
            {
                this.install = value;
                // The name passed must match the property exactly for bindings on Install to
                // refresh.
                NotifyPropertyChanged("Install");
            }
        }

        /// <summary>
        /// True if the flightplan has been assigned to an installed flightplan
        /// </summary>
        internal bool Assigned
        {
            // True only after assignToInstalledFlightplan was called with a non-null plan; passing
            // null makes it false again.
            get
            {
                if (this.assignedFlightplan != null)
                {
                    return true;
                }

                return false;
            }
        }

        internal InstalledFlightplan AssignedFlightplan
        {
            get
            {
                return this.assignedFlightplan;
            }
        }

        internal string Filename { get; set; }
        internal string URL { get; set; }
        internal bool Outdated { get; set; }
        /// <summary>
        /// Downloaded and DownloadLocation are only set together, by downloadedTo.
        /// </summary>
        internal bool Downloaded { get; private set; }
        internal string DownloadLocation { get; private set; }
        internal AirlineStatusDBEntry AirlineStatus { get; set; }

        public string SpecialModel
        {
            get; set;
        }


        /// <summary>
        /// Read-only mirror of SpecialModel; it stays null until analyseFilename finds a known tag.
        /// </summary>
        public string SpecialModelString
        {
            get
            {
                return this.SpecialModel;
            }
        }

        private bool install = false;
        private InstalledFlightplan assignedFlightplan = null;

        /// <summary>
        /// Version starts at 1, so ToString omits the version until analyseFilename finds a suffix.
        /// </summary>
        public OnlineFlightplan(string url)
        {
            this.URL = url;
            this.Version = 1;
        }

        internal void assignToInstalledFlightplan(InstalledFlightplan plan)
        {
            this.assignedFlightplan = plan;
        }

        /// <summary>
        /// At Version 1 there is no version text: airline XYZ, season S and developer D give "XYZ S
        /// - D", while Version 1.5 gives "XYZ S(Version 1.5) - D". Season appears through its own
        /// string form.
        /// </summary>
        public override string ToString()
        {
            string name = "";

            if (Version == 1)
            {
                name = Airline + " " + Season + " - " + Developer;
            }
            else
            {
                name = Airline + " " + Season + "(Version " + Version.ToString() + ") - " + Developer;
            }
            return name;
        }

        /// <summary>
        /// Orders by Airline only, so two plans for the same airline compare as equal.
        /// </summary>
        public int CompareTo(OnlineFlightplan other)
        {
            return this.Airline.CompareTo(other.Airline);
        }

        internal void downloadedTo(string location)
        {
            this.Downloaded = true;
            DownloadLocation = location;
        }

        /// <summary>
        /// Filename and Developer must be set before this runs, and only one leading space is
        /// removed. Example: developer D and file " D_XYZ_S_2019b15.zip" reduce to XYZ_S_2019b15.
        /// Version becomes 15 / 10 = 1.5, and the remaining XYZ_S_2019 yields Airline XYZ and
        /// Season(2019, S).
        /// </summary>
        public void analyseFilename()
        {
            if (this.Filename.StartsWith(" "))
            {
                this.Filename = this.Filename.Remove(0, 1);
            }

            string filename = this.Filename;

            filename = filename.Replace(this.Developer + "_", "");
            filename = filename.Replace(".zip", "");

            filename = filename.Replace(" ", "");

            System.Text.RegularExpressions.Regex regexV = new System.Text.RegularExpressions.Regex(@".*v(\d+)$");
            System.Text.RegularExpressions.Regex regexB = new System.Text.RegularExpressions.Regex(@".*b(\d+)$");

            // A trailing v plus digits is a whole-number version, so ...v3 gives 3.0. The digits
            // are the text after the last v, and that text is then cut out ignoring case. A digit
            // run too long for Int32 makes Int32.Parse throw.
            if (regexV.IsMatch(filename.ToLower()))
            {
                this.Version = Int32.Parse(filename.ToLower().Split('v').Last());

                filename = filename.Replace("v" + filename.ToLower().Split('v').Last(), "", StringComparison.OrdinalIgnoreCase);
            }
            else if (regexB.IsMatch(filename.ToLower()))
            {
                // A trailing b plus digits counts tenths, so b15 gives 1.5 and b2 gives 0.2.
                double subversion = Int32.Parse(filename.ToLower().Split('b').Last());

                this.Version = subversion / 10;

                filename = filename.Replace("b" + filename.ToLower().Split('b').Last(), "", StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                // With no suffix, Version is reset to 1.0 even if it was set earlier.
                this.Version = 1.0;
            }

            // The tag is matched case-insensitively, but only the upper-case form such as _TFS is
            // removed. A lower-case tag therefore stays in the name as a fourth part, which the
            // four-part branch below still handles.
            switch (filename.Split('_').Last().ToLower())
            {
                case "tfs":
                    this.SpecialModel = "TFS";

                    filename = filename.Replace("_TFS", "");
                    break;
                case "aia":
                    this.SpecialModel = "AIA";

                    filename = filename.Replace("_AIA", "");
                    break;
                case "fsp":
                    this.SpecialModel = "FSP";

                    filename = filename.Replace("_FSP", "");
                    break;
                case "faib":
                    this.SpecialModel = "FAIB";

                    filename = filename.Replace("_FAIB", "");
                    break;
                case "sbai":
                    this.SpecialModel = "SBAI";

                    filename = filename.Replace("_SBAI", "");
                    break;
                default:
                    break;
            }

            // Airline is always the first underscore part, even when no season is recognised.
            string[] parts = filename.Split('_');
            this.Airline = parts[0];

            // Every call replaces any earlier AirlineStatus with a fresh entry whose status is
            // Unknown.
            this.AirlineStatus = new AirlineStatusDBEntry()
            {
                Airline = this.Airline,
                Status = global::GaltaRa.Databases.AirlineStatus.AirlineStatus.Unknown
            };

            // Representative packages get no Season.
            if (filename.ToLower().Contains("representative_"))
            {
                this.Representative = true;
            }
            else if (parts.Length == 3)
            {
                // Three parts are airline, season name and year. For a year range such as 2019-20,
                // only the part before the hyphen is parsed, giving 2019.
                if (!parts[parts.Length - 1].Contains("-"))
                {
                    this.Season = new Season(int.Parse(parts[2]), parts[1]);
                }
                else
                {
                    this.Season = new Season(int.Parse(parts[2].Split('-')[0]), parts[1]);
                }
            }
            else if (parts.Length == 4 && parts[3] != "")
            {
                // Four parts with a non-empty last part use the same season and year positions and
                // ignore the fourth. An empty fourth part, such as one left by a trailing
                // underscore, and any other part count leave Season unchanged.
                if (!parts[2].Contains("-"))
                {
                    this.Season = new Season(int.Parse(parts[2]), parts[1]);
                }
                else
                {
                    this.Season = new Season(int.Parse(parts[2].Split('-')[0]), parts[1]);
                }
            }

        }

        public event PropertyChangedEventHandler PropertyChanged;


        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
