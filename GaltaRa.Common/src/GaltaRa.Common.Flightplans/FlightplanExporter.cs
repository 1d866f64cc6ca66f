/*
 * Converts an in-memory flightplan into two output models, Traffic Tools traffic and an ALRAZO
 * source, without writing any file itself. Both exports walk the schedule's variations and their
 * registrations in order. The Traffic Tools export also lists the schedule's airports, uses the
 * chosen substitute title for edited variations, and turns leg times into TimeSpans. The ALRAZO
 * export writes each leg's airports, and its times as hours from the rotation start.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GaltaRa.Common.Aviation.Airports;
using GaltaRa.Common.FlightSimulator.Flightplans;
using GaltaRa.Common.FlightSimulator.Times;
using GaltaRa.Common.Flightplans.ALRAZO;
using GaltaRa.TrafficTools;

namespace GaltaRa.Common.Flightplans
{
    /// <summary>
    /// Writes flightplans as Traffic Tools traffic or as ALRAZO file.
    /// </summary>
    public static class FlightplanExporter
    {
        /// <summary>
        /// The plan as Traffic Tools traffic named after the plan: one aircraft per variation, the
        /// airports of the schedule and one flightplan per registration.
        /// </summary>
        public static TTools ExportToAIGTTools(Flightplan flightplan)
        {
            TTools tt = new TTools();
            string name = string.IsNullOrEmpty(flightplan.Name) ? "Flightplan" : flightplan.Name;
            // Characters invalid in file names are replaced, so "Air/Line" becomes "Air_Line"; an
            // empty name becomes "Flightplan" first.
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            tt.Name = name;

            foreach (Airport apt in flightplan.Schedule.Airports)
            {
                // Airports without a location are written at latitude and longitude 0.
                tt.Airports.Add(new TToolsAirport
                {
                    ID = apt.ID,
                    Latitude = apt.Location != null ? apt.Location.getLAT() : 0,
                    Longitude = apt.Location != null ? apt.Location.getLON() : 0,
                    Altitude = apt.Elevation
                });
            }
            foreach (Variation variation in flightplan.Schedule.Variations)
            {
                // An edited variation flies the substitute chosen for it on the install page
                string title = variation.Status == Configuration.Enum.Status.Edited && variation.Fltsim != null ? variation.Fltsim.Title : variation.Title;
                tt.Aircraft.Add(new TToolsAircraft { Number = variation.AC_Number, CruiseSpeed = variation.CruiseSpeed, Title = title });
                foreach (Registration registration in variation.Registrations)
                {
                    TToolsFlightplan fp = new TToolsFlightplan
                    {
                        AircraftNumber = variation.AC_Number,
                        Registration = registration.Registration,
                        Activity = registration.ActivityLevel,
                        RepeatHours = registration.Rotation > 0 ? registration.Rotation * 24 : 24,
                        FlightRule = registration.Legs.Select(n => n.FlightRule).FirstOrDefault() ?? "IFR"
                    };
                    foreach (Leg leg in registration.Legs)
                    {
                        fp.Legs.Add(new TToolsLeg
                        {
                            Departure = new System.TimeSpan(leg.STD.Day, leg.STD.Hour, leg.STD.Minute, 0),
                            Arrival = new System.TimeSpan(leg.STA.Day, leg.STA.Hour, leg.STA.Minute, 0),
                            Altitude = leg.Altitude,
                            Flag = leg.Flag,
                            Flightnumber = leg.Flightnumber,
                            Destination = leg.ArrivalAirport.ID
                        });
                    }
                    tt.Flightplans.Add(fp);
                }
            }
            return tt;
        }

        /// <summary>
        /// The plan as ALRAZO file; leg times become hours from the start of the rotation.
        /// </summary>
        public static ALRAZOSource ExportToALRAZO(Flightplan flightplan)
        {
            ALRAZOSource source = new ALRAZOSource();
            foreach (Variation variation in flightplan.Schedule.Variations)
            {
                ALRAZO_Aircraft aircraft = new ALRAZO_Aircraft
                {
                    Number = variation.AC_Number,
                    Title = variation.Title,
                    AircraftType = ALRAZO_AircraftType.AIRPLANE,
                    Registrations = new List<ALRAZO_Registration>()
                };
                foreach (Registration registration in variation.Registrations)
                {
                    aircraft.Registrations.Add(new ALRAZO_Registration
                    {
                        ID = registration.Registration,
                        Rotation = registration.Rotation,
                        Legs = registration.Legs.Select(n => new ALRAZO_Leg
                        {
                            Departure_Airport = n.DepartureAirport.ID,
                            Arrival_Airport = n.ArrivalAirport.ID,
                            Departure_Time = hours(n.STD),
                            Arrival_Time = hours(n.STA),
                            FlightRule = n.FlightRule,
                            CruiseAltitude = n.Altitude,
                            LANVORARouteTitle = "",
                            Callsign_FlightNumber = n.Flightnumber
                        }).ToList()
                    });
                }
                source.Aircraft.Add(aircraft);
            }
            return source;
        }

        private static double hours(ScheduleTime time)
        {
            // TotalMinutes is divided by 60, so 1590 minutes give 26.5 hours. The loader's time()
            // turns that back into a day, hour and minute.
            return time.TotalMinutes / 60.0;
        }
    }
}
