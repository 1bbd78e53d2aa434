/*
 * Keeps one TCP connection to a login server that exchanges length-prefixed text frames.
 * SecureConnection runs a multi-step key exchange to switch the connection to AES, and
 * Authenticate, GetServerInitialised and ReadServerConfig send requests on top of it. Connect
 * starts an asynchronous receive loop: ReceiveCallBack reassembles frames, decodes or decrypts the
 * ones it accepts, stores the text in shared fields and raises MessageReceivedEvent. SendSync
 * sends a request and polls those shared fields until a reply arrives or a timeout passes, so only
 * one request should be pending at a time. ClientID and AuthenticationPassword read identifiers
 * kept in the registry.
 */
using Microsoft.Win32;
using log4net;
using Zalleren.Login.Events;
using Zalleren.Net2.Comms.Encryption;
using Zalleren.Net2.Utils;
using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using Aes = Zalleren.Net2.Comms.Encryption.Aes;

namespace Zalleren.Login
{
    public class SocketConnection
    {
        /// <summary>
        /// Taken from the TcpClient in Connect. It is null before that and after Disconnect, which
        /// is why IsConnected and the receive loop check for null.
        /// </summary>
        Socket _socket;
        /// <summary>
        /// Gathers decoded text across several receives until one whole frame is present. It is
        /// cleared when a frame completes, has a bad length prefix or carries extra data.
        /// </summary>
        StringBuilder _sb = new StringBuilder();
        private const string CLIENT_ID_KEY = "ClientID";
        /// <summary>
        /// Static cache shared by all instances and filled lazily by ClientID. String.Empty means
        /// it has not been loaded yet.
        /// </summary>
        private static string _clientID = String.Empty;
        /// <summary>
        /// One 200-byte buffer reused by every BeginReceive. Longer frames arrive over several
        /// callbacks and are joined in _sb.
        /// </summary>
        byte[] _buffer = new byte[200];
        /// <summary>
        /// Handshake with SendSync: the callback stores the decoded reply in _rcvdMessage and then
        /// sets this flag, and SendSync clears both before it sends.
        /// </summary>
        bool _msgReceived = false;
        string _rcvdMessage = null;
        /// <summary>
        /// Session cipher, set up only by SecureConnection. While _isSecure is true it encrypts
        /// outgoing messages and decrypts incoming authenticate replies.
        /// </summary>
        Aes _aes = new Aes();
        bool _isSecure = false;
        bool _isAuthenticated = false;
        /// <summary>
        /// Makes receive callbacks run one at a time. SendSync does not take this lock.
        /// </summary>
        private readonly object _lock = new object();

        private readonly static ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Filled by ReadServerConfig and left unchanged when that request gets no reply.
        /// </summary>
        public ServerConfig ServerConfig;

        /// <summary>
        /// Raised on the receive thread while the lock is held, and only for the two action types
        /// that ReceiveCallBack accepts.
        /// </summary>
        public event MsgReceivedEventHandler MessageReceivedEvent;

        public SocketConnection()
        {
            _logger.Info("Login SDK is being used");
        }

        /// <summary>
        /// Both exception handlers discard the error, so a failed connect returns normally with
        /// _socket unchanged. Callers can check IsConnected afterwards.
        /// </summary>
        public void Connect(string host, int port)
        {
            try
            {
                var client = new TcpClient(host, port);

                _socket = client.Client;

                // Starts the receive loop. Each callback re-arms the next receive itself.
                _socket.BeginReceive(_buffer, 0, 200, SocketFlags.None, new AsyncCallback(ReceiveCallBack), this);
            }
            catch (System.Net.Sockets.SocketException)
            {
            }
            catch (Exception) //All other exceptions
            {
            }
        }

        public bool IsConnected
        {
            get
            {
                if (_socket == null) return false;

                return _socket.Connected;
            }
        }

