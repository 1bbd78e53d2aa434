using System;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// Provides a holder for information about MFA challenge sessions.
    /// </summary>
    /// <remarks>
    /// This is a simple data holder class. It does not do bounds or consistency checking of its data items.
    /// </remarks>
    public class MfaChallengeInfo
    {
        /// <summary>
        /// Gets or sets the ID of the operator with whom this <see cref="MfaChallengeInfo"/> object is associated.
        /// </summary>
        public Int32 OperatorId { get; set; }
        /// <summary>
        /// Gets or sets the enum value describing the type of MFA challenge currently in progress for the Operator with whom this <see cref="MfaChallengeInfo"/> object is associated.
        /// </summary>
        public MfaType MfaType { get; set; }
        /// <summary>
        /// Gets or sets the <see cref="DateTime"/> at which the MFA challenge for the Operator with whom this <see cref="MfaChallengeInfo"/> object is associated was started.
        /// </summary>
        public DateTime SessionCreated { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether the MFA challenge for the Operator with whom this <see cref="MfaChallengeInfo"/> object is associated has been completed.
        /// </summary>
        public Boolean IsCompleted { get; set; }
        /// <summary>
        /// Gets or sets the number of attempts the Operator with whom this <see cref="MfaChallengeInfo"/> object is associated has made to meet an MFA challenge.
        /// </summary>
        public Int32 ChallengeAttempts { get; set; }
    }
}
