using System.IO;
using System.IO.Compression;

namespace GaltaRa.Utilities.Systems
{
    /// <summary>
    /// ZIP archives: unpack into a folder and pack a folder.
    /// </summary>
    public static class Zip
    {
        /// <summary>
        /// Unpacks the archive into the target directory, which is created when missing. Without
        /// overwrite the files already there are kept (two models of one pack share a folder); a
        /// broken archive, or an entry whose path leads outside the target, throws, so the
        /// callers download it again.
        /// </summary>
        public static void Unzip(string archive, string targetDirectory, bool overwrite)
        {
            if (overwrite)
            {
                ZipFile.ExtractToDirectory(archive, targetDirectory, true);
                return;
            }
            using (ZipArchive zip = ZipFile.OpenRead(archive))
            {
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    string file = Path.GetFullPath(Path.Combine(targetDirectory, entry.FullName));
                    if (!file.StartsWith(Path.GetFullPath(targetDirectory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar))
                        throw new IOException("Entry outside the target directory: " + entry.FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    if (entry.Name != "" && !File.Exists(file))
                        entry.ExtractToFile(file);
                }
            }
        }

        public static void UnZipWithOverwrite(string archive, string targetDirectory)
        {
            Unzip(archive, targetDirectory, true);
        }

        /// <summary>
        /// Packs the content of the directory (not the directory itself) into a new archive.
        /// </summary>
        public static void Create(string directory, string archive)
        {
            ZipFile.CreateFromDirectory(directory, archive);
        }
    }
}
