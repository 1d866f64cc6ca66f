/*
 * Collects the model database's payware models into archives and keeps one Use flag per archive in
 * an XML file. The constructor builds the archive list from the database first and only then
 * applies the saved flags. Saved names that no longer match an archive are therefore dropped, and
 * Save writes back exactly the current list. The file name has no folder, so it resolves against
 * the process's working directory.
 */
using GaltaRa.Databases.Combined;
using GaltaRa.Databases.Models;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace GaltaRa.Common.FlightSimulator.SimObjects.OCI
{
    /// <summary>
    /// The user's payware choices: the payware models of the model database grouped by their
    /// archive, each archive with its Use flag. The flags are kept in PaywareSettings.xml in the
    /// working directory and read back when the file is created again.
    /// </summary>
    public class PaywareSettingsFile
    {
        private const string FILENAME = "PaywareSettings.xml";

        public List<PaywareArchive> PaywareArchives { get; private set; } = new List<PaywareArchive>();

        public PaywareSettingsFile(CombinedDB combinedDB)
        {
            foreach (ModelDBEntry model in combinedDB.ModelDB.Models.Where(n => !n.Freeware))
            {
                // A model is grouped under its first archive name. A model without archives forms
                // its own group, named after its identifier.
                string name = model.Archives != null && model.Archives.Count > 0 ? model.Archives[0] : model.Identifyer;
                PaywareArchive archive = PaywareArchives.FirstOrDefault(n => n.Name == name);
                if (archive == null)
                {
                    archive = new PaywareArchive(name);
                    PaywareArchives.Add(archive);
                }
                archive.Entries.Add(model);
            }

            // A missing settings file leaves every archive with the Use value it was created with.
            if (File.Exists(FILENAME))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(FILENAME);
                foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                {
                    if (node.NodeType == XmlNodeType.Element && node.Attributes["Name"] != null)
                    {
                        // Names are matched exactly; an archive absent from the file keeps its
                        // initial Use value.
                        PaywareArchive archive = PaywareArchives.FirstOrDefault(n => n.Name == node.Attributes["Name"].Value);
                        if (archive != null)
                        {
                            // A missing Use attribute reads as false. The value is lowercased
                            // before the comparison, so "True" or "TRUE" also count.
                            archive.Use = node.Attributes["Use"] != null && node.Attributes["Use"].Value.ToLower() == "true";
                        }
                    }
                }
            }
        }

        public void Save()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Payware");
            doc.AppendChild(root);
            foreach (PaywareArchive archive in PaywareArchives)
            {
                XmlElement element = doc.CreateElement("Archive");
                element.SetAttribute("Name", archive.Name);
                // Written as lowercase true or false, which the constructor's comparison reads
                // back.
                element.SetAttribute("Use", archive.Use ? "true" : "false");
                root.AppendChild(element);
            }
            doc.Save(FILENAME);
        }
    }
}
