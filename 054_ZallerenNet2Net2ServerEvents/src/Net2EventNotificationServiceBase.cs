/*
 * Connects a local service to a SignalR hub: it puts an access token in a request header, starts
 * the connection, registers as a notification client, forwards events to the hub and passes
 * control messages from the hub to subscribers of OnControlEventReceived. Start sets the header
 * and the control handler before the connection starts. Stop disposes the connection and sets it
 * to null, after which NotifyEventAsync skips all hub calls. A last-error timestamp behind a lock
 * blocks hub calls for five minutes after a failure, and subclasses supply the token through
 * GetAccessToken.
 */
using Microsoft.AspNet.SignalR.Client;
using Zalleren.APIData.Net2.Notifications;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;

namespace Zalleren.Net2.Net2Server.Events
{
    /// <summary>
    /// Sends event notifications to a remote hub and receives control messages from it
    /// </summary>
    public abstract class Net2EventNotificationServiceBase : INotificationService
    {
        /// <summary>
        /// Not readonly because Stop sets it to null, so every later use first checks for null.
        /// </summary>
        private IHubConnection _hubConnection;
        private readonly IHubProxy _hubProxy;

        private IDisposable _notificationEventSubscription;

        private CancellationToken _abortToken;

        private object _authRefreshTokenLockObject;

        protected string _authRefreshToken;

        protected  string _registeredName;

        private object _errorTimeLockObject;

        private DateTime _LastRemoteErrorTime;

        protected string _clientId;

        protected static readonly log4net.ILog _logger =
                log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Supplied by subclasses; a null result leaves the header as it was, which is an empty
        /// string the first time.
        /// </summary>
        public abstract Task<string> GetAccessToken();
        
        public event EventHandler<ControlMessageEventArgs> OnControlEventReceived;

        /// <summary>
        /// Constructor
        /// </summary>
        public Net2EventNotificationServiceBase(IHubConnection hubConnection, IHubProxy hubProxy,
            CancellationToken abortToken, string authRefreshToken, string registeredName, string clientId)
        {
            _authRefreshTokenLockObject = new object();
            _errorTimeLockObject = new object();

            // Backdating by exactly five minutes lets the first NotifyEventAsync call through: the
            // elapsed time is 5.0 minutes, which passes the >= 5 check.
            _LastRemoteErrorTime = DateTime.UtcNow.Subtract(TimeSpan.FromMinutes(5));

            _hubConnection = hubConnection;
            _hubProxy = hubProxy;
            // Payloads sent to and received from the hub use camel-case property names.
            _hubProxy.JsonSerializer.ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver();
            _abortToken = abortToken;
            _clientId = clientId;
            
            SetAuthRefreshToken(authRefreshToken);
            _registeredName = registeredName;
        }

        public async Task Start()
        {
            try
            {
                // Resetting the error window means events can be sent as soon as a restart has
                // run.
                _LastRemoteErrorTime = DateTime.UtcNow.Subtract(TimeSpan.FromMinutes(5));

                // The header key is created empty first, so it exists even when GetAccessToken
                // returns null.
                if (!_hubConnection.HeaderDictionary.ContainsKey(Zalleren.Net2.AuthEngine.AuthEngine.AUTHORIZATION_ALEA_HEADER))
                {
                    _hubConnection.HeaderDictionary.Add(Zalleren.Net2.AuthEngine.AuthEngine.AUTHORIZATION_ALEA_HEADER, string.Empty);
                }

                string aleaToken = await GetAccessToken();
                if (aleaToken != null)
                {
                    _hubConnection.HeaderDictionary[Zalleren.Net2.AuthEngine.AuthEngine.AUTHORIZATION_ALEA_HEADER] = aleaToken;
                }

                // Subscribe to remote control messages
                _hubProxy.On<ControlMessage>("DataServerControlMsg", (ControlMessage message) =>
                {
                    if (OnControlEventReceived != null)
                    {
                        OnControlEventReceived(this, new ControlMessageEventArgs() { ControlMessage = message });
                    }
                });

                // Blocks until the connection starts. If the abort token is cancelled, Wait
                // throws, the catch below handles it and hub registration is skipped.
                _hubConnection.Start().Wait(_abortToken);

                // Register the listener with the remote server
                await _hubProxy.Invoke("ClientNotificationRegistration");
            }
            catch (Exception ex)
            {
                // All failures are logged and swallowed, so Start never throws to its caller. If
                // the connection was left disconnected, NotifyEventAsync tries to start it again
                // later.
                _logger.Error("Failed to register the local abc monitoring service", ex);
            }
        }

