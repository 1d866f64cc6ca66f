/*
 * Marks an aircraft variation as part of an installed flightplan and makes public the removal of
 * its registrations, which the base class keeps protected.
 */
namespace GaltaRa.Common.FlightSimulator.Flightplans
{
    /// <summary>
    /// An aircraft of an installed flightplan
    /// </summary>
    public class Variation_Installed : Variation
    {
        public override Variation_Type Type
        {
            get { return Variation_Type.Installed; }
        }

        /// <summary>
        /// A registration not in the list is ignored; Schedule.Aircraft reflects the removal
        /// because it rebuilds its list on each read.
        /// </summary>
        public void RemoveRegistation(Registration registration)
        {
            removeRegistration(registration);
        }
    }
}
