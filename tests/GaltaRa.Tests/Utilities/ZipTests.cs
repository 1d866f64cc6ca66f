using System.IO;
using GaltaRa.Utilities.Systems;
using Xunit;

namespace GaltaRa.Tests.Utilities
{
    public class ZipTests
    {
        [Fact]
        public void UnZipWithOverwrite_ReplacesFilesThatUnzipWithoutOverwriteRefuses()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            string source = Path.Combine(dir, "source");
            Directory.CreateDirectory(source);
            File.WriteAllText(Path.Combine(source, "db.xml"), "new");
            string archive = Path.Combine(dir, "db.zip");
            Zip.Create(source, archive);
            string target = Path.Combine(dir, "target");
            Directory.CreateDirectory(target);
            File.WriteAllText(Path.Combine(target, "db.xml"), "old");

            Assert.Throws<IOException>(() => Zip.Unzip(archive, target, false));
            Zip.UnZipWithOverwrite(archive, target);

            Assert.Equal("new", File.ReadAllText(Path.Combine(target, "db.xml")));
        }
    }
}
