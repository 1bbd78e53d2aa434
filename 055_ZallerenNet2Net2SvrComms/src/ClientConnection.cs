/*
 * Pairs two socket connections from one client under a shared master key. The master connection is
 * supplied at construction and the slave connection is added later. Outgoing messages go only
 * through the slave. The client counts as disconnected when either socket reports a disconnect,
 * and Close closes both.
 */
using System;
using System.Reflection;
using log4net;
using Zalleren.Net2.Net2SvrComms.Messages;

namespace Zalleren.Net2.Net2SvrComms
{
    public class ClientConnection
    {
        private readonly SocketConnection _clientMasterConnection;
        /// <summary>
        /// Stays null until AddClientSlaveSocketConnection is called, and SendMessage depends on
        /// it.
        /// </summary>
        private SocketConnection _clientSlaveConnection;

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public string MasterKey { get; private set; }
        public DateTime ConnectionEstablishedAt { get; private set; }
        public DateTime LastCommunication { get; set; }

        /// <summary>
        /// Stamps the key onto the master socket as well, so both sockets carry the same MasterKey.
        /// </summary>
        public ClientConnection(string masterKey, SocketConnection clientMasterSocketConnection)
        {
            MasterKey = masterKey;
            clientMasterSocketConnection.MasterKey = masterKey;
            _clientMasterConnection = clientMasterSocketConnection;
        }

        /// <summary>
        /// Rejects a slave whose key differs from the master's. ConnectionEstablishedAt is set
        /// here, at slave attachment, not at construction.
        /// </summary>
        public void AddClientSlaveSocketConnection(string masterKey, SocketConnection clientSlaveConnection)
        {
            if (masterKey != MasterKey)
            {
                throw new Exception("Attempting to add mismatched client slave connetion.");
            }

            clientSlaveConnection.MasterKey = masterKey;
            ConnectionEstablishedAt = DateTime.Now;
            _clientSlaveConnection = clientSlaveConnection;
        }

        /// <summary>
        /// Before a slave is attached, the message is silently dropped.
        /// </summary>
        public void SendMessage(XmlMessage message)
        {
            if (_clientSlaveConnection == null)
            {
                return;
            }

            _clientSlaveConnection.SendMessage(message);
        }

        /// <summary>
        /// True when either existing socket reports a disconnect. A missing slave alone does not
        /// count.
        /// </summary>
        public bool ClientDisconnected
        {
            get
            {
                if (_clientSlaveConnection != null)
                {
                    if (_clientSlaveConnection.ClientDisconnected)
                    {
                        return true;
                    }
                }

                if (_clientMasterConnection != null)
                {
                    if (_clientMasterConnection.ClientDisconnected)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        internal void Close()
        {
            if (_clientSlaveConnection != null)
            {
                _clientSlaveConnection.Close();
            }

            if (_clientMasterConnection != null)
            {
                _clientMasterConnection.Close();
            }
        }
        
        public string ClientName { get; set; }
        /// <summary>
        /// The address comes from the master socket, which the constructor requires.
        /// </summary>
        public string ClientIP
        {
            get { return _clientMasterConnection.ClientIP.ToString(); }
        }
        public string UserName { get; set; }
        public bool LoggedOn { get; set; }
    }
}
