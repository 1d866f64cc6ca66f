/*
 * Loads the AI sound catalogue from an XML database file when AISoundsDatabase is constructed, and
 * reads and writes a small version file. Loading takes two passes. File elements under Files
 * become AISoundFile records first, and then each AISoundSet element is built and linked to its
 * record by filename, so that lookup needs the first pass to be complete. A missing database file
 * leaves both lists empty. AISoundVersionsFile keeps the version as text and parses it with the
 * invariant culture when read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.AIManager.Properties;
using System.Windows;
using System.Xml;

namespace GaltaRa.AIManager.Classes.OCI.Sounds
{
    public class AISoundsDatabase
    {
        public List<AISoundSet> AISoundSets { get; private set; } = new List<AISoundSet>();

        /// <summary>
        /// Lookup table for the second pass; each set's File element names one of these records.
        /// </summary>
        List<AISoundFile> aiSoundFiles = new List<AISoundFile>();

        public AISoundsDatabase()
        {
            open();
        }


        void open()
        {
            // Without the database file the constructor returns with no sets instead of throwing.
            if (!File.Exists(Resources.AIGAIM_OCI_ADDON_SOUNDAI_DATABASE))
                return;

            XmlDocument XMLDocument = new XmlDocument();
            // A null resolver keeps the parser from fetching external resources, such as DTDs,
            // that the document references.
            XMLDocument.XmlResolver = null;
            XMLDocument.Load(Resources.AIGAIM_OCI_ADDON_SOUNDAI_DATABASE);
            // Files elements are found at any depth, and only their direct children named File are
            // read.
            foreach (XmlNode node in XMLDocument.GetElementsByTagName("Files"))
            {
                foreach (XmlNode fileXml in node.ChildNodes)
                {
                    if (fileXml.Name == "File")
                    {
                        AISoundFile aiSoundFile = new AISoundFile();
                        // The filename attribute is required; without it the indexer returns null
                        // and Value throws, which aborts the whole load.
                        aiSoundFile.Filename = fileXml.Attributes["filename"].Value;
                        // Unknown child elements are ignored, and a repeated element overwrites
                        // the earlier value.
                        foreach (XmlNode dataNote in fileXml.ChildNodes)
                        {
                            switch (dataNote.Name)
                            {
                                case "Author":
                                    aiSoundFile.Author = dataNote.InnerText;
                                    break;
                                case "HOST":
                                    aiSoundFile.Host = dataNote.InnerText;
                                    break;
                                case "URL":
                                    aiSoundFile.URL = dataNote.InnerText;
                                    break;
                            }
                        }
                        aiSoundFiles.Add(aiSoundFile);
                    }
                }
            }
            foreach (XmlNode node in XMLDocument.GetElementsByTagName("AISoundSet"))
            {
                AISoundSet aiSoundSet = new AISoundSet();
                aiSoundSet.SingleFiles = new List<string>();
                // Both attributes are required, as filename is above.
                aiSoundSet.DirectoryName = node.Attributes["AISoundFolderName"].Value;
                aiSoundSet.FSEngine = node.Attributes["FSEngine"].Value;
                foreach (XmlNode dataNote in node.ChildNodes)
                {
                    switch (dataNote.Name)
                    {
                        case "Version":
                            // The invariant culture makes "1.5" parse the same way under any
                            // system locale.
                            aiSoundSet.Version = double.Parse(dataNote.InnerText, System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "File":
                            // Single throws when no file record, or more than one, has this
                            // filename, which stops loading the remaining sets.
                            aiSoundSet.File = aiSoundFiles.Where(n => n.Filename == dataNote.InnerText).Single();
                            break;
                        case "ModelIDs":
                            // Comma-separated identifiers of the models that use this set.
                            aiSoundSet.ModelIDs = dataNote.InnerText;
                            break;
                        case "Soundai.cfg":
                            aiSoundSet.SoundAIcfgPath = dataNote.InnerText;
                            break;
                        case "SoundFiles":
                            // A later Directory replaces an earlier one, and each File is appended
                            // to the list created above.
                            foreach (XmlNode sound in dataNote.ChildNodes)
                            {
                                switch (sound.Name)
                                {
                                    case "Directory":
                                        aiSoundSet.SourceDirectory = sound.InnerText;
                                        break;
                                    case "File":
                                        aiSoundSet.SingleFiles.Add(sound.InnerText);
                                        break;
                                }
                            }
                            break;
                    }
                }
                AISoundSets.Add(aiSoundSet);
            }
        }
    }

    public class AISoundFile
    {
        public string Filename { get; internal set; }
        public string Author { get; internal set; }
        public string Host { get; internal set; }
        public string URL { get; internal set; }
    }

    public class AISoundSet
    {
        public string DirectoryName { get; internal set; }
        public AISoundFile File { get; internal set; }
        public string FSEngine { get; internal set; }
        public double Version { get; internal set; }
        public string SoundAIcfgPath { get; internal set; }
        public string SourceDirectory { get; internal set; }
        public List<string> SingleFiles { get; internal set; }
        public string ModelIDs { get; internal set; }
    }

    public class AISoundVersionsFile
    {
        public double Version
        {
            get
            {
                // Parsed on every read, so a setter value that is not a number throws here, not
                // when it is set.
                return double.Parse(s_Version, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        /// <summary>
        /// Write-only from outside; "0.0" remains when read() finds no version element.
        /// </summary>
        public string s_Version { private get; set; } = "0.0";

        public void read(string file)
        {
            XmlDocument XMLDocument = new XmlDocument();
            XMLDocument.XmlResolver = null;
            XMLDocument.Load(file);
            // Only top-level nodes are checked, so the version must be the root element, whose
            // name is matched without regard to case.
            foreach (XmlNode node in XMLDocument.ChildNodes)
            {
                if (node.Name.ToLower() == "version")
                {
                    s_Version = node.InnerText.Trim();
                }
            }
        }

        /// <summary>
        /// Writes the version as the single root element, the shape read() expects, and replaces
        /// any existing file.
        /// </summary>
        public void save(string file)
        {
            XmlWriter writer = XmlWriter.Create(file);
            writer.WriteStartElement("Version");
            writer.WriteString(s_Version);
            writer.WriteEndElement();
            writer.Close();
        }
    }

}
