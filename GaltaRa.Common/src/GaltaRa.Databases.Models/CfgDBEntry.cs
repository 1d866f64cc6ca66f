namespace GaltaRa.Databases.Models
{
    /// <summary>
    /// A change a model needs in its aircraft.cfg.
    /// </summary>
    public class CfgDBEntry
    {
        public string Section { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
        public CfGDBEntryType Action { get; set; }
    }
}
