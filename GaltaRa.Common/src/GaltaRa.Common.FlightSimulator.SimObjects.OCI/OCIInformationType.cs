namespace GaltaRa.Common.FlightSimulator.SimObjects.OCI
{
    /// <summary>
    /// Which value of an OCI entry SimObject.UpdateOCIInformation sets
    /// </summary>
    public enum OCIInformationType
    {
        /// <summary>installed model version</summary>
        INSTALLED,
        /// <summary>model folder name (model.&lt;x&gt;)</summary>
        FOLDER,
        /// <summary>air file name without extension</summary>
        AIR,
        DEVELOPER,
        /// <summary>the model has local textures (oci.texture_&lt;x&gt;)</summary>
        HASTEXTURES,
        /// <summary>the liveries carry converted dynamic lights</summary>
        WITHDYNLIGHTS,
        ALPHA,
        LMFROMALPHA,
        SimObject_Foldername
    }
}
