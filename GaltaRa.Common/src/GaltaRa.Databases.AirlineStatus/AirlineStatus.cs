namespace GaltaRa.Databases.AirlineStatus
{
    /// <summary>
    /// What became of an airline: still flying, unknown, ceased operations, replaced by (renamed
    /// to) another name, or bought by another airline.
    /// </summary>
    public enum AirlineStatus
    {
        Unknown,
        NORMAL,
        Defunct,
        Replaced,
        Bought
    }
}
