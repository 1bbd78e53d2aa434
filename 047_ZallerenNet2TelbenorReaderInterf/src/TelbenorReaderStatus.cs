namespace Zalleren.Net2.TelbenorReaderInterfaces
{
    /// <summary>
    /// reader status codes
    /// </summary>
    public enum TelbenorReaderStatus
    {
        /// <summary>
        /// unassigned status
        /// </summary>
        Unassigned = 0,

        /// <summary>
        /// successful
        /// </summary>
        Success,

        /// <summary>
        /// enrollment timed out
        /// </summary>
        EnrollmentTimedOut,

        /// <summary>
        /// reader was not responding
        /// </summary>
        ReaderNotResponding,

        /// <summary>
        /// user is already registered
        /// </summary>
        UserAlreadyRegistered,

        /// <summary>
        /// merging of fingerprints produced errors
        /// </summary>
        FingerprintMergeError,

        /// <summary>
        /// bad fingerprint scan
        /// </summary>
        BadFingerprintRead,

        /// <summary>
        /// watchdog timer expired
        /// </summary>
        WatchdogTimeout,

        /// <summary>
        /// the user attempted to enroll a fingerprint when their enrollment quota is full
        /// </summary>
        EnrollmentFull,

        /// <summary>
        /// the user attempted to enroll a template in a location where a template already exists
        /// </summary>
        TemplateSlotTaken
    }
}
