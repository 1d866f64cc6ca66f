using System.Collections.Generic;

namespace GaltaRa.Common.FlightSimulator.Sounds.ATC.WAV
{
    /// <summary>
    /// Cue list: a 4-byte count followed by one 24-byte entry per point.
    /// </summary>
    public class CueChunk
    {
        internal int ID
        {
            get { return 1668637984; }
        }
        internal int Size
        {
            get
            {
                // The 4-byte count plus 24 bytes per point. For example, 2 points give 28 bytes.
                return 4 + NumberCuePoints * 24;
            }
        }

        internal List<CuePoint> CuePoints
        {
            get;
        } = new List<CuePoint>();

        internal int NumberCuePoints
        {
            get
            {
                return CuePoints.Count;
            }
        }
    }

    public class CuePoint
    {
        internal int ID { get; set; }
        /// <summary>
        /// The position field of the cue entry, copied as read without interpretation.
        /// </summary>
        internal int Position { get; set; }
        internal int DataChunkID { get; set; }

        /// <summary>
        /// Position of the datachunk containing the data point
        /// </summary>
        internal int ChunkStart { get; set; }

        /// <summary>
        /// Start of the block containing the data point
        /// </summary>
        internal int BlockStart { get; set; }

        /// <summary>
        /// Offset into the block for the sample
        /// </summary>
        internal int SampleOffset { get; set; }
    }
}
