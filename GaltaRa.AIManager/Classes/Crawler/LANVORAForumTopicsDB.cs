/*
 * Keeps a local XML record of forum topics and an OCI whitelist of ids. The constructor loads the
 * file into OCI_Whitelist and Topics, and Save writes both lists back in the same element layout,
 * replacing the file. A caller edits the lists in memory and then calls Save.
 */
using GaltaRa.AIManager.Classes.OnlineFlightplans.Developer;
using GaltaRa.AIManager.Properties;
using Amazon.S3;
using Amazon.S3.Model;
using HtmlAgilityPack;
using System.Collections.Generic;
using System.Xml;

namespace GaltaRa.AIManager.Classes.Crawler
{
    class LANVORAForumTopicsDB
    {
        public List<string> OCI_Whitelist = new List<string>();
        public List<LANVORAForumTopic> Topics = new List<LANVORAForumTopic>();

        public LANVORAForumTopicsDB()
        {
            this.open();
        }

        private void open()
        {
            // With no file yet, both lists stay empty and no error is raised; the file first
            // appears on Save.
            if (!System.IO.File.Exists(Resources.AIGAIM_FORUMTOPICSFILE))
            {
                return;
            }
            XmlDocument xml = new XmlDocument();
            xml.Load(Resources.AIGAIM_FORUMTOPICSFILE);
            // GetElementsByTagName finds Flightplans elements at any depth, so the ForumTopics
            // root that Save writes is not checked. Other child names are ignored.
            foreach (XmlNode node in xml.GetElementsByTagName("Flightplans"))
            {
                foreach (XmlNode child in node.ChildNodes)
                {
                    if (child.Name == "OCI")
                    {
                        foreach (XmlNode valid in child.ChildNodes)
                        {
                            if (valid.Name == "Valid")
                            {
                                OCI_Whitelist.Add(valid.Attributes["id"].Value);
                            }
                        }
                    }
                    else if (child.Name == "Topic")
                    {
                        LANVORAForumTopic topic = new LANVORAForumTopic();
                        // A Valid, Topic or File element without the expected attribute throws,
                        // since the attribute lookup gives null.
                        topic.URL = child.Attributes["url"].Value;
                        topic.LASTMSG = child.Attributes["lastmsg"].Value;
                        foreach (XmlNode file in child.ChildNodes)
                        {
                            if (file.Name == "File")
                            {
                                LANVORAForumTopicFile topicfile = new LANVORAForumTopicFile();
                                topicfile.URL = file.Attributes["url"].Value;
                                topicfile.NAME = file.Attributes["name"].Value;
                                topic.Files.Add(topicfile);
                            }
                        }
                        Topics.Add(topic);
                    }
                }
            }
        }

        internal void Save()
        {
            // XmlWriter.Create overwrites the file at this path. The whitelist is written first
            // inside an OCI element, then each topic with its files, using the names open reads
            // back.
            System.Xml.XmlWriter xmlWriter =
                  System.Xml.XmlWriter.Create(Resources.AIGAIM_FORUMTOPICSFILE);
            xmlWriter.WriteStartElement("ForumTopics");
            xmlWriter.WriteAttributeString("version", "1.0");
            xmlWriter.WriteStartElement("Flightplans");

            xmlWriter.WriteStartElement("OCI");
            foreach (var id in this.OCI_Whitelist)
            {
                xmlWriter.WriteStartElement("Valid");
                xmlWriter.WriteAttributeString("id", id);
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();

            foreach (var topic in this.Topics)
            {
                xmlWriter.WriteStartElement("Topic");
                xmlWriter.WriteAttributeString("url", topic.URL);
                xmlWriter.WriteAttributeString("lastmsg", topic.LASTMSG);
                foreach (var file in topic.Files)
                {
                    xmlWriter.WriteStartElement("File");
                    xmlWriter.WriteAttributeString("url", file.URL);
                    xmlWriter.WriteAttributeString("name", file.NAME);
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
            // WriteEndDocument closes any elements still open, and Close flushes and releases the
            // file.
            xmlWriter.WriteEndDocument();
            xmlWriter.Close();
        }
    }

    /// <summary>
    /// Holds one forum topic: its URL, its stored LASTMSG value and the files listed under it.
    /// </summary>
    class LANVORAForumTopic
    {
        public string URL { get; set; }
        public string LASTMSG { get; set; }
        public List<LANVORAForumTopicFile> Files = new List<LANVORAForumTopicFile>();
    }

    class LANVORAForumTopicFile
    {
        public string URL { get; set; }
        public string NAME { get; set; }
    }
}
