using System;
using System.Runtime.Serialization;
using GaltaRa.Utilities.FlightSimulator;

namespace GaltaRa.Common.FlightSimualator.SceneryBGL
{
    /// <summary>
    /// A scanned scenery BGL file and its write time; cached with DataContractSerializer.
    /// </summary>
    [DataContract]
    public class SceneryBGLInfo
    {
        [DataMember]
        public FSType FSType { get; set; }

        [DataMember]
        public string Path { get; set; }

        [DataMember]
        public DateTime LastChanged { get; set; }
    }
}
