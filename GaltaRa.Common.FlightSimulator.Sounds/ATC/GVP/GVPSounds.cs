/*
 * A sound entry ties an identifier and a variation to a phrase and ten per-voice sound-data slots.
 * Each slot holds raw WAV bytes plus the file offset GVPFile assigns. Entries are ordered by
 * category name, then identifier, then variation.
 */
using GaltaRa.Common.FlightSimulator.Sounds.ATC.WAV;
using System;

namespace GaltaRa.Common.FlightSimulator.Sounds.ATC.GVP
{
    public class GVPSoundEntry : IComparable<GVPSoundEntry>
    {
        public GVPSoundIdentifier ID { get; set; }
        public uint Variation { get; set; }
        public GVPPhrase Phrase { get; set; }
        public GVPSoundData[] SoundData { get; set; }

        public int CompareTo(GVPSoundEntry y)
        {
            if (ID.Category.Name.CompareTo(y.ID.Category.Name) != 0)
            {
                return ID.Category.Name.CompareTo(y.ID.Category.Name);
            }
            else if (ID.Identifier.CompareTo(y.ID.Identifier) != 0)
            {
                return ID.Identifier.CompareTo(y.ID.Identifier);
            }
            else
            {
                return Variation.CompareTo(y.Variation);
            }
        }
        public override string ToString()
        {
            return ID.Identifier + " - " + Variation.ToString();
        }
    }

    public class GVPSoundData
    {
        internal uint Offset { get; set; }
        public RIFFFile File
        {
            get
            {
                // Builds a new RIFFFile from Data on every access, so each read of File parses the
                // bytes again.
                RIFFFile file = new RIFFFile();
                file.Read(Data);
                return file;
            }
        }
        public byte[] Data;
    }
}
