/*
 * Declares an exception type whose only constructor is parameterless.
 */
using System;

namespace GaltaRa.Textures.Files
{
    public class UnknownFileFormatException : Exception
    {

        public UnknownFileFormatException()
        {

        }

    }
}
