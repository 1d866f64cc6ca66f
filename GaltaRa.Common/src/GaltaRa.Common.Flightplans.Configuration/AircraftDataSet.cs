using System.Collections.Generic;
using System.Linq;
using GaltaRa.Common.Flightplans.Configuration.Enum;
using GaltaRa.Databases.Models;
using GaltaRa.Utilities.Systems;

namespace GaltaRa.Common.Flightplans.Configuration
{
    /// <summary>
    /// The repaint of one aircraft of a flightplan: the archive to download (Filename from URL),
    /// the model it needs and the fltsim section (Fltsim_Title in Fltsim_Filename) to install.
    /// </summary>
    public class AircraftDataSet
    {
        public AircraftSet AircraftSet { get; internal set; }

        /// <summary>
        /// The aircraft title in the flightplan
        /// </summary>
        public string Title { get; set; }

        public string URL { get; set; }

        public string Filename { get; set; }

        /// <summary>
        /// Percent downloaded; 100 when the archive is there
        /// </summary>
        public int DownloadStatus { get; set; }

        public Status Status { get; set; } = Status.NotInstalled;

        public string Modelidentifyer { get; set; }

        public string Modelfolder { get; set; }

        public string Modelfilename { get; set; }

        public ModelDBEntry ModelDBEntry { get; set; }

        public string Fltsim_Filename { get; set; }

        public string Fltsim_Title { get; set; }

        public INI Fltsim_Ini { get; set; }

        public string Fltsim_Ini_Section { get; set; }

        /// <summary>
        /// Words added to the title of the installed fltsim
        /// </summary>
        public string SwitchWords { get; set; } = "";

        public List<string> OCI_TextureFiles { get; } = new List<string>();

        public TargetInstallation TargetInstallation { get; set; }

        /// <summary>
        /// A temporary repaint, installed with " (TEMP)" after its title
        /// </summary>
        public bool IsTemp { get; set; }

        /// <summary>
        /// The title of the aircraft of the configuration that replaces this one
        /// </summary>
        public string Replacement_Title { get; set; } = "";

        public bool IsReplacement
        {
            get { return !string.IsNullOrEmpty(Replacement_Title); }
        }

        public AircraftDataSet Replacement
        {
            get
            {
                if (!IsReplacement || AircraftSet == null || AircraftSet.FlightplanConfiguration == null)
                    return null;
                return AircraftSet.FlightplanConfiguration.AircraftDataSets.FirstOrDefault(n => n.Title == Replacement_Title);
            }
        }

        /// <summary>
        /// No repaint to download
        /// </summary>
        public bool IsEmpty
        {
            get { return string.IsNullOrEmpty(URL) && string.IsNullOrEmpty(Filename); }
        }

        /// <summary>
        /// Downloads the archive in the background; DownloadStatus follows the progress and is 100
        /// at the end. A failed download marks the data set OFFLINE.
        /// </summary>
        public void Download(string path, string cookie)
        {
            DownloadStatus = 0;
            Web.DownloadFileAsync(URL, path, cookie,
                (sender, e) =>
                {
                    if (e.Error != null || e.Cancelled)
                        Status = Status.OFFLINE;
                    else
                        DownloadStatus = 100;
                },
                (sender, e) =>
                {
                    if (e.ProgressPercentage < 100)
                        DownloadStatus = e.ProgressPercentage;
                });
        }

        public override string ToString()
        {
            return Title;
        }
    }
}