        /// <summary>
        /// Frame layout: the first 8 characters give the total frame length in decimal, prefix
        /// included, character 9 is the action code and the rest is the payload. For example, an
        /// 8-character prefix "00000015", a 1-character action and a 6-character payload make a
        /// 15-character frame, so it is handled only when exactly 15 characters are buffered.
        /// </summary>
        private void ReceiveCallBack(IAsyncResult ar)
        {
            lock (_lock)
            {
                int bytesRead = 0;
                try
                {
                    bytesRead = _socket.EndReceive(ar);
                    Console.WriteLine($"Bytes read = {bytesRead}");
                    // A read of 0 bytes means the peer closed the connection. bytesRead then stays
                    // 0 and the finally block does not re-arm, which ends the loop.
                    if (bytesRead > 0)
                    {
                        _sb.Append(Encoding.UTF8.GetString(_buffer, 0, bytesRead));

                        var actualMessage = _sb.ToString();

                        int length;
                        // Up to 9 buffered characters are kept as they are and the code waits for
                        // more data before it reads the header.
                        if (_sb.Length > 9)
                        {
                            // A prefix that is not a number throws away everything buffered so
                            // far.
                            if (!int.TryParse(actualMessage.Substring(0, 8), out length))
                            {
                                Console.WriteLine($"Received message is invalid");
                                _sb.Clear();
                                return;
                            }
                            else if (length > actualMessage.Length) // not all message received, continue receiving.
                            {
                                Console.WriteLine("Not all message received");
                                // The partial frame stays in _sb and the finally block re-arms the
                                // receive so the rest can be appended.
                                return;
                            }
                            else if (actualMessage.Length != length)
                            {
                                // More characters than the prefix declares: the whole buffer is
                                // dropped, including the start of any frame that follows.
                                Console.WriteLine("Received extra data");
                                _sb.Clear();
                                return;
                            }
                            else
                            {
                                _sb.Clear();
                            }

                            _rcvdMessage = actualMessage;

                            // Compares the single character at index 8 with the name strings of
                            // the DocumentAction members.
                            var actionString = _rcvdMessage.Substring(8, 1);

                            // Authenticate replies are decrypted only after SecureConnection has
                            // succeeded. The ciphertext starts after the 9-character header.
                            if (_isSecure && actionString == DocumentAction.authenticate.ToString())
                            {
                                Console.WriteLine($"not decrypted Rcv msg: {_rcvdMessage}");

                                _rcvdMessage = _aes.Decrypt(_rcvdMessage.Substring(9, _rcvdMessage.Length - 9));
                                _msgReceived = true;
                            }
                            else if (actionString == DocumentAction.serverInfo.ToString())
                            {
                                // ServerInfo payloads are Base64 of UTF-8 text and are never
                                // decrypted.
                                _rcvdMessage = Encoding.UTF8.GetString(Convert.FromBase64String(_rcvdMessage.Substring(9)));
                                _msgReceived = true;
                            }
                            else
                            {
                                // Any other action is ignored and _msgReceived stays false, so a
                                // SendSync waiting for it times out and returns null. The finally
                                // block still re-arms the receive.
                                return;
                            }

                            // The handler is copied to a local first so that it cannot become null
                            // between the check and the call.
                            MsgReceivedEventHandler mmrecEvt = MessageReceivedEvent;
                            if (mmrecEvt != null)
                            {
                                mmrecEvt(this, new MsgReceivedEventArgs(new Message(_rcvdMessage)));
                            }
                        }

                    }
                }
                catch (Exception ex)
                {
                    // Decrypt, Base64 and parse errors end up here. The finally block still
                    // re-arms the receive when bytes were read.
                    _logger.Error(ex.Message, ex);
                }
                finally
                {
                    // Local copy, because Disconnect can set the field to null on another thread.
                    var socket = _socket;
                    if (bytesRead > 0 && socket != null)
                    {
                        socket.BeginReceive(_buffer, 0, 200, SocketFlags.None, new AsyncCallback(ReceiveCallBack), this);
                    }
                }
            }

        }

