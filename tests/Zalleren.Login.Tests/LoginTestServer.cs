/*
 * Runs a loopback server that answers the login client's protocol on two ports sharing one set of
 * state. Each accepted connection gets its own thread. That thread cuts the incoming UTF-8 text
 * into frames at "</Net2>", decodes each frame, builds an XML reply in Answer and writes it back
 * in the same mode the request used. A connection's AES key starts null and is set by Answer
 * during the auth exchange, so secure frames work only after that exchange. Keys are remembered
 * per clientID, which lets a later connection prove it holds one by sending a hash.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Zalleren.Net2.Comms.Encryption;
using Zalleren.Net2.Utils;
using Aes = Zalleren.Net2.Comms.Encryption.Aes;

namespace Zalleren.Login.Tests
{
    /// <summary>
    /// A small server on 127.0.0.1:10001 and :10002 speaking what the login client expects:
    /// requests framed as &lt;Net2 ... length="n"F type="array"&gt;payload&lt;/Net2&gt; (F 0: base64,
    /// 1: AES), replies as an 8-digit total length, an action digit (1: AES, 2: base64) and the
    /// payload. It hands a roaming client its AES key under the client's RSA key, accepts any
    /// session, and logs in user "admin" with password "right"; other passwords fail.
    /// </summary>
    public sealed class LoginTestServer : IDisposable
    {
        public const string Password = "right";
        private readonly List<TcpListener> _listeners = new List<TcpListener>();
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        /// <summary>
        /// Session keys by clientID, shared by every connection thread on both ports, hence a
        /// concurrent dictionary.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _keys = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// Counts loginRequest_V2 messages. It is increased with Interlocked because connection
        /// threads run at the same time.
        /// </summary>
        public int LoginRequests;

        public LoginTestServer()
        {
            foreach (var port in new[] { 10001, 10002 })
            {
                var listener = new TcpListener(IPAddress.Loopback, port);
                // ReuseAddress lets the port be bound again while sockets from an earlier server
                // on it are still closing.
                listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                listener.Start();
                _listeners.Add(listener);
                // Background threads, so a blocked Accept or Read does not keep the test process
                // alive.
                new Thread(() => Accept(listener)) { IsBackground = true }.Start();
            }
        }

        private void Accept(TcpListener listener)
        {
            // Stopping the listener in Dispose makes AcceptTcpClient throw a SocketException or
            // ObjectDisposedException, which ends this loop quietly.
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    lock (_clients) _clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private static string Value(string xml, string name)
        {
            // Matches the first element with that name, with or without attributes, taking the
            // shortest content. Singleline lets the content span lines. Value("<a x=\"1\">b</a>",
            // "a") gives "b"; "<actionX>" does not match "action"; an absent element gives null.
            var m = Regex.Match(xml, "<" + name + "(?: [^>]*)?>(.*?)</" + name + ">", RegexOptions.Singleline);
            return m.Success ? m.Groups[1].Value : null;
        }

        private static string Tag(string xml, string name)
        {
            // Matches only the exact form <tag name="..."> and returns its content, or null.
            var m = Regex.Match(xml, "<tag name=\"" + name + "\">(.*?)</tag>", RegexOptions.Singleline);
            return m.Success ? m.Groups[1].Value : null;
        }

        private void Serve(TcpClient client)
        {
            var stream = client.GetStream();
            var buffer = new byte[4096];
            var text = new StringBuilder();
            Aes aes = null;
            // Any exception, including a closed or reset connection, ends this connection's thread
            // quietly.
            try
            {
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    text.Append(Encoding.UTF8.GetString(buffer, 0, read));
                    int end;
                    // A read may hold several frames or only part of one. This loop answers each
                    // complete frame and leaves the rest in text for the next read.
                    while ((end = text.ToString().IndexOf("</Net2>", StringComparison.Ordinal)) >= 0)
                    {
                        var frame = text.ToString(0, end);
                        // 7 is the length of "</Net2>", so the terminator is removed together with
                        // the frame.
                        text.Remove(0, end + 7);
                        // Group 1 is the flag digit written right after the quoted length. Group 2
                        // is everything after the opening tag up to the terminator. In
                        // length="120"1 type="array" the flag is 1, so the payload is decrypted
                        // with AES.
                        var m = Regex.Match(frame, "length=\"\\d+\"(\\d) type=\"array\">(.*)$", RegexOptions.Singleline);
                        var xml = m.Groups[1].Value == "1" ? aes.Decrypt(m.Groups[2].Value) : Encoding.UTF8.GetString(Convert.FromBase64String(m.Groups[2].Value));
                        // Answer may replace aes through ref. When the request was secure, the
                        // reply is then encrypted with the new key.
                        string reply = Answer(xml, ref aes);
                        bool secure = m.Groups[1].Value == "1";
                        var payload = secure ? aes.Encrypt(reply) : Convert.ToBase64String(Encoding.UTF8.GetBytes(reply));
                        // The length also counts the 8 length digits and the action digit. A
                        // base64 payload of 100 characters, for example, is sent as "00000109",
                        // then "2", then the payload.
                        var bytes = Encoding.UTF8.GetBytes((payload.Length + 9).ToString("D8") + (secure ? "1" : "2") + payload);
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
            }
            catch (Exception) { }
        }

        private string Answer(string xml, ref Aes aes)
        {
            // A fixed value sent to the client as pkHash, which also enters both key derivations
            // below.
            const string pkHash = "server-public-key-hash";
            string action = Value(xml, "action"), clientID = Value(xml, "clientID");
            // The auth stage is chosen by which element is present: encPassword delivers a new
            // key, authPasswordHash proves a stored key, and neither asks for the server's
            // details.
            if (action == "auth")
            {
                var encPassword = Value(xml, "encPassword");
                var hash = Value(xml, "authPasswordHash");
                if (encPassword != null)
                {
                    string guid = Tag(encPassword, "guid");
                    var authPasswordHash = Net2Encryption.SHA256CreatePasswordHash(pkHash, "4373");
                    var keyData = guid + string.Format("{0}{1}{2}{3}", clientID, pkHash, guid, authPasswordHash);
                    var transfer = new Aes();
                    // The transfer key is the first 16 bytes of SHA-256 over guid + clientID +
                    // pkHash + guid + authPasswordHash, base64 encoded. encData only decrypts if
                    // the client built the same string.
                    transfer.InitialiseAes(Convert.ToBase64String(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(keyData)).Take(16).ToArray()));
                    var data = transfer.Decrypt(Tag(encPassword, "encData"));
                    // 16 random bytes from a new Guid, base64 encoded, become this client's
                    // session key and this connection's AES key.
                    var key = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
                    _keys[clientID] = key;
                    aes = new Aes();
                    aes.InitialiseAes(key);
                    // The session key goes back encrypted with the RSA key taken from machineKey
                    // in the decrypted data.
                    return "<Net2><authKeyHash>" + new Rsa().Encrypt(key, Tag(data, "machineKey")) + "</authKeyHash></Net2>";
                }
                if (hash != null)
                {
                    string key;
                    // The client proves it holds the stored key by sending
                    // SHA256CreatePasswordHash(key, pkHash). An unknown clientID or a mismatched
                    // hash gives "failed" and leaves aes unchanged.
                    bool known = _keys.TryGetValue(clientID, out key) && Net2Encryption.SHA256CreatePasswordHash(key, pkHash) == hash;
                    if (known)
                    {
                        aes = new Aes();
                        aes.InitialiseAes(key);
                    }
                    return "<Net2><status>" + (known ? "success" : "failed") + "</status></Net2>";
                }
                // The first auth request gets pkHash and roaming true; authKeyHash carries only
                // "x" here.
                return "<Net2><pkHash>" + pkHash + "</pkHash><roaming>true</roaming><authKeyHash>x</authKeyHash></Net2>";
            }
            // Any session is accepted, and the session key is always "session-1".
            if (action == "authenticate")
                return "<Net2><status>success</status><sessionKey>session-1</sessionKey></Net2>";
            if (action == "serverInfo")
                return "<Net2><connectionString>Data Source=.;Initial Catalog=Net2</connectionString><licenced>true</licenced></Net2>";
            if (action == "serverInit")
                return "<Net2><status>ok</status></Net2>";
            if (Value(xml, "messageType") == "loginRequest_V2")
            {
                Interlocked.Increment(ref LoginRequests);
                // Only user "admin" with Password succeeds. The reply carries the numeric
                // LoginResult plus the user's id, name and operator level.
                if (Value(xml, "username") == "admin" && Value(xml, "password") == Password)
                    return "<Net2><result>" + (int)LoginResult.Success + "</result><UserId>7</UserId><USERNAME>admin</USERNAME><OperatorLevel>2</OperatorLevel></Net2>";
                return "<Net2><result>" + (int)LoginResult.Failed + "</result></Net2>";
            }
            return "<Net2><status>unknown</status></Net2>";
        }

        public void Dispose()
        {
            // Stopping the listeners ends the accept threads. Connection threads end when their
            // client disconnects.
            foreach (var listener in _listeners) listener.Stop();
        }
    }
}
