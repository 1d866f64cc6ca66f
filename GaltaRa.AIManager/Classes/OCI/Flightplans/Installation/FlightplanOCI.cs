/*
 * Pairs a Flightplan_Setup with a status and status text that raise PropertyChanged whenever they
 * are set, so a bound view can follow it.
 */
using GaltaRa.Common;
using GaltaRa.Common.FlightSimulator.Flightplans;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace GaltaRa.AIManager.Classes.OCI.Flightplans.Installation
{
    class FlightplanOCI : INotifyPropertyChanged
    {
        OCIStatus ocistatus;
        string ocistatustext = "";
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public OCIStatus OCIStatus { get { return ocistatus; } set { ocistatus = value; NotifyPropertyChanged("OCIStatus"); } }
        /// <summary>
        /// Application.DoEvents processes pending window messages, so a new text can repaint while
        /// long work runs on the UI thread.
        /// </summary>
        public string OCIStatusText { get { return ocistatustext; } set { ocistatustext = value; NotifyPropertyChanged("OCIStatusText"); Application.DoEvents(); } }
        /// <summary>
        /// No change notification is raised here, unlike the status properties.
        /// </summary>
        public int CurrentDownloadProgress { get; set; }

        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        public Flightplan_Setup Flightplan { get; private set; }

        internal FlightplanOCI(Flightplan_Setup fp)
        {
            Flightplan = fp;
        }
    }
}
