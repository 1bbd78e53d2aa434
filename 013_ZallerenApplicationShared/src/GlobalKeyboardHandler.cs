/*
 * Holds one process-wide last-activity timestamp, with the read and the write each taken under the
 * same lock.
 */
using System;

namespace Zalleren.ApplicationShared {
    public static class GlobalKeyboardHandler {
        private static readonly object UserLastActiveLocker = new object();
        /// <summary>
        /// Starts at type initialization, so it reads as "active" from the first use until
        /// something sets it.
        /// </summary>
        private static DateTime _userLastActive = DateTime.Now;

        public static DateTime UserLastActive {
            get {
                lock (UserLastActiveLocker) return _userLastActive;
            }
            set {
                lock (UserLastActiveLocker) _userLastActive = value;
            }
        }
    }
}
