/*
 * Wires the Net2 API's HTTP routes into one RouteTable with a single call. Its one extension
 * method takes seventeen service objects and passes each, in turn, to the registration extension
 * for that service, so all of them add their routes to the same table.
 */
using Zalleren.APIData.Net2.Services;
using Zalleren.Comms.HttpMessage.Routes;

namespace Zalleren.APIData.Net2.Routes
{
    public static class AllRoutes
    {
        /// <summary>
        /// Called as routeTable.AddNet2ConnectRoutes(...); it returns nothing and only adds entries
        /// to the table passed as this, so every one of the seventeen services has to be supplied.
        /// </summary>
        public static void AddNet2ConnectRoutes(this RouteTable routeTable,
            IDoorsService doorsService,
            IDoorGroupsService doorgroupsService,
            ICommandsService commandsService,
            IUsersService usersService,
            IReportsService reportsService,
            IRollCallReportsService rollCallReportsService,
            IDepartmentsService departmentsService,
            IAreaGroupsService areaGroupsService,
            IAccessLevelsService accessLevelsService,
            ICustomFieldsService customFieldsService,
            INet2ServerSettingsService net2ServerSettingsService,
            IEventsService eventsService,
            IApiAuthorizationService authorizationService,
            INet2VersionService net2VersionService,
            ITimezonesService timezonesService,
            ILockdownService lockdownService,
            IMfaService mfaService)
        {
            routeTable.AddDoorsServiceRoutes(doorsService);
            routeTable.AddDoorGroupsServiceRoutes(doorgroupsService);
            routeTable.AddCommandsServiceRoutes(commandsService);
            routeTable.AddUsersServiceRoutes(usersService);
            routeTable.AddReportsServiceRoutes(reportsService);
            // The roll-call reports service is registered through AddRollCallServiceRoutes, whose
            // name differs from the parameter's.
            routeTable.AddRollCallServiceRoutes(rollCallReportsService);
            routeTable.AddDepartmentsServiceRoutes(departmentsService);
            routeTable.AddAreaGroupsServiceRoutes(areaGroupsService);
            routeTable.AddAccessLevelsServiceRoutes(accessLevelsService);
            routeTable.AddCustomFieldsServiceRoutes(customFieldsService);
            routeTable.AddNet2ServerSettingsServiceRoutes(net2ServerSettingsService);
            routeTable.AddEventsServiceRoutes(eventsService);
            // Adds the revoke and request endpoints defined in ApiAuthorizationRoutes.
            routeTable.AddAuthorizationServiceRoutes(authorizationService);
            routeTable.AddNet2VersionServiceRoutes(net2VersionService);
            routeTable.AddTimezonesServiceRoutes(timezonesService);
            routeTable.AddLockdownServiceRoutes(lockdownService);
            routeTable.AddMfaServiceRoutes(mfaService);
        }
    }
}
