namespace Zalleren.Login
{
    /// <summary>
    /// The second factor, sent to the server as its number ("mfaType"); Email and App carry the
    /// numbers of the server's MfaType (part 036).
    /// </summary>
    public enum MFAType
    {
        Unknown = -1,
        Email = 0,
        App = 1,
        AppMfa = App,
        AuthenticatorApp = App
    }
}
