/*
 * Describes a disposable SignalR client hub connection that can be started, report its state,
 * create hub proxies and expose a header dictionary.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Client;

namespace Zalleren.Net2.Net2Server.Events
{
	public interface IHubConnection : IDisposable
	{
		Task Start();

		ConnectionState State { get; }

		IHubProxy CreateHubProxy(string hubName);

		IDictionary<string, string> HeaderDictionary { get; }
	}
}
