namespace GaltaRa.Common.FlightSimulator.SimObjects
{
    /// <summary>
    /// A fault found by Fltsim.CheckForErrors. KeyName is the fltsim key that is wrong (e.g. "texture").
    /// </summary>
    public class FltsimError
    {
        public string KeyName { get; set; }
        public string Message { get; set; }

        public FltsimError(string keyName, string message)
        {
            this.KeyName = keyName;
            this.Message = message;
        }

        public override string ToString()
        {
            return KeyName + ": " + Message;
        }
    }
}
