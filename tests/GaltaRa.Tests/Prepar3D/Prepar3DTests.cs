/*
 * Builds Prepar3D configuration files in a temp folder and checks how the library reads, edits and
 * writes them. One test points the PROGRAMDATA variable at a fake tree holding scenery.cfg,
 * simobjects.cfg and add-ons.cfg and reads that tree through P3DConfig. Another reads an
 * add-on.xml through AddOn, saves it and reads it again. The last adds a package to an add-ons.cfg
 * and removes it through AddonFile, and checks the file with INI after each step.
 */
using GaltaRa.Common.Prepar3D.Addons;
using GaltaRa.Common.Prepar3D.Config;
using GaltaRa.Utilities.FlightSimulator;
using GaltaRa.Utilities.Systems;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace GaltaRa.Tests.Prepar3D
{
    /// <summary>
    /// Prepar3D config files made here. The library joins some paths with "\"; written through
    /// winPath they are nested folders on Windows and plain file names on Linux.
    /// </summary>
    public class Prepar3DTests : IDisposable
    {
        /// <summary>
        /// A GUID in the folder name keeps test instances apart, and Dispose deletes the folder
        /// recursively.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "p3d-tests-" + Guid.NewGuid().ToString("N"));

        public Prepar3DTests()
        {
            Directory.CreateDirectory(root);
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Creates every folder the relative path needs, writes the text and returns the full path
        /// so callers can open the same file again.
        /// </summary>
        private string winPath(string baseDir, string relative, string content)
        {
            var file = Path.Combine(baseDir, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, content);
            return file;
        }

        /// <summary>
        /// Placeholders {0} and {1} take the scenery and SimObjects component paths. The texture
        /// component keeps a relative path and a GLOBAL type.
        /// </summary>
        private const string addonXml = @"<?xml version=""1.0"" encoding=""utf-8""?>
<SimBase.Document Type=""AddOnXml"" version=""4,0"" id=""add-on"">
  <AddOn.Name>My Addon</AddOn.Name>
  <AddOn.Description>Desc</AddOn.Description>
  <AddOn.Component><Category>Scenery</Category><Path>{0}</Path><Layer>5</Layer></AddOn.Component>
  <AddOn.Component><Category>SimObjects</Category><Path>{1}</Path></AddOn.Component>
  <AddOn.Component><Category>Texture</Category><Path>.\Texture</Path><Type>GLOBAL</Type></AddOn.Component>
</SimBase.Document>";

        [Fact]
        public void ConfigReadsActiveSceneryEntriesSimObjectsAndAddons()
        {
            var fs = Path.Combine(root, "fs");
            var programData = Path.Combine(root, "programdata");
            var addonDir = Path.Combine(root, "addon");
            Directory.CreateDirectory(Path.Combine(addonDir, "Area", "scenery"));
            Directory.CreateDirectory(Path.Combine(addonDir, "SimObjects"));
            // Area.002 is switched off with an upper-case ACTIVE key and is expected to be left
            // out, so key names must match regardless of case.
            winPath(programData, "Lockheed Martin\\Prepar3D v4\\scenery.cfg",
                "[General]\r\nTitle=x\r\n[Area.001]\r\nTitle=World\r\nLocal=Scenery\\World\r\nActive=TRUE\r\n[Area.002]\r\nTitle=Off\r\nLocal=Scenery\\Off\r\nACTIVE=FALSE\r\n");
            // Entry.0 has no Active key and is listed, while Entry.1, with Active=False, is not.
            winPath(programData, "Lockheed Martin\\Prepar3D v4\\simobjects.cfg",
                "[Entry.0]\r\nPath=SimObjects\\Airplanes\r\n[Entry.1]\r\nPath=SimObjects\\Off\r\nActive=False\r\n");
            winPath(programData, "Lockheed Martin\\Prepar3D v4\\add-ons.cfg", "[Package.0]\r\nPATH=" + addonDir + "\r\nTITLE=My Addon\r\n");
            winPath(root, "addon\\add-on.xml", string.Format(addonXml, Path.Combine(addonDir, "Area"), Path.Combine(addonDir, "SimObjects")));

            // PROGRAMDATA is process-wide, so its old value is restored in finally, whatever the
            // assertions do.
            var saved = Environment.GetEnvironmentVariable("PROGRAMDATA");
            Environment.SetEnvironmentVariable("PROGRAMDATA", programData);
            try
            {
                var config = new P3DConfig(FSType.P3Dv4, fs);

                // Core entries are the simulator folder joined with a backslash to the Local
                // value. Add-on scenery adds a scenery subfolder to the component path, and the
                // texture component adds no folder.
                Assert.Equal(new[] { fs + "\\Scenery\\World", Path.Combine(addonDir, "Area", "scenery") }, config.SceneryDirectories);
                Assert.Equal(new[] { fs + "\\SimObjects\\Airplanes", Path.Combine(addonDir, "SimObjects") }, config.SimObjectDirectories);
                Assert.Equal("My Addon", config.AddOns.Single().Name);
                // The add-on keeps the name of the add-ons.cfg section it came from.
                Assert.Equal("Package.0", config.ProgramDataAddon.Addons.Single().SectionName);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PROGRAMDATA", saved);
            }
        }

        [Fact]
        public void AddOnXmlIsReadChangedSavedAndReadAgain()
        {
            var xml = winPath(root, "add-on.xml", string.Format(addonXml, ".\\Scenery", ".\\SimObjects"));

            var addon = new AddOn(xml);
            // Components keep their XML order, the layer is read as a number, and GLOBAL maps to
            // Type.Global.
            Assert.Equal(new[] { Category.Scenery, Category.SimObjects, Category.Texture }, addon.Components.Select(n => n.Category));
            Assert.Equal(5, addon.Components[0].Layer);
            Assert.Equal(GaltaRa.Common.Prepar3D.Addons.Type.Global, addon.Components[2].Type);

            addon.Name = "Renamed";
            addon.Components.Add(new Component() { Category = Category.Effects, Path = ".\\Effects" });
            // saveXML is given the folder. Reading xml again shows the file was rewritten in place
            // and kept the untouched description, layer and type.
            addon.saveXML(root);

            var again = new AddOn(xml);
            Assert.Equal("Renamed", again.Name);
            Assert.Equal("Desc", again.Description);
            Assert.Equal(new[] { Category.Scenery, Category.SimObjects, Category.Texture, Category.Effects }, again.Components.Select(n => n.Category));
            Assert.Equal(5, again.Components[0].Layer);
            Assert.Equal(GaltaRa.Common.Prepar3D.Addons.Type.Global, again.Components[2].Type);
        }

        [Fact]
        public void NewAddonTakesAFreeSectionAndIsRemovedAgain()
        {
            // Sections Package.0 and Package.2 leave Package.1 free. Both point at folders this
            // test never creates.
            var cfg = winPath(root, "add-ons.cfg", "[Package.0]\r\nPATH=C:\\A\r\nTITLE=A\r\n\r\n[Package.2]\r\nPATH=C:\\B\r\nTITLE=B\r\n");
            var file = new AddonFile(cfg);
            Assert.True(file.Addons.All(n => n.IsFaulty));

            var addon = new AddOn() { Name = "New", Path = "C:\\New" };
            // The new package must go into a free section rather than one already in use, which
            // the untouched Package.2 path confirms.
            file.addNewAddon(addon);

            var ini = new INI(cfg);
            ini.Open();
            Assert.Equal(3, ini.SectionNames.Count());
            // Lower-case section and key names still find the values.
            Assert.Equal("C:\\B", (string)ini["package.2", "path"]);
            // The new section is found by its title because its name is not fixed here. It is
            // written as active.
            var section = ini.SectionNames.Single(n => (string)ini[n, "Title"] == "New");
            Assert.Equal("C:\\New", (string)ini[section, "PATH"]);
            Assert.Equal("true", (string)ini[section, "ACTIVE"]);

            file.remove(addon);

            ini.Open();
            // Removal renumbers the sections without a gap: Package.2 becomes Package.1 and keeps
            // its path.
            Assert.Equal(new[] { "Package.0", "Package.1" }, ini.SectionNames);
            Assert.Equal("C:\\B", (string)ini["Package.1", "PATH"]);
        }
    }
}
