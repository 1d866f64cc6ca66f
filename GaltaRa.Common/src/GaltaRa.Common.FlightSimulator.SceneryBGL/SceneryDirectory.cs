using System;
using System.IO;
using System.Linq;

namespace GaltaRa.Common.FlightSimulator.SceneryBGL
{
    public static class SceneryDirectory
    {
        /// <summary>
        /// The folder that holds the BGL files of a scenery area: an area folder keeps them in its
        /// "scenery" subfolder, otherwise the folder itself is returned.
        /// </summary>
        public static string GetPath(string path)
        {
            if (Directory.Exists(path))
            {
                string sub = Directory.GetDirectories(path).FirstOrDefault(n => Path.GetFileName(n).Equals("scenery", StringComparison.OrdinalIgnoreCase));
                if (sub != null)
                {
                    return sub;
                }
            }
            return path;
        }
    }
}
