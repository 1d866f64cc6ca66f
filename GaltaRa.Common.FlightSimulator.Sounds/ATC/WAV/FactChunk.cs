/*
 * Holds a fact chunk's raw body. Size is the length of Data, so Data must be set before Size is
 * read.
 */
namespace GaltaRa.Common.FlightSimulator.Sounds.ATC.WAV
{
    public class FactChunk
    {
        internal byte[] Data;

        internal string ID
        {
            get { return "fact"; }
        }
        internal int Size
        {
            get
            {
                return Data.Length;
            }
        }
    }
}
