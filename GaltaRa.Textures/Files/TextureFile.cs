/*
 * Identifies a texture file from its first bytes and exposes its format, compression, a
 * width-based Size and a mipmap flag. All of these are filled once by readHeader during
 * construction. Bitmaps are recognised by "BM" and DDS files by "DDS", and each branch reads fixed
 * byte offsets from the whole file loaded into memory. PrioValueForOCI then combines these
 * properties with substrings of the path into one integer, built digit by digit.
 */
using System;
using System.Drawing;
using System.Linq;

namespace GaltaRa.Textures.Files
{
    public enum TextureFileFormat
    {
        BMP, DDS, TGA
    }
    public enum TextureFileComprassion
    {
        NONE, DXT1, DXT3, DXT5, DX10, BC5S, ATI2, Uncompressed565
    }

    public class TextureFile
    {
        /// <summary>
        /// Set once in the constructor; readHeader and PrioValueForOCI both use its full path.
        /// </summary>
        public System.IO.FileInfo fileinfo { get; private set; }

        public TextureFileFormat FileFormat { get; protected set; }
        public TextureFileComprassion Compression { get; protected set; }
        public bool Mipmaps { get; protected set; }
        /// <summary>
        /// For a bitmap this is the 16-bit value at offsets 18-19; for a DDS it is the Int32 at
        /// offset 16, which the DDS header defines as the width. Height is not kept.
        /// </summary>
        public int Size { get; protected set; }
        public Bitmap Bitmap { get; protected set; }

        /// <summary>
        /// The header is parsed immediately, so read errors from File.ReadAllBytes surface from the
        /// constructor.
        /// </summary>
        public TextureFile(string path)
        {
            fileinfo = new System.IO.FileInfo(path);

            readHeader();
        }

        private void readHeader()
        {
            // If neither signature matches, no property is set, so FileFormat keeps its default
            // BMP and Compression stays NONE.
            byte[] fileData = System.IO.File.ReadAllBytes(fileinfo.FullName);

            if (fileData[0] == 0x42 && fileData[1] == 0x4D)
            {
                //BMP
                FileFormat = TextureFileFormat.BMP;
                string value;

                //Compression
                int flag = BitConverter.ToInt32(fileData, 30);
                switch (flag)
                {
                    case 0x31545844: //DXT1
                        Compression = TextureFileComprassion.DXT1;
                        break;
                    case 0x33545844: //DXT3
                        Compression = TextureFileComprassion.DXT3;
                        break;
                    case 0x35545844: //DXT5
                        Compression = TextureFileComprassion.DXT5;
                        break;
                    case 0x30315844: //DX10
                        Compression = TextureFileComprassion.DX10;
                        break;
                    case 0x53354342: //BC5S
                        Compression = TextureFileComprassion.BC5S;
                        break;
                    default:
                        Compression = TextureFileComprassion.NONE;
                        break;
                }

                //Size
                value = BitConverter.ToString(fileData, 19, 1);
                value += BitConverter.ToString(fileData, 18, 1);
                Size = int.Parse(value, System.Globalization.NumberStyles.HexNumber);

                //Mips
                value = BitConverter.ToString(fileData, 5, 1);
                value += BitConverter.ToString(fileData, 4, 1);
                value += BitConverter.ToString(fileData, 3, 1);
                value += BitConverter.ToString(fileData, 2, 1);
                flag = int.Parse(value, System.Globalization.NumberStyles.HexNumber) / 1000;
                switch (flag)
                {
                    case 559:
                        Mipmaps = true;
                        break;
                    case 139:
                        Mipmaps = true;
                        break;
                    case 2236:
                        Mipmaps = true;
                        break;
                    case 1118:
                        Mipmaps = true;
                        break;
                    case 8947:
                        Mipmaps = true;
                        break;
                    case 34:
                        Mipmaps = true;
                        break;
                    case 279:
                        Mipmaps = true;
                        break;
                    case 69:
                        Mipmaps = true;
                        break;
                    case 17:
                        Mipmaps = true;
                        break;
                }
            }
            else if (fileData[0] == 0x44 && fileData[1] == 0x44 && fileData[2] == 0x53)
            {
                //DDS
                FileFormat = TextureFileFormat.DDS;

                // Most values read in this branch are not used afterwards. Only the width at
                // offset 16, the mip count at 28, the code at 84, and the bit count and masks at
                // 88-100 set properties.
                int iHeaderSize = BitConverter.ToInt32(fileData, 4);
                int iFlags = BitConverter.ToInt32(fileData, 8);
                int iHeight = BitConverter.ToInt32(fileData, 12);
                Size = BitConverter.ToInt32(fileData, 16);
                int iPitchOrLinearSize = BitConverter.ToInt32(fileData, 20);

                int iDepth = BitConverter.ToInt32(fileData, 24);
                int imipMapCount = BitConverter.ToInt32(fileData, 28);
                // A count of 0 or 1 leaves Mipmaps false.
                if (imipMapCount > 1)
                {
                    Mipmaps = true;
                }

                int iReserved1 = BitConverter.ToInt32(fileData, 32);
                int iReserved2 = BitConverter.ToInt32(fileData, 36);
                int iReserved3 = BitConverter.ToInt32(fileData, 40);
                int iReserved4 = BitConverter.ToInt32(fileData, 44);
                int iReserved5 = BitConverter.ToInt32(fileData, 48);
                int iReserved6 = BitConverter.ToInt32(fileData, 52);
                int iReserved7 = BitConverter.ToInt32(fileData, 56);
                int iReserved8 = BitConverter.ToInt32(fileData, 60);
                int iReserved9 = BitConverter.ToInt32(fileData, 64);
                int iReserved10 = BitConverter.ToInt32(fileData, 68);
                int iReserved11 = BitConverter.ToInt32(fileData, 72);


                int iPixelFormatSize = BitConverter.ToInt32(fileData, 76);
                int iPixelFormatFlags = BitConverter.ToInt32(fileData, 80);
                int iFourCC = BitConverter.ToInt32(fileData, 84);
                // The Int32 at offset 84 is matched against the same four-byte codes as the bitmap
                // branch, and ATI2. An unmatched code leaves Compression at NONE.
                switch (iFourCC)
                {
                    case 0x31545844:
                        Compression = TextureFileComprassion.DXT1;
                        break;
                    case 0x33545844:
                        Compression = TextureFileComprassion.DXT3;
                        break;
                    case 0x35545844:
                        Compression = TextureFileComprassion.DXT5;
                        break;
                    case 0x30315844:
                        Compression = TextureFileComprassion.DX10;
                        break;
                    case 0x53354342: //BC5S
                        Compression = TextureFileComprassion.BC5S;
                        break;
                    case 0x32495441: //ATI2
                        Compression = TextureFileComprassion.ATI2;
                        break;
                }


                int iRGBBitCount = BitConverter.ToInt32(fileData, 88);
                int iRBitMask = BitConverter.ToInt32(fileData, 92);
                int iGBitMask = BitConverter.ToInt32(fileData, 96);
                int iBBitMask = BitConverter.ToInt32(fileData, 100);
                // 16 bits per pixel with the masks F800, 07E0, 001F: uncompressed R5G6B5.
                if (iRGBBitCount == 16 && iRBitMask == 0xF800 && iGBitMask == 0x07E0 && iBBitMask == 0x001F)
                {
                    // This check runs after the code switch, so it replaces any compression found
                    // there.
                    Compression = TextureFileComprassion.Uncompressed565;
                }
                int iABitMask = BitConverter.ToInt32(fileData, 104);
                int iCaps = BitConverter.ToInt32(fileData, 108);
                int iCaps2 = BitConverter.ToInt32(fileData, 112);
                int iCaps3 = BitConverter.ToInt32(fileData, 116);
                int iCaps4 = BitConverter.ToInt32(fileData, 120);
                int iReserved12 = BitConverter.ToInt32(fileData, 124);
            }

        }

