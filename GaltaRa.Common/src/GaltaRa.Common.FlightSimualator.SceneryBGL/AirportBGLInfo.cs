using System.Runtime.Serialization;

namespace GaltaRa.Common.FlightSimualator.SceneryBGL
{
    /// <summary>
    /// One airport record found in a scenery BGL file; cached with DataContractSerializer.
    /// </summary>
    [DataContract]
    public class AirportBGLInfo
    {
        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Path { get; set; }

        [DataMember]
        public bool IsAddon { get; set; }
    }
}