        /// <summary>
        /// Blocks the calling thread. It clears the reply state, sends the message (AES-encrypted
        /// once the connection is secure), then polls every 5 ms until the callback sets
        /// _msgReceived or timeoutMS passes. It returns null on timeout and otherwise a new Message
        /// built from the decoded reply text.
        /// </summary>
        public Message SendSync(Message xmlDoc, int timeoutMS = 5000)
        {
            _rcvdMessage = null;
            _msgReceived = false;

            var msFromEpoch = _isSecure ? xmlDoc.GetMessage(_aes) : xmlDoc.GetMessage();
            _socket.Send(msFromEpoch);

            var start = DateTime.Now;
            var timeout = start.AddMilliseconds(timeoutMS);

            while (!_msgReceived && DateTime.Now < timeout)
            {
                Thread.Sleep(5);
            }

            if (!_msgReceived)
            {
                return null;
            }

            return new Message(_rcvdMessage);
        }


        /// <summary>
        /// Returns true only when an AES key was obtained and loaded into _aes. It first unlocks
        /// the secure storage and asks the server for pkHash and a roaming flag. It then looks up a
        /// stored key and proves it, falls back to a fixed hash when roaming or to user credentials
        /// otherwise, and enrols a new key through an RSA exchange after a roaming or credential
        /// success.
        /// </summary>
        public bool SecureConnection()
        {
            // Reset first so every handshake message goes through SendSync unencrypted.
            _isSecure = false;

            string aesKey = null;
            string authKeyHash = null;


            var aes = new Aes();
            var rsa = new Rsa();

            var secureStorage = new SecureStorage();

            var pathUtils = new Utils();

            var cid = secureStorage.GetCID();
            var sha256 = SHA256.Create();
            // Rearranges overlapping slices of the CID into the unlock string, which needs a CID
            // of at least 14 characters. For a 20-character CID the slices are characters 4–8,
            // 8–11, 7–13, 0–4 and 9–19.
            var storageKey = string.Format("{0}{1}{2}{3}{4}", cid.Substring(4, 5), cid.Substring(8, 4), cid.Substring(7, 7), cid.Substring(0, 5), cid.Substring(9));
            secureStorage.Unlock(Convert.ToBase64String(sha256.ComputeHash(Encoding.UTF8.GetBytes($"{storageKey}"))));


            var authDoc = new Message();
            authDoc.SetValue("action", "auth");
            authDoc.SetValue("clientID", $"{ClientID}");

            var response = SendSync(authDoc);


            if (response != null)
            {
                var publicKeyHash = response.GetValue("pkHash");
                var publicKeyHashFileName = pathUtils.GetFileName(publicKeyHash);
                // bool.Parse throws unless the value is the text true or false, ignoring case.
                var roaming = bool.Parse(response.GetValue("roaming"));

                if (roaming)
                {
                    authKeyHash = response.GetValue("authKeyHash");
                }

                aesKey = secureStorage.RetrieveFile($"{publicKeyHashFileName}");

                if (!string.IsNullOrEmpty(aesKey))
                {
                    // After the key is copied to the roaming store, a file of the same name under
                    // CommonApplicationData\Zalleren is deleted.
                    secureStorage.StoreRoamingFile($"{publicKeyHashFileName}", aesKey); // Stores in local directory
                    var keyPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Zalleren", $"{publicKeyHashFileName}");

                    if (File.Exists(keyPath))
                    {
                        File.Delete(keyPath);
                    }
                }
                else
                {
                    
                    aesKey = secureStorage.RetrieveRoamingFile($"{publicKeyHashFileName}");
                }

                // Computed before the empty-key check below, whatever aesKey holds.
                var authPasswordHash = Net2Encryption.SHA256CreatePasswordHash(aesKey, publicKeyHash);

                

                // A found key is proved to the server with this hash. A reply whose status is not
                // success blanks aesKey so the fallback below runs, and a missing reply leaves
                // aesKey as it is.
                if (aesKey != "")
                {
                    authDoc = new Message();
                    authDoc.SetValue("action", "auth");
                    authDoc.SetValue("clientID", $"{ClientID}");
                    authDoc.SetValue("hostname", $"{Environment.MachineName}");
                    authDoc.SetValue("username", $"{Environment.UserName}");
                    
                    authDoc.SetValue("authPasswordHash", $"{authPasswordHash}");


                    response = SendSync(authDoc);

                    if (response != null)
                    {
                        if ("success".Equals(response.GetValue("status")) == false)
                        {
                            aesKey = "";
                        }
                    }
                }

                if (aesKey == "")
                {
                    
                    if (roaming)
                    {
                        // Roaming clients derive the hash from publicKeyHash and a fixed value
                        // instead of asking the user.
                        authPasswordHash = Net2Encryption.SHA256CreatePasswordHash(publicKeyHash, "4373");
                    }
                    else
                    {
                        string userID = null;
                        string password = null;

                        
                        var auth = new AuthenticationForm();

                        // If no credentials are supplied, roaming stays false, nothing is enrolled
                        // and the method returns false.
                        if (auth.GetLoginCredentials(ref userID, ref password))
                        {
                            authDoc = new Message();
                            authDoc.SetValue("action", "auth");
                            authDoc.SetValue("clientID", $"{ClientID}");
                            authDoc.SetValue("userID", $"{userID}");

                            response = SendSync(authDoc);

                            if (response != null)
                            {
                                publicKeyHash = response.GetValue("pkHash");

                                var salt = response.GetValue("salt");
                                // Salt is a colon-separated list that is tried in order. For
                                // "a:b", salt a is tried first and b only if a does not give
                                // success; the first success stops the loop.
                                var saltArray = salt.Split(':');
                                for (int idx = 0; idx < saltArray.Length; idx++)
                                {
                                    var hashOfHash = Net2Encryption.SHA256CreatePasswordHash(saltArray[idx], password);
                                    authPasswordHash = Net2Encryption.SHA256CreatePasswordHash(hashOfHash, publicKeyHash);

                                    authDoc = new Message();
                                    authDoc.SetValue("action", "auth");
                                    authDoc.SetValue("clientID", $"{ClientID}");
                                    authDoc.SetValue("userID", $"{userID}");
                                    authDoc.SetValue("authPasswordHash", $"{authPasswordHash}");


                                    response = SendSync(authDoc);

                                    if (response != null)
                                    {
                                        // From here on, roaming means the credential attempt
                                        // succeeded, and it controls the key enrolment below.
                                        roaming = ("success".Equals(response.GetValue("status"))) ? true : false;
                                        if (roaming)
                                        {
                                            authKeyHash = response.GetValue("authKeyHash");
                                            break;
                                        }

                                    }
                                }
                            }
                        }
                    }

                    if (roaming)
                    {
                        // Fresh RSA key pair. Its serialised form goes out as machineKey, and the
                        // same rsa object decrypts the reply.
                        var keys = rsa.CreateKeys();
                        var guid = pathUtils.GenerateGuid();

                        authDoc = new Message();
                        authDoc.SetValue("action", "auth");
                        authDoc.SetValue("clientID", $"{ClientID}");
                        authDoc.SetValue("hostname", $"{Environment.MachineName}");
                        authDoc.SetValue("username", $"{Environment.UserName}");


                        string dataString = $"<xmlTags><tag name=\"guid\">{guid}</tag><tag name=\"clientID\">{ClientID}</tag><tag name=\"publicKeyHash\">{publicKeyHash}</tag><tag name=\"authKeyHash\">{authKeyHash}</tag><tag name=\"machineKey\">{keys}</tag></xmlTags>";

                        // The transfer key is the SHA-256 of guid + ClientID + publicKeyHash +
                        // guid + authPasswordHash, cut to its first 16 bytes and Base64-encoded,
                        // which gives 24 characters.
                        var keySource = string.Format("{0}{1}{2}{3}", ClientID, publicKeyHash, guid, authPasswordHash);
                        var keyData = string.Concat(guid, keySource);
                        var transferKey = Convert.ToBase64String(sha256.ComputeHash(Encoding.UTF8.GetBytes(keyData)).Take(16).ToArray());
                        aes.InitialiseAes(transferKey);
                        var encData = aes.Encrypt(dataString);

                        // The outer envelope carries guid, clientID and publicKeyHash in clear
                        // next to the encrypted inner copy. These are every input to the transfer
                        // key except authPasswordHash.
                        dataString = $"<xmlTags><tag name=\"guid\">{guid}</tag><tag name=\"clientID\">{ClientID}</tag><tag name=\"publicKeyHash\">{publicKeyHash}</tag><tag name=\"encData\">{encData}</tag></xmlTags>";

                        authDoc.SetValue("encPassword", $"{dataString}");

                        response = SendSync(authDoc);

                        if (response != null)
                        {
                            var aesKeyEnc = response.GetValue("authKeyHash");
                            // The reply's authKeyHash field holds the AES key encrypted with the
                            // RSA key. It is decrypted and stored in the roaming store under the
                            // pkHash-derived name.
                            aesKey = rsa.Decrypt(aesKeyEnc);
                            secureStorage.StoreRoamingFile($"{publicKeyHashFileName}", aesKey);

                        }
                    }

                }

                Console.WriteLine("74:55:20.151 -> AES KEY: ********");
                // A null or empty key leaves _isSecure false.
                if (string.IsNullOrEmpty(aesKey))
                {
                    return _isSecure;
                }
                _aes.InitialiseAes(aesKey);
                _isSecure = true;
            }

            return _isSecure;
        }



