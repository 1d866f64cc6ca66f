using System;
using System.IO;
using System.Net.Http;

namespace GaltaRa.Common.Software
{
    public static class SoftwareUpdater
    {
        /// <summary>
        /// Start of the file name the AI Manager update archive is saved under; the caller adds
        /// "Major.Minor.Build.Revision.zip".
        /// </summary>
        public const string FilenameAIM = "AIManager_";

        /// <summary>
        /// Base address of the update server. The program sets it from its settings.
        /// </summary>
        public static string ServerURL { get; set; }

        /// <summary>
        /// Reads the online version of the software from the text file "&lt;Software&gt;.txt"
        /// below ServerURL. Its first line is the version "Major.Minor.Build.Revision", its second
        /// line the URL of the archive (relative to ServerURL or absolute).
        /// </summary>
        public static LANVORASoftwareVersion CrawlOnlineVersion(Software software)
        {
            Uri baseAddress = new Uri(ServerURL);
            string text;
            using (HttpClient client = new HttpClient())
            {
                text = client.GetStringAsync(new Uri(baseAddress, software.ToString() + ".txt")).GetAwaiter().GetResult();
            }

            string[] lines = text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            string[] parts = lines[0].Trim().Split('.');
            if (parts.Length != 4 || lines.Length < 2)
            {
                throw new InvalidDataException("Invalid version file for " + software.ToString());
            }

            return new LANVORASoftwareVersion()
            {
                Major = int.Parse(parts[0]),
                Minor = int.Parse(parts[1]),
                Build = int.Parse(parts[2]),
                Revision = int.Parse(parts[3]),
                URL = new Uri(baseAddress, lines[1].Trim()).ToString()
            };
        }

        /// <summary>
        /// True when the online version is newer than the local one, compared part by part from
        /// Major to Revision. An equal or older online version needs no update.
        /// </summary>
        public static bool UpdateRequired(LANVORASoftwareVersion local, LANVORASoftwareVersion online)
        {
            int[] l = { local.Major, local.Minor, local.Build, local.Revision };
            int[] o = { online.Major, online.Minor, online.Build, online.Revision };
            for (int i = 0; i < l.Length; i++)
            {
                if (o[i] != l[i])
                {
                    return o[i] > l[i];
                }
            }
            return false;
        }
    }
}
