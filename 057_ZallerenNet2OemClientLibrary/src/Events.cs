using System.Collections.Generic;

namespace Zalleren.Net2.OemClientLibrary
{
    /// <summary>
    /// This class manages a collection of events tables
    /// </summary>
    internal class Events : IEvents
    {
        //  ====================================================================

        private EventsSet _eventsDataSet;

        //  ====================================================================

        /// <summary>
        /// Create an instance of the Events class
        /// </summary>
        /// <param name="newSet"></param>
        public Events(EventsSet newSet)
        {
            // The set is stored as given, not copied; later changes to its Event table show up in
            // EventsList.
            _eventsDataSet = newSet;
        }

        //  ====================================================================

        /// <summary>
        /// Get the EventsSet datasource
        /// </summary>
        public EventsSet EventsDataSource
        {
            get
            {
                return _eventsDataSet;
            }
        }

        //  ====================================================================

        /// <summary>
        /// The list of events as a dictionary of EventID -> IEventView pairs
        /// </summary>
        public Dictionary<int, IEventView> EventsList()
        {
            // A new dictionary is built on every call, so callers get a snapshot and edits to it
            // do not touch the dataset.
            Dictionary<int, IEventView> eventsList = new Dictionary<int, IEventView>();

            EventView eView = null;
            foreach (EventsSet.EventRow eRow in _eventsDataSet.Event.Rows)
            {
                eView = new EventView(eRow);
                // Dictionary.Add throws ArgumentException if two rows share an EventID, so one
                // duplicate aborts the whole listing.
                eventsList.Add(eRow.EventID, eView);
            }

            return eventsList;
        }

        //  ====================================================================
    }
}
