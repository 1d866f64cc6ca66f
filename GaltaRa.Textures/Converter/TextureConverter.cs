/*
 * Converts and resizes texture files by running the texconv.exe found under Resources\TexConv
 * beside the executing assembly. Each per-file method reads the input header through TextureFile
 * and picks texconv options from its format, compression, width and mip flag. It then hands one
 * command line to convert, which blocks until the tool exits. The directory methods walk only the
 * files directly inside one folder, filter them by extension and call the per-file methods one
 * after another. Output always goes to the source file's own folder with -y, which lets texconv
 * overwrite existing output, and a converted bitmap is deleted once its .dds sibling exists.
 */
using GaltaRa.Textures.Files;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace GaltaRa.Textures.Converter
{
    public static class TextureConverter
    {
        /// <summary>
        /// Extension matching ignores case through ToLower, so "A.BMP" and "a.dds" both qualify,
        /// while every other file is skipped without logging. Files are handled one at a time, and
        /// each conversion finishes before the next one starts.
        /// </summary>
        public static void ConvertDirectoryToBestCompression(string directoryToConvert, bool mips)
        {
            TextureLogger.log("Directory: " + directoryToConvert);
            // Directory.GetFiles with no search option lists only top-level files, so subfolders
            // are not visited.
            foreach (String file in Directory.GetFiles(directoryToConvert))
            {
                if (file.ToLower().EndsWith(".bmp") || file.ToLower().EndsWith(".dds"))
                    ConvertFileToBestCompression(file, mips);


            }
        }


        /// <summary>
        /// The branch is chosen from the header. A bitmap marked DXT1 becomes DXT1, a bitmap with
        /// any other non-NONE code becomes DXT5, and an uncompressed bitmap becomes DXT5 flipped
        /// vertically. A DDS is re-encoded in its own DXT1 or DXT5 format only when its mip state
        /// differs from the request, and a DXT3 DDS is always re-encoded as DXT5. For example, a
        /// DXT5 DDS that already has mips, called with mips=true, falls through to the last else
        /// and is only logged.
        /// </summary>
        public static void ConvertFileToBestCompression(string file, bool mips)
        {
            // The path is wrapped in quotes so that spaces in it survive, and so that convert sees
            // the leading quote and starts the tool directly.
            string texconv = "\"" + Path.Combine(new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName, "Resources", "TexConv", "texconv.exe") + "\"";
            string directory = (new System.IO.FileInfo(file)).DirectoryName;

            // The header is read once, before texconv runs, so textureFile describes the input
            // file; the success check further down still uses this BMP/DDS result.
            Files.TextureFile textureFile = new Files.TextureFile(file);

            if (textureFile.FileFormat == TextureFileFormat.BMP && textureFile.Compression == TextureFileComprassion.DXT1)
            {
                //convert to DDS
                string compressCommand;
                // With mips false the command adds "-m 1", so only one level is written; otherwise
                // no -m option is passed and texconv picks the level count.
                if (!mips)
                {
                    TextureLogger.logStackTrace(file.Split('\\').Last() + " [" + textureFile.FileFormat + " " + textureFile.Compression.ToString() + " " + textureFile.Mipmaps.ToString() + " " + textureFile.Size.ToString() + "] --> Convert to DDS DXT1 noMIP");
                    compressCommand = texconv + " -f DXT1 -sepalpha -y -m 1 -o \"" + directory + "\" \"" + file + "\"";
                }
                else
                {
                    TextureLogger.logStackTrace(file.Split('\\').Last() + " [" + textureFile.FileFormat + " " + textureFile.Compression.ToString() + " " + textureFile.Mipmaps.ToString() + " " + textureFile.Size.ToString() + "] --> Convert to DDS DXT1");
                    compressCommand = texconv + " -f DXT1 -sepalpha -y -o \"" + directory + "\" \"" + file + "\"";
                }

                convert(compressCommand);

            }
            else if (textureFile.FileFormat == TextureFileFormat.BMP && textureFile.Compression != TextureFileComprassion.NONE)
            {
                //convert to DDS
                string compressCommand;
                // Reached for a bitmap whose code is DXT3, DXT5, DX10 or BC5S, and all of these
                // are encoded as DXT5.
                if (!mips)
                {
                    TextureLogger.logStackTrace(file.Split('\\').Last() + " [" + textureFile.FileFormat + " " + textureFile.Compression.ToString() + " " + textureFile.Mipmaps.ToString() + " " + textureFile.Size.ToString() + "] --> Convert to DDS DXT5 noMIP");
                    compressCommand = texconv + " -f DXT5 -sepalpha -y -m 1 -o \"" + directory + "\" \"" + file + "\"";
                }
                else
                {
                    TextureLogger.logStackTrace(file.Split('\\').Last() + " [" + textureFile.FileFormat + " " + textureFile.Compression.ToString() + " " + textureFile.Mipmaps.ToString() + " " + textureFile.Size.ToString() + "] --> Convert to DDS DXT5");
                    compressCommand = texconv + " -f DXT5 -sepalpha -y -o \"" + directory + "\" \"" + file + "\"";
                }

                convert(compressCommand);
            }
            else if (textureFile.FileFormat == TextureFileFormat.BMP && textureFile.Compression == TextureFileComprassion.NONE)
            {
                //convert to DDS 
                string compressCommand;
                // This is the only branch that adds -vflip, so only bitmaps read as uncompressed
                // are flipped during conversion. A file whose header matched neither signature
                // keeps the default BMP/NONE values and also lands here.
                if (!mips)
                {
                    TextureLogger.logStackTrace(file.Split('\\').Last() + " [" + textureFile.FileFormat + " " + textureFile.Compression.ToString() + " " + textureFile.Mipmaps.ToString() + " " + textureFile.Size.ToString() + "] --> Convert to DDS DXT5 noMIP");
                    compressCommand = texconv + " -vflip -f DXT5 -sepalpha -y -m 1 -o \"" + directory + "\" \"" + file + "\"";
                }
                else
                {
                    TextureLogger.logStackTrace(file.Split('\\').Last() + " [" + textureFile.FileFormat + " " + textureFile.Compression.ToString() + " " + textureFile.Mipmaps.ToString() + " " + textureFile.Size.ToString() + "] --> Convert to DDS DXT5");
                    compressCommand = texconv + " -vflip -f DXT5 -sepalpha -y -o \"" + directory + "\" \"" + file + "\"";
                }

                convert(compressCommand);
            }
            else
            {
                // The mip test is true only when presence and request disagree: Mipmaps=false with
                // mips=true, or Mipmaps=true with mips=false. A DXT1 DDS that already matches the
                // request is not touched.
                if (textureFile.FileFormat == TextureFileFormat.DDS && textureFile.Compression == TextureFileComprassion.DXT1 && ((!textureFile.Mipmaps && mips) || (textureFile.Mipmaps && !mips)))
                {
                    string compressCommand;
                    if (!mips)
                    {
                        TextureLogger.logStackTrace(file.Split('\\').Last() + " [" + textureFile.FileFormat + " " + textureFile.Compression.ToString() + " " + textureFile.Mipmaps.ToString() + " " + textureFile.Size.ToString() + "] --> Convert to DDS DXT1 noMIP");
                        compressCommand = texconv + " -f DXT1 -sepalpha -y -m 1 -o \"" + directory + "\" \"" + file + "\"";
                    }
                    else
                    {
                        TextureLogger.logStackTrace(file.Split('\\').Last() + " [" + textureFile.FileFormat + " " + textureFile.Compression.ToString() + " " + textureFile.Mipmaps.ToString() + " " + textureFile.Size.ToString() + "] --> Convert to DDS DXT1");
                        compressCommand = texconv + " -f DXT1 -sepalpha -y -o \"" + directory + "\" \"" + file + "\"";
                    }

                    convert(compressCommand);
                }

                else if (textureFile.FileFormat == TextureFileFormat.DDS && textureFile.Compression == TextureFileComprassion.DXT5 && ((!textureFile.Mipmaps && mips) || (textureFile.Mipmaps && !mips)))
                {
                    string compressCommand;
                    if (!mips)
                    {
                        TextureLogger.logStackTrace(file.Split('\\').Last() + " [" + textureFile.FileFormat + " " + textureFile.Compression.ToString() + " " + textureFile.Mipmaps.ToString() + " " + textureFile.Size.ToString() + "] --> Convert to DDS DXT5 noMIP");
                        compressCommand = texconv + " -f DXT5 -sepalpha -y -m 1 -o  \"" + directory + "\" \"" + file + "\"";
                    }
                    else
                    {
                        TextureLogger.logStackTrace(file.Split('\\').Last() + " [" + textureFile.FileFormat + " " + textureFile.Compression.ToString() + " " + textureFile.Mipmaps.ToString() + " " + textureFile.Size.ToString() + "] --> Convert to DDS DXT5");
                        compressCommand = texconv + " -f DXT5 -sepalpha -y -o \"" + directory + "\" \"" + file + "\"";
                    }
                    convert(compressCommand);
                }

                else if (textureFile.FileFormat == TextureFileFormat.DDS && textureFile.Compression == TextureFileComprassion.DXT3)
                {
                    string compressCommand;
                    // Unlike the DXT1 and DXT5 cases, a DXT3 DDS is re-encoded whatever its
                    // current mip state.
                    if (!mips)
                    {
                        TextureLogger.logStackTrace(file.Split('\\').Last() + " [" + textureFile.FileFormat + " " + textureFile.Compression.ToString() + " " + textureFile.Mipmaps.ToString() + " " + textureFile.Size.ToString() + "] --> Convert to DDS DXT5 noMIP");
                        compressCommand = texconv + " -f DXT5 -sepalpha -y -m 1 -o \"" + directory + "\" \"" + file + "\"";
                    }
                    else
                    {
                        TextureLogger.logStackTrace(file.Split('\\').Last() + " [" + textureFile.FileFormat + " " + textureFile.Compression.ToString() + " " + textureFile.Mipmaps.ToString() + " " + textureFile.Size.ToString() + "] --> Convert to DDS DXT5");
                        compressCommand = texconv + " -f DXT5 -sepalpha -y -o \"" + directory + "\" \"" + file + "\"";
                    }
                    convert(compressCommand);
                }
                else
                {
                   // Every other case is only logged, and the file is left as it is. This covers a
                   // DDS coded DX10, BC5S, ATI2, Uncompressed565 or NONE, and a DXT1/DXT5 DDS
                   // whose mips already match the request.
                   TextureLogger.logStackTrace(file.Split('\\').Last() + " [" + textureFile.FileFormat + " " + textureFile.Compression.ToString() + " " + textureFile.Mipmaps.ToString() + " " + textureFile.Size.ToString() + "]");
                }

            }


            //Proof convert was successfull
            if(textureFile.FileFormat == TextureFileFormat.BMP)
            {
                // The expected output is the same path with .dds in place of .bmp. The source
                // bitmap is deleted only when that file exists.
                if (File.Exists(Path.ChangeExtension(file, ".dds")))
                {
                    TextureLogger.logStackTrace("BMP Conversion success");
                    File.Delete(file);
                }
                else
                {
                    // On failure the bitmap is kept, so the source is not deleted when texconv
                    // wrote no output; the check is meaningful only because convert waits for
                    // texconv to exit.
                    TextureLogger.logStackTrace("BMP Conversion Failed");
                }
                    
            }

        }

        /// <summary>
        /// Only .dds files directly in the folder are passed on, matched without regard to case;
        /// bitmaps are not resized here.
        /// </summary>
        public static void ReduceDirectoryTo2048Pixels(string directory, bool mips)
        {
            foreach (String file in Directory.GetFiles(directory))
            {
                if (file.ToLower().EndsWith(".dds"))
                    ReduceFileTo2048Pixels(file, mips);


            }
        }


        /// <summary>
        /// Resizes to 2048 by 2048 only when the header width is above 2048 and the compression is
        /// DXT1 or DXT5, re-encoding in that same format. Any other file is left unchanged and not
        /// logged.
        /// </summary>
        public static void ReduceFileTo2048Pixels(string file, bool mips)
        {
            string texconv = "\"" + Path.Combine(new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName, "Resources", "TexConv", "texconv.exe") + "\"";
            string directory = (new System.IO.FileInfo(file)).DirectoryName;

            // The header path is lowercased and any ".bmp" is replaced by ".dds", so a bitmap path
            // reads its converted sibling while texconv still receives the original path. For a
            // .dds path only the case changes.
            Files.TextureFile textureFile = new Files.TextureFile(file.ToLower().Replace(".bmp", ".dds"));

            // Size holds only the width, so this test ignores height and the output is forced to
            // 2048x2048 whatever the aspect ratio. For example, a 4096x2048 DXT5 texture becomes a
            // 2048x2048 DXT5.
            if (textureFile.Size > 2048)
            {
                if (textureFile.Compression == TextureFileComprassion.DXT1)
                {
                    TextureLogger.logStackTrace(file.Split('\\').Last() + " [" + textureFile.FileFormat + " " + textureFile.Compression.ToString() + " " + textureFile.Mipmaps.ToString() + " " + textureFile.Size.ToString() + "] --> Resize to 2048");
                    // "-m 1" (a single level) only when no mips are wanted.
                    string command_DXT1 = texconv + " -w 2048 -h 2048 -f DXT1 -sepalpha -y -o \"" + directory + "\" \"" + file + "\"";
                    if (!mips)
                        command_DXT1 = texconv + " -w 2048 -h 2048 -f DXT1 -sepalpha -y -m 1 -o \"" + directory + "\" \"" + file + "\"";

                    convert(command_DXT1);
                }
                else if (textureFile.Compression == TextureFileComprassion.DXT5)
                {
                    TextureLogger.logStackTrace(file.Split('\\').Last() + " [" + textureFile.FileFormat + " " + textureFile.Compression.ToString() + " " + textureFile.Mipmaps.ToString() + " " + textureFile.Size.ToString() + "] --> Resize to 2048");
                    string command_DXT5 = texconv + " -w 2048 -h 2048 -f DXT5 -sepalpha -y -o \"" + directory + "\" \"" + file + "\"";
                    if (!mips)
                        command_DXT5 = texconv + " -w 2048 -h 2048 -f DXT5 -sepalpha -y -m 1 -o \"" + directory + "\" \"" + file + "\"";

                    convert(command_DXT5);
                }

            }
        }

        /// <summary>
        /// Converts any input texconv accepts to a single-level DXT5, without reading its header
        /// first, and writes the result to the input's own folder.
        /// </summary>
        public static void ConvertImageToDDS_DXT5_NoMIPs(string filename)
        {
            string texconv = "\"" + Path.Combine(new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName, "Resources", "TexConv", "texconv.exe") + "\"";
            string directory = (new System.IO.FileInfo(filename)).Directory.FullName;

            TextureLogger.log("File: " + filename);
            TextureLogger.logStackTrace("Direct Conversion");
            TextureLogger.logStackTrace("Convert to DDS DXT5");
            convert(texconv + " -f DXT5 -sepalpha -y -m 1 -o  \"" + directory + "\" \"" + filename + "\"");
        }

        /// <summary>
        /// Always encodes DXT1; the mips argument chooses between "-m 1" and texconv's default
        /// level count.
        /// </summary>
        public static void ConvertToDDS_DXT1_MIPs(string filename, bool mips)
        {
            string texconv = "\"" + Path.Combine(new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName, "Resources", "TexConv", "texconv.exe") + "\"";
            string directory = (new System.IO.FileInfo(filename)).Directory.FullName;

            TextureLogger.log("File: " + filename);
            TextureLogger.logStackTrace("Direct Conversion");
            TextureLogger.logStackTrace("Convert to DDS DXT1");
            string command = "";
            // "-m 1" (a single level) only when no mips are wanted.
            if (mips)
                command = texconv + " -f DXT1 -sepalpha -y -o  \"" + directory + "\" \"" + filename + "\"";
            else
                command = texconv + " -f DXT1 -sepalpha -y -m 1 -o  \"" + directory + "\" \"" + filename + "\"";


            convert(command);
        }

        /// <summary>
        /// Flips the image vertically into a single-level output in the same folder, passing no -f
        /// option. The header is read only for the log line.
        /// </summary>
        public static void VFlip_Texture(string filename)
        {
            TextureFile textureFile = new TextureFile(filename);

            string texconv = "\"" + Path.Combine(new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName, "Resources", "TexConv", "texconv.exe") + "\"";

            TextureLogger.logStackTrace(filename.Split('\\').Last() + " [" + textureFile.FileFormat + " " + textureFile.Compression.ToString() + " " + textureFile.Mipmaps.ToString() + " " + textureFile.Size.ToString() + "] --> Convert to DDS DXT5");
            convert(texconv + " -vflip -y -m 1 -o \"" + (new FileInfo(filename)).DirectoryName + "\" \"" + filename + "\"");
        }

        /// <summary>
        /// Width and height go to texconv exactly as given, the output is always DXT5, and no -m
        /// option is passed. The header is read only for logging.
        /// </summary>
        public static void ReziseDDS(string filename, int width, int height)
        {
            TextureFile textureFile = new TextureFile(filename);

            string texconv = "\"" + Path.Combine(new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName, "Resources", "TexConv", "texconv.exe") + "\"";

            TextureLogger.logStackTrace(filename.Split('\\').Last() + " [" + textureFile.FileFormat + " " + textureFile.Compression.ToString() + " " + textureFile.Mipmaps.ToString() + " " + textureFile.Size.ToString() + "] --> Resize");
            convert(texconv + " -w " + width + " -h " + height + " -sepalpha -f DXT5 -y -o \"" + (new FileInfo(filename)).DirectoryName + "\" \"" + filename + "\"");
        }


        /// <summary>
        /// Runs one command line and blocks until it ends. By default the whole line is handed to
        /// cmd.exe, quoted after "/C". When the line starts with a quote, as every command built
        /// here does, the text up to the next quote becomes the program and the rest, trimmed at
        /// the start, becomes the arguments. For example, "\"T\\texconv.exe\" -y -o ..." starts
        /// T\texconv.exe with "-y -o ...".
        /// </summary>
        public static void convert(string command)
        {
            String fileName = "cmd.exe";
            String args = "/C" + "\"" + command + "\"";
            if (command != null && command.StartsWith("\""))
            {
                // run the tool directly so that paths are not interpreted by the shell
                int end = command.IndexOf('"', 1);
                // IndexOf returns -1 when no closing quote follows, and in that case the cmd.exe
                // fallback is kept.
                if (end > 0)
                {
                    fileName = command.Substring(1, end - 1);
                    args = command.Substring(end + 1).TrimStart();
                }
            }
            Process converter = new Process
            {
                StartInfo =
                {
                    CreateNoWindow=true,
                    FileName = fileName,

                    WindowStyle=ProcessWindowStyle.Hidden,
                    Arguments = args
                }
            };

            converter.Start();
            // Waiting here guarantees texconv has finished before callers continue, which the
            // bitmap existence check depends on. The exit code is not read, so a texconv failure
            // shows only as missing output.
            converter.WaitForExit();
        }

    }


}
