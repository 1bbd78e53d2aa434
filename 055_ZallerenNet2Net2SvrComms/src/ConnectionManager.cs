using System;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using log4net;
using Zalleren.Net2.Net2SvrComms.EventHandlers;
using Zalleren.Net2.NetSvr;

namespace Zalleren.Net2.Net2SvrComms
{
    /// <summary>
    /// Owns the server side of the client socket protocol: the legacy NetSvr COM server (part 002),
    /// the client sockets (master port 10001, slave port 10002), the UDP announce and the control
    /// status ports. Client requests it does not answer itself go to NetSvr; NetSvr's commands for
    /// the comms server come out as DoCommandEvent, its air notifications as AirNotificationEvent.
    /// </summary>
    public class ConnectionManager
    {
        private const int MasterPort = 10001;
        private const int SlavePort = 10002;

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private CMain _netSvr;
        private ControlStatus _controlStatus;
        private Announce _announce;
        private string _doCommandResponse;

        public event EventHandler<NotificationEventArgs> AirNotificationEvent;
        public event EventHandler<CommandEventArgs> DoCommandEvent;

        public void Initialise()
        {
            _controlStatus = new ControlStatus();
            _controlStatus.CloseConnectionEvent += ControlStatus_CloseConnectionEvent;
            _controlStatus.SendConnectionStatusEvent += ControlStatus_SendConnectionStatusEvent;
            CreateNetSvr();
        }

        private void CreateNetSvr()
        {
            _logger.Info("Creating NetSvr");
            _netSvr = new CMain();
            _netSvr.Net2NotificationEvent += NetSvr_Net2NotificationEvent;
            _netSvr.AirNotificationEvent += NetSvr_AirNotificationEvent;
            _netSvr.SendToAllEvent += NetSvr_SendToAllEvent;
            _netSvr.UpdateStatus += NetSvr_UpdateStatus;
        }

        private void ReleaseNetSvr()
        {
            if (_netSvr == null)
            {
                return;
            }
            _netSvr.Net2NotificationEvent -= NetSvr_Net2NotificationEvent;
            _netSvr.AirNotificationEvent -= NetSvr_AirNotificationEvent;
            _netSvr.SendToAllEvent -= NetSvr_SendToAllEvent;
            _netSvr.UpdateStatus -= NetSvr_UpdateStatus;
            Marshal.ReleaseComObject(_netSvr);
            _netSvr = null;
        }

        public void StartServer()
        {
            _netSvr.StartServer();
            SocketConnection.MessageReceivedEvent += SocketConnection_MessageReceivedEvent;
            SocketConnection.StartListening(IPAddress.Any, MasterPort, SlavePort);
            _announce = new Announce();
        }

        public void StopServer()
        {
            _announce?.Close();
            _announce = null;
            SocketConnection.MessageReceivedEvent -= SocketConnection_MessageReceivedEvent;
            SocketConnection.Dispose();
            _netSvr?.StopServer();
            _controlStatus?.Close();
            _controlStatus = null;
        }

        public string DoCommand(string command)
        {
            return _netSvr.DoCommand(command);
        }

        /// <summary>
        /// The comms server's answer to the command of the DoCommandEvent being handled.
        /// </summary>
        public void SetDoCommandResponse(string response)
        {
            _doCommandResponse = response;
        }

        /// <summary>
        /// Replaces a NetSvr that failed a call with a new, started one.
        /// </summary>
        public void COMErrorRecovery()
        {
            _logger.Warn("Recovering NetSvr after a COM error");
            try
            {
                ReleaseNetSvr();
            }
            catch (Exception e)
            {
                _logger.Error("Releasing NetSvr failed", e);
            }
            CreateNetSvr();
            _netSvr.StartServer();
        }

        #region NetSvr events
        /// <summary>
        /// NetSvr asks for a command to be run on the comms server; the answer goes back through
        /// the same argument.
        /// </summary>
        private void NetSvr_Net2NotificationEvent(ref string command)
        {
            _doCommandResponse = null;
            DoCommandEvent?.Invoke(this, new CommandEventArgs(command));
            command = _doCommandResponse;
        }

        private void NetSvr_AirNotificationEvent(ref string notification)
        {
            AirNotificationEvent?.Invoke(this, new NotificationEventArgs(notification));
        }

        private void NetSvr_SendToAllEvent(ref string xml)
        {
            foreach (var clientConnection in SocketConnection.ClientConnections)
            {
                clientConnection.SendMessage(new XmlMessage(xml));
            }
        }

        private void NetSvr_UpdateStatus(ref string status)
        {
            _controlStatus?.UpdateStatus(status);
        }
        #endregion

        #region Client and control events
        private void SocketConnection_MessageReceivedEvent(object sender, MessageEventArgs e)
        {
            string xml = e.Message.XmlString();
            string reply = _netSvr.MessageReceived(ref xml);
            if (!string.IsNullOrEmpty(reply))
            {
                ((SocketConnection)sender).SendMessage(new XmlMessage(reply));
            }
        }

        private void ControlStatus_CloseConnectionEvent(object sender, CloseConnectionEventArgs e)
        {
            SocketConnection.CloseClientConnection(e.Key);
        }

        /// <summary>
        /// One status line per client connection: key, address, client name and operator, tab separated.
        /// </summary>
        private void ControlStatus_SendConnectionStatusEvent(object sender, EventArgs e)
        {
            foreach (var clientConnection in SocketConnection.ClientConnections)
            {
                _controlStatus.UpdateStatus(string.Join("\t", clientConnection.MasterKey, clientConnection.ClientIP, clientConnection.ClientName, clientConnection.UserName));
            }
        }
        #endregion
    }
}
