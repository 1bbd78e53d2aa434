using System;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// Occupancy management reports (also used by the triggers and actions part): a recurring
    /// refresh action, and the refresh itself through OccupancyManagementSingleton.
    /// </summary>
    public class OccupancyManagment
    {
        /// <summary>Identifies occupancy management to the database procedures (ResetOccupancy); the value is not in the source.</summary>
        public static readonly Guid Guid = new Guid("6f1d6c1e-2f3b-4a8e-9d2c-0c5a7e3b9f41");

        /// <summary>Refresh period of the reports (the value is not in the source).</summary>
        private const int REFRESH_PERIOD_SECONDS = 900;

        public void AddRecurringTask()
        {
            // As TimeAndAttendanceManager: the interval is a DateTime counted from 1 January 1970,
            // and DeleteCurrent replaces the pending refresh.
            DateTime interval = new DateTime(1970, 1, 1).AddSeconds(REFRESH_PERIOD_SECONDS);
            new ActionsManager().AddAction(new Net2Action
            {
                ActionType = ActionTypeEnum.actRefreshOMReports,
                ActionPriority = ActionPriorityEnum.Low,
                DeleteCurrent = true,
                When = DateTime.Now.AddSeconds(REFRESH_PERIOD_SECONDS),
                Interval = interval
            });
        }

        public void RefreshReports()
        {
            OccupancyManagementSingleton.Instance.RefreshAll();
        }
    }
}
