/*
 * Registers GET routes for door data on a route table, and each route forwards to one method of a
 * door service. A private handler object holds the service, and its instance methods are passed as
 * delegates, so every route shares that one service reference. Handlers that take an id read it
 * from the matched route's URI parameters, parse it as an int and await the service call,
 * returning the result as an object.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zalleren.APIData.Net2.Services;
using Zalleren.Comms.HttpMessage;
using Zalleren.Comms.HttpMessage.Routes;

namespace Zalleren.APIData.Net2.Routes
{
	/// <summary>
	/// Adds the Doors service routes.
	/// </summary>
	public static class DoorsRoutes
	{
		/// <summary>
		/// Adds the doors service routes.
		/// </summary>
		/// <param name="routeTable">The route table.</param>
		/// <param name="doorsService">The doors service.</param>
		public static void AddDoorsServiceRoutes(this RouteTable routeTable, IDoorsService doorsService)
		{
			// Each delegate registered below is bound to this instance, so the field must be set
			// before any route runs; a null service would only fail when a request arrives.
			DoorsRouteHandlers handlers = new DoorsRouteHandlers();
			handlers.doorsService = doorsService;

			routeTable.AddRouteFunction<IEnumerable<Door>>(Verb.GET, "doors/nodoorgroup", handlers.GetNoDoorGroupDoors);
			routeTable.AddRouteFunction<IEnumerable<Door>>(Verb.GET, "doors/doorgroup/:id", handlers.GetDoorGroupDoors);
			routeTable.AddRouteFunction<IEnumerable<Door>>(Verb.GET, "doors", handlers.GetAllDoors);
			routeTable.AddRouteFunction<IEnumerable<DoorWithStatus>>(Verb.GET, "doors/status", handlers.GetAllDoorsWithStatus2);
			routeTable.AddRouteFunction<Door>(Verb.GET, "doors/id/:id", handlers.GetDoorById);
			routeTable.AddRouteFunction<IEnumerable<DoorWithStatus>>(Verb.GET, "doors/nodoorgroup/status", handlers.GetNoDoorGroupDoorsWithStatus);
			routeTable.AddRouteFunction<IEnumerable<DoorWithStatus>>(Verb.GET, "doors/doorgroup/:id/status", handlers.GetDoorGroupDoorsWithStatus);
			routeTable.AddRouteFunction<IEnumerable<IGroup>>(Verb.GET, "doors/entities", handlers.GetDoorEntities);
			routeTable.AddRouteFunction<IEnumerable<IGroup>>(Verb.GET, "doors/accesspoints", handlers.GetAccessPointEntities);
			routeTable.AddRouteFunction<DoorStatus>(Verb.GET, "doors/id/:id/status", handlers.GetDoorStatus);
		}

		private sealed class DoorsRouteHandlers
		{
			/// <summary>
			/// Set once by AddDoorsServiceRoutes and read by every handler; the class is private,
			/// so nothing outside this file assigns it.
			/// </summary>
			public IDoorsService doorsService;

			/// <summary>
			/// The matched route is unused here; the parameter lets this method fit the same
			/// delegate shape as the handlers that do read it.
			/// </summary>
			internal async Task<object> GetNoDoorGroupDoors(MatchedRoute matchedRoute)
			{
				return await doorsService.GetDoorsInNoDoorGroupAsync();
			}

			internal async Task<object> GetDoorGroupDoors(MatchedRoute matchedRoute)
			{
				// int.Parse throws FormatException for a non-numeric id such as "abc" and
				// OverflowException beyond int range, so such requests fail before reaching the
				// service.
				return await doorsService.GetDoorsInDoorGroupAsync(int.Parse(matchedRoute.UriParams["id"]));
			}

			internal async Task<object> GetAllDoors(MatchedRoute matchedRoute)
			{
				return await doorsService.GetAllAsync();
			}

			internal async Task<object> GetNoDoorGroupDoorsWithStatus(MatchedRoute matchedRoute)
			{
				return await doorsService.GetDoorsInNoDoorGroupWithStatusAsync();
			}

			internal async Task<object> GetDoorGroupDoorsWithStatus(MatchedRoute matchedRoute)
			{
				return await doorsService.GetDoorsInDoorGroupWithStatusAsync(int.Parse(matchedRoute.UriParams["id"]));
			}

			internal async Task<object> GetAllDoorsWithStatus2(MatchedRoute matchedRoute)
			{
				return await doorsService.GetAllDoorsWithStatus();
			}

			internal async Task<object> GetDoorStatus(MatchedRoute matchedRoute)
			{
				return await doorsService.GetDoorStatusAsync(int.Parse(matchedRoute.UriParams["id"]));
			}

			internal async Task<object> GetDoorById(MatchedRoute matchedRoute)
			{
				return await doorsService.GetByIdAsync(int.Parse(matchedRoute.UriParams["id"]));
			}

			internal async Task<object> GetDoorEntities(MatchedRoute matchedRoute)
			{
				return await doorsService.GetDoorEntitiesAsync(Convert.ToBoolean(matchedRoute.UriParams["status"]));
			}

			internal async Task<object> GetAccessPointEntities(MatchedRoute matchedRoute)
			{
				return await doorsService.GetAccessPointEntitiesAsync(Convert.ToBoolean(matchedRoute.UriParams["status"]));
			}
		}
	}
}
