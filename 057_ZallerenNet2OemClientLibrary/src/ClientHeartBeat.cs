namespace Zalleren.Net2.OemClientLibrary
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Threading;

    using log4net;

    using Zalleren.Net2.OemClientLibrary;

    /// <summary>
    ///     Monitors client and server connections and attempts to re-establish communications when they are disconnected.
    /// </summary>
    internal static class ClientHeartBeat
    {
        #region Private Fields

        /// <summary>
        ///     The logger for this class
        /// </summary>
        private static readonly ILog _logger;

        /// <summary>
        ///     Holds the background threads that keeps track of clients connecting and disconnecting.
        /// </summary>
        private static Thread _heartBeatWorker;

        /// <summary>
        ///     Holds the information on the connected clients.
        /// </summary>
        private static readonly Dictionary<string, ClientCheckInfo> _clientInfo;

        /// <summary>
        ///     Holds the information on the server connections.
        /// </summary>
        private static readonly Dictionary<string, ServerCheckInfo> _serverInfo;

        /// <summary>
        ///     Used to cancel the sleeping of the heart beat thread.
        /// </summary>
        private static readonly AutoResetEvent _cancelSleepEvent;

        /// <summary>
        ///     Used when registering and unregistering a client to avoid the almost impossible chance of the heart beat thread
        ///     creation being out of sync with the number of clients connected.
        /// </summary>
        private static readonly object _clientRegisterLock;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///     Static constructor for the <see cref="ClientHeartBeat" /> class.
        /// </summary>
        static ClientHeartBeat()
        {
            _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

            if (_clientInfo == null)
            {
                _clientInfo = new Dictionary<string, ClientCheckInfo>();
            }

            if (_serverInfo == null)
            {
                _serverInfo = new Dictionary<string, ServerCheckInfo>();
            }

            _clientRegisterLock = new object();
            _cancelSleepEvent = new AutoResetEvent(false);
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Runs the heart beat loop.
        /// </summary>
        private static void RunHeartBeat()
        {
            try
            {
                var stdCheckInterval = TimeSpan.FromMilliseconds(100);

                _logger.Info("Starting heartbeat thread.");

                do
                {
                    var checkTime = DateTime.Now;

                    ClientCheckInfo[] clients;
                    ServerCheckInfo[] hosts;

                    lock (_clientRegisterLock)
                    {
                        // A client is picked when it wants events or its server was last pinged
                        // more than 100 ms ago, and only while it is still flagged connected. The
                        // indexer throws if a client's server entry is missing, so every
                        // registered client must have a matching server entry.
                        clients = _clientInfo.Where(
                                ci => ci.Value.WantsEvents
                                      || checkTime - _serverInfo[ci.Value.ServerName].LastChecked > stdCheckInterval)
                            .Select(ci => ci.Value)
                            .Where(ci => ci.IsConnected)
                            .ToArray();
                        // Only lost servers whose retry time has passed are probed; a connected
                        // server has NextCheckTime set to DateTime.MaxValue, so it is never picked
                        // here.
                        hosts = _serverInfo.Where(si => !si.Value.IsConnected && checkTime > si.Value.NextCheckTime)
                            .Select(si => si.Value)
                            .ToArray();
                    }

                    // Check the clients
                    RunClientChecks(clients);

                    // Run server checks after the client checks to avoid situations where
                    // a server check will toggle all clients before they have been checked.
                    for (var index = 0; index < hosts.Length; index++)
                    {
                        var connected = CheckServerReconnection(hosts[index]);

                        lock (_clientRegisterLock)
                        {
                            if (!connected)
                            {
                                // A failed probe pushes the next attempt out by the server's
                                // CheckInterval, 30000 ms as registered, so an unreachable server
                                // is probed about every 30 seconds rather than every pass.
                                hosts[index].NextCheckTime = checkTime.AddMilliseconds(hosts[index].CheckInterval);
                            }
                            else
                            {
                                // On success ChangeServerConnectionState has already set this flag
                                // and NextCheckTime under the lock; setting it again keeps the
                                // host out of the next reconnection scan.
                                hosts[index].IsConnected = true;
                            }
                        }
                    }

                    // Waits up to 2 seconds between rounds; UnregisterClient sets this event when
                    // the last client leaves, so the loop wakes early and the count test below
                    // ends the thread.
                    _cancelSleepEvent.WaitOne(2000);
                }
                while (_clientInfo.Count > 0);
            }
            finally
            {
                // Clearing the field lets the next RegisterClient start a fresh thread. It is
                // cleared even when the loop throws, so a crash does not leave a dead thread
                // recorded as running.
                _heartBeatWorker = null;
            }

            _logger.Info("Heartbeat thread exiting.");
        }

        /// <summary>
        ///     Runs the checks for the clients.
        /// </summary>
        /// <param name="clients">The clients.</param>
        private static void RunClientChecks(ClientCheckInfo[] clients)
        {
            ClientCheckInfo lastClientCheckInfo = null;
            var checkTime = DateTime.Now;

            try
            {
                // Call the first client in each host group, any unresponsive handler should return false.
                // When the first client in each group is responsive it is safe to assume all are.
                var callCount = 0;

                //disconnected clients don't need to be tested as the exception occurs in the call
                for (var index = 0; index < clients.Length; index++)
                {
                    // Every client that wants events is called on each pass. An exception from any
                    // callback ends the whole method, and the catch blames the server of the last
                    // client called.
                    if (clients[index].IsConnected && clients[index].WantsEvents)
                    {
                        lastClientCheckInfo = clients[index];

                        lastClientCheckInfo.ServerInfoCallBack();
                        callCount++;
                    }
                }

                // Every client has been called
                if (callCount == clients.Length)
                {
                    return;
                }

                // Clients not wanting events are grouped by server and oldest-checked first, so
                // only the least recently checked client of each server is called below.
                var orderedClients = clients.Where(cl => !cl.WantsEvents)
                    .OrderBy(ci => ci.ServerName)
                    .ThenBy(ci => ci.LastChecked);

                var lastHostName = string.Empty;

                foreach (var ci in orderedClients)
                {
                    // For each host test one client only
                    if (ci.ServerName != lastHostName)
                    {
                        lastClientCheckInfo = ci;
                        lastClientCheckInfo.ServerInfoCallBack();
                        _logger.DebugFormat("Callback for {0} complete", lastClientCheckInfo.ServerName);

                        // The lock guards the shared tables while the timestamps are written; the
                        // 100 ms filter in RunHeartBeat reads the server's LastChecked.
                        lock (_clientRegisterLock)
                        {
                            _serverInfo[lastClientCheckInfo.ServerName].LastChecked = checkTime;
                            lastClientCheckInfo.LastChecked = checkTime;
                        }

                        lastHostName = lastClientCheckInfo.ServerName;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                // lastClientCheckInfo is null only if the failure came before any callback, in
                // which case no server can be blamed.
                if (lastClientCheckInfo != null)
                {
                    // Marks every client of that server disconnected and schedules the first
                    // reconnection probe one CheckInterval from now.
                    ChangeServerConnectionState(lastClientCheckInfo.ServerName, false);
                    _logger.InfoFormat("Switching {0} connection to disconnect due to error", lastClientCheckInfo.ServerName);
                }
            }
        }

        /// <summary>
        ///     Checks the connectivity of the host.
        /// </summary>
        /// <param name="hostInfo">The host information.</param>
        /// <returns>True if the connection was made, False otherwise.</returns>
        private static bool CheckServerReconnection(ServerCheckInfo hostInfo)
        {
            Socket connection = null;
            var connected = false;

            try
            {
                _logger.InfoFormat("Checking {0} connection", hostInfo.ServerName);

                _logger.InfoFormat("Create socket request for {0}", hostInfo.ServerName);
                // The socket only tests that the host accepts TCP on port 10001; it is closed at
                // once and carries no data.
                connection = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);

                _logger.InfoFormat("Connection to {0}", hostInfo.ServerName);
                // Connect throws when the host cannot be reached, which skips the state change and
                // leaves connected false.
                connection.Connect(hostInfo.ServerName, 10001);
                if (connection.Connected)
                {
                    // The socket is only disconnected if it reports being connected; Close runs
                    // either way to release it.
                    connection.Disconnect(false);
                }

                connection.Close();

                _logger.InfoFormat("Connection to {0} succeeded", hostInfo.ServerName);
                _logger.InfoFormat("Restoring connection state for {0}", hostInfo.ServerName);
                ChangeServerConnectionState(hostInfo.ServerName, true);
                connected = true;
            }
            catch (Exception ex)
            {
                _logger.Warn(ex);
                _logger.Warn("(for information purposes only, reconnection will be attempted again shortly)");
            }

            return connected;
        }

        /// <summary>
        ///     Toggles the connection state of the clients that connect to the host.
        /// </summary>
        /// <param name="hostName">Name of the host.</param>
        /// <param name="connectionState">True for connected false otherwise.</param>
        /// <remarks>
        ///     This is useful for re-enabling the clients that connect to the host without having to use another
        ///     thread to individually test the connectivity of every client.
        /// </remarks>
        private static void ChangeServerConnectionState(string hostName, bool connectionState)
        {
            lock (_clientRegisterLock)
            {
                // Only clients whose flag differs from the new state are touched, so repeated
                // calls with the same state make no callbacks.
                var clientsToChange = _clientInfo.Where(
                        ci => ci.Value.ServerName == hostName && ci.Value.IsConnected != connectionState)
                    .ToArray();

                for (var index = 0; index < clientsToChange.Length; index++)
                {
                    if (connectionState)
                    {
                        _logger.InfoFormat("Reconnecting {0}.", clientsToChange[index].Key);
                        // A reconnect callback returning false removes the client entirely.
                        // UnregisterClient takes the same lock again, which is allowed because
                        // Monitor locks are re-entrant on the same thread.
                        var reconnect = clientsToChange[index].Value.ReconnectCallBack();

                        if (!reconnect)
                        {
                            var unregisterKey = clientsToChange[index].Key;

                            // Forcefully remove this instance, it will never connect.
                            _logger.InfoFormat("Removing {0} as it has failed to reconnect", clientsToChange[index].Key);
                            UnregisterClient(unregisterKey);
                            // Skipping on means a removed client is never marked connected. The
                            // server entry may also be gone by now, which is why it is looked up
                            // with ContainsKey below.
                            continue;
                        }

                        clientsToChange[index].Value.IsConnected = true;
                    }
                    else
                    {
                        clientsToChange[index].Value.DisconnectCallBack();
                        clientsToChange[index].Value.IsConnected = false;
                    }
                }

                // Update the next check and the connection state in the server table
                if (_serverInfo.ContainsKey(hostName))
                {
                    var hostInfo = _serverInfo[hostName];

                    hostInfo.IsConnected = connectionState;
                    // A connected server is never probed, because its next check is
                    // DateTime.MaxValue; a lost one is retried one CheckInterval from now.
                    hostInfo.NextCheckTime = hostInfo.IsConnected
                                                 ? DateTime.MaxValue
                                                 : DateTime.Now.AddMilliseconds(hostInfo.CheckInterval);
                }
            }
        }

        /// <summary>
        ///     Gets the next instance value for the client connected to the specified host.
        /// </summary>
        /// <param name="hostName">Name of the host.</param>
        /// <returns>The sequence number of the instance.</returns>
        private static int GetNextClientInstance(string hostName)
        {
            // The sequence is the number of clients already on this host plus one, so with two
            // existing clients it is 3. It is not unique once clients have been removed.
            return _clientInfo.Count(ci => ci.Value.ServerName == hostName) + 1;
        }

        #endregion

        #region Client Registration

        /// <summary>
        ///     Registers a client for the heart beat checking.
        /// </summary>
        /// <param name="instanceName">Name of the instance.</param>
        /// <param name="hostName">Name of the host.</param>
        /// <param name="getServerInfo">The get server information callback.</param>
        /// <param name="disconnectServer">The disconnect server callback.</param>
        /// <param name="reconnectserver">The reconnect server callback.</param>
        /// <returns>The seqence number of the instance connected to the specified host.</returns>
        internal static int RegisterClient(
            string instanceName,
            string hostName,
            Func<bool> getServerInfo,
            Func<bool> disconnectServer,
            Func<bool> reconnectserver)
        {
            var instanceSeq = 0;

            lock (_clientRegisterLock)
            {
                // get the client instance sequence number
                instanceSeq = GetNextClientInstance(hostName);

                // the server should always be connected
                if (_clientInfo.ContainsKey(instanceName))
                {
                    _clientInfo[instanceName].IsConnected = true;
                    instanceSeq = _clientInfo[instanceName].InstanceSeq;
                    _logger.InfoFormat("Re-registered {0} client for heartbeat checking", instanceName);
                }
                else
                {
                    // create the client info
                    var ci = new ClientCheckInfo
                                 {
                                     ServerInfoCallBack = getServerInfo,
                                     DisconnectCallBack = disconnectServer,
                                     ReconnectCallBack = reconnectserver,
                                     ServerName = hostName,
                                     WantsEvents = false,
                                     IsConnected = true,
                                     InstanceSeq = instanceSeq
                                 };

                    // The stored key is the instance name with the sequence number appended, so
                    // with instanceName "A" and sequence 2 the key is "A2"; lookups by the bare
                    // name in the re-register branch, UnregisterClient and ChangeEventMonitoring
                    // only match when callers pass the suffixed key.
                    _clientInfo.Add(instanceName + ci.InstanceSeq.ToString(), ci);
                    _logger.InfoFormat("Registered {0} client for heartbeat checking", instanceName);
                }

                // create the server info if required.
                if (!_serverInfo.ContainsKey(hostName))
                {
                    var si = new ServerCheckInfo
                                 {
                                     ServerName = hostName,
                                     IsConnected = true,
                                     CheckInterval = 30000,
                                     NextCheckTime = DateTime.MaxValue,
                                     LastChecked = DateTime.MinValue
                                 };

                    _serverInfo.Add(hostName, si);
                    _logger.InfoFormat("Registered {0} host for heartbeat checking", hostName);
                }

                // Starting the thread under the same lock that UnregisterClient uses keeps a
                // registration from racing a thread that is about to exit.
                if (_heartBeatWorker == null)
                {
                    _heartBeatWorker = new Thread(RunHeartBeat);
                    _heartBeatWorker.Start();
                }
            }

            return instanceSeq;
        }

        /// <summary>
        ///     Unregisters a client with the heart beat checking.
        /// </summary>
        /// <param name="instanceName">Name of the instance.</param>
        internal static void UnregisterClient(string instanceName)
        {
            lock (_clientRegisterLock)
            {
                // When the key is unknown, serverName stays empty, and the host cleanup below only
                // removes a server entry that happens to be keyed by the empty string.
                var serverName = string.Empty;

                // Remove from the client info
                if (_clientInfo.ContainsKey(instanceName))
                {
                    var clientInfo = _clientInfo[instanceName];
                    serverName = clientInfo.ServerName;

                    _clientInfo.Remove(instanceName);
                    _logger.InfoFormat("Unregistered {0} from heartbeat checking", instanceName);
                }

                // if there are no instances of that server remove the entry from the host table as well
                if (!_clientInfo.Any(ci => ci.Value.ServerName == serverName))
                {
                    if (_serverInfo.ContainsKey(serverName))
                    {
                        _serverInfo.Remove(serverName);
                        _logger.InfoFormat("Unregistered {0} host from heartbeat checking", serverName);
                    }
                }

                // Waking the heartbeat thread lets it see the empty table and exit instead of
                // sleeping out its 2-second wait.
                if (_clientInfo.Count <= 0)
                {
                    _logger.Info("No more clients to check, cancelling waits...");
                    _cancelSleepEvent.Set();
                }
            }
        }

        /// <summary>
        ///     Monitoring for this client requested
        /// </summary>
        /// <param name="instanceId">Name of the instance.</param>
        /// <param name="isMonitoringEvents">True if the client is monitoring for events, false otherwise.</param>
        internal static void ChangeEventMonitoring(string instanceId, bool isMonitoringEvents)
        {
            lock (_clientRegisterLock)
            {
                if (_clientInfo.ContainsKey(instanceId))
                {
                    // Clients wanting events are called on every heartbeat pass rather than only
                    // once per host, and they are picked regardless of the server's LastChecked.
                    _clientInfo[instanceId].WantsEvents = isMonitoringEvents;
                    _logger.InfoFormat("Monitoring requested for {0}: {1}", instanceId, isMonitoringEvents ? "enabled" : "disabled");
                }
            }
        }

        #endregion
    }
}
