/*
 * Runs a CommsChannel through a network bridge client at the port's remote address instead of a
 * local device. CreateCommunicationChannel builds the client once, wires its events and opens it.
 * Incoming data is appended to the shared _inBuffer under _inBufferLock, and Read turns the buffer
 * into Net2Messages. The bridge pushes status changes, which are held in _changeData until the
 * next InvokePoll turns them into the poll message list. A connect queues a notification and runs
 * Detect; a disconnect or silence marks every associated ACU offline.
 */
using System;
using System.Linq;
using System.Net.Sockets;

using Zalleren.Net2.Utils;
using Zalleren.Net2.CommsServerUtils;

using log4net;
using System.Reflection;

namespace Zalleren.Net2.CommsServer
{
    #region MERGE 3.0
    public class RemoteComms : CommsChannel, IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Null until CreateCommunicationChannel runs and again after CloseChannel; PortOpen is
        /// based only on this field.
        /// </summary>
        private INetworkBridgeClient _bridgeClient = null;
        /// <summary>
        /// Written from the bridge's status event and used up by InvokePoll; a newer delivery
        /// replaces data that has not been polled yet.
        /// </summary>
        private byte[] _changeData = null;

        /// <summary>
        /// Set by the silence and disconnect handler; cleared when the bridge connects or an ETX
        /// arrives.
        /// </summary>
        private bool _channelGoneSilent = false;

        #endregion

        #region Constructors

        public RemoteComms(uint id)
        {
            Initialise(id);
        }

        #endregion

        #region IDispose

        private bool _disposed = false;


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected override void Dispose(bool disposing)
        {
            // CloseChannel runs only on the first call, but base.Dispose runs on every call.
            if (!_disposed)
            {
                if (disposing)
                {
                    //we are not interested in managed resources
                }

                CloseChannel();
            }
            _disposed = true;

            base.Dispose(disposing);
        }
        #endregion

        #region CommsChannel Implementation overrides

        protected override void CreateCommunicationChannel()
        {
            string remoteAddr = _portSettings.RemoteAddress;
            // Runs only once per client, so calling again while a client exists neither reopens it
            // nor adds handlers twice.
            if (_bridgeClient == null)
            {
                _bridgeClient = new NetworkBridgeClient(remoteAddr);

                // Disconnect and dataline silence share one handler, so a lost bridge is handled
                // the same way as a silent line.
                _bridgeClient.BridgeDisconnectedEvent += new EventHandler(_bridgeClient_DatalineGoneSilentEvent);
                _bridgeClient.HeartbeatEvent += new EventHandler(_bridgeClient_HeartbeatEvent);

                _bridgeClient.OnDataReceived += new NetworkBridgeClient.BridgeDataReceivedHandler(_bridgeClient_OnDataReceived);
                _bridgeClient.BridgeConnectedEvent += new EventHandler(_bridgeClient_BridgeConnectedEvent);
                _bridgeClient.DeviceStatusChanged += new NetworkBridgeClient.BridgeDataReceivedHandler(_bridgeClient_DeviceStatusChanged);
                _bridgeClient.DeviceOnlineStatusChangedEvent += new NetworkBridgeClient.DeviceOnlineStatusChangedHandler(_bridgeClient_DeviceOnlineStatusChangedEvent);
                _bridgeClient.DatalineGoneSilentEvent += new EventHandler(_bridgeClient_DatalineGoneSilentEvent);

                // Open is called after every handler is attached, so events raised as the client
                // opens reach this class.
                _bridgeClient.Open();
            }
        }

        private void _bridgeClient_DatalineGoneSilentEvent(object sender, EventArgs e)
        {
            _logger.InfoFormat("Dataline gone silent");

            // The ACUs stay offline until DeviceOnlineStatusChangedEvent reports each one online
            // again.
            foreach (ACU a in AssociatedACUs.Values)
            {
                a.Online = false;
            }

            _channelGoneSilent = true;
        }

        private void _bridgeClient_DeviceOnlineStatusChangedEvent(UInt32 serialNumber, bool online)
        {
            // Serial numbers that are not in AssociatedACUs are ignored.
            if (AssociatedACUs.ContainsKey(serialNumber))
            {
                AssociatedACUs[serialNumber].Online = online;
            }
        }