        public async Task Stop()
        {
            if (_hubConnection != null)
            {
                // This can hang so wrap it so the service can continue on
                await Task.Run(() => _hubConnection.Dispose());

                _hubConnection = null;
            }

            if (_notificationEventSubscription != null)
            {
                _notificationEventSubscription.Dispose();
                _notificationEventSubscription = null;
            }
        }

        public async Task NotifyEventAsync(object notificationEvent)
        {
            DateTime now = DateTime.UtcNow;
            // Example: a failure at 10:00 blocks every event until 10:05. The result is read
            // through the lock because other calls may set it at the same time.
            TimeSpan remoteErrorTime = now.Subtract(GetLastErrorTime());

            // If an error occurred within the last 5 minutes then don't do anything remote.
            // This stops the log file getting flooded when there is a problem.
            if (remoteErrorTime.TotalMinutes >= 5)
            {
                try
                {
                    // Reconnects only from Disconnected and only while no abort is requested. In
                    // any other state except Connected, the event is not sent.
                    if (_hubConnection != null && _hubConnection.State == ConnectionState.Disconnected && !_abortToken.IsCancellationRequested)
                    {
                        await _hubConnection.Start();
                    }

                    if (_hubConnection != null && _hubConnection.State == ConnectionState.Connected)
                    {
                        // The event is wrapped in a one-element list and sent with the registered
                        // name.
                        await _hubProxy.Invoke("SendMessageToBadgingId", _registeredName,
                            new List<object>()
                            {
                                notificationEvent
                            });
                    }
                }
                catch (Exception ex)
                {
                    _logger.Debug(ex);

                    // Starts the five-minute quiet period, so events in that time are dropped
                    // without any log output.
                    SetLastErrorTime(DateTime.UtcNow);

                    // Assume that we need to request a new access token for the following events.
                    if (_hubConnection != null && ex.GetError().StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        if (!_hubConnection.HeaderDictionary.ContainsKey(Zalleren.Net2.AuthEngine.AuthEngine.AUTHORIZATION_ALEA_HEADER))
                        {
                            _hubConnection.HeaderDictionary.Add(Zalleren.Net2.AuthEngine.AuthEngine.AUTHORIZATION_ALEA_HEADER, string.Empty);
                        }

                        string aleaToken = await GetAccessToken();
                        if (aleaToken != null)
                        {
                            _hubConnection.HeaderDictionary[Zalleren.Net2.AuthEngine.AuthEngine.AUTHORIZATION_ALEA_HEADER] = aleaToken;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raises nothing by itself. It adds a handler for a second hub method name that feeds the
        /// same OnControlEventReceived event as the handler set in Start.
        /// </summary>
        public void RaiseControlEventMessage()
        {
            _hubProxy.On<ControlMessage>("DataServerControlCmdMsg", (ControlMessage message) =>
            {
                if (OnControlEventReceived != null)
                {
                    OnControlEventReceived(this, new ControlMessageEventArgs() { ControlMessage = message });
                }
            });
        }

        /// <summary>
        /// Locked because overlapping NotifyEventAsync calls can read and write the timestamp at
        /// once.
        /// </summary>
        private void SetLastErrorTime(DateTime datetime)
        {
            lock (_errorTimeLockObject)
            {
                _LastRemoteErrorTime = datetime;
            }
        }

        private DateTime GetLastErrorTime()
        {
            lock (_errorTimeLockObject)
            {
                return _LastRemoteErrorTime;
            }
        }

        /// <summary>
        /// Public so callers can replace the refresh token while the service runs; the lock keeps
        /// reads and writes consistent.
        /// </summary>
        public void SetAuthRefreshToken(string refreshToken)
        {
            lock (_authRefreshTokenLockObject)
            {
                _authRefreshToken = refreshToken;
            }
        }

        private string GetAuthRefreshToken()
        {
            lock (_authRefreshTokenLockObject)
            {
                return _authRefreshToken;
            }
        }
    }
}
