namespace Zalleren.Net2.Net2SvrComms
{
    /// <summary>
    /// The outcome of an operator login, sent to the client as its number. The client's
    /// Zalleren.Login.LoginResult (part 025) reads the same numbers.
    /// </summary>
    public enum LoginResult
    {
        LOGIN_RESULT_OK = 1,
        LOGIN_RESULT_INVALID_USERNAME_PASSWORD_DETAILS = 2,
        LOGIN_RESULT_USER_DISABLED = 3,
        LOGIN_RESULT_MFA_REQUIRED_BY_OPERATOR = 4,
        LOGIN_RESULT_MFA_INVALID = 5
    }
}
