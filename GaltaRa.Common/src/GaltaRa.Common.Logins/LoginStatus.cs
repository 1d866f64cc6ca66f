namespace GaltaRa.Common.Logins
{
    /// <summary>
    /// State of the forum login: logged in, no login yet, or the login was refused.
    /// </summary>
    public enum LoginStatus
    {
        LOGED_IN,
        NotLoggedIn,
        LOGIN_FAILED
    }
}
