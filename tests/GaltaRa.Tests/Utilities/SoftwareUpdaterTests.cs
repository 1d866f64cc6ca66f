/*
 * Tests SoftwareUpdater's version comparison and its online crawl. The crawl test serves a temp
 * folder over a local HttpListener and points SoftwareUpdater.ServerURL at it. It checks that the
 * version file's two lines become the version numbers and an absolute download URL, and that
 * Web.DownloadFile fetches the file at that URL unchanged.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using GaltaRa.Common.Software;
using GaltaRa.Utilities.Systems;
using Xunit;

namespace GaltaRa.Tests.Utilities
{
    public class SoftwareUpdaterTests
    {
        [Theory]
        [InlineData("1.4.2.7", "1.4.2.8", true)]
        [InlineData("1.4.2.7", "1.4.2.7", false)]
        [InlineData("1.9.0.0", "2.0.0.0", true)]
        [InlineData("2.0.0.0", "1.9.9.9", false)]
        public void UpdateRequired_OnlyWhenTheOnlineVersionIsNewer(string local, string online, bool expected)
        {
            Assert.Equal(expected, SoftwareUpdater.UpdateRequired(version(local), version(online)));
        }

        [Fact]
        public void CrawlOnlineVersion_ReadsTheVersionFile_AndItsArchiveDownloads()
        {
            string root = Directory.CreateTempSubdirectory().FullName;
            Directory.CreateDirectory(Path.Combine(root, "files"));
            File.WriteAllText(Path.Combine(root, "AIM.txt"), "1.5.3.12\r\nfiles/AIM.zip\r\n");
            File.WriteAllBytes(Path.Combine(root, "files", "AIM.zip"), new byte[] { 80, 75, 5, 6 });

            // Binding port 0 lets the system choose a free port, and the probe is stopped so the
            // server can bind that same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string baseAddress = "http://127.0.0.1:" + port + "/";
            HttpListener server = OnlineServer.Program.Start(root, port);
            try
            {
                SoftwareUpdater.ServerURL = baseAddress;
                LANVORASoftwareVersion online = SoftwareUpdater.CrawlOnlineVersion(Software.AIM);

                // The relative path on the version file's second line is expected to be joined to
                // the base address.
                Assert.Equal(new[] { 1, 5, 3, 12 }, new[] { online.Major, online.Minor, online.Build, online.Revision });
                Assert.Equal(baseAddress + "files/AIM.zip", online.URL);

                string saved = Path.Combine(root, "download.zip");
                Web.DownloadFile(online.URL, saved, "", false);
                Assert.Equal(new byte[] { 80, 75, 5, 6 }, File.ReadAllBytes(saved));
            }
            finally
            {
                server.Close();
            }
        }

        /// <summary>
        /// The text must hold at least four dot-separated integers: fewer parts throw
        /// IndexOutOfRangeException and non-numbers throw FormatException.
        /// </summary>
        static LANVORASoftwareVersion version(string text)
        {
            string[] p = text.Split('.');
            return new LANVORASoftwareVersion() { Major = int.Parse(p[0]), Minor = int.Parse(p[1]), Build = int.Parse(p[2]), Revision = int.Parse(p[3]) };
        }
    }
}