        /// <summary>
        /// Sends authDateTime through LegacyEncode together with the current master key, and
        /// records whether the server reported success. A missing reply leaves _isAuthenticated at
        /// its previous value.
        /// </summary>
        internal bool Authenticate(string authDateTime)
        {
            string clientData = LegacyEncode(authDateTime);

            // The ASCII round trip gives back the same text, except that any character above 127
            // becomes '?'.
            var encBytes = Convert.FromBase64String(Convert.ToBase64String(Encoding.ASCII.GetBytes(clientData)));

            var encString = Encoding.ASCII.GetString(encBytes);

            var msg = new Message();
            msg.SetValue("action", "authenticate");
            msg.SetValue("session", "");
            msg.SetValue("client", $"{Environment.MachineName}");
            msg.SetValue("clientData", $"{encString}");

            var authString = $"<clientData>{ServerConnection.MasterKey}</clientData>";

            msg.SetValue("encAuth", $"{authString}");

            // The callback accepts an authenticate reply only when the connection is secure.
            // Without SecureConnection such a reply times out and msg is null.
            msg = SendSync(msg);

            if (msg != null)
            {
                _isAuthenticated = msg.GetValue("status") == "success";

                // The session key is stored only on the first success, while MasterKey is still
                // empty.
                if (ServerConnection.MasterKey == "" && _isAuthenticated)
                {
                    ServerConnection.MasterKey = msg.GetValue("sessionKey");
                }
            }
            return _isAuthenticated;
        }
        /// <summary>
        /// Appends AuthenticationPassword, then runs a forward XOR pass in which each byte is
        /// chained to the previous, already encoded byte, then a backward pass chained to the next
        /// byte.
        /// </summary>
        static string LegacyEncode(string text)
        {

            byte[] ba;
            byte keyLength;
            byte firstByte = 0;

            var sb = new StringBuilder();
            sb.Append(text);
            sb.Append(AuthenticationPassword);

            ba = Encoding.UTF8.GetBytes(sb.ToString());
            keyLength = (byte)sb.Length;
            // The product is computed as an int before the modulo. For a 20-character string,
            // keyLength is 20 and firstByte is 400 % 255 = 145.
            firstByte = (byte)(keyLength * keyLength % 255);
            // encrypt clientData
            for (int i = 0; i < keyLength; i++)
            {
                byte x = (byte)(keyLength ^ ba[i]);
                if (i == 0)
                {
                    x = (byte)(firstByte ^ x);
                }
                else
                {
                    x = (byte)(i ^ x);
                    x = (byte)(ba[i - 1] ^ x);
                }
                ba[i] = x;
            }

            // Backwards encryption:
            if (keyLength > 1)
            {
                for (int i = keyLength - 1; i >= 0; i--)
                {
                    byte y = (byte)(keyLength ^ ba[i]);
                    if (i == (keyLength - 1))
                        y = (byte)(firstByte ^ y);
                    else
                    {
                        y = (byte)(i ^ y);
                        y = (byte)(ba[i + 1] ^ y);
                    }
                    ba[i] = y;
                }
            }

            return Encoding.UTF8.GetString(ba);
        }

