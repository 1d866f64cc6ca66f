/*
 * Exception type that carries only a message string.
 */
using System;

namespace GaltaRa.AIManager.Classes.Exceptions
{
    class FltsimNrException : Exception
    {
        public FltsimNrException(string message) : base(message) { }
    }
}
