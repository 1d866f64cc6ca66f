/*
 * Declares an exception type that has only a parameterless constructor and no extra data.
 */
using System;

namespace GaltaRa.Textures.Files
{
    public class InvalidFileHeaderException : Exception
    {
        public InvalidFileHeaderException()
        {

        }
    }
}
