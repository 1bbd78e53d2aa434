/*
 * Submits a code that answers the challenge named by its token.
 */
namespace Zalleren.APIData.Net2
{
    public class MfaChallengeRequest
    {
        public string ChallengeToken { get; set; }

        public string Code { get; set; }
    }
}
