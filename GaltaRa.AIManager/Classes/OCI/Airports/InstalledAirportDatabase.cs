/*
 * Keeps an XML list of installed airports at a given path in step with the disk. The constructor
 * creates an empty file when none exists, reads the entries, drops any whose listed files are
 * missing, then saves so the file matches the pruned list. Files are looked up beside the database
 * file: AIGTC files in an AIGTC folder, .bgl files in scenery and every other listed file in
 * texture. Callers change Entries and call Save to keep the changes.
 */
using GaltaRa.Utilities.FlightSimulator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace GaltaRa.AIManager.Classes.OCI.Airports
{
    class InstalledAirportDatabase
    {
        private string location = "";
        public List<InstalledAirportDatabaseEntry> Entries = new List<InstalledAirportDatabaseEntry>();

        public InstalledAirportDatabase(string location)
        {
            this.location = location;
            if (!System.IO.File.Exists(this.location))
            {
                // Writes an empty Airports root so that read has a file to load.
                this.Save();
            }
            this.read();
            this.validate();
            this.Save();
        }

        private void read()
        {
            XmlDocument xml = new XmlDocument();
            xml.Load(this.location);
            // An Airport element without id or version throws, since those lookups sit outside the
            // try block below.
            foreach (XmlNode xnode in xml.GetElementsByTagName("Airport"))
            {
                InstalledAirportDatabaseEntry entry = new InstalledAirportDatabaseEntry();
                entry.ID = xnode.Attributes["id"].Value;
                entry.Version = xnode.Attributes["version"].Value;
                foreach (XmlNode child in xnode.ChildNodes)
                {
                    // A failure inside one child, such as a missing file or fs attribute, is
                    // swallowed. Values already set on the entry are kept and the next child is
                    // read.
                    try
                    {
                        // Names are compared in lower case, so the AIGTC, Scenery and File
                        // elements written by Save match.
                        switch (child.Name.ToLower())
                        {
                            case "aigtc":
                                entry.AIGTC_File = child.Attributes["file"].Value;
                                break;
                            case "scenery":
                                // Save writes the enum name, for example P3Dv5, which matches here
                                // once lower-cased. Any other fs value leaves BGL_FSType at its
                                // default.
                                switch (child.Attributes["fs"].Value.ToLower())
                                {
                                    case "p3dv4":
                                        entry.BGL_FSType = FSType.P3Dv4;
                                        break;
                                    case "p3dv5":
                                        entry.BGL_FSType = FSType.P3Dv5;
                                        break;
                                    case "p3dv6":
                                        entry.BGL_FSType = FSType.P3Dv6;
                                        break;
                                }
                                foreach (XmlNode fileNode in child.ChildNodes)
                                {
                                    if (fileNode.Name.ToLower() == "file")
                                    {
                                        entry.BGL_Files.Add(fileNode.InnerText);
                                    }
                                }
                                break;
                        }
                    }
                    catch { }
                }
                // When ids repeat, the first Airport with that id is kept and later ones are
                // dropped.
                if (Entries.Where(n => n.ID == entry.ID).Count() == 0)
                {
                    this.Entries.Add(entry);
                }
            }
        }

        private void validate()
        {
            // Broken entries are gathered first because removing from Entries inside its own
            // foreach would throw.
            List<InstalledAirportDatabaseEntry> broken = new List<InstalledAirportDatabaseEntry>();
            foreach (var entry in Entries)
            {
                // An entry with a null or empty AIGTC file name is not checked for that file.
                if (entry.AIGTC_File != null && entry.AIGTC_File != "" 
                    && !System.IO.File.Exists(System.IO.Path.Combine(new System.IO.FileInfo(location).Directory.FullName,"AIGTC",entry.AIGTC_File)))
                {
                    broken.Add(entry);
                }
                if (entry.BGL_Files.Count > 0)
                {
                    foreach (var file in entry.BGL_Files)
                    {
                        // The extension check ignores case, so ABCD.BGL is looked for in scenery
                        // and any other name in texture.
                        if (file.ToLower().EndsWith(".bgl"))
                        {
                            if (!System.IO.File.Exists(System.IO.Path.Combine(new System.IO.FileInfo(location).Directory.FullName, "scenery", file)))
                            {
                                broken.Add(entry);
                            }
                        }
                        else
                        {
                            if (!System.IO.File.Exists(System.IO.Path.Combine(new System.IO.FileInfo(location).Directory.FullName, "texture", file)))
                            {
                                broken.Add(entry);
                            }
                        }
                    }
                }
            }
            foreach (var brokenEntry in broken)
            {
                // An entry with several missing files is listed more than once; the extra Remove
                // calls find nothing and change nothing.
                this.Entries.Remove(brokenEntry);
            }
        }

        public void Save()
        {
            System.Xml.XmlWriter xmlWriter =
                  System.Xml.XmlWriter.Create(location);
            xmlWriter.WriteStartElement("Airports");
            foreach (InstalledAirportDatabaseEntry entry in this.Entries)
            {
                xmlWriter.WriteStartElement("Airport");
                xmlWriter.WriteAttributeString("id", entry.ID);
                xmlWriter.WriteAttributeString("version", entry.Version);
                // AIGTC
                xmlWriter.WriteStartElement("AIGTC");
                xmlWriter.WriteAttributeString("file", entry.AIGTC_File);
                xmlWriter.WriteEndElement();
                // BGL
                xmlWriter.WriteStartElement("Scenery");
                xmlWriter.WriteAttributeString("fs", entry.BGL_FSType.ToString());
                foreach (string file in entry.BGL_Files)
                {
                    xmlWriter.WriteStartElement("File");
                    xmlWriter.WriteString(file);
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndDocument();
            xmlWriter.Close();
        }
    }
}
