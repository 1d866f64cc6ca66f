/*
 * Loads, repairs and writes the OCI record of one SimObject folder. The constructor picks the INI
 * or the XML reader by file extension and fills the same model entries from either. RepairXML
 * removes blank and duplicate IDs, then calls UpdateOldIDs, which moves IDs the model database no
 * longer knows to a successor model. Both methods write through Save, which always produces
 * oci.xml in Directory. The parameterless constructor leaves Directory unset, so it must be
 * assigned before Save is called.
 */
using GaltaRa.Databases.Combined;
using GaltaRa.Databases.Models;
using GaltaRa.Utilities.FlightSimulator;
using GaltaRa.Utilities.Systems;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace GaltaRa.Common.FlightSimulator.SimObjects.OCI
{
    /// <summary>
    /// The OCI information of a SimObject folder (oci.xml): the version of its aircraft.cfg and AI
    /// sound set and one entry per model installed into it. An older oci.cfg (INI form, one section
    /// per model) is read as well; Save always writes oci.xml.
    /// </summary>
    public class OCISimObjectInformation
    {
        private const string FILENAME = "oci.xml";

        public string Directory { get; set; }
        public OCIVersionInformation ACCFG { get; private set; } = new OCIVersionInformation();
        public OCIVersionInformation SOUNDAI { get; private set; } = new OCIVersionInformation();
        public List<OCISimObjectEntry> Entries { get; private set; } = new List<OCISimObjectEntry>();

        public OCISimObjectInformation()
        {
        }

        public OCISimObjectInformation(string path)
        {
            // Directory is the folder holding the file that was read. Save writes oci.xml there,
            // so reading an oci.cfg and then saving leaves a new oci.xml beside it.
            this.Directory = new FileInfo(path).DirectoryName;
            // The extension check ignores case. Any path not ending in .cfg goes to the XML
            // reader.
            if (path.ToLower().EndsWith(".cfg"))
            {
                readCFG(path);
            }
            else
            {
                readXML(path);
            }
        }

        private void readXML(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            // Only element children of the root are read. Element names other than the three below
            // are ignored, and a missing attribute falls back to its default.
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                switch (node.Name)
                {
                    case "ACCFG":
                        ACCFG.s_Version = attribute(node, "Version", "0.0");
                        break;
                    case "SOUNDAI":
                        SOUNDAI.s_Version = attribute(node, "Version", "0.0");
                        break;
                    case "Model":
                        OCISimObjectEntry entry = new OCISimObjectEntry(attribute(node, "ID", ""));
                        entry.Version = attribute(node, "Version", "0.0");
                        entry.Modelfolder = attribute(node, "Modelfolder", "");
                        entry.AirFile = attribute(node, "AirFile", "");
                        entry.DeveloperName = attribute(node, "DeveloperName", "");
                        entry.SimObject_Foldername = attribute(node, "SimObject_Foldername", "");
                        // A flag is true only when its text is "true" in any casing. Any other
                        // value, or a missing attribute, means false.
                        entry.LocalTextures = attribute(node, "LocalTextures", "false").ToLower() == "true";
                        entry.DynamicLight = attribute(node, "DynamicLight", "false").ToLower() == "true";
                        entry.AlphaConversion = attribute(node, "AlphaConversion", "false").ToLower() == "true";
                        entry.LMFromAlpha = attribute(node, "LMFromAlpha", "false").ToLower() == "true";
                        Entries.Add(entry);
                        break;
                }
            }
        }

        private static string attribute(XmlNode node, string name, string defaultValue)
        {
            // The attribute lookup returns null when the attribute is absent, and that null
            // selects the default.
            XmlAttribute att = node.Attributes[name];
            return att == null ? defaultValue : att.Value;
        }

        private void readCFG(string path)
        {
            INI ini = new INI(path);
            ini.Open();
            // Every section other than ACCFG and SOUNDAI becomes a model entry whose ID is the
            // section name. Section names are matched ignoring case.
            foreach (string section in ini.SectionNames.ToList())
            {
                if (section.Equals("ACCFG", StringComparison.OrdinalIgnoreCase))
                {
                    ACCFG.s_Version = (ini[section, "version"] ?? "0.0").ToString();
                }
                else if (section.Equals("SOUNDAI", StringComparison.OrdinalIgnoreCase))
                {
                    SOUNDAI.s_Version = (ini[section, "version"] ?? "0.0").ToString();
                }
                else
                {
                    OCISimObjectEntry entry = new OCISimObjectEntry(section);
                    // The INI form carries only version, modelfolder and airfile. The other entry
                    // fields are not set here.
                    entry.Version = (ini[section, "version"] ?? "0.0").ToString();
                    entry.Modelfolder = (ini[section, "modelfolder"] ?? "").ToString();
                    entry.AirFile = (ini[section, "airfile"] ?? "").ToString();
                    Entries.Add(entry);
                }
            }
        }

        /// <summary>
        /// Writes oci.xml into Directory
        /// </summary>
        public void Save()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("OCI");
            doc.AppendChild(root);

            XmlElement accfg = doc.CreateElement("ACCFG");
            accfg.SetAttribute("Version", ACCFG.s_Version);
            root.AppendChild(accfg);
            XmlElement soundai = doc.CreateElement("SOUNDAI");
            soundai.SetAttribute("Version", SOUNDAI.s_Version);
            root.AppendChild(soundai);

            foreach (OCISimObjectEntry entry in Entries)
            {
                XmlElement model = doc.CreateElement("Model");
                model.SetAttribute("ID", entry.ID);
                // Null strings are written as the same defaults readXML uses. Flags are written as
                // lowercase true/false, so a saved file reads back unchanged.
                model.SetAttribute("Version", entry.Version ?? "0.0");
                model.SetAttribute("Modelfolder", entry.Modelfolder ?? "");
                model.SetAttribute("AirFile", entry.AirFile ?? "");
                model.SetAttribute("DeveloperName", entry.DeveloperName ?? "");
                model.SetAttribute("SimObject_Foldername", entry.SimObject_Foldername ?? "");
                model.SetAttribute("LocalTextures", entry.LocalTextures ? "true" : "false");
                model.SetAttribute("DynamicLight", entry.DynamicLight ? "true" : "false");
                model.SetAttribute("AlphaConversion", entry.AlphaConversion ? "true" : "false");
                model.SetAttribute("LMFromAlpha", entry.LMFromAlpha ? "true" : "false");
                root.AppendChild(model);
            }
            // An existing oci.xml in Directory is replaced.
            doc.Save(Path.Combine(Directory, FILENAME));
        }

        /// <summary>
        /// Drops entries without ID and repeated entries of one ID (the first is kept), moves old
        /// model IDs to their successor (UpdateOldIDs) and saves when anything changed.
        /// </summary>
        public void RepairXML(CombinedDB combinedDB, FSType fsType, PaywareSettingsFile paywareSettingsFile)
        {
            int count = Entries.Count;
            List<OCISimObjectEntry> kept = new List<OCISimObjectEntry>();
            foreach (OCISimObjectEntry entry in Entries)
            {
                // IDs are compared exactly, so IDs that differ only in case are both kept. For
                // example, entries A, blank, A, B leave A and B.
                if (entry.ID != null && entry.ID.Trim() != "" && !kept.Any(n => n.ID == entry.ID))
                {
                    kept.Add(entry);
                }
            }
            Entries = kept;
            // UpdateOldIDs already saves the filtered list when it changes an ID. Save is
            // therefore called here only when it did not, and when filtering removed something (4
            // entries down to 2 in the example above).
            if (!UpdateOldIDs(combinedDB, fsType, paywareSettingsFile) && kept.Count != count)
            {
                Save();
            }
        }

        /// <summary>
        /// An entry whose ID the model database no longer knows gets the ID of the model that lists
        /// it as an old identifyer and supports the simulator. Freeware and payware the user has
        /// (PaywareArchive.Use) qualify; a used payware model wins over freeware. Saves when an ID
        /// changed and tells whether one did.
        /// </summary>
        public bool UpdateOldIDs(CombinedDB combinedDB, FSType fsType, PaywareSettingsFile paywareSettingsFile)
        {
            bool changed = false;
            foreach (OCISimObjectEntry entry in Entries)
            {
                ModelDBEntry current = null;
                // A failed lookup is treated like an unknown ID, so the entry is offered to a
                // successor instead of stopping the loop.
                try
                {
                    current = combinedDB.getModelByIdentifyer(entry.ID);
                }
                catch
                {
                }
                if (current != null)
                {
                    continue;
                }

                List<ModelDBEntry> successors = combinedDB.ModelDB.Models
                    .Where(n => n.Old_Identifyer != null && n.Old_Identifyer.Contains(entry.ID) && n.FSType != null && n.FSType.Contains(fsType))
                    .ToList();
                // Models are taken in database order. A payware model in an archive marked Use is
                // preferred over the first freeware one, and payware the user does not use is
                // never picked.
                ModelDBEntry successor = successors.FirstOrDefault(n => !n.Freeware && isUsed(paywareSettingsFile, n))
                    ?? successors.FirstOrDefault(n => n.Freeware);
                // The successor is skipped if its ID is already on an entry, so IDs stay unique.
                // Because entry.ID changes in place, entries later in the loop see IDs renamed
                // earlier.
                if (successor != null && successor.Identifyer != entry.ID && !Entries.Any(n => n.ID == successor.Identifyer))
                {
                    entry.ID = successor.Identifyer;
                    changed = true;
                }
            }
            if (changed)
            {
                Save();
            }
            return changed;
        }

        private static bool isUsed(PaywareSettingsFile paywareSettingsFile, ModelDBEntry model)
        {
            // Without a payware settings file, no payware model counts as used.
            return paywareSettingsFile != null && paywareSettingsFile.PaywareArchives.Any(n => n.Use && n.Entries.Contains(model));
        }
    }
}
