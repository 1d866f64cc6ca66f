/*
 * Builds a live departures and arrivals board for one airport at a given simulator UTC time.
 * Assigning Airport notifies bindings and then rebuilds both observable lists from the airport's
 * flights. SimTimeUTC must therefore be set before the airport is assigned, since changing
 * SimTimeUTC alone does not rebuild. Each leg scheduled on the current repeat day of its
 * aircraft's rotation becomes an entry, and entries whose scheduled time has passed are marked
 * landed or departed. Errors during a rebuild are logged and leave whatever entries were already
 * added.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.AIManager.Controller;
using GaltaRa.Common.FlightSimulator.Airports;
using GaltaRa.Common.FlightSimulator.Flightplans;

namespace GaltaRa.AIManager.Classes.Timetable
{
    class LiveTimetable : System.ComponentModel.INotifyPropertyChanged
    {
        public Airport_FlightSimulator Airport
        {
            get
            {
                return airport;
            }

            set
            {
                airport = value;
                NotifyPropertyChanged("Airport");
                OnChangeUTCDateOrAirport();
            }
        }
        /// <summary>
        /// Both lists are cleared and refilled on each rebuild rather than replaced, so bound views
        /// keep the same collection instances.
        /// </summary>
        public ObservableCollection<LiveTimetableEntry> TimetableEntriesDeparture { get; } = new ObservableCollection<LiveTimetableEntry>();
        public ObservableCollection<LiveTimetableEntry> TimetableEntriesArrival { get; } = new ObservableCollection<LiveTimetableEntry>();
        public ObservableCollection<Airport_FlightSimulator> Airports { get; } = new ObservableCollection<Airport_FlightSimulator>();
        /// <summary>
        /// Read only by the rebuild; setting it has no effect until Airport is assigned again.
        /// </summary>
        public System.DateTime SimTimeUTC { get; set; }

        AIManagerController controller;
        private Airport_FlightSimulator airport;

        internal LiveTimetable(AIManagerController controller, System.DateTime dateTime_UTC)
        {
            this.SimTimeUTC = dateTime_UTC;

            this.controller = controller;
        }

        void OnChangeUTCDateOrAirport()
        {
            AIManagerLogger.log("Traffic Board - Change of Airport/Time");

            // The lists are cleared even when the new airport is null, which leaves the board
            // empty.
            TimetableEntriesDeparture.Clear();
            TimetableEntriesArrival.Clear();

            AIManagerLogger.logStackTrace("Time UTC: " + SimTimeUTC.ToString());

            if (airport != null)
            {
                AIManagerLogger.logStackTrace("Airport ID: " + this.airport.ID);

                try
                {
                    // Refreshes the airport database's time zones for the current sim time before
                    // any entries are built. A failure here is logged, and the board is still
                    // built.
                    if (Airport.DBEntry != null)
                    {
                        controller.airportDB.UpdateAirportTimeZones(this.SimTimeUTC);
                    }

                } catch(Exception ex)
                {
                    AIManagerLogger.logStackTrace(ex.Message);
                    AIManagerLogger.logStackTrace(ex.StackTrace);
                }

                try
                {
                    foreach (Leg flight in airport.Flights)
                    {
                        // Maps the sim time onto the day of the aircraft's repeating rotation; a
                        // leg is shown only when its scheduled day equals this value.
                        int today = Common.FlightSimulator.Times.MultiWeek.CalculateRepeatDay(this.SimTimeUTC, flight.Aircraft.Rotation);
                        today = Common.FlightSimulator.Times.MultiWeek.CalculateRepeatDay(this.SimTimeUTC, flight.Aircraft.Rotation);

                        LiveTimetableEntry entry = null;
                        // Arrival is tested first, so a leg whose departure and arrival airports
                        // are both this airport appears only among the arrivals.
                        if (flight.ArrivalAirport.ID.Equals(this.airport.ID) && flight.STA.Day == today)
                        {
                            entry = new LiveTimetableEntry(flight, TimetableEntryType.ARRIVING);

                            // Marked landed only when sim time is more than one second past the
                            // scheduled arrival. With STA 10:00 and sim time 10:05, the difference
                            // is five minutes and the state becomes LANDED; at exactly 10:00:01 it
                            // keeps its default.
                            if (this.SimTimeUTC - flight.STA.AsDateTimeUTC(this.SimTimeUTC) > new System.TimeSpan(0,0,1))
                            {
                                entry.TimetableState = LiveTimetableTrafficState.LANDED;
                            }

                            TimetableEntriesArrival.Add(entry);

                            // Lets the Windows Forms message loop handle pending messages after
                            // each entry, so the interface stays responsive during a long rebuild.
                            Application.DoEvents();
                        }
                        else if (flight.DepartureAirport.ID.Equals(this.airport.ID) && flight.STD.Day == today)
                        {
                            entry = new LiveTimetableEntry(flight, TimetableEntryType.DEPARTING);

                            // Applies the same one-second rule against the scheduled departure.
                            if (this.SimTimeUTC - flight.STD.AsDateTimeUTC(this.SimTimeUTC) > new System.TimeSpan(0, 0, 1))
                            {
                                entry.TimetableState = LiveTimetableTrafficState.DEPARTED;
                            }

                            TimetableEntriesDeparture.Add(entry);

                            Application.DoEvents();
                        }
                    }

                    AIManagerLogger.logStackTrace("Total departues: " + TimetableEntriesDeparture.Count);

                    AIManagerLogger.logStackTrace("Total arrivaes: " + TimetableEntriesArrival.Count);

                }
                catch (Exception ex)
                {

                    AIManagerLogger.logStackTrace(ex.Message);
                    AIManagerLogger.logStackTrace(ex.StackTrace);
                }
            }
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
