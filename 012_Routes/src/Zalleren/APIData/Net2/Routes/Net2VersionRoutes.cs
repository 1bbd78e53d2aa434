using System.Collections.Generic;
using Zalleren.APIData.Net2.Services;
using Zalleren.Comms.HttpMessage;
using Zalleren.Comms.HttpMessage.Routes;

namespace Zalleren.APIData.Net2.Routes
{
    /// <summary>
    /// An extended version of RouteTable, for add Net2 version route to a RouteTable.
    /// </summary>
    public static class Net2VersionRoutes
    {
        /// <summary>
        /// Adds a Net2 version listener to a RouteTable.
        /// </summary>
        /// <param name="routeTable">The route table which contain and map URLS to servies.</param>
        /// <param name="net2VersionService">The service which will be bounded to our URL.</param>
        public static void AddNet2VersionServiceRoutes(this RouteTable routeTable, INet2VersionService net2VersionService)
        {
            // The generic argument is the string version result the handler returns,
            // and the matchedRoute argument is ignored, so every GET on the
            // version path gets the same service answer.
            routeTable.AddRouteFunction<string>(Verb.GET, UrlPaths.Version, async matchedRoute => await net2VersionService.GetNet2Version());
        }
    }
}
