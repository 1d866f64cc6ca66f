using System.Collections.Generic;
using System.Linq;
using GaltaRa.Common.Aviation.Airports;
using GaltaRa.Common.FlightSimualator.SceneryBGL;
using GaltaRa.Common.FlightSimulator.Flightplans;

namespace GaltaRa.Common.FlightSimulator.Airports
{
    /// <summary>
    /// An airport of the simulator, with the scenery BGL files that hold it.
    /// </summary>
    public class Airport_FlightSimulator : Airport
    {
        public Airport_FlightSimulator(string id, string name) : base(id)
        {
            this.Name = name;
        }

        public List<AirportBGLInfo> AirportBGLs { get; } = new List<AirportBGLInfo>();

        /// <summary>
        /// The legs of the airport's flightplans that depart from or arrive at it.
        /// </summary>
        public IEnumerable<Leg> Flights
        {
            get
            {
                return Airlines.SelectMany(n => n.Schedule.Aircraft).SelectMany(n => n.Legs)
                    .Where(n => (n.DepartureAirport != null && n.DepartureAirport.ID == ID) || (n.ArrivalAirport != null && n.ArrivalAirport.ID == ID)).ToList();
            }
        }

        /// <summary>
        /// Records a BGL file holding this airport.
        /// </summary>
        public void AddBGL(AirportBGLInfo bgl)
        {
            AirportBGLs.Add(bgl);
        }
    }
}
