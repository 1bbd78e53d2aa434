namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// Reply after multi-factor sign-in is accepted, holding the challenge type and its setup
    /// details.
    /// </summary>
    public class MfaAcceptedResponse
    {
        public ChallengeType ChallengeType { get; set; }
        public string ObfuscatedEmail { get; set; }

        /// <summary>
        /// Only meaningful when the challenge uses an authenticator app.
        /// </summary>
        public string AuthenticatorAppSetupImage { get; set; }
    }
}
