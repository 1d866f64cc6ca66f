using System.Collections.Generic;

namespace GaltaRa.Common.FlightSimulator.Config
{
    /// <summary>
    /// The scenery and sim-object folders of one simulator installation. A derived class fills the
    /// two lists in Read, which its constructor calls.
    /// </summary>
    public class SimConfig
    {
        protected List<string> sceneryDirectories = new List<string>();
        protected List<string> simobjectDirectories = new List<string>();

        public IReadOnlyList<string> SceneryDirectories { get { return sceneryDirectories.AsReadOnly(); } }
        public IReadOnlyList<string> SimObjectDirectories { get { return simobjectDirectories.AsReadOnly(); } }

        protected virtual void Read()
        {
        }
    }
}
