using System.Collections.Generic;
using Zalleren.Comms.HttpMessage;
using Zalleren.Comms.HttpMessage.Routes;
using Zalleren.APIData.Net2.Services;

namespace Zalleren.APIData.Net2.Routes
{
    /// <summary>
    /// Class containing the custom field V2 API data service routes.
    /// </summary>
    public static class CustomFieldsRoutes
    {
        /// <summary>
        /// Adds all the custom field data service routes.
        /// </summary>
        /// <param name="routeTable">The routing table to add the custom field data service routes to.</param>
        /// <param name="customFieldsService">The custom field data service.</param>
        public static void AddCustomFieldsServiceRoutes(this RouteTable routeTable, ICustomFieldsService customFieldsService)
        {
            // The {id:int} segment constrains the value to an integer, which is then parsed with
            // int.Parse; a value outside Int32 range would make int.Parse throw rather than reach
            // the service.
            routeTable.AddRouteFunction<AccessLevel>(Verb.GET, @"/online/v2/customfields/{id:int}", async matchedRoute => {
                return await customFieldsService.GetByIdAsync(int.Parse(matchedRoute.UriParams["id"]));
            });
            // This route has no id segment and returns only the field names, not full custom field
            // definitions.
            routeTable.AddRouteFunction<IEnumerable<CustomFieldName>>(Verb.GET, @"/online/v2/customfields", async match => {
                return await customFieldsService.GetAllAsync();
            });
        }
    }

}
