/*
 * Wraps one flight leg as a row of the live board, fixed at construction as either an arrival or a
 * departure. The time columns pick the scheduled arrival or departure to match, either in UTC or
 * converted with the relevant airport's UTC offset. The identification prefers the flight number
 * over the registration. Flight and TimetableState raise PropertyChanged, so the board updates
 * when a flight lands or departs.
 */
using GaltaRa.Common.FlightSimulator.Flightplans;
using System.Runtime.CompilerServices;
using GaltaRa.Common.Flightplans.Database;

namespace GaltaRa.AIManager.Classes.Timetable
{
    class LiveTimetableEntry : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Falls back to the aircraft registration only when the flight number is the empty string.
        /// </summary>
        public string FlightIdentification
        {
            get
            {
                string flightidentification = this.flight.Aircraft.Registration;

                if(flight.Flightnumber != "")
                {
                    flightidentification = flight.Flightnumber.ToString();
                }

                return flightidentification;
            }
        }

        /// <summary>
        /// Assumes the aircraft's variation and schedule are the installed kinds. Otherwise an
        /// as-cast yields null and the chained access throws NullReferenceException.
        /// </summary>
        public InstalledFlightplanDatabaseEntry DBEntry
        {
            get
            {
                return (((this.flight.Aircraft.Variation as GaltaRa.Common.FlightSimulator.Flightplans.Variation_Installed).Schedule as GaltaRa.Common.FlightSimulator.Flightplans.Schedule_Installed).Airline.DBEntry);
            }
        }

        public Leg Flight
        {
            get
            {
                return flight;
            }
            set
            {
                this.flight = value;
                NotifyPropertyChanged("Flight");
            }
        }
        public LiveTimetableTrafficState TimetableState
        {
            get
            {
                return this.timetablestate;
            }
            set
            {
                this.timetablestate = value;
                NotifyPropertyChanged("TimetableState");
            }
        }
        TimetableEntryType type;
        Leg flight;
        LiveTimetableTrafficState timetablestate;

        /// <summary>
        /// Converted with the arrival airport's UTC offset.
        /// </summary>
        private string STALocal
        {
            get
            {
                return Flight.STA.ToLocal(Flight.ArrivalAirport.getUTCOffset()).TwentyfourHourFormat;
            }
        }

        /// <summary>
        /// Converted with the departure airport's UTC offset.
        /// </summary>
        private string STDLocal
        {
            get
            {
                return Flight.STD.ToLocal(Flight.DepartureAirport.getUTCOffset()).TwentyfourHourFormat;
            }
        }

        /// <summary>
        /// Hour and minute are zero-padded, so hour 7 and minute 5 give 07:05.
        /// </summary>
        private string STAUTC
        {
            get
            {
                return Flight.STA.Hour.ToString().PadLeft(2, '0') + ":" + Flight.STA.Minute.ToString().PadLeft(2, '0');
            }
        }

        private string STDUTC
        {
            get
            {
                return Flight.STD.Hour.ToString().PadLeft(2, '0') + ":" + Flight.STD.Minute.ToString().PadLeft(2, '0');
            }
        }

        /// <summary>
        /// Arrivals show STA; every other entry type shows STD.
        /// </summary>
        public string ST_UTC
        {
            get
            {
                if (this.type == TimetableEntryType.ARRIVING)
                {
                    return STAUTC;
                }
                else
                {
                    return STDUTC;
                }
            }
        }

        public string ST_LOCAL
        {
            get
            {
                if (this.type == TimetableEntryType.ARRIVING)
                {
                    return STALocal;
                }
                else
                {
                    return STDLocal;
                }
            }
        }

        /// <summary>
        /// The flight is set through the property, but no handler can be attached yet, so no event
        /// reaches anyone.
        /// </summary>
        internal LiveTimetableEntry(Leg flight, TimetableEntryType type)
        {
            this.Flight = flight;
            this.type = type;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
