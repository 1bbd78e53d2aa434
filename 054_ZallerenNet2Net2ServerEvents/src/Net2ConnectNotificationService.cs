/*
 * Publishes event objects to a SignalR hub and raises OnControlEventReceived when the hub pushes
 * control messages. Start posts the stored refresh token to the auth server, puts the returned
 * access token in a connection header, subscribes the control-message handler, opens the
 * connection and registers for control messages. NotifyEventAsync restarts a disconnected
 * connection before sending. After a failure caught there, it drops sends for two minutes, and on
 * an unauthorized error it fetches a fresh token into the header. The refresh token and the last
 * error time are each read and written under their own lock, and Stop disposes the connection
 * before the subscription.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using log4net;

using Microsoft.AspNet.SignalR.Client;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

using Zalleren.APIData.Net2.Notifications;
using Zalleren.Auth.Net2;
using Zalleren.Net2.CommsServer;


namespace Zalleren.Net2.Net2Server.Events
{
	public class Net2ConnectNotificationService : INotificationService
	{
		#region Private Data
		private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Shared by every instance and kept for the lifetime of the process.
		/// </summary>
		private static readonly HttpClient WebRequest = new HttpClient
		{
			Timeout = TimeSpan.FromSeconds(30)
		};
		#endregion

		#region Private Fields and Events
		private IHubConnection _hubConnection;
		private readonly IHubProxy _hubProxy;
		private IDisposable _notificationEventSubscription;
		/// <summary>
		/// Cancels the token POST and the wait for the connection to open; once cancelled,
		/// NotifyEventAsync no longer reconnects.
		/// </summary>
		private CancellationToken _abortToken;
		private string _authServerUrl;
		private readonly object _authRefreshTokenLockObject = new object();
		private string _authRefreshToken;
		private string _registeredName;
		private readonly object _errorTimeLockObject = new object();
		/// <summary>
		/// Starts two minutes in the past so the first NotifyEventAsync call is not suppressed by
		/// the error window.
		/// </summary>
		private DateTime _LastRemoteErrorTime = DateTime.UtcNow.Subtract(TimeSpan.FromMinutes(2));

		public event EventHandler<ControlMessageEventArgs> OnControlEventReceived;
		#endregion

		#region Construction
		public Net2ConnectNotificationService(IHubConnection hubConnection, IHubProxy hubProxy, CancellationToken abortToken, string authServerUrl, string authRefreshToken, string registeredName)
		{
			_hubConnection = hubConnection;

			_hubProxy = hubProxy;
			// Payloads sent through the proxy are serialized with camelCase property names.
			_hubProxy.JsonSerializer.ContractResolver = new CamelCasePropertyNamesContractResolver();

			_abortToken = abortToken;

			_authServerUrl = authServerUrl;
			_authRefreshToken = authRefreshToken;

			_registeredName = registeredName;
		}
		#endregion

		#region Private/Internal/Public Methods
		public async Task Start()
		{
			try
			{
				// Clears the error window so sends right after a restart are not dropped.
				_LastRemoteErrorTime = DateTime.UtcNow.Subtract(TimeSpan.FromMinutes(2));

				// If GetAccessToken returns null, the header keeps its previous value, which is
				// empty on the first start.
				if (_hubConnection.HeaderDictionary.ContainsKey("JWTAuthenticationForSignalR_APIKey") == false)
				{
					_hubConnection.HeaderDictionary.Add("JWTAuthenticationForSignalR_APIKey", String.Empty);
				}

				var authKey = await GetAccessToken();
				if (authKey != null) _hubConnection.HeaderDictionary["JWTAuthenticationForSignalR_APIKey"] = authKey;

				// Disposes an earlier subscription so a restart does not attach the handler twice,
				// which would raise OnControlEventReceived twice per message.
				if (_notificationEventSubscription != null)
				{
					_notificationEventSubscription.Dispose();
				}
				_notificationEventSubscription = _hubProxy.On<ControlMessage>("NotifyControlEvent", this.ControlNotificationReceived);

				// Start the connection
				_hubConnection.Start().Wait(_abortToken);

				// Registration is invoked only after the connection has been started.
				await _hubProxy.Invoke("RegisterForControlMessages");
			}
			catch (Exception ex)
			{
				_logger.Error("Start", ex);
			}
		}
		#region Control messages
		private void ControlNotificationReceived(ControlMessage message)
		{
			if (OnControlEventReceived != null)
			{
				OnControlEventReceived(this, new ControlMessageEventArgs { ControlMessage = message });
			}
		}
		#endregion Control messages
		#region NotifyEventAsync
		public async Task NotifyEventAsync(Object notificationEvent)
		{
			try
			{
				// Example: an error at 10:00 and a call at 10:01:30 give 1.5 minutes, so the event
				// is dropped; a call at 10:02 or later goes ahead.
				var lastError = DateTime.UtcNow.Subtract(GetLastErrorTime());
				if (lastError.TotalMinutes < 2)
				{
					return;
				}

				// A null connection means Stop has run, so no reconnect or send happens.
				if (_hubConnection != null && _hubConnection.State == ConnectionState.Disconnected && !_abortToken.IsCancellationRequested)
				{
					await Start();
				}

				if (_hubConnection != null && _hubConnection.State == ConnectionState.Connected)
				{
					// The single event is sent in a one-item list, tagged with the registered
					// name.
					await _hubProxy.Invoke("NotifyEvent", _registeredName, new List<object> { notificationEvent });
				}
			}
			catch (Exception ex)
			{
				_logger.Debug(ex);
				SetLastErrorTime(DateTime.UtcNow);
				// Only an unauthorized error triggers a token refresh; other errors just start the
				// two-minute window.
				if (_hubConnection != null && ex.GetError().StatusCode == HttpStatusCode.Unauthorized)
				{
					if (_hubConnection.HeaderDictionary.ContainsKey("JWTAuthenticationForSignalR_APIKey") == false)
					{
						_hubConnection.HeaderDictionary.Add("JWTAuthenticationForSignalR_APIKey", String.Empty);
					}

					var authKey = await GetAccessToken();
					if (authKey != null) _hubConnection.HeaderDictionary["JWTAuthenticationForSignalR_APIKey"] = authKey;
				}
			}
		}
		#endregion NotifyEventAsync
		#region GetAccessToken
		/// <summary>
		/// Returns "JWT " plus the access token, or null on any failure, including a non-success
		/// status. The stored refresh token is replaced only when the response carries a non-empty
		/// new one.
		/// </summary>
		private async Task<string> GetAccessToken()
		{
			try
			{
				// Builds a form body for a refresh_token grant from the current refresh token.
				var bodyContent = new FormUrlEncodedContent(new AccessTokenRequest
				{
					refresh_token = GetAuthRefreshToken(),
					client_id = "NetConnectClient",
					grant_type = "refresh_token"
				}.ToNonEmptyStringKeyValuePairs());

				var response = await WebRequest.PostAsync(_authServerUrl, bodyContent, _abortToken);

				response.EnsureSuccessStatusCode();
				var content = await response.Content.ReadAsStringAsync();

				var resp = JsonConvert.DeserializeObject<JsonWebToken>(content);
				var key = "JWT " + resp.access_token;
				if (!String.IsNullOrEmpty(resp.refresh_token))
				{
					SetAuthRefreshToken(resp.refresh_token);
				}

				return key;
			}
			catch (Exception ex)
			{
				_logger.Error("GetAccessToken " + ex.Message);
				return null;
			}
		}
		#endregion GetAccessToken
		#region Stop
		/// <summary>
		/// Nulling the connection makes later NotifyEventAsync calls skip reconnecting and sending;
		/// the connection is disposed on a thread-pool task.
		/// </summary>
		public async Task Stop()
		{
			// Clean up
			if (_hubConnection != null)
			{
				await Task.Run(new Action(this.Dispose));
				_hubConnection = null;
			}

			if (_notificationEventSubscription != null)
			{
				_notificationEventSubscription.Dispose();
				_notificationEventSubscription = null;
			}
		}
		#endregion Stop
		#region SetLastErrorTime
		private void SetLastErrorTime(DateTime datetime)
		{
			lock (_errorTimeLockObject)
			{
				_LastRemoteErrorTime = datetime;
			}
		}
		#endregion SetLastErrorTime
		#region GetLastErrorTime
		private DateTime GetLastErrorTime()
		{
			lock (_errorTimeLockObject)
			{
				return _LastRemoteErrorTime;
			}
		}
		#endregion GetLastErrorTime
		#region SetAuthRefreshToken
		private void SetAuthRefreshToken(string refreshToken)
		{
			lock (_authRefreshTokenLockObject)
			{
				_authRefreshToken = refreshToken;
			}
		}
		#endregion SetAuthRefreshToken
		#region GetAuthRefreshToken
		private string GetAuthRefreshToken()
		{
			lock (_authRefreshTokenLockObject)
			{
				return _authRefreshToken;
			}
		}
		#endregion GetAuthRefreshToken

		#region Dispose
		/// <summary>
		/// Disposes only the connection; Stop calls it only when the connection is not null.
		/// </summary>
		private void Dispose()
		{
			_hubConnection.Dispose();
		}
		#endregion
		#endregion
	}
}
