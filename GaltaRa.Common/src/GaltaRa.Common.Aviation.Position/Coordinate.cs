namespace GaltaRa.Common.Aviation.Position
{
    /// <summary>
    /// A position on earth in decimal degrees (north and east positive).
    /// </summary>
    public class Coordinate
    {
        private readonly double lat;
        private readonly double lon;

        public Coordinate(double lat, double lon)
        {
            this.lat = lat;
            this.lon = lon;
        }

        public double getLAT()
        {
            return lat;
        }

        public double getLON()
        {
            return lon;
        }
    }
}
