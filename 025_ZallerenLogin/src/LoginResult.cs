namespace Zalleren.Login
{
    /// <summary>
    /// The code the server returns for a login request ("result", or "Result" after the second
    /// factor). The numbers are those of part 055's LoginResult: LOGIN_RESULT_OK = 1,
    /// LOGIN_RESULT_INVALID_USERNAME_PASSWORD_DETAILS = 2, LOGIN_RESULT_USER_DISABLED = 3,
    /// LOGIN_RESULT_MFA_REQUIRED_BY_OPERATOR = 4, LOGIN_RESULT_MFA_INVALID = 5.
    /// </summary>
    public enum LoginResult
    {
        /// <summary>No reply was received.</summary>
        MessageNotCorrect = 0,
        Success = 1,
        LoggedIn = Success,
        Failed = 2,
        LockedOut = 3,
        MfaRequired = 4,
        MfaFailed = 5
    }
}
