/*
 * Holds the RIFF/WAVE and fmt header values that RIFFFile.Read fills and Save writes back. The
 * three tags are fixed and are compared or written as 32-bit integers. SamplesPerBlock and
 * ADPCMCoefs are filled only for non-PCM formats.
 */
namespace GaltaRa.Common.FlightSimulator.Sounds.ATC.WAV
{
    public class RIFFHeader
    {
        internal int ChunkID { get; } = 1179011410; // "RIFF"
        internal int ChunkSize { get; set; }
        internal int Format { get; } = 1163280727; // "WAVE"
        internal int Subchunk1ID { get; } = 544501094; // "fmt "
        internal int Subchunk1Size { get; set; }
        internal short AudioFormat { get; set; }
        internal short NumChannels { get; set; }
        internal int SampleRate { get; set; }
        internal int ByteRate { get; set; }
        internal short BlockAlign { get; set; }
        internal short BitsPerSample { get; set; }
        internal short SamplesPerBlock { get; set; }

        internal ADPCMCoef[] ADPCMCoefs { get; set; }
    }

    /// <summary>
    /// One predictor pair: the decoder weights the newer previous sample by Coef1 and the older by
    /// Coef2, then divides by 256.
    /// </summary>
    public class ADPCMCoef
    {
        internal short Coef1 { get; set; }
        internal short Coef2 { get; set; }
    }
}
