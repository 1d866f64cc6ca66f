/*
 * Builds tiny DDS, BMP and TIFF files byte by byte in a per-test temp folder. It then checks what
 * TextureFile reads from their headers, how PrioValueForOCI ranks them and what TextureConverter
 * writes. The writers return the path they wrote. The conversion tests reopen the .dds expected
 * beside the source and check its compression, size and mipmaps, and whether the source is still
 * there.
 */
using GaltaRa.Textures.Converter;
using GaltaRa.Textures.Files;
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace GaltaRa.Tests.Textures
{
    /// <summary>
    /// Header reading, ranking and conversion through the texconv.exe replacement (stubs/TexConv),
    /// which the build puts into Resources/TexConv/ beside GaltaRa.Textures.dll.
    /// </summary>
    public class TextureTests : IDisposable
    {
        // lower case: the converter looks for its output under the lower-cased path
        private readonly string dir = Path.Combine(Path.GetTempPath(), "tex-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// xUnit makes a new instance for every test, so each test gets its own empty folder and
        /// names like a.dds never collide between tests.
        /// </summary>
        public TextureTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>A DDS with one level of block-compressed data of zeros.</summary>
        private string writeDDS(string name, int width, int height, string fourCC, int mipCount)
        {
            // The 128-byte header is followed by one level of 4×4 blocks, 8 bytes each for DXT1
            // and 16 otherwise, with at least one block each way; 1024×512 DXT1 gives 256 × 128 ×
            // 8 = 262144 bytes after the header.
            var data = new byte[128 + Math.Max(1, width / 4) * Math.Max(1, height / 4) * (fourCC == "DXT1" ? 8 : 16)];
            void put(int offset, int value) => BitConverter.GetBytes(value).CopyTo(data, offset);
            Encoding.ASCII.GetBytes("DDS ").CopyTo(data, 0);
            // The offsets follow the DDS header layout: size 124 at 4, height at 12, width at 16,
            // mip count at 28, pixel-format size at 76, its flags at 80, FourCC at 84 and caps at
            // 108.
            put(4, 124);
            put(8, 0x1007 | (mipCount > 1 ? 0x20000 : 0));
            put(12, height);
            put(16, width);
            put(28, mipCount);
            put(76, 32);
            put(80, 4);
            Encoding.ASCII.GetBytes(fourCC).CopyTo(data, 84);
            put(108, 0x1000);
            var file = Path.Combine(dir, name);
            File.WriteAllBytes(file, data);
            return file;
        }

        /// <summary>An uncompressed 24-bit bitmap with a colour gradient.</summary>
        private string writeBMP(string name, int size)
        {
            // Rows carry no padding, which is valid only while size × 3 is a multiple of 4; sizes
            // 64 and 32 give rows of 192 and 96 bytes.
            var pixels = new byte[size * size * 3];
            // The cast keeps only the low byte, so index 37 gives 259, which is stored as 3.
            for (int i = 0; i < pixels.Length; i++) pixels[i] = (byte)(i * 7);
            var data = new byte[54 + pixels.Length];
            void put(int offset, int value) => BitConverter.GetBytes(value).CopyTo(data, offset);
            data[0] = (byte)'B'; data[1] = (byte)'M';
            put(2, data.Length); put(10, 54); put(14, 40); put(18, size); put(22, size);
            BitConverter.GetBytes((short)1).CopyTo(data, 26);
            BitConverter.GetBytes((short)24).CopyTo(data, 28);
            put(34, pixels.Length);
            pixels.CopyTo(data, 54);
            var file = Path.Combine(dir, name);
            File.WriteAllBytes(file, data);
            return file;
        }

        [Theory]
        [InlineData("DXT1", TextureFileComprassion.DXT1)]
        [InlineData("DXT5", TextureFileComprassion.DXT5)]
        [InlineData("BC5S", TextureFileComprassion.BC5S)]
        public void ReadsDDSHeader(string fourCC, TextureFileComprassion expected)
        {
            // Only header fields are checked here, and Size is expected to be 1024 for this
            // 1024×512 texture.
            var texture = new TextureFile(writeDDS("a.dds", 1024, 512, fourCC, 11));

            Assert.Equal(TextureFileFormat.DDS, texture.FileFormat);
            Assert.Equal(expected, texture.Compression);
            Assert.Equal(1024, texture.Size);
            Assert.True(texture.Mipmaps);
        }

        [Fact]
        public void ReadsR5G6B5DDSAsUncompressed565()
        {
            var file = writeDDS("a.dds", 64, 64, "\0\0\0\0", 1);
            var data = File.ReadAllBytes(file);
            // With FourCC zeroed, the pixel format is rewritten to 16 bits with red, green and
            // blue masks: 0xF800 covers the top 5 bits, 0x07E0 the middle 6 and 0x001F the low 5.
            foreach (var (offset, value) in new[] { (80, 0x40), (88, 16), (92, 0xF800), (96, 0x07E0), (100, 0x001F) })
                BitConverter.GetBytes(value).CopyTo(data, offset);
            File.WriteAllBytes(file, data);

            Assert.Equal(TextureFileComprassion.Uncompressed565, new TextureFile(file).Compression);
        }

        [Fact]
        public void RanksDXT1WithMipsAboveDXT5AndAboveNoMips()
        {
            // same path length for all three
            int dxt1 = new TextureFile(writeDDS("a.dds", 2048, 2048, "DXT1", 12)).PrioValueForOCI(false);
            int dxt5 = new TextureFile(writeDDS("b.dds", 2048, 2048, "DXT5", 12)).PrioValueForOCI(false);
            int noMips = new TextureFile(writeDDS("c.dds", 2048, 2048, "DXT1", 1)).PrioValueForOCI(false);

            Assert.True(dxt1 > dxt5);
            Assert.True(dxt1 > noMips);
            // For a 60-character path the expected score is 13810000 + 1023 − 60 = 13810963, so
            // each extra character in the path costs one point.
            Assert.Equal(13810000 + 1023 - Path.Combine(dir, "a.dds").Length, dxt1);
        }

        [Fact]
        public void ConvertsBitmapDirectoryToDDS()
        {
            writeBMP("a.bmp", 64);

            TextureConverter.ConvertDirectoryToBestCompression(dir, true);

            var dds = new TextureFile(Path.Combine(dir, "a.dds"));
            Assert.Equal(TextureFileFormat.DDS, dds.FileFormat);
            // A bitmap is expected to become DXT5 with mipmaps at its own 64-pixel size, and with
            // true passed the .bmp is expected to be removed.
            Assert.Equal(TextureFileComprassion.DXT5, dds.Compression);
            Assert.Equal(64, dds.Size);
            Assert.True(dds.Mipmaps);
            Assert.False(File.Exists(Path.Combine(dir, "a.bmp")));
        }

        [Fact]
        public void FailedConversionKeepsTheBitmap()
        {
            var file = Path.Combine(dir, "broken.bmp");
            // The signature is followed by 60 zero bytes, so every header field is zero and the
            // conversion is expected to fail.
            File.WriteAllBytes(file, Encoding.ASCII.GetBytes("BM" + new string('\0', 60)));

            TextureConverter.ConvertFileToBestCompression(file, true);

            // A failed conversion must leave no .dds behind and must keep the source, even with
            // true passed.
            Assert.False(File.Exists(Path.Combine(dir, "broken.dds")));
            Assert.True(File.Exists(file));
        }

        [Fact]
        public void ConvertsTIFFToDXT5KeepingColourAndAlpha()
        {
            // 4x4 RGBA with unassociated alpha: two rows half-transparent yellow, two rows opaque blue;
            // one IFD of 10 entries (tag, type, count, value), bits per sample at 134, pixels at 142
            var data = new byte[142 + 64];
            void put(int offset, int value) => BitConverter.GetBytes(value).CopyTo(data, offset);
            Encoding.ASCII.GetBytes("II*\0").CopyTo(data, 0);
            put(4, 8);
            put(8, 10);
            var entries = new[] { (256, 4, 1, 4), (257, 4, 1, 4), (258, 3, 4, 134), (259, 3, 1, 1), (262, 3, 1, 2),
                (273, 4, 1, 142), (277, 3, 1, 4), (278, 4, 1, 4), (279, 4, 1, 64), (338, 3, 1, 2) };
            for (int i = 0; i < entries.Length; i++)
            {
                var (tag, type, count, value) = entries[i];
                // Each 12-byte entry packs the 2-byte tag and the 2-byte type into one
                // little-endian int. Values of up to 4 bytes sit inline, but tag 258's four shorts
                // need 8 bytes, so its value is the offset 134.
                put(10 + i * 12, tag | type << 16);
                put(14 + i * 12, count);
                put(18 + i * 12, value);
            }
            // The IFD ends at 10 + 10 × 12 = 130, and the zero bytes after it mean there is no
            // further IFD.
            for (int i = 0; i < 4; i++) data[134 + i * 2] = 8;
            for (int p = 0; p < 16; p++)
                (p < 8 ? new byte[] { 255, 255, 0, 128 } : new byte[] { 0, 0, 255, 255 }).CopyTo(data, 142 + p * 4);
            var file = Path.Combine(dir, "temp.tiff");
            File.WriteAllBytes(file, data);

            TextureConverter.ConvertImageToDDS_DXT5_NoMIPs(file);

            Assert.Equal(TextureFileComprassion.DXT5, new TextureFile(Path.Combine(dir, "temp.dds")).Compression);
            using (var image = Pfim.Dds.Create(new MemoryStream(File.ReadAllBytes(Path.Combine(dir, "temp.dds"))), new Pfim.PfimConfig()))
            {
                // B, G, R, A
                Assert.Equal(new byte[] { 0, 255, 255, 128 }, image.Data.Take(4));
                // Pfim gives 4 bytes per pixel, so bytes 60–63 are pixel 15 in the opaque blue
                // rows; both colours and both alphas must come back exactly.
                Assert.Equal(new byte[] { 255, 0, 0, 255 }, image.Data.Skip(60).Take(4));
            }
        }

        [Fact]
        public void MipsAreMadeWhenAsked()
        {
            TextureConverter.ConvertToDDS_DXT1_MIPs(writeBMP("a.bmp", 32), true);
            var dxt1 = new TextureFile(Path.Combine(dir, "a.dds"));
            Assert.Equal(TextureFileComprassion.DXT1, dxt1.Compression);
            Assert.True(dxt1.Mipmaps);

            // A 4096×16 DXT1 file without mips is expected to be rewritten in place at Size 2048
            // and to gain mipmaps.
            TextureConverter.ReduceFileTo2048Pixels(writeDDS("big.dds", 4096, 16, "DXT1", 1), true);
            var reduced = new TextureFile(Path.Combine(dir, "big.dds"));
            Assert.Equal(2048, reduced.Size);
            Assert.True(reduced.Mipmaps);
        }
    }
}
