namespace GaltaRa.Databases.Hosts
{
    /// <summary>
    /// A download host: its name and whether its files must be fetched by hand in the browser.
    /// </summary>
    public class HostDBEntry
    {
        public string Name { get; set; }
        public bool ManualDownload { get; set; }
    }
}
