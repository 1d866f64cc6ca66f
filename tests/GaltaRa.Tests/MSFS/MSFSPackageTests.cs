/*
 * Runs the same package scenarios against both MSFS libraries: building a config from a package
 * root, ignoring one package, rebuilding a package's layout and size, and saving texture JSON. The
 * constructor writes three packages, each with a manifest and a layout listing its files, under a
 * folder unique to the instance, and Dispose removes that folder. xUnit creates one instance per
 * test, so each test starts from the same three untouched packages.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

namespace GaltaRa.Tests.MSFS
{
    /// <summary>
    /// The two MSFS libraries (004 GaltaRa.Common.MSFS2020, 007 GaltaRa.Common.MSFS) on a package
    /// root made here: Community/pack (scenery + aircraft), Community/pack2 (scenery),
    /// Official/OneStore/base (sim.cfg).
    /// </summary>
    public class MSFSPackageTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "msfs-tests-" + Guid.NewGuid().ToString("N"));

        public MSFSPackageTests()
        {
            writePackage(Path.Combine(root, "Community", "pack"), "Pack", "scenery/a.bgl", "SimObjects/Airplanes/ac1/aircraft.cfg");
            writePackage(Path.Combine(root, "Community", "pack2"), "Pack 2", "scenery/b.bgl");
            writePackage(Path.Combine(root, "Official", "OneStore", "base"), "Base", "SimObjects/Boats/b1/sim.cfg");
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Creates each listed file with one byte of content, then writes a manifest with the given
        /// title and a layout.json that lists every path with size 1, the length actually written.
        /// </summary>
        private static void writePackage(string dir, string title, params string[] files)
        {
            foreach (var f in files)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, f)));
                File.WriteAllText(Path.Combine(dir, f), "x");
            }
            // The title and the paths are inserted into the JSON text unescaped, so they must not
            // contain quotes or backslashes.
            File.WriteAllText(Path.Combine(dir, "manifest.json"), "{\"title\":\"" + title + "\",\"creator\":\"me\",\"package_version\":\"1.0.0\"}");
            File.WriteAllText(Path.Combine(dir, "layout.json"), "{\"content\":[" + string.Join(",", files.Select(f => "{\"path\":\"" + f + "\",\"size\":1,\"date\":0}")) + "]}");
        }

        /// <summary>
        /// Builds an absolute path under root from the given parts, in the same form the configs
        /// report their directories.
        /// </summary>
        private string p(params string[] parts) => Path.Combine(new[] { root }.Concat(parts).ToArray());

        [Fact]
        public void MSFS2020ConfigReadsPackagesAndIgnoresOnlyTheGivenOne()
        {
            var config = new GaltaRa.Common.MSFS2020.Config.MSFSConfig(root);

            // All three packages are found, both from Community and from Official/OneStore.
            Assert.Equal(new[] { "Base", "Pack", "Pack 2" }, config.MSFS_Packages.Select(n => n.Manifest.title).OrderBy(n => n));
            // Scenery directories are the scenery folders of the two Community packages.
            // Sim-object directories are the category folders Airplanes and Boats, one level above
            // each aircraft folder.
            Assert.Equal(new[] { p("Community", "pack", "scenery"), p("Community", "pack2", "scenery") }, config.SceneryDirectories.OrderBy(n => n));
            Assert.Equal(new[] { p("Community", "pack", "SimObjects", "Airplanes"), p("Official", "OneStore", "base", "SimObjects", "Boats") }, config.SimObjectDirectories.OrderBy(n => n));

            // Ignoring Pack removes both its scenery and its Airplanes directory, while pack2 and
            // base keep theirs.
            config.ignorePackage(config.MSFS_Packages.Single(n => n.Manifest.title == "Pack"));

            Assert.Equal(new[] { p("Community", "pack2", "scenery") }, config.SceneryDirectories);
            Assert.Equal(new[] { p("Official", "OneStore", "base", "SimObjects", "Boats") }, config.SimObjectDirectories);
        }

        [Fact]
        public void MSFSConfigReadsPackagesAndIgnoresOnlyTheGivenOne()
        {
            var config = new GaltaRa.Common.MSFS.Config.MSFSConfig(root);

            // This library reports the same three packages and two scenery folders before anything
            // is ignored.
            Assert.Equal(3, config.MSFS_Packages.Count);
            Assert.Equal(2, config.SceneryDirectories.Count);

            // pack2 starts with the name of pack and must stay
            config.ignorePackage(config.MSFS_Packages.Single(n => n.Manifest.title == "Pack"));

            Assert.Equal(new[] { p("Community", "pack2", "scenery") }, config.SceneryDirectories);
            Assert.Equal(new[] { p("Official", "OneStore", "base", "SimObjects", "Boats") }, config.SimObjectDirectories);
        }

        [Fact]
        public void PackageUpdateRebuildsLayoutAndSize()
        {
            var dir = p("Community", "pack");
            // A five-byte file is added, together with a .pln file that the rebuilt layout must
            // leave out.
            File.WriteAllText(Path.Combine(dir, "scenery", "new.bgl"), "12345");
            File.WriteAllText(Path.Combine(dir, "plan.pln"), "skip");

            // Update rewrites the package's JSON files, and a new Package object reads the rebuilt
            // layout back.
            new GaltaRa.Common.MSFS2020.Packages.Package(dir).Update();
            var p2020 = new GaltaRa.Common.MSFS2020.Packages.Package(dir);
            Assert.Contains(p2020.Content.content, n => n.path == "scenery/new.bgl" && n.size == 5);
            // The 2020 library's layout lists neither .pln files nor the package's own JSON files.
            Assert.DoesNotContain(p2020.Content.content, n => n.path.EndsWith(".pln") || n.path.EndsWith(".json"));
            Assert.Equal("Pack", p2020.Manifest.title);

            File.WriteAllText(Path.Combine(dir, "scenery", "newer.bgl"), "1");
            // The second library then updates the same folder, which the first library has already
            // rebuilt.
            new GaltaRa.Common.MSFS.Packages.Package(dir).Update();
            var pMSFS = new GaltaRa.Common.MSFS.Packages.Package(dir);
            Assert.Contains(pMSFS.Content.content, n => n.path == "scenery/newer.bgl" && n.size == 1);
            // This library's layout also omits the JSON files; .pln is not checked here.
            Assert.DoesNotContain(pMSFS.Content.content, n => n.path.EndsWith(".json"));
            // Its manifest's total_package_size, written as text, equals the byte total of every
            // file the folder holds after Update, including the .pln and the JSON files.
            Assert.Equal(new DirectoryInfo(dir).EnumerateFiles("*", SearchOption.AllDirectories).Sum(n => n.Length).ToString(), pMSFS.Manifest.total_package_size);
        }

        [Fact]
        public void TextureJsonIsWritten()
        {
            // root already exists from the constructor, and CreateDirectory then does nothing.
            Directory.CreateDirectory(root);
            var f2020 = p("a.dds.json");
            // The 2020 library takes the flag name from its TEXTUREFLAG enum, while the other
            // library takes plain strings; both must write the same JSON.
            new GaltaRa.Common.MSFS2020.Textures.TextureJson() { SourceFileDate = 42, HasTransp = true, Flags = new[] { GaltaRa.Common.MSFS2020.Textures.TEXTUREFLAG.FL_BITMAP_MIPMAP.ToString() } }.Save(f2020);
            var fMSFS = p("b.dds.json");
            new GaltaRa.Common.MSFS.Textures.TextureJson() { SourceFileDate = 42, HasTransp = true, Flags = new[] { "FL_BITMAP_MIPMAP" } }.Save(fMSFS);

            foreach (var f in new[] { f2020, fMSFS })
            {
                var json = JsonDocument.Parse(File.ReadAllText(f)).RootElement;
                // Neither object sets a version, so the value 2 comes from Save itself.
                Assert.Equal(2, json.GetProperty("Version").GetInt32());
                Assert.Equal(42, json.GetProperty("SourceFileDate").GetInt64());
                Assert.True(json.GetProperty("HasTransp").GetBoolean());
                Assert.Equal("FL_BITMAP_MIPMAP", json.GetProperty("Flags")[0].GetString());
            }
        }
    }
}
