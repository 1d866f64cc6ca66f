// Stand-in for the 3D model converter (GaltaRa.ModelConverter): it does not convert, it copies the source model so callers proceed.
using System.IO;

namespace GaltaRa.ModelConverter
{
    public static class ModelConverter
    {
        /// <summary>
        /// Writes the model of sourceMDL to targetMDL. The real converter rewrites the model with
        /// the conversion and operator files; this stand-in ignores them and copies.
        /// </summary>
        public static void ConvertMDLToMDL(string sourceMDL, string conversionFile, string operatorFile, string targetMDL)
        {
            if (!File.Exists(sourceMDL))
            {
                throw new FileNotFoundException("Model not found", sourceMDL);
            }
            string dir = Path.GetDirectoryName(targetMDL);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
            File.Copy(sourceMDL, targetMDL, true);
        }
    }
}
