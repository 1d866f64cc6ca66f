/*
 * Models the associated-data list that RIFFFile.Read fills from an adtl list and whose Size
 * RIFFFile.Save uses when sizing its output. The container holds label, note and labeled-text
 * entries, and each entry is tied to a cue point. The container's Size is computed from its
 * entries on every read, so it follows changes to Chunks. Each entry reports its own body size
 * from its Text. An entry resolves its cue ID through the attached CuePoint, so CuePoint must be
 * set before CuePointID is read.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

namespace GaltaRa.Common.FlightSimulator.Sounds.ATC.WAV
{
    public class AssociatedDataListChunk
    {
        internal int ID
        {
            get { return 1818848884; }
        }
        internal int Size
        {
            get
            {
                int size = 4; // size of TypeID
                foreach (var chunk in Chunks)
                {
                    // Each entry adds its body size plus 8 bytes for its own tag and length
                    // fields. For example, one label with Text "Hi" gives 4 + (2 + 5 + 8) = 19.
                    size += chunk.Size + 8;
                }
                return size;
            }
        }

        internal int TypeID
        {
            get { return 1633973356; }
        }

        internal List<AssociatedDataListChunks> Chunks
        {
            get;
        } = new List<AssociatedDataListChunks>();
    }

    /// <summary>
    /// Base for the list's entries: subclasses supply their tag and body size, while the cue link
    /// is kept here.
    /// </summary>
    public abstract class AssociatedDataListChunks
    {
        internal abstract int ID
        {
            get;
        }
        internal abstract int Size
        {
            get;
        }

        internal int CuePointID
        {
            get
            {
                // Throws NullReferenceException if CuePoint was never assigned.
                return CuePoint.ID;
            }
        }
        internal CuePoint CuePoint { get; set; }
    }

    public class LabelChunk : AssociatedDataListChunks
    {
        internal override int ID
        {
            get { return 1818321516; }
        }
        internal override int Size
        {
            get
            {
                // Text plus a null terminator, plus the 4-byte cue ID.
                return Encoding.ASCII.GetBytes(Text).Length + 5;
            }
        }
        /// <summary>
        /// Starts empty so that Size works without an assignment; an empty text gives 5. Size
        /// counts ASCII-encoded bytes, not characters of the string as written.
        /// </summary>
        internal string Text = "";
    }

    public class NoteChunk : AssociatedDataListChunks
    {
        internal override int ID
        {
            get { return 1852798053; }
        }
        internal override int Size
        {
            get
            {
                return Encoding.ASCII.GetBytes(Text).Length + 5;
            }
        }
        internal string Text = "";
    }

    public class LabeledTextChunk : AssociatedDataListChunks
    {
        internal override int ID
        {
            get { return 1819572340; }
        }
        internal override int Size
        {
            get
            {
                return Encoding.ASCII.GetBytes(Text).Length + 21;
            }
        }
        internal int SampleLength { get; set; }
        internal int PurposeID { get; set; }
        internal int Country { get; set; }
        internal int Language { get; set; }
        internal int Dialect { get; set; }
        internal int CodePage { get; set; }
        internal string Text = "";
    }
}
