/*
 * Four page states; OVERVIEW is first, so it is the default.
 */
namespace GaltaRa.AIManager.View {
    public enum PageState {
        OVERVIEW,
        CONFIGURATION,
        INSTALLATION,
        UNSUPPORTED
    }
}
