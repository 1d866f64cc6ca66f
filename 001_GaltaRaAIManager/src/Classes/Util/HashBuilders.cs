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
            using (SHA256 sha = SHA256.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", "").ToLower();
            }
        }
    }
}
