/*
 * Registers department routes on a RouteTable, each forwarding to one IDepartmentsService call.
 * Path ids go through int.Parse, so a non-numeric segment throws FormatException before the
 * service runs.
 */
using System;
using System.Collections.Generic;
using Zalleren.APIData.Net2.Services;
using Zalleren.Comms.HttpMessage;
using Zalleren.Comms.HttpMessage.Routes;

namespace Zalleren.APIData.Net2.Routes
{
    public static class DepartmentsRoutes
    {
        public static void AddDepartmentsServiceRoutes(this RouteTable routeTable, IDepartmentsService departmentsService)
        {
            // The request body is cast to Department, so a body of any other type throws
            // InvalidCastException.
            routeTable.AddRouteFunction<Department, Department>(Verb.Post, "/departments", async (uriParams, reqBody) => await departmentsService.AddAsync((Department)reqBody));
            routeTable.AddRouteFunction<IEnumerable<Department>>(Verb.Get, "/departments", async matchedRoute => await departmentsService.GetAllAsync());
            // For a request to /users/7/departments, the user_id segment "7" is parsed and 7 is
            // passed to the service.
            routeTable.AddRouteFunction<IEnumerable<Department>>(Verb.Get, "/users/{user_id}/departments", async matchedRoute => await departmentsService.GetUsersDepartmentsAsync(int.Parse(matchedRoute.UriParams["user_id"])));
            routeTable.AddRouteFunction<Department>(Verb.Get, "/departments/{department_id}", async matchedRoute => await departmentsService.GetByIdAsync(int.Parse(matchedRoute.UriParams["department_id"])));
            // Shares the /departments/{department_id} template with the GET and DELETE routes; the
            // verb selects which one runs.
            routeTable.AddRouteAction<Department>(Verb.Patch, "/departments/{department_id}", async (matchedRoute, reqBody) => await departmentsService.UpdateAsync(int.Parse(matchedRoute.UriParams["department_id"]), (Department)reqBody));
            routeTable.AddRouteAction(Verb.Delete, "/departments/{department_id}", async matchedRoute => await departmentsService.RemoveAsync(int.Parse(matchedRoute.UriParams["department_id"])));
        }
    }
}
