using System.Globalization;

namespace GaltaRa.Common.FlightSimulator.SimObjects.OCI
{
    /// <summary>
    /// A version kept in oci.xml (of the aircraft.cfg or the AI sound set), stored as text
    /// </summary>
    public class OCIVersionInformation
    {
        public string s_Version { get; set; } = "0.0";

        public double Version
        {
            get { return double.Parse(s_Version, CultureInfo.InvariantCulture); }
            set { s_Version = value.ToString(CultureInfo.InvariantCulture); }
        }
    }
}
