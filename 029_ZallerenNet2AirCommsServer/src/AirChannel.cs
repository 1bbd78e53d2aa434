/*
 * Runs one network-attached radio bridge and carries request and reply traffic between this server
 * and the nanos behind it. OpenChannel connects a TcpBridge, programs the radio settings, checks
 * the firmware version and records the bridge in the database. SendMessageCrc32 and SendMessage
 * send a request and wait for its reply. Bytes arriving from the bridge go through
 * ProcessReceivedData, which cuts them into frames, and then to DecodeMessage, which hands a
 * matching reply back to the waiting sender through shared fields and _readEvent, or turns
 * broadcast frames into NanoEvents for a background thread that raises OnRxMessage. IP settings go
 * out as SHA-1 signed UDP datagrams, and the channel must be opened before any message is sent.
 */
using log4net;
using Microsoft.Win32;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// Each instance serves one bridge address, but _bridgeChannelIndex and
    /// _bridgeChannelIndexOverride are static and so are shared by every instance.
    /// </summary>
    public class AirChannel : IAirChannel
    {
        /// <summary>
        /// Created anew on each OpenChannel, set to null by CloseChannel and by nothing else, and
        /// used without a null check by SendMessage and UpdateSharedKey.
        /// </summary>
        public IBridge NetBridge { get; private set; }

        /// <summary>
        /// Filled by ConfigureIpBridgeSettings with the serial number, the DHCP flag and the static
        /// address, subnet and gateway; when DHCP is on, the last three are empty strings.
        /// </summary>
        private const string OptionalParamTemplate =
            @"<SerialNumber>{0}</SerialNumber><UseDHCP>{1}</UseDHCP><IpAddress>{2}</IpAddress><SubNet>{3}</SubNet><Gateway>{4}</Gateway>";

        public const int ReadAddressHeaderSize = 13;

        /// <summary>
        /// CreateUpdOutboundMessage passes its arguments in the order command, hash, timestamp,
        /// parameters, so {1} is the hash placed after the parameters and {2} is the timestamp
        /// inside them.
        /// </summary>
        private const string UdpMessageCommandTemplate =
            @"<EAB><Command>{0}</Command><Parameters><TimeStamp>{2}</TimeStamp>{3}</Parameters><Hash>{1}</Hash></EAB>";

        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// One static instance shared by every channel; only CreateUpdOutboundMessage uses it, to
        /// sign UDP commands.
        /// </summary>
        private static readonly SHA1 _sha1Provider = new SHA1CryptoServiceProvider();

        /// <summary>
        /// DecodeMessage fills this queue on the thread that receives bridge data, and
        /// ConsumeNanoEventsQueueWorker empties it on its own thread.
        /// </summary>
        private readonly Queue<NanoEvent> _nanoEvents;

        /// <summary>
        /// Static, so it holds the channel index passed to the AirChannel constructed most
        /// recently; OpenChannel sends it to the bridge as the frequency and TcpBridgeMacChanged
        /// stores it as the service channel.
        /// </summary>
        private static byte _bridgeChannelIndex;

        private readonly Thread _consumeNanoEventsQueueWorkerThread;

        /// <summary>
        /// QueueEvent sets NewItemEvent, and the worker waits on EventArray; when WaitAny returns
        /// index 1 the worker loop ends.
        /// </summary>
        private readonly SyncThreadEvents _syncThreadEvents;

        /// <summary>
        /// Only the finalizer clears this flag; the worker checks it on each pass of both of its
        /// loops.
        /// </summary>
        private bool _runConsumeThread;

        /// <summary>
        /// Filled by SetFirmwareInfo from whichever version source InitiateFirmwareUpdateIfRequired
        /// chose; Revision is always set to 0.
        /// </summary>
        private readonly VersionInfo _publicVersionInfo;

        /// <summary>
        /// Raised on the worker thread, once for each dequeued NanoEvent, and never on the thread
        /// that received the data.
        /// </summary>
        public event Net2NanoMessageEventHandler OnRxMessage;

        /// <summary>
        /// UDP port on which bridges take Discover and Admin broadcasts (the port is not in the
        /// source; the replies come to 7070).
        /// </summary>
        public static int AirbridgeMultipurposePort { get; set; } = 7071;

        /// <summary>
        /// Held by SendMessageCrc32 for the whole exchange, because the reply fields below can hold
        /// the state of only one pending request.
        /// </summary>
        private readonly object _sendMessageLock;

        /// <summary>
        /// Command byte of the last reply accepted by DecodeMessage; SendMessage reads it to decide
        /// between success, retry and failure.
        /// </summary>
        private byte _command;

        /// <summary>
        /// Payload of the last accepted reply, cloned from the frame; SendMessage sets it to null
        /// before each send attempt, so null means no reply yet.
        /// </summary>
        private byte[] _data;

        /// <summary>
        /// All bits set means no request is waiting; SendMessage stores the outbound timestamp of
        /// its message here, and DecodeMessage resets it once a reply with that timestamp arrives.
        /// </summary>
        private ulong _expectedResponseTimestamp;

        private LAST_COMMS_ERROR_TYPE _lastError;

        /// <summary>
        /// Timestamp of the last request that was answered; DecodeMessage uses it only to decide
        /// whether an unmatched reply gets an extra error log line.
        /// </summary>
        private ulong _lastValidResponseTimestamp;

        private byte _len;

        /// <summary>
        /// EUI-64 address of this bridge; TcpBridgeMacChanged replaces it, and the value is written
        /// to the database as the bridge identity.
        /// </summary>
        private EUI64MAC _macAddress;

        /// <summary>
        /// Only frames whose source address equals this value can be taken as the reply to the
        /// pending request.
        /// </summary>
        private ulong _messageDestinationMacAddress;

        /// <summary>
        /// Counts every SendMessage call that ended without a reply; nothing in this class resets
        /// it, and it is only logged.
        /// </summary>
        private long _noNoReplies;

        /// <summary>
        /// Auto-reset, so each Set releases a single WaitOne in SendMessage; DecodeMessage sets it
        /// after it has stored a matching reply.
        /// </summary>
        private readonly AutoResetEvent _readEvent;

        /// <summary>
        /// Volatile because DecodeMessage writes it on the receive thread while SendMessage polls
        /// it on the sending thread.
        /// </summary>
        private volatile bool _replyReceived;

        /// <summary>
        /// Carries bytes across calls to ProcessReceivedData until a whole frame is present;
        /// DecodeMessage also removes the frames it accepts as replies.
        /// </summary>
        private byte[] _unprocessedReceivedData;

        /// <summary>
        /// Prevents InitiateFirmwareUpdateIfRequired from inserting another update occurrence on
        /// every open; UpdateBridgeFirmare clears it after a flash attempt.
        /// </summary>
        private bool _usbBridgeFirmwireUpdateRequested;

        /// <summary>
        /// Reads Bridge_RF_Channel and keeps only the low byte. A value below 11 resets the
        /// override to 0, a value from 11 to 26 becomes the override, and anything above 26 leaves
        /// the value from an earlier call, which starts at 0. Example: 15 returns 15; 30 returns
        /// whatever the last accepted reading was; 267 truncates to 11 and returns 11.
        /// </summary>
        public static byte GetRegistryBridgeChannelDefault()
        {
            var value = (byte)RegistryFunctions.ReadIntFromRegistry(RegistryFunctions.GetRegistryKey("Air"), "Bridge_RF_Channel");
            if (value < 11)
            {
                _bridgeChannelIndexOverride = 0;
            }
            else if (value <= 26)
            {
                _bridgeChannelIndexOverride = value;
            }

            return _bridgeChannelIndexOverride;
        }

        private static byte _bridgeChannelIndexOverride;

        /// <summary>
        /// Sets the empty and sentinel state that SendMessage and ProcessReceivedData rely on, then
        /// starts the event worker at once, so events can be queued even before OpenChannel is
        /// called.
        /// </summary>
        public AirChannel(IPAddress bridgeIpAddress, EUI64MAC macAddr, byte channelIdx)
        {

            _nanoEvents = new Queue<NanoEvent>();

            _syncThreadEvents = new SyncThreadEvents();

            _publicVersionInfo = new VersionInfo();

            _sendMessageLock = new object();

            // Sentinel value: no request is waiting, so DecodeMessage will not take any frame as a
            // reply until SendMessage sets a real timestamp.
            _expectedResponseTimestamp = 0xFFFFFFFFFFFFFFFF;

            _lastValidResponseTimestamp = 0xFFFFFFFFFFFFFFFF;

            _readEvent = new AutoResetEvent(false);

            // Starts as an empty array rather than null because ProcessReceivedData resizes it
            // from its current length.
            _unprocessedReceivedData = new byte[0];

            _busyLock = new object();

            _data = new byte[0];

            _runConsumeThread = true;

            _macAddress = macAddr;

            BridgeIpAddress = bridgeIpAddress;

            // Overwrites the static index for every instance, not only for this one.
            _bridgeChannelIndex = channelIdx;

            if ((_consumeNanoEventsQueueWorkerThread == null) || 
                (_consumeNanoEventsQueueWorkerThread.ThreadState == ThreadState.Stopped))
            {

                // A background thread does not keep the process alive; it ends through
                // App.ShuttingDown, a signal on EventArray, or the finalizer clearing
                // _runConsumeThread.
                _consumeNanoEventsQueueWorkerThread = new Thread(ConsumeNanoEventsQueueWorker)
                {
                    Name = $"Air Channel Parser Thread ({bridgeIpAddress})",

                    IsBackground = true
                };

                _consumeNanoEventsQueueWorkerThread.Start();
            }

            else
            {

                _logger.InfoFormat("_consumeNanoEventsQueueWorkerThread state: null ({0}), or not stopped ({1})",
                    _consumeNanoEventsQueueWorkerThread == null,
                    _consumeNanoEventsQueueWorkerThread.ThreadState);
            }
        }

        /// <summary>
        /// ConfigureIpBridgeSettings changes this value; OpenChannel always connects to the value
        /// it holds at the time of the call.
        /// </summary>
        private IPAddress BridgeIpAddress { get; set; }

        public event EventHandler OnChannelStatusChanged;

        public event MacChangedEventHandler MacChanged;

        public EUI64MAC Eui64MacAddress => _macAddress;

        /// <summary>
        /// Returns true only if the bridge connects within about one second, accepts the radio
        /// settings, passes the firmware check and is recorded in dm_UpdateAir24Bridge. Any
        /// exception, including the SqlException that UpdateStatusInDb rethrows, is logged, the new
        /// bridge is disposed and the method returns false.
        /// </summary>
        public bool OpenChannel()
        {
            // With a 200 ms sleep in the loop below, this one-second budget allows about five
            // connection checks.
            var secondsToTry = 1;
            var okToContinue = false;

            try
            {
                _logger.InfoFormat("OpenChannel");

                // Disposes any earlier connection so that each channel has only one bridge object.
                if (NetBridge != null)
                {
                    NetBridge.Dispose();

                    NetBridge = null;
                }

                NetBridge = new TcpBridge(BridgeIpAddress);

                // The MAC handler is attached before Init, while the data and connection handlers
                // are attached after it.
                NetBridge.MacChangedEvent += TcpBridgeMacChanged;

                var breakTime = DateTime.Now;

                _logger.InfoFormat("Bridge Connection Value = {0}", NetBridge.BridgeConnection);

                // Writes CONNECTING before Init; if the database call fails, the exception goes to
                // the outer catch and the channel is not opened.
                UpdateStatusInDb(_macAddress.Value, BRIDGE_CONNECTION_STATE.CONNECTING);

                NetBridge.Init();

                NetBridge.OnDataReceived += ProcessReceivedData;

                NetBridge.BridgeDisconnectedEvent += TcpBridgeBridgeDisconnectedEvent;

                NetBridge.BridgeConnectedEvent += TcpBridgeBridgeConnectedEvent;

                var toTime = breakTime.AddSeconds(secondsToTry);

                // HandleConnectionAndReconnection is called on each pass to move the connection
                // on; the loop stops as soon as the state is CONNECTED or the deadline has passed.
                while ((NetBridge.BridgeConnection != BRIDGE_CONNECTION_STATE.CONNECTED) && (DateTime.Now < toTime))
                {
                    // Leaves the new bridge undisposed and returns at once when the application is
                    // shutting down.
                    if (App.ShuttingDown)
                    {
                        return false;
                    }

                    _logger.Info(@"Checking to see if we are connected");
                    NetBridge.HandleConnectionAndReconnection();
                    Thread.Sleep(200);
                }

                // The channel index is passed as the frequency and 0 as the power. The private
                // ConfigureBridge accepts only frequencies 11 to 17, so for example an index of 20
                // makes the open fail.
                if (NetBridge.BridgeConnection == BRIDGE_CONNECTION_STATE.CONNECTED &&
                    ConfigureBridge(_bridgeChannelIndex, 0))
                {
                    // True when both versions match, or when a mismatch has been recorded for a
                    // later update; false when a version or the firmware file cannot be read.
                    if (InitiateFirmwareUpdateIfRequired())
                    {
                        try
                        {
                            var parameters = new SqlParameter[]
                            {
                                new SqlParameter("@frequencyChannel", SqlDbType.Int),
                                new SqlParameter("@macAddress", SqlDbType.NVarChar, 32),
                                new SqlParameter("@ipAddress", SqlDbType.NVarChar, 15)
                            };

                            var serialNumber = Eui64MacAddress.SerialNumber;

                            parameters[0].Value = (int) serialNumber;
                            parameters[1].Value = Eui64MacAddress.FormattedValue;
                            parameters[2].Value = BridgeIpAddress.ToString();

                            DataProvider.ExecuteNonQuery("dm_UpdateAir24Bridge", parameters);

                            okToContinue = true;
                        }
                        catch (SqlException sqlEx)
                        {
                            var msg = string.Format(CultureInfo.InvariantCulture,
                                "Unable to connect to the SQL Server specified in setting file for bridge serial {0}.",
                                Eui64MacAddress.FormattedValue);

                            _logger.Error(msg, sqlEx);
                        }
                    }
                    else
                    {
                        _logger.Error("Unable to connect to Nano");
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception occurred while connecting a network bridge", ex);

                try
                {
                    if (NetBridge != null)
                    {
                        NetBridge.Dispose();
                    }
                }
                catch (Exception exceptionHandle)
                {
                    _logger.Warn("Exception occurred while handling an Erractic close when connecting a network bridge",
                        exceptionHandle);
                }
            }

            _logger.InfoFormat("OpenChannel : Returning {0} as {1}", okToContinue, BridgeIpAddress);

            return okToContinue;
        }


        /// <summary>
        /// Detaches the four handlers that OpenChannel attached, then disposes the bridge; a second
        /// call does nothing because NetBridge is already null.
        /// </summary>
        public void CloseChannel()
        {
            if (NetBridge != null)
            {
                NetBridge.OnDataReceived -= ProcessReceivedData;

                NetBridge.BridgeDisconnectedEvent -= TcpBridgeBridgeDisconnectedEvent;

                NetBridge.BridgeConnectedEvent -= TcpBridgeBridgeConnectedEvent;

                NetBridge.MacChangedEvent -= TcpBridgeMacChanged;

                NetBridge.Dispose();

                NetBridge = null;
            }
        }

        /// <summary>
        /// The key is hex text turned into bytes and sent encrypted to the bridge; the result of
        /// the bridge send is returned.
        /// </summary>
        private bool UpdateSharedKey(string sharedKey)
        {
            return NetBridge.SendEncryptedCommand(IBridgeCommands.SET_EAB_PASSPHRASE, HexFunctions.HexEncStrToByteArray(sharedKey));
        }

        /// <summary>
        /// Sends the newest shared key, found by its highest ID, to the bridge. Only if the bridge
        /// accepts it is up_UpdateNanoSharedKey told which key version the given address now holds.
        /// A SqlException gives false; other exceptions go to the caller.
        /// </summary>
        public bool UpdateSharedKeyToLatest(ulong address)
        {
            var success = false;

            var keyId = RemoteSharedKey.GetMaxSharedKeyID();

            var sharedKey = RemoteSharedKey.GetMaxSharedKey(keyId);

            if (UpdateSharedKey(sharedKey))
            {
                try
                {
                    var parameters = new SqlParameter[]
                    {
                        new SqlParameter("@serialNumber", SqlDbType.Int)
                        {
                            Value = EUI64MAC.MacAddressToSerialNumber(address)
                        },
                        new SqlParameter("@macAddress", SqlDbType.NVarChar, 32)
                        {
                            Value = EUI64MAC.AddressToFormattedValue(address)
                        },
                        new SqlParameter("@keyVersion", SqlDbType.Int) {Value = keyId}
                    };

                    DataProvider.ExecuteNonQuery("up_UpdateNanoSharedKey", parameters);

                    success = true;
                }
                catch (SqlException sqlEx)
                {
                    var msg = string.Format(CultureInfo.InvariantCulture,
                        "Unable to connect to the SQL Server specified in setting file for bridge serial {0}.",
                        EUI64MAC.MacAddressToSerialNumber(address));
                    _logger.Error(msg, sqlEx);
                }
            }

            return success;
        }


        /// <summary>
        /// Drops queued events without raising OnRxMessage for them.
        /// </summary>
        public void ClearEvents()
        {
            _nanoEvents.Clear();

            _logger.Info("All bridge events cleared");
        }

        /// <summary>
        /// The worker stops draining events while this is false, so events stay queued while the
        /// bridge is disconnected.
        /// </summary>
        public bool IsConnected => NetBridge != null && NetBridge.BridgeConnection == BRIDGE_CONNECTION_STATE.CONNECTED;

        public LAST_COMMS_ERROR_TYPE LastError
        {
            get => _lastError;
            set => _lastError = value;
        }

        /// <summary>
        /// Each read is logged at debug level.
        /// </summary>
        public byte Len
        {
            get
            {
                _logger.DebugFormat("Length = {0}", _len);
                return _len;
            }
        }
        public byte[] Data => _data;


        /// <summary>
        /// Convenience overload that discards the response length.
        /// </summary>
        public bool SendMessageCrc32(byte[] macAddress, BOARD_CMD command, byte[] message, out byte[] responseData)
        {
            byte responseLength;
            return SendMessageCrc32(macAddress, command, message, out responseData, out responseLength);
        }

        /// <summary>
        /// Returns true only when a reply was accepted and it carried a payload; the payload is
        /// cloned, so a later reply cannot change the array the caller holds. On failure
        /// responseData stays null and responseLength stays 0. A null macAddress addresses the
        /// bridge itself.
        /// </summary>
        public bool SendMessageCrc32(byte[] macAddress, BOARD_CMD command, byte[] message, out byte[] responseData, out byte responseLength)
        {

            responseData = null;
            responseLength = 0;

            // The hex of the address is reversed as a whole string for logging only.
            var macAddressAsString = macAddress == null ? "(nothing)" : StringFunctions.Reverse(HexFunctions.ByteArrayToHexEncStr(macAddress));

            bool response;

            // Only one message may be sent at a time through the same AirChannel, so that the
            // response data is matched to the request that produced it.
            lock (_sendMessageLock)
            {
                _logger.DebugFormat(
                    @"SendMessageCrc32 returning response data from output of most recent command. RequestBytes : {0}, NanoMac : {1}, Command : {2} EUI64Mac : {3}",
                    message == null ? "(nothing)" : HexFunctions.ByteArrayToHexEncStr(message),
                    macAddressAsString,
                    command,
                    _macAddress == null ? "(nothing)" : _macAddress.FormattedValue);

                response = SendMessage(macAddress, command, message);

                if (!response)
                {
                    string commandSent;

                    if (macAddress == null)
                    {
                        commandSent = "(nothing)";
                    }
                    else
                    {
                        // Builds the destination's EUI-64 from the address bytes in reverse order,
                        // for the failure log.
                        var destination = new EUI64MAC(ConvertNativeMacByteArrayToString(macAddress));
                        commandSent = destination.FormattedValue + @" | " + destination.SerialNumber + @" | 0x";
                    }

                    _logger.WarnFormat(@"SendMessageCrc32 : Failed response to " +
                                       @"Command : {0} | Original ECN: {1} | Send Timestamp {2} | ({3}) | ExpansionBoardECN {4} | ExpansionMacAddress {5} for destination address {6}",
                                                        command,
                                                        _expectedResponseTimestamp,
                                                        message == null ? "(nothing)" : HexFunctions.ByteArrayToHexEncStr(message),
                                                        commandSent,
                                                        _macAddress == null ? "(nothing)" : _macAddress.FormattedValue,
                                                        _macAddress == null ? "(nothing)" : _macAddress.SerialNumber.ToString(CultureInfo.InvariantCulture),
                                                        _len);
                }
                else if (Data != null)
                {
                    // _len and Data are read while the lock is still held, so they belong to this
                    // request's reply.
                    responseLength = _len;

                    responseData = (byte[])Data.Clone();
                }
                else
                {
                    string commandSent;

                    if (macAddress == null)
                    {
                        commandSent = "(nothing)";
                    }
                    else
                    {
                        var destination = new EUI64MAC(ConvertNativeMacByteArrayToString(macAddress));
                        commandSent = destination.FormattedValue + @" | " + destination.SerialNumber + @" | 0x";
                    }

                    _logger.ErrorFormat(@"SendMessageCrc32 : Failed | Command : {0} | Message : No Data | NanoMac : {1}",
                                        command,
                                        commandSent);

                    // A reply without a payload is treated as a failure even though SendMessage
                    // returned true.
                    response = false;
                }
            }

            return response;
        }

        public bool SendMessageCrc32(byte[] macAddress, BOARD_CMD command, byte[] message)
        {
            byte[] responseData;

            return SendMessageCrc32(macAddress, command, message, out responseData);
        }

        /// <summary>
        /// Builds a 17-byte block: [0] encryption flag, [1] the size of the power value, [2]
        /// frequency, [3] and [4] PAN id low byte then high byte, [5] beacon length, [6] and on the
        /// beacon characters, each cut to its low byte. Example: PAN id 0x07C1 gives [3]=0xC1 and
        /// [4]=0x07. Nothing is sent unless the power value is at most 26, the frequency is 11 to
        /// 17 and the beacon has at most 16 characters.
        /// </summary>
        private bool ConfigureBridge(bool useEncryption, int power, byte frequency, ushort panId, string beaconData)
        {
            var success = false;

            var parameters = new byte[17];

            // Only the size of the power is used: -10 is sent as 10.
            if (power < 0)
            {
                power = -power;
            }

            // A null beacon is treated as an empty one, so the length byte is 0.
            if (beaconData == null)
            {
                beaconData = "";
            }

            if ((power <= 26) && ((frequency >= 11) && (frequency <= 17)) && (beaconData.Length <= 16))
            {
                parameters[0] = (byte)((useEncryption ? 1 : 0) > 0 ? 1 : 0);
                parameters[2] = frequency;
                parameters[4] = (byte)((panId >> 8) & 0xFF);
                parameters[3] = (byte)(panId & 0xFF);
                parameters[1] = (byte)power;
                parameters[5] = (byte)beaconData.Length;

                var charData = beaconData.ToCharArray();

                for (var i = 0; i < beaconData.Length; i++)
                {
                    parameters[6 + i] = (byte)charData[i];
                }

                _logger.InfoFormat(@"ConfigureBridge : Writing RF & Protocol settings to ({0})",
                    BridgeIpAddress);

                // A null address sends the command to the bridge itself; the settings are written
                // first, then applied.
                success = SendMessageCrc32(null, BOARD_CMD.WriteRfSettingsToNVM, parameters);

                _logger.InfoFormat(@"ConfigureBridge (new) [BOARD_CMD.WriteRfSettingsToNVM] : Frequency {0} : State {1} : ({2})",
                    frequency,
                    success,
                    BridgeIpAddress);

                // LiteMsgApply is sent only after the write succeeded, so true means both commands
                // were answered.
                if (success)
                {
                    _logger.InfoFormat(
                        @"ConfigureBridge falling back to (old) SendMessageCrc32(null, BOARD_CMD.LiteMsgApply) so that we can make the set work ({0})",
                        BridgeIpAddress);

                    success = SendMessageCrc32(null, BOARD_CMD.LiteMsgApply, null);
                }
            }

            _logger.InfoFormat(@"ConfigureBridge : Returning {0} for ({1})", success, BridgeIpAddress);

            return success;
        }

        /// <summary>
        /// Uses no encryption and a fixed PAN id and beacon text; only the frequency and power come
        /// from the caller.
        /// </summary>
        public bool ConfigureBridge(byte frequency, int power)
        {
            return ConfigureBridge(false, power, frequency, 0x07C1, "hello");
        }


        /// <summary>
        /// Turns reply bytes 5 up to responseLength - 6 into characters. Example: a length of 12
        /// reads bytes 5 and 6. A length of 5 to 10 gives an empty string but still returns the raw
        /// bytes. The raw bytes also feed FirmwareVersion(byte[]) and GetBridgeFirmwareFileData.
        /// </summary>
        public string GetBridgeExtendedVersion(out byte[] responseDataBytes)
        {
            _logger.InfoFormat(@"GetBridgeExtendedVersion from serial number {0} ({1})", Eui64MacAddress.FormattedValue, Eui64MacAddress.SerialNumber);

            var version = "";

            if (SendMessageCrc32(null, BOARD_CMD.GetFirmwareRevision, null, out var responseData, out var responseLength) &&
                responseData != null && responseLength >= 0x05)
            {
                for (var i = 5; i < responseLength - 5; i += 1)
                {
                    version += Convert.ToString(Convert.ToChar(responseData[i]));
                }

                _logger.InfoFormat(@"GetBridgeExtendedVersion Success from {0} ({1}) : Version {2}", Eui64MacAddress.FormattedValue, Eui64MacAddress.SerialNumber, version);

                responseDataBytes = responseData;
            }
            else
            {
                _logger.ErrorFormat(@"GetBridgeExtendedVersion Failure from {0} ({1})", Eui64MacAddress.FormattedValue, Eui64MacAddress.SerialNumber);

                responseDataBytes = null;
            }

            return version;
        }

        /// <summary>
        /// Turns reply bytes 0 up to responseLength - 6 into characters. Example: a length of 26
        /// gives 21 characters. Failure or a length below 5 returns an empty string.
        /// </summary>
        public string GetBridgeFirmwareVersion()
        {
            _logger.InfoFormat(@"GetBridgeFirmwareVersion from serial number {0} ({1})", Eui64MacAddress.FormattedValue, Eui64MacAddress.SerialNumber);

            var version = "";

            if (SendMessageCrc32(null, BOARD_CMD.GetFirmwareVersion, null, out var responseDataBytes, out var responseBytes) &&
                responseDataBytes != null && responseBytes >= 0x05)
            {
                for (var i = 0; i < responseBytes - 5; i += 1)
                {
                    version += Convert.ToString(Convert.ToChar(responseDataBytes[i]));
                }

                _logger.InfoFormat(@"GetBridgeFirmwareVersion Success from {0} ({1}) : Version {2}",
                    Eui64MacAddress.FormattedValue, Eui64MacAddress.SerialNumber, version);
            }
            else
            {
                _logger.ErrorFormat(@"GetBridgeFirmwareVersion Failure from {0} ({1})", Eui64MacAddress.FormattedValue, Eui64MacAddress.SerialNumber);
            }

            return version;
        }

        /// <summary>
        /// Takes the last 21 characters, the length of the pattern string, removes the dots and
        /// parses the rest as an unsigned number. Text that is empty or shorter than 21 characters
        /// gives 0, which callers treat as unknown.
        /// </summary>
        private uint FirmwareVersion(string versionText)
        {
            if (!string.IsNullOrEmpty(versionText) && versionText.Length >= "FW Version: (*.*.*.*)".Length)
            {
                return uint.Parse(versionText.Substring(versionText.Length - "FW Version: (*.*.*.*)".Length).Replace(@".", string.Empty));
            }

            return 0;
        }

        /// <summary>
        /// Joins byte 4 with byte 3 padded to two digits. Example: [4]=2 and [3]=5 give "205",
        /// which is 205; [4]=1 and [3]=12 give 112. The array needs at least 5 bytes; null gives 0.
        /// </summary>
        private uint FirmwareVersion(byte[] versionData)
        {
            if (versionData != null)
            {
                return uint.Parse(string.Format(@"{0}{1:D2}", versionData[4], versionData[3]));
            }

            return 0;
        }

        /// <summary>
        /// Reads single characters at fixed distances from the end: 9 characters from the end for
        /// Minor and 21 for Major. Shorter text leaves the stored version unchanged.
        /// </summary>
        private void SetFirmwareInfo(string versionText)
        {
            if (!string.IsNullOrEmpty(versionText) && versionText.Length >= "FW Version: (1.0.0.3)".Length)
            {
                _publicVersionInfo.Minor = byte.Parse(versionText.Substring(versionText.Length - "(1.0.0.3)".Length, 1));
                _publicVersionInfo.Major = byte.Parse(versionText.Substring(versionText.Length - "FW Version: (1.0.0.3)".Length, 1));
                _publicVersionInfo.Revision = 0;
            }
        }

        /// <summary>
        /// Uses the same bytes as FirmwareVersion(byte[]): byte 4 is Major and byte 3 is Minor.
        /// </summary>
        private void SetFirmwareInfo(byte[] versionData)
        {
            if (versionData != null)
            {
                _publicVersionInfo.Major = versionData[4];
                _publicVersionInfo.Minor = versionData[3];
                _publicVersionInfo.Revision = 0;
            }
        }

        /// <summary>
        /// Returns false without sending anything when the image is empty. Otherwise it sends
        /// ISP_STOP_SQUIRRELING for every 10th offset, ignoring the answers; a 25-byte image sends
        /// offsets 0, 10 and 20. It then sends the image in 51-byte chunks and ends with
        /// LiteMsgApply, whose result is returned.
        /// </summary>
        public bool UpdateBridgeFirmare(string fileName, string fileFormat)
        {
            Firmware updateFirmware = new Firmware(fileName, fileFormat);

            var firmwareImageBytes = updateFirmware.FirmwareImage;

            if (firmwareImageBytes.Length > 0)
            {
                var seqNumber = new byte[4];

                for (uint i = 0; i < firmwareImageBytes.Length; i += 10)
                {
                    Array.Copy(ConvertUtil.ToByteArray(i), 0, seqNumber, 0, 4);

                    SendMessageCrc32(null, BOARD_CMD.ISP_STOP_SQUIRRELING, seqNumber);
                }

                var imageOffset = 0;

                var firmwareImageSize = firmwareImageBytes.Length;

                // Each message is a 4-byte offset, 1 length byte and up to 51 image bytes, 56
                // bytes in all.
                byte[] isp_SetPageMessage = new byte[56];

                uint chunkOffset = 0;

                while (firmwareImageSize > 0)
                {
                    // The last chunk shrinks the message to fit. Example: a 120-byte image sends
                    // chunks at offsets 0, 51 and 102, and the last holds 18 bytes in a 23-byte
                    // message.
                    if (firmwareImageSize < 51)
                    {
                        Array.Resize<byte>(ref isp_SetPageMessage, (firmwareImageSize + 5));
                    }

                    Array.Copy(ConvertUtil.ToByteArray(chunkOffset), 0, isp_SetPageMessage, 0, 4);

                    Array.Copy(firmwareImageBytes, imageOffset, isp_SetPageMessage, 5, isp_SetPageMessage.Length - 5);

                    isp_SetPageMessage[4] = (byte)(isp_SetPageMessage.Length - 5);

                    // Each chunk is tried up to four times with 250 ms between tries; if all four
                    // fail, the next chunk is sent anyway.
                    for (var debug_Repeat = 0; debug_Repeat < 4; debug_Repeat += 1)
                    {
                        if (SendMessageCrc32(null, BOARD_CMD.ISP_ADD_4_PAGE_MESSAGE, isp_SetPageMessage))
                        {
                            break;
                        }

                        _logger.WarnFormat("Unable to send ISP Add 4 Page Message for address {0}", debug_Repeat);

                        App.SafeSleep(250);
                    }

                    // After the last chunk the remaining size is zero or less, which ends the
                    // loop.
                    firmwareImageSize = firmwareImageSize - 51;
                    imageOffset = imageOffset + 51;
                    chunkOffset = chunkOffset + 51;
                }

                var success = SendMessageCrc32(null, BOARD_CMD.LiteMsgApply, new byte[0]);

                if (success)
                {
                    App.SafeSleep(500);
                }

                // Cleared whatever the apply result, so the next version check can ask for an
                // update again.
                _usbBridgeFirmwireUpdateRequested = false;

                return success;
            }

            return false;
        }

        /// <summary>
        /// Pushes the IP settings stored for this serial number to the bridge, then moves the
        /// channel to the bridge's new address and checks that the same MAC answers there. A bridge
        /// whose address is loopback counts as configured without any change. Returns false when no
        /// address is known or on any exception, including the one GetAirBridgeIpSettings throws
        /// for an unknown serial number.
        /// </summary>
        public bool ConfigureIpBridgeSettings(uint bridgeSerialNumber)
        {
            var success = false;

            var originalBridgeIp = BridgeIpAddress;

            var currentIpTryUntilItWorks = 0U;

            try {
                GetAirBridgeIpSettings(bridgeSerialNumber, out var respondedToLastDetect, out var useDhcp,
                    out var ipAddress, out var subnet, out var gateway, out var staticIpAddress,
                    out var staticSubnet, out var staticGateway);

                // Falls back to the static address when the database holds no current address.
                if ((ipAddress == null) && (staticIpAddress != null))
                {
                    ipAddress = staticIpAddress;
                }

                if (ipAddress == null)
                {
                    _logger.ErrorFormat(
                        "Failed to find the ip/subnet/gateway for new configuration for serial number {0}, will not attempt any changes on this network",
                        bridgeSerialNumber);

                    return false;
                }

                if ((ipAddress.ToString().Equals(IPAddress.Loopback.ToString())))
                {
                    success = true;
                }
                else
                {
                    var optionalParams = string.Format(CultureInfo.InvariantCulture, OptionalParamTemplate,
                        bridgeSerialNumber, useDhcp.ToString(CultureInfo.InvariantCulture),
                        useDhcp ? string.Empty : staticIpAddress.ToString(),
                        useDhcp ? string.Empty : staticSubnet.ToString(),
                        useDhcp ? string.Empty : staticGateway.ToString());

                    _logger.InfoFormat("ConfigureIpBridgeSettings to ({0}) with OptionalParams : {1}",
                        BridgeIpAddress, optionalParams);

                    // Drops the TCP connection before the bridge changes address; OpenChannel
                    // later connects again.
                    if (NetBridge != null)
                    {
                        NetBridge.Dispose();
                        NetBridge = null;
                    }

                    // Runs at most six passes, because the counter check below breaks on the
                    // sixth, and ends sooner on success or shutdown.
                    do
                    {

                        // Sends once for each cached shared key, both to the current address and
                        // as a broadcast, to port 10001.
                        SetIpSettingsUdp(BridgeIpAddress, 10001,
                            UdpAirBridgeCommands.SetDhcpSettings, optionalParams);

                        if (useDhcp)
                        {
                            App.SafeSleep(2000);

                            var count = 0U;

                            // Runs detection up to four times: count takes the values 0 to 3
                            // before count++ < 3 fails. It stops early once the bridge has
                            // answered.
                            do
                            {
                                //  Solicit responses for all UDP Listeners with each known subkey
                                AirChannels.Instance.DetectAirBridgesUsingAllKeys();

                                GetAirBridgeIpSettings(bridgeSerialNumber, out respondedToLastDetect, out useDhcp, out ipAddress,
                                    out subnet, out gateway, out staticIpAddress, out staticSubnet,
                                    out staticGateway);

                                if (respondedToLastDetect)
                                {
                                    break;
                                }
                            } while (count++ < 3 && !App.ShuttingDown);

                            // The DHCP address is taken only if the bridge answered and the row
                            // still says DHCP; otherwise BridgeIpAddress keeps its old value for
                            // this pass.
                            if (respondedToLastDetect & useDhcp)
                            {
                                BridgeIpAddress = ipAddress;
                            }
                        }
                        else
                        {
                            App.SafeSleep(500);
                            BridgeIpAddress = staticIpAddress;
                        }

                        // Reopening also checks the radio settings and firmware; then the MAC read
                        // at the new address must equal the known MAC.
                        if (OpenChannel())
                        {
                            if (ConfirmWeCanReadMacAddress())
                            {
                                _logger.InfoFormat(
                                    @"ConfigureIpBridgeSettings Success from mac address {0} for ip address {1}",
                                    _macAddress.FormattedValue, BridgeIpAddress);

                                success = true;
                            }
                            else
                            {
                                _logger.WarnFormat(
                                    @"ConfigureIpBridgeSettings Success from mac address {0} failed for ip address {1}, returning address to {2}",
                                    _macAddress.FormattedValue, BridgeIpAddress, originalBridgeIp);

                                // On a MAC mismatch the channel goes back to the original address
                                // and opens there, but success stays false, so the loop runs
                                // another pass.
                                BridgeIpAddress = originalBridgeIp;

                                if (OpenChannel())
                                {
                                    if (ConfirmWeCanReadMacAddress())
                                    {
                                        _logger.InfoFormat(
                                            @"ConfigureIpBridgeSettings Success from (a second attempt) mac address {0} for ip address {1}",
                                            _macAddress.FormattedValue, BridgeIpAddress);
                                    }
                                    else
                                    {
                                        _logger.WarnFormat(
                                            @"ConfigureIpBridgeSettings 2) Success from mac address {0} failed for ip address {1}",
                                            _macAddress.FormattedValue, BridgeIpAddress);
                                    }
                                }
                                else
                                {
                                    _logger.WarnFormat(
                                        @"ConfigureIpBridgeSettings Failed to open if on ip address {1}",
                                        _macAddress.FormattedValue, BridgeIpAddress);
                                }
                            }
                        }
                        else
                        {
                            _logger.ErrorFormat("Unable to configure ip address for serial number {0}",
                                bridgeSerialNumber);
                        }

                        // Tested before the success flag, so a success on the sixth pass also ends
                        // the loop through this break.
                        if (currentIpTryUntilItWorks++ >= 5)
                        {
                            break;
                        }

                        if (success)
                        {
                            break;
                        }
                    }
                    while (!App.ShuttingDown);
                }

                _logger.InfoFormat(@"ConfigureIpBridgeSettings Returning success : {0} from serial number {1}", success,
                    bridgeSerialNumber);
            }
            catch (Exception)
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Forms the board type from reply byte 2 (high) and byte 1 (low); missing data gives 1.
        /// Type 2 maps to the Nano folder, 3 to air24xACx and 5 to air24x24x, with the format
        /// Air24xACx for the last two; any other type gives null. Example: [1]=3 and [2]=0 give 3,
        /// the air24xACx folder. The result is the registry Firmware folder plus a *.bin wildcard.
        /// </summary>
        private string GetBridgeFirmwareFileData(byte[] extendedVersionData, out string firmwareFileFormat)
        {
            uint versionValue = 1;

            if (extendedVersionData != null)
            {
                versionValue = ((uint)extendedVersionData[2] << 8) + extendedVersionData[1];
            }

            RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegistryFunctions.GetRegistryKey("Software\\Zalleren\\Net2\\AirSystem"));

            if (rk != null && rk.GetValue("Firmware") != null)
            {
                switch ((int)versionValue - 2)
                {
                    case 0:
                        firmwareFileFormat = "Nano";
                        return rk.GetValue("Firmware") + "\\Nano\\*.bin";
                    case 1:
                        firmwareFileFormat = "Air24xACx";
                        return rk.GetValue("Firmware") + "\\air24xACx\\*.bin";
                    case 3:
                        firmwareFileFormat = "Air24xACx";
                        return rk.GetValue("Firmware") + "\\air24x24x\\*.bin";
                    default:
                        firmwareFileFormat = null;
                        return null;
                }
            }

            _logger.Error("GetBridgeFirmwareFileData Error : Check for 'Software\\Zalleren\\Net2\\AirSystem' and 'Firmware' in the registry");
            firmwareFileFormat = null;
            return null;
        }

        private readonly object _busyLock;

        private bool _busy;

        /// <summary>
        /// Explicit interface member; the lock ensures that reads and writes of _busy go through
        /// one monitor.
        /// </summary>
        bool IAirChannel.Busy
        {
            get
            {
                lock (_busyLock)
                {
                    return _busy;
                }
            }
            set
            {
                lock (_busyLock)
                {
                    _busy = value;
                }
            }
        }

        /// <summary>
        /// Prefers the version from the binary reply and falls back to the text version when the
        /// binary one is 0, and stores it in _publicVersionInfo. It then finds the firmware file
        /// for the board type. The method only records a needed update and does not flash. Any
        /// difference between the file and the bridge version counts as a mismatch, older files
        /// included.
        /// </summary>
        public bool InitiateFirmwareUpdateIfRequired()
        {
            var success = false;

            var extendedVersion = GetBridgeFirmwareVersion();

            GetBridgeExtendedVersion(out var extendedVersionData);

            var extendedBridgeVersion = FirmwareVersion(extendedVersionData);

            var textBridgeVersion = FirmwareVersion(extendedVersion);

            uint bridgeVersion;

            if (extendedBridgeVersion != 0)
            {
                SetFirmwareInfo(extendedVersionData);

                bridgeVersion = extendedBridgeVersion;
            }
            else
            {
                SetFirmwareInfo(extendedVersion);

                bridgeVersion = textBridgeVersion;
            }

            // A version of 0 means it could not be read, so the method returns false without
            // looking for a file.
            if (bridgeVersion != 0)
            {
                string firmwareFileLocation = GetBridgeFirmwareFileData(extendedVersionData, out string firmwareFileFormat);

                if (firmwareFileLocation == null)
                {
                    return false;
                }

                var fileVersion = Firmware.GetUpdateVersion(firmwareFileLocation);

                // A file version of 0 means it could not be read from the file, which also gives
                // false.
                if (fileVersion != 0)
                {
                    if (fileVersion != bridgeVersion)
                    {
                        if (!_usbBridgeFirmwireUpdateRequested)
                        {
                            _logger.InfoFormat("InitiateFirmwareUpdateIfRequired : Bridge {0} requires firmware update [{1} >> {2}] Update from file {3} ", new object[] {
                                Eui64MacAddress.FormattedValue,
                                bridgeVersion,
                                fileVersion,
                                firmwareFileLocation
                            });

                            var parameters = new[]
                            {
                                new SqlParameter("@serialNumber", SqlDbType.BigInt) {Value = (long) Eui64MacAddress.SerialNumber},
                                new SqlParameter("@firmwareFile", SqlDbType.NVarChar, 4000) {Value = firmwareFileLocation},
                                new SqlParameter("@firmwareFormat", SqlDbType.NVarChar, 4000) {Value = (object) firmwareFileFormat ?? DBNull.Value}
                            };

                            // Records an update request in Occurrences with the file path and
                            // format; the flag set next stops a repeat row on every reopen until
                            // UpdateBridgeFirmare clears it.
                            DataProvider.ExecuteNonQuery(@"insert into Occurrences (SerialNumber, TypeNumber, ExtraSerialNumber, BoardID, ExtraBoardID, Timestamp, Archived, ExtraString, ExtraString2) VALUES (@serialNumber, 23, 0, 0, 0, getutcdate(), 0, @firmwareFile, @firmwareFormat)", parameters);

                            _usbBridgeFirmwireUpdateRequested = true;
                        }
                    }
                    else
                    {
                        _logger.InfoFormat("InitiateFirmwareUpdateIfRequired : Bridge possesses version =>> {0}", textBridgeVersion);
                    }
                    // A recorded mismatch also counts as success, so OpenChannel goes on and
                    // records the bridge.
                    success = true;
                }
                else
                {
                    _logger.Warn("InitiateFirmwareUpdateIfRequired : Unable to read (version) information from the bridge updater firmware file.");
                }
            }
            else
            {
                _logger.Warn("InitiateFirmwareUpdateIfRequired : Unable to read version information from the bridge firmware.");
            }

            return success;
        }

        /// <summary>
        /// Sends one message and retries it for up to two seconds until a reply arrives. Every
        /// attempt resends the same MessageClass, so the expected timestamp stays the same. The
        /// result is _replyReceived: true only when the reply's command is READ_ADDR_HEADER. Retry
        /// codes lead to another attempt, and negative acknowledgements end the call with false. An
        /// exception is logged and the current flag is returned.
        /// </summary>
        private bool SendMessage(byte[] macAddress, BOARD_CMD command, byte[] message)
        {
            try
            {
                var macAddressString = macAddress != null ? ConvertNativeMacByteArrayToString(macAddress) : @"-1";

                var macSerialNumber = macAddressString != @"-1"
                    ? EUI64MAC.MacAddressToSerialNumber(EUI64MAC.MacTextToMacAddress(macAddressString))
                    : 0;

                var ipAddressString = BridgeIpAddress == null ? 
                    @"unknown " : BridgeIpAddress.ToString();

                // The whole block only logs: the first four message bytes are shown as a command
                // word and the rest as hex.
                if (_logger.IsInfoEnabled)
                {
                    var messageAsBytes = new byte[4];

                    if (message != null)
                    {
                        if (message.Length >= 4)
                        {
                            Array.Copy(message, 0, messageAsBytes, 0, messageAsBytes.Length);

                            if (message.Length != 4)
                            {
                                var remainder = new byte[message.Length - 4];

                                Array.Copy(message, 4, remainder, 0, remainder.Length);

                                _logger.InfoFormat(@"SendMessage : To {0} snd100{1} {2} [{3}] {4} {5}",
                                    macSerialNumber,
                                    HexFunctions.ByteArrayToReversedHexEncStr(messageAsBytes),
                                    ParseCommand(ConvertUtil.ToUInt32(message, 0)),
                                    HexFunctions.ByteArrayToHexEncStr(remainder),
                                    macSerialNumber,
                                    ipAddressString);
                            }
                            else
                            {
                                _logger.InfoFormat("SendMessage : snd100{0} {1} () {2} {3}",
                                    HexFunctions.ByteArrayToReversedHexEncStr(messageAsBytes),
                                    ParseCommand(ConvertUtil.ToUInt32(message, 0)),
                                    macSerialNumber,
                                    ipAddressString);
                            }
                        }
                        else
                        {
                            _logger.InfoFormat(@"SendMessage : (small) snd100{0} To {1} [{2}]",
                                HexFunctions.ByteArrayToHexEncStr(message),
                                macSerialNumber,
                                ipAddressString);
                        }
                    }
                }

                var randomNumber = 0;

                if (macAddress != null)
                {
                    ulong macValue = 0;

                    // Builds the address with byte 7 as the most significant byte. Example:
                    // {0x01,0,0,0,0,0,0,0x02} gives 0x0200000000000001. The array needs eight
                    // bytes.
                    for (var i = 7; i >= 0; i -= 1)
                    {
                        macValue = (macValue << 8) + macAddress[i];
                    }

                    // The nano's stored encryption key is used when the nano is known; otherwise,
                    // and for a null address, the key is 0.
                    randomNumber = Nanos.Instance.ContainsKey(macValue) ? Nanos.Instance[macValue].EncryptionKey : 0;
                }

                if (message != null)
                {
                    _logger.DebugFormat(@"Message to send [{0}]", HexFunctions.ByteArrayToHexEncStr(message));
                }

                var msg = new MessageClass(macAddress, command, message, randomNumber);

                _messageDestinationMacAddress = msg.MacValue; // Keep a note of the message destination (so we can check against incoming messages) before we start attempting sends

                var imTooOld = DateTime.Now.AddSeconds(2);

                var messageSendsCount = 0;

                while (DateTime.Now < imTooOld)
                {
                    messageSendsCount += 1;

                    if (App.ShuttingDown)
                    {
                        return false;
                    }

                    // Set before sending so that a reply which arrives quickly is already matched
                    // against this timestamp.
                    _expectedResponseTimestamp = msg.OutboundMessageTimestamp;

                    // Clears the reply state from the last attempt, so a stale flag or payload
                    // cannot be taken as this attempt's reply.
                    _replyReceived = false;

                    _data = null;

                    _len = 0;

                    _logger.InfoFormat(@"SendMessage : Sending {0} | ECN = 0x{1} | [{2}] | Tries = {3} | nano mac {4} ({5}) using bridge ip {6}",
                        command,
                        _expectedResponseTimestamp,
                        HexFunctions.ByteArrayToHexEncStr(msg._byteArray),
                        messageSendsCount,
                        macAddressString,
                        macSerialNumber,
                        ipAddressString);

                    NetBridge.SendEncryptedCommand(IBridgeCommands.DataRequest, msg._byteArray);

                    // Waits up to 200 ms. The flag below decides the outcome, not the result of
                    // this wait, because a reply may arrive after the wait has timed out.
                    if (_readEvent.WaitOne(200, false))
                    {
                        _logger.InfoFormat(@"SendMessage : recieve success {0}|{1} (nano mac {2} | ecn {3}) using bridge ip {4}",
                                _replyReceived,
                                macAddressString,
                                macSerialNumber,
                                _expectedResponseTimestamp,
                                ipAddressString);
                    }
                    else
                    {
                        _logger.WarnFormat(@"SendMessage : recieve failure {0}|{1} (nano mac {2} | ecn {3})",
                                ipAddressString,
                                macAddressString,
                                macSerialNumber,
                                _expectedResponseTimestamp);
                    }

                    if (_replyReceived)
                    {
                        // Cleared before the command is checked, and set again only on
                        // READ_ADDR_HEADER, so every retry and failure path ends with the flag
                        // false.
                        _replyReceived = false;

                        if (_command == RESPONSE.READ_ADDR_HEADER)
                        {
                            if (_logger.IsInfoEnabled)
                            {
                                var messageAsBytes = new byte[4];

                                if (message != null)
                                {
                                    if (message.Length >= 4)
                                    {
                                        Array.Copy(message, 0, messageAsBytes, 0, messageAsBytes.Length);

                                        if (message.Length != 4)
                                        {
                                            var remainder = new byte[message.Length - 4];
                                            Array.Copy(message, 4, remainder, 0, remainder.Length);

                                            _logger.InfoFormat(
                                                @"SendMessage : Success recieve {0} {1} [{2}] | MacAddress = 0x{3} ({4}) | Bridge {5} | ECN = 0x{6} | Tries = {7} "
                                                , HexFunctions.ByteArrayToReversedHexEncStr(messageAsBytes)
                                                , ParseCommand(ConvertUtil.ToUInt32(message, 0)), HexFunctions.ByteArrayToHexEncStr(remainder)
                                                , macAddressString, macSerialNumber
                                                , ipAddressString
                                                , _expectedResponseTimestamp
                                                , messageSendsCount);
                                        }
                                        else
                                        {
                                            _logger.InfoFormat(
                                                @"SendMessage : Success recieve {0} {1} () | MacAddress = 0x{2} ({3}) | Bridge {4} | ECN = 0x{5} | Tries = {6} "
                                                , HexFunctions.ByteArrayToReversedHexEncStr(messageAsBytes)
                                                , ParseCommand(ConvertUtil.ToUInt32(message, 0))
                                                , macAddressString
                                                , macSerialNumber
                                                , ipAddressString
                                                , _expectedResponseTimestamp
                                                , messageSendsCount);
                                        }
                                    }
                                    else
                                    {
                                        _logger.InfoFormat(
                                            @"SendMessage : Success recieve [{0}] | MacAddress = 0x{1} ({2}) | Bridge {3} | ECN = 0x{4} | Tries = {5} ",
                                            HexFunctions.ByteArrayToHexEncStr(message),
                                            macAddressString, macSerialNumber
                                            , ipAddressString
                                            , _expectedResponseTimestamp
                                            , messageSendsCount);
                                    }
                                }
                            }

                            _replyReceived = true;

                            _lastError = LAST_COMMS_ERROR_TYPE.LAST_COMMS_ERROR_NONE;

                            break;
                        }

                        switch (_command)
                        {
                            // The three retry cases continue without the 12 ms pause at the end of
                            // the loop; each uses its own sleep and records why it retried in
                            // _lastError.
                            case RESPONSE.RETRY_TIMEOUT:
                                _logger.InfoFormat(@"SendMessage : TOT Frame (timeout) Requested retry to {0} | {1} | {2} | ECN = 0x{3}",
                                    macAddressString, macSerialNumber, ipAddressString, _expectedResponseTimestamp);

                                Thread.Sleep(200); // Sleep before trying again in an attempt to release the ToT on the other device

                                _lastError = LAST_COMMS_ERROR_TYPE.LAST_COMMS_ERROR_TIMEOUT;

                                continue;

                            case RESPONSE.RETRY_DUTY_CHANGE:
                                _logger.WarnFormat(@"SendMessage : Retry Duty Frame (role switched) Retry to {0} | {1} | {2} | ECN = 0x{3}",
                                    macAddressString, macSerialNumber, ipAddressString, _expectedResponseTimestamp);

                                _lastError = LAST_COMMS_ERROR_TYPE.LAST_COMMS_ERROR_ROLE_CHANGED;

                                App.SafeSleep(250);

                                continue;

                            case RESPONSE.RETRY_ECN_LOST:
                                _logger.InfoFormat("SendMessage : Last look up receiver lost. Retry to {0} | {1} | {2} | ECN = 0x{3}",
                                    macAddressString, macSerialNumber, ipAddressString, _expectedResponseTimestamp);

                                _lastError = LAST_COMMS_ERROR_TYPE.LAST_COMMS_ERROR_ECN_LOST;

                                App.SafeSleep(250);

                                continue;

                            // The code just after RETRY_ECN_LOST is a final negative
                            // acknowledgement: it is logged against the destination and ends the
                            // call with false.
                            case RESPONSE.RETRY_ECN_LOST + 1:
                            {
                                var nanoDestinationAddress = ulong.Parse(HexFunctions.ByteArrayToReversedHexEncStr(macAddress),
                                    NumberStyles.AllowHexSpecifier);

                                _logger.ErrorFormat("SendMessage : {0} Message Failed : Not Acknowledged by {1} | MacAddress = 0x{2} ({3}) | Bridge {4} | ECN = 0x{5}",
                                    MESSAGE_TYPE.BEC, EUI64MAC.AddressToFormattedValue(nanoDestinationAddress),
                                    macAddressString, macSerialNumber, ipAddressString,
                                    _expectedResponseTimestamp);

                                _lastError = LAST_COMMS_ERROR_TYPE.LAST_COMMS_ERROR_NO_ACK;

                                return false;
                            }

                            default:
                            {
                                // Commands in this range are negative acknowledgements from the
                                // nano. The logged number is the offset plus one: start + 2 logs
                                // 3. The nano is asked to reinstate and the call fails without a
                                // retry.
                                if (_command >= NanoBoardToNw.GENERAL_CMD_START && _command <= NanoBoardToNw.EAB_CMD_END)
                                {
                                    var nanoDestinationAddress = ulong.Parse(HexFunctions.ByteArrayToReversedHexEncStr(macAddress),
                                        NumberStyles.AllowHexSpecifier);

                                    _logger.ErrorFormat("SendMessage : {0} Message Failed : Not Acknowledged by {1} | MacAddress = 0x{2} ({3}) | Bridge {4} | ECN = 0x{5}",
                                        _command + 1 - NanoBoardToNw.GENERAL_CMD_START,
                                        EUI64MAC.AddressToFormattedValue(nanoDestinationAddress),
                                        macAddressString, macSerialNumber, ipAddressString,
                                        _expectedResponseTimestamp);

                                    _lastError = LAST_COMMS_ERROR_TYPE.LAST_COMMS_ERROR_NO_ACK;

                                    _logger.Error("SendMessage : Requesting the nano to reinstate");

                                    Nanos.Instance[nanoDestinationAddress].RequestReinstate();

                                    _logger.DebugFormat(@"Message Sent: [{0}]", HexFunctions.ByteArrayToHexEncStr(message));

                                    return false;
                                }

                                // Any other reply command is logged and retried until the
                                // two-second deadline.
                                _lastError = LAST_COMMS_ERROR_TYPE.LAST_COMMS_ERROR_UNEXPECTED_RESPONSE;

                                _logger.ErrorFormat("SendMessage : Unexpected response {0} [{1}] | MacAddress = 0x{2} ({3}) | Bridge {4}",
                                    _command,
                                    _data != null ? HexFunctions.ByteArrayToHexEncStr(_data) : "(nothing)",
                                    macAddressString, macSerialNumber, ipAddressString);

                                continue;
                            }
                        }
                    }

                    // Reached only when no reply was flagged on this attempt; the short pause
                    // keeps the retry loop from spinning.
                    Thread.Sleep(12);
                }

                _logger.Debug("SendMessage : wait has expired in the processing of sending a request.");

                // Counted once per call, not once per attempt.
                if (!_replyReceived)
                {
                    _noNoReplies += 1;
                    
                    _logger.ErrorFormat(@"SendMessage {0} Message Failed : No Reply. Bridge {1} Connection State {2}. Mac Address {3} ({4}) ECN {5} noNoReplies {6}",
                                        command,
                                        BridgeIpAddress != null ? BridgeIpAddress.ToString() : "Unknown IP",
                                        NetBridge != null ? NetBridge.BridgeConnection : default(BRIDGE_CONNECTION_STATE),
                                        macAddressString,
                                        macSerialNumber,
                                        _expectedResponseTimestamp,
                                        _noNoReplies);
                }

                if (message != null)
                {
                    _logger.DebugFormat(@"Message Sent: [{0}]", HexFunctions.ByteArrayToHexEncStr(message));
                }
            }
            catch (Exception ex)
            {
                _logger.Warn("Exception in send message", ex);
            }

            return _replyReceived;
        }

        /// <summary>
        /// Writes the serial number, formatted MAC and connection state for the given address. A
        /// SqlException is logged and rethrown, so OpenChannel and the connect and disconnect
        /// handlers all see it.
        /// </summary>
        private static void UpdateStatusInDb(ulong address, BRIDGE_CONNECTION_STATE status)
        {
            try
            {
                var parameters = new[]
                {
                    new SqlParameter("@serialNumber", SqlDbType.Int)
                    {
                        Value = EUI64MAC.MacAddressToSerialNumber(address)
                    },
                    new SqlParameter("macAddress", SqlDbType.NVarChar, 32) {Value = EUI64MAC.AddressToFormattedValue(address)},
                    new SqlParameter("connectionStatus", SqlDbType.Int) {Value = (int) status}
                };

                DataProvider.ExecuteNonQuery("dm_UpdateAir24Bridge", parameters);
            }
            catch (SqlException sqlEx)
            {
                var msg = string.Format(CultureInfo.InvariantCulture,
                    "Unable to connect to the SQL Server specified in setting file while modifying status to {0} for bridge serial {1}.",
                    status, EUI64MAC.MacAddressToSerialNumber(address));
                _logger.Error(msg, sqlEx);
                throw;
            }
        }

        /// <summary>
        /// Given two hex digits per byte, this swaps the digits of each pair and then reverses the
        /// whole string, which gives the hex of the bytes in reverse order. Example: {0x12, 0x34}
        /// gives "1234", then "2143", then "3412".
        /// </summary>
        private static string ConvertNativeMacByteArrayToString(byte[] macAddress)
        {
            var strMac = HexFunctions.ByteArrayToHexEncStr(macAddress);

            var reversed = new StringBuilder();

            for (var i = 0; i < strMac.Length; i += 2)
            {
                reversed.Append(strMac[i + 1]);

                reversed.Append(strMac[i]);
            }

            return StringFunctions.Reverse(reversed.ToString());
        }

        /// <summary>
        /// Opens its own connection and reads the Air24Bridges row for the serial number; no row
        /// throws an Exception. Address columns that are null or empty give a null address. useDhcp
        /// and respondedtolastdetect are cast straight to bool, so they must not be null.
        /// </summary>
        private static void GetAirBridgeIpSettings(uint bridgeSerialNumber, out bool respondedToLastDetect, out bool useDhcp,
         out IPAddress ipAddress, out IPAddress subnet, out IPAddress gateway,
         out IPAddress staticIpAddress, out IPAddress staticSubnet, out IPAddress staticGateway)
        {
            using (var sqlConn = new SqlConnection(DataProvider.ConnectionString))
            {
                sqlConn.Open();

                using (var sqlCmd = new SqlCommand(
                    "Select ipaddress, subnet, gateway, useDhcp, staticIPAddress, staticSubnet, staticGateway, respondedtolastdetect from Air24Bridges where serialnumber = @serialNumber", sqlConn))
                {
                    sqlCmd.Parameters.Add(new SqlParameter("@serialNumber", SqlDbType.BigInt) {Value = (long) bridgeSerialNumber});

                    using (var reader = sqlCmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            ipAddress = reader["ipaddress"] != DBNull.Value && !string.IsNullOrEmpty((string)reader["ipAddress"]) ?
                                IPAddress.Parse(((string)reader["ipAddress"]).Replace(".", "")) : null;

                            subnet = reader["subnet"] != DBNull.Value && !string.IsNullOrEmpty((string)reader["subnet"]) ?
                                IPAddress.Parse(((string)reader["subnet"]).Replace(".", "")) : null;

                            gateway = reader["gateway"] != DBNull.Value && !string.IsNullOrEmpty((string)reader["gateway"]) ?
                                IPAddress.Parse(((string)reader["gateway"]).Replace(".", "")) : null;

                            staticIpAddress = reader["staticIPAddress"] != DBNull.Value && !string.IsNullOrEmpty((string)reader["staticIPAddress"]) ?
                                IPAddress.Parse(((string)reader["staticIPAddress"]).Replace(".", "")) : null;

                            staticSubnet = reader["staticsubnet"] != DBNull.Value && !string.IsNullOrEmpty((string)reader["staticsubnet"]) ?
                                IPAddress.Parse(((string)reader["staticsubnet"]).Replace(".", "")) : null;

                            staticGateway = reader["staticgateway"] != DBNull.Value && !string.IsNullOrEmpty((string)reader["staticgateway"]) ?
                                IPAddress.Parse(((string)reader["staticgateway"]).Replace(".", "")) : null;

                            useDhcp = (bool) reader["useDhcp"];

                            respondedToLastDetect = (bool) reader["respondedtolastdetect"];
                        }
                        else
                        {
                            throw new Exception("Being asked to configure an Air bridge that is unknown to the system " + bridgeSerialNumber);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Calls ReadBridgeMacAddress until it returns an address or three seconds have passed. The
        /// deadline is checked after each call, so there is always at least one call. True only if
        /// the address read equals the MAC this channel already holds.
        /// </summary>
        private bool ConfirmWeCanReadMacAddress()
        {
            var success = false;

            var tryUntil = DateTime.Now.Add(TimeSpan.FromSeconds(3));

            EUI64MAC newAddress;

            do
            {
                newAddress = ReadBridgeMacAddress();

                if (newAddress != null)
                {
                    break;
                }

                if (DateTime.Now >= tryUntil)
                {
                    break;
                }
            } while (!App.ShuttingDown);

            if (newAddress != null && newAddress.Value == _macAddress.Value)
            {
                success = true;
            }

            return success;
        }

        /// <summary>
        /// Stops the worker at its next loop check and disposes the bridge; the bridge event
        /// handlers are not detached here.
        /// </summary>
        ~AirChannel()
        {
            _runConsumeThread = false;
            if (NetBridge != null)
            {
                NetBridge.Dispose();
            }
        }

        /// <summary>
        /// Known command values are shown by name. Otherwise bits 14 and 15 choose the format: if
        /// both are clear it is a light message with the low 8 bits, else a nano message with the
        /// low 16 bits, each with bits 24 to 27. The top bit picks the wording. Example: 0x80000105
        /// gives "Light Message, No LO rel 5 R=1 0".
        /// </summary>
        private static string ParseCommand(uint possibleCommand)
        {
            string commandDescription;

            if (Enum.IsDefined(typeof (Commands), (Commands) (int) possibleCommand))
            {
                var commandName = (Commands) (int) possibleCommand;

                commandDescription = commandName.ToString();
            }
            else
            {
                if ((possibleCommand & 0x0000C000) == 0)
                {
                    commandDescription = string.Format(((possibleCommand & 0x80000000) != 0) ? "Light Message, No LO rel {0} R=1 {1}" : "Light Message, with LO rel {0} R=1 {1}", possibleCommand & 0x000000FF,
                        (possibleCommand >> 24) & 0x0F);
                }
                else
                {
                    commandDescription = string.Format(((possibleCommand & 0x80000000) != 0) ? "Nano Bss to {0} with {1}" : "Nano Message {0} with {1}",
                        possibleCommand & 0x0000FFFF,
                        (possibleCommand >> 24) & 0x0F);
                }
            }

            return commandDescription;
        }

        /// <summary>
        /// Makes up to five rounds, since tryCount++ &gt;= 4 breaks after the fifth. Each round
        /// asks for EAB_GET_EAB_ADDRESS and, if that fails, waits 200 ms and sends
        /// ReadAddressHeader. The fallback's result only decides whether to stop retrying; the
        /// address itself comes only from the first command's response, taken as the first eight
        /// bytes in reverse order. Exceptions are logged and give null.
        /// </summary>
        private EUI64MAC ReadBridgeMacAddress()
        {
            EUI64MAC actualAddress = null;

            var tryCount = 0;

            try
            {
                do
                {
                    var success = SendMessageCrc32(null, BOARD_CMD.EAB_GET_EAB_ADDRESS, null, out byte[] responseData);

                    if (!success)
                    {
                        _logger.WarnFormat(@"ReadBridgeMacAddress : Failed to send this message. Try : {0}", tryCount);

                        Thread.Sleep(200);

                        success = SendMessageCrc32(null, BOARD_CMD.ReadAddressHeader, null, out responseData);

                        if (success)
                        {
                            _logger.Info("EAB_GET_EAB_ADDRESS [-7] : have to resend because message timed out.");
                        }
                        else
                        {
                            _logger.Warn("EAB_GET_EAB_ADDRESS [-6] : give up");
                        }

                        // Only logs here; the loop condition is what ends the retries on shutdown.
                        if (App.ShuttingDown)
                        {
                            _logger.Info(@"EAB_GET_EAB_ADDRESS : Abandoned establishing mac address.  Waiting for processes to shutdown");
                        }
                    }
                    else
                    {
                        if (responseData != null)
                        {
                            actualAddress = new EUI64MAC(HexFunctions.ByteArrayToReversedHexEncStr(responseData, 8U));
                        }
                        else
                        {
                            success = false;
                        }
                    }

                    if (success)
                    {
                        break;
                    }

                    if (tryCount++ >= 4)
                    {
                        break;
                    }
                } while (!App.ShuttingDown);
            }
            catch (Exception ex)
            {
                _logger.Error("Unexpected exception in ReadBridgeMacAddress", ex);
            }

            if (actualAddress != null)
            {
                _logger.InfoFormat("ReadBridgeMacAddress Bridge connected? {0} MacAddress = {1}", BridgeIpAddress, actualAddress.FormattedValue);
            }
            else
            {
                _logger.ErrorFormat("ReadBridgeMacAddress (unknown) Bridge connected? {0}", BridgeIpAddress);
            }

            return actualAddress;
        }

        /// <summary>
        /// Stores the new MAC before raising MacChanged, so handlers see the new value on the
        /// channel. Without subscribers it returns before the database update. A null new MAC is
        /// logged and not written. Otherwise the bridge row gets the new serial number, the shared
        /// channel index and status 0.
        /// </summary>
        private void TcpBridgeMacChanged(object sender, MacAddressChangedEventArgs e)
        {

            _logger.InfoFormat("MAC changed from {0} to {1}", _macAddress != null ? _macAddress.FormattedValue : "null", e.MacAddress != null ? e.MacAddress.FormattedValue : "null");
            var oldMac = _macAddress ?? EUI64MAC.Parse("00 00 00 00 00 00 00 00");

            var newAddress = e.MacAddress;

            _macAddress = e.MacAddress;

            if (MacChanged == null)
            {
                return;
            }

            MacChanged(this, new MacChangedEventArgs(oldMac, newAddress));

            if (newAddress == null)
            {
                _logger.ErrorFormat(@"Bridge Mac Address Changed to null from {0} | Bridge Fatal Error Fired ?. Continue: returing control to caller", _macAddress);
                return;
            }

            var parameters = new SqlParameter[]
            {
                new SqlParameter("@serialNumber", SqlDbType.Int)
                {
                    Value = newAddress.SerialNumber
                },
                new SqlParameter("@serviceChannel", SqlDbType.SmallInt) {Value = _bridgeChannelIndex},
                new SqlParameter("@status", SqlDbType.Int) {Value = 0}
            };
            DataProvider.ExecuteNonQuery("dm_UpdateAir24Bridge", parameters);
        }

        /// <summary>
        /// Does nothing until the MAC is known. Writes CONNECTED to the database and then forwards
        /// the bridge as the sender; a rethrown SqlException stops the event from being forwarded.
        /// </summary>
        private void TcpBridgeBridgeConnectedEvent(object sender, EventArgs e)
        {
            if (_macAddress != null)
            {
                _logger.InfoFormat(@"Raising BridgeConnectedEvent for {0} ({1})", _macAddress.FormattedValue, _macAddress.SerialNumber);

                UpdateStatusInDb(_macAddress.Value, BRIDGE_CONNECTION_STATE.CONNECTED);

                if (OnChannelStatusChanged != null)
                {
                    OnChannelStatusChanged(sender, e);
                }
            }
        }

        /// <summary>
        /// Appends the new bytes, then cuts frames from the start of the buffer. A frame begins
        /// with byte 2 and its byte 1 gives the whole frame length. A leading byte other than 2 is
        /// dropped one at a time. Nothing is decoded until at least 5 bytes are present, and a
        /// frame longer than the buffer waits for more data. Example: [9,2,7,...] drops the 9 and
        /// then needs 7 bytes.
        /// </summary>
        private void ProcessReceivedData(byte[] receivedData)
        {
            var timeStamp = DateTime.Now;

            try
            {
                Array.Resize(ref _unprocessedReceivedData, _unprocessedReceivedData.Length + receivedData.Length);

                Array.Copy(receivedData, 0, _unprocessedReceivedData,
                    _unprocessedReceivedData.Length - receivedData.Length, receivedData.Length);

                _logger.DebugFormat(@"Received data size {0} (in data buffer to now) : unprocessed data size {1} (in message buffer to now)", receivedData.Length,
                    _unprocessedReceivedData.Length);

                while (true)
                {
                    if (_unprocessedReceivedData.Length >= 5)
                    {
                        if (_unprocessedReceivedData[0] != 2)
                        {
                            Array.Copy(_unprocessedReceivedData, 1, _unprocessedReceivedData, 0, _unprocessedReceivedData.Length - 1);

                            Array.Resize(ref _unprocessedReceivedData, _unprocessedReceivedData.Length - 1);
                        }

                        else
                        {
                            int bytesToRead = _unprocessedReceivedData[1];

                            _logger.DebugFormat(@"bytesToRead = {0}", bytesToRead);

                            if (_unprocessedReceivedData.Length >= bytesToRead)
                            {
                                _logger.DebugFormat(@"bytesInInbox = {0} (ok to decode since < bytesToRead (erm, that is correct)?", _unprocessedReceivedData.Length, bytesToRead);

                                var data = new byte[bytesToRead];

                                Array.Copy(_unprocessedReceivedData, data, bytesToRead);

                                // On true, DecodeMessage has already removed the frame itself. On
                                // false, bytesToRemove > 0 removes the whole frame, while 0 drops
                                // one byte and scans again; this also handles a length byte below
                                // 5, such as 0.
                                if (!DecodeMessage(data, timeStamp, out var bytesToRemoveFromInbox))
                                {
                                    if (bytesToRemoveFromInbox > 0)
                                    {
                                        _logger.DebugFormat(@"Error decoding message, bytesToRemoveFromInbox = {0} and message length = {1}",
                                            bytesToRemoveFromInbox, data.Length);

                                        Array.Copy(_unprocessedReceivedData, data.Length, _unprocessedReceivedData, 0,
                                            _unprocessedReceivedData.Length - data.Length);

                                        Array.Resize(ref _unprocessedReceivedData,
                                            _unprocessedReceivedData.Length - data.Length);
                                    }
                                    else
                                    {
                                        _logger.Debug(
                                            @"Removing byte from unprocessed data inbox and continue to process until we are done (bug fix)");

                                        Array.Copy(_unprocessedReceivedData, 1, _unprocessedReceivedData, 0,
                                            _unprocessedReceivedData.Length - 1);

                                        Array.Resize(ref _unprocessedReceivedData, _unprocessedReceivedData.Length - 1);
                                    }
                                }
                            }
                            else
                            {
                                _logger.Debug(@"Not enough data to decode message breaking out of decoding while loop, " +
                                              @"will leave buffer as is so we can retry when more data arrives");

                                break;
                            }
                        }
                    }

                    else
                    {
                        _logger.DebugFormat(@"Unknown number of bytes in the inbox ({0}) less than {1}", _unprocessedReceivedData.Length, 5);

                        break;
                    }
                }

                _logger.Debug(
                    @"Done processing inbox byte arrays from the nano board, leaving it in its current mess for the time being");
            }
            catch (Exception ex)
            {
                _logger.Error(@"Exception in ProcessReceivedData", ex);

                if (_unprocessedReceivedData != null)
                {
                    _logger.ErrorFormat(@"Unprocessed array length = {0}, dump (text) of data = {1}",
                        _unprocessedReceivedData.Length,
                        HexFunctions.ByteArrayToHexEncStr(_unprocessedReceivedData));

                    // After an exception the buffer is emptied, so framing starts again from the
                    // next data that arrives.
                    Array.Resize(ref _unprocessedReceivedData, 0);
                }

                if (receivedData != null)
                {
                    _logger.ErrorFormat(@"receivedData array length = {0}, dump (text) of data = {1}",
                        receivedData.Length,
                        HexFunctions.ByteArrayToHexEncStr(receivedData));
                }
            }
        }

        /// <summary>
        /// For each cached shared key, builds a message signed with that key. It is sent to the
        /// device address unless that is IPAddress.Any, and broadcast on the port from every
        /// bindable IPv4 adaptor. Example: 2 keys and 3 adaptors send up to 8 datagrams. Send
        /// errors are logged and do not stop the loop.
        /// </summary>
        private static void SetIpSettingsUdp(IPAddress currentDeviceAddress, int devicePort, UdpAirBridgeCommands command, string optionalParameters)
        {
            var sharedKeys = RemoteSharedKey.CachedAllSharedKeys;

            for (int i = 0; i < sharedKeys.Length; i++)
            {
                var sharedKey = sharedKeys[i];

                var text = CreateUpdOutboundMessage(command, optionalParameters, sharedKey);

                var bytes = Encoding.ASCII.GetBytes(text);

                var totalAdaptors = NetworkFunctions.GetListOfBindableIPV4NetworkAdaptors();

                if (!IPAddress.Any.Equals(currentDeviceAddress))
                {
                    try
                    {
                        using (var udpClient = new UdpClient(currentDeviceAddress.ToString(), devicePort))
                        {
                            udpClient.Send(bytes, bytes.Length);
                        }
                    }
                    catch (SocketException sockEx)
                    {
                        _logger.Debug("Socket exception when trying to send udp data", sockEx);
                    }
                }

                foreach (var adaptor in totalAdaptors)
                {
                    try
                    {
                        using (var cl = new UdpClient(new IPEndPoint(adaptor.IPAddress, 0)))
                        {
                            try
                            {
                                cl.Send(bytes, bytes.Length, new IPEndPoint(IPAddress.Broadcast, devicePort));
                            }
                            catch ( Exception exInner )
                            {
                                _logger.Error("Unable to send out message, attempt at UDP", exInner);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("Unable to send out message, attempt at UDP", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Uses no extra parameters and signs with the preferred shared key.
        /// </summary>
        public static string CreateUpdOutboundMessage(UdpAirBridgeCommands command)
        {
            return CreateUpdOutboundMessage(command, null);
        }

        private static string CreateUpdOutboundMessage(UdpAirBridgeCommands command, string optionalParameters)
        {
            return CreateUpdOutboundMessage(command, optionalParameters, RemoteSharedKey.PreferedValue);
        }

        /// <summary>
        /// The hash is the hex SHA-1 of the ASCII text made of key, command name, timestamp and
        /// parameters joined in that order; a null parameter string adds nothing. The timestamp is
        /// the current UTC time in ticks, written in invariant culture, and the same text goes into
        /// the message so that the receiver can compute the hash again with its key.
        /// </summary>
        private static string CreateUpdOutboundMessage(UdpAirBridgeCommands command, string optionalParameters,
            string sharedKey)
        {
            var currentDateTime = DateTime.UtcNow;

            var ticksDateTime = currentDateTime.Ticks;
            var timeStampValue = ticksDateTime.ToString(CultureInfo.InvariantCulture);

            var hashValue = HexFunctions.ByteArrayToHexEncStr(_sha1Provider.ComputeHash(Encoding.ASCII.GetBytes(sharedKey + command + timeStampValue + optionalParameters)));

            return string.Format(CultureInfo.InvariantCulture, UdpMessageCommandTemplate, command, hashValue, timeStampValue, optionalParameters);
        }

        /// <summary>
        /// Mirrors the connected handler: does nothing without a MAC, writes DISCONNECTED and
        /// forwards the event.
        /// </summary>
        private void TcpBridgeBridgeDisconnectedEvent(object sender, EventArgs e)
        {
            if (_macAddress != null)
            {
                UpdateStatusInDb(_macAddress.Value, BRIDGE_CONNECTION_STATE.DISCONNECTED);

                if (OnChannelStatusChanged != null)
                {
                    OnChannelStatusChanged(sender, e);
                }
            }
        }

        /// <summary>
        /// Returns true only for an accepted reply, which it has already removed from the buffer
        /// and signalled. Otherwise bytesToRemove tells the caller how much to drop: the whole
        /// frame for event, REI and handled OOR frames, and 0 (drop one byte) for TOT, invalid,
        /// unmatched or too-short frames. Commands from EBC upward are events; TOT moves a nano to
        /// this bridge; OOR carries link quality and the nano's bound bridge; anything else is
        /// matched as a reply.
        /// </summary>
        private bool DecodeMessage(byte[] encryptedMessageData, DateTime timeStamp, out int bytesToRemove)
        {
            bytesToRemove = 0;

            _logger.Debug(@"Entering DecodeMessage");

            if (encryptedMessageData.Length >= 5)
            {
                _logger.Debug(@"Message data head is >= message length, will inspect and (hopefully) decode");

                var msg = new MessageClass(encryptedMessageData);

                var mtype = (MESSAGE_TYPE) msg._command;

                if (msg._valid)
                {
                    _logger.Debug(@"msgClass._valid, so we believe the message to be ok, will attempt to decode");

                    if (msg._command >= (byte)MESSAGE_TYPE.EBC)
                    {
                        if (mtype == MESSAGE_TYPE.EBC)
                        {
                            _logger.Debug(@"...appears to be an EBC Bss message, will attempt to decode");
                        }
                        else if (mtype == MESSAGE_TYPE.TBC)
                        {
                            _logger.Debug(@"...appears to be an TBC BSS message, will attempt to decode");
                        }
                        else
                        {
                            _logger.Debug(@"...appears to be an other Bss message, will attempt to decode");
                        }

                        // Event data starts with an 8-byte header: the inbound timestamp at offset
                        // 0 and the outbound timestamp at offset 4; the rest is the payload.
                        if (msg._data.Length >= 8)
                        {
                            _logger.Debug(@"...got msg data head >= 8");

                            var data = new byte[msg._data.Length - 8];

                            var bss = msg._linkQuality;

                            var inboundTimestamp = ConvertUtil.ToUInt32(msg._data, 0);

                            var outboundTimestamp = ConvertUtil.ToUInt32(msg._data, 4);

                            Array.Copy(msg._data, 8, data, 0, data.Length);

                            var macValue = msg.MacValue;

                            var attributedToSerialNumber = EUI64MAC.MacAddressToSerialNumber(macValue);
                            
                            _logger.DebugFormat(
                                @"Received Message ({0}) | Received Serial : (SN : {1}) | TS {2}",
                                mtype, attributedToSerialNumber, timeStamp);

                            // Known nanos have their online countdown, heartbeat and encryption
                            // key refreshed; the event is queued whether or not the nano is known.
                            if (Nanos.Instance.ContainsKey(macValue))
                            {
                                _logger.Debug(@"macValue corresponds to a known nano");

                                if (Nanos.Instance[macValue].Type == SCD_TYPE.SCD_2_PK_READER)
                                {
                                    Nanos.Instance[macValue].SetOnlineStatusCountdown(Nanos.EasyproxNanoOnlineCountdownMaximum, timeStamp);
                                }
                                else
                                {
                                    SetRestrictedOnlineTime(macValue, timeStamp, 3U);
                                }

                                Nanos.Instance[macValue].HeartbeatReceived(bss, timeStamp);

                                Nanos.Instance[macValue].SetEncryptionKey(msg._encryptionKey);

                                _logger.DebugFormat(@"Nano {0} [{1}] Bss = {2} | CMD = {3}", Nanos.Instance[macValue].Eui64Mac.FormattedValue, Eui64MacAddress.FormattedValue, bss, msg.MessageType);
                            }

                            QueueEvent(new NanoEvent(
                                mtype, macValue, data, bss, inboundTimestamp, outboundTimestamp, msg._encryptionKey, timeStamp));
                        }

                        else
                        {
                            _logger.Warn(@"not enough data to decode Event message. message died.");

                            _lastError = LAST_COMMS_ERROR_TYPE.LAST_COMMS_ERROR_INTERNAL;
                        }

                        // Set even when the data was too short, so a bad event frame is dropped
                        // whole.
                        bytesToRemove = encryptedMessageData.Length;
                    }
                    else if (mtype == MESSAGE_TYPE.TOT)
                    {
                        _logger.Info(@"...appears to be an TOT message.");

                        //  Get the mac address of the TOT
                        var macValue = msg.MacValue;

                        //  Is the Mac Address for the TOT a known Nano ?
                        if (Nanos.Instance.ContainsKey(macValue))
                        {
                            if (_macAddress != null)
                            {
                                _logger.WarnFormat("Changing the TOT to this bridge for mac {0} at timestamp {1}", macValue, timeStamp);

                                // When the nano object does not accept the bridge change, the
                                // database row is pointed at this bridge's serial number directly.
                                if (!Nanos.Instance[macValue].ChangeBridge(_macAddress.Value, false))
                                {
                                    var sqlParams = new SqlParameter[2];

                                    sqlParams[0] = new SqlParameter("@serialNumber", SqlDbType.Int);

                                    sqlParams[1] = new SqlParameter("@serviceChannel", SqlDbType.Int);

                                    sqlParams[0].Value = (int) EUI64MAC.MacAddressToSerialNumber(macValue);

                                    sqlParams[1].Value = (int) _macAddress.SerialNumber;

                                    DataProvider.ExecuteNonQuery(@"UPDATE Nano SET serviceChannel = @serviceChannel WHERE Serial_NO = @serialNumber", sqlParams);
                                }
                            }
                        }
                    }

                    else if (mtype == MESSAGE_TYPE.REI)
                    {
                        _logger.Info(@"...appears to be an REI message.");

                        bytesToRemove = encryptedMessageData.Length;

                        return false;
                    }

                    else
                    {
                        _logger.Debug(@"...appears to be an other RF message, will process as reply to originating message.");

                        if (mtype != MESSAGE_TYPE.OOR)
                        {
                            _logger.Debug(@"...temporary spot for RF parser");

                            // A frame is taken as the reply only if it comes from the current
                            // destination and its inbound timestamp equals the pending,
                            // non-sentinel expected timestamp.
                            if (_messageDestinationMacAddress == msg.MacValue)
                            {
                                _logger.Debug(@"Message destination address <> msg.MacValue");

                                if (_expectedResponseTimestamp != 0xFFFFFFFFFFFFFFFF && 
                                    _expectedResponseTimestamp == msg.InboundTimestamp)
                                {
                                    _len = msg._len;

                                    _command = msg._command;

                                    _logger.DebugFormat(@"msg Len = {0}", _len);

                                    _lastValidResponseTimestamp = _expectedResponseTimestamp;

                                    // Reset at once, so a repeat of the same reply no longer
                                    // matches and cannot be taken twice.
                                    _expectedResponseTimestamp = 0xFFFFFFFFFFFFFFFF;

                                    _data = (byte[]) msg._data.Clone();

                                    _replyReceived = true;

                                    // The frame is removed here because ProcessReceivedData
                                    // removes nothing when this method returns true.
                                    Array.Copy(_unprocessedReceivedData,
                                        encryptedMessageData.Length,
                                        _unprocessedReceivedData, 0, _unprocessedReceivedData.Length - encryptedMessageData.Length);

                                    Array.Resize(ref _unprocessedReceivedData, _unprocessedReceivedData.Length - encryptedMessageData.Length);

                                    // Signalled only after the command, length and payload are
                                    // stored, so the woken sender reads the complete reply.
                                    _readEvent.Set();

                                    _logger.DebugFormat("_unprocessedReceivedData.Length {0}", _unprocessedReceivedData.Length);

                                    _logger.DebugFormat(
                                             @"Response reply successfully considered!! Outbound | Inbound ECN = {0} | Mtype = {1} | MType reply = {2}",
                                            _lastValidResponseTimestamp, _command, msg.MessageType);

                                    if (Nanos.Instance.ContainsKey(msg.MacValue))
                                    {
                                        if (Nanos.Instance[msg.MacValue].Type == SCD_TYPE.SCD_2_PK_READER)
                                        {
                                            Nanos.Instance[msg.MacValue].
                                                SetOnlineStatusCountdown(Nanos.EasyproxNanoOnlineCountdownMaximum, timeStamp);
                                        }
                                        else
                                        {
                                            SetRestrictedOnlineTime(msg.MacValue, timeStamp, 3U);
                                        }

                                        Nanos.Instance[msg.MacValue].HeartbeatReceived(msg._linkQuality, timeStamp);
                                    }
                                    
                                    return true;
                                }

                                _logger.Warn(@"...however, the message does not appear to be a response");

                                // Logs an extra error when no request is waiting and the timestamp
                                // differs from the last valid one, or when it is newer than
                                // expected, or more than 1000 older. Example: expected 5000 and
                                // inbound 3500 differ by 1500, so it logs.
                                if ((_expectedResponseTimestamp == 0xFFFFFFFFFFFFFFFF &&
                                        (msg.InboundTimestamp != _lastValidResponseTimestamp))
                                    || (msg.InboundTimestamp > _expectedResponseTimestamp ||
                                        (_expectedResponseTimestamp != 0xFFFFFFFFFFFFFFFF &&
                                         ((_expectedResponseTimestamp - msg.InboundTimestamp) > 1000))))
                                {
                                    _logger.ErrorFormat(
                                        @"...message date mismatch.  Expected ({0}) to be both greater than ({1}) and less than 1000 milliseconds {2}  from last valid time ({3}).",
                                        _expectedResponseTimestamp, msg.InboundTimestamp, _expectedResponseTimestamp == 0xFFFFFFFFFFFFFFFF, _lastValidResponseTimestamp);
                                }
                            }
                            _logger.WarnFormat(@"Received from {0} (sn : {1}) | sent to {2} (sn : {3}) | ECN expected {4} | ECN {5}",
                                    EUI64MAC.AddressToFormattedValue(msg.MacValue), EUI64MAC.MacAddressToSerialNumber(msg.MacValue)
                                ,  EUI64MAC.AddressToFormattedValue(_messageDestinationMacAddress), EUI64MAC.MacAddressToSerialNumber(_messageDestinationMacAddress)
                                ,_expectedResponseTimestamp
                                ,msg.InboundTimestamp);
                        }
                        else
                        {
                            _logger.Debug(@"Time of Flight message to clear message buffer");

                            try
                            {
                                var macValue = msg.MacValue;

                                if (Nanos.Instance.ContainsKey(macValue))
                                {
                                    _logger.DebugFormat("Bss = {0} Serial no {1} Using Bridge {2} ({3})",
                                        msg._linkQuality, EUI64MAC.MacAddressToSerialNumber(macValue),
                                        (Eui64MacAddress == null) ? "not found!" : Eui64MacAddress.SerialNumber.ToString(CultureInfo.InvariantCulture)
                                        , (Eui64MacAddress == null) ? "not found!": Eui64MacAddress.FormattedValue);
                                    if (Eui64MacAddress != null)
                                    {
                                        SignalStrengthStats.SubmitSample(EUI64MAC.MacAddressToSerialNumber(macValue), msg._linkQuality,
                                            Eui64MacAddress.SerialNumber, timeStamp);
                                    }

                                    // get bound device from the nano
                                    if (msg._data != null && msg._data.Length == 8)
                                    {
                                        var bindAddress = MessageClass.ConvertMacArrayToValue(msg._data);

                                        Nanos.Instance[macValue].ActualBoundBridge = bindAddress; 

                                        var usedBridgeAddress = Nanos.Instance[macValue].UsingAirChannel.Eui64MacAddress.Value;

                                        if (bindAddress != usedBridgeAddress)
                                        {
                                            var nanoSerialNumber = Nanos.Instance[macValue].Eui64Mac.SerialNumber;

                                            if (AirChannels.Instance.ContainsKey(bindAddress))
                                            {
                                                _logger.WarnFormat(
                                                    @"Migrating nano {0} from bridge {1} to bridge {2}",
                                                    Nanos.Instance[macValue].Eui64Mac.SerialNumber,
                                                    EUI64MAC.MacAddressToSerialNumber(bindAddress),
                                                    EUI64MAC.MacAddressToSerialNumber(usedBridgeAddress));

                                                Nanos.Instance[macValue].UsingAirChannel = AirChannels.Instance[bindAddress];

                                                RemovePendingRebinds(nanoSerialNumber);
                                            }

                                            else
                                            {
                                                _logger.WarnFormat(
                                                    @"Nano tried to migrate to bridge {0} but we do not know about it yet, nano {1}",
                                                    EUI64MAC.MacAddressToSerialNumber(bindAddress), nanoSerialNumber);
                                            }
                                        }
                                    }

                                    Nanos.Instance[macValue].SetEncryptionKey(msg._encryptionKey);

                                    Nanos.Instance[macValue].ProcessBss(msg._linkQuality, _macAddress.Value);
                                }

                                // Set only when no exception occurred; after an exception the
                                // caller drops a single byte instead.
                                bytesToRemove = encryptedMessageData.Length;
                            }
                            catch (Exception ex)
                            {
                                _logger.Error(@"Exception processing Time of Flight message", ex);
                            }
                        }
                    }                      
                }                   

                else
                {
                    _logger.Debug(@"Message doesn't look valid, won't decode it right now");
                }
            }

            return false;
        }

        /// <summary>
        /// The wake time is timeStamp plus maximumWakeTime minus now. Example: a timestamp 1 s ago
        /// with a maximum of 3 gives 2 s, which is below the limit, so the online countdown is set
        /// and the asleep countdown becomes 60 for low-power nanos or the maximum otherwise. The
        /// nano must exist in Nanos.Instance; the callers in this class check that first.
        /// </summary>
        public static void SetRestrictedOnlineTime(ulong nanoAddress, DateTime timeStamp, uint maximumWakeTime)
        {
            var serialNumber = EUI64MAC.MacAddressToSerialNumber(nanoAddress);

            var wakeTime = timeStamp.AddSeconds(Convert.ToDouble(maximumWakeTime)) - DateTime.Now;

            if (wakeTime.TotalSeconds < (double) Nanos.EasyproxNanoOnlineCountdownMaximum)
            {
                Nanos.Instance[nanoAddress].SetOnlineStatusCountdown(maximumWakeTime, timeStamp);
                Nanos.Instance[nanoAddress].AsleepStatusCountdown = Nanos.Instance[nanoAddress].LowPowerMode ? 60U : Nanos.EasyproxNanoAsleepCountdownMaximum; 
            }
            else
            {
                _logger.WarnFormat("Not setting nano {1} to online for {0} seconds as it exceed maximum allowable", wakeTime.TotalSeconds, serialNumber);
            }
        }

        private void QueueEvent(NanoEvent newNanoEvent)
        {
            if (newNanoEvent == null)
            {
                throw new ArgumentNullException(@"newNanoEvent", @"Object passed to AirChannel.QueueEvent is null");
            }

            _nanoEvents.Enqueue(newNanoEvent);

            try
            {
                // The signal is set only while the worker is Running. While it is blocked in
                // WaitAny it is drained instead when its 250 ms wait times out.
                if (_consumeNanoEventsQueueWorkerThread.ThreadState == ThreadState.Running)
                {
                    _syncThreadEvents.NewItemEvent.Set();
                }
            }
            catch (ObjectDisposedException ex)
            {
                _logger.Info("object that was disposed of while we were trying to use it", ex);
            }
        }

        /// <summary>
        /// Database errors are logged and not passed on, so a nano migration still completes.
        /// </summary>
        private static void RemovePendingRebinds(uint serialNo)
        {
            try
            {
                var parameters = new[]
                {
                    new SqlParameter("@nanoSerialNumber", SqlDbType.Int) {Value = Convert.ToUInt32(serialNo)}
                };

                DataProvider.ExecuteNonQuery("up_RemoveNanoFromPendingBridgeRebind", parameters);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Wakes on a signal or every 250 ms and stops on shutdown, when WaitAny returns index 1,
        /// or when the flag is cleared. Events are raised in arrival order and only while the
        /// bridge is connected. An exception from a handler is logged and followed by a 250 ms
        /// pause; the event that caused it has already been dequeued and is not raised again.
        /// </summary>
        private void ConsumeNanoEventsQueueWorker()
        {
            while ((!App.ShuttingDown) && 
                   (WaitHandle.WaitAny(_syncThreadEvents.EventArray, 250, false) != 1) && _runConsumeThread)
            {
                try
                {
                    if (_nanoEvents.Count <= 0)
                    {
                        continue;
                    }

                    while ((_nanoEvents.Count > 0) && (_runConsumeThread) && IsConnected)
                    {
                        if (App.ShuttingDown)
                        {
                            return;
                        }

                        var residentNanoEvent = _nanoEvents.Dequeue();

                        if (OnRxMessage != null)
                        {
                            OnRxMessage(this, new Net2NanoMessageEventArgs(residentNanoEvent));
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(@"Error in processing message queue", ex);

                    App.SafeSleep(250);
                }
            }

            //have been signal to shut-down thread

            _logger.Info(@"Exiting ConsumeNanoEventsQueueWorker Thread");
        }
    } 
}
