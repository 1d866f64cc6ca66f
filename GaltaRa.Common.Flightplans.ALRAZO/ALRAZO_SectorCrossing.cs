/*
 * One sector crossing of a leg: in and out values plus two IDs limited to 0–65535 by UInt16.
 */
using System;

namespace GaltaRa.Common.Flightplans.ALRAZO
{
    public struct ALRAZO_SectorCrossing
    {
        public int Inbound { get; set; }
        public int Outbound { get; set; }
        public UInt16 LatID { get; set; }
        public UInt16 LonID { get; set; }



    }
}
