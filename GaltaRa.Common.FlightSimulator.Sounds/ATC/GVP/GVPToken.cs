/*
 * A token's numeric ID and name, read from the token table and written back unchanged by save.
 */
namespace GaltaRa.Common.FlightSimulator.Sounds.ATC.GVP
{
    public class GVPToken
    {
        internal uint ID { get; set; }
        public string Identifier { get; set; }

        public override string ToString()
        {
            return Identifier;
        }
    }
}
