namespace GaltaRa.Common.Flightplans.Database.Enums
{
    /// <summary>
    /// What an entry of the flightplan database describes: a traffic file, or a change the user made
    /// </summary>
    public enum DBEntryType
    {
        FILE,
        MODIFICATION
    }
}
