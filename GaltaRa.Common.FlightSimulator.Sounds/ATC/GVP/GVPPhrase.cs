/*
 * Phrase text plus its byte offset in the file, which GVPFile sets on read and rewrites on save.
 * Phrases are ordered by their text.
 */
using System;

namespace GaltaRa.Common.FlightSimulator.Sounds.ATC.GVP
{
    public class GVPPhrase : IComparable<GVPPhrase>
    {
        internal uint Offset { get; set; }
        public string Phrase { get; set; } = "";
        public override string ToString()
        {
            return Phrase;
        }

        public int CompareTo(GVPPhrase other)
        {
            return Phrase.CompareTo(other.Phrase);
        }
    }
}
