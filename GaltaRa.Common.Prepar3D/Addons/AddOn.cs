/*
 * Maps a package's add-on.xml to an AddOn holding its name, description and a list of Component
 * objects, and writes such an object back out as add-on.xml. The path constructors set XMLFile and
 * Path and then call read at once; the parameterless one leaves everything empty until the caller
 * fills it in. read walks every element of the loaded XDocument and fills Name, Description and
 * Components, while saveXML writes those same members as a SimBase.Document tree. Element names
 * are matched without regard to case, so text written by saveXML is accepted by read.
 */
using GaltaRa.Common.Logger;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace GaltaRa.Common.Prepar3D.Addons
{
    /// <summary>
    /// One AddOn.Component element of an add-on.xml. When saving, a Layer of 0 and a NewConsole of
    /// false count as unset and are not written.
    /// </summary>
    public class Component
    {
        /// <summary>
        /// Filled from the Category element text in read, and turned back into capitalised text by
        /// saveXML.
        /// </summary>
        public Category Category { get; set; }
        public string Path { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Set only for Texture components; every other component keeps the default UI.
        /// </summary>
        public Type Type { get; set; }
        /// <summary>
        /// Parsed from the Layer element with int.Parse; stays 0 when the element is absent.
        /// </summary>
        public int Layer { get; set; }
        public string CommandLine { get; set; }
        public string DLLType { get; set; }
        public string DLLStartName { get; set; }
        public string DLLStopName { get; set; }
        /// <summary>
        /// Parsed with bool.Parse, which accepts "true" or "false" in any case, with surrounding
        /// spaces allowed.
        /// </summary>
        public bool NewConsole { get; set; }
        public Component()
        {
        }
    }
    /// <summary>
    /// One add-on package. It is read from its add-on.xml, or created empty, either for a package
    /// that could not be read or for a new package to be saved and registered.
    /// </summary>
    public class AddOn
    {
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Created once and never replaced; read adds to it and never clears it.
        /// </summary>
        public List<Component> Components { get; } = new List<Component>();
        public string Path { get; set; }
        public string XMLFile { get; set; }
        /// <summary>
        /// Set by AddonFile when it reads a package or registers a new one, so that the package can
        /// find the add-ons.cfg that lists it.
        /// </summary>
        public AddonFile AddonFile { get; internal set; }

        /// <summary>
        /// Set by AddonFile when this package's add-on.xml could not be read; such an object has no
        /// components.
        /// </summary>
        public bool IsFaulty { get; internal set; }

        /// <summary>
        /// The Package.N section that AddonFile read this package from; it is not written to
        /// add-on.xml.
        /// </summary>
        public string SectionName { get; set; }

        /// <summary>
        /// Path becomes the folder holding the XML file; relative component paths are later
        /// resolved against it. XDocument.Load throws when the file is missing or not valid XML.
        /// </summary>
        public AddOn(string xmlpath, AddonFile addonFile)
        {
            this.XMLFile = xmlpath;
            // Gives the full path of the parent folder: "C:\Addons\X\add-on.xml" gives
            // "C:\Addons\X". A relative xmlpath is first resolved against the current directory.
            Path = new FileInfo(xmlpath).Directory.FullName;
            this.AddonFile = addonFile;
            // Must come after XMLFile is set, because read loads from XMLFile; any exception from
            // loading or parsing escapes the constructor.
            read();
        }
        public AddOn(string xmlpath)
        {
            this.XMLFile = xmlpath;
            Path = new FileInfo(xmlpath).Directory.FullName;
            read();
        }

        /// <summary>
        /// Leaves XMLFile and Path null, so calling read on this object makes XDocument.Load throw.
        /// AddonFile uses it for packages it could not read; a new package is set up through it
        /// before saveXML and addNewAddon.
        /// </summary>
        public AddOn()
        {

        }

        /// <summary>
        /// Appends to Components, so calling it twice on the same object lists every component
        /// twice. Element names are compared case-insensitively. Descendants walks the whole tree,
        /// so matching elements nested at any depth count. Any name beginning with
        /// "addon.component" starts a new component.
        /// </summary>
        public void read()
        {
            CommonLogger.log("Read new Addonfile: " + XMLFile);
            // The whole file is loaded and parsed before any member is set.
            XDocument doc = XDocument.Load(XMLFile);
            foreach (var element in doc.Descendants())
            {
                // XName.ToString puts the namespace in braces in front of the local name, so an
                // element in an XML namespace never matches these names.
                if (element.Name.ToString().ToLower() == "addon.name")
                {
                    // Value joins the text of all nested elements. If the name element occurs more
                    // than once, the last one wins.
                    Name = element.Value;
                    CommonLogger.logStackTrace("Name: " + Name);
                }
                else if (element.Name.ToString().ToLower() == "addon.description")
                {
                    Description = element.Value;
                    CommonLogger.logStackTrace("Description: " + Description);
                }
                else if (element.Name.ToString().ToLower().StartsWith("addon.component"))
                {
                    // Each matching element gets a new Component; values are not carried over from
                    // the previous one.
                    Component component = new Component();
                    // All nested elements of the component are scanned, not just its direct
                    // children.
                    foreach (var childs in element.Descendants())
                    {
                        // The inner names are plain ("name", "path"), so "AddOn.Name" at package
                        // level never ends up in component.Name.
                        if (childs.Name.ToString().ToLower() == "category")
                        {
                            // Category text that is not listed here leaves the default Autogen.
                            switch (childs.Value.ToLower())
                            {
                                // Both the element text and these labels are lowercase, so
                                // "Scenery", "SCENERY" and "scenery" all select Category.Scenery.
                                case ("autogen"):
                                    component.Category = Category.Autogen;
                                    break;
                                case ("dll"):
                                    component.Category = Category.DLL;
                                    break;
                                case ("exe"):
                                    component.Category = Category.EXE;
                                    break;
                                case ("effects"):
                                    component.Category = Category.Effects;
                                    break;
                                case ("gauges"):
                                    component.Category = Category.Gauges;
                                    break;
                                case ("sound"):
                                    component.Category = Category.Sound;
                                    break;
                                case ("scaleform"):
                                    component.Category = Category.Scaleform;
                                    break;
                                case ("scenarios"):
                                    component.Category = Category.Scenarios;
                                    break;
                                case ("scenery"):
                                    component.Category = Category.Scenery;
                                    break;
                                case ("scripts"):
                                    component.Category = Category.Scripts;
                                    break;
                                case ("shadershlsl"):
                                    component.Category = Category.ShadersHLSL;
                                    break;
                                case ("simobjects"):
                                    component.Category = Category.SimObjects;
                                    break;
                                case ("texture"):
                                    component.Category = Category.Texture;
                                    break;
                                case ("weather"):
                                    component.Category = Category.Weather;
                                    break;
                            }
                        }
                        else if (childs.Name.ToString().ToLower() == "path")
                        {
                            // Stored as written; P3DConfig later decides whether it is absolute or
                            // relative to the add-on's folder.
                            component.Path = childs.Value;
                        }
                        else if (childs.Name.ToString().ToLower() == "name")
                        {
                            component.Name = childs.Value;
                        }
                        else if (childs.Name.ToString().ToLower() == "layer")
                        {
                            // int.Parse and bool.Parse throw on text they cannot parse. That
                            // aborts the whole read, and the package is then recorded as faulty by
                            // AddonFile.
                            component.Layer = int.Parse(childs.Value);
                        }
                        else if (childs.Name.ToString().ToLower() == "commandline")
                        {
                            component.CommandLine = childs.Value;
                        }
                        else if (childs.Name.ToString().ToLower() == "dlltype")
                        {
                            component.DLLType = childs.Value;
                        }
                        else if (childs.Name.ToString().ToLower() == "dllstartname")
                        {
                            component.DLLStartName = childs.Value;
                        }
                        else if (childs.Name.ToString().ToLower() == "dllstopname")
                        {
                            component.DLLStopName = childs.Value;
                        }
                        else if (childs.Name.ToString().ToLower() == "newconsole")
                        {
                            // On text such as "yes" this throws, and the whole read fails just as
                            // with a bad Layer.
                            component.NewConsole = bool.Parse(childs.Value);
                        }
                        else if (childs.Name.ToString().ToLower() == "type" && component.Category == Category.Texture)
                        {
                            // The condition above uses the Category already seen, so a Type
                            // element that comes before Category in the file is skipped and Type
                            // keeps its default.
                            switch (childs.Value.ToLower())
                            {
                                case ("ui"):
                                    component.Type = Type.UI;
                                    break;
                                case ("global"):
                                    component.Type = Type.Global;
                                    break;
                                case ("world"):
                                    component.Type = Type.World;
                                    break;
                                // Any text that is not "ui", "global" or "world" is stored as UI.
                                default:
                                    component.Type = Type.UI;
                                    break;
                            }
                        }
                    }
                    // Added even when the component has no Path or Category element.
                    Components.Add(component);
                    // Written to the stack-trace log once for each component; a component without
                    // Path logs an empty pair of brackets.
                    CommonLogger.logStackTrace("Added componenten: " + component.Category.ToString() + "\t\t\t\t(" + component.Path + ")");
                }
            }
        }

        /// <summary>
        /// Replaces location\add-on.xml. Category names are written with their capitals, and read
        /// lowercases them, so a saved file reads back to the same categories.
        /// </summary>
        public void saveXML(string location)
        {
            // Any existing add-on.xml is removed first. If it cannot be deleted, for example while
            // it is open elsewhere, File.Delete throws and nothing new is written.
            if (File.Exists(System.IO.Path.Combine(location, "add-on.xml")))
            {
                File.Delete(System.IO.Path.Combine(location, "add-on.xml"));
            }

            // Indentation puts each element on its own line; it does not change the values read
            // back.
            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
            xmlWriterSettings.Indent = true;
            xmlWriterSettings.Encoding = System.Text.Encoding.UTF8;
            XmlWriter xmlWriter = XmlWriter.Create(System.IO.Path.Combine(location, "add-on.xml"), xmlWriterSettings);


            xmlWriter.WriteStartDocument();
            // read ignores the root element and these attributes and looks only at the names of
            // elements below them.
            xmlWriter.WriteStartElement("SimBase.Document");
            xmlWriter.WriteAttributeString("id", "add-on");
            xmlWriter.WriteAttributeString("version", "4,0");
            xmlWriter.WriteAttributeString("Type", "AddOnXml");

            xmlWriter.WriteStartElement("AddOn.Name");
            // XmlWriter.WriteString writes nothing for null or "", so a null Name is saved as an
            // empty element and is read back as "", not null.
            xmlWriter.WriteString(Name);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("AddOn.Description");
            xmlWriter.WriteString(Description);
            xmlWriter.WriteEndElement();

            // Components are written in list order, and read adds them back in document order, so
            // a save and a reload keep that order.
            foreach (Component component in Components)
            {
                xmlWriter.WriteStartElement("AddOn.Component");

                xmlWriter.WriteStartElement("Category");
                // A Category value that has no case here leaves the Category element empty, and
                // read then leaves the category at its default.
                switch (component.Category)
                {
                    case Category.Autogen:
                        xmlWriter.WriteString("Autogen");
                        break;
                    case Category.DLL:
                        xmlWriter.WriteString("DLL");
                        break;
                    case Category.Effects:
                        xmlWriter.WriteString("Effects");
                        break;
                    case Category.EXE:
                        xmlWriter.WriteString("EXE");
                        break;
                    case Category.Gauges:
                        xmlWriter.WriteString("Gauges");
                        break;
                    case Category.Scaleform:
                        xmlWriter.WriteString("Scaleform");
                        break;
                    case Category.Scenarios:
                        xmlWriter.WriteString("Scenarios");
                        break;
                    case Category.Scenery:
                        xmlWriter.WriteString("Scenery");
                        break;
                    case Category.Scripts:
                        xmlWriter.WriteString("Scripts");
                        break;
                    case Category.ShadersHLSL:
                        xmlWriter.WriteString("ShadersHLSL");
                        break;
                    case Category.SimObjects:
                        xmlWriter.WriteString("SimObjects");
                        break;
                    case Category.Sound:
                        xmlWriter.WriteString("Sound");
                        break;
                    case Category.Texture:
                        xmlWriter.WriteString("Texture");
                        break;
                    case Category.Weather:
                        xmlWriter.WriteString("Weather");
                        break;
                }
                xmlWriter.WriteEndElement();

                // Written outside any try, so an exception here is not caught and ends saveXML.
                xmlWriter.WriteStartElement("Path");
                // Path is always written, even when empty, and Type for a Texture component. The
                // elements below are written only when they hold a value.
                xmlWriter.WriteString(component.Path);
                xmlWriter.WriteEndElement();

                // This matches the Texture-only rule in read, so a Type is never written for a
                // component whose Type read would ignore.
                if (component.Category == Category.Texture)
                {
                    xmlWriter.WriteStartElement("Type");
                    // The enum name is written in upper case: Type.World becomes "WORLD", which
                    // read lowercases back to "world".
                    xmlWriter.WriteString(component.Type.ToString().ToUpper());
                    xmlWriter.WriteEndElement();
                }

                // Each optional element has its own try, so an exception while writing one of them
                // is swallowed and the next element is still tried.
                try
                {
                    // Null and the empty string both count as unset; the same test is used for
                    // CommandLine and the DLL fields below.
                    if (component.Name != "" && component.Name != null)
                    {
                        xmlWriter.WriteStartElement("Name");
                        xmlWriter.WriteString(component.Name);
                        xmlWriter.WriteEndElement();
                    }
                }
                catch { }
                try
                {
                    // Layer 0 is omitted; reading the file back yields 0 again through the int
                    // default.
                    if (component.Layer != 0)
                    {
                        xmlWriter.WriteStartElement("Layer");
                        xmlWriter.WriteString(component.Layer.ToString());
                        xmlWriter.WriteEndElement();
                    }
                }
                catch { }
                try
                {
                    if (component.CommandLine != "" && component.CommandLine != null)
                    {
                        xmlWriter.WriteStartElement("CommandLine");
                        xmlWriter.WriteString(component.CommandLine);
                        xmlWriter.WriteEndElement();
                    }
                }
                catch { }
                try
                {
                    if (component.DLLType != "" && component.DLLType != null)
                    {
                        xmlWriter.WriteStartElement("DLLType");
                        xmlWriter.WriteString(component.DLLType);
                        xmlWriter.WriteEndElement();
                    }
                }
                catch { }
                try
                {
                    if (component.DLLStartName != "" && component.DLLStartName != null)
                    {
                        xmlWriter.WriteStartElement("DLLStartName");
                        xmlWriter.WriteString(component.DLLStartName);
                        xmlWriter.WriteEndElement();
                    }
                }
                catch { }
                try
                {
                    if (component.DLLStopName != "" && component.DLLStopName != null)
                    {
                        xmlWriter.WriteStartElement("DLLStopName");
                        xmlWriter.WriteString(component.DLLStopName);
                        xmlWriter.WriteEndElement();
                    }
                }
                catch { }
                try
                {
                    // false is the default and is not written; a missing NewConsole element reads
                    // back as false.
                    if (component.NewConsole == true)
                    {
                        xmlWriter.WriteStartElement("NewConsole");
                        // bool.ToString writes "True", which bool.Parse accepts when the file is
                        // read back.
                        xmlWriter.WriteString(component.NewConsole.ToString());
                        xmlWriter.WriteEndElement();
                    }
                }
                catch { }

                // Closes AddOn.Component; it must come before the next component starts, or that
                // component would be nested inside this one.
                xmlWriter.WriteEndElement();
            }

            // Closes SimBase.Document, the root opened at the start.
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndDocument();
            // Close flushes the buffered XML to disk and releases the file. XMLFile and Path are
            // not updated to point at the new file.
            xmlWriter.Close();
        }
    }
}
