/*
 * Registers the roll call report endpoints on a route table and binds each one to a call on the
 * given service. Every handler reads the integer IDs from the URI placeholders, passes them and
 * any request body to the matching service method, and returns the awaited result. The placeholder
 * names in each route pattern must match the keys read from UriParams.
 */
using System.Collections.Generic;
using System.Net.Http;
using Zalleren.Comms.HttpMessage;
using Zalleren.Comms.HttpMessage.Routes;
using Zalleren.APIData.Net2.Services;
using System;


namespace Zalleren.APIData.Net2.Routes
{
    /// <summary>
    /// Static extension class, so a host calls routeTable.AddRollCallServiceRoutes(service) once to
    /// register every route below against that single service instance.
    /// </summary>
    public static class RollCallReportsRoutes
    {
        // Add routes related to roll call reports
        public static void AddRollCallServiceRoutes(this RouteTable routeTable, IRollCallReportsService rollCallReportsService)
        {
            // GetRollCallReports
            routeTable.AddRouteFunction<IEnumerable<RollCallReport>>(Verb.GET, "rollcallreports", async (MatchedRoute matchedRoute) =>
            {
                return await rollCallReportsService.GetAllAsync();
            });

            // GetRollCallReport
            routeTable.AddRouteFunction<RollCallReport>(Verb.GET, "rollcallreports/:id", async (MatchedRoute matchedRoute) =>
            {
                // The key "id" matches the ":id" placeholder, so a request for rollcallreports/7
                // gives 7. int.Parse throws FormatException on a non-numeric segment such as
                // "abc", and OverflowException on a value beyond Int32.
                int rollCallReportID = int.Parse(matchedRoute.UriParams["id"]);
                return await rollCallReportsService.GetByIdAsync(rollCallReportID);
            });

            // AddRollCallReport
            routeTable.AddRouteFunction<RollCallReport, RollCallReport>(Verb.POST, "rollcallreports", async (MatchedRoute matchedRoute, object reqBody) =>
            {
                // The two-type overload supplies the body as object, so it is cast to the declared
                // request type; a body of another runtime type makes the cast throw
                // InvalidCastException.
                RollCallReport rcr = (RollCallReport)reqBody;
                return await rollCallReportsService.AddAsync(rcr);
            });

            // GetRollCallReportItems
            routeTable.AddRouteFunction<IEnumerable<RollCallReportItem>>(Verb.GET, "rollcallreports/:id/details", async (MatchedRoute matchedRoute) =>
            {
                int rollCallReportID = int.Parse(matchedRoute.UriParams["id"]);
                return await rollCallReportsService.GetRollCallReportItems(rollCallReportID);
            });

            // GetRollCallReportItem
            routeTable.AddRouteFunction<RollCallReportItem>(Verb.GET, "rollcallreports/:id/details/:itemid", async (MatchedRoute matchedRoute) =>
            {
                int rollCallReportID = int.Parse(matchedRoute.UriParams["id"]);
                // Both IDs are passed, so an item is looked up within its parent report, as in
                // rollcallreports/3/details/12 giving report 3 and item 12.
                int rollCallReportItemID = int.Parse(matchedRoute.UriParams["itemid"]);
                return await rollCallReportsService.GetRollCallReportItem(rollCallReportID, rollCallReportItemID);
            });

            // GetRollCallReportMusterPoints
            routeTable.AddRouteFunction<IEnumerable<MusterPoint>>(Verb.GET, "rollcallreports/:id/musterpoints", async (MatchedRoute matchedRoute) =>
            {
                int rollCallReportID = int.Parse(matchedRoute.UriParams["id"]);
                return await rollCallReportsService.GetRollCallReportMusterPoints(rollCallReportID);
            });

            // AddSafeUserRecord
            routeTable.AddRouteFunction<RollCallReportSafeUser, RollCallReportSafeUser>(Verb.POST, "rollcallreports/:id/musterpoints/:mpid/safeuser", async (MatchedRoute matchedRoute, object reqBody) =>
            {
                // All three path levels are parsed and passed, so the service receives the report,
                // the muster point and the posted record together.
                int rollCallReportID = int.Parse(matchedRoute.UriParams["id"]);
                int musterPointID = int.Parse(matchedRoute.UriParams["mpid"]);
                RollCallReportSafeUser rcrsu = (RollCallReportSafeUser)reqBody;

                return await rollCallReportsService.AddSafeUserRecordAsync(rollCallReportID, musterPointID, rcrsu);
            });

            // DeleteSafeUserRecord
            routeTable.AddRouteAction(Verb.DELETE, "rollcallreports/:id/musterpoints/:mpid/safeuser/:rcrsuid", async (MatchedRoute matchedRoute) =>
            {
                // Deletion takes the same report and muster point IDs plus the record ID from
                // ":rcrsuid", and returns no body because it is registered as an action rather
                // than a function.
                int rollCallReportID = int.Parse(matchedRoute.UriParams["id"]);
                int musterPointID = int.Parse(matchedRoute.UriParams["mpid"]);
                int rollCallReportSafeUserId = int.Parse(matchedRoute.UriParams["rcrsuid"]);

                await rollCallReportsService.DeleteSafeUserRecordAsync(rollCallReportID, musterPointID, rollCallReportSafeUserId);
            });           
        }
    }
}
