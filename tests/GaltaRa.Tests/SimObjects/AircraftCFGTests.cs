/*
 * Writes aircraft.cfg files into a temp folder and checks how AircraftCFG_ESP, its Fltsim entries
 * and SimObject_ESP handle them. The tests read, renumber, save, move and remove aircraft
 * sections, add a radio section, flag broken references and store OCI information. Every change is
 * confirmed through read, which builds a fresh AircraftCFG_ESP over the same path, so both the
 * in-memory state and the file are checked.
 */
using GaltaRa.Common.FlightSimulator.SimObjects;
using GaltaRa.Common.FlightSimulator.SimObjects.ESP;
using GaltaRa.Common.FlightSimulator.SimObjects.Enum;
using GaltaRa.Common.FlightSimulator.SimObjects.OCI;
using GaltaRa.Utilities.FlightSimulator;
using GaltaRa.Utilities.Systems;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace GaltaRa.Tests.SimObjects
{
    public class AircraftCFGTests : IDisposable
    {
        private readonly string root;

        public AircraftCFGTests()
        {
            // Each test instance gets a GUID-named folder, and Dispose removes it with everything
            // the tests created.
            root = Path.Combine(Path.GetTempPath(), "sim-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        private string writeSimObject(string name, string cfg)
        {
            string dir = Path.Combine(root, name);
            Directory.CreateDirectory(dir);
            // Test content is written with \n, and each \n becomes CRLF in the saved file.
            File.WriteAllText(Path.Combine(dir, "aircraft.cfg"), cfg.Replace("\n", "\r\n"));
            return dir;
        }

        private static AircraftCFG_ESP read(string dir)
        {
            var cfg = new AircraftCFG_ESP(new INI(Path.Combine(dir, "aircraft.cfg")), dir);
            // The constructor only takes the INI and the folder. readCFGFiles fills Entries, here
            // with a null argument.
            cfg.readCFGFiles(null);
            return cfg;
        }

        [Fact]
        public void FltsimsAreReadMovedRenumberedSavedAndReadAgain()
        {
            // The source has a numbering gap, fltsim.0 then fltsim.2, with General last. The
            // target has General first and one default entry.
            string source = writeSimObject("A320", "[fltsim.0]\ntitle=Foo A320\nsim=a320\nmodel=\ntexture=Foo\natc_airline=FOO\natc_parking_types=GATE\n\n[fltsim.2]\ntitle=Bar A320\ntexture=Bar\n\n[General]\natc_type=AIRBUS\n");
            string target = writeSimObject("A320_new", "[General]\natc_type=AIRBUS\n\n[fltsim.0]\ntitle=Default\n");
            Directory.CreateDirectory(Path.Combine(source, "texture.Foo"));
            Directory.CreateDirectory(Path.Combine(source, "texture.Bar"));

            AircraftCFG_ESP cfg = read(source);
            Assert.Equal(new[] { "Foo A320", "Bar A320" }, cfg.Entries.Select(n => n.Title));
            Assert.Equal("FOO", cfg.Entries[0].Callsign);
            Assert.Equal(new[] { "GATE" }, cfg.Entries[0].ParkingType);
            // The callsign is also kept as a raw key under ATC_AIRLINE.
            Assert.Equal("FOO", cfg.Entries[0].Keys.Single(n => n.Key == FltsimKey.ATC_AIRLINE).Value);

            // The gap fltsim.0, fltsim.2 is closed; the entries follow their sections
            cfg.renumberFltsims();
            // Renumbering writes to disk, as a fresh read shows, and it updates the in-memory
            // entries too.
            Assert.Equal(new[] { "fltsim.0", "fltsim.1" }, read(source).Entries.Select(n => n.SectionName));
            Assert.Equal("fltsim.1", cfg.Entries[1].SectionName);

            // A changed property reaches the file on save
            cfg.Entries[1].Sim = "a320_v2";
            // Saving keeps the previous file as aircraft.cfg.bak beside it.
            cfg.backupAndSave();
            Assert.Equal("a320_v2", read(source).Entries[1].Sim);
            Assert.True(File.Exists(Path.Combine(source, "aircraft.cfg.bak")));

            // Moved to another aircraft.cfg as its next section, with all keys and the new parking type
            AircraftCFG_ESP targetCfg = read(target);
            Fltsim foo = cfg.Entries[0];
            foo.ParkingType.Add("RAMP");
            // The moved entry takes the next section, fltsim.1 after Default, and keeps sim,
            // callsign and its other keys. Parking types are written comma-joined, as GATE,RAMP.
            targetCfg.addNewAircraft(foo);
            AircraftCFG_ESP reread = read(target);
            Assert.Equal(new[] { "Default", "Foo A320" }, reread.Entries.Select(n => n.Title));
            Assert.Equal("fltsim.1", reread.Entries[1].SectionName);
            Assert.Equal("a320", reread.Entries[1].Sim);
            Assert.Equal("FOO", reread.Entries[1].Callsign);
            Assert.Equal("GATE,RAMP", reread.Entries[1].ParkingTypes);
            // The target's General section survives the addition.
            Assert.Equal("AIRBUS", reread.GetValue("General", "atc_type"));
        }

        [Fact]
        public void RemovedFltsimLeavesNoGapAndDeletesOnlyItsUnsharedTexture()
        {
            // Shared is used by One and Three, and Own only by Two.
            string dir = writeSimObject("B738", "[fltsim.0]\ntitle=One\ntexture=Shared\n\n[fltsim.1]\ntitle=Two\ntexture=Own\n\n[fltsim.2]\ntitle=Three\ntexture=Shared\n");
            foreach (string t in new[] { "Shared", "Own" })
                Directory.CreateDirectory(Path.Combine(dir, "texture." + t));

            AircraftCFG_ESP cfg = read(dir);
            // Both removal calls also update Entries, so afterwards only Three is left in memory.
            cfg.Entries[1].removeFromCFG(false);
            cfg.remove(cfg.Entries[0], false);

            AircraftCFG_ESP reread = read(dir);
            Assert.Equal(new[] { "Three" }, reread.Entries.Select(n => n.Title));
            // Three moves from fltsim.2 to fltsim.0, both in the file and in memory.
            Assert.Equal("fltsim.0", reread.Entries[0].SectionName);
            Assert.Equal("fltsim.0", cfg.Entries.Single().SectionName);
            // texture.Own had no other user and is deleted. texture.Shared is still needed by
            // Three and stays.
            Assert.False(Directory.Exists(Path.Combine(dir, "texture.Own")));
            Assert.True(Directory.Exists(Path.Combine(dir, "texture.Shared")));
        }

        [Fact]
        public void MissingRadioSectionIsFoundOnAircraftAndGroundTrafficAndAdded()
        {
            // Plane has no radio section. Truck has one spelled radios in lower case, which still
            // counts.
            string plane = writeSimObject("Plane", "[General]\ncategory=airplane\n\n[fltsim.0]\ntitle=P\n");
            string truck = writeSimObject("Truck", "[General]\ncategory=GroundVehicle\n\n[radios]\nAudio.1=1\n");

            // The category follows General.category: airplane gives Aircraft, and GroundVehicle
            // gives GroundTraffic.
            var planeObject = new SimObject_ESP(read(plane), new List<Model>(), new List<string>());
            var truckObject = new SimObject_ESP(read(truck), new List<Model>(), new List<string>());
            Assert.Equal(Category.Aircraft, planeObject.Category);
            Assert.Equal(Category.GroundTraffic, truckObject.Category);
            Assert.False(planeObject.CFG.HasRadioSection);
            Assert.True(truckObject.CFG.HasRadioSection);

            // The added section is saved to the file, holds Audio.1=1 and leaves the fltsim entry
            // intact.
            planeObject.CFG.AddRadioSection();
            AircraftCFG_ESP reread = read(plane);
            Assert.True(reread.HasRadioSection);
            Assert.Equal("1", reread.GetValue("Radios", "Audio.1"));
            Assert.Equal("P", reread.Entries.Single().Title);
        }

        [Fact]
        public void CheckForErrorsFindsMissingTextureModelAndAirFile()
        {
            // Good resolves to c172.air, to the folder model for its empty model value, and to
            // texture.1, all created below. Bad's missing.air, model.gone and texture.2 do not
            // exist, which gives three errors.
            string dir = writeSimObject("C172", "[fltsim.0]\ntitle=Good\nsim=c172\nmodel=\ntexture=1\n\n[fltsim.1]\ntitle=Bad\nsim=missing\nmodel=gone\ntexture=2\n");
            Directory.CreateDirectory(Path.Combine(dir, "texture.1"));
            Directory.CreateDirectory(Path.Combine(dir, "model"));
            File.WriteAllText(Path.Combine(dir, "c172.air"), "");

            AircraftCFG_ESP cfg = read(dir);
            Fltsim good = cfg.Entries[0], bad = cfg.Entries[1];
            good.CheckForErrors(null, FSType.P3Dv5);
            bad.CheckForErrors(null, FSType.P3Dv5);
            Assert.False(good.Faulty);
            Assert.True(bad.Faulty);
            Assert.Equal(new[] { "model", "sim", "texture" }, bad.Errors.Select(n => n.KeyName).OrderBy(n => n));

            // MSFS has no air files
            bad.CheckForErrors(null, FSType.MSFS2020);
            Assert.DoesNotContain(bad.Errors, n => n.KeyName == "sim");
        }

        [Fact]
        public void OCIInformationIsSavedByUpdateAndReadBack()
        {
            string dir = writeSimObject("AIGAIM_A320", "[General]\ncategory=airplane\n");
            var simObject = new SimObject_ESP(read(dir), new List<Model>(), new List<string>());
            // The information object is built by hand and pointed at the aircraft folder, where
            // the updates write oci.xml.
            simObject.OCIInformation = new OCISimObjectInformation();
            simObject.OCIInformation.Directory = dir;
            simObject.OCIInformation.ACCFG.s_Version = "0.0";
            simObject.OCIInformation.Entries.Add(new OCISimObjectEntry("A320_X"));

            // Each call sets one field of the A320_X entry, chosen by type. The sound AI version
            // is stored separately.
            simObject.UpdateOCIInformation("A320_X", OCIInformationType.INSTALLED, "1.2");
            simObject.UpdateOCIInformation("A320_X", OCIInformationType.FOLDER, "A320");
            simObject.UpdateOCIInformation("A320_X", OCIInformationType.HASTEXTURES, true);
            simObject.UpdateOCISoundAIInformation(2.5);

            var read_back = new OCISimObjectInformation(Path.Combine(dir, "oci.xml"));
            OCISimObjectEntry entry = read_back.Entries.Single();
            Assert.Equal("A320_X", entry.ID);
            Assert.Equal("1.2", entry.Version);
            Assert.Equal("A320", entry.Modelfolder);
            Assert.True(entry.LocalTextures);
            // DynamicLight was never set, so it reads back as false.
            Assert.False(entry.DynamicLight);
            Assert.Equal(2.5, read_back.SOUNDAI.Version);
            Assert.Equal(dir, read_back.Directory);
        }
    }
}
