/*
 * Exposes the commands service over HTTP by registering routes on a route table. Two GET routes
 * read commands, and seven POST routes each take a typed input body, pass it to the matching
 * service method and return the resulting Command. Each handler only forwards to the service, so
 * all command logic lives there.
 */
using System;
using System.Collections.Generic;
using Zalleren.APIData.Net2.Commands;
using Zalleren.APIData.Net2.Services;
using Zalleren.Comms.HttpMessage;
using Zalleren.Comms.HttpMessage.Routes;

namespace Zalleren.APIData.Net2.Routes
{
    public static class CommandRoutes
    {
        /// <summary>
        /// As an extension method it is called as routeTable.AddCommandsServiceRoutes(service). The
        /// one service instance is captured by every handler and shared across all requests.
        /// </summary>
        public static void AddCommandsServiceRoutes(this RouteTable routeTable, ICommandsService commandsService)
        {
            routeTable.AddRouteFunction<IEnumerable<Command>>(Verb.GET, "/commands", async match =>
            {
                return await commandsService.GetAllAsync();
            });

            // Guid.Parse throws FormatException when the id segment is not a GUID, for example on
            // /commands/abc.
            routeTable.AddRouteFunction<Command>(Verb.GET, "/commands/{id}", async matchedRoute =>
                await commandsService.GetByIdAsync(Guid.Parse(matchedRoute.UriParams["id"]))
            );

            // The first type argument is the request body type and the second is the result type.
            // The handler casts requestObject to that same body type and ignores the first lambda
            // parameter.
            routeTable.AddRouteFunction<OpenDoorInput, Command>(Verb.POST, "/commands/open-door", async
                (matchedRoute, requestObject) => await commandsService.OpenDoorAsync((OpenDoorInput)requestObject));

            routeTable.AddRouteFunction<OpenDoorTimedInput, Command>(Verb.POST, "/commands/open-door-timed",
                async (uriParams, requestObject) =>
                    await commandsService.OpenDoorTimedAsync((OpenDoorTimedInput)requestObject));

            routeTable.AddRouteFunction<HoldDoorOpenInput, Command>(Verb.POST, "/commands/hold-door-open",
                async (uriParams, requestObject) => await commandsService.HoldDoorOpenAsync((HoldDoorOpenInput)requestObject));

            routeTable.AddRouteFunction<CloseDoorInput, Command>(Verb.POST, "/commands/close-door",
                async (uriParams, requestObject) => await commandsService.CloseDoorAsync((CloseDoorInput)requestObject));

            routeTable.AddRouteFunction<ControlDoorInput, Command>(Verb.POST, "/commands/control-door",
                async (uriParams, requestObject) => await commandsService.ControlDoorAsync((ControlDoorInput)requestObject));

            routeTable.AddRouteFunction<ResetAntipassbackInput, Command>(Verb.POST, "/commands/reset-antipassback",
                async (matchedRoute, requestObject) => await commandsService.ResetAntipassbackAsync((ResetAntipassbackInput)requestObject));

            routeTable.AddRouteFunction<LockdownInput, Command>(Verb.POST, "/commands/trigger-lockdown",
                async (matchedRoute, requestObject) => await commandsService.TriggerLockdownAsync((LockdownInput)requestObject));
        }
    }
}
