namespace Zalleren.Net2.LocalWebApi.Dependencies
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Web.Http.Dependencies;
    using AutoMapper;
    using Unity;
    using Unity.Exceptions;
    using Zalleren.APIData.Net2;
    using Zalleren.APIData.Net2.Net2Server;
    using Zalleren.APIData.Net2.Net2Server.Adapters;
    using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;
    using Zalleren.APIData.Net2.Net2Server.MappingProfiles;
    using Zalleren.APIData.Net2.Services;
    using Zalleren.Auth.Net2;
    using Zalleren.Data.SqlClient;
    using Zalleren.Net2.CommsServer;
    using Zalleren.Net2.CommsServer.Interfaces;
    using Zalleren.Net2.LocalWebApi.Auth;
    using Zalleren.Net2.LocalWebApi.Events;
    using Zalleren.Net2.Net2Server.Events;
    using Zalleren.Net2.Utils;

    /// <summary>
    /// The Local Web API's container: the 011 data services on 020's SQL client, the token provider
    /// and this run's token client.
    /// </summary>
    public static class UnityConfig
    {
        /// <summary>
        /// Issuer and audience of the tokens this server makes: the machine, as the tenant of its own
        /// tokens is (see AuthorizationController.VerifyChallengeToken).
        /// </summary>
        public static string TokenIssuer => Environment.MachineName;

        /// <summary>
        /// The id of this run's own token client, made by <see cref="CreateRandomClientID"/>.
        /// </summary>
        public static string ClientId { get; private set; }

        public static void CreateRandomClientID()
        {
            ClientId = Guid.NewGuid().ToString();
        }

        public static IUnityContainer RegisterComponents(ICommsServer commsServer, CancellationToken abortToken)
        {
            var container = new UnityContainer();

            // Every profile of 011; the settings profile is the one that takes an argument.
            var mapper = new MapperConfiguration(cfg =>
            {
                foreach (var profile in typeof(DoorMappingProfile).Assembly.GetTypes()
                    .Where(t => typeof(Profile).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null))
                {
                    cfg.AddProfile(profile);
                }
                cfg.AddProfile(new Net2ServerSettingsMappingProfile(new LanguageAdapter()));
            }).CreateMapper();

            var siteName = Environment.MachineName;
            var currentPrincipal = new Auth.CurrentPrincipalService();
            var sqlClient = new SqlClient(new SqlConnectionFactory(DataProvider.ConnectionString), mapper);
            var eventsService = new Net2ServerEventsService(sqlClient, abortToken, currentPrincipal);
            var usersService = new Net2ServerUsersService(sqlClient, abortToken, eventsService, PinLength(), currentPrincipal, CheckpointControlSingleton.Instance);
            var doorsService = new Net2ServerDoorsService(sqlClient, abortToken, currentPrincipal);
            var customFieldsService = new Net2ServerCustomFieldsService(sqlClient, abortToken, currentPrincipal);
            var settingsService = new Net2ServerSettingsService(sqlClient, abortToken);

            var signingKeyProvider = new CspSigningKeyProvider();
            var tokenProvider = new JwtTokenProvider(TokenIssuer, new[] { TokenIssuer }, siteName, signingKeyProvider);
            EventHubAuthorizeAttribute.SetParameters(signingKeyProvider, siteName);

            container.RegisterInstance<ITokenProvider>(tokenProvider);
            container.RegisterInstance<IApiAuthorizationService>(new Net2ServerApiAuthorizationService(sqlClient, abortToken, eventsService, new Net2MFA(), siteName, true));
            container.RegisterInstance<IMfaService>(new Net2ServerMfaService(new Net2MFA(), abortToken));
            container.RegisterInstance<IAccessLevelsServiceLocal>(new Net2ServerAccessLevelsService(sqlClient, abortToken, currentPrincipal));
            container.RegisterInstance<IAreaGroupsService>(new Net2ServerAreaGroupsService(sqlClient, abortToken, currentPrincipal));
            container.RegisterInstance<ICardPrintingService>(new Net2ServerCardPriningService(sqlClient, abortToken, currentPrincipal));
            container.RegisterInstance<ICommandsServiceLocal>(new Net2ServerCommandsService(commsServer, currentPrincipal, sqlClient, abortToken));
            container.RegisterInstance<ICustomDayServiceLocal>(new Net2ServerCustomDayService(sqlClient, abortToken, currentPrincipal));
            container.RegisterInstance<IDoorsService>(doorsService);
            container.RegisterInstance<IDoorsServiceLocal>(doorsService);
            container.RegisterInstance<IDoorGroupsService>(new Net2ServerDoorGroupsService(sqlClient, abortToken, currentPrincipal));
            container.RegisterInstance<IEventsServiceLocal>(eventsService);
            container.RegisterInstance<IIoBoardsServiceLocal>(new Net2ServerIoBoardsService(sqlClient, abortToken, currentPrincipal));
            container.RegisterInstance<IOperatorsServiceLocal>(new Net2ServerOperatorsService(sqlClient, abortToken));
            container.RegisterInstance<IRollCallReportsService>(new Net2ServerRollCallReportsService(sqlClient, abortToken, Net2Settings.RollCallPeriod, currentPrincipal));
            // The local events server is made after the API starts (EngineManager), so the
            // controller gets the one running when it is built.
            container.RegisterFactory<INotificationService>(c => LocalEventsProxyServer.NotificationService);
            container.RegisterInstance<IServerSettingsLocal>(settingsService);
            container.RegisterInstance<ITimesheetServiceLocal>(new Net2ServerTimesheetService());
            container.RegisterInstance<ITimezonesServiceLocal>(new Net2ServerTimezonesService(sqlClient, abortToken, currentPrincipal));
            container.RegisterInstance<ITempAccessServiceLocal>(new Net2ServerTempAccessService(sqlClient, abortToken, currentPrincipal));
            container.RegisterInstance<IUsersServiceLocal>(usersService);
            container.RegisterInstance<IDepartmentsService>(new Net2ServerDepartmentsService(sqlClient, abortToken, currentPrincipal));
            container.RegisterInstance<ICustomFieldsService>(customFieldsService);
            container.RegisterInstance<ICustomFieldsServiceLocal>(customFieldsService);

            return container;
        }

        /// <summary>
        /// The PIN length setting, a big-endian integer as 005's Setup reads it; 4 when it was never stored.
        /// </summary>
        private static int PinLength()
        {
            var pinLengthSetting = DataProvider.GetApplicationSetting("Net2Server", "PINLength", "System");
            return pinLengthSetting == null ? 4 : pinLengthSetting.Aggregate(0, (value, b) => (value << 8) | b);
        }
    }

    /// <summary>
    /// Hands Web API the controllers and services of a Unity container; a type it can't build is
    /// left to Web API (null), as its own default resolver does.
    /// </summary>
    public class UnityDependencyResolver : IDependencyResolver
    {
        private readonly IUnityContainer _container;

        public UnityDependencyResolver(IUnityContainer container)
        {
            _container = container;
        }

        public object GetService(Type serviceType)
        {
            if (!serviceType.IsClass && !_container.IsRegistered(serviceType))
            {
                return null;
            }
            try
            {
                return _container.Resolve(serviceType);
            }
            catch (ResolutionFailedException)
            {
                return null;
            }
        }

        public IEnumerable<object> GetServices(Type serviceType)
        {
            return _container.IsRegistered(serviceType) ? _container.ResolveAll(serviceType) : Enumerable.Empty<object>();
        }

        public IDependencyScope BeginScope() => this;

        public void Dispose()
        {
        }
    }
}
