/*
 * Registers HTTP handlers on a route table that pass each request to an access-level service.
 * Handlers pick the service call by verb and route, then either cast the deserialized request body
 * to the model type or parse an integer ID from the matched URI parameters.
 */
using System.Collections.Generic;
using Zalleren.APIData.Net2.Services;
using Zalleren.Comms.HttpMessage;
using Zalleren.Comms.HttpMessage.Routes;

namespace Zalleren.APIData.Net2.Routes
{
    /// <summary>
    /// Add net2 AccessLevel routes for the web service
    /// </summary>
    public static class AccessLevelsRoutes
    {
        /// <summary>
        /// Add the AccessLevelsService routes to the specified, API data route table
        /// </summary>
        /// <param name="routeTable">The web service route table</param>
        /// <param name="accessLevelsService">The AccessLevelsService implementation</param>
        public static void AddAccessLevelsServiceRoutes(this RouteTable routeTable, IAccessLevelsService accessLevelsService)
        {
            // A PUT on the collection route takes a plain AccessLevel body and renames it, while
            // the single-item PUT below takes the fuller AccessLevelDetail and updates it.
            routeTable.AddRouteAction<AccessLevel>(Verb.PUT, Route.Members.UpdateAccessLevels, async (matchedRoute, reqBody) =>
                    await accessLevelsService.RenameAsync((AccessLevel)reqBody));

            routeTable.AddRouteAction<AccessLevelDetail>(Verb.PUT, Route.Members.UpdateAccessLevel, async (matchedRoute, reqBody) =>
                    await accessLevelsService.UpdateAsync((AccessLevelDetail)reqBody));

            // int.Parse throws on an ID that is not an integer, for example "abc" or a value above
            // int.MaxValue, so no service call is made.
            routeTable.AddRouteFunction<AccessLevelDetail>(Verb.GET, Route.Members.AccessLevelDetail, async matchedRoute =>
                    await accessLevelsService.GetAccessLevelDetailAsync(int.Parse(matchedRoute.UriParams[Route.Members.AccessLevelsIDParameter])));

            // This route is shared with the POST below, and the verb decides which handler runs.
            routeTable.AddRouteFunction<IEnumerable<AccessLevel>>(Verb.GET, Route.Members.AccessLevels, async matchedRoute =>
                    await accessLevelsService.GetAllAsync());

            // GET and the DELETE below share this route and its ID parameter.
            routeTable.AddRouteFunction<AccessLevel>(Verb.GET, Route.Members.AccessLevel, async matchedRoute =>
                    await accessLevelsService.GetByIdAsync(int.Parse(matchedRoute.UriParams[Route.Members.AccessLevelsIDParameter])));

            // AddRouteAction with no type argument registers a handler that reads no body and
            // returns no value.
            routeTable.AddRouteAction(Verb.DELETE, Route.Members.AccessLevel, async matchedRoute =>
                    await accessLevelsService.RemoveAsync(int.Parse(matchedRoute.UriParams[Route.Members.AccessLevelsIDParameter])));

            // The body is cast to AccessLevelDetail and the service's result is sent back as the
            // response.
            routeTable.AddRouteFunction<AccessLevelDetail, AccessLevelDetail>(Verb.POST, Route.Members.AccessLevels, async (matchedRoute, reqBody) =>
            {
                return await accessLevelsService.AddAsync((AccessLevelDetail)reqBody);
            });

            // The active areas come from the access-level service, like the other routes here.
            routeTable.AddRouteFunction<IEnumerable<ActiveArea>>(Verb.GET, Route.Members.ActiveAreas, async (matchedRoute) =>
            {
                return await accessLevelsService.GetActiveAreasAsync();
            });

        }
    }
}
