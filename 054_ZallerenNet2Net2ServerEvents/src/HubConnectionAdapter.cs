/*
 * Puts a SignalR HubConnection behind the IHubConnection interface by forwarding each member to
 * the wrapped connection. The AsAdapter extension builds the adapter from an existing connection.
 */
using Microsoft.AspNet.SignalR.Client;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zalleren.Net2.Net2Server.Events
{
    public class HubConnectionAdapter : IHubConnection
    {
        private readonly HubConnection _hubConnection;

        public HubConnectionAdapter(HubConnection hubConnection)
        {
            _hubConnection = hubConnection;
        }

        public Task Start()
        {
            return _hubConnection.Start();
        }

        /// <summary>
        /// Explicit implementation, so State can be read only through an IHubConnection reference.
        /// </summary>
        ConnectionState IHubConnection.State => _hubConnection.State;

        public IHubProxy CreateHubProxy(string hubName)
        {
            return _hubConnection.CreateHubProxy(hubName);
        }

        /// <summary>
        /// Hands out the connection's own header dictionary, so entries added here go onto that
        /// connection.
        /// </summary>
        public IDictionary<string, string> HeaderDictionary => _hubConnection.Headers;

        public void Dispose()
        {
            if (_hubConnection != null) _hubConnection.Dispose();
        }
    }

    public static class AdapterExtensions
    {
        /// <summary>
        /// Each call creates a new adapter around the same connection; disposing any one of them
        /// disposes that shared connection.
        /// </summary>
        public static IHubConnection AsAdapter(this HubConnection connection)
        {
            return new HubConnectionAdapter(connection);
        }
    }
}
