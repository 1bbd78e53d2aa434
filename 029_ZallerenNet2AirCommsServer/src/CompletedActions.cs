/*
 * Remembers the action id of the latest reinstate command for each serial number and answers
 * whether a given action id matches it. Both methods share one dictionary under one lock, so calls
 * from several threads see a consistent map.
 */
using System.Collections.Generic;

namespace Zalleren.Net2.AirCommsServer
{
    public static class CompletedActions
    {
        private static readonly Dictionary<int, int> _reinstateActionsControl = new Dictionary<int, int>();
        private static readonly object _actionControlLock = new object();

        public static void UpdateLastReinstateAction(int serialNo, int actionId, string commandXml)
        {
            // Only command XML that contains a reinstate database_control operation is recorded,
            // and the match ignores case.
            if (!(commandXml.ToLowerInvariant().Contains("<database_control operation=\"reinstate"))) return;
            if (serialNo <= 0) return;

            lock (_actionControlLock)
            {
                if (_reinstateActionsControl.ContainsKey(serialNo))
                {
                    // A later reinstate replaces the earlier id, so only the newest is kept.
                    _reinstateActionsControl[serialNo] = actionId;
                }
                else
                {
                    _reinstateActionsControl.Add(serialNo, actionId);
                }
            }
        }

        public static bool HasReinstatePreviouslyCompleted(int serialNo, int actionId)
        {
            lock (_actionControlLock)
            {
                if (!_reinstateActionsControl.ContainsKey(serialNo)) return false;

                return _reinstateActionsControl[serialNo] == actionId;
            }
        }

    }
}
