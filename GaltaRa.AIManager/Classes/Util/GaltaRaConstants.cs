using System;
using System.IO;

namespace GaltaRa.AIManager.Classes.Util
{
    /// <summary>
    /// Folders shared by the GaltaRa programs, under the common application data folder
    /// </summary>
    static class GaltaRaConstants
    {
        /// <summary>
        /// Local copies of the airline logos of installed flightplans
        /// </summary>
        public static readonly string GALTARA_FOLDER_LOGOS = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaRa", "Logos");
    }
}
