/*
 * Checks Zip against real archives in temp folders. An archive made by Zip.Create from a folder
 * unpacks with the same relative paths, UnZipWithOverwrite replaces files already there, and Unzip
 * with false leaves them as they are. A damaged archive throws.
 */
using System.IO;
using GaltaRa.Utilities.Systems;
using Xunit;

namespace GaltaRa.Tests.Utilities
{
    public class ZipTests
    {
        [Fact]
        public void UnZipWithOverwrite_ReplacesFilesAlreadyThere()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            string source = Path.Combine(dir, "source");
            Directory.CreateDirectory(source);
            File.WriteAllText(Path.Combine(source, "db.xml"), "new");
            string archive = Path.Combine(dir, "db.zip");
            // Entries are expected relative to the source folder, since db.xml is read back
            // directly under target.
            Zip.Create(source, archive);
            string target = Path.Combine(dir, "target");
            Directory.CreateDirectory(target);
            File.WriteAllText(Path.Combine(target, "db.xml"), "old");

            Zip.UnZipWithOverwrite(archive, target);

            Assert.Equal("new", File.ReadAllText(Path.Combine(target, "db.xml")));
        }

        [Fact]
        public void Unzip_TwoModelsOfOneArchive_UnpackIntoOneFolder()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            string source = Path.Combine(dir, "source");
            Directory.CreateDirectory(Path.Combine(source, "A320"));
            Directory.CreateDirectory(Path.Combine(source, "B738"));
            File.WriteAllText(Path.Combine(source, "A320", "a320.mdl"), "a");
            File.WriteAllText(Path.Combine(source, "B738", "b738.mdl"), "b");
            string archive = Path.Combine(dir, "pack.zip");
            Zip.Create(source, archive);
            string target = Path.Combine(dir, "pack");

            // As OCI_DownloadModel does for each model of the pack
            Zip.Unzip(archive, target, false);
            File.WriteAllText(Path.Combine(target, "A320", "a320.mdl"), "installed");
            // The second unpack into a filled folder must not throw and must keep the file that
            // was changed in between.
            Zip.Unzip(archive, target, false);

            Assert.Equal("installed", File.ReadAllText(Path.Combine(target, "A320", "a320.mdl")));
            Assert.Equal("b", File.ReadAllText(Path.Combine(target, "B738", "b738.mdl")));
            // Overwriting the archive with text makes it unreadable, and the error must reach the
            // caller as InvalidDataException.
            File.WriteAllText(archive, "broken");
            Assert.Throws<InvalidDataException>(() => Zip.Unzip(archive, target, false));
        }
    }
}
