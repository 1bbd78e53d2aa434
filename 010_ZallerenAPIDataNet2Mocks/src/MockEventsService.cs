/*
 * Serves event queries from an in-memory MockDataStore, mostly after awaiting Datastore.Latency to
 * mimic a remote call. Each query reads the StandardEvents or UnknownTokenAccessEvents list and
 * either truncates it, keeps events after a parsed timestamp, or matches text in a
 * case-insensitive way. The plain-string search and the EventFilter search use different matching
 * rules, so they can return different sets for the same phrase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zalleren.APIData.Net2.Services;

namespace Zalleren.APIData.Net2.Mocks
{
    public class MockEventsService : MockService, IEventsService, IEventsQueryService
    {
        public MockEventsService(MockDataStore datastore) : base(datastore)
        {
        }

        public async Task<IEnumerable<Event>> GetLatestUnknownTokenAccessEventsAsync(int maxNum)
        {
            await Task.Delay(Datastore.Latency);
            // Take yields at most maxNum events in list order; zero or a negative maxNum gives an
            // empty sequence.
            return await Task.FromResult(Datastore.UnknownTokenAccessEvents.Take(maxNum));
        }

        public async Task<IEnumerable<Event>> GetEventsAsync()
        {
            await Task.Delay(Datastore.Latency);
            // Caps the result at the first 100 events in list order.
            return Datastore.StandardEvents.Take(100);
        }

        public async Task<IEnumerable<Event>> GetEventsNewerThanAsync(string dateTime)
        {
            await Task.Delay(Datastore.Latency);
            return FindEventsNewerThan(Datastore.StandardEvents, dateTime);
        }

        private List<Event> FindEventsNewerThan(List<Event> events, string dateTime)
        {
            var res = new List<Event>();
            // Parse throws on null or unreadable text. The test below is strictly greater, so with
            // "2020-01-01T00:00:00Z" an event at exactly that instant is left out.
            var fromDateTime = DateTimeOffset.Parse(dateTime);

            foreach (var e in events)
            {
                if (e.EventDate > fromDateTime)
                {
                    res.Add(e);
                }
            }

            return res;
        }

        public async Task<IEnumerable<Event>> GetFilteredEventsAsync(string searchTerm)
        {
            await Task.Delay(Datastore.Latency);

            return FindEvents(Datastore.StandardEvents, searchTerm);
        }

        private List<Event> FindEvents(List<Event> events, string searchTerm)
    {
        var res = new List<Event>();
        // A null searchTerm throws here. An empty term matches every event that has at least one
        // of the five fields non-null, since Contains("") is true.
        var lcSearch = searchTerm.ToLower();

        // The else-if chain stops at the first matching field, so each event is added at most
        // once.
        foreach (var e in events)
        {
            if (e.FirstName != null && e.FirstName.ToLower().Contains(lcSearch))
            {
                res.Add(e);
            }
            else if (e.LastName != null && e.LastName.ToLower().Contains(lcSearch))
            {
                res.Add(e);
            }
            else if (e.EventTypeDescription != null && e.EventTypeDescription.ToLower().Contains(lcSearch))
            {
                res.Add(e);
            }
            else if (e.EventSubTypeDescription != null && e.EventSubTypeDescription.ToLower().Contains(lcSearch))
            {
                res.Add(e);
            }
            else if (e.Where != null && e.Where.ToLower().Contains(lcSearch))
            {
                res.Add(e);
            }
        }

        return res;
    }


        public async Task<IEnumerable<Event>> GetFilteredEventsAsync(EventFilter filter)
        {
            var events = await Task.FromResult(Datastore.StandardEvents);

            // Spaces are stripped from the phrase and from the field values, so matching ignores
            // spaces on both sides.
            var lcSearch = filter.SearchPhrase.ToLower().Replace(" ", "");

            // A phrase of only spaces becomes "" and returns the whole unfiltered list; a null
            // SearchPhrase throws on the line above.
            if (string.IsNullOrWhiteSpace(lcSearch))
                return events;

            // Each field appends its own matches, so an event whose FirstName and LastName both
            // contain "an" appears twice. A null SearchFields searches all three fields. With
            // exact match, "Ann Lee" becomes "annlee" and equals a FirstName of "Ann Lee".
            List<Event> filteredEvents = new List<Event>();

            if (filter.SearchFields == null || filter.SearchFields.Contains(EventFilterSearchFields.FirstName))
            {
                if (filter.SearchExactMatch)
                    filteredEvents.AddRange(events.Where(e => e.FirstName != null && e.FirstName.ToLower().Replace(" ", "") == lcSearch));
                else
                    filteredEvents.AddRange(events.Where(e => e.FirstName != null && e.FirstName.ToLower().Replace(" ", "").Contains(lcSearch)));
            }
            if (filter.SearchFields == null || filter.SearchFields.Contains(EventFilterSearchFields.LastName))
            {
                if (filter.SearchExactMatch)
                    filteredEvents.AddRange(events.Where(e => e.LastName != null && e.LastName.ToLower().Replace(" ", "") == lcSearch));
                else
                    filteredEvents.AddRange(events.Where(e => e.LastName != null && e.LastName.ToLower().Replace(" ", "").Contains(lcSearch)));
            }
            if (filter.SearchFields == null || filter.SearchFields.Contains(EventFilterSearchFields.EventType))
            {
                if (filter.SearchExactMatch)
                    filteredEvents.AddRange(
                        events.Where(e => e.EventTypeDescription != null && e.EventTypeDescription.ToLower().Replace(" ", "") == lcSearch));
                else
                    filteredEvents.AddRange(
                        events.Where(e => e.EventTypeDescription != null && e.EventTypeDescription.ToLower().Replace(" ", "").Contains(lcSearch)));
            }

            return filteredEvents;
        }

        public async Task<IEnumerable<Event>> GetFilteredEventsTestAsync(EventFilter filter)
        {
            // Delegates with the same filter, so results match GetFilteredEventsAsync exactly.
            return await GetFilteredEventsAsync(filter);
        }
    }
}
