/*
 * Extension method that wires lockdown queries into a RouteTable: three GET paths each map to an
 * async handler that awaits one ILockdownService call and returns its result as that route's typed
 * response.
 */
using System;
using System.Collections.Generic;
using Zalleren.APIData.Net2;
using Zalleren.APIData.Net2.Services;
using Zalleren.Comms.HttpMessage;
using Zalleren.Comms.HttpMessage.Routes;

namespace Zalleren.APIData.Net2.Routes
{
    public static class LockdownRoutes
    {
        /// <summary>
        /// The same service instance is captured by all three handlers, so every request on these
        /// routes goes to that one object.
        /// </summary>
        public static void AddLockdownServiceRoutes(this RouteTable routeTable, ILockdownService lockdownService)
        {
            // The handlers read nothing from the matched route, so each response depends only on
            // what the service returns.
            routeTable.AddRouteFunction< IEnumerable<LockdownSummary>>(Verb.GET, Net2Paths.Lockdowns, async (matchedRoute) => 
            {
                return await lockdownService.GetLockdownSummaryAsync();
            });

            routeTable.AddRouteFunction<LockdownStatus>(Verb.GET, Net2Paths.LockdownStatus, async (matchedRoute) =>
            {
                return await lockdownService.GetLockdownStatusAsync();
            });

            routeTable.AddRouteFunction<LockdownRulesExist>(Verb.GET, Net2Paths.LockdownRulesExist, async (matchedRoute) =>
            {
                return await lockdownService.LockdownRulesExistAsync();
            });
        }

    }
    
}
