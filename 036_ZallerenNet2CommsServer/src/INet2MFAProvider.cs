using System.Linq;
using System.Threading.Tasks;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// Provides enumerated types for multi-factor authentication.
    /// </summary>
    public enum MfaType
    {
        /// <summary>
        /// Email multi-factor authentication type.
        /// </summary>
        Email,
        /// <summary>
        /// App TOTP multi-factor authentication type.
        /// </summary>
        App,

        // Names the callers use that the declaration above lacks: new members, or the same
        // value under the caller's name where one member already means it.
        ThirdPartyApp = App
    }

    /// <summary>
    /// Encapsulates multi-factor authentication options for Net2.
    /// Consist of authenication and time period between code sending requests.
    /// </summary>
    public struct MfaSettings
    {
        /// <summary>
        /// Email MFA status
        /// </summary>
        public bool EmailMFA_Enabled;
        /// <summary>
        /// App MFA status
        /// </summary>
        public bool AppMFA_Enabled;
        /// <summary>
        /// Time period in minutes between MFA requests.
        /// Set to 0 for every operator login attempt to require MFA.
        /// </summary>
        public int MfaTimePeriod;
    }

    /// <summary>
    /// Provides multi-factor authentication functionality.
    /// </summary>
    public interface INet2MFAProvider
    {
        /// <summary>
        /// The maximum permitted number of challenge attempts allowed.
        /// </summary>
        int MaxChallengeAttempts { get; }

        /// <summary>
        /// A base64 encoded string representation of a png image that is a QR code.  The 
        /// QR code may be scanned to provide details to enable the setup of another TOTP 
        /// device.  This allows another TOTP device to share time base codes to offer the 
        /// same level of multi-factor authentication as the initial TOTP solution.
        /// </summary>
        string CreateQR_Code(int userId);

        /// <summary>
        /// Generates a multi-factor (MFA) code.  
        /// </summary>
        /// <param name="userId">The user requesting MFA.</param>
        /// <param name="mfaType">The type of MFA to generate.</param>
        /// <param name="email">The email to send MFA to, when applicable.</param>
        /// <returns>The generated MFA code.</returns>
        string GenerateMFA(int userId, MfaType mfaType, string email = "");

        /// <summary>
        /// Resets the MFA timestamp in database for operator
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="resetFirstUseFlag">Identify whether first use flag is also to be reset (true or false)</param>
        void ResetMFA_Timestamp(int userId, bool resetFirstUseFlag);

        /// <summary>
        /// Verifies an MFA code.
        /// </summary>
        /// <param name="userId">The user requesting MFA.</param>
        /// <param name="mfaType">The type of MFA to verify.</param>
        /// <param name="code">The MFA code to verify.</param>
        /// <param name="supressLockout">If true, failed challenges do not contribute to lockout</param>
        /// <returns>true if the MFA attempt was verified, otherwise false.</returns>
        bool VerifyMFA(int userId, MfaType mfaType, string code, bool supressLockout = false);

        /// <summary>
        /// Returns a boolean indicating whether the operator has the "mfaRequired" flag set to true on their record.
        /// </summary>
        /// <param name="operatorId">Operator whose "mfaRequired" flag is being checked.</param>
        /// <returns></returns>
        bool IsMFARequired(int operatorId);

        /// <summary>
        /// Gets the current Multi-Factor Authentication settings from the Net2 System Parameters:
        /// Whether Email MFA is enabled
        /// Whether App MFA is enabled
        /// Time period allowed between Mfa requests (in minutes).
        /// A 0 time period value indicates no delay between requests.
        /// </summary>
        /// <returns></returns>
        MfaSettings GetMFASettings();

        /// <summary>
        /// Asynchronously generates a multi-factor (MFA) code for the specified user.
        /// </summary>
        /// <param name="userId">The user requesting MFA.</param>
        /// <param name="mfaType">The type of MFA to generate.</param>
        /// <param name="email">The email to send MFA to, when applicable.</param>
        /// <returns>An awaitable task of the generated MFA code.</returns>
        Task<string> GenerateMFAAsync(int userId, MfaType mfaType, string email = "");

        /// <summary>
        /// Asynchronously verifies an MFA code.
        /// </summary>
        /// <param name="userId">The user requesting MFA.</param>
        /// <param name="mfaType">The type of MFA to verify.</param>
        /// <param name="code">The MFA code to verify.</param>
        /// <returns>An awaitable task of the result of MFA attempt verification.</returns>
        Task<bool> VerifyMFAAsync(int userId, MfaType mfaType, string code);

        /// <summary>
        /// Determines whether the specified operator is locked out.
        /// </summary>
        /// <param name="operatorId">The identifier of the operator to check.</param>
        /// <returns>
        /// <c>true</c> if the operator is currently locked out; otherwise, <c>false</c>.
        /// </returns>
        bool IsOperatorLockedOut(int operatorId);

        /// <summary>
        /// Locks the specified operator account out for the configured duration.
        /// </summary>
        /// <param name="operatorId">The identifier of the operator to lock out.</param>
        void LockoutUser(int operatorId);

        /// <summary>
        /// Asynchronously records a failed login attempt for the specified operator.
        /// </summary>
        /// <param name="operatorID">The identifier of the operator whose failed login attempt should be recorded.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        Task RecordFailedLoginAttemptAsync(int operatorID);

        /// <summary>
        /// Determines whether the operator requires the first use of app authentication.
        /// </summary>
        /// <remarks>It is typically used to prompt the operator with a setup screen to scan the QR code for the first time before allowing the operator to be authenticated.</remarks>
        /// <param name="operatorId">The unique identifier of the operator to check for first-time app authentication.</param>
        /// <returns><see langword="true" /> if the operator requires the first use of app authentication; otherwise, <see langword="false" />.</returns>
        bool IsFirstTimeAppAuth(int operatorId);

        /// <summary>
        /// Determines whether the specified operator has email functionality enabled.
        /// This will be determined using the user's Person record e-mail.
        /// </summary>
        /// <param name="userId">The unique identifier of the operator to check for email functionality.</param>
        /// <returns><see langword="true" /> if the operator has email functionality enabled;otherwise, <see langword="false" />.</returns>
        bool OperatorHasEmail(int userId);
    }
}
