using Zalleren.APIData.Net2.Notifications;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Services
{
    /// <summary>
    /// Service for querying Events known by the system.
    /// </summary>
    public interface IEventsQueryService
    {
        /// <summary>
        /// Gets the latest from events where the token is unknown grouped by token and reader.
        /// E.g. Invalid token on reader 1 or Invalid token on reader 2
        /// </summary>
        /// <param name="maxNum">The maximum number of events to return</param>
        /// <returns>A collection of (MaxNum) cards of unknown tokens</returns>
        Task<IEnumerable<Event>> GetLatestUnknownTokenAccessEventsAsync(int maxNum);

        /// <summary>
        /// Get the full results of the events table.
        /// </summary>
        /// <returns>A set of events from the events table</returns>
        Task<IEnumerable<Event>> GetEventsAsync();

        /// <summary>
        /// Get the results of the events table newer than the date and time given, if none returns an empty list
        /// </summary>
        /// <returns>A set of events from the events table</returns>
        Task<IEnumerable<Event>> GetEventsNewerThanAsync(string dateTime);

        /// <summary>
        /// Get the results of the events table matching the search query
        /// </summary>
        /// <param name="searchTerm">The search term</param>
        /// <returns></returns>
        Task<IEnumerable<Event>> GetFilteredEventsAsync(string searchTerm);

        /// <summary>
        /// Gets the filtered events.
        /// </summary>
        /// <param name="filter">The search object</param>
        /// <returns></returns>
        Task<IEnumerable<Event>> GetFilteredEventsAsync(EventFilter filter);


    }
}
