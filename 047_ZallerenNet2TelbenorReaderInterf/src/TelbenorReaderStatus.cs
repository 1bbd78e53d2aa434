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
        /// the name the reader comms and the service use for Success
        /// </summary>
        Ok = Success,

        /// <summary>
        /// enrollment timed out
        /// </summary>
        EnrollmentTimedOut,

        /// <summary>
        /// the name the reader comms use for EnrollmentTimedOut
        /// </summary>
        Timeout = EnrollmentTimedOut,

        /// <summary>
        /// reader was not responding
        /// </summary>
        ReaderNotResponding,

        /// <summary>
        /// the name the reader comms use for ReaderNotResponding
        /// </summary>
        ConnectFailed = ReaderNotResponding,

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
        TemplateSlotTaken,

        /// <summary>
        /// the work failed (reported by the service)
        /// </summary>
        Error,

        /// <summary>
        /// reader error; for a delete, no fingerprints were on the reader
        /// </summary>
        RardError,

        /// <summary>
        /// an exception or an unmapped reader code
        /// </summary>
        Failure,

        /// <summary>
        /// reader code -11
        /// </summary>
        NoFinger,

        /// <summary>
        /// reader code -10
        /// </summary>
        MouseMove,

        /// <summary>
        /// reader code -9
        /// </summary>
        PoorQuality,

        /// <summary>
        /// reader code -12
        /// </summary>
        DatabaseNull,

        /// <summary>
        /// the terminal id is not valid for the licence; sent to every client
        /// </summary>
        TerminalIdInvalidForLicence
    }
}
