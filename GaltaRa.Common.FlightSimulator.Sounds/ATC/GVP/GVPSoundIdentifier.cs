/*
 * Links a numeric sound ID to its identifier text and category. Sorting compares only the
 * identifier text, which GVPFile.save relies on before writing identifiers.
 */
using System;

namespace GaltaRa.Common.FlightSimulator.Sounds.ATC.GVP
{
    public class GVPSoundIdentifier : IComparable<GVPSoundIdentifier>
    {
        public uint ID { get; set; }
        public string Identifier { get; set; }
        public GVPCategory Category { get; set; }

        public int CompareTo(GVPSoundIdentifier other)
        {
            return Identifier.CompareTo(other.Identifier);
        }
        public override string ToString()
        {
            return Identifier;
        }
    }
}
