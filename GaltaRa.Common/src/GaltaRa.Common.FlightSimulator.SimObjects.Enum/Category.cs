namespace GaltaRa.Common.FlightSimulator.SimObjects.Enum
{
    /// <summary>
    /// Kind of a SimObject, taken from the category key of the [General] section of its aircraft.cfg.
    /// "GroundVehicle" is ground traffic, every other category counts as aircraft.
    /// </summary>
    public enum Category
    {
        Aircraft,
        GroundTraffic
    }
}
