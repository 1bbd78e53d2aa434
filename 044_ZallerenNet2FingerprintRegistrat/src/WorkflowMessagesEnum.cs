namespace Zalleren.Net2.FingerprintRegistration
{
    /// <summary>
    /// String ids of the enrolment dialog's messages, read through Language.GetText.
    /// </summary>
    public enum WorkflowMessagesEnum
    {
        Cancel,
        Add,
        Yes,
        Failed,
        PlaceFinger,
        PlaceOn,
        Scanning,
        EnrollFailed,
        EnrollSuccessMessage,
        DeleteEnrolledFailed,
        Error_ReaderDisconnected,
        Error_CommunicationLost,
        Error_TimeOut,
        Error_NoFingerprintOnWorkflowDatabase,
        Exception_ARGO_FP_SCAN_EXCEPTION
    }
}
