using System;
using System.Collections.Generic;
using Zalleren.APIData;

namespace Zalleren.APIData.Net2.Net2Server
{
    /// <summary>
    /// Definitions of the standard error codes that can be used when calling
    /// <see cref="DataServiceException.Throw"/>.
    /// Related resource strings are defined in the corresponding locale (*.res.xml)
    /// files, e.g. StdLocale.en-gb.res.xml
    /// </summary>
    public static class DataServiceValidationErrors
    {
        /// <summary>
        /// Common standard error domain
        /// NOTE: This should NOT be changed as it is used by the Web interface so it can
        /// retrieve the correct translated error message based the standard error package
        /// </summary>
        public static readonly string StandardErrorDomain =
            "Zalleren.APIData.ValidationErrors.Domains.Std";

        /// <summary>
        /// Only codes listed in ValidCodes are accepted. Any other code throws ArgumentException
        /// instead of producing an error the Web interface cannot translate.
        /// </summary>
        public static DataServiceDataValidationException Exception(string code)
        {
            if (!ValidCodeSet.Contains(code)) {
                throw new ArgumentException("Invalid standard error code " + code,
                  nameof(code));
            }

            // The code is filed under StandardErrorDomain so the Web interface can find its
            // translated message in the standard error package.
            return new DataServiceDataValidationException(
              new Dictionary<string, string[]> {
                    { StandardErrorDomain, new[] { code } }
              }
            );
        }


        /// <summary>
        /// Each constant must match an entry in ValidCodes exactly, or Exception rejects it. A new
        /// code needs a constant, a ValidCodes entry and a resource string.
        /// </summary>
        public const string InvalidOrExpiredChallengeToken = "InvalidOrExpiredChallengeToken";
        public const string TooManyFailedLoginAttempts = "TooManyFailedLoginAttempts";
        public const string AppAuthorizationSetupRequired = "AppAuthorizationSetupRequired";
        public const string OperatorNotValid = "OperatorNotValid";
        public const string MfaChallengeRejected = "MfaChallengeRejected";
        public const string OperatorEmailMissing = "OperatorEmailMissing";

        private static readonly string[] ValidCodes = {
            /// <summary>
            /// This is for when an expired or unrecognized challenge token is provided
            /// </summary>
            "InvalidOrExpiredChallengeToken",

            /// <summary>
            /// This is for when a login has been rejected due to too many failed login attempts
            /// </summary>
            "TooManyFailedLoginAttempts",

            /// <summary>
            /// This is for when MFA sign-in is blocked due to application access not configured
            /// </summary>
            "AppAuthorizationSetupRequired",

            /// <summary>
            /// This is for when the operator is in a different application partition or
            /// login has not been permitted.
            /// </summary>
            "OperatorNotValid",

            /// <summary>
            /// This is for when a MFA challenge has been rejected due to too many incorrect answers
            /// </summary>
            "MfaChallengeRejected",

            /// <summary>
            /// This is for when an email address is not supplied when setting up email delivery of 
            /// an MFA one-time access code
            /// </summary>
            "OperatorEmailMissing"
        };

        /// <summary>
        /// Ordinal comparison is case-sensitive, so "operatornotvalid" is rejected.
        /// </summary>
        private static readonly HashSet<string> ValidCodeSet =
          new HashSet<string>(ValidCodes, StringComparer.Ordinal);
    }
}
