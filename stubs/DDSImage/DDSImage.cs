// Replacement for the DDS decoder (GaltaRa.Textures.Files.DDSImage): hands the decoding on to Pfim.
using Pfim;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace GaltaRa.Textures.Files
{
    /// <summary>
    /// A decoded .dds texture as a 32 bit ARGB bitmap
    /// </summary>
    public class DDSImage
    {
        public Bitmap BitmapImage { get; private set; }

        /// <summary>
        /// Decodes the bytes of a .dds file with the file's own alpha
        /// </summary>
        public DDSImage(byte[] data) : this(data, -1)
        {
        }

        /// <summary>
        /// Decodes the file. A baseAlpha of 0 to 255 replaces the alpha of every pixel, -1 keeps
        /// the file's alpha.
        /// </summary>
        public DDSImage(string path, int baseAlpha) : this(File.ReadAllBytes(path), baseAlpha)
        {
        }

        private DDSImage(byte[] data, int baseAlpha)
        {
            if (data.Length < 4 || data[0] != 'D' || data[1] != 'D' || data[2] != 'S' || data[3] != ' ')
            {
                throw new NotADDSImageException();
            }
            using (IImage image = Dds.Create(new MemoryStream(data), new PfimConfig()))
            {
                BitmapImage = toBitmap(image, baseAlpha);
            }
        }

        private static Bitmap toBitmap(IImage image, int baseAlpha)
        {
            int bytesPerPixel;
            switch (image.Format)
            {
                case Pfim.ImageFormat.Rgba32:
                    bytesPerPixel = 4;
                    break;
                case Pfim.ImageFormat.Rgb24:
                    bytesPerPixel = 3;
                    break;
                default:
                    throw new UnknownFileFormatException();
            }

            // Pfim gives the pixels in B, G, R(, A) order, the order of Format32bppArgb
            byte[] argb = new byte[image.Width * image.Height * 4];
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    int src = y * image.Stride + x * bytesPerPixel;
                    int dst = (y * image.Width + x) * 4;
                    argb[dst] = image.Data[src];
                    argb[dst + 1] = image.Data[src + 1];
                    argb[dst + 2] = image.Data[src + 2];
                    byte alpha = bytesPerPixel == 4 ? image.Data[src + 3] : (byte)255;
                    argb[dst + 3] = baseAlpha >= 0 ? (byte)Math.Min(baseAlpha, 255) : alpha;
                }
            }

            Bitmap bitmap = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
            BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < image.Height; y++)
            {
                Marshal.Copy(argb, y * image.Width * 4, bits.Scan0 + y * bits.Stride, image.Width * 4);
            }
            bitmap.UnlockBits(bits);
            return bitmap;
        }
    }
}
