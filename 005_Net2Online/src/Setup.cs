/*
 * Builds the pieces that link a local Net2 installation to a remote online service.
 * GetNet2OnlineSettings fetches the remote settings list for a registration id. The other two
 * methods read that list by setting name. CreateNet2OnlineServer wires SQL-backed data services
 * into a route table and returns a Service Bus request/response server that turns exceptions into
 * HTTP status codes. CreateNet2OnlineEventsProxyServerAsync builds a SignalR-backed events proxy
 * whose filters push local events out. Settings must be fetched first, and an empty list makes
 * CreateNet2OnlineServer return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using AutoMapper;
using log4net;
using Microsoft.AspNet.SignalR.Client;
using Microsoft.ServiceBus.Messaging;
using Zalleren.APIData;
using Zalleren.APIData.Net2;
using Zalleren.APIData.Net2.Mocks;
using Zalleren.APIData.Net2.Net2Server;
using Zalleren.APIData.Net2.Net2Server.Adapters;
using Zalleren.APIData.Net2.Net2Server.MappingProfiles;
using Zalleren.APIData.Net2.Routes;
using Zalleren.APIData.Net2.Services;
using Zalleren.Comms;
using Zalleren.Comms.HttpMessage;
using Zalleren.Comms.HttpMessage.Routes;
using Zalleren.Comms.ServiceBusMessageResponse;
using Zalleren.Comms.ServiceBusMessageResponse.Adapters;
using Zalleren.Data.SqlClient;
using Zalleren.Net2.CommsServer;
using Zalleren.Net2.CommsServer.Interfaces;
using Zalleren.Net2.Net2Server.Events;
using Zalleren.Net2.Utils;
using Net2OnlineLibrary;

namespace Net2Online
{
    public static class Setup
    {
        /// <summary>
        /// Logger named after the declaring type, Setup, and shared by all three methods.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Blocks until the remote fetch finishes. If that fetch throws HttpRequestException, the
        /// error is logged and an empty list is returned; any other exception reaches the caller.
        /// </summary>
        public static IList<Net2OnlineSetting> GetNet2OnlineSettings(string registrationId)
        {
            // Starts as an empty list so the failure path returns something the callers'
            // FirstOrDefault lookups can search, rather than null.
            var serviceSettings = new List<Net2OnlineSetting>();

            try
            {
                var serializer = new JsonSerializer(new Newtonsoft.Json.JsonSerializer());
                var settings = Net2OnlineFunctions.GetServerSettings(registrationId);
                // GetAwaiter().GetResult() waits synchronously on the task and rethrows its
                // exception unwrapped, so an HttpRequestException from the fetch reaches the catch
                // below as itself.
                serviceSettings = serializer.DeserializeObject<Net2OnlineSetting[]>(settings.GetAwaiter().GetResult()).ToList();

                // Placed at index 0 so the registration id comes before every fetched setting. It
                // is added only on success, so a failed fetch returns no RegistrationId entry
                // either.
                serviceSettings.Insert(0, new Net2OnlineSetting
                {
                    Name = "RegistrationId",
                    Value = registrationId
                });
            }
            catch (HttpRequestException e)
            {
                Logger.Error("Failed to retrieve Net2Online remote settings", e);
            }

            return serviceSettings;
        }

        /// <summary>
        /// Returns null, after logging, when either queue connection string is absent or empty, so
        /// callers must check for null. Every lookup takes the first setting with a matching name,
        /// so on duplicate names the earliest entry wins.
        /// </summary>
        public static IRunnable CreateNet2OnlineServer(IList<Net2OnlineSetting> serviceSettings, ICommsServer commsServer,
            CancellationToken shutdownCancellationToken)
        {
            // The null-conditional gives null when no setting has this name, which the emptiness
            // check below then rejects.
            var connectionString = serviceSettings.FirstOrDefault(x => x.Name == "RequestQueueConnectionString")?.Value;
            var responseConnectionString = serviceSettings.FirstOrDefault(x => x.Name == "ResponseQueueConnectionString")?.Value;

            if (string.IsNullOrEmpty(connectionString) || string.IsNullOrEmpty(responseConnectionString))
            {
                Logger.Error("Failed to create Net2Online server. Registration is missing connection details.");
                return null;
            }

            // One serializer is shared by the error responses, the route processor and the
            // returned server, so all of them use the same JSON format.
            var serializer = new JsonSerializer(new Newtonsoft.Json.JsonSerializer());

            // May be null when the setting is absent; it is passed to the authorization service
            // unchecked.
            var siteName = serviceSettings.FirstOrDefault(x => x.Name == "SiteName")?.Value;

            // A null result means no stored value, and pinLength then falls back to 4.
            var pinLengthSetting = DataProvider.GetApplicationSetting("Net2Server","PINLength","System");
            int pinLength;

            // The Aggregate below shifts each byte in from the right: 06 gives 6, 00 00 00 06
            // gives 6, and 01 00 gives 256. With more than four bytes, the earlier bytes are
            // shifted out of the 32-bit int.
            if (pinLengthSetting == null)
            {
                pinLength = 4;
            }
            else
            {
                // The stored PINLength value is raw bytes holding a big-endian integer, as
                // application settings store ints (6 as 06 or 00 00 00 06).
                pinLength = pinLengthSetting.Aggregate(0, (value, b) => (value << 8) | b);
            }

            new MockDataStore(0);

            // The mapper built from these profiles goes only to the SqlClient, which every data
            // service below shares.
            var mapperConfiguration = new MapperConfiguration(cfg =>
            {
                cfg.AddProfile(new AccessLevelsMappingProfile());
                cfg.AddProfile(new AccessLevelDetailRowMappingProfile());
                cfg.AddProfile(new ActiveAreaMappingProfile());
                cfg.AddProfile(new AreaGroupMappingProfile());
                cfg.AddProfile(new CustomFieldsMappingProfile());
                cfg.AddProfile(new DepartmentsMappingProfile());
                cfg.AddProfile(new DoorAccessRightMappingProfile());
                cfg.AddProfile(new DoorGroupMappingProfile());
                cfg.AddProfile(new DoorMappingProfile());
                cfg.AddProfile(new Net2ServerSettingsMappingProfile(new LanguageAdapter()));
                cfg.AddProfile(new RollCallReportItemsMappingProfile());
                cfg.AddProfile(new RollCallReportSafeUserExMappingProfile());
                cfg.AddProfile(new RollCallReportsMappingProfile());
                cfg.AddProfile(new MusterPointMappingProfile());
                cfg.AddProfile(new UserImageMappingProfile());
                cfg.AddProfile(new UserMappingProfile());
                cfg.AddProfile(new UserTokenMappingProfile());
                cfg.AddProfile(new EventMappingProfile());
                cfg.AddProfile(new OperatorMappingProfile());
                cfg.AddProfile(new ReportsMappingProfile());
                cfg.AddProfile(new TimezonesMappingProfile());
                cfg.AddProfile(new TimeslotMappingProfile());
                cfg.AddProfile(new LockdownStatusMappingProfile());
                cfg.AddProfile(new LockdownSummaryMappingProfile());
                cfg.AddProfile(new LockdownRulesExistMappingProfile());
                cfg.AddProfile(new CustomDayTypeMappingProfile());
                cfg.AddProfile(new DoorWithStatusRawMappingProfile());
            });
            var mapper = mapperConfiguration.CreateMapper();

            // This ServiceContext instance goes both to CurrentPrincipalService and, later, to
            // RouteTableMessageProcessor, so both work on the same context object.
            var serviceContext = new ServiceContext();
            var currentPrincipalService = new CurrentPrincipalService(serviceContext); // Used to gain access to database
            // A single SqlClient over DataProvider.ConnectionString serves every service created
            // below.
            var sqlClient = new SqlClient(new SqlConnectionFactory(DataProvider.ConnectionString), mapper);
            var areaGroupService = new Net2ServerAreaGroupsService(sqlClient, shutdownCancellationToken, currentPrincipalService);
            var doorsService = new Net2ServerDoorsService(sqlClient, shutdownCancellationToken, currentPrincipalService);
            var doorGroupsService = new Net2ServerDoorGroupsService(sqlClient, shutdownCancellationToken, currentPrincipalService);
            var rollCallReportService = new Net2ServerRollCallReportsService(sqlClient, shutdownCancellationToken, Net2Settings.RollCallPeriod, currentPrincipalService);
            var departmentsService = new Net2ServerDepartmentsService(sqlClient, shutdownCancellationToken, currentPrincipalService);
            var accessLevelsService = new Net2ServerAccessLevelsService(sqlClient, shutdownCancellationToken, currentPrincipalService);
            var customFieldsService = new Net2ServerCustomFieldsService(sqlClient, shutdownCancellationToken, currentPrincipalService);
            var net2ServerSettingsService = new Net2ServerSettingsService(sqlClient, shutdownCancellationToken);
            var eventsService = new Net2ServerEventsService(sqlClient, shutdownCancellationToken, currentPrincipalService);
            // The users service gets the pinLength worked out above and the events service
            // instance created just before it.
            var usersService = new Net2ServerUsersService(sqlClient, shutdownCancellationToken, eventsService, pinLength, currentPrincipalService, CheckpointControlSingleton.Instance);
            // This call creates its own Net2MFA instance, separate from the one given to the MFA
            // service below.
            var apiAuthorizationService = new Net2ServerApiAuthorizationService(sqlClient, shutdownCancellationToken, eventsService, new Net2MFA(), siteName, false);
            var reportsService = new Net2ServerReportsService(sqlClient, shutdownCancellationToken);
            var net2ServerNet2VersionService = new Net2ServerNet2VersionService(sqlClient, shutdownCancellationToken);
            var timezonesService = new Net2ServerTimezonesService(sqlClient, shutdownCancellationToken, currentPrincipalService);
            var lockdownService = new Net2ServerLockdownService(sqlClient, currentPrincipalService, shutdownCancellationToken);
            var net2ServerMfaService = new Net2ServerMfaService(new Net2MFA(), shutdownCancellationToken);
            // The commands service is the only service here that receives commsServer.
            var commandsService = new Net2ServerCommandsService(commsServer, currentPrincipalService, sqlClient, shutdownCancellationToken);

            // The route table is filled by AllRoutes with every service built above and is then
            // handed to the message processor.
            var routeTable = new RouteTable();
            AllRoutes.AddNet2ConnectRoutes(
                routeTable, doorsService, doorGroupsService, commandsService, usersService, reportsService, rollCallReportService,
                departmentsService, areaGroupService, accessLevelsService, customFieldsService, net2ServerSettingsService,
                eventsService, apiAuthorizationService, net2ServerNet2VersionService, timezonesService, lockdownService, net2ServerMfaService);

            // Maps each failure to a status code in case order. Unauthorized gives 401, not found
            // 404, conflict 409, validation 400 with the serialized ValidationErrors, MFA required
            // 403 with ResponseDetails, and TimeoutException 408. These cases are logged as
            // warnings without the exception. Anything else is logged as an error with the
            // exception and answered with 500.
            var exceptionHandler = new FuncRouteExceptionHandler((source, exception) =>
            {
                switch (exception)
                {
                    case DataServiceUnauthorizedException dataServiceUnauthorizedException:
                        Logger.Warn("Exception routing Net2Connect request: Unauthorized");
                        return new HttpResponse { StatusCode = HttpStatusCode.Unauthorized };
                    case DataServiceDataNotFoundException dataServiceDataNotFoundException:
                        Logger.Warn("Exception routing Net2Connect request: NotFound");
                        return new HttpResponse { StatusCode = HttpStatusCode.NotFound };
                    case DataServiceDataConflictException dataServiceDataConflictException:
                        Logger.Warn("Exception routing Net2Connect request: Conflict");
                        return new HttpResponse { StatusCode = HttpStatusCode.Conflict };
                    case DataServiceDataValidationException dataServiceDataValidationException:
                        Logger.Warn("Exception routing Net2Connect request: BadRequest");
                        return new HttpResponse { StatusCode = HttpStatusCode.BadRequest, Body = serializer.SerializeObject(dataServiceDataValidationException.ValidationErrors) };
                    case MfaRequiredException mfaRequiredException:
                        Logger.Warn("Exception routing Net2Connect request: MFA Required");
                        return new HttpResponse { StatusCode = HttpStatusCode.Forbidden, Body = serializer.SerializeObject(mfaRequiredException.ResponseDetails) };
                    case TimeoutException timeoutException:
                        Logger.Warn("Exception routing Net2Connect request: Timeout");
                        return new HttpResponse { StatusCode = HttpStatusCode.RequestTimeout };
                    default:
                        Logger.Error("Exception routing Net2Connect request", exception);
                        return new HttpResponse { StatusCode = HttpStatusCode.InternalServerError };
                }
            });
            // Ties the serializer, route table, shared service context and exception handler into
            // the processor that handles each queued request.
            var routeTableMessageProcessor = new RouteTableMessageProcessor(serializer, routeTable, serviceContext, exceptionHandler);

            // ReceiveAndDelete removes each message from the request queue as it is received, so a
            // request that fails during processing is not redelivered.
            var requestQueueClient = QueueClient.CreateFromConnectionString(connectionString, ReceiveMode.ReceiveAndDelete);
            // Uses the default receive mode and is passed to the server as its response side.
            var responseQueueClient = QueueClient.CreateFromConnectionString(responseConnectionString);

            // Logs the exception and returns true for every exception; what true means is decided
            // by the server that calls this handler.
            var commsExceptionHandler = new FuncCommsExceptionHandler(exception =>
            {
                Logger.Error("Net2Online Comms Exception", exception);
                return true;
            });

            // The server is generic over HttpRequest and HttpResponse and gets both queue clients
            // wrapped as adapters.
            return new ServiceBusMessageResponseServer<HttpRequest, HttpResponse>(
                serializer,
                requestQueueClient.AsAdapter(),
                responseQueueClient.AsAdapter(),
                routeTableMessageProcessor,
                commsExceptionHandler);
        }

        /// <summary>
        /// Runs synchronously and returns the server directly. It reads Net2EventsUrl, SiteName and
        /// Net2AuthenticationUrl from the settings without validating them.
        /// </summary>
        public static EventsProxyServer CreateNet2OnlineEventsProxyServerAsync(IList<Net2OnlineSetting> serviceSettings, ICommsServer commsServer,
            CancellationToken shutdownCancellationToken)
        {
            var url = serviceSettings.FirstOrDefault(x => x.Name == "Net2EventsUrl")?.Value;
            Logger.Info($"Connecting to SignalR: {url}");

            // Only the roll-call and muster-point profiles are registered, because the roll-call
            // report service is the only consumer of this SqlClient.
            var mapperConfiguration = new MapperConfiguration(cfg =>
            {
                cfg.AddProfile(new RollCallReportsMappingProfile());
                cfg.AddProfile(new MusterPointMappingProfile());
            });
            var mapper = mapperConfiguration.CreateMapper();
            // This SqlClient, ServiceContext and principal service are separate instances from the
            // ones built in CreateNet2OnlineServer.
            var sqlClient = new SqlClient(new SqlConnectionFactory(DataProvider.ConnectionString), mapper);
            var serviceContext = new ServiceContext();
            var currentPrincipalService = new CurrentPrincipalService(serviceContext);
            var rollCallReportService = new Net2ServerRollCallReportsService(sqlClient, shutdownCancellationToken, Net2Settings.RollCallPeriod, currentPrincipalService);

            var siteName = serviceSettings.FirstOrDefault(x => x.Name == "SiteName")?.Value;
            var eventsService = new Net2ServerEventsService(sqlClient, shutdownCancellationToken, currentPrincipalService);
            var net2MFAProvider = new Net2MFA();
            var apiAuthorizationService = new Net2ServerApiAuthorizationService(sqlClient, shutdownCancellationToken, eventsService, net2MFAProvider, siteName, false);
            // The engine refresh token is created once, here at setup, and handed to the
            // notification service.
            var token = apiAuthorizationService.CreateEngineRefreshToken();

            var net2AuthenticationUrl = serviceSettings.FirstOrDefault(x => x.Name == "Net2AuthenticationUrl")?.Value;
            var eventsRepository = new EventsRepository();
            // With useDefaultUrl set to false, the SignalR client uses the URL as given and does
            // not append the default "/signalr" path.
            var hubConnection = new HubConnection(url, false).AsAdapter();
            // The proxy for "eventHub" is created on the wrapped connection before both are given
            // to the notification service.
            var hubProxy = hubConnection.CreateHubProxy("eventHub");
            var notificationService = new Net2ConnectNotificationService(
                hubConnection,
                hubProxy,
                shutdownCancellationToken,
                net2AuthenticationUrl,
                token,
                siteName);
            // All five filters share commsServer and the notification service. The device event
            // filter and the muster point filter also share one EventsRepository instance.
            var server = new EventsProxyServer(notificationService);
            server.RegisterFilter(new Net2DeviceEventFilter(commsServer, notificationService, eventsRepository));
            server.RegisterFilter(new Net2DeviceDoorOpenEventFilter(commsServer, notificationService));
            server.RegisterFilter(new Net2DeviceStatusEventFilter(commsServer, notificationService));
            server.RegisterFilter(new Net2LockdownEventFilter(commsServer, notificationService));
            server.RegisterFilter(new MusterPointEventFilter(commsServer, notificationService, rollCallReportService, eventsRepository));

            // The server comes back with its filters already registered.
            return server;
        }
    }
}
