/*
 * Builds an in-memory model of one voice from an XML node. The voice number is looked up by the
 * node's name attribute, then children of evp:sound_segments become sound entries with sample
 * ranges and children of evp:markers become named positions. Setters are internal, so only this
 * assembly fills these objects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace GaltaRa.Common.FlightSimulator.Sounds.ATC.EditVoicepack
{
    public class EVPVoiceData
    {
        public int Voice { get; internal set; }
        public List<EVPSound> SoundSegments { get; } = new List<EVPSound>();
        public List<EVPMarker> Markers { get; } = new List<EVPMarker>();
        public EVPVoiceData(XmlNode xmlNode)
        {
            // Single throws unless exactly one VoiceAssignment tuple matches the name attribute,
            // so an unknown or duplicated voice name aborts construction.
            Voice = EVPModification.VoiceAssignment.Where(n => n.Item1 == xmlNode.Attributes["name"].Value).Single().Item2;
            foreach (XmlNode xmlChild in xmlNode.ChildNodes)
            {
                // Children with any other name are ignored, and both lists keep document order.
                if (xmlChild.Name == "evp:sound_segments")
                {
                    foreach (XmlNode xmlSoundSegment in xmlChild.ChildNodes)
                    {
                        // int.Parse throws on non-numeric text, and a missing attribute yields
                        // null, so one malformed entry aborts the whole constructor.
                        SoundSegments.Add(new EVPSound
                        {
                            Identifiert = xmlSoundSegment.Attributes["identifier"].Value,
                            Variation = int.Parse(xmlSoundSegment.Attributes["variation"].Value),
                            Start = int.Parse(xmlSoundSegment.Attributes["start_sample"].Value),
                            End = int.Parse(xmlSoundSegment.Attributes["end_sample"].Value)
                        });
                    }
                }
                else if (xmlChild.Name == "evp:markers")
                {
                    foreach(XmlNode xmlMarkerLabel in xmlChild.ChildNodes)
                    {
                        Markers.Add(new EVPMarker
                        {
                            Name = xmlMarkerLabel.Attributes["name"].Value,
                            Position = int.Parse(xmlMarkerLabel.Attributes["position"].Value)
                        });
                    }
                }
            }
        }
    }

    public class EVPSound
    {
        public string Identifiert{ get; internal set; }
        public int Variation { get; internal set; }
        /// <summary>
        /// Start and End come from start_sample and end_sample, and nothing checks that Start is
        /// not after End.
        /// </summary>
        public int Start { get; internal set; }
        public int End { get; internal set; }
    }
    public class EVPMarker
    {
        public int Position { get; internal set; }
        public string Name { get; internal set; }
    }
}
