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
        /// overwrite an existing file throws, so the callers treat the archive as broken.
        /// </summary>
        public static void Unzip(string archive, string targetDirectory, bool overwrite)
        {
            ZipFile.ExtractToDirectory(archive, targetDirectory, overwrite);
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
