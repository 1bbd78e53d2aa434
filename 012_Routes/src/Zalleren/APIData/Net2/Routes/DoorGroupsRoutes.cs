namespace Zalleren.APIData.Net2.Routes
{
    using System;
    using System.Collections.Generic;
    using Zalleren.APIData.Net2.Services;
    using Zalleren.Comms.HttpMessage;
    using Zalleren.Comms.HttpMessage.Routes;

    /// <summary>
    /// Class containing methods to add routes to a <see cref="RouteTable"/> for getting <see cref="DoorGroup"/>
    /// records.
    /// </summary>
    public static partial class DoorGroupsRoutes
    {
        /// <summary>
        /// Add routes provided by <see cref="IDoorGroupsService"/> to a <see cref="RouteTable"/>.
        /// </summary>
        /// <param name="routeTable"> The <see cref="RouteTable"/> to add routes to. </param>
        /// <param name="doorsGroupsService"> A service that responds to queries about
        /// <see cref="DoorGroup"/> objects. </param>
        public static void AddDoorGroupsServiceRoutes(this RouteTable routeTable, IDoorGroupsService doorsGroupsService)
        {
            // The id segment is parsed with int.Parse, so a non-numeric value throws
            // FormatException and one outside the Int32 range throws OverflowException before the
            // service is queried. IdPathParameter must name the same placeholder that IdPath
            // declares, or the UriParams lookup fails.
            routeTable.AddRouteFunction<DoorGroup>(
                Verb.GET,
                IdPath,
                async matchedRoute => await doorsGroupsService.GetByIdAsync(
                    int.Parse(matchedRoute.UriParams[IdPathParameter])));

            // This route takes no path parameters and returns the service's whole door group
            // collection.
            routeTable.AddRouteFunction<IEnumerable<DoorGroup>>(
                Verb.GET,
                AllPath,
                async matchedRoute => await doorsGroupsService.GetAllAsync());
        }
    }
}
