using System;

namespace GaltaRa.AIManager.View.Util
{
    /// <summary>
    /// Ground resolution of the Web-Mercator map tiles (256 px) used by the map controls.
    /// </summary>
    static class BingMapsScaleValue
    {
        private const double EarthRadius = 6378137;

        /// <summary>
        /// Meters per pixel at a latitude (degrees) and zoom level, e.g. about 156543 m at the
        /// equator on level 0 and half of that on each further level.
        /// </summary>
        internal static double Local(double lat, double zoom)
        {
            return Math.Cos(lat * Math.PI / 180) * 2 * Math.PI * EarthRadius / (256 * Math.Pow(2, zoom));
        }
    }
}
