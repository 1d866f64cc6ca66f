using System;
using System.IO;
using System.Security.Cryptography;

namespace GaltaRa.AIManager.Classes.Util
{
    static class HashBuilders
    {
        /// <summary>
        /// SHA-256 of the file's content as lower-case hex, the form the flightplan database stores
        /// </summary>
        public static string HashFromFile(string file)
        {
            using (FileStream stream = File.OpenRead(file))
            {
                return Convert.ToHexString(SHA256.HashData(stream)).ToLower();
            }
        }
    }
}
