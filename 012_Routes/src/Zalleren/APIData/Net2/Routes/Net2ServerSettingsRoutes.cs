/*
 * Registers two GET routes that take no request body and return what the settings service's async
 * calls produce: the server properties, and a string-to-bool map of features.
 */
using System;
using System.Collections.Generic;
using Zalleren.APIData.Net2.Services;
using Zalleren.Comms.HttpMessage;
using Zalleren.Comms.HttpMessage.Routes;

namespace Zalleren.APIData.Net2.Routes
{
    public static class Net2ServerSettingsRoutes
    {
        public static void AddNet2ServerSettingsServiceRoutes(this RouteTable routeTable, INet2ServerSettingsService net2ServerSettingsService) {

            // Both handlers ignore matchedRoute, because these literal paths carry no route values
            // to read.
            routeTable.AddRouteFunction<ServerProperties>(Verb.Get, "/Net2/System/Properties", async (matchedRoute) => 
                await net2ServerSettingsService.GetServerPropertiesAsync());

            routeTable.AddRouteFunction<IDictionary<string, bool>>(Verb.Get, "/Net2/System/Features", async (matchedRoute) => 
                await net2ServerSettingsService.GetServerFeaturesAsync());
        }
    }
}