        /// <summary>
        /// Builds a decimal string digit by digit and then parses it; path matching ignores case.
        /// The digits, in order, are: "1" for a path with both "dynamic lights on" and "all
        /// textures", "2" for only the first, nothing otherwise; with forMSFS, "1" for ".png.dds"
        /// else "0"; then format, compression, size, mips, and 1023 minus the path length padded to
        /// four digits. Example: a DDS DXT1, width 2048, with mips, forMSFS false, no night text,
        /// 60-character path gives "1"+"3"+"8"+"1"+"0963" = 13810963.
        /// </summary>
        public int PrioValueForOCI(bool forMSFS)
        {
            string sResult = "";

            if (fileinfo.FullName.ToLower().Contains("dynamic lights on") && fileinfo.FullName.ToLower().Contains("all textures")) // all night textures
            {
                sResult += "1";
            }
            else if (fileinfo.FullName.ToLower().Contains("dynamic lights on")) // only some night textures
            {
                sResult += "2";
            }

            if (forMSFS)
            {
                if (fileinfo.FullName.ToLower().Contains(".png.dds"))
                {
                    sResult += "1";
                }
                else
                {
                    sResult += "0";
                }
            }

            // A TGA format adds no digit here, so the resulting number has one digit fewer.
            switch (FileFormat)
            {
                case TextureFileFormat.BMP:
                    sResult += "0";  //In MSFS should not be a used format. The Textures must converted to DDS. In P3D not needed
                    break;
                case TextureFileFormat.DDS:
                    sResult += "1";
                    break;

                default:
                    break;
            }

            // NONE gives "1" for a DDS and "3" for a bitmap. Compression codes other than the four
            // listed add no digit.
            switch (Compression)
            {
                case TextureFileComprassion.NONE:
                    if (FileFormat == TextureFileFormat.DDS) //Uncompresst DDS
                        sResult += "1";
                    else //BMP
                        sResult += "3";
                    break;
                case TextureFileComprassion.DXT1:
                    if (FileFormat == TextureFileFormat.DDS)
                        sResult += "3";
                    else
                        sResult += "0";
                    break;
                case TextureFileComprassion.DXT3:
                    if (FileFormat == TextureFileFormat.DDS)
                        sResult += "0";
                    else
                        sResult += "0";
                    break;
                case TextureFileComprassion.DXT5:
                    if (FileFormat == TextureFileFormat.DDS)
                        sResult += "2";
                    else
                        sResult += "0";
                    break;
                default:
                    break;
            }

            // Only these four widths map to a digit; any other width, such as 256 or 8192, adds
            // "0".
            switch (Size)
            {
                case 512:
                    sResult += "6";
                    break;
                case 1024:
                    sResult += "7";
                    break;
                case 2048:
                    sResult += "8";
                    break;
                case 4096:
                    sResult += "9";
                    break;
                default:
                    sResult += "0";
                    break;
            }

            if (Mipmaps)
            {
                sResult += "1";
            }
            else
            {
                sResult += "0";
            }

            // Shorter paths give larger values: a 60-character path gives 963, padded to "0963".
            // The padding keeps this part at four digits for paths of up to 1023 characters.
            sResult += (1023 - (fileinfo.FullName.Length)).ToString().PadLeft(4, '0');

            return int.Parse(sResult);
        }
    }
}
