/*
 * One route point: its identifier, latitude, longitude, altitude, speed and the operation
 * performed there. Each setter stores the value and raises PropertyChanged with the property name,
 * so views of a route stay current when a point is edited.
 */
using System.Runtime.CompilerServices;

using System.ComponentModel;
namespace GaltaRa.Common.Flightplans.ALRAZO.LANVORARoute
{
    public class LANVORARoute_Waypoint : INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged is not null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


        #region Fields
        private string id;

        private double latitude;

        private double longitude;

        private int altitude;

        private int speed;

        #endregion

        #region Properties
        public string ID
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
                NotifyPropertyChanged(nameof(ID));
            }
        }

        public double Latitude
        {
            get
            {
                return latitude;
            }

            set
            {
                latitude = value;
                NotifyPropertyChanged(nameof(Latitude));
            }
        }

        public double Longitude
        {
            get
            {
                return longitude;
            }

            set
            {
                longitude = value;
                NotifyPropertyChanged(nameof(Longitude));
            }
        }

        public int Altitude
        {
            get
            {
                return altitude;
            }

            set
            {
                altitude = value;
                NotifyPropertyChanged(nameof(Altitude));
            }
        }

        public int Speed
        {
            get
            {
                return speed;
            }

            set
            {
                speed = value;
                NotifyPropertyChanged(nameof(Speed));
            }
        }

        /// <summary>
        /// Replacing the option raises a change here, but edits to Operation or TotalSeconds raise
        /// only the option's own PropertyChanged event, so listeners must subscribe to both.
        /// </summary>
        public LANVORARoute_Waypoint_Option WaypointOption { get => waypointoption; set { waypointoption = value; NotifyPropertyChanged(nameof(WaypointOption)); } }
        /// <summary>
        /// Starts as a new option (FLYOVER, 0 seconds), so Save and open always find an object here
        /// unless a caller assigns null.
        /// </summary>
        private LANVORARoute_Waypoint_Option waypointoption = new LANVORARoute_Waypoint_Option();
        #endregion
    }
}
