using System.Collections.Generic;

namespace GaltaRa.Common.FlightSimulator.SimObjects
{
    /// <summary>
    /// A model folder of a SimObject (relative to it, e.g. "model" or "model.B738") and its model files
    /// </summary>
    public abstract class Model
    {
        public string Folder { get; protected set; }
        public List<string> Files { get; protected set; }

        protected Model(string folder, List<string> files)
        {
            this.Folder = folder;
            this.Files = files;
        }
    }
}
