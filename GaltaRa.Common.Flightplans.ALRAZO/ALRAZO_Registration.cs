/*
 * One registration of an aircraft, with its rotation number and ordered legs; Legs starts out
 * null.
 */
using System.Collections.Generic;

namespace GaltaRa.Common.Flightplans.ALRAZO
{
    public class ALRAZO_Registration
    {
        public string ID { get; set; }
        public int Rotation { get; set; }
        public List<ALRAZO_Leg> Legs { get; set; }
    }
}
