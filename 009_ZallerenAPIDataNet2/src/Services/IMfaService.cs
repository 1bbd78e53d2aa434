using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Services
{
    /// <summary>
    /// Service which deals with Multi Factor Authentication (MFA)
    /// </summary>
    public interface IMfaService
    {
        /// <summary>
        /// Send a two factor code to the user
        /// </summary>
        /// <param name="authorizationResponse">Current authentication response</param>
        /// <returns>Authentication in progress response</returns>
        Task<MfaAcceptedResponse> SendTwoFactorCodeAsync(MfaRequest authorizationResponse);

        /// <summary>
        /// Verify a two factor code to the user
        /// </summary>
        /// <param name="mfaChallengeRequest">Current challenge request</param>
        Task ChallengeTwoFactorCodeAsync(MfaChallengeRequest mfaChallengeRequest);
    }
}
