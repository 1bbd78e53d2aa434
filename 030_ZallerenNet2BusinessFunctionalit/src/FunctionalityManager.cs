using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.BusinessFunctionality
{
    /// <summary>
    /// Stateless entry point; both overloads end in the same roll call report, one starting from a
    /// notification and one from a raw event type and device address.
    /// </summary>
    public static class FunctionalityManager
    {
        /// <summary>
        /// Checks passed in notification for Business Functionality requirements 
        /// </summary>
        /// <param name="notification">Net2 Notification to check</param>
        public static void CheckForBusinessFunctionality(Net2Notification notification)
        {
            if (notification.EventType == NotificationEventCodes.aj(0))
            {
                RollCall.CreateAndPrintRollCallReport(notification.Addrs);
            }
        }

        /// <summary>
        /// Checks passed in event for Business Functionality requirements
        /// </summary>
        public static void CheckForBusinessFunctionality(Net2EventTypes evt, uint addr)
        {
            // The enum is cast to int because the code to match comes from
            // NotificationEventCodes.aj as an int, using index 1 rather than the 0 used for
            // notifications.
            if ((int)evt == NotificationEventCodes.aj(1))
            {
                RollCall.CreateAndPrintRollCallReport(addr);
            }
        }
    }
}
