using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using log4net;
using Zalleren.Net2.Net2SvrComms.Messages;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.Net2SvrComms
{
    /// <summary>
    /// One client socket of the client socket protocol, and (statically) the two listeners that
    /// accept them: a client's master connection (requests and their replies) and its slave
    /// connection (messages the server sends on its own). Requests come framed as the client's
    /// Message.GetMessage writes them; replies go out as its reader expects: an 8-digit total
    /// length, an action character and the payload. The client first agrees an AES key with the
    /// server (KeyExchange), after which requests and replies are encrypted; each reply of that
    /// exchange carries this connection's "004" challenge, which the client answers when it
    /// authenticates.
    /// </summary>
    public class SocketConnection
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly Regex _frame = new Regex("<Net2[^>]*length=\"(\\d+)\"(\\d?)[^>]*>(.*?)</Net2>", RegexOptions.Singleline);
        private static readonly object _lock = new object();
        private static readonly List<SocketConnection> _connections = new List<SocketConnection>();
        private static readonly Dictionary<string, ClientConnection> _clientConnections = new Dictionary<string, ClientConnection>();
        private static TcpListener _masterListener;
        private static TcpListener _slaveListener;

        private readonly Socket _socket;
        private readonly bool _isSlave;
        private readonly byte[] _buffer = new byte[4096];
        private readonly StringBuilder _received = new StringBuilder();
        private readonly KeyExchange _keyExchange = new KeyExchange();
        private readonly string _authDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
        private bool _isSecure;

        /// <summary>
        /// A request that is neither an authentication nor a login, for the owner (the
        /// ConnectionManager) to answer through SendMessage; the sender is the SocketConnection.
        /// </summary>
        public static event EventHandler<MessageEventArgs> MessageReceivedEvent;

        public string MasterKey { get; set; }
        public IPAddress ClientIP { get; }
        public bool ClientDisconnected { get; private set; }

        private SocketConnection(Socket socket, bool isSlave)
        {
            _socket = socket;
            _isSlave = isSlave;
            ClientIP = ((IPEndPoint)socket.RemoteEndPoint).Address;
        }

        #region Listening
        public static int MasterPort => ((IPEndPoint)_masterListener.LocalEndpoint).Port;
        public static int SlavePort => ((IPEndPoint)_slaveListener.LocalEndpoint).Port;

        /// <summary>
        /// Starts accepting master and slave connections on the given address and ports.
        /// </summary>
        public static void StartListening(IPAddress address, int masterPort, int slavePort)
        {
            _masterListener = new TcpListener(address, masterPort);
            _slaveListener = new TcpListener(address, slavePort);
            _masterListener.Start();
            _slaveListener.Start();
            _masterListener.BeginAcceptSocket(AcceptCallback, _masterListener);
            _slaveListener.BeginAcceptSocket(AcceptCallback, _slaveListener);
            _logger.InfoFormat("Listening for clients on {0} ports {1} and {2}", address, MasterPort, SlavePort);
        }

        private static void AcceptCallback(IAsyncResult ar)
        {
            var listener = (TcpListener)ar.AsyncState;
            try
            {
                var connection = new SocketConnection(listener.EndAcceptSocket(ar), listener == _slaveListener);
                lock (_lock)
                {
                    _connections.Add(connection);
                }
                connection.BeginReceive();
                listener.BeginAcceptSocket(AcceptCallback, listener);
            }
            catch (Exception e)
            {
                // The listener was stopped.
                _logger.Info("Accept ended", e);
            }
        }

        /// <summary>
        /// The client connections (master and slave pairs) by their master key.
        /// </summary>
        public static ClientConnection[] ClientConnections
        {
            get { lock (_lock) { return _clientConnections.Values.ToArray(); } }
        }

        /// <summary>
        /// Closes the client connection with this master key, if there is one.
        /// </summary>
        public static void CloseClientConnection(string masterKey)
        {
            ClientConnection clientConnection;
            lock (_lock)
            {
                if (!_clientConnections.TryGetValue(masterKey, out clientConnection))
                {
                    return;
                }
                _clientConnections.Remove(masterKey);
            }
            clientConnection.Close();
        }

        /// <summary>
        /// Stops listening and closes every connection.
        /// </summary>
        public static void Dispose()
        {
            _masterListener?.Stop();
            _slaveListener?.Stop();
            _masterListener = null;
            _slaveListener = null;
            SocketConnection[] connections;
            lock (_lock)
            {
                connections = _connections.ToArray();
                _connections.Clear();
                _clientConnections.Clear();
            }
            foreach (var connection in connections)
            {
                connection.Close();
            }
        }
        #endregion

        #region Receiving
        private void BeginReceive()
        {
            _socket.BeginReceive(_buffer, 0, _buffer.Length, SocketFlags.None, ReceiveCallback, null);
        }

        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                int bytesRead = _socket.EndReceive(ar);
                if (bytesRead == 0)
                {
                    Close();
                    return;
                }
                _received.Append(Encoding.UTF8.GetString(_buffer, 0, bytesRead));

                Match match;
                while ((match = _frame.Match(_received.ToString())).Success)
                {
                    _received.Remove(0, match.Index + match.Length);
                    // Flag 1 is a payload encrypted with the key this connection's exchange agreed.
                    if (match.Groups[2].Value == "1")
                    {
                        if (_keyExchange.Aes == null)
                        {
                            _logger.Warn("Encrypted message received; no key exchanged with this client");
                            continue;
                        }
                        string xml;
                        lock (_keyExchange)
                        {
                            xml = _keyExchange.Aes.Decrypt(match.Groups[3].Value);
                            _isSecure = true;
                        }
                        ProcessMessage(new XmlMessage(xml));
                        continue;
                    }
                    ProcessMessage(new XmlMessage(Convert.FromBase64String(match.Groups[3].Value)));
                }
                BeginReceive();
            }
            catch (Exception e)
            {
                _logger.Error("Client connection receive failed", e);
                Close();
            }
        }

        private void ProcessMessage(XmlMessage message)
        {
            string messageType = message.GetValue(MessageTags.MessageType);
            if (message.GetValue(MessageTags.Action) == MessageTags.ActionAuth)
            {
                // The client takes the challenge from any message whose Action is "004". Sent on
                // its own it could arrive while a request waits and be taken for the reply.
                var reply = _keyExchange.Answer(message);
                reply.SetValue(MessageTags.ChallengeAction, MessageTags.ActionChallenge);
                reply.SetValue(MessageTags.AuthDateTime, _authDateTime);
                SendMessage(reply);
            }
            else if (message.GetValue(MessageTags.Action) == MessageTags.ActionAuthenticate)
            {
                SendMessage(Authenticate(message));
            }
            else if (messageType == MessageTags.LoginRequest)
            {
                var loginResult = ClientLogin.AttemptOperatorLogin(message.GetValue(MessageTags.Username), message.GetValue(MessageTags.Password),
                    null, null, null, message.GetValue(MessageTags.EmailAddress, ""), false);
                loginResult.XmlMessage.SetValue(MessageTags.Result, ((int)loginResult.LoginResult).ToString());
                SendMessage(loginResult.XmlMessage);
            }
            else if (messageType == MessageTags.LoginWithAdditionalSecurity)
            {
                var loginResult = ClientLogin.AttemptOperatorLogin(message.GetValue(MessageTags.Username), message.GetValue(MessageTags.Password),
                    message.GetValue(MessageTags.ChallengeToken), message.GetValue(MessageTags.MfaCode), message.GetValue(MessageTags.MfaType), message.GetValue(MessageTags.EmailAddress, ""), false);
                loginResult.XmlMessage.SetValue(MessageTags.MfaResult, ((int)loginResult.LoginResult).ToString());
                SendMessage(loginResult.XmlMessage);
            }
            else
            {
                MessageReceivedEvent?.Invoke(this, new MessageEventArgs(message));
            }
        }

        /// <summary>
        /// The client's clientData must be its encoding of this connection's challenge followed by
        /// this machine's authentication password. Then a master connection gets a new master key;
        /// a slave connection names its master's key and joins that client connection.
        /// </summary>
        private XmlMessage Authenticate(XmlMessage message)
        {
            var reply = new XmlMessage();
            string masterKey = message.GetValue(MessageTags.EncAuth, "");
            if (message.GetValue(MessageTags.ClientData) != Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(LegacyEncode(_authDateTime + Net2Settings.AuthenticationPassword))))
            {
                _logger.WarnFormat("Client {0} did not answer the challenge", ClientIP);
                reply.SetValue(MessageTags.Status, MessageTags.StatusFailed);
                return reply;
            }
            lock (_lock)
            {
                if (!_isSlave)
                {
                    masterKey = Guid.NewGuid().ToString();
                    _clientConnections.Add(masterKey, new ClientConnection(masterKey, this) { LastCommunication = DateTime.Now, ClientName = message.GetValue(MessageTags.Client) });
                }
                else if (_clientConnections.TryGetValue(masterKey, out var clientConnection))
                {
                    clientConnection.AddClientSlaveSocketConnection(masterKey, this);
                }
                else
                {
                    reply.SetValue(MessageTags.Status, MessageTags.StatusFailed);
                    return reply;
                }
            }
            reply.SetValue(MessageTags.Status, MessageTags.StatusSuccess);
            reply.SetValue(MessageTags.SessionKey, masterKey);
            return reply;
        }

        /// <summary>
        /// The two-pass XOR encoding the client (part 025's SocketConnection) applies to its answer.
        /// </summary>
        private static string LegacyEncode(string text)
        {
            byte[] ba = Encoding.UTF8.GetBytes(text);
            byte keyLength = (byte)text.Length;
            byte firstByte = (byte)(keyLength * keyLength % 255);
            for (int i = 0; i < keyLength; i++)
            {
                byte x = (byte)(keyLength ^ ba[i]);
                x = i == 0 ? (byte)(firstByte ^ x) : (byte)(ba[i - 1] ^ (byte)(i ^ x));
                ba[i] = x;
            }
            if (keyLength > 1)
            {
                for (int i = keyLength - 1; i >= 0; i--)
                {
                    byte y = (byte)(keyLength ^ ba[i]);
                    y = i == keyLength - 1 ? (byte)(firstByte ^ y) : (byte)(ba[i + 1] ^ (byte)(i ^ y));
                    ba[i] = y;
                }
            }
            return Encoding.UTF8.GetString(ba);
        }
        #endregion

        #region Sending
        /// <summary>
        /// Sends the message framed as the client reads it: "{total length:D8}2{base64 XML}", or,
        /// once the client sends encrypted requests, "{total length:D8}1{AES text}".
        /// </summary>
        public void SendMessage(XmlMessage message)
        {
            string payload;
            lock (_keyExchange)
            {
                payload = _isSecure
                    ? MessageTags.FrameEncrypted + _keyExchange.Aes.Encrypt(message.XmlString())
                    : MessageTags.FramePlain + Convert.ToBase64String(Encoding.UTF8.GetBytes(message.XmlString()));
            }
            byte[] bytes = Encoding.UTF8.GetBytes($"{payload.Length + 8:D8}{payload}");
            try
            {
                _socket.Send(bytes);
            }
            catch (Exception e)
            {
                _logger.Error("Client connection send failed", e);
                Close();
            }
        }
        #endregion

        public void Close()
        {
            ClientDisconnected = true;
            ClientConnection clientConnection = null;
            lock (_lock)
            {
                _connections.Remove(this);
                // A client whose master or slave connection has dropped is gone: its pair leaves the list.
                if (MasterKey != null && _clientConnections.TryGetValue(MasterKey, out clientConnection) && clientConnection.ClientDisconnected)
                {
                    _clientConnections.Remove(MasterKey);
                }
                else
                {
                    clientConnection = null;
                }
            }
            try
            {
                _socket.Close();
            }
            catch (Exception e)
            {
                _logger.Debug("Close", e);
            }
            clientConnection?.Close();
        }
    }
}
