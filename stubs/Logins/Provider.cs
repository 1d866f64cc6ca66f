// Stand-in for the forum sign-in service (AVSIM login and its session cookie); it signs no one in.
namespace GaltaRa.Common.Logins
{
    /// <summary>
    /// Without a sign-in service there is never a session: the status is NotLoggedIn until a
    /// login is tried, then LOGIN_FAILED; the cookie stays empty, so forum downloads go the
    /// manual way.
    /// </summary>
    public static class Provider
    {
        static LoginStatus statusAVSIM = LoginStatus.NotLoggedIn;

        public static string CookieAVSIM => "";

        public static LoginStatus LoginStatusAVSIM()
        {
            return statusAVSIM;
        }

        public static void LogInCookieAVSIM()
        {
            statusAVSIM = LoginStatus.LOGIN_FAILED;
        }

        public static void Logout(string provider)
        {
            if (provider == "AVSIM")
            {
                statusAVSIM = LoginStatus.NotLoggedIn;
            }
        }
    }
}
