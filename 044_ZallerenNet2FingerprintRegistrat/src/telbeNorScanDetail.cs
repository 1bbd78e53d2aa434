/*
 * Holds the state of one user's fingerprint enrolment; setting UserID also looks up the user name,
 * and the registration object reads back the token and the success flags.
 */
using System;

namespace Zalleren.Net2.FingerprintRegistration
{
    public class telbeNorScanDetail : IDisposable
    {
        private int _userId;

        internal int SiteID { get; set; }

        internal string UserName { get; private set; }

        internal int TokenID { get; set; }

        internal bool ScanSucessful { get; set; }

        internal bool EnrollmentSucessful { get; set; }

        internal bool DeletionSucessful { get; set; }

        internal int UserID
        {
            get
            {
                return _userId;
            }
            set
            {
                _userId = value;
                // The name is looked up again on every assignment, so UserName stays in step with
                // UserID; its setter is private.
                UserName = UserFunctions.GetUserName(value);
            }
        }

        private bool _disposed;

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                // Disposing only marks the flag, so repeated calls change nothing further.
                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
