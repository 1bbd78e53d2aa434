/*
 * Registers timezone and custom day type HTTP handlers on a route table, each delegating to one
 * ITimezonesService. Handlers read the "id" URI parameter, convert it to an int, await the
 * matching service call and return its result. PUT and POST handlers also pass the request body on
 * as a TimezoneDetail.
 */
using System.Collections.Generic;
using Zalleren.APIData.Net2.Services;
using Zalleren.Comms.HttpMessage;
using Zalleren.Comms.HttpMessage.Routes;

namespace Zalleren.APIData.Net2.Routes
{
    public static class TimezoneRoutes
    {
        /// <summary>
        /// Every lambda captures the same timezonesService, so all registered handlers call into
        /// that one instance.
        /// </summary>
        public static void AddTimezonesServiceRoutes(this RouteTable routeTable, ITimezonesService timezonesService)
        {
            routeTable.AddRouteFunction<IEnumerable<Timezone>>(Verb.GET, Routes.Timezones.TimezonesV1,
                async matchedRoute => await timezonesService.GetAllAsync());

            // int.Parse throws FormatException for an id like "abc" and OverflowException for
            // "99999999999", before the service is called.
            routeTable.AddRouteFunction<Timezone>(Verb.GET, Routes.Timezones.TimezoneByIdV1,
                async matchedRoute => await timezonesService.GetByIdAsync(int.Parse(matchedRoute.UriParams["id"])));

            routeTable.AddRouteFunction<Timezone>(Verb.GET, Routes.Timezones.TimezoneByIdV1,
                async matchedRoute => await timezonesService.GetByIdAsync(int.Parse(matchedRoute.UriParams["id"])));

            // The request body arrives as reqBody and is cast to TimezoneDetail, then sent with
            // the parsed id.
            routeTable.AddRouteFunction<TimezoneDetail, TimezoneDetail>(Verb.PUT, Routes.Timezones.TimezoneByIdV1,
                async (matchedRoute, reqBody) =>
                    await timezonesService.UpdateAsync(int.Parse(matchedRoute.UriParams["id"]),
                        (TimezoneDetail) reqBody));

            // A route action returns no value, so only the RemoveAsync task is awaited.
            routeTable.AddRouteAction(Verb.DELETE, Routes.Timezones.TimezoneByIdV1,
                async matchedRoute =>
                    await timezonesService.RemoveAsync(int.Parse(matchedRoute.UriParams["id"])));

            // The collection URI carries no id, so the new timezone comes entirely from the body.
            routeTable.AddRouteFunction<TimezoneDetail, TimezoneDetail>(Verb.POST, Routes.Timezones.TimezonesV1,
                async (matchedRoute, reqBody) => await timezonesService.AddAsync((TimezoneDetail) reqBody));

            // This URI differs from TimezoneByIdV1 and returns the fuller TimezoneDetail instead
            // of Timezone.
            routeTable.AddRouteFunction<TimezoneDetail>(Verb.GET, Routes.Timezones.TimezoneDetailByIdV1,
                async matchedRoute =>
                    await timezonesService.GetTimezoneDetailAsync(int.Parse(matchedRoute.UriParams["id"])));

            routeTable.AddRouteFunction<IEnumerable<CustomDayType>>(Verb.GET, Routes.Timezones.CustomDayTypesV1,
                async matchedRoute => await timezonesService.GetDayTypesAsync());

            routeTable.AddRouteFunction<CustomDayType>(Verb.GET, Routes.Timezones.CustomDayTypeByIdV1,
                async matchedRoute =>
                    await timezonesService.GetDayTypeAsync(int.Parse(matchedRoute.UriParams["id"])));
        }
    }
}
