using System;
using System.Linq;

namespace GaltaRa.Utilities.FlightSimulator
{
    public static class FSTypeExtension
    {
        /// <summary>
        /// Reads a simulator name into its FSType. Case, '_', '-', '.' and blanks do not matter,
        /// so "P3D_v4", "P3DV4" and the stored ToString() name all give the same member.
        /// </summary>
        public static FSType Parse(string name)
        {
            string wanted = normalize(name);
            foreach (FSType type in Enum.GetValues(typeof(FSType)).Cast<FSType>())
            {
                if (normalize(type.ToString()) == wanted)
                {
                    return type;
                }
            }
            throw new ArgumentException("Unknown flight simulator: " + name, nameof(name));
        }

        static string normalize(string name)
        {
            return new string(name.Where(c => c != '_' && c != '-' && c != '.' && !char.IsWhiteSpace(c)).ToArray()).ToUpperInvariant();
        }
    }
}
