/*
 * Builds the event pipeline that feeds the local event hub. It reads the hub url and client id
 * from the Net2Online settings, builds the SQL-backed roll call, events and authorization services
 * around one SqlClient and one principal service, and makes an engine refresh token. It then opens
 * a SignalR connection to the "eventHubLocal" hub and wraps it in a notification service. Five
 * Net2 filters are registered on a new EventsProxyServer, all sending through that one service,
 * which is also published for the roll call controller.
 */
namespace Zalleren.Net2.LocalWebApi
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using AutoMapper;
    using log4net;
    using Microsoft.AspNet.SignalR.Client;
    using Zalleren.APIData.Net2.Net2Server;
    using Zalleren.APIData.Net2.Net2Server.MappingProfiles;
    using Zalleren.Data.SqlClient;
    using Zalleren.Net2.CommsServer;
    using Zalleren.Net2.LocalWebApi.Auth;
    using Zalleren.Net2.Net2Server.Events;
    using Zalleren.Net2.Utils;
    using Net2OnlineLibrary;

    /// <summary>
    /// The local events server: 054's proxy with its Net2 event filters, sending to the local
    /// event hub through a Net2EventsNotificationService whose access tokens come from the Local
    /// Web API's token endpoint. Built as 005's Setup builds the Net2Online one.
    /// </summary>
    public static class LocalEventsProxyServer
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The notification service of the server made last; the roll call controller notifies on it.
        /// </summary>
        public static INotificationService NotificationService { get; private set; }

        /// <summary>
        /// Despite the name this runs synchronously, as 005's CreateNet2OnlineEventsProxyServerAsync does.
        /// </summary>
        public static EventsProxyServer CreateServerAsync(IList<Net2OnlineSetting> serviceSettings, ICommsServer commsServer,
            CancellationToken shutdownCancellationToken)
        {
            // If no setting has this name, FirstOrDefault returns null and ?.Value passes that on,
            // so url (and clientId below) can be null rather than the call throwing.
            var url = serviceSettings.FirstOrDefault(x => x.Name == Net2OnlineConsts.NET2_ONLINE_SETTING_LOCAL_URL)?.Value;
            var clientId = serviceSettings.FirstOrDefault(x => x.Name == Net2OnlineConsts.NET2_ONLINE_SETTING_LOCAL_CLIENTID)?.Value;
            Logger.Info($"Connecting to local events hub: {url}");

            // The mapper only carries the roll call report and muster point profiles that the
            // SqlClient maps with here.
            var mapper = new MapperConfiguration(cfg =>
            {
                cfg.AddProfile(new RollCallReportsMappingProfile());
                cfg.AddProfile(new MusterPointMappingProfile());
            }).CreateMapper();
            // This one SqlClient is shared by the roll call, events and authorization services, as
            // is the principal service made next.
            var sqlClient = new SqlClient(new SqlConnectionFactory(DataProvider.ConnectionString), mapper);
            var currentPrincipalService = new Auth.CurrentPrincipalService();
            var rollCallReportService = new Net2ServerRollCallReportsService(sqlClient, shutdownCancellationToken, Net2Settings.RollCallPeriod, currentPrincipalService);
            var eventsService = new Net2ServerEventsService(sqlClient, shutdownCancellationToken, currentPrincipalService);
            var apiAuthorizationService = new Net2ServerApiAuthorizationService(sqlClient, shutdownCancellationToken, eventsService, new Net2MFA(), System.Environment.MachineName, true);
            // The refresh token is made once, before the hub connection exists, and is handed to
            // the notification service together with the authorization service that made it.
            var token = apiAuthorizationService.CreateEngineRefreshToken();

            var eventsRepository = new EventsRepository();
            // With useDefaultUrl false, the SignalR client uses the url exactly as configured and
            // does not append "/signalr".
            var hubConnection = new HubConnection(url, false).AsAdapter();
            // This hub name has to match the hub the Local Web API hosts, or no events arrive.
            var hubProxy = hubConnection.CreateHubProxy("eventHubLocal");
            // The same clientId value is passed for two separate parameters.
            var notificationService = new Net2EventsNotificationService(hubConnection, hubProxy, shutdownCancellationToken, token, clientId, clientId, apiAuthorizationService);

            var server = new EventsProxyServer(notificationService);
            // The device event filter and the muster point filter share one EventsRepository for
            // their area and user lookups.
            server.RegisterFilter(new Net2DeviceEventFilter(commsServer, notificationService, eventsRepository));
            server.RegisterFilter(new Net2DeviceDoorOpenEventFilter(commsServer, notificationService));
            server.RegisterFilter(new Net2DeviceStatusEventFilter(commsServer, notificationService));
            server.RegisterFilter(new Net2LockdownEventFilter(commsServer, notificationService));
            server.RegisterFilter(new MusterPointEventFilter(commsServer, notificationService, rollCallReportService, eventsRepository));

            // This is set only after every filter is registered, and each call replaces it, so it
            // always refers to the most recently built server.
            NotificationService = notificationService;
            return server;
        }
    }
}
