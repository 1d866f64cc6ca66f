/*
 * Holds the sizes, counts and absolute byte offsets from a GVP file's 100-byte header, except the
 * first three fields, which readHeader keeps only in locals. The properties follow the on-disk
 * order: sizeFileTitle1 is at byte 12, each later one is 4 bytes further on, and offsetVoice is at
 * 96. relativeoffsetCategories is the only value that is relative, and it is measured from
 * offsetIdentifiers.
 */
namespace GaltaRa.Common.FlightSimulator.Sounds.ATC.GVP
{
    public struct GVPHeader
    {
        internal uint sizeFileTitle1 { get; set; }
        internal uint offsetFileTitle1 { get; set; }
        internal uint sizeFileTitle2 { get; set; }
        internal uint offsetFileTitle2 { get; set; }
        internal uint totalTokens { get; set; }
        internal uint sizeTokens { get; set; }
        internal uint offsetTokens { get; set; }
        internal uint totalIdentifiers { get; set; }
        internal uint relativeoffsetCategories { get; set; }
        internal uint offsetIdentifiers { get; set; }
        internal uint totalVoices { get; set; }
        internal uint totalindexentries { get; set; }
        internal uint sizeSounds { get; set; }
        internal uint offsetSounds { get; set; }
        internal uint totalPhrases { get; set; }
        internal uint sizePhrases { get; set; }
        internal uint offsetPhrases { get; set; }
        internal uint totalWAVs { get; set; }
        internal uint sizeWAVs { get; set; }
        internal uint offsetWAVs { get; set; }
        internal uint sizeVoice { get; set; }
        internal uint offsetVoice { get; set; }
    }
}
