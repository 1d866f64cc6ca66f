using System.IO;

namespace GaltaRa.Utilities.Systems
{
    public static class Folder
    {
        /// <summary>
        /// Creates the folder and any missing parents; an existing folder is left as it is.
        /// </summary>
        public static void Create(string path)
        {
            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Deletes the folder with everything in it; a missing folder is ignored.
        /// </summary>
        public static void Delete(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }

        /// <summary>
        /// Copies the content of source, subfolders included, into destination, which is created
        /// when missing. Existing files are replaced only when overwrite is set.
        /// </summary>
        public static void Copy(string source, string destination, bool overwrite)
        {
            Directory.CreateDirectory(destination);
            foreach (string file in Directory.GetFiles(source))
            {
                string target = Path.Combine(destination, Path.GetFileName(file));
                if (overwrite || !File.Exists(target))
                {
                    File.Copy(file, target, true);
                }
            }
            foreach (string dir in Directory.GetDirectories(source))
            {
                Copy(dir, Path.Combine(destination, Path.GetFileName(dir)), overwrite);
            }
        }

        /// <summary>
        /// The full path of a folder; a junction or symbolic link (such as a package linked into
        /// the Community folder) is followed to its final target.
        /// </summary>
        public static string GetRealPath(string path)
        {
            DirectoryInfo dir = new DirectoryInfo(path);
            FileSystemInfo target = dir.LinkTarget != null ? dir.ResolveLinkTarget(true) : null;
            return target != null ? target.FullName : dir.FullName;
        }
    }
}
