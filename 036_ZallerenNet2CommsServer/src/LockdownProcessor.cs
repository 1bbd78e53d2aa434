using System.Collections.Concurrent;
using System.Reflection;
using log4net;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// Keeps the local lockdown state of each ACU: set from the ACU's local lockdown events, and
    /// reset for an ACU whose firmware has just been updated.
    /// </summary>
    public static class LockdownProcessor
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly ConcurrentDictionary<uint, int> _lockdownStatus = new ConcurrentDictionary<uint, int>();

        /// <summary>Records the state an ACU reports with its local lockdown set or reset event.</summary>
        public static void UpdateACULockdownStatus(Net2Event net2Event)
        {
            UpdateACULockdownStatus(net2Event.Addrs, net2Event.EventType == Net2EventTypes.eventLocalLockdownSet ? 1 : 0);
        }

        /// <summary>Records the lockdown state of an ACU (0 none).</summary>
        public static void UpdateACULockdownStatus(uint acuAddress, int status)
        {
            _lockdownStatus[acuAddress] = status;
            _logger.InfoFormat("ACU {0} lockdown status {1}", acuAddress, status);
        }

        /// <summary>The last lockdown state recorded for an ACU (0 when none was).</summary>
        public static int GetACULockdownStatus(uint acuAddress)
        {
            return _lockdownStatus.TryGetValue(acuAddress, out int status) ? status : 0;
        }

        /// <summary>The recorded states: 0 none, 1 set by a local lockdown event.</summary>
        public enum LockdownStatusEnum
        {
            Unlocked = 0,
            LockedDown = 1
        }

        /// <summary>The last lockdown state recorded for an ACU (Unlocked when none was).</summary>
        public static LockdownStatusEnum DeviceLockdownStatus(uint acuSerialNumber)
        {
            return (LockdownStatusEnum)GetACULockdownStatus(acuSerialNumber);
        }
    }
}
