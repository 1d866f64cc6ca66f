/*
 * Loads an XML file when constructed and turns each direct child of the root that is named
 * evp:modification into an EVPModification. Document order is kept, and every other element is
 * skipped.
 */
using System.Collections.Generic;
using System.Xml;

namespace GaltaRa.Common.FlightSimulator.Sounds.ATC.EditVoicepack
{
    public class EVPModificationFile
    {
        public List<EVPModification> Modifications { get; } = new List<EVPModification>();
        XmlDocument file = new XmlDocument();
        public EVPModificationFile(string location)
        {
            file.Load(location);
            read();
        }

        void read()
        {
            foreach (XmlNode x in file.DocumentElement.ChildNodes)
            {
                if (x.Name == "evp:modification")
                {
                    Modifications.Add(new EVPModification(x));
                }
            }
        }
    }
}
