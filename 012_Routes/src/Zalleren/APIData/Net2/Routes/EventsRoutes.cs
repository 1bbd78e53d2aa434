/*
 * Registers the event query routes on a route table, each handler casting the injected service to
 * IEventsQueryService and returning its awaited list of events. The POST route takes its filter
 * from the request body, and the GET routes read their arguments from URI placeholders.
 */
using System.Collections.Generic;
using Zalleren.APIData.Net2.Services;
using Zalleren.Comms.HttpMessage;
using Zalleren.Comms.HttpMessage.Routes;

namespace Zalleren.APIData.Net2.Routes
{
    public static class EventsRoutes
    {
        /// <summary>
        /// The service is cast only when a request is handled, so a service that does not implement
        /// IEventsQueryService throws InvalidCastException inside that handler, not at
        /// registration.
        /// </summary>
        public static void AddEventsServiceRoutes(this RouteTable routeTable, IEventsService eventsService)
        {
            routeTable.AddRouteFunction<EventFilter, IEnumerable<Event>>(Verb.Post, "events", async (matchedRoute, reqBody) =>
            {
                var eventFilter = (EventFilter)reqBody; 
                
                return await ((IEventsQueryService)eventsService).GetFilteredEventsAsync(eventFilter); 
            });

            routeTable.AddRouteFunction<IEnumerable<Event>>(Verb.Get, "events/unknown_cards/{count}", async (matchedRoute) =>
            {
                // int.Parse throws FormatException for a count that is not numeric, such as "ten".
                return await ((IEventsQueryService) eventsService).GetLatestUnknownTokenAccessEventsAsync(int.Parse(matchedRoute.UriParams["count"]));                
            });

            routeTable.AddRouteFunction<IEnumerable<Event>>(Verb.Get, "events/filter/{filter}", async (matchedRoute) =>
            {
                // The filter is passed as raw URI text, whereas the POST route passes an
                // EventFilter bound from the body.
                return await ((IEventsQueryService)eventsService).GetFilteredEventsAsync(matchedRoute.UriParams["filter"].ToString());
            });

            routeTable.AddRouteFunction<IEnumerable<Event>>(Verb.Get, "events/newer_than/{id}", async (matchedRoute) =>
            {
                return await ((IEventsQueryService)eventsService).GetEventsNewerThanAsync(matchedRoute.UriParams["id"].ToString());
            });
            
            routeTable.AddRouteFunction<IEnumerable<Event>>(Verb.Get, "events", async (matchedRoute) =>
            {
                return await ((IEventsQueryService)eventsService).GetEventsAsync(); 
            });
        }
    }
}
