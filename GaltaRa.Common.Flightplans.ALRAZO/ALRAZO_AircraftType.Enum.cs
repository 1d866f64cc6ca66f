/*
 * Aircraft categories; saved files store the member name, so renaming a member changes the file
 * format.
 */
namespace GaltaRa.Common.Flightplans.ALRAZO
{

    public enum ALRAZO_AircraftType
    {
        AIRPLANE = 1,
        MIXEDSEAPLANE = 2,
        SEAPLANE = 3,
        HELI = 4
    }

}
