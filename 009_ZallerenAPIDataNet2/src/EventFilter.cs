/*
 * Query options for fetching events: a row cap, a search phrase over chosen fields, an exact-match
 * switch, event types, a date window and a last event id.
 */
using System;
using System.Collections.Generic;

namespace Zalleren.APIData.Net2
{
    public class EventFilter
    {
        public int? MaxRows { get; set; }
        public string SearchPhrase { get; set; }
        public IEnumerable<EventFilterSearchFields> SearchFields { get; set; }
        public bool SearchExactMatch { get; set; }
        public IEnumerable<EventFilterTypes> TypeIds { get; set; }
        public DateTime? Start { get; set; }
        public DateTime? End { get; set; }
        /// <summary>
        /// This is a plain int, so it is 0 when not set.
        /// </summary>
        public int LastEventId { get; set; }
        public bool ShowAlarmsFirst { get; set; }
    }
}