        /// <summary>
        /// Calling this a second time throws, because _socket is already null. The pending receive
        /// callback then fails, its error is logged, and it does not re-arm because bytesRead stays
        /// 0.
        /// </summary>
        internal void Disconnect()
        {
            _socket.Close();
            _socket = null;
        }

        /// <summary>
        /// Returns true when any reply that ReceiveCallBack accepts arrives within the timeout. The
        /// reply's content is not checked.
        /// </summary>
        internal Boolean GetServerInitialised()
        {
            Message xmlDoc = new Message();
            xmlDoc.SetValue("action", "serverInit");
            xmlDoc.SetValue("clientID", String.Format("{0}", ClientID));

            xmlDoc = SendSync(xmlDoc);

            if (xmlDoc == null) return false;
            return true;
        }

        /// <summary>
        /// The serverInfo reply reaches here already Base64-decoded by the receive callback.
        /// </summary>
        internal void ReadServerConfig(string applicationName)
        {
            Message xmlDoc = new Message();
            xmlDoc.SetValue("action", "serverInfo");
            xmlDoc.SetValue("appName", applicationName);
            xmlDoc.SetValue("clientID", String.Format("{0}", ClientID));

            xmlDoc = SendSync(xmlDoc);

            if (xmlDoc == null) return;
            ServerConfig = new ServerConfig(xmlDoc);
        }

