/*
 * Runs a UDP discovery responder that listens on port 52000 and answers recognised probe packets.
 * The constructor opens the socket and starts the first asynchronous receive, and each
 * ReceiveCallback run handles one datagram and then starts the next receive, so listening
 * continues until Close. A "PANCMD" probe gets back the local address, machine name, application
 * version and site name. A "PANCMD2" probe gets back a fixed reply. Replies go to the sender's
 * address on port 52001. Version and site name are read once and cached in static fields.
 */
using log4net;
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;

namespace Zalleren.Net2.Net2SvrComms
{
    public class Announce
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static UdpClient _udpClient;
        /// <summary>
        /// An empty string here means the value has not been read yet; AppVersion and SiteName fill
        /// these on first use.
        /// </summary>
        private static string _appVersion = string.Empty;
        private static string _siteName = string.Empty;

        public Announce()
        {
            _logger.Info("Creating Announce Object");
            // Binding to port 52000 makes this socket receive the probes, and the first
            // BeginReceive hands each datagram to ReceiveCallback.
            _udpClient = new UdpClient(52000);//Start listening on port....
            _udpClient.BeginReceive(new AsyncCallback(ReceiveCallback), _udpClient);
        }

        /// <summary>
        /// Handles one datagram: decode it as UTF-8, drop the last character, split the rest and
        /// pick a reply from the first field. The finally block always re-arms the receive so one
        /// bad packet does not end listening.
        /// </summary>
        private static void ReceiveCallback(IAsyncResult ar)
        {
            IPEndPoint RemoteIPEndpoint = default;
            byte[] receivedBytes = default;

            string receivedAdress = default;
            string message = default, receivedString = default;
            byte[] replyBytes = new byte[] { };

            UdpClient client = null;

            try
            {
                _logger.Info("Receive Callback");

                client = (UdpClient)ar.AsyncState;
                _logger.InfoFormat("Callback state client {0}", client);

                RemoteIPEndpoint = new IPEndPoint(IPAddress.Any, 0);
                _logger.Info("Ending receive");
                // EndReceive overwrites RemoteIPEndpoint with the sender's address, which later
                // sets where the reply goes.
                receivedBytes = client.EndReceive(ar, ref RemoteIPEndpoint);
                _logger.InfoFormat("Recived Data from {0}, about to decode {1} bytes", RemoteIPEndpoint, receivedBytes.Length);

                receivedString = Encoding.UTF8.GetString(receivedBytes);
                _logger.Info("Decoded data");
                _logger.DebugFormat("Message received {0}", receivedString);

                // Get rid of the trailing character
                string receivedStringClean = receivedString.Substring(0, (receivedString.Length - 1));
                // Fields are split on control character 3, and only field 0 is used. For example,
                // "PANCMD" followed by that character and one trailing character gives field 0
                // "PANCMD". An empty datagram makes the Substring length -1, which throws and ends
                // in the catch below.
                var messageSplit = receivedStringClean.Split(new char[] { (char)3 });
                _logger.Info("Split data");

                message = string.Empty;
                receivedAdress = messageSplit[0];

                // Any other first field leaves message empty, so no reply is sent.
                if (receivedAdress == "PANCMD")
                {
                    _logger.InfoFormat("{0} is an announce packet checking Callback State", RemoteIPEndpoint);
                    // Pipe-separated reply: local address|machine name|major.minor version|site
                    // name.
                    message = string.Format("{0}|{1}|{2}|{3}", ((IPEndPoint)client.Client.LocalEndPoint).Address, Environment.MachineName, AppVersion(), SiteName());
                }
                else if (receivedAdress == "PANCMD2")
                {
                    _logger.InfoFormat("{0} is an  pan announce packet replying", RemoteIPEndpoint);
                    message = "Pan";
                }
                if (message != string.Empty)
                {
                    // The reply uses the sender's IP with the fixed port 52001, not the sender's
                    // source port.
                    IPEndPoint sendTo = new IPEndPoint(RemoteIPEndpoint.Address, 52001);
                    replyBytes = Encoding.UTF8.GetBytes(message);
                    _logger.InfoFormat("Send {0} to {1}", message, sendTo);
                    UdpClient replyClient = new UdpClient();
                    replyClient.Send(replyBytes, replyBytes.Length, sendTo);

                }
            }
            catch (Exception e)
            {
                _logger.Error("Receive Announce Callback Exception", e);
            }
            finally
            {
                if (client != null)
                {
                    // After Close disposes the socket, BeginReceive throws, so this inner catch
                    // stops that exception from leaving the callback.
                    try
                    {
                        client.BeginReceive(new AsyncCallback(ReceiveCallback), client);
                    }
                    catch (Exception e)
                    {
                        _logger.Info("Client BeginReceive Exception", e);
                    }
                }
            }
        }

        static string AppVersion()
        {
            if (_appVersion == string.Empty)
            {
                var version = Assembly.GetEntryAssembly().GetName().Version;

                _appVersion = $"{version.Major}.{version.Minor}";

                _logger.InfoFormat("Returning version : {0}", _appVersion);
            }
            return _appVersion;
        }

        /// <summary>
        /// When the registry key is missing, it returns empty without caching, so the next call
        /// tries the key again.
        /// </summary>
        static string SiteName()
        {
            if (_siteName == string.Empty)
            {
                var registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Zalleren\\Net2\\Server");

                if (registryKey == null)
                {
                    return string.Empty;
                }

                // Control characters 2 and 7 in the stored name are replaced by character 32
                // before caching.
                _siteName = ((string)registryKey.GetValue("SiteName")).Replace((char)2, (char)32).Replace((char)7, (char)32);

                _logger.InfoFormat("Returning SiteName : {0}", _siteName);

                registryKey.Close();
            }

            return _siteName;
        }

        /// <summary>
        /// Closing the socket ends the pending receive, and the next callback then fails into its
        /// catch blocks.
        /// </summary>
        public void Close()
        {
            _udpClient.Close();
            _udpClient = null;
        }

    }
}
