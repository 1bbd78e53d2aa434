/*
 * Asks for an MFA challenge of the given type against a challenge token.
 */
namespace Zalleren.APIData.Net2
{
    public class MfaRequest
    {
        public string ChallengeToken { get; set; }

        public ChallengeType ChallengeType { get; set; }
    }
}
