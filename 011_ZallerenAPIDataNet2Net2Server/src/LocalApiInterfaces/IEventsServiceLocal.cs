/*
 * Extends the shared event read, query and write contracts with local calls returning EventLocal
 * records. These cover capped event lists, filtered lists, unacknowledged alarms by device address
 * or event id, acknowledging alarms for all, one event or one address, and the system event type
 * and subtype lists.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Zalleren.APIData.Net2.Services;

namespace Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces
{
    /// <summary>
    /// Data source for this API provides data for event records store in the Net2 Server
    /// </summary>
    public interface IEventsServiceLocal : 
        IEventsService,
        IEventsQueryService,
        IEventWriterService
    {
        Task<IEnumerable<EventLocal>> GetFullEventsLocalAsync(int maxRows);
        /// <summary>
        /// The filter and the ordering are passed as raw strings alongside the row cap.
        /// </summary>
        Task<IEnumerable<EventLocal>> GetFullEventsWhereLocalAsync(int maxRows, string where, string orderBy);
        Task<IEnumerable<EventLocal>> GetUnacknowledgedAlarms(int maxRows);
        Task<IEnumerable<EventLocal>> GetUnacknowledgedAlarms(int maxRows, int address);
        Task<EventLocal> GetUnacknowledgedAlarm(int eventId);
        Task AcknowledgeAllAlarms();
        Task AcknowledgeAlarm(int EventID);
        Task AcknowledgeAlarms(int Address);
        Task<IEnumerable<SystemEventTypes>> GetSystemEventTypesAsync();
        Task<IEnumerable<SystemEventSubTypes>> GetSystemEventSubTypesAsync();
    }
}
