/*
 * Registers two GET routes on a route table, both answered by the area-groups service: one returns
 * every door group, the other returns the group whose numeric id is in the URI.
 */
using Zalleren.APIData.Net2.Services;
using Zalleren.Comms.HttpMessage;
using Zalleren.Comms.HttpMessage.Routes;
using System.Collections.Generic;

namespace Zalleren.APIData.Net2.Routes
{
    public static class AreaGroupsRoutes
    {
        public static void AddAreaGroupsServiceRoutes(this RouteTable routeTable, IAreaGroupsService areaGroupsService)
        {
            routeTable.AddRouteFunction<IEnumerable<DoorGroup>>(Verb.GET, "/api/area_groups", async matchedRoute => await areaGroupsService.GetAllAsync());
            // For example, "/api/area_groups/7" calls GetByIdAsync(7); int.Parse throws on an id
            // that is not an integer, such as "abc".
            routeTable.AddRouteFunction<DoorGroup>(Verb.GET, "/api/area_groups/:id", async matchedRoute => await areaGroupsService.GetByIdAsync(int.Parse(matchedRoute.UriParams["id"])));
        }
    }
}
