using System;
using System.IO;
using System.Linq;
using System.Text;

namespace GaltaRa.Tests.Sounds
{
    // Builds the small WAV and GVP files the sound tests read.
    static class SoundFiles
    {
        public static byte[] Bytes(Action<BinaryWriter> write)
        {
            var ms = new MemoryStream();
            using (var w = new BinaryWriter(ms, Encoding.ASCII, true))
                write(w);
            return ms.ToArray();
        }

        // A chunk as tag, size, body, with a pad byte after an odd-sized body.
        public static byte[] Chunk(string tag, byte[] body) => Bytes(w =>
        {
            w.Write(Encoding.ASCII.GetBytes(tag));
            w.Write(body.Length);
            w.Write(body);
            if (body.Length % 2 == 1)
                w.Write((byte)0);
        });

        public static byte[] Join(params byte[][] parts) => parts.SelectMany(p => p).ToArray();

        // RIFF/WAVE with the given chunks in order.
        public static byte[] Riff(params (string Tag, byte[] Body)[] chunks)
        {
            byte[] body = Join(chunks.Select(c => Chunk(c.Tag, c.Body)).ToArray());
            return Join(Encoding.ASCII.GetBytes("RIFF"), BitConverter.GetBytes(4 + body.Length), Encoding.ASCII.GetBytes("WAVE"), body);
        }

        // A "cue " body with one cue point in the data chunk for each ID.
        public static byte[] Cue(params int[] ids) => Bytes(w =>
        {
            w.Write(ids.Length);
            foreach (int id in ids)
            {
                w.Write(id); w.Write(0); w.Write(Encoding.ASCII.GetBytes("data")); w.Write(0); w.Write(0); w.Write(0);
            }
        });

        // A label or note body: the cue ID, then the text and its null.
        public static byte[] CueText(int id, string text) => Join(BitConverter.GetBytes(id), Encoding.ASCII.GetBytes(text + "\0"));

        public static byte[] PcmFmt => Bytes(w => { w.Write((short)1); w.Write((short)1); w.Write(11025); w.Write(22050); w.Write((short)2); w.Write((short)16); });

        public static byte[] Samples(params short[] samples) => Bytes(w => { foreach (var s in samples) w.Write(s); });

        public static byte[] Pcm(params short[] samples) => Riff(("fmt ", PcmFmt), ("data", Samples(samples)));

        // Mono MS ADPCM, 500 samples in 256-byte blocks unless given, with the 7 standard coefficient pairs.
        public static byte[] Adpcm(int sampleCount, byte[] blocks, short blockAlign = 256, short samplesPerBlock = 500) => Riff(
            ("fmt ", Bytes(w =>
            {
                w.Write((short)2); w.Write((short)1); w.Write(11025); w.Write(5632); w.Write(blockAlign); w.Write((short)4);
                w.Write((short)32); w.Write(samplesPerBlock); w.Write((short)7);
                foreach (short c in new short[] { 256, 0, 512, -256, 0, 0, 192, 64, 240, 0, 460, -208, 392, -232 })
                    w.Write(c);
            })),
            ("fact", BitConverter.GetBytes(sampleCount)),
            ("data", blocks));

        // A voicepack with one voice, one identifier HELLO (ID 1, variation 1) in category
        // Miscellaneous, and one sound with the phrase "hello" and the given WAV.
        public static byte[] Gvp(byte[] wav)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            void Str(string s) => w.Write(Encoding.Unicode.GetBytes(s + "\0"));
            uint Pos() => (uint)ms.Position;
            var h = new uint[25];
            ms.Position = 100;
            Str("Pack");
            h[3] = h[5] = Pos() - 100; h[4] = h[6] = 100;
            h[24] = Pos(); Str("Voice"); h[23] = Pos() - h[24];
            h[9] = h[12] = Pos(); h[10] = 1;
            w.Write(1u); Str("HELLO");
            h[11] = Pos() - h[12];
            uint category = Pos();
            Str("Miscellaneous");
            h[16] = Pos(); h[14] = 1;
            w.Write((1u << 4) | 1); w.Write(category);
            long pairs = Pos();
            w.Write(new byte[80]);
            h[19] = Pos(); Str("hello"); h[18] = Pos() - h[19];
            uint wavOffset = Pos();
            w.Write(wav);
            ms.Position = pairs; w.Write(h[19]); w.Write(wavOffset);
            ms.Position = 0;
            foreach (var v in h) w.Write(v);
            return ms.ToArray();
        }
    }
}
