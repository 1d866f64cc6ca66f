/*
 * Describes one route by title and source; because this is a struct, list elements are copies.
 */
namespace GaltaRa.Common.Flightplans.ALRAZO
{
    public struct ALRAZO_ROUTE_INFO
    {
        public string Title { get; set; }
        public ALRAZO_ROUTE_SOURCE Source { get; set; }
        public string URL { get; set; }
    }

}
