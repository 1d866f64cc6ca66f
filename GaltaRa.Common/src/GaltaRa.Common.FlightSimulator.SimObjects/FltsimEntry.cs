using GaltaRa.Common.FlightSimulator.SimObjects.Enum;

namespace GaltaRa.Common.FlightSimulator.SimObjects
{
    /// <summary>
    /// One key and its value of a [fltsim.x] section, e.g. a search filter "title=A32*" or a
    /// value a flightplan configuration wants in the fltsim.
    /// </summary>
    public class FltsimEntry
    {
        public FltsimKey Key { get; set; }
        public object Value { get; set; }

        public FltsimEntry(FltsimKey key, object value)
        {
            this.Key = key;
            this.Value = value;
        }
    }
}
