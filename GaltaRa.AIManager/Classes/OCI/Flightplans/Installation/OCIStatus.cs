/*
 * Five status values; READY is first, so it is the default.
 */
namespace GaltaRa.AIManager.Classes.OCI.Flightplans.Installation
{
    enum OCIStatus { READY, MODELS, REPAINTS, FLIGHTPLAN, AIRPORTS }
}
