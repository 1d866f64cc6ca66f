using System.Collections.Generic;

namespace GaltaRa.Common.FlightSimulator.SimObjects.ESP
{
    /// <summary>
    /// An MDL model folder (FSX/Prepar3D)
    /// </summary>
    public class Model_ESP : Model
    {
        /// <summary>
        /// True when the model.cfg's model is an FS9 (MDL8) file
        /// </summary>
        public bool IsFS9MDL { get; set; }

        public Model_ESP(string folder, string file) : base(folder, new List<string>() { file })
        {
        }

        public Model_ESP(string folder, List<string> mdls, string modelID) : base(folder, mdls)
        {
        }
    }
}
