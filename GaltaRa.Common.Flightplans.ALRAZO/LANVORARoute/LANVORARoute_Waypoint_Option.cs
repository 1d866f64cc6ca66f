/*
 * What a waypoint does: an operation and a count of seconds. TotalSeconds is read and written only
 * for HOVER, LANDING, LANDING_CIRCLE, LANDIG_ONSIMOBJECT and FOLLOW_SIMOBJECT; for other
 * operations it is kept in memory but not saved, so it is lost on reload. Both setters raise
 * PropertyChanged so bound editors refresh.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel;


namespace GaltaRa.Common.Flightplans.ALRAZO.LANVORARoute
{
    public class LANVORARoute_Waypoint_Option : INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged is not null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Fields

        private LANVORARoute_Waypoint_Operation operation;

        private int totalseconds;
        #endregion

        #region Properties

        public LANVORARoute_Waypoint_Operation Operation
        {
            get
            {
                return operation;
            }

            set
            {
                operation = value;
                NotifyPropertyChanged(nameof(Operation));
            }
        }

        public int TotalSeconds
        {
            get
            {
                return totalseconds;
            }

            set
            {
                totalseconds = value;
                NotifyPropertyChanged(nameof(TotalSeconds));
            }
        }
        #endregion
    }
}
