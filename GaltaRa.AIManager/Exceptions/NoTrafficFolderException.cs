/*
 * An exception type that carries only a message and no extra data.
 */
using System;

namespace GaltaRa.AIManager.Exceptions
{
    class NoTrafficFolderException : Exception
    {
        public NoTrafficFolderException(string message) : base(message)
        {
        
        }
    }
}
