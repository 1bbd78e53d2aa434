/*
 * Mock two-factor flow over the shared data store's MfaSessions: SendTwoFactorCodeAsync stamps the
 * requested challenge type on the session holding the token, and ChallengeTwoFactorCodeAsync
 * passes only when one session holds both token and code. A failed check throws
 * DataServiceDataValidationException keyed on ChallengeToken, and neither method waits on the
 * store's latency.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zalleren.APIData.Net2.Services;

namespace Zalleren.APIData.Net2.Mocks
{
    public class MockMfaService : MockService, IMfaService
    {
        public MockMfaService(MockDataStore datastore) : base(datastore) { }

        public async Task ChallengeTwoFactorCodeAsync(MfaChallengeRequest mfaChallengeRequest)
        {
            // Token and code must sit on one session; ChallengeType is not checked, so no prior
            // send is required.
            if (!Datastore.MfaSessions.Any(x => x.ChallengeToken == mfaChallengeRequest.ChallengeToken && x.Code == mfaChallengeRequest.Code))
            {
                var errors = new Dictionary<string, string[]>();

                // Check challenge token and code match a session
                errors.Add(nameof(MfaChallengeRequest.ChallengeToken), new[] { "Invalid value" });

                throw new DataServiceDataValidationException(errors);
            }

            await Task.CompletedTask;
        }

        public async Task<MfaAcceptedResponse> SendTwoFactorCodeAsync(MfaRequest mfaRequest)
        {
            if (!Datastore.MfaSessions.Any(x => x.ChallengeToken == mfaRequest.ChallengeToken))
            {
                var errors = new Dictionary<string, string[]>();

                // Check challenge token exists
                errors.Add(nameof(MfaChallengeRequest.ChallengeToken), new[] { "Invalid value" });

                throw new DataServiceDataValidationException(errors);
            }

            // Uses the same predicate as the check above, so Find returns the first session with
            // this token.
            Datastore.MfaSessions.Find(x => x.ChallengeToken == mfaRequest.ChallengeToken).ChallengeType = mfaRequest.ChallengeType;

            // Return parameters used to display screens
            return await Task.FromResult(new MfaAcceptedResponse
            {
                ChallengeType = mfaRequest.ChallengeType == ChallengeType.Email ? ChallengeType.Email : ChallengeType.Authenticator,
                ObfuscatedEmail = mfaRequest.ChallengeType == ChallengeType.Email ? "jo.bloggs@vendor.example" : string.Empty,
                AuthenticatorAppSetupImage = string.Empty
            });
        }
    }
}
