namespace Zalleren.APIData;

/// <summary>
/// When a sign-in needs a second factor before access is granted.
/// </summary>
public class MfaRequiredException : DataServiceException
{
    /// <summary>
    /// what the caller needs to continue the sign-in
    /// </summary>
    public MfaRequiredExceptionResponse ResponseDetails { get; }

    /// <summary>
    /// constructor with the details sent back to the caller
    /// </summary>
    /// <param name="responseDetails">the challenge types offered and the challenge token</param>
    public MfaRequiredException(MfaRequiredExceptionResponse responseDetails)
    {
        ResponseDetails = responseDetails;
    }
}

/// <summary>
/// The challenge types a caller may choose from and the token that names the pending sign-in.
/// </summary>
public class MfaRequiredExceptionResponse
{
    public string[] ChallengeTypes { get; }

    public string ChallengeToken { get; }

    public MfaRequiredExceptionResponse(string[] challengeTypes, string challengeToken)
    {
        ChallengeTypes = challengeTypes;
        ChallengeToken = challengeToken;
    }
}
