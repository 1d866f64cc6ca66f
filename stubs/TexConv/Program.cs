// Stand-in for texconv.exe (the DirectXTex texture converter): encodes BMP/DDS/PNG/TGA/TIFF textures to DDS with BCnEncoder.Net.
using System;
using System.Collections.Generic;
using System.IO;
using BCnEncoder.Decoder;
using BCnEncoder.Encoder;
using BCnEncoder.Shared;
using BCnEncoder.Shared.ImageFiles;
using BitMiracle.LibTiff.Classic;
using StbImageSharp;

namespace TexConv
{
    /// <summary>
    /// Takes the options GaltaRa.Textures passes: -f DXT1|DXT3|DXT5 (default: keep the DDS format,
    /// otherwise uncompressed), -m 1 (a single level; absent: full chain), -w/-h size, -vflip, -o output
    /// folder, -y overwrite, -sepalpha (accepted). Writes &lt;name&gt;.dds per input file; exit code 1
    /// when a file fails.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string format = null, outDir = null;
            int mips = 0, width = 0, height = 0;
            bool vflip = false, overwrite = false;
            List<string> files = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i].ToLower())
                {
                    case "-f": format = args[++i].ToUpper(); break;
                    // Here any value other than 1 gives the full mip chain (see GenerateMipMaps),
                    // whereas texconv's -m sets the exact number of levels, with 0 meaning the
                    // full chain.
                    case "-m": mips = int.Parse(args[++i]); break;
                    case "-w": width = int.Parse(args[++i]); break;
                    case "-h": height = int.Parse(args[++i]); break;
                    case "-o": outDir = args[++i]; break;
                    case "-vflip": vflip = true; break;
                    case "-y": overwrite = true; break;
                    // Accepted and ignored here. In texconv it makes resizing and mipmap
                    // generation treat the alpha channel separately from the colour channels.
                    case "-sepalpha": break;
                    default:
                        if (args[i].StartsWith("-")) { Console.Error.WriteLine("Unknown option: " + args[i]); return 1; }
                        files.Add(args[i]);
                        break;
                }
            }

            int result = 0;
            foreach (string file in files)
            {
                try
                {
                    string target = Path.Combine(outDir ?? Path.GetDirectoryName(Path.GetFullPath(file)), Path.GetFileNameWithoutExtension(file) + ".dds");
                    if (File.Exists(target) && !overwrite)
                    {
                        Console.Error.WriteLine("Skipping " + file + ": " + target + " exists (use -y)");
                        continue;
                    }
                    CompressionFormat sourceFormat;
                    int w, h;
                    ColorRgba32[] pixels = load(File.ReadAllBytes(file), out w, out h, out sourceFormat);
                    if (vflip) { pixels = flip(pixels, w, h); }
                    if ((width > 0 && width != w) || (height > 0 && height != h))
                    {
                        pixels = resize(pixels, w, h, width > 0 ? width : w, height > 0 ? height : h);
                        w = width > 0 ? width : w;
                        h = height > 0 ? height : h;
                    }

                    BcEncoder encoder = new BcEncoder(toFormat(format, sourceFormat));
                    encoder.OutputOptions.Quality = CompressionQuality.Balanced;
                    encoder.OutputOptions.GenerateMipMaps = mips != 1;
                    byte[] rgba = new byte[pixels.Length * 4];
                    for (int p = 0; p < pixels.Length; p++)
                    {
                        rgba[p * 4] = pixels[p].r; rgba[p * 4 + 1] = pixels[p].g; rgba[p * 4 + 2] = pixels[p].b; rgba[p * 4 + 3] = pixels[p].a;
                    }
                    DdsFile dds = encoder.EncodeToDds(rgba, w, h, PixelFormat.Rgba32);
                    using (FileStream fs = File.Create(target))
                    {
                        dds.Write(fs);
                    }
                    Console.WriteLine("reading " + file + " writing " + target);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("FAILED " + file + ": " + e.Message);
                    result = 1;
                }
            }
            return result;
        }

        static CompressionFormat toFormat(string format, CompressionFormat sourceFormat)
        {
            switch (format)
            {
                case null: return sourceFormat;
                case "DXT1": return CompressionFormat.Bc1WithAlpha;
                case "DXT3": return CompressionFormat.Bc2;
                case "DXT5": return CompressionFormat.Bc3;
                // Only DXT1, DXT3 and DXT5 are known here. Any other -f name, such as BC7_UNORM,
                // which texconv accepts, fails that file and sets exit code 1.
                default: throw new NotSupportedException("format " + format);
            }
        }

        /// <summary>
        /// DDS through BCnEncoder, the flight-simulator bitmap whose pixel data are DXT blocks
        /// (FourCC in biCompression), a 32-bit RGBA TIFF through LibTiff.NET, any other image through
        /// StbImageSharp.
        /// </summary>
        static ColorRgba32[] load(byte[] data, out int w, out int h, out CompressionFormat format)
        {
            if (data.Length > 4 && data[0] == 'D' && data[1] == 'D' && data[2] == 'S')
            {
                DdsFile dds = DdsFile.Load(new MemoryStream(data));
                w = (int)dds.header.dwWidth;
                h = (int)dds.header.dwHeight;
                format = fourCC(BitConverter.ToInt32(data, 84), CompressionFormat.Rgba);
                return new BcDecoder().Decode(dds);
            }
            if (data.Length > 54 && data[0] == 'B' && data[1] == 'M' && fourCC(BitConverter.ToInt32(data, 30), CompressionFormat.Unknown) != CompressionFormat.Unknown)
            {
                format = fourCC(BitConverter.ToInt32(data, 30), CompressionFormat.Unknown);
                w = BitConverter.ToInt32(data, 18);
                h = Math.Abs(BitConverter.ToInt32(data, 22));
                int offset = BitConverter.ToInt32(data, 10);
                byte[] blocks = new byte[data.Length - offset];
                Array.Copy(data, offset, blocks, 0, blocks.Length);
                return new BcDecoder().DecodeRaw(blocks, w, h, format);
            }
            if (data.Length > 4 && ((data[0] == 'I' && data[1] == 'I') || (data[0] == 'M' && data[1] == 'M')))
            {
                // scanlines as stored: ReadRGBAImage would premultiply the unassociated alpha
                using (Tiff tiff = Tiff.ClientOpen("tiff", "r", new MemoryStream(data), new TiffStream()))
                {
                    w = tiff.GetField(TiffTag.IMAGEWIDTH)[0].ToInt();
                    h = tiff.GetField(TiffTag.IMAGELENGTH)[0].ToInt();
                    format = CompressionFormat.Rgba;
                    ColorRgba32[] rgba = new ColorRgba32[w * h];
                    byte[] line = new byte[tiff.ScanlineSize()];
                    for (int y = 0; y < h; y++)
                    {
                        tiff.ReadScanline(line, y);
                        for (int x = 0; x < w; x++)
                        {
                            rgba[y * w + x] = new ColorRgba32(line[x * 4], line[x * 4 + 1], line[x * 4 + 2], line[x * 4 + 3]);
                        }
                    }
                    return rgba;
                }
            }
            ImageResult image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            w = image.Width;
            h = image.Height;
            format = CompressionFormat.Rgba;
            ColorRgba32[] pixels = new ColorRgba32[w * h];
            for (int p = 0; p < pixels.Length; p++)
            {
                pixels[p] = new ColorRgba32(image.Data[p * 4], image.Data[p * 4 + 1], image.Data[p * 4 + 2], image.Data[p * 4 + 3]);
            }
            return pixels;
        }

        static CompressionFormat fourCC(int code, CompressionFormat other)
        {
            switch (code)
            {
                case 0x31545844: return CompressionFormat.Bc1WithAlpha; // DXT1
                case 0x33545844: return CompressionFormat.Bc2; // DXT3
                case 0x35545844: return CompressionFormat.Bc3; // DXT5
                default: return other;
            }
        }

        static ColorRgba32[] flip(ColorRgba32[] pixels, int w, int h)
        {
            ColorRgba32[] result = new ColorRgba32[pixels.Length];
            for (int y = 0; y < h; y++)
            {
                Array.Copy(pixels, y * w, result, (h - 1 - y) * w, w);
            }
            return result;
        }

        /// <summary>Bilinear resampling.</summary>
        static ColorRgba32[] resize(ColorRgba32[] pixels, int w, int h, int nw, int nh)
        {
            ColorRgba32[] result = new ColorRgba32[nw * nh];
            for (int y = 0; y < nh; y++)
            {
                float sy = Math.Clamp((y + 0.5f) * h / nh - 0.5f, 0, h - 1);
                int y0 = (int)sy, y1 = Math.Min(y0 + 1, h - 1);
                float fy = sy - y0;
                for (int x = 0; x < nw; x++)
                {
                    float sx = Math.Clamp((x + 0.5f) * w / nw - 0.5f, 0, w - 1);
                    int x0 = (int)sx, x1 = Math.Min(x0 + 1, w - 1);
                    float fx = sx - x0;
                    ColorRgba32 a = pixels[y0 * w + x0], b = pixels[y0 * w + x1], c = pixels[y1 * w + x0], d = pixels[y1 * w + x1];
                    Func<byte, byte, byte, byte, byte> mix = (p, q, r, s) => (byte)Math.Round((p * (1 - fx) + q * fx) * (1 - fy) + (r * (1 - fx) + s * fx) * fy);
                    result[y * nw + x] = new ColorRgba32(mix(a.r, b.r, c.r, d.r), mix(a.g, b.g, c.g, d.g), mix(a.b, b.b, c.b, d.b), mix(a.a, b.a, c.a, d.a));
                }
            }
            return result;
        }
    }
}
