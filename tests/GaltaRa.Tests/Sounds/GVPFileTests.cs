/*
 * Builds GVP voice packs in memory with the shared SoundFiles helpers, writes them to temp files
 * and reads them back through GVPFile. One test renames a pack and saves it. The other reads an
 * EVP modification file and uses it to cut and join samples from one pack into a new sound in
 * another.
 */
using System.IO;
using System.Linq;
using System.Text;
using GaltaRa.Common.FlightSimulator.Sounds.ATC.EditVoicepack;
using GaltaRa.Common.FlightSimulator.Sounds.ATC.GVP;
using Xunit;
using static GaltaRa.Tests.Sounds.SoundFiles;

namespace GaltaRa.Tests.Sounds
{
    public class GVPFileTests
    {
        /// <summary>
        /// Each call gets its own new temp folder, so two files with the same name never collide.
        /// </summary>
        static string Write(string name, byte[] bytes)
        {
            string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, name);
            File.WriteAllBytes(file, bytes);
            return file;
        }

        /// <summary>
        /// Comparing one tuple reports every differing field at once. Only the first sound data
        /// entry's samples are checked.
        /// </summary>
        static void AssertSound(GVPSoundEntry sound, uint id, string identifier, uint variation, string category, string phrase, short[] samples)
        {
            Assert.Equal((id, identifier, variation, category, phrase), (sound.ID.ID, sound.ID.Identifier, sound.Variation, sound.ID.Category.Name, sound.Phrase.Phrase));
            Assert.Equal(samples, sound.SoundData[0].File.data);
        }

        [Fact]
        public void ParseRetitleAndSave_ReadsBackTheSamePack()
        {
            string file = Write("pack.gvp", Gvp(Pcm(1, 2, 3)));
            var pack = new GVPFile(file);
            AssertSound(Assert.Single(pack.Sounds), 1, "HELLO", 1, "Miscellaneous", "hello", new short[] { 1, 2, 3 });
            Assert.True(pack.IsIdentifierIsAlreadyInstalled("HELLO"));

            pack.SetTitle("Renamed");
            pack.save(file);

            byte[] saved = File.ReadAllBytes(file);
            // The title is stored as UTF-16 at byte 100. Sixteen bytes hold eight characters: the
            // seven of Renamed and a terminating NUL.
            Assert.Equal("Renamed\0", Encoding.Unicode.GetString(saved, 100, 16));
            AssertSound(Assert.Single(new GVPFile(file).Sounds), 1, "HELLO", 1, "Miscellaneous", "hello", new short[] { 1, 2, 3 });
        }

        [Fact]
        public void AddEVPModification_AppendsTheCutSoundOnce()
        {
            // No XML declaration, and only the pack's one voice ("Voice 3" is voice index 0).
            string evp = Write("mod.evp", Encoding.UTF8.GetBytes("<evp:voicepack_modifications xmlns:evp=\"urn:evp\">"
                + "<evp:modification identifier=\"AC_MODEL TEST\" variation=\"2\"><evp:phrase>test model</evp:phrase><evp:voices>"
                + "<evp:voice name=\"Voice 3\"><evp:sound_segments>"
                + "<evp:segment identifier=\"HELLO\" variation=\"1\" start_sample=\"1\" end_sample=\"4\"/>"
                + "<evp:segment identifier=\"HELLO\" variation=\"1\" start_sample=\"0\" end_sample=\"2\"/>"
                + "</evp:sound_segments></evp:voice></evp:voices></evp:modification></evp:voicepack_modifications>"));
            var modification = Assert.Single(new EVPModificationFile(evp).Modifications);
            Assert.Equal(("AC_MODEL TEST", 2, "test model"), (modification.Identifier, modification.Variation, modification.Phrase));

            string file = Write("pack.gvp", Gvp(Pcm(10, 20, 30, 40, 50)));
            var source = new GVPFile(file);
            // Source and target are separate objects over the same file, so adding to the target
            // does not change the source.
            var target = new GVPFile(file);
            GVPFile.AddEVPModification(source, target, modification);
            // The second call adds nothing, and the count stays at two.
            GVPFile.AddEVPModification(source, target, modification);
            Assert.Equal(2, target.Sounds.Count);
            target.save(file);

            var sounds = new GVPFile(file).Sounds.OrderBy(s => s.ID.ID).ToList();
            Assert.Equal(2, sounds.Count);
            AssertSound(sounds[0], 1, "HELLO", 1, "Miscellaneous", "hello", new short[] { 10, 20, 30, 40, 50 });
            // From 10,20,30,40,50, the segments 1 to 4 and 0 to 2 give 20,30,40 and then 10,20, so
            // the end sample is exclusive. The new sound takes the next ID and the Aircraft Models
            // category.
            AssertSound(sounds[1], 2, "AC_MODEL TEST", 2, "Aircraft Models", "test model", new short[] { 20, 30, 40, 10, 20 });
        }
    }
}
