using System;
using System.IO;
using System.Text.Json;

namespace GaltaRa.Common.MSFS2020.Textures
{
	/// <summary>
	/// Values are positional from zero; reordering members changes any stored numeric value.
	/// </summary>
	public enum TEXTUREFLAG
	{
		FL_BITMAP_COMPRESSION = 0,
		FL_BITMAP_MIPMAP = 1,
		FL_BITMAP_TANGENT_DXT5N = 2,
		FL_BITMAP_NO_GAMMA_CORRECTION = 3,
		FL_BITMAP_QUALITY_HIGH = 4,
		FL_BITMAP_METAL_ROUGH_AO_DATA = 5,
		NOBC7HWCOMPRESSION,
		USE_MIP_FILTER,
		MANUAL_MIPS,
		G,
		Q,
	}

	/// <summary>
	/// Texture settings file; Version defaults to 2 and Flags may be null, which serializes as null
	/// rather than an empty array.
	/// </summary>
	public class TextureJson
	{
		/// <summary>
		/// optional SOURCE DATE that will be used to double check against Asset source bitmap - which will force auto regneration in case of mismatch
		/// </summary>
		public long SourceFileDate { get; set; }
		/// <summary>
		/// (EMISS_SPEC_MAP_IS_EMISS, EMISS_SPEC_MAP_IS_SPEC, NORMAL_MAP_IS_xGBR, HEIGHT_MAP_IS_DISPLACEMENT)
		/// </summary>
		public string[] Flags { get; set; }
		/// <summary>
		/// Set to "true" if a _transp file was detected
		/// </summary>
		public bool HasTransp { get; set; }
		/// <summary>
		/// Json Version.
		/// </summary>
		public int Version { get; set; } = 2;

		/// <summary>
		/// Only for Serialization, do not use.
		/// </summary>
		public TextureJson() {}

		public void Save(string filename)
		{
			// JsonSerializer escapes a backslash as two characters, so replacing every doubled
			// backslash turns Windows paths into forward-slash paths in the written JSON.
			var json = JsonSerializer.Serialize(this, new JsonSerializerOptions());
			// Clean up the path separators
			json = json.Replace("\\\\", "/");
			File.WriteAllText(filename, json);
		}
	}
}
