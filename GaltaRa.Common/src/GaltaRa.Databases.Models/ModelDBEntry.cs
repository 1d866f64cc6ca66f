/*
 * Holds one model record as settable properties with no logic of its own. Every string starts as
 * "" and every list as an empty list, so a new or partly filled entry has no null members. Lists
 * that belong together are separate properties, and nothing here keeps their lengths in step.
 */
using System.Collections.Generic;
using GaltaRa.Utilities.FlightSimulator;

namespace GaltaRa.Databases.Models
{
    /// <summary>
    /// An AI aircraft model: where it comes from (Archives, URLS), how it is installed (folders and
    /// files) and what its textures and conversions need. Short_Identifyer is shared by the
    /// versions of one model for different simulators.
    /// </summary>
    public class ModelDBEntry
    {
        public string Identifyer { get; set; } = "";
        public string Short_Identifyer { get; set; } = "";
        /// <summary>
        /// A list, so one entry can carry any number of earlier identifiers besides Identifyer.
        /// </summary>
        public List<string> Old_Identifyer { get; set; } = new List<string>();
        public string Version { get; set; } = "";
        public string DeveloperName { get; set; } = "";
        public bool Freeware { get; set; }
        public bool IsHeavy { get; set; }
        /// <summary>
        /// A list, so one entry can be marked for several simulators at once; an empty list names
        /// none.
        /// </summary>
        public List<FSType> FSType { get; set; } = new List<FSType>();

        public string SimObject_Foldername { get; set; } = "";
        public string Folder { get; set; } = "";
        public string File { get; set; } = "";
        public string MDLFile { get; set; } = "";
        public string Airfile { get; set; } = "";
        public string CFGFile { get; set; } = "";
        public string ConversionFile { get; set; } = "";
        public string SoundAI { get; set; } = "";

        public List<string> Archives { get; set; } = new List<string>();
        public List<string> URLS { get; set; } = new List<string>();
        /// <summary>
        /// Kept apart from Archives and URLS. This class never checks that the three lists have the
        /// same length, so code that pairs them by position must do so.
        /// </summary>
        public List<bool> ArchiveHasSubfolders { get; set; } = new List<bool>();

        public List<string> Texture_Local_Directories { get; set; } = new List<string>();
        public List<string> Texture_Global_Directories { get; set; } = new List<string>();
        public List<string> Effects_Directories { get; set; } = new List<string>();
        public List<string> Scripts_Directories { get; set; } = new List<string>();
        public List<string> DynamicLightConversionLightmaps { get; set; } = new List<string>();
        public List<string> AlphaConversionFiles { get; set; } = new List<string>();
        /// <summary>
        /// Integers kept beside AlphaConversionFiles. As with the archive lists, any pairing by
        /// position is left to the code that fills and reads them.
        /// </summary>
        public List<int> AlphaConversionFilesBaseAlphaValue { get; set; } = new List<int>();
        public List<string> LightmapBasedOnAlphaFiles { get; set; } = new List<string>();
        public List<string> ValidTextureNames { get; set; } = new List<string>();
        public List<string> OldTextureNames { get; set; } = new List<string>();
        public List<string> MandatoryTextureNames { get; set; } = new List<string>();
        public List<CfgDBEntry> CFGEntries { get; set; } = new List<CfgDBEntry>();
    }
}
