/*
 * Manages TCP connections between remoting channel endpoints, plus one process-wide map that lets
 * a single connection answer to several keys. A client calls GetConnection with an address. A new
 * connection parses the host and port, connects, sends its own PaxChannelData, reads the peer's,
 * and then registers itself under the peer's Guid and every address the peer advertises. A server
 * that accepts a socket calls RegisterConnection, which runs the same handshake in the opposite
 * order. If the peer's Guid is already mapped, the new socket is closed and
 * DuplicateConnectionException lets GetConnection reuse the existing connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting.Channels;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using System.Threading;
using System.Net.NetworkInformation;
using log4net;
using log4net.Core;
using System.Reflection;

namespace Zalleren.Remoting.Channel
{
    /// <summary>
    /// Wrapper for TCP connections
    /// </summary>
    public class PaxConnection 
    {
        /// <summary>
        /// The logger is named after the declaring type, found by reflection on the static
        /// initializer.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// This map is shared by every connection in the process, and all keyed lookups go through
        /// it. Keys are either remote addresses or remote Guid strings, so one connection usually
        /// appears under several keys. Every change to it is made while holding a lock on the
        /// dictionary itself.
        /// </summary>
        private static readonly Dictionary<string, PaxConnection> connections = new Dictionary<string, PaxConnection>();
        private static readonly Regex regServerAddress = new Regex(@"^(?:\w+://)?(?<host>[^:/]+):(?<port>\d+)", RegexOptions.Compiled);
        /// <summary>
        /// Taken when the object is constructed, in local time, before the socket connects.
        /// </summary>
        private readonly DateTime connectTime = DateTime.Now;

        // dotnet needs this
        protected Stream stream;
        protected BinaryReader reader;
        protected BinaryWriter writer;

        protected IChannelSender clientChannel;
        protected IChannelReceiver serverChannel;

        /// <summary>
        /// Read only when CommsWriter first builds its buffered writer, so a change affects only
        /// writers created afterwards.
        /// </summary>
        public static int BufferSize = 4096;

        // locks to ensure consistency
        private readonly Object readLock = new Object();
        /// <summary>
        /// Separate locks let one thread read while another writes on the same socket.
        /// </summary>
        private readonly Object writeLock = new Object();
        
        /// <summary>
        /// Retrieves a connection for a remote address
        /// </summary>
        public static PaxConnection GetConnection(string address, IChannelSender channel) 
        {
            if (address == null) 
            {
                throw new ArgumentNullException("The remote address supplied is null");
            }

            // The client constructor and its handshake run inside this lock. AddToConnectionList
            // takes the same lock again, which works because Monitor locks are reentrant on the
            // owning thread.
            lock (connections) 
            {
                PaxConnection conn = null;

                if (connections.ContainsKey(address)) 
                {
                    conn = connections[address];
                }

                // Values added to the map are never null, so this branch runs only when no entry
                // exists for the address.
                if (conn == null) 
                {
                    try 
                    {
                        // The constructor connects, exchanges channel data, and already registers
                        // the connection under the peer's Guid and advertised addresses. The
                        // requested address is added next only if the peer did not advertise it.
                        conn = new PaxConnection(address, channel);
                        
                        if (!connections.ContainsKey(address)) 
                        {
                            connections.Add(address, conn);
                        }

                        PaxUtilites.StartListening(conn);
                    }
                    catch (DuplicateConnectionException dce)
                    {
                        // we already have this connection, use the other end
                        conn = connections[dce.Guid.ToString()];
                        // The requested address now points at the connection found under the
                        // peer's Guid, so later lookups for this address skip the handshake.
                        connections.Add(address, conn);
                        
                        _logger.InfoFormat(CultureInfo.InvariantCulture, "Using already established connection to ID: {0}",
                            conn.LocalGuid);
                    }
                    catch (Exception ex) 
                    {
                        // A failure after registration, for example in StartListening, leaves the
                        // address mapped. Here the connection is closed, which removes every key
                        // pointing at it, and the address is then removed.
                        if (connections.ContainsKey(address)) 
                        {
                            conn = connections[address];
                            conn.Close();

                            connections.Remove(address);
                        }
                        _logger.Debug(ex);
                        _logger.WarnFormat(CultureInfo.InvariantCulture, "Connection failed - {0}", ex.Message);
                        throw ex;
                    }
                }

                return conn;
            }
        }

        /// <summary>
        /// Creates a connection from a socket
        /// </summary>
        public static PaxConnection RegisterConnection(Socket socket, IChannelReceiver channel) 

        {
            // Not registered here under an address. The constructor itself adds the connection
            // under the peer's Guid and advertised addresses, or throws
            // DuplicateConnectionException.
            return new PaxConnection(socket, channel);
        }

        /// <summary>
        /// Retrieves all addresses mapped to a connection
        /// </summary>
        public static IList<string> GetAddresses(PaxConnection connection)
        {
            // Scans every key because the map holds no reverse index. The result includes the
            // peer's Guid string as well as plain addresses.
            lock (connections)
            {
                List<string> addresses = new List<string>();
                foreach(string address in connections.Keys)
                {
                    if (connections[address] == connection)
                    {
                        addresses.Add(address);
                    }
                }

                return addresses;
            }
        }

        // to be used in client mode
        protected PaxConnection(string address, IChannelSender channel) 
        {
            this.clientChannel = channel;

            PaxClientChannel c;
            // Exact type comparison, so a subclass of either channel type matches neither branch.
            if (channel.GetType() == typeof(PaxClientChannel)) 
            {
                c = (PaxClientChannel)channel;

                serialisableData = (PaxChannelData)c.ChannelData;
                LocalGuid = c.Guid;
            }
            if(channel.GetType() == typeof(ZallerenChannel))
            {
                ZallerenChannel cc = (ZallerenChannel)channel;

                serialisableData = (PaxChannelData)cc.ChannelData;
                LocalGuid = cc.Guid;
            }
            

            try 
            {
                // parse the address and port
                Match strServerAddress = regServerAddress.Match(address);
                if (!strServerAddress.Success) 
                {
                    throw new FormatException(string.Format(CultureInfo.InvariantCulture, "Unable to parse supplied address: {0}", address));
                }

                _logger.InfoFormat(CultureInfo.InvariantCulture, "Connecting to address: {0}", address);

                IPHostEntry hostInfo = null;
                string overrideRemoteAddress = null;
                byte[] overrideIpAsArray;
                string[] overrideIpBytes;
                IPAddress chosenAddress;
                int chosenIp;

                // IPv4 TCP socket with a 5000 ms receive timeout, which also bounds how long the
                // handshake read can wait.
                ConnectionSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream,
                    ProtocolType.Tcp){ReceiveTimeout = 5000};

                // An AppSettings value of RemotingForceEndPoint replaces the resolved host
                // entirely. The host from the address is then not looked up, and only the port is
                // taken from the address.
                if (ConfigurationManager.AppSettings["RemotingForceEndPoint"] != null)
                {
                    overrideRemoteAddress = ConfigurationManager.AppSettings["RemotingForceEndPoint"];
                    _logger.InfoFormat(CultureInfo.InvariantCulture, "Remoting is overriding the server address. {0}",
                        overrideRemoteAddress);
                }
                else
                {
                    _logger.Info("Remoting is checking in case we are trying to connect to the same process");

                    hostInfo = PaxUtilites.GetAddresses(strServerAddress.Groups["host"].Value);
                }

                _logger.Info("Parsing IP into octets.");

                // get address and port
                int port = int.Parse(strServerAddress.Groups["port"].Value, CultureInfo.InvariantCulture);

                if (overrideRemoteAddress == null)
                {
                    // Prefers the first IPv4 entry, because the socket was created for
                    // InterNetwork only.
                    chosenIp = FindIpAddressFromList(hostInfo.AddressList);
                    chosenAddress = hostInfo.AddressList[chosenIp];

                    if (hostInfo.AddressList.Any())
                    {
                        _logger.InfoFormat(CultureInfo.InvariantCulture, "Connecting to address {0}:{1}", chosenAddress.ToString(), port);
                    }
                    else
                    {
                        _logger.Info("Connecting to localhost");
                    }
                }
                else
                {
                    overrideIpAsArray = new byte[4];

                    overrideIpBytes = overrideRemoteAddress.Split('.');

                    if (overrideIpBytes.Length != 4)
                    {
                        throw new ArgumentException("Not enough octets found in override remote IP String");
                    }

                    for (int i = 0; i < overrideIpBytes.Length; i++)
                    {
                        overrideIpAsArray[i] = Convert.ToByte(overrideIpBytes[i], CultureInfo.InvariantCulture);
                    }

                    chosenAddress = new IPAddress(overrideIpAsArray);
                }

                // A port outside 0–65535, for example 70000, makes IPEndPoint throw
                // ArgumentOutOfRangeException, which is logged below.
                ConnectionSocket.Connect(new IPEndPoint(chosenAddress, port));

                _logger.InfoFormat(CultureInfo.InvariantCulture, "Connected on port {0}", port);

                // The client sends first and then reads, while the server constructor reads first
                // and then sends. The matching order keeps both ends from blocking on a read at
                // the same time.
                SendChannelInfo();
                RecvChannelInfo();

                // The peer's Guid is already mapped, so an equivalent connection exists. This
                // socket is dropped, and GetConnection catches the exception to reuse the existing
                // one.
                if(connections.ContainsKey(remoteData.Guid.ToString()))
                {
                    ConnectionSocket.Close();
                    _logger.Info("Duplicate connection attempted for connection guid: " + remoteData.Guid.ToString());
                    throw new DuplicateConnectionException(remoteData.Guid);
                }

                AddToConnectionList();
            } 
            catch (SocketException se) 
            {
                _logger.WarnFormat(CultureInfo.InvariantCulture, "Connection failed, exception raised - {0}.",
                    se.Message);

                if (se.InnerException != null)
                {
                    _logger.ErrorFormat(CultureInfo.InvariantCulture, "Inner exception backup message is {0}",
                        se.InnerException.Message);
                }
                // Each handler only logs and rethrows with the original stack, so the caller sees
                // the same exception type.
                throw;
            } 
            catch (ArgumentOutOfRangeException axe) 
            {
                _logger.ErrorFormat(CultureInfo.InvariantCulture, "Port unavailable: {0}", axe.Message);
                throw;
            } 
            catch (ArgumentNullException anx) 
            {
                _logger.ErrorFormat(CultureInfo.InvariantCulture, "Failed because address was null - {0}", anx.Message);
                throw;
            } 
            catch (ArgumentException ax) 
            {
                _logger.ErrorFormat(CultureInfo.InvariantCulture, "Port unavailable: {0}", ax.Message);
                throw;
            } 
            catch (ConfigurationErrorsException ce) 
            {
                _logger.ErrorFormat(CultureInfo.InvariantCulture, "The configuration file appears to be invalid: {0}", 
                    ce.Message);

                if (ce.InnerException != null)
                {
                    _logger.Error(ce.InnerException.Message);
                }
                throw;
            } 
            catch (OverflowException oe) 
            {
                _logger.ErrorFormat(CultureInfo.InvariantCulture, "Unable to parse port string supplied: {0}", oe.Message);
                throw;
            } 
            catch (FormatException fe) 
            {
                _logger.ErrorFormat(CultureInfo.InvariantCulture, "Unable to parse port string supplied: {0}", fe.Message);
                throw;
            }
        }

        // to be used in server mode where we notifed by the server channel that somebody wants to talk
        protected PaxConnection(Socket socket, IChannelReceiver channel) 
        {
            this.serverChannel = channel;

            PaxServerChannel c;
            if (channel.GetType() == typeof(PaxServerChannel)) 
            {
                c = (PaxServerChannel)channel;

                serialisableData = (PaxChannelData)c.ChannelData;
                LocalGuid = c.Guid;
            }
            if(channel.GetType() == typeof(ZallerenChannel))
            {
                ZallerenChannel cc = (ZallerenChannel)channel;

                serialisableData = (PaxChannelData)cc.ChannelData;
                LocalGuid = cc.Guid;
            }
            

            _logger.InfoFormat(CultureInfo.InvariantCulture, "Connection established with address: {0}", socket.RemoteEndPoint);

            // The socket must be assigned before the handshake, because CommsStream wraps
            // ConnectionSocket on first use.
            this.ConnectionSocket = socket;

            RecvChannelInfo();
            SendChannelInfo();

            // This check and AddToConnectionList run on the accepting thread. The throw tells the
            // server channel to abandon this socket, since the peer is already connected under the
            // same Guid.
            if(connections.ContainsKey(remoteData.Guid.ToString()))
            {
                socket.Close();
                _logger.Info("Duplicate connection attempted for connection guid: " + remoteData.Guid.ToString());

                // Throw an exception to surface this to the new channel
                throw new DuplicateConnectionException(remoteData.Guid);
            }

            AddToConnectionList();
        }

        private static int FindIpAddressFromList(IPAddress[] ipList)
        {
            var firstItem = 0;

            for (var i = 0; i < ipList.Length; i++)
            {
                if ((int) ipList[i].AddressFamily == (int) AddressFamily.InterNetwork)
                {
                    firstItem = i;
                    break;
                }
            }

            return firstItem;
        }

        private void SendChannelInfo()
        {
            BinaryFormatter bf = new BinaryFormatter();
            
            _logger.Info("Sending channel info.");
            // Serialises the local channel data directly onto the unbuffered network stream, so no
            // flush is needed before the peer can read it.
            bf.Serialize(CommsStream, serialisableData);
            _logger.Info("Channel info sent");
        }

        private void RecvChannelInfo()
        {
            BinaryFormatter bf = new BinaryFormatter();
            // The binder limits which types the peer's stream may instantiate during
            // deserialisation.
            bf.Binder = new ChannelInfoBinder();

            _logger.Info("Receiving channel info.");
            // Fills remoteData, which RemoteGuid, RemoteAddresses and the duplicate check all
            // read. Until this runs, those members have nothing to return.
            remoteData = (PaxChannelData)bf.Deserialize(CommsStream);
            _logger.Info("Received channel information");
        }

        /// <summary>
        /// Resolves each type name in the serialised stream. A name that cannot be loaded, or that
        /// fails IsAllowed, throws SerializationException, which aborts the Deserialize call and
        /// therefore the constructor.
        /// </summary>
        private sealed class ChannelInfoBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException("Type not permitted in channel info: " + typeName);
                }
                return type;
            }

            private static bool IsAllowed(Type t)
            {
                if (t.IsArray)
                {
                    // Arrays are judged by their element type, so string[] is accepted and an
                    // array of an unlisted type is not.
                    return IsAllowed(t.GetElementType());
                }
                // PaxChannelData's fields: addresses, properties (HybridDictionary) and the logged-in client's permissions.
                if (t.IsGenericType)
                {
                    // Generic types pass only for List, Dictionary, KeyValuePair, or a type whose
                    // base is a generic EqualityComparer, like the comparers a serialised
                    // Dictionary carries. Every type argument is then checked recursively, so
                    // Dictionary<string, string> passes and List<Process> fails.
                    Type d = t.GetGenericTypeDefinition();
                    return (d == typeof(List<>) || d == typeof(Dictionary<,>) || d == typeof(KeyValuePair<,>)
                        || t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(EqualityComparer<>))
                        && t.GetGenericArguments().All(IsAllowed);
                }
                // Non-generic types pass if they come from the assembly that defines
                // PaxChannelData, are primitives, or are one of the listed framework types. Types
                // nested in ListDictionary, which it uses to store its entries, also pass.
                return t.Assembly == typeof(PaxChannelData).Assembly || t.IsPrimitive || t == typeof(string)
                    || t == typeof(Guid) || t == typeof(DateTime) || t == typeof(Hashtable)
                    || t == typeof(HybridDictionary) || t == typeof(ListDictionary) || t.DeclaringType == typeof(ListDictionary);
            }
        }

        private void AddToConnectionList() 
        {

            lock (connections) 
            {
                string remoteGuid = remoteData.Guid.ToString();
                _logger.InfoFormat(CultureInfo.InvariantCulture, "Adding connection for guid {0}", remoteGuid);

                // Existing keys are never overwritten, so the first connection registered under a
                // Guid or address keeps it.
                if (!connections.ContainsKey(remoteGuid)) 
                {
                    connections.Add(remoteData.Guid.ToString(), this);
                }

                // With no advertised addresses the connection stays reachable only through its
                // Guid key and any key the caller adds.
                if (remoteData.Addresses == null) return;
                {
                    // Each advertised address becomes another key for this connection, letting a
                    // later GetConnection for that address find it without reconnecting.
                    foreach (string s in remoteData.Addresses) 
                    {
                        if (connections.ContainsKey(s))
                        {
                            _logger.InfoFormat(CultureInfo.InvariantCulture, "Connections already contains {0}", s);
                            continue;
                        }

                        _logger.InfoFormat(CultureInfo.InvariantCulture, "Added {0} to _connections list", s);
                        connections.Add(s, this);                     
                    }
                }
            }
        }

        public void Close() 
        {
            lock (connections) 
            {
                // Keys are collected first and removed afterwards, because removing from a
                // Dictionary while enumerating its keys throws InvalidOperationException.
                List<string> removelist = new List<string>();
                foreach (string address in connections.Keys)
                {   
                    if (connections[address] == this)
                    {
                        removelist.Add(address);
                    }
                }
                foreach (string removeAddress in removelist)
                {
                    connections.Remove(removeAddress);
                    Zalleren.Remoting.Channel.Diagnostics.Trace.WriteLine("Removing from connections: " + removeAddress);
                }
            }

            // The map entries are removed even when the socket is already disconnected. Only the
            // socket close depends on Connected.
            if (ConnectionSocket.Connected)
            {
                ConnectionSocket.Close();
            }
        }

        public Socket ConnectionSocket { get; protected set; }
        /// <summary>
        /// Created on first access and then reused, so the handshake, reader and writer all share
        /// one NetworkStream over the socket.
        /// </summary>
        public Stream CommsStream
        {
            get
            {
                if (stream == null)
                {
                    stream = new NetworkStream(ConnectionSocket, FileAccess.ReadWrite);
                }

                return stream;
            }
        }

        public BinaryReader CommsReader
        {
            get
            {
                if (reader == null)
                {
                    // Reads straight from the shared stream with no extra buffering.
                    reader = new BinaryReader(CommsStream);
                }

                return reader;
            }
        }
        
        public BinaryWriter CommsWriter
        {
            get
            {
                if (writer == null)
                {
                    // Writes pass through a BufferedStream of BufferSize bytes, so data reaches
                    // the socket only when the buffer fills or the writer is flushed.
                    writer = new BinaryWriter(new BufferedStream(CommsStream, PaxConnection.BufferSize));
                }

                return writer;
            }
        }

        /// <summary>
        /// True if connection has been made to the loopback of ip address of the local machine
        /// </summary>
        public bool IsLocalHost
        {
            get 
            {
                // Requires a connected socket, since RemoteEndPoint is cast to IPEndPoint
                // directly.
                IPAddress remote = ((IPEndPoint)ConnectionSocket.RemoteEndPoint).Address;

                if (IPAddress.IsLoopback(remote))
                {
                    return true;
                }

                // A non-loopback address still counts as local when it equals one of the addresses
                // resolved for this machine's host name.
                return IsLocalIP(remote);
            }
        }

        private static bool IsLocalIP(IPAddress remoteAddress)
        {
            IPAddress[] localIPAddresses = PaxUtilites.GetAddresses(Dns.GetHostName()).AddressList;

            for (int i = 0; i < localIPAddresses.Length; i++)
            {
                if (localIPAddresses[i].Equals(remoteAddress))
                {
                    return true;
                }
            }

            return false;
        }

        public Guid RemoteGuid
        {
            get
            {
                // Valid only after the handshake has read the peer's data.
                return remoteData.Guid;
            }
        }

        public IList<string> RemoteAddresses
        {
            get
            {
                return remoteData.Addresses;
            }
        }

        public Guid LocalGuid
        {
            get;
            private set;
        }

        private readonly PaxChannelData serialisableData;
        private PaxChannelData remoteData;

        public string LocalAddress
        {
            get
            {
                // Returns an empty string rather than null when the socket has no local endpoint.
                if (ConnectionSocket.LocalEndPoint != null)
                {
                    return ConnectionSocket.LocalEndPoint.ToString();
                }
                else
                {
                    return "";
                }
            }
        }
        public DateTime ConnectTime
        {
            get
            {
                return connectTime;
            }
        }

        /// <summary>
        /// Each LockRead must be paired with a ReleaseRead on the same thread. Exiting a Monitor
        /// the thread does not hold throws SynchronizationLockException.
        /// </summary>
        public void LockRead()
        {
            Monitor.Enter(readLock);
        }
        public void ReleaseRead()
        {
            Monitor.Exit(readLock);
        }
        /// <summary>
        /// Wraps Monitor.Enter, so it blocks until no other thread holds the write lock. The same
        /// thread may enter again, but it must release once for each entry.
        /// </summary>
        public void LockWrite()
        {
            Monitor.Enter(writeLock);
        }
        public void ReleaseWrite()
        {
            Monitor.Exit(writeLock);
        }
    }
}
