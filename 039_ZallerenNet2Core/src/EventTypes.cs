namespace Zalleren.Net2.Core
{
    /// <summary>Sort direction text of EventManager.ViewEvents (its comment names "ASC" and "DESC").</summary>
    internal static class ClientConstants
    {
        internal const string SortDesc = "DESC";
    }

    /// <summary>Event sub types EventManager writes with a server start or stop (SystemStatus) event. Their numbers are not in the source.</summary>
    internal enum SystemStatusEventSubTypes
    {
        ServerStart,
        ServerStop
    }

    /// <summary>Event sub type EventManager writes with a lockdown start or end event. Its number is not in the source.</summary>
    internal enum LockdownEventSubTypes
    {
        SystemLockdown
    }

    /// <summary>Monitor message ids TimesheetManager writes through MONITOR_ADDEVENT. The number is not in the source.</summary>
    internal static class EventMessage
    {
        internal enum MessageIds
        {
            TimesheetClientLogIn
        }
    }

    /// <summary>Action types of the ACTION table (INS_t_ACTION_WITH_TIME_STAMP) that DoorManager queues. The number is not in the source.</summary>
    internal enum ActionType
    {
        Upload
    }

    /// <summary>
    /// The DataSet EventManager.AddNewEvent reads the event XML into before taking its parameters
    /// from the first row (DataProvider.ObtainSqlFromXmlParameters); its schema is inferred from the XML.
    /// </summary>
    internal class RawEvent : System.Data.DataSet
    {
        public RawEvent()
        {
            DataSetName = nameof(RawEvent);
        }
    }

    internal static class DateTimeExtensions
    {
        /// <summary>Midnight at the start of the day of value.</summary>
        internal static System.DateTime BeginningOfDay(this System.DateTime value)
        {
            return value.Date;
        }
    }
}
