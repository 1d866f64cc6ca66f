/*
 * Declares an exception type that adds nothing beyond a parameterless constructor.
 */
using System;

namespace GaltaRa.Textures.Files
{
    public class NotADDSImageException : Exception
    {
        public NotADDSImageException()
        {

        }
    }
}
