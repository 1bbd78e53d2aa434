using System.Drawing;
using System.Runtime.InteropServices;
using Zalleren.Net2.TelbenorReaderInterfaces;

namespace Zalleren.Net2.TelbenorReaderClientLib
{
    #region COM Interface Definitions for TelbenorReaderClient

    /// <summary>
    /// COM Interface used by the ClientLib. This interface can be used from a non managed
    /// environment such as Visual Basic and pre dot net C++.
    /// </summary>
    /// <remarks>Some functions of the TelbenorReader are not implemented in the managed wrapper because
    /// the managed wrapper exposes a smarter IEvent model. All EnrolBiometric functions have been
    /// removed from the COM interface as they are no longer required (<see cref="ITelbenorReaderEvents"/>)</remarks>
    [ComVisible(true),
    Guid("EDF7FFAE-F878-49FF-8EBA-CB640BD3152A"),
    InterfaceType(
        System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface ITelbenorReaderClient
    {
        /// <summary>
        /// Gets the index of the USB Wiegand reader.
        /// </summary>
        /// <exception cref="TelbenorReaderException">Thrown if the USB Wiegand reader is not installed.</exception>
        [DispId(1)]
        int GetWiegandNumberIfInstalled();

        /// <summary>
        /// Enrol a fingerprint for a user.
        /// </summary>
        /// <param name="userId">User id of the user; used to link the event back.</param>
        /// <param name="readerTimeout">Timeout for the reader in seconds.</param>
        /// <param name="dbCnn">Database connection string to application database.</param>
        /// <exception cref="TelbenorReaderException">Thrown if unable to enrol.</exception>
        [DispId(2)]
        void EnrollUser(int userId, int readerTimeout, string dbCnn);

        /// <summary>
        /// Deletes a user's fingerprint.
        /// </summary>
        /// <param name="userId">User id of the user; used to link the event back.</param>
        /// <param name="dbCnn">Database connection string to application database.</param>
        /// <exception cref="TelbenorReaderException">Thrown if unable to delete a fingerprint.</exception>
        [DispId(3)]
        void DeleteUser(int userId, string dbCnn);

        /// <summary>
        /// Indicates that the user/fingerprint has gone into the application database and the temporary
        /// fingerprint data should be copied to permanent storage.
        /// </summary>
        /// <param name="userId">User id of the user; used to link the event back.</param>
        /// <param name="dbCnn">Database connection string to application database.</param>
        /// <exception cref="TelbenorReaderException">Thrown if unable to commit the write sector.</exception>
        [DispId(4)]
        void CommitUser(int userId, string dbCnn);

        /// <summary>
        /// Indicates that the user/fingerprint has not gone into the application database and the temporary
        /// fingerprint data should be removed from temporary storage.
        /// </summary>
        /// <param name="userId">User id of the user; used to link the event back.</param>
        /// <exception cref="TelbenorReaderException">Thrown if unable to rollback the write sector.</exception>
        [DispId(5)]
        void RollbackUser(int userId);

        /// <summary>
        /// Closes the current session.
        /// </summary>
        /// <exception cref="TelbenorReaderException">Thrown if unable to close the connection.</exception>
        [DispId(6)]
        void CloseSession();

        /// <summary>
        /// Enroll fingerprint templates into the configured fingerprint reader.
        /// </summary>
        /// <param name="workItem">work item describing the operation.</param>
        /// <exception cref="TelbenorReaderException">Thrown if unable to perform the operation.</exception>
        [DispId(7)]
        void EnrollTemplate(TelbenorReaderWorkItem workItem);

        /// <summary>
        /// Delete fingerprint templates from the configured fingerprint reader.
        /// </summary>
        /// <param name="workItem">work item describing the operation.</param>
        /// <exception cref="TelbenorReaderException">Thrown if unable to perform the operation.</exception>
        [DispId(8)]
        void DeleteTemplate(TelbenorReaderWorkItem workItem);
    }
    #endregion

    #region COM Event Interface Definitions for TelbenorReaderClient

    #region Event Definitions

    #region COM Events Interface Definition for TelbenorReaderClient

    /// <summary>
    /// Events that the COM wrapper fires
    /// </summary>
    [ComVisible(true),
    Guid("128AD686-85CD-49DA-8BBE-D5227D7DEF86"),
    InterfaceType(
        System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    public interface ITelbenorReaderEvents
    {
        /// <summary>
        /// Firing EnrollmentEnded event.
        /// </summary>
        /// <param name="userId">User id.</param>
        /// <param name="outcome">outcome of the enrollment.</param>
        [DispId(1)]
        void EnrollmentEnded(int userId, TelbenorReaderStatus outcome);

        /// <summary>
        /// Firing DeletionEnded event.
        /// </summary>
        /// <param name="userId">User id.</param>
        /// <param name="outcome">outcome of the deletion.</param>
        [DispId(2)]
        void DeletionEnded(int userId, TelbenorReaderStatus outcome);

        /// <summary>
        /// Fired when a fingerprint image is available
        /// </summary>
        /// <param name="fingerprintImage">bitmap of the fingerprint image; may be null.</param>
        [DispId(3)]
        void FingerprintImageAvailable(Bitmap fingerprintImage);
    }

    #endregion
    #endregion

    #region COM Event Argument Structure Definitions for TelbenorReaderClient

    /// <summary>
    /// Enumeration of the possible statuses (and outcomes) from the Telbenor Fingerprint reader lib.
    /// </summary>
    [ComVisible(true),
       Guid("859B9072-D2B7-4A39-9462-AC6C143B8B43")]
    public enum TelbenorReaderStatus
    {
        /// <summary>
        /// NOT TO BE USED; created to avoid invalid 0 representation - all members shifted down by one.
        /// </summary>
        Unassigned, // Implicit value of 0.

        /// <summary>
        /// Indicates that the asynchronous operation has successful completed.
        /// </summary>
        Success,

        /// <summary>
        /// Indicates that an enrollment has timed out.
        /// </summary>
        EnrollmentTimedOut,

        /// <summary>
        /// Indicates that the reader is not responding.
        /// </summary>
        ReaderNotResponding,

        /// <summary>
        /// Indicates an attempt to register a used fingerprint template.
        /// </summary>
        UserAlreadyRegistered,

        /// <summary>
        /// Indicates a fingerprint merge error.
        /// </summary>
        FingerprintMergeError,

        /// <summary>
        /// Indicates an un-specified fingerprint read error.
        /// </summary>
        BadFingerprintRead,

        /// <summary>
        /// Indicates a timeout in the watchdog thread; i.e. an async operation failed to 
        /// come back to the watchdog.
        /// </summary>
        WatchdogTimeout,

        // Outcomes the enrolment dialog (FingerprintRegistration) tells apart; numbered past the
        // service's own outcomes so that no number the service sends is read as one of these.
        Error_ReaderDisconnected = 100,
        Error_CommunicationLost,
        Error_TimeOut,
        Error_FingerprintUnverified,
        Error_NoFingerprintOnWorkflowDatabase,
        Exception_ARGO_FP_SCAN_EXCEPTION
    }
    #endregion
    #endregion
}
