/*
 * One schedule aircraft: its number (the id attribute), title, type and the registrations flown
 * under it.
 */
using System.Collections.Generic;

namespace GaltaRa.Common.Flightplans.ALRAZO
{
    public class ALRAZO_Aircraft
    {
        public int Number { get; set; }
        public string Title { get; set; }
        public ALRAZO_AircraftType AircraftType { get; set; }
        public List<ALRAZO_Registration> Registrations { get; set; }
    }
}
