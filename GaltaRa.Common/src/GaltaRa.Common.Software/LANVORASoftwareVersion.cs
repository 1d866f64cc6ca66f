namespace GaltaRa.Common.Software
{
    /// <summary>
    /// A program version Major.Minor.Build.Revision and, for an online version, the URL of its
    /// archive.
    /// </summary>
    public class LANVORASoftwareVersion
    {
        public int Major { get; set; }
        public int Minor { get; set; }
        public int Build { get; set; }
        public int Revision { get; set; }
        public string URL { get; set; }
    }
}
