namespace GaltaRa.Common.FlightSimulator.SimObjects
{
    /// <summary>
    /// A fault found by Fltsim.CheckForErrors. KeyName is the fltsim key that is wrong (e.g. "texture").
    /// </summary>
    public class FltsimError
    {
        public string KeyName { get; set; }

        public FltsimError(string keyName)
        {
            this.KeyName = keyName;
        }
    }
}
