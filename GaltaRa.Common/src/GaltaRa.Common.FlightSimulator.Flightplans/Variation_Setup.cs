namespace GaltaRa.Common.FlightSimulator.Flightplans
{
    /// <summary>
    /// An aircraft of a flightplan being installed
    /// </summary>
    public class Variation_Setup : Variation
    {
        public override Variation_Type Type
        {
            get { return Variation_Type.Setup; }
        }
    }
}