        protected override void InvokePoll()
        {
            // The wait is the polling wait plus the network delay; for example, 200 ms and 50 ms
            // give a 250 ms sleep.
            App.SafeSleep(_pollingWaitTime + _networkDelayCoefficientMs);

            if (_changeData != null)
            {
                _logger.InfoFormat("Polling messages are ready: {0}", _changeData.ByteArrayToHexEncStr());

                _pollMessages.CreateList(_changeData, _changeData.Length);
                // Each block of change data is used once, so a poll with no new data clears the
                // message list.
                _changeData = null;
            }
            else
            {
                _pollMessages.Clear();
            }
        }

        protected override void EnablePolling()
        {
            _logger.Info("Sending message Enable Polling.");
            // The command carries an empty payload.
            _bridgeClient.Write(new byte[0], NetworkBridgeSrvCommands.EnablePolling);
        }

        protected override void DisablePolling()
        {
            _logger.Info("Sending message Disable Polling. ");
            _bridgeClient.Write(new byte[0], NetworkBridgeSrvCommands.DisablePolling);
        }

        private void _bridgeClient_DeviceStatusChanged(byte[] data)
        {
            if (data != null)
            {
                _logger.InfoFormat("Event notifications got data from Bridge Client {0}", data.ByteArrayToHexEncStr());
                // The array is copied, so the stored data does not change if the caller reuses its
                // array.
                _changeData = (byte[])data.Clone();
            }
        }

        private void _bridgeClient_HeartbeatEvent(object sender, EventArgs e)
        {
        }

        private void _bridgeClient_BridgeConnectedEvent(object sender, EventArgs e)
        {
            _logger.Info("ACU Server Connected");
            Net2Notification notification = new Net2Notification(NOTIFICATION_TYPE.BRIDGE_CONNECTED);
            _eventNotificationPipe.AddNotification(notification);
            _channelGoneSilent = false;
            // Detect runs after the notification is queued and the silence flag is cleared.
            Detect();
        }

        private void _bridgeClient_OnDataReceived(byte[] data)
        {
            if (data != null)
            {
                // copy packet data to buffer and set received packet size
                lock (_inBufferLock)
                {
                    // Copies only what fits. Example: buffer length 1024, 1000 bytes held and 40
                    // arriving gives 24 copied, and the rest is dropped. Max keeps the count at 0
                    // or more if the total already reaches the limit.
                    int lengthReceived = Math.Max(0, Math.Min(data.Length, _maxBufferLength - _totalBytesRead));
                    Array.Copy(data, 0, _inBuffer, _totalBytesRead, lengthReceived);

                    if (_expectingSingleResponse)
                    {
                        _logger.InfoFormat("Request processed: {0}", _inBuffer.ByteArrayToHexEncStr());
                    }

                    _totalBytesRead += lengthReceived;
                }
            }

            // The stopwatch is stopped on every callback, including one with null data.
            _pollingStopWatch.Stop();
            // Scans backward over the whole buffer, so an ETX from an earlier chunk also sets the
            // flag; the scan stops at the last ETX found.
            for (int offset = _totalBytesRead - 1; offset >= 0; offset--)
            {
                if (_inBuffer[offset].Equals(ETX))
                {
                    _logger.Debug("Found ETX");
                    _receivedETX = true;
                    _channelGoneSilent = false;
                    break;
                }
            }
        }

        #endregion

        #region CommsChannel abstract implementation

        protected override bool OpenChannel()
        {
            _bridgeClient.Open();
            // Reports success whenever Open returns without throwing.
            return true;
        }

        protected override void CloseChannel()
        {
            if (_bridgeClient != null)
            {
                _bridgeClient.Dispose();
                // Nulling the field makes PortOpen false and lets CreateCommunicationChannel build
                // a new client.
                _bridgeClient = null;
            }
        }

        protected override void DisposeCommunicationChannel()
        {
            Dispose(true);
        }

        protected override void Write(byte[] msg)
        {
            // Sends the message with no bridge command, unlike the polling commands.
            _bridgeClient.Write(msg);
        }

        public override Net2Messages Read(FunctionCodes expectedFunctionCode)
        {
            // expectedFunctionCode is not used; the messages are parsed from the first
            // _totalBytesRead bytes of _inBuffer.
            Net2Messages retMessages = new Net2Messages(_inBuffer, _totalBytesRead);

            _logger.DebugFormat("Returning Net2Messages Count {0}", retMessages.Count);
            return retMessages;
        }

        #endregion

        #region CommsChannel Attributes

        public override bool PortOpen
        {
            // True while a client object exists, whether or not the bridge is connected.
            get { return _bridgeClient != null; }
        }

        #endregion

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
    #endregion
}
