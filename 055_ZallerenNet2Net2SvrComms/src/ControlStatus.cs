#region Using

using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using log4net;
using Zalleren.Net2.Net2SvrComms.EventHandlers;

#endregion


namespace Zalleren.Net2.Net2SvrComms
{
    /// <summary>
    /// Class containing methods to communicate to / from the 
    /// Java Client UI application
    /// </summary>
    public class ControlStatus
    {
        /// <summary>
        /// Send Status UDP Client
        /// </summary>
        private UdpClient _udpStatus;

        /// <summary>
        /// Receive control messages
        /// </summary>
        private UdpClient _udpControl;

        /// <summary>
        /// Endpoint for messages from Comms Server
        /// </summary>
        private readonly IPEndPoint _epStatus = new IPEndPoint(IPAddress.Loopback, 12001);

        /// <summary>
        /// Logger
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.
            GetCurrentMethod().DeclaringType);

        #region SendConnectionStatus Event
        /// <summary>
        /// SendConnectionStatus event
        /// </summary>
        public event EventHandler SendConnectionStatusEvent;
        #endregion

        #region CloseConnection Event
        /// <summary>
        /// Send UDP command close
        /// </summary>
        public event CloseConnectionEventHandler CloseConnectionEvent;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public ControlStatus()
        {
            // Udp to send all messages to
            _udpStatus = new UdpClient();

            // Udp to receive commands
            _udpControl = new UdpClient(new IPEndPoint(IPAddress.Loopback, 12002));

            // Start receiving
            _udpControl.BeginReceive(UdpCallback, _udpControl);
        }

        #region UDP Callback
        /// <summary>
        /// Receive control messages
        /// </summary>
        /// <param name="ar">Result state</param>
        private void UdpCallback(IAsyncResult ar)
        {

            // Any exception ends the receive loop, because BeginReceive is only re-armed on the
            // success path; this includes the one thrown after Close disposes the socket.
            try
            {
                // EndReceive overwrites this with the sender's address; it is not used afterwards.
                IPEndPoint ip = new IPEndPoint(IPAddress.Any, 0);
                var udpClient = (UdpClient)ar.AsyncState;
                var buffer = udpClient.EndReceive(ar, ref ip);

                // Process buffer
                if (buffer.Length != 0)
                {
                    ProcessBuffer(buffer);
                }
                // The next receive is armed only after processing, so commands are handled one
                // at a time, in arrival order, on the I/O callback thread.
                udpClient.BeginReceive(UdpCallback, udpClient);
            }
            catch (Exception e)
            {
                _logger.Error("Winsock error", e);
            }
        }

        /// <summary>
        /// Process received buffer
        /// </summary>
        /// <param name="buffer">Received bytes</param>
        private void ProcessBuffer(byte[] buffer)
        {
            // Datagrams are expected as "tag\tmessage"; anything without a tab is ignored.
            if (!System.Text.Encoding.UTF8.GetString(buffer).Contains("\t"))
                return;

            // Text after a second tab is dropped, e.g. "command\tABC\tx" gives tag "command" and
            // message "ABC".
            string sTag = System.Text.Encoding.UTF8.GetString(buffer).Split('\t')[0];
            string sMessage = System.Text.Encoding.UTF8.GetString(buffer).Split('\t')[1];

            switch (sTag)
            {
                // Tags match exactly and case-sensitively; the message part is ignored for this
                // tag.
                case "sendstatus":
                    {
                        RaiseSendConnectionStatusEvent();
                        break;
                    }
                case "command":
                    {
                        // Tell listeners to close connection
                        RaiseCommandEvent(sMessage);
                        break;
                    }
                default:
                    {
                        return;
                    }
            }
        }
        #endregion

        #region Send UDP
        /// <summary>
        /// Send an update client message
        /// </summary>
        /// <param name="status">Message to send</param>
        public void UpdateStatus(string status)
        {
            byte[] message = System.Text.Encoding.UTF8.GetBytes(status);
            // Sent to loopback port 12001 from an ephemeral local port, whether or not anything is
            // listening.
            _udpStatus.Send(message, message.Length, _epStatus);
        }
        #endregion

        #region Event Raising
        /// <summary>
        /// Raise an event to the User's Java UI
        /// </summary>
        /// <param name="key">Command</param>
        private void RaiseCommandEvent(string key)
        {
            // With no subscribers the command is silently dropped.
            if (CloseConnectionEvent != null)
            {
                CloseConnectionEvent(this, new CloseConnectionEventArgs(key));
            }
        }

        /// <summary>
        /// Raise a connection status event to the User's Java UI
        /// </summary>
        private void RaiseSendConnectionStatusEvent()
        {
            if (SendConnectionStatusEvent != null)
            {
                SendConnectionStatusEvent(this, new EventArgs());
            }
        }
        #endregion

        #region Close
        /// <summary>
        /// Close Sockets
        /// </summary>
        internal void Close()
        {
            // Closing this completes the pending receive, so the callback logs an error once
            // during shutdown.
            _udpControl.Close();
            _udpStatus.Close();
            // After Close, UpdateStatus throws, since the client is null.
            _udpStatus = null;
            _udpControl = null;
        }
        #endregion
    }
}
