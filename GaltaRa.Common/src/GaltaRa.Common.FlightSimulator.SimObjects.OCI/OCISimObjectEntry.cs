namespace GaltaRa.Common.FlightSimulator.SimObjects.OCI
{
    /// <summary>
    /// One model installed by OCI into a SimObject folder, as recorded in its oci.xml
    /// </summary>
    public class OCISimObjectEntry
    {
        /// <summary>
        /// Model identifyer of the model database
        /// </summary>
        public string ID { get; set; }
        public string Version { get; set; } = "0.0";
        public string Modelfolder { get; set; } = "";
        public string AirFile { get; set; } = "";
        public string DeveloperName { get; set; } = "";
        public string SimObject_Foldername { get; set; } = "";
        public bool LocalTextures { get; set; }
        public bool DynamicLight { get; set; }
        public bool AlphaConversion { get; set; }
        public bool LMFromAlpha { get; set; }

        public OCISimObjectEntry(string id)
        {
            this.ID = id;
        }
    }
}
