/*
 * Opens two authenticated socket connections to a server, one on port 10001 and one on 10002, then
 * returns the server configuration read over the first. Connect keeps retrying until every step
 * succeeds. On each failure it asks the user to choose another server or quit. One handler is
 * attached to both sockets, and it stores the AuthDateTime from action "004" messages, which later
 * authentication calls pass on. IsConnected, SQLConnectionString and SendSync all use the sockets,
 * so they need a finished Connect and no Disconnect after it.
 */
using System;
using System.Windows.Forms;
using Zalleren.Net2.Language;
using Zalleren.Net2.Utils;
using log4net;
using System.Reflection;
using Zalleren.Login.Events;
using Zalleren.Login.Exceptions;

namespace Zalleren.Login
{
    public partial class ServerConnection
    {
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        public static string MasterKey = "";

        /// <summary>
        /// Starts as the host given to Connect, is replaced by the server the user picks after a
        /// failure, and is cleared when no server is picked.
        /// </summary>
        internal string _host;
        internal Boolean _isNotLicenced;
        /// <summary>
        /// Written only by the message handler and read at each Authenticate call.
        /// </summary>
        private string _authDateTime;
        private string _applicationName;
        private SocketConnection _masterSocket;
        private SocketConnection _slaveSocket;

        public ServerConnection()
        {
            _host = "";
            _isNotLicenced = false;
            _logger.Info("ServerConnection constructor called");
        }

        public ServerConfig Connect(String host, string applicationName)
        {
            _host = host;
            _applicationName = applicationName;
            var carryOn = false;
            while (!carryOn)
            {

                try
                {
                    _logger.Info("Trying to create master socket");
                    _masterSocket = CreateSecureSocketConnection(_host, 10001);
                    _logger.Info("Created Master socket successfully");
                    _slaveSocket = CreateSecureSocketConnection(_host, 10002);
                    // The ServerConfig read here is the value that Connect returns.
                    _masterSocket.ReadServerConfig(_applicationName);

                    _logger.Info("Sending GetServerInitialised()");
                    _masterSocket.GetServerInitialised();
                    _logger.Info("Finished with GetServerInitialised()");
                    _logger.Info("");
                    // This is set only once every step has succeeded, so any failure retries.
                    carryOn = true;
                }
                catch (Exception)
                {
                    // OK opens the server chooser. Cancel ends the whole process with exit code 0.
                    var msgResult = MessageBox.Show(string.Format(Lang.LoadString(" Unable to connect to the Server : {0}\nSelect the Server to Connect to?"), this._host), Lang.LoadString("Unable to Connect"), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
                    if (msgResult != DialogResult.Cancel)
                    {
                        var answer = new ServerChooser {StartPosition = FormStartPosition.CenterScreen};
                        // Only a non-empty name confirmed with OK replaces the host, and it is
                        // also saved to Net2Settings. Otherwise the loop retries with an empty
                        // host.
                        if (answer.ShowDialog() == DialogResult.OK && answer.ServerName.Length != 0)
                        {
                            _host = answer.ServerName;
                            Net2Settings.HostName = _host;
                        }
                        else
                        {
                            _isNotLicenced = false;
                            _host = "";
                        }
                        // The chooser's own connections are closed and the form is disposed
                        // whichever way it was closed.
                        answer.CloseConnections();
                        answer.Dispose();
                    }
                    else
                    {
                        Environment.Exit(0);
                    }
                }
            }
            Console.WriteLine(string.Format("Returning ServerConfig {0}", _masterSocket.ServerConfig.ConnectionString));
            return _masterSocket.ServerConfig;
        }

        /// <summary>
        /// The loop body runs once, because every path either throws Net2ServerConnectionException,
        /// which Connect's catch turns into a retry prompt, or sets connecting.
        /// </summary>
        private SocketConnection CreateSecureSocketConnection(string host, int port)
        {
            SocketConnection connection = null;
            _logger.Info(string.Format("Starting to connect with Host {0} and Port {1}", host, port));
            var connecting = false;
            while (!connecting)
            {
                connection = new SocketConnection();
                // The handler is subscribed before Connect, so messages that arrive while the
                // socket connects and is secured reach it.
                connection.MessageReceivedEvent += SocketConnection_MessageReceivedEvent;

                connection.Connect(host, port);

                if (!connection.IsConnected)
                {
                    throw new Net2ServerConnectionException(string.Format("Could not connect to {0} on {1}", host, port));
                }
                if (!connection.SecureConnection())
                {
                    throw new Net2ServerConnectionException(string.Format("SecureConnection failed for {0} on {1}", host, port));
                }
                // Passes whatever the shared handler last stored; for the second socket this can
                // be a value received on the first.
                if (!connection.Authenticate(_authDateTime))
                {
                    throw new Net2ServerConnectionException(string.Format("Authentication failed for {0} on {1}", host, port));
                }
                connecting = true;
            }
            return connection;
        }

        public bool IsConnected
        {
            // True when either socket is connected; the slave socket is checked only when the
            // master is down.
            get
            {
                if (!_masterSocket.IsConnected)
                {
                    return _slaveSocket.IsConnected;
                }
                return true;
            }
        }

        public string SQLConnectionString
        {
            // For example, "Data Source=.\SQLEXPRESS;..." with host "srv1" becomes "Data
            // Source=srv1\SQLEXPRESS;...". A string without "Data Source=." is returned unchanged.
            get { return _masterSocket.ServerConfig.ConnectionString.Replace(@"Data Source=.", @"Data Source=" + _host); }
        }

        /// <summary>
        /// Each message is turned into XML and parsed again into a Message. Only action "004"
        /// changes any state.
        /// </summary>
        void SocketConnection_MessageReceivedEvent(object sender, MsgReceivedEventArgs e)
        {
            var msg = e.Message.XmlString();
            Console.WriteLine(@"MSG ARRIVED : " + e.Message.XmlString());
            var msgIn = new Message(msg);

            var action = msgIn.GetValue("Action");
            if (action == "004")
            {
                this._authDateTime = msgIn.GetValue("AuthDateTime");
                Console.WriteLine(@"The received AuthDateTime is : " + this._authDateTime);
            }
        }

        public Message SendSync(Message xmlDoc)
        {
            // Always goes through the master socket, whatever the message is.
            return _masterSocket.SendSync(xmlDoc, 10001);
        }

        public void Disconnect()
        {
            _masterSocket.Disconnect();
            _slaveSocket.Disconnect();
            // Once the references are cleared, Connect has to run again before any member that
            // uses the sockets.
            _masterSocket = null;
            _slaveSocket = null;
        }
    }
}