        /// <summary>
        /// Returns the Machine_GUID_ID registry value only when the calling assembly's full name
        /// ends with one fixed public key token, and otherwise an empty string.
        /// </summary>
        public static string AuthenticationPassword
        {
            get
            {
                var assembly = System.Reflection.Assembly.GetCallingAssembly();
                var assemblyName = assembly.FullName;

                String publicKeyToken = assemblyName.Substring(
                    assemblyName.LastIndexOf("PublicKeyToken=", StringComparison.InvariantCulture));

                if ("PublicKeyToken=026b85d157741232".Equals(publicKeyToken))
                {
                    return RegistryFunctions.ReadStringFromRegistry(Registry.LocalMachine, RegistryFunctions.GetRegistryKey(@"Software\Net2"), @"Machine_GUID_ID");
                }

                return "";
            }

        }

        /// <summary>
        /// Read once from the current user's registry key. If the value is missing, a new GUID is
        /// generated and saved, and the result is cached statically. A stored empty value leaves
        /// the cache empty, so the key is read again on every call.
        /// </summary>
        public static string ClientID
        {
            get
            {
                if (_clientID == String.Empty)
                {
                    // CreateSubKey opens the key, creating it if it does not exist.
                    var key = Registry.CurrentUser.CreateSubKey(
                        RegistryFunctions.GetRegistryKey(@"Software\Zalleren Access"));

                    try
                    {
                        _clientID = key.GetValue(CLIENT_ID_KEY)?.ToString();

                        if (_clientID == null)
                        {
                            // A GUID formatted with "{0}" uses the default 36-character hyphenated
                            // form.
                            _clientID = String.Format("{0}", Guid.NewGuid());
                            key.SetValue(CLIENT_ID_KEY, _clientID, RegistryValueKind.String);
                        }
                    }
                    finally
                    {
                        key?.Dispose();
                    }
                }
                return _clientID;
            }
        }

    }
}
