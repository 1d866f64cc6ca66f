namespace GaltaRa.Databases.Models
{
    /// <summary>
    /// What a CfgDBEntry does to the aircraft.cfg: set a key, delete a key, or delete a section.
    /// </summary>
    public enum CfGDBEntryType
    {
        Set,
        DeleteKey,
        DeleteSection
    }
}
