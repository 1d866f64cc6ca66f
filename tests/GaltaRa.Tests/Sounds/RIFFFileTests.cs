/*
 * Feeds hand-built RIFF WAVE byte arrays from the SoundFiles helpers to RIFFFile.Read. It checks
 * the decoded samples, the parsed cue label list and what Save writes. The PCM cases vary the
 * order, case, length and padding of the chunks around the data chunk. The ADPCM cases check that
 * a saved file reads back with the right sample count and close values.
 */
using System;
using System.Linq;
using System.Text;
using GaltaRa.Common.FlightSimulator.Sounds.ATC.WAV;
using Xunit;
using static GaltaRa.Tests.Sounds.SoundFiles;

namespace GaltaRa.Tests.Sounds
{
    public class RIFFFileTests
    {
        [Fact]
        public void Pcm_SavesWhatItReads()
        {
            // Zero and the 16-bit extremes must survive, and the saved bytes must equal the input
            // exactly.
            byte[] wav = Pcm(0, 1000, -1000, 32767, -32768);
            var file = new RIFFFile();
            file.Read(wav);
            Assert.Equal(new short[] { 0, 1000, -1000, 32767, -32768 }, file.data);
            Assert.Equal(wav, file.Save());
        }

        [Fact]
        public void Pcm_DataAfterCueAndLabelList_IsRead()
        {
            var file = new RIFFFile();
            // The cue chunk holds one cue point into the data chunk, and a lower-case list chunk
            // carries an adtl label. The data chunk comes after both.
            file.Read(Riff(("fmt ", PcmFmt),
                ("cue ", Bytes(w => { w.Write(1); w.Write(1); w.Write(0); w.Write(Encoding.ASCII.GetBytes("data")); w.Write(0); w.Write(0); w.Write(0); })),
                ("list", Bytes(w => { w.Write(Encoding.ASCII.GetBytes("adtllabl")); w.Write(8); w.Write(1); w.Write(Encoding.ASCII.GetBytes("abc\0")); })),
                ("data", Samples(5, 6, 7))));
            Assert.Equal(new short[] { 5, 6, 7 }, file.data);
        }

        [Fact]
        public void Pcm_LongFmtAndInfoListBeforeData_IsReadAndSaved()
        {
            var file = new RIFFFile();
            // The fmt chunk is two bytes longer than the plain PCM one, and an INFO list comes
            // before the data. Reading the saved bytes again must give the same samples.
            file.Read(Riff(("fmt ", PcmFmt.Concat(new byte[2]).ToArray()),
                ("LIST", Encoding.ASCII.GetBytes("INFOINAM\u0006\0\0\0abcde\0")),
                ("data", Samples(5, 6, 7))));
            Assert.Equal(new short[] { 5, 6, 7 }, file.data);

            var again = new RIFFFile();
            again.Read(file.Save());
            Assert.Equal(file.data, again.data);
        }

        [Fact]
        public void Pcm_OddSizedChunkBeforeData_IsSteppedOverWithItsPadByte()
        {
            var file = new RIFFFile();
            // RIFF chunks are padded to an even length, so the five-byte chunk is followed by a
            // pad byte that must be skipped before data is found.
            file.Read(Riff(("fmt ", PcmFmt), ("junk", new byte[5]), ("data", Samples(5, 6, 7))));
            Assert.Equal(new short[] { 5, 6, 7 }, file.data);
        }

        [Fact]
        public void Pcm_ListWithOddLabelTextAndNote_ReadsEachEntry()
        {
            var file = new RIFFFile();
            // The 21-byte ltxt entry has an odd size and is not kept. The note after it must still
            // be reached past its pad byte.
            file.Read(Riff(("fmt ", PcmFmt), ("cue ", Cue(1, 2)),
                ("list", Join(Encoding.ASCII.GetBytes("adtl"), Chunk("labl", CueText(1, "ab")), Chunk("ltxt", new byte[21]), Chunk("note", CueText(2, "cd")))),
                ("data", Samples(5, 6, 7))));
            var entries = file.AssociatedDataListChunk.Chunks;
            Assert.Equal(2, entries.Count);
            Assert.Equal("ab", Assert.IsType<LabelChunk>(entries[0]).Text);
            Assert.Equal("cd", Assert.IsType<NoteChunk>(entries[1]).Text);
            Assert.Equal(new short[] { 5, 6, 7 }, file.data);
        }

        [Fact]
        public void Pcm_UppercaseLabelListThenInfoList_KeepsTheLabel()
        {
            var file = new RIFFFile();
            // Here the data chunk comes first, and the adtl LIST is followed by an INFO LIST. The
            // later list must not replace the label list.
            file.Read(Riff(("fmt ", PcmFmt), ("data", Samples(5, 6, 7)), ("cue ", Cue(1)),
                ("LIST", Join(Encoding.ASCII.GetBytes("adtl"), Chunk("labl", CueText(1, "abc")))),
                ("LIST", Encoding.ASCII.GetBytes("INFOINAM\u0006\0\0\0abcde\0"))));
            Assert.Equal("abc", Assert.IsType<LabelChunk>(Assert.Single(file.AssociatedDataListChunk.Chunks)).Text);
        }

        [Fact]
        public void Adpcm_OtherBlockSize_SavesWhatReadsBack()
        {
            var file = new RIFFFile();
            // The saved file must read back as 1012 samples of silence.
            file.Read(Adpcm(1012, new byte[512], 512, 1012));
            var again = new RIFFFile();
            again.Read(file.Save());
            Assert.Equal(new short[1012], again.data);
        }

        [Fact]
        public void Adpcm_LoudInputEncodesSoItDecodesClose()
        {
            var file = new RIFFFile();
            file.Read(Adpcm(2, new byte[256]));
            // i / 20 % 2 flips between the two 16-bit extremes every 20 samples, which makes 25
            // full periods in 1000 samples.
            var square = Enumerable.Range(0, 1000).Select(i => i / 20 % 2 == 0 ? (short)32767 : (short)-32768).ToArray();
            // Replacing data makes Save encode these samples in the format that was read above.
            file.data = square;

            var again = new RIFFFile();
            again.Read(file.Save());
            Assert.Equal(square.Length, again.data.Length);
            // A full-scale square wave jumps further than ADPCM can follow; the encoder must clamp
            // its rebuilt value as the decoder does, or it wraps and runs away from the decoder.
            Assert.True(square.Zip(again.data, (a, b) => Math.Abs(a - b)).Average() < 5000);
        }
    }
}
