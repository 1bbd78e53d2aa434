/*
 * Registers HTTP handlers that map report URLs onto calls to one captured reports service, parsing
 * integer path segments from each matched route's URI parameters. Read and POST handlers return
 * the service result, while PUT and DELETE handlers return nothing.
 */
using Zalleren.APIData.Net2.Services;
using Zalleren.Comms.HttpMessage;
using Zalleren.Comms.HttpMessage.Routes;
using System.Collections.Generic;

namespace Zalleren.APIData.Net2.Routes
{
	public static class ReportsRoutes
    {
		/// <summary>
		/// Adds the reports related routes to the route table
		/// </summary>
		/// <param name="routeTable">Route Table to which the above routes would be added</param>
		/// <param name="reportsService">A concrete implementation of <see ref="IReportsService"/></param>
		public static void AddReportsServiceRoutes(this RouteTable routeTable, IReportsService reportsService)
		{
			// GET: /api/reports
			routeTable.AddRouteFunction<IEnumerable<Report>>(
				Verb.GET,
				"/api/reports",
				async (_) =>
				{
					return await reportsService.GetAllAsync();
				});

			// GET: /api/reports/details/{reportId}
			routeTable.AddRouteFunction<Report>(
				Verb.GET,
				"/api/reports/details/{reportId}",
				async (matchedRoute) =>
				{
					// int.Parse throws on a non-numeric or out-of-range segment, so a path like
					// /api/reports/details/abc never reaches the service.
					return await reportsService.GetByIdAsync(int.Parse(matchedRoute.UriParams["reportId"]));
				});

			// GET: /api/reports/reportItems/{reportId}/{start}/{count}
			routeTable.AddRouteFunction<IEnumerable<IEnumerable<string>>>(
				Verb.GET,
				"/api/reports/reportItems/{reportId}/{start}/{count}",
				async (matchedRoute) =>
				{
					// The service must also implement IReportsQueryService, because otherwise the
					// as-cast yields null. For example, /api/reports/reportItems/5/0/20 calls
					// GetReportItemsByIdAsync(5, 0, 20).
					return await (reportsService as IReportsQueryService).GetReportItemsByIdAsync(
						int.Parse(matchedRoute.UriParams["reportId"]),
						int.Parse(matchedRoute.UriParams["start"]),
						int.Parse(matchedRoute.UriParams["count"]));
				});

			// GET: /api/reports/{categoryId}
			routeTable.AddRouteFunction<IEnumerable<Report>>(
				Verb.GET,
				"/api/reports/{categoryId}",
				async (matchedRoute) =>
				{
					// This uses the category overload of GetAllAsync, so /api/reports/7 lists
					// reports for category 7.
					return await reportsService.GetAllAsync(int.Parse(matchedRoute.UriParams["categoryId"]));
				});

			// POST: /api/reports
			routeTable.AddRouteFunction<Report, Report>(
				Verb.POST,
				"/api/reports",
				async (matchedRoute, reqBody) =>
				{
					// The request body is cast to Report, and whatever the service returns is sent
					// back.
					return await reportsService.AddAsync((Report)reqBody);
				});

			// PUT: /api/reports/details/{reportId}
			routeTable.AddRouteAction<Report>(
				Verb.PUT,
				"/api/reports/details/{reportId}",
				async (matchedRoute, reqBody) =>
				{
					// The id comes from the URL, separate from the body.
					await reportsService.UpdateAsync(int.Parse(matchedRoute.UriParams["reportId"]), (Report)reqBody);
				});

			// DELETE: /api/reports/details/{reportId}
			routeTable.AddRouteAction(
				Verb.DELETE,
				"/api/reports/details/{reportId}",
				async (matchedRoute) =>
				{
					await reportsService.RemoveAsync(int.Parse(matchedRoute.UriParams["reportId"]));
				});
		}
	}
}
