/*
 * Runs the two steps of a multi-factor sign-in against a challenge token kept by the shared
 * MfaChallengeTokenManager singleton. SendTwoFactorCodeAsync resolves the token, stores the
 * client's chosen MFA type on its challenge info, checks lockout and type rules, then has the
 * provider generate a code. ChallengeTwoFactorCodeAsync resolves the same token and has the
 * provider verify the submitted code, counting attempts on that info. Verification uses the
 * MfaType that the send step writes onto the info.
 */
using Zalleren.APIData.Net2.Services;
using Zalleren.Net2.CommsServer;
using System;
using System.Threading;
using System.Threading.Tasks;
using static Zalleren.APIData.Net2.Net2Server.DataServiceValidationErrors;

namespace Zalleren.APIData.Net2.Net2Server
{
    /// <inheritdoc/>
    public class Net2ServerMfaService : IMfaService
    {

        private readonly CancellationToken _abortToken;
        private readonly INet2MFAProvider _mfaProvider;

        /// <inheritdoc/>
        public Net2ServerMfaService(INet2MFAProvider mfaProvider, CancellationToken abortToken)
        {
            _abortToken = abortToken;
            _mfaProvider = mfaProvider;
        }

        /// <inheritdoc/>
        public async Task ChallengeTwoFactorCodeAsync(MfaChallengeRequest mfaChallengeRequest)
        {
            // Guid.Parse throws a FormatException on a malformed token here, since this method
            // does not map parse failures to an error code.
            var guid = Guid.Parse(mfaChallengeRequest.ChallengeToken);
            var info = MfaChallengeTokenManager.Instance.GetTokenInfo(guid);
            if (info == null)
                throw Exception(ErrorCodesMFA.MfaChallengeToken);

            // Lockout is checked before verifying, so a locked operator cannot keep trying codes.
            if (_mfaProvider.IsOperatorLockedOut(info.OperatorId))
                throw Exception(ErrorCodesMFA.TooManyChallengeAttempts);
            info.IsCompleted = await _mfaProvider.VerifyMFAAsync(info.OperatorId, info.MfaType, mfaChallengeRequest.Code);
            // The attempt is counted on every verification, successful or not.
            info.ChallengeAttempts++;

            if (info.IsCompleted)
                return;

            // For example, with MaxChallengeAttempts of 3, the third wrong code locks the operator
            // out and removes the token, so later calls fail with the MfaChallengeToken error.
            if (info.ChallengeAttempts >= _mfaProvider.MaxChallengeAttempts)
            {
                _mfaProvider.LockoutUser(info.OperatorId);
                MfaChallengeTokenManager.Instance.RemoveToken(guid);
                throw Exception(ErrorCodesMFA.TooManyChallengeAttempts);
            }

            if (!info.IsCompleted)
                throw Exception(ErrorCodesMFA.MfaCodeVerificationFailed);
        }


        /// <inheritdoc/>
        public async Task<MfaAcceptedResponse> SendTwoFactorCodeAsync(MfaRequest authorizationResponse)
        {
            System.Guid guid;
            MfaChallengeInfo info;
            //Try to convert the guid
            try
            {
                // A parse failure, an unknown token and the explicit throw below all land in the
                // catch and surface as MfaChallengeWrongToken.
                guid = System.Guid.Parse(authorizationResponse.ChallengeToken);
                info = MfaChallengeTokenManager.Instance.GetTokenInfo(guid);
                if (info == null)
                    throw Exception(ErrorCodesMFA.MfaChallengeWrongToken);
                // Update operator MfaChallengeInfo with client selected MfaType
                info.MfaType = (MfaType)authorizationResponse.ChallengeType;
            }
            catch
            {
                throw Exception(ErrorCodesMFA.MfaChallengeWrongToken); //NetBase4-2366 When the challenge token does not match one in our records, surface a suitable error code.
            }

            // These checks run only after the token resolves, because they need its OperatorId and
            // the newly set MfaType.
            if (_mfaProvider.IsOperatorLockedOut(info.OperatorId))
                throw Exception(ErrorCodesMFA.MfaUserLockedOut);
            if (info.MfaType == MfaType.Email && !_mfaProvider.OperatorHasEmail(info.OperatorId))
                throw Exception(ErrorCodesMFA.MfaNotAuthorizedToSendMfaToNoEmail);
            // An App code may only be sent while the operator is still on first-time app
            // authentication; otherwise it is refused as already registered.
            if (info.MfaType == MfaType.App && !_mfaProvider.IsFirstTimeAppAuth(info.OperatorId))
                throw Exception(ErrorCodesMFA.MfaAlreadyRegistered);

            try
            {
                var codeHashProtected = await _mfaProvider.GenerateMFAAsync(info.OperatorId, info.MfaType, "");

                return new MfaAcceptedResponse
                {
                    ChallengeType = authorizationResponse.ChallengeType,
                    ObfuscatedEmail = info.MfaType == MfaType.Email ? codeHashProtected : String.Empty
                };

            }
            catch
            {
                // Any failure while generating the code is reported with the same wrong-token
                // code.
                throw Exception(ErrorCodesMFA.MfaChallengeWrongToken); //NetBase4-2366 When the challenge token does not match one in our records, surface a suitable error code.
            }
        }
    }
}
