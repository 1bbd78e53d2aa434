namespace Zalleren.Net2.TelbenorReaderInterfaces
{
    /// <summary>
    /// Steps of the enrollment workflow, starting from Unassigned until a state is set.
    /// </summary>
    public enum TelbenorMachineState
    {
        Unassigned = 0,
        Idle,
        EnrollingFingerprint,
        NotifyingCompletion,
        CommittingFingerprint,
        RollingBackFingerprint,
        DeletingFingerprint,
        // The names the reader service uses for the same steps.
        Initialising = EnrollingFingerprint,
        Notify = NotifyingCompletion,
        Committing = CommittingFingerprint,
        CommitDelete = DeletingFingerprint
    }
}
