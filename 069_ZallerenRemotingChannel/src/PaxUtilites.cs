/*
 * Runs the receive side of a socket-based remoting channel. It parses and builds "paxip" URLs,
 * accepts TCP connections, and matches each incoming message to a waiting reader. Accepted sockets
 * are registered as connections and handed to StartListening, and each message received on them
 * arrives in ReceiveMessage. ReceiveMessage looks up a reader in the shared listeners dictionary
 * or, failing that, pushes the message onto a per-address stack in outstandingMessages, which
 * BeginReadMessage checks before registering a new reader. Failures go through TriggerException,
 * which fails the readers bound to the failed connection and closes it; StopListening clears the
 * live flag so later unclaimed messages fail instead of queuing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Runtime.Remoting.Channels;
using System.Runtime.Serialization;
using System.Globalization;
using log4net;

namespace Zalleren.Remoting.Channel
{
    internal class PaxUtilites
    {
        /// <summary>
        /// The logger is named after PaxUtilites, the type declaring the currently executing
        /// method.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Set by StartListening(port, channel) and cleared by StopListening. While it is false,
        /// ReceiveMessage fails unclaimed messages instead of queuing them, and CompleteOrClose
        /// fails matched readers instead of handing them the message.
        /// </summary>
        private static bool _connectionsAreLive;

        private static readonly Regex regUrl = new Regex(string.Format(CultureInfo.InvariantCulture, "^{0}://(?<address>[^/]+)/?(?<objectId>.*)$", "paxip"), RegexOptions.Compiled);
        /// <summary>
        /// Four dot-separated groups of one to three digits; the pattern itself puts no 0-255 limit
        /// on a group.
        /// </summary>
        private static readonly Regex regIpAddr = new Regex(@"^\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}$", RegexOptions.Compiled);
        /// <summary>
        /// Pending readers keyed by the string form of whatever was passed to BeginReadMessage: a
        /// message Guid, a connection's LocalGuid or its LocalAddress. Each key holds one reader,
        /// because Dictionary.Add throws on a key that is already present.
        /// </summary>
        private static readonly Dictionary<string, AsyncResult> listeners = new Dictionary<string, AsyncResult>();
        /// <summary>
        /// Messages that arrived with no reader, keyed by the connection's LocalAddress, each
        /// stored as object[] { connection, message }. Because this is a stack, the newest queued
        /// message is handed out first.
        /// </summary>
        private static readonly Dictionary<string, Stack<object>> outstandingMessages = new Dictionary<string, Stack<object>>();

        public static string Parse(string url, out string objectID)
        {
            Match match = regUrl.Match(url);

            if (match.Success)
            {
                objectID = match.Groups["objectId"].Value;

                return match.Groups["address"].Value;
            }

            else
            {
                objectID = null;

                return null;
            }
        }

        public static string[] GetUrlsForUri(string objectUri, int port, Guid guid)
        {
            if (objectUri == null)
            {
                objectUri = "/";
            }

            if (objectUri.Length == 0 || objectUri[0] != '/')
            {
                objectUri = "/" + objectUri;
            }

            List<string> list = new List<string>();

            if (guid != Guid.Empty)
            {
                list.Add(string.Format(CultureInfo.InvariantCulture, "paxip://{0}:{1}{2}", System.Net.IPAddress.Loopback, guid, objectUri));
            }

            IPHostEntry host = GetAddresses(Dns.GetHostName());

            if (port != 0)
            {
                IPAddress[] ipAddresses = host.AddressList;

                for (int i = 0; i < ipAddresses.Length; i++)
                {
                    IPAddress ipAddress = ipAddresses[i];

                    list.Add(string.Format(CultureInfo.InvariantCulture, "paxip://{0}:{1}{2}", ipAddress, port, objectUri));
                }
            }


            return list.ToArray();
        }

        public static string[] GetAddresses(int port, Guid guid)
        {
            List<string> list = new List<string>();

            if (guid != Guid.Empty)
            {
                list.Add(string.Format(CultureInfo.InvariantCulture, "paxip://{0}", guid));
            }

            {
                IPHostEntry host = GetAddresses(Dns.GetHostName());

                if (port != 0)
                {
                    IPAddress[] ipAddresses = host.AddressList;

                    for (int i = 0; i < ipAddresses.Length; i++)
                    {
                        IPAddress ipAddress = ipAddresses[i];

                        if (port != 0)
                        {
                            list.Add(string.Format(CultureInfo.InvariantCulture, "paxip://{0}:{1}", ipAddress, port));
                        }
                    }

                        if (!list.Contains(string.Format(CultureInfo.InvariantCulture, "paxip://{0}:{1}", System.Net.IPAddress.Loopback, port)))
                            list.Add(string.Format(CultureInfo.InvariantCulture, "paxip://{0}:{1}", System.Net.IPAddress.Loopback, port));
                }
            }

            return list.ToArray();
        }

        public static IPHostEntry GetAddresses(string host)
        {
            if (regIpAddr.Match(host).Success)
            {
                string[] part = host.Split('.');

                // The regex guarantees four parts, so this is the 4-byte array the IPv4 IPAddress
                // constructor expects.
                byte[] ipaddress = new byte[part.Length];

                for (int i = 0; i < part.Length; i++)
                {
                    ipaddress[i] = Convert.ToByte(part[i]);
                }

                IPHostEntry entry = new IPHostEntry();

                entry.AddressList = new IPAddress[] { new IPAddress(ipaddress) };

                return entry;
            }

            else
            {
                return Dns.GetHostEntry(host);
            }
        }

        /// <summary>
        /// Starts the receive loop on one connection; each message it receives is delivered to
        /// ReceiveMessage, with no async state.
        /// </summary>
        public static void StartListening(PaxConnection connection)
        {
            PaxMessage.BeginReceive(connection, new AsyncCallback(PaxUtilites.ReceiveMessage), null);
        }

        /// <summary>
        /// Binds a TCP listener on every IPv4 interface at the given port with a backlog of 25 and
        /// posts the first asynchronous accept. The socket and channel travel to listener_Accept
        /// together in an object[] state. The live flag is set only after the accept is posted.
        /// </summary>
        public static Socket StartListening(int port, IChannelReceiver channel)
        {
            _logger.InfoFormat("StartListening port: {0}", port);

            Socket socket = null;

            socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            _logger.Info("StartListening 2");

            socket.Bind(new IPEndPoint(IPAddress.Any, port));

            _logger.Info("StartListening 3");

            socket.Listen(25);

            _logger.Info("StartListening 5");

            socket.BeginAccept(new AsyncCallback(listener_Accept), new object[] { socket, channel });

            _logger.Info("StartListening 6");

            _connectionsAreLive = true;

            return socket;
        }

        /// <summary>
        /// Clears the live flag before anything else, so a message arriving during shutdown is
        /// failed rather than queued on a stack that is being emptied. It then closes the
        /// connection of every queued message. The stacks are emptied, but their keys remain in
        /// outstandingMessages.
        /// </summary>
        public static void StopListening()
        {
            _connectionsAreLive = false;

            lock (outstandingMessages)
            {
                foreach (Stack<object> stack in outstandingMessages.Values)
                {
                    while (stack.Count > 0)
                    {
                        object[] connectionAndMessage = stack.Pop() as object[];

                        if (connectionAndMessage != null)
                        {
                            PaxConnection connection = connectionAndMessage[0] as PaxConnection;

                            if (connection != null)
                            {
                                connection.Close();
                            }
                        }
                    }
                }
            }

            lock (listeners)
            {
                foreach (AsyncResult cr in listeners.Values)
                {
                    // A reader bound to a connection has a caller waiting for its reply; the receive-loop
                    // readers (no connection) are dropped, since their callback would read on again.
                    if (cr.Connection != null)
                    {
                        cr.Connection.Close();

                        cr.Complete(new MessageException("No longer listening to connection", null, cr.Connection));
                    }
                }

                // Clearing drops connectionless readers without completing them, so their
                // callbacks never run.
                listeners.Clear();
            }
        }

        /// <summary>
        /// Accept callback. Even on the early return for missing channel data, the finally block
        /// still runs. The next BeginAccept is posted before the accepted socket is registered, so
        /// a slow or throwing registration does not stop further accepts.
        /// </summary>
        private static void listener_Accept(IAsyncResult ar)
        {
            Socket ns = null;

            object[] tag = (object[])ar.AsyncState;

            Socket socket = (Socket)tag[0];

            IChannelReceiver channel = (IChannelReceiver)tag[1];

            try
            {
                if (channel.ChannelData == null)
                {
                    return;
                }

                ns = socket.EndAccept(ar);
            }

            catch (DuplicateConnectionException dupex)
            {
                _logger.InfoFormat("MicroSeedChannel: {0}", dupex);
            }

            catch (SerializationException sex)
            {
                _logger.InfoFormat("MicroSeedChannel: {0}", sex);
            }

            catch (Exception ex)
            {
                _logger.Error("MicroSeedChannel: Socket exception reading message", ex);
            }

            finally
            {
                // While the application is shutting down, neither the next accept nor the
                // registration happens, so the accept loop ends here.
                if (!Zalleren.Net2.Utils.App.ShuttingDown)
                {
                    try
                    {
                        socket.BeginAccept(new AsyncCallback(listener_Accept), new object[] { socket, channel });
                    }

                    catch (Exception ex)
                    {
                        _logger.Error("MicroSeedChannel: Socket exception on beginAccept", ex);
                    }

                    try
                    {
                        StartListening(PaxConnection.RegisterConnection(ns, channel));

                        _logger.Info("MicroSeedChannel: Accepted connection");
                    }

                    catch (DuplicateConnectionException)
                    {
                        _logger.Warn("MicroSeedChannel: Duplicate connection rejected");
                    }

                    catch (Exception ex)
                    {
                        _logger.Error("MicroSeedChannel: Socket exception", ex);
                    }
                }

                else
                {
                    _logger.Info("MicroSeedChannel: App Shutting Down. - connection rejected");
                }
            }
        }

        /// <summary>
        /// Resolves a reader in this order: the message's Guid, then the connection's LocalGuid,
        /// then its LocalAddress. A Guid match is completed regardless of the live flag; the other
        /// two go through CompleteOrClose. With no match, the message is queued under LocalAddress
        /// while live, and otherwise the connection is failed. A failing EndReceive goes straight
        /// to TriggerException.
        /// </summary>
        internal static void ReceiveMessage(IAsyncResult ar)
        {
            PaxMessage message;

            PaxConnection connection;

            try
            {
                message = PaxMessage.EndReceive(out connection, ar);
            }

            catch (MessageException ex)
            {
                TriggerException(ex);

                return;
            }

            try
            {
                lock (listeners)
                {
                    if (!listeners.ContainsKey(message.Guid.ToString()))
                    {
                        if (listeners.ContainsKey(connection.LocalGuid.ToString()))
                        {
                            AsyncResult r = listeners[connection.LocalGuid.ToString()];
                            // The reader is removed before it is completed, so it cannot be found
                            // and completed a second time; a second Complete would throw.
                            listeners.Remove(connection.LocalGuid.ToString());
                            CompleteOrClose(r, _connectionsAreLive, connection, message);
                        }

                        else if (listeners.ContainsKey(connection.LocalAddress))
                        {
                            AsyncResult r = listeners[connection.LocalAddress];
                            listeners.Remove(connection.LocalAddress);
                            CompleteOrClose(r, _connectionsAreLive, connection, message);
                        }

                        else
                        {
                            Stack<object> pendingMessages = null;

                            if (outstandingMessages.ContainsKey(connection.LocalAddress))
                            {
                                pendingMessages = outstandingMessages[connection.LocalAddress];
                            }

                            // A stack is created lazily, and only while connections are live. This
                            // means pendingMessages is non-null whenever the push below runs.
                            if (pendingMessages == null && _connectionsAreLive)
                            {
                                pendingMessages = new Stack<object>();

                                outstandingMessages.Add(connection.LocalAddress, pendingMessages);
                            }

                            if (_connectionsAreLive)
                            {
                                pendingMessages.Push(new object[] { connection, message });
                            }

                            else
                            {
                                // No stack is created here and the message is discarded.
                                // TriggerException then fails the readers bound to this connection
                                // and closes it.
                                TriggerException(new MessageException("No longer listening to connection", null, connection));
                            }
                        }
                    }

                    else
                    {
                        AsyncResult r = listeners[message.Guid.ToString()];

                        listeners.Remove(message.Guid.ToString());

                        r.Complete(connection, message);
                    }
                }
            }

            catch (Exception ex)
            {
                // Any failure here fails the whole connection, including a Complete throwing
                // because its result was already completed.
                _logger.Error("MicroSeedChannel: Exception clearing socket channel", ex);

                TriggerException(new MessageException(ex.Message, null, connection));
            }
        }

        /// <summary>
        /// While live, hands the message to the reader. Otherwise it fails that reader and, through
        /// TriggerException, every other reader on the connection, and closes the connection. The
        /// reader was already removed from listeners, so TriggerException does not complete it a
        /// second time.
        /// </summary>
        private static void CompleteOrClose(AsyncResult ar, bool connectionsLive, PaxConnection connection, PaxMessage message)
        {
            if (connectionsLive)
            {
                ar.Complete(connection, message);
            }

            else
            {
                MessageException closed = new MessageException("Connection has been closed/recycled but we have a listener", null, connection);

                ar.Complete(closed);

                TriggerException(closed);
            }
        }

        /// <summary>
        /// Fails every registered reader whose Connection is the same instance as the exception's,
        /// then closes that connection and logs how many seconds it was open. Errors inside are
        /// logged and never rethrown, so callers in receive and accept paths are not disturbed.
        /// </summary>
        public static void TriggerException(MessageException e)
        {
            try
            {
                lock (listeners)
                {
                    List<string> removes = new List<string>();

                    foreach (string key in listeners.Keys)
                    {
                        AsyncResult r = listeners[key];

                        if (r != null)
                        {
                            if (r.Connection == e.Connection)
                            {
                                r.Complete(e);

                                removes.Add(key);
                            }
                        }
                    }

                    // Keys are removed after the loop because a Dictionary cannot be modified
                    // while its Keys are being enumerated.
                    foreach (string guid in removes)
                    {
                        _logger.WarnFormat("Failed to deliver result back to caller: {0}", guid);

                        listeners.Remove(guid);
                    }
                }

                if (e.Connection != null)
                {
                    if (e.Connection.ConnectionSocket != null)
                    {
                        if (e.Connection.ConnectionSocket.RemoteEndPoint != null)
                        {
                            _logger.WarnFormat("Closing failed connection: {0}", e.Connection.ConnectionSocket.RemoteEndPoint.ToString());

                            _logger.WarnFormat("{0}", e.Message);
                        }
                    }

                    e.Connection.Close();

                    // ConnectTime is compared with local DateTime.Now, so the logged duration
                    // assumes it was recorded in local time too.
                    TimeSpan connectionTime = (DateTime.Now - e.Connection.ConnectTime);

                    _logger.WarnFormat("Connection Time{0}", connectionTime.TotalSeconds);
                }
            }

            catch (Exception ex)
            {
                _logger.Error("Exception in MicroSeedChannel", ex);
            }
        }

        /// <summary>
        /// A stream that is not a FileStream is only disposed. A FileStream is disposed and then
        /// its backing file is deleted, so temporary file-backed streams leave nothing on disk.
        /// </summary>
        public static void CleanTempStream(Stream tmpStream)
        {
            FileStream fs = tmpStream as FileStream;

            if (fs == null)
            {
                tmpStream.Dispose();

                return;
            }

            string fileName = fs.Name;

            if (fileName.Length > 0)
            {
                // The stream is disposed before the delete, so the file handle is released before
                // the file is removed.
                fs.Dispose();

                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
            }
        }

        /// <summary>
        /// guidOrServer is matched by ToString() against the same keys ReceiveMessage uses. A
        /// queued message completes the result at once. Otherwise the reader is registered. A
        /// second reader on the same key makes Add throw; that is logged and the connection is
        /// failed, and a reader bound to a connection fails too. A receive-loop reader (no
        /// connection) is dropped: the reader already on the key reads on.
        /// </summary>
        public static IAsyncResult BeginReadMessage(Object guidOrServer, PaxConnection connection, AsyncCallback callback, Object asyncState)
        {
            AsyncResult ar = null;

            try
            {
                string key = guidOrServer.ToString();

                lock (listeners)
                {
                    // The result is created inside the lock before the queue check, so a message
                    // queued under the same key completes it at once. Its callback still runs
                    // later on the thread pool.
                    ar = new AsyncResult(connection, callback, asyncState);

                    if (outstandingMessages.ContainsKey(key))
                    {
                        Stack<Object> pendingMessages = outstandingMessages[key];

                        if (pendingMessages.Count > 0)
                        {
                            // Pops the most recently queued message for this key; older ones wait
                            // for later reads.
                            object[] connectionAndMessage = (object[]) pendingMessages.Pop();
                            
                            ar.Complete((PaxConnection)connectionAndMessage[0], (PaxMessage)connectionAndMessage[1]);

                            return ar;
                        }
                    }

                    // This Add throws ArgumentException when another reader already holds the key,
                    // and control then moves to the catch block below.
                    listeners.Add(key, ar);
                }

                return ar;
            }

            catch (Exception ex)
            {
                _logger.Error("Unexpected exception in BeginReadMessage", ex);

                MessageException failure = new MessageException(ex.Message, null, connection);

                if (ar != null && !ar.IsCompleted && connection != null)
                {
                    ar.Complete(failure);
                }

                TriggerException(failure);
            }

            return ar;
        }


        /// <summary>
        /// Throws the stored exception when the read failed. Otherwise it returns the message and
        /// the connection it arrived on. The result must be the one returned by BeginReadMessage,
        /// because the cast fails for any other IAsyncResult.
        /// </summary>
        public static PaxMessage EndReadMessage(out PaxConnection connection, IAsyncResult ar)
        {
            AsyncResult requestResult = (AsyncResult)ar;

            if (requestResult.Failed)
            {
                _logger.Error("Receiving Message Failed", requestResult.Exception);

                throw requestResult.Exception;
            }

            connection = requestResult.Connection;

            return requestResult.Message;
        }

        /// <summary>
        /// Non-throwing variant: the caller checks the exception itself, and Message is null when
        /// the read failed.
        /// </summary>
        public static PaxMessage EndReadMessage(out PaxConnection connection, out Exception exception, IAsyncResult ar)
        {
            AsyncResult requestResult = (AsyncResult)ar;

            exception = requestResult.Exception;

            connection = requestResult.Connection;

            return requestResult.Message;
        }

        /// <summary>
        /// Completed once, either with a message or with an exception; a second completion of
        /// either kind throws InvalidOperationException. The wait handle is created only when
        /// someone asks for it. The callback always runs on a thread-pool thread, even when
        /// BeginReadMessage completed the result before returning.
        /// </summary>
        private class AsyncResult : IAsyncResult
        {
            public AsyncResult(PaxConnection connection, AsyncCallback callback, Object asyncState)
            {
                this.connection = connection;

                this.callback = callback;

                this.asyncState = asyncState;
            }

            /// <summary>
            /// The stored connection is replaced with the one the message came on, so a reader
            /// registered without a connection learns its connection here.
            /// </summary>
            public void Complete(PaxConnection connection, PaxMessage message)
            {
                lock (this)
                {
                    if (isCompleted)
                    {
                        throw new InvalidOperationException("Already completed");
                    }

                    this.message = message;

                    this.connection = connection;

                    isCompleted = true;

                    if (waitHandle != null)
                    {
                        waitHandle.Set();
                    }

                    if (callback != null)
                    {
                        // The callback is queued while the lock is held but runs later on another
                        // thread, so it never executes inside this lock.
                        ThreadPool.QueueUserWorkItem(new WaitCallback(DoCallback), this);
                    }
                }
            }

            public void Complete(Exception e)
            {
                lock (this)
                {
                    if (isCompleted)
                    {
                        throw new InvalidOperationException("Already completed");
                    }

                    exception = e;

                    isCompleted = true;

                    if (waitHandle != null)
                    {
                        waitHandle.Set();
                    }

                    if (callback != null)
                    {
                        ThreadPool.QueueUserWorkItem(new WaitCallback(DoCallback), this);
                    }
                }
            }

            private void DoCallback(Object o)
            {
                callback.Invoke(this);
            }

            #region IAsyncResult Members

            /// <summary>
            /// True only after Complete(Exception) with a non-null exception; completing with null
            /// marks the result done but not failed.
            /// </summary>
            public bool Failed
            {
                get
                {
                    return (exception != null);
                }
            }

            public System.Exception Exception
            {
                get
                {
                    return exception;
                }
            }

            public PaxMessage Message
            {
                get
                {
                    return message;
                }
            }

            public PaxConnection Connection
            {
                get
                {
                    return connection;
                }
            }

            public object AsyncState
            {
                get
                {
                    return asyncState;
                }
            }

            public bool CompletedSynchronously
            {
                get
                {
                    return false;
                }
            }

            public WaitHandle AsyncWaitHandle
            {
                get
                {
                    lock (this)
                    {
                        // The handle starts signalled if the result is already complete. Complete
                        // sets only a handle that already exists, and both run under the same
                        // lock, so a waiter cannot miss the signal.
                        if (waitHandle == null)
                        waitHandle = new ManualResetEvent(isCompleted);

                        return waitHandle;
                    }
                }
            }

            public bool IsCompleted
            {
                get
                {
                    return isCompleted;
                }
            }

            #endregion

            private PaxMessage message;

            private PaxConnection connection;

            private System.Exception exception;

            private bool isCompleted;

            private readonly object asyncState;

            private readonly AsyncCallback callback;

            private ManualResetEvent waitHandle;
        }
    }
}
