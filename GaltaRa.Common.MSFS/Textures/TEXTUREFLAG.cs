/*
 * Declares six texture flag names, valued zero through five in declaration order.
 */
namespace GaltaRa.Common.MSFS.Textures
{
    public enum TEXTUREFLAG
    {
        FL_BITMAP_COMPRESSION = 0,
        FL_BITMAP_MIPMAP = 1,
        FL_BITMAP_TANGENT_DXT5N = 2,
        FL_BITMAP_NO_GAMMA_CORRECTION = 3,
        FL_BITMAP_QUALITY_HIGH = 4,
        FL_BITMAP_METAL_ROUGH_AO_DATA = 5,
    }
}
