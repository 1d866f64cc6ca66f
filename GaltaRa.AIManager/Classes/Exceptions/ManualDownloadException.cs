/*
 * Exception with no message, built by a parameterless constructor.
 */
namespace GaltaRa.AIManager.Classes.Exceptions
{
    class ManualDownloadException : System.Exception
    {
        public ManualDownloadException() { }
    }
}
