namespace Zalleren.Net2.TelbenorReaderInterfaces
{
    /// <summary>
    /// Values are implicit from Unassigned, so inserting or reordering a member shifts every later
    /// number and breaks stored or exchanged values.
    /// </summary>
    public enum TelbenorWorkType
    {
        /// <summary>
        /// Initial value. doesn't pertain to any specific work type.
        /// </summary>
        Unassigned = 0,
        /// <summary>
        /// Reading a fingerprint from the reader without enrolling, deleting or committing it.
        /// </summary>
        FingerprintScan,
        /// <summary>
        /// The service's name for live enrolment by finger scans.
        /// </summary>
        Enrol = FingerprintScan,
        /// <summary>
        /// Enrolling a fingerprint onto the reader.
        /// </summary>
        TemplateEnrollment,
        /// <summary>
        /// The service's name for template enrolment.
        /// </summary>
        AddTemplate = TemplateEnrollment,
        /// <summary>
        /// Deleting an existing fingerprint from the reader.
        /// </summary>
        FingerprintDeletion,
        /// <summary>
        /// The service's name for deleting a user's fingerprints.
        /// </summary>
        DeleteUser = FingerprintDeletion,
        /// <summary>
        /// Deleting an existing template from the reader.
        /// </summary>
        TemplateDeletion,
        /// <summary>
        /// The service's name for template deletion.
        /// </summary>
        DeleteTemplate = TemplateDeletion,
        /// <summary>
        /// Commit any outstanding fingersprint or template enrollment.
        /// </summary>
        CommitFingerprint,
        /// <summary>
        /// The service's name for committing.
        /// </summary>
        Commit = CommitFingerprint
    }
}
