/*
 * Category lists the component kinds an add-on may declare, of which P3DConfig reads Scenery and
 * SimObjects, and Type lists three scopes.
 */
namespace GaltaRa.Common.Prepar3D.Addons
{
    public enum Category
    {
        Autogen,
        DLL,
        EXE,
        Effects,
        Gauges,
        Sound,
        Scaleform,
        Scenarios,
        Scenery,
        Scripts,
        ShadersHLSL,
        SimObjects,
        Texture,
        Weather,
    }
    public enum Type 
    {
        UI,
        Global,
        World
    }
}
