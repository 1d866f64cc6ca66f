/*
 * Parses one evp:modification XML element into an identifier, a variation, phrase text and up to
 * ten per-voice sound definitions. Child elements are matched by their full prefixed name, so only
 * evp:phrase and evp:voices are read and any other child is ignored.
 */
using System;
using System.Xml;

namespace GaltaRa.Common.FlightSimulator.Sounds.ATC.EditVoicepack
{
    public class EVPModification
    {
        public string Identifier { get; private set; }
        public int Variation { get; private set; }
        public string Phrase { get; private set; }

        /// <summary>
        /// Ten slots, indexed by each voice's Voice number; slots that no voice fills stay null.
        /// </summary>
        public EVPVoiceData[] Voices { get; } = new EVPVoiceData[10];

        /// <summary>
        /// Each value from 0 to 9 appears exactly once, which is the same range as the Voices
        /// indexes.
        /// </summary>
        public static Tuple<string, int>[] VoiceAssignment = new Tuple<string, int>[] { 
            new Tuple<string,int>("Voice 0",7),
            new Tuple<string, int>("Voice 1", 8),
            new Tuple<string, int>("Voice 2", 9),
            new Tuple<string, int>("Voice 3", 0),
            new Tuple<string, int>("Voice 4", 1),
            new Tuple<string, int>("Voice 5", 2),
            new Tuple<string, int>("Voice 6", 3),
            new Tuple<string, int>("Voice 7", 4),
            new Tuple<string, int>("Voice 8", 5),
            new Tuple<string, int>("Voice 9", 6),
        };

        public EVPModification(XmlNode xmlNode)
        {
            Identifier = xmlNode.Attributes["identifier"].Value;
            // A missing attribute throws before int.Parse runs, and int.Parse throws on a
            // non-numeric variation.
            Variation = int.Parse(xmlNode.Attributes["variation"].Value);
            foreach (XmlNode node in xmlNode.ChildNodes)
            {
                if (node.Name == "evp:phrase")
                {
                    Phrase = node.InnerText;
                }
                if (node.Name == "evp:voices")
                {
                    foreach (XmlNode vdata in node.ChildNodes)
                    {
                        EVPVoiceData data = new EVPVoiceData(vdata);
                        // A voice number outside 0 to 9 throws here, and a repeated voice number
                        // replaces the earlier entry.
                        Voices[data.Voice] = data;
                    }
                }
            }

        }
    }
}
