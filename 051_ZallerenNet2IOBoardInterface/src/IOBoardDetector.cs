/*
 * Finds IO boards on the local network over UDP and keeps a per-MAC record of which boards have
 * answered and what address settings they reported. Start runs Init only while no listener is
 * active. Init lists the bindable IPv4 adaptors, binds a receive socket on port 5001, starts a
 * background thread that drains the queue of received datagrams, and arms a 30-second timer that
 * broadcasts wake-up and who's-there requests to port 5000. Each received datagram is parsed for
 * IM_HERE replies, merged into DetectResponses under RequestDetectLock, and answered with shut-up
 * messages sent straight to each reporting board. Callers mark records as unanswered with
 * RequestDetect, wait, then read them back through DidIOBoardRespond or DetectedIOBoards, and
 * CeaseProcessingDetectResponses shuts the whole cycle down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;

using log4net;

namespace Zalleren.Net2.IOBoardInterface
{
    public static class IOBoardDetector
    {
        /// <summary>
        /// A reply is the Net10 and IM_HERE wrappers around exactly 62 uppercase hex characters.
        /// The opening tags take 16 characters, so the payload sits at offsets 16 to 77 of each
        /// match, which is what the Substring offsets in ParseDetectResponse rely on. Lowercase hex
        /// does not match.
        /// </summary>
        private const string PatternImHere = @"<Net10><IM_HERE>[0123456789ABCDEF]{62}</IM_HERE></Net10>";

        #region Private Members

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Armed in Init to fire HandleHailCounterTimer at once and then every 30 seconds; disposed
        /// in Stop.
        /// </summary>
        private static Timer HailCounterTimer;
        /// <summary>
        /// Hail broadcasts still to send. It is set to 3 by Init and whenever a new board is
        /// stored, and it drops by one after each broadcast, so broadcasting pauses after three
        /// rounds in which no new board appears.
        /// </summary>
        private static int HailCounter;
        /// <summary>
        /// Guards DetectResponses and serialises RequestDetect, CeaseProcessingDetectResponses and
        /// the merge step in ProcessDetectResponse.
        /// </summary>
        private static readonly object RequestDetectLock;
        /// <summary>
        /// Keyed by MAC. It is null until the first Init and is replaced with a new empty
        /// dictionary every time Init runs.
        /// </summary>
        private static Dictionary<MACAddress, DetectResponseRecord> DetectResponses;
        /// <summary>
        /// True from Init until the first datagram that yields at least one parsed reply. While it
        /// is true, each hail round sends wake-up messages before the who's-there messages.
        /// </summary>
        private static bool WakeUpDevices;

        /// <summary>
        /// Set by BeginListening and cleared by Stop. Start uses it to decide whether Init is
        /// needed, and the receive callback posts another receive only while it is true.
        /// </summary>
        private static bool ListenerActive;
        /// <summary>
        /// Keeps the processing thread looping. Only CeaseProcessingDetectResponses clears it; Stop
        /// does not.
        /// </summary>
        private static bool _processDetectResponses;

        /// <summary>
        /// Filled in Init; each hail round sends one message per shared key on each of these
        /// adaptors.
        /// </summary>
        private static List<NetworkAdaptor> NetworkAdaptors;

        /// <summary>
        /// The single SocketAsyncEventArgs reuses this 1024-byte buffer for every receive, so each
        /// datagram is copied out before the next receive is posted.
        /// </summary>
        private static byte[] _rxBuffer;
        private static Socket _rxSocket;
        private static IPEndPoint _rxLocalEndPoint;
        private static SocketAsyncEventArgs _rxSocketEventArgs;
        /// <summary>
        /// Hands datagrams from the socket callback (producer) to the processing thread (consumer);
        /// every access goes through _rxMsgQueueLock.
        /// </summary>
        private static Queue<byte[]> _udpRxMessageQueue;
        private static object _rxMsgQueueLock;

        #endregion //Private Members

        #region Public Members

        /// <summary>
        /// 12000 ms. The test methods wait the same time after a detect request, which covers the
        /// 11-second pause that follows a wake-up round.
        /// </summary>
        public const int SleepAfterDetectRequest = 12000;

        /// <summary>
        /// Setting: where the wake-up and detect requests go (UDP port 5000); the broadcast
        /// address unless set otherwise.
        /// </summary>
        public static IPAddress DetectAddress = IPAddress.Broadcast;

        #endregion //Public Members

        #region Constructors

        /// <summary>
        /// Creates only the locks and the queue, which Stop and RequestDetect may touch before any
        /// Init; sockets, timer, adaptors and the response dictionary are created by Init.
        /// </summary>
        static IOBoardDetector()
        {
            RequestDetectLock = new object();

            _rxMsgQueueLock = new Object();
            _udpRxMessageQueue = new Queue<byte[]>();
        }

        private static void AddNewRxMsg(byte[] rawMessage)
        {
            // Runs on the socket callback thread; the lock keeps Enqueue from racing with Dequeue
            // on the processing thread.
            lock (_rxMsgQueueLock)
            {
                _udpRxMessageQueue.Enqueue(rawMessage);
            }
        }

        private static bool TryGetNextRxMsg(ref byte[] rawMessage)
        {
            // Returns true with the oldest datagram, or false with rawMessage unchanged when the
            // queue is empty. The Count check and the Dequeue sit under one lock, so no other
            // consumer can empty the queue in between.
            lock (_rxMsgQueueLock)
            {
                if (_udpRxMessageQueue.Count > 0)
                {
                    try
                    {
                        rawMessage = _udpRxMessageQueue.Dequeue();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        // This _shouldn't_ happen: we've already checked that there's at least 1 message in the queue.
                        _logger.Info("TryGetNextRxMsg(): Failed to dequeue a message.");
                        return false;
                    }
                }
            }

            return false;
        }

        #endregion //Constructors

        #region Private Methods

        private static void Init()
        {
            // Order matters here. The dictionary must exist before BeginListening starts the
            // thread that merges into it, and the timer is armed last so the first hail (due at
            // once) goes out after the receive socket is bound. Running Init again, as Start does
            // after Stop, replaces DetectResponses and drops every earlier record.
            NetworkAdaptors = NetworkFunctions.GetListOfBindableIPV4NetworkAdaptors();
            DetectResponses = new Dictionary<MACAddress, DetectResponseRecord>();
            WakeUpDevices = true;
            BeginListening();
            HailCounter = 3;
            HailCounterTimer = new Timer(new TimerCallback(HandleHailCounterTimer));
            HailCounterTimer.Change(0, 30000);
        }

        /// <summary>
        /// Starts the service. (<see cref="Init"/> is only executed once.)
        /// </summary>
        private static void Start()
        {
            // ListenerActive is false both before the first start and after Stop, so a stopped
            // detector is fully re-initialised here.
            if (!ListenerActive)
            {
                _logger.Info("Entering 'IOBoardDetector'...");
                Init();
            }
        }

        private static void Stop()
        {
            if (_rxSocket != null)
            {
                // ListenerActive is cleared before closing so that the callback's finally block,
                // which may run when the socket closes, does not post another receive.
                ListenerActive = false;
                try
                {
                    _rxSocket.Close();
                }
                catch (SocketException)
                {
                    // Ignore the exception that happens when the socket is still in use.
                    _logger.Debug("Failed to close the detector listener socket - possibly still in use");
                }
            }

            if (HailCounterTimer != null)
            {
                HailCounterTimer.Dispose();
            }

            // Drops datagrams not yet processed, so a later start does not handle replies left
            // over from this run.
            _udpRxMessageQueue.Clear();

            _logger.Info("Exiting 'IOBoardDetector'.");
        }

        private static void BeginListening()
        {
            _processDetectResponses = true;
            ListenerActive = true;

            _logger.Info("Starting response processing...");
            // Polls the queue every 4 ms and handles at most one datagram per pass, which caps
            // processing at about 250 datagrams a second. The background flag lets the process
            // exit while this loop is still running.
            ThreadStart t = delegate
            {
                while (_processDetectResponses)
                {
                    ProcessDetectResponse();
                    Thread.Sleep(4);
                }
            };
            new Thread(t) { IsBackground = true }.Start();

            // Replies arrive on port 5001 on any local address, while requests go out on port
            // 5000. ReuseAddress is set before Bind so that other sockets can share the port.
            _rxLocalEndPoint = new IPEndPoint(IPAddress.Any, 5001);
            _rxSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            _rxSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _rxSocket.Bind(_rxLocalEndPoint);

            _rxBuffer = new byte[1024];
            _rxSocketEventArgs = new SocketAsyncEventArgs();
            _rxSocketEventArgs.SetBuffer(_rxBuffer, 0, 1024);
            _rxSocketEventArgs.Completed += new EventHandler<SocketAsyncEventArgs>(IOBoardDetectorReceiveComplete);
            // ReceiveAsync returns false when it completes synchronously. In that case Completed
            // is not raised, so the handler has to be called directly.
            if (!_rxSocket.ReceiveAsync(_rxSocketEventArgs))
            {
                IOBoardDetectorReceiveComplete(_rxSocket, _rxSocketEventArgs);
            }

            _logger.Info("Response processing started...");
        }

        private static void IOBoardDetectorReceiveComplete(Object sender, SocketAsyncEventArgs e)
        {
            // On any socket error the handler returns without posting a new receive. Listening
            // then ends until BeginListening runs again.
            if (e.SocketError != SocketError.Success)
            {
                return;
            }

            try
            {
                //do something with received data & complete the initial post
                if (e.BytesTransferred > 0)
                {
                    // The bytes are copied out because the same buffer takes the next datagram as
                    // soon as the receive below is posted.
                    byte[] msg = new byte[e.BytesTransferred];
                    Array.Copy(e.Buffer, e.Offset, msg, 0, e.BytesTransferred);

                    if (msg.Length > 0)
                    {
                        AddNewRxMsg(msg);
                    }
                }
            }
            catch (ObjectDisposedException ex)
            {
                // This gets thrown when we kill off the socket... just handle it
                _logger.Info("IOBoardDetector ReceiveCallback socket was closed while trying to receive data");
            }
            catch (Exception ex)
            {
                _logger.Error("IOBoardDetector ReceiveCallback", ex);
            }
            finally
            {
                //Get Set to Receive the next message
                if (ListenerActive && !_rxSocket.ReceiveAsync(e))
                {
                    IOBoardDetectorReceiveComplete(sender, e);
                }
            }
        }

        private static void ProcessDetectResponse()
        {
            if (!_processDetectResponses)
            {
                return;
            }

            byte[] rawMessage = null;
            Dictionary<MACAddress, DeviceV4IPInfo> recentDetectResponses;
            if (TryGetNextRxMsg(ref rawMessage))
            {
                // The datagram is decoded as ASCII; one datagram may hold several IM_HERE replies.
                string msgString = Encoding.ASCII.GetString(rawMessage);
                _logger.InfoFormat("Detect response received: {0}", msgString);

                recentDetectResponses = ParseDetectResponse(msgString);

                // The first datagram that yields any reply turns wake-up broadcasts off for the
                // rest of this run; Init turns them back on.
                if (recentDetectResponses.Count > 0)
                {
                    WakeUpDevices = false;
                }

                // This lock has no braces and covers only the foreach. The shut-up messages below
                // go out after the lock is released, so readers of DetectResponses are not held up
                // by their 25 ms pauses.
                lock (RequestDetectLock)
                foreach (KeyValuePair<MACAddress, DeviceV4IPInfo> kvp in recentDetectResponses)
                {
                    if (!DetectResponses.ContainsKey(kvp.Key)) // new response
                    {
                        DetectResponseRecord rspRec = new DetectResponseRecord(kvp.Key)
                        {
                            IpInfo = kvp.Value,
                            Responded = true,
                            DhcpEnabled = kvp.Value.DHCPEnabled
                        };

                        // A board not yet in the dictionary restarts the hail countdown, so three
                        // more broadcast rounds go out in search of further boards.
                        HailCounter = 3;
                        DetectResponses.Add(kvp.Key, rspRec);

                        _logger.InfoFormat("Stored {0} IP Info: {1} Active: {2}", kvp.Key.FormattedValue, rspRec.IpInfo.IpAddress, rspRec.Responded);
                    }
                    else // we've already reported on this IO module - update its status
                    {
                        // Known boards, including records that RequestDetect(mac) created without
                        // IpInfo, are refreshed in place and marked as answered.
                        DetectResponses[kvp.Key].Responded = true;
                        DetectResponses[kvp.Key].DhcpEnabled = kvp.Value.DHCPEnabled;
                        DetectResponses[kvp.Key].IpInfo = kvp.Value;
                        _logger.InfoFormat("Updated {0} IP Info: {1} Active: {2}", kvp.Key.FormattedValue, DetectResponses[kvp.Key].IpInfo.IpAddress, DetectResponses[kvp.Key].Responded);
                    }
                }
                // Every board in this datagram, new or known, is sent the shut-up messages.
                SendOutboundShutUpMessages(recentDetectResponses);
            }
        }

        private static Dictionary<MACAddress, DeviceV4IPInfo> ParseDetectResponse(string sData)
        {
            Dictionary<MACAddress, DeviceV4IPInfo> IpInfo = new Dictionary<MACAddress, DeviceV4IPInfo>();

            foreach (Match m in Regex.Matches(sData, PatternImHere))
            {
                string rxDetectString = m.ToString();
                // Offsets count from the start of the match. Offset 16 is just past the opening
                // tags, so characters 16 to 27 are the 12-hex-digit MAC.
                MACAddress detectedMac = new MACAddress(rxDetectString.Substring(16, 12));

                // If a MAC appears twice in one datagram, only its first reply is kept.
                if (!IpInfo.ContainsKey(detectedMac))
                {
                    // Extract the devices IP address info
                    byte[] IPAddr = new byte[8];

                    // The current IP is the 8 hex characters at offsets 28 to 35. They are turned
                    // into ASCII bytes for the byte-array overload of GetIPAddress; the other
                    // fields use the string overload.
                    System.Text.Encoding.ASCII.GetBytes(rxDetectString.Substring(28, 8), 0, 8, IPAddr, 0);

                    // Each later field is 8 hex characters: subnet at 36, gateway at 44, static IP
                    // at 52, static subnet at 60 and static gateway at 68. A 2-character flag at
                    // 76 means DHCP only when it is exactly 01, and it ends at 77, which is 16 +
                    // 62 - 1.
                    DeviceV4IPInfo dev = new DeviceV4IPInfo()
                    {
                        IpAddress = IPAddress.Parse(NetworkFunctions.GetIPAddress(IPAddr)),
                        Subnet = IPAddress.Parse(NetworkFunctions.GetIPAddress(rxDetectString.Substring(36, 8))),
                        Gateway = IPAddress.Parse(NetworkFunctions.GetIPAddress(rxDetectString.Substring(44, 8))),
                        StaticIpAddress = IPAddress.Parse(NetworkFunctions.GetIPAddress(rxDetectString.Substring(52, 8))),
                        StaticSubnet = IPAddress.Parse(NetworkFunctions.GetIPAddress(rxDetectString.Substring(60, 8))),
                        StaticGateway = IPAddress.Parse(NetworkFunctions.GetIPAddress(rxDetectString.Substring(68, 8))),
                        DHCPEnabled = (rxDetectString.Substring(76, 2) == "01")
                    };

                    IpInfo.Add(detectedMac, dev);
                }
            }

            return IpInfo;
        }
        #endregion //Private Methods

        #region Detection Wakeup Methods

        private static void HandleHailCounterTimer(object stateinfo)
        {
            // Runs on a thread-pool thread every 30 s. With HailCounter at 3, the calls at 0, 30
            // and 60 s broadcast, and later calls do nothing until a new board resets the count.
            // Exceptions are logged so that the timer keeps firing.
            try
            {
                if (HailCounter >= 1)
                {
                    BroadcastOutboundDetectMessages(WakeUpDevices);
                    HailCounter -= 1;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("HandleHailCounterTimer", ex);
            }
        }

        /// <summary>
        /// Returns the live dictionary itself. It is null before the first Init and a new object
        /// after each restart.
        /// </summary>
        public static Dictionary<MACAddress, DetectResponseRecord> DetectedIOBoards => DetectResponses;

        /// <summary>
        /// Check if a module has been detected on the network with a specified MAC Address
        /// </summary>
        /// <param name="macAddress">Detected MAC Address of the unit</param>
        /// <returns>IO Module exists on the network</returns>
        public static bool DidIOBoardRespond(MACAddress macAddress)
        {
            DetectResponseRecord detectedResponseRecord;
            return DidIOBoardRespond(macAddress, out detectedResponseRecord);
        }

        /// <summary>
        /// Check if a module has been detected on the network with a specified MAC Address
        /// </summary>
        /// <param name="macAddress">Detected MAC Address of the unit</param>
        /// <param name="detectedResponseRecord">Outputs the DetectResponseRecord if it exists, allowing for a single method call to get the responded and ipInfo.</param>
        /// <returns>IO Module exists on the network</returns>
        public static bool DidIOBoardRespond(MACAddress macAddress, out DetectResponseRecord detectedResponseRecord)
        {
            // There are three outcomes. An unknown MAC gives false and a warning; a known MAC with
            // Responded false gives false and a null record; Responded true gives true and the
            // record.
            bool result = false;
            detectedResponseRecord = null;
            // This lock has no braces and covers the whole if/else, so the key lookup and the read
            // of Responded happen under one lock.
            lock (RequestDetectLock)
            if (DetectResponses.ContainsKey(macAddress))
            {
                result = DetectResponses[macAddress].Responded;
                if (result)
                {
                    _logger.InfoFormat("{0} responded.", macAddress.FormattedValue);
                    detectedResponseRecord = DetectResponses[macAddress]; // If result is true then we found a record and can set it.
                }
                else
                {
                    _logger.InfoFormat("{0} has not responded.", macAddress.FormattedValue);
                }
            }
            else
            {
                _logger.WarnFormat("Module MAC: {0} does not exist on this network.", macAddress.FormattedValue);
            }
            return result;
        }

        /// <summary>
        /// Attempts to wake up a specific IO board on the network. If the
        /// detector hasn't been started yet it will start it
        /// </summary>
        /// <param name="macAddress">MAC Address of the unit to wake up</param>
        private static void RequestDetect(MACAddress macAddress)
        {
            // Resetting Responded means only a reply that arrives after this call makes
            // DidIOBoardRespond true. If the detector is stopped, Start below runs Init, which
            // replaces the dictionary, so the record set here is discarded and the board reappears
            // only once it replies.
            lock (RequestDetectLock)
            {
                _logger.Info("Detect Request made:");

                // DetectResponses is null before the first Init. In that case no record is made,
                // and Start creates the dictionary.
                if (DetectResponses != null)
                {
                    if (DetectResponses.ContainsKey(macAddress))
                    {
                        _logger.InfoFormat("Detect Request - Mac Address Exists.  Mac Address: {0} is now active.", macAddress.FormattedValue);
                        DetectResponses[macAddress].Responded = false;
                    }
                    else
                    {
                        _logger.InfoFormat("Detect Request - Mac Address does not exist.  Mac Address: {0} is now active.", macAddress.FormattedValue);

                        DetectResponseRecord newResponseRecord = new DetectResponseRecord(macAddress)
                        {
                            Responded = false
                        };

                        DetectResponses.Add(macAddress, newResponseRecord);
                    }
                }
                Start();
                // Needed when Start finds the listener already active and skips Init, since
                // BeginListening would otherwise have set this flag.
                _processDetectResponses = true;
            }
        }

        /// <summary>
        /// Attempts to wake up all IO boards on the network. If the
        /// detector hasn't been started yet it will start it
        /// </summary>
        public static void RequestDetect()
        {
            // An event row is written on every call, before the lock is taken, whether or not the
            // detector is already running.
            DataProvider.ExecuteNonQuery("INSERT INTO tbl_EventActivity (eventDate, eventSourceType, eventSourceID, eventType, eventMessage) VALUES(getDate(), 0, NULL, 999, 'Request service BOARDDETECTOR to detect')");

            lock (RequestDetectLock)
            {
                _logger.Info("Detect Request made");

                if (DetectResponses != null)
                {
                    // Clears every answer, so each board must reply again before DidIOBoardRespond
                    // reports it.
                    foreach (DetectResponseRecord d in DetectResponses.Values)
                    {
                        d.Responded = false;
                    }
                }
                Start();
            }
        }

        public static void CeaseProcessingDetectResponses()
        {
            // Stop runs first, and then the flag is cleared so the processing thread leaves its
            // loop within about 4 ms. Both steps run under the lock, so a concurrent RequestDetect
            // cannot restart the detector between them.
            lock (RequestDetectLock)
            {
                Stop();
                _processDetectResponses = false;
            }
        }

        private static void BroadcastOutboundDetectMessages(bool sendWakeup)
        {
            // The wake-up round sends one message per cached shared key on every non-loopback
            // adaptor. It then pauses 11 s before the who's-there round, so a hail with wake-ups
            // on takes more than 11 s.
            if (sendWakeup)
            {
                string[] allSharedKeys = RemoteSharedKey.CachedAllSharedKeys;
                for (int i = 0; i < allSharedKeys.Length; i++)
                {
                    byte[] wakeupMessage = CreateWakeUpMessage(allSharedKeys[i]);
                    foreach (NetworkAdaptor na in NetworkAdaptors)
                    {
                        if (!IPAddress.IsLoopback(na.IPAddress))
                        {
                            UdpClient client = null;
                            try
                            {
                                // Binding to the adaptor's address sends the broadcast out through
                                // that adaptor. A new client is created and disposed for each
                                // send.
                                client = new UdpClient(new IPEndPoint(na.IPAddress, 5000));
                                client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                                client.EnableBroadcast = true;
                                client.Send(wakeupMessage, wakeupMessage.Length, new IPEndPoint(DetectAddress, 5000));
                            }
                            catch (Exception ex)
                            {
                                _logger.Error("WakeupMessage", ex);
                            }
                            finally
                            {
                                client?.Dispose();
                            }
                        }
                        // The 25 ms pause follows every adaptor, loopback ones included. For
                        // example, 2 keys and 3 adaptors give 6 pauses, or 150 ms per round.
                        Thread.Sleep(25);
                    }
                }
                Thread.Sleep(11000);
            }

            // Runs on every hail, whether or not wake-ups were sent, with the same key, adaptor
            // and pause pattern.
            string[] allSharedKeysInclSystems = RemoteSharedKey.CachedAllSharedKeys;
            for (int i = 0; i < allSharedKeysInclSystems.Length; i++)
            {
                byte[] wakeupMessage = CreateWhosThereMessage(allSharedKeysInclSystems[i]);
                foreach (NetworkAdaptor na in NetworkAdaptors)
                {
                    if (!IPAddress.IsLoopback(na.IPAddress))
                    {
                        UdpClient client = null;
                        try
                        {
                            client = new UdpClient(new IPEndPoint(na.IPAddress, 5000));
                            client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                            client.EnableBroadcast = true;
                            client.Send(wakeupMessage, wakeupMessage.Length, new IPEndPoint(DetectAddress, 5000));
                        }
                        catch (Exception ex)
                        {
                            _logger.Error("WhosThereMessage", ex);
                        }
                        finally
                        {
                            client?.Dispose();
                        }
                    }
                    Thread.Sleep(25);
                }
            }
        }

        private static void SendOutboundShutUpMessages(Dictionary<MACAddress, DeviceV4IPInfo> devicesInfo)
        {
            // The messages are built once per datagram, one per cached shared key. Each board in
            // devicesInfo gets all of them in order, 25 ms apart.
            List<byte[]> messages = CreateShutUpMessages();
            foreach (KeyValuePair<MACAddress, DeviceV4IPInfo> kvp in devicesInfo)
            {
                UdpClient client = new UdpClient();

                try
                {
                    client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                    // Connect only fixes the default destination of this UDP socket: port 5000 at
                    // the board's reported current IP.
                    client.Connect(kvp.Value.IpAddress, 5000);

                    foreach (byte[] msg in messages)
                    {
                        client.Send(msg, msg.Length);
                        Thread.Sleep(25);
                        _logger.InfoFormat("SOSUM: Sent {0} to {1}", kvp.Key.FormattedValue, kvp.Value.IpAddress);
                    }
                }
                catch (SocketException se)
                {
                    // ConnectionReset is logged at info level and any other socket error as an
                    // error; either way the loop moves on to the next board.
                    if (se.SocketErrorCode == SocketError.ConnectionReset)
                    {
                        _logger.InfoFormat("SOSUM: Failed to send {0} to {1}. This message is meant for this ip.", kvp.Key.FormattedValue, kvp.Value.IpAddress);
                    }
                    else
                    {
                        _logger.ErrorFormat("SOSUM failed to send to {0}:{1}", kvp.Key.FormattedValue, kvp.Value.IpAddress);
                    }
                }
                finally
                {
                    client?.Dispose();
                }
            }
        }

        private static byte[] CreateWakeUpMessage(string sharedKey)
        {
            // The SHA-1 digest covers the shared key followed by the body. The key is then
            // removed, so only the body wrapped in Net10 tags is sent, followed by the
            // 40-character hex digest and the end marker.
            SHA1CryptoServiceProvider sha1Provider = new SHA1CryptoServiceProvider();

            StringBuilder WakeStringBuilder = new StringBuilder();
            WakeStringBuilder.Append(sharedKey);
            WakeStringBuilder.Append(@"<WakeUp></WakeUp>");
            WakeStringBuilder.Append(@"<Devices>");
            WakeStringBuilder.Append(@"<Device MAC=""000000000000"" IP=""0.0.0.0"" />");
            WakeStringBuilder.Append(@"</Devices>");

            byte[] hashBuffer = Encoding.ASCII.GetBytes(WakeStringBuilder.ToString());
            byte[] hashResult = sha1Provider.ComputeHash(hashBuffer);

            WakeStringBuilder.Remove(0, sharedKey.Length);
            WakeStringBuilder.Insert(0, @"<Net10>");
            WakeStringBuilder.Append(@"</Net10>");

            for (var i = 0; i < 20; i++)
            {
                // Each of the 20 digest bytes becomes two hex characters, high nibble first. For
                // example, a byte of 0xA7 indexes HEX_CHARS at 10 and then at 7.
                WakeStringBuilder.Append(GlobalDefs.HEX_CHARS[hashResult[i] / 0x10]);
                WakeStringBuilder.Append(GlobalDefs.HEX_CHARS[hashResult[i] % 0x10]);
            }
            WakeStringBuilder.Append(@"<EOF>\0");

            return Encoding.ASCII.GetBytes(WakeStringBuilder.ToString());
        }

        private static byte[] CreateWhosThereMessage(string sharedKey)
        {
            // Same layout as the wake-up message, but with the WHOS_THERE body and no device list.
            SHA1CryptoServiceProvider sha1Provider = new SHA1CryptoServiceProvider();

            StringBuilder WakeStringBuilder = new StringBuilder();
            WakeStringBuilder.Append(sharedKey);
            WakeStringBuilder.Append(@"<WHOS_THERE></WHOS_THERE>");

            byte[] hashBuffer = Encoding.ASCII.GetBytes(WakeStringBuilder.ToString());
            byte[] hashResult = sha1Provider.ComputeHash(hashBuffer);

            WakeStringBuilder.Remove(0, sharedKey.Length);
            WakeStringBuilder.Insert(0, @"<Net10>");
            WakeStringBuilder.Append(@"</Net10>");

            for (int i = 0; i < 20; i++)
            {
                WakeStringBuilder.Append(GlobalDefs.HEX_CHARS[hashResult[i] / 0x10]);
                WakeStringBuilder.Append(GlobalDefs.HEX_CHARS[hashResult[i] % 0x10]);
            }
            WakeStringBuilder.Append(@"<EOF>\0");

            return Encoding.ASCII.GetBytes(WakeStringBuilder.ToString());
        }

        private static byte[] CreateShutUpMessage(string sharedKey)
        {
            // Same layout again, with the SHUT_UP body.
            SHA1CryptoServiceProvider sha1Provider = new SHA1CryptoServiceProvider();

            StringBuilder WakeStringBuilder = new StringBuilder();
            WakeStringBuilder.Append(sharedKey);
            WakeStringBuilder.Append(@"<SHUT_UP></SHUT_UP>");

            byte[] hashBuffer = Encoding.ASCII.GetBytes(WakeStringBuilder.ToString());
            byte[] hashResult = sha1Provider.ComputeHash(hashBuffer);

            WakeStringBuilder.Remove(0, sharedKey.Length);
            WakeStringBuilder.Insert(0, @"<Net10>");
            WakeStringBuilder.Append(@"</Net10>");

            for (int i = 0; i < 20; i++)
            {
                WakeStringBuilder.Append(GlobalDefs.HEX_CHARS[hashResult[i] / 0x10]);
                WakeStringBuilder.Append(GlobalDefs.HEX_CHARS[hashResult[i] % 0x10]);
            }
            WakeStringBuilder.Append(@"<EOF>\0");

            return Encoding.ASCII.GetBytes(WakeStringBuilder.ToString());
        }

        private static List<byte[]> CreateShutUpMessages()
        {
            // One shut-up message per cached shared key, in the cache's order. An empty key list
            // means no message is sent to any board.
            List<byte[]> messages = new List<byte[]>();

            foreach (string allSharedKey in RemoteSharedKey.CachedAllSharedKeys)
            {
                messages.Add(CreateShutUpMessage(allSharedKey));
            }

            return messages;
        }
        #endregion //Detection Wakeup Methods

        #region Detector Test Methods

        /// <summary>
        /// Attempt to get the specified unit to return a message saying that it's online.
        /// Designed as a way to try and get units we're expecting to come back online to do so 
        /// after a discovery operation.
        /// </summary>
        /// <param name="mac">MAC address of the device we're waiting for</param>
        /// <returns>True if the device responded on the network, false if not.</returns>
        public static bool WaitForAcuToComeBackOnline(MACAddress mac, int timeoutSecs, out DetectResponseRecord detectedResponseRecord)
        {
            // Each pass resets the board's record, waits 12 s and checks it. The finally stops the
            // detector after every pass, so the next pass restarts it through Init. With
            // timeoutSecs of 30, passes start at about 0, 12 and 24 s, giving three attempts, and
            // a shutdown stops the loop between passes.
            detectedResponseRecord = null;
            DateTime timeout = DateTime.Now.Add(TimeSpan.FromSeconds(timeoutSecs));

            // Loop until we get an acknowledgement from the targeted device, or the timeout expires.
            while (DateTime.Now < timeout && !App.ShuttingDown)
            {
                try
                {
                    RequestDetect(mac);
                    App.SafeSleep(12000);
                    if (DidIOBoardRespond(mac, out detectedResponseRecord))
                    {
                        return true;
                    }
                }
                finally
                {
                    // Also runs when the pass returns true, so the detector is stopped after every
                    // pass, the successful one included.
                    CeaseProcessingDetectResponses();
                }
            }

            return false;
        }

        /// <summary>
        /// Wrapper in case we break the msg transmission stuff one day.
        /// </summary>
        public static void AdvancedTest()
        {
            // Each extra Stop closes the socket and disposes the timer again. BasicTest restarts
            // the detector through RequestDetect, so the later Start calls find ListenerActive
            // true and return at once.
            Stop();
            Stop();
            Stop();
            BasicTest();
            BasicTest();
            Start();
            Start();
            Start();
        }

        /// <summary>
        /// Beats up the IO boards in parallel.
        /// </summary>
        public static void ParallelTest()
        {
            RequestDetect();

            var sb = new StringBuilder();
            var foundIOBoards = new List<MACAddress>();

            // This count is taken before the 12 s wait and only logged, for comparison with the
            // count afterwards.
            var oldCount = DetectedIOBoards.Values.Count;
            App.SafeSleep(12000);

            foreach (var m in DetectedIOBoards.Values)
            {
                sb.Append($"{m.MacAddress.FormattedValue}\n");
                foundIOBoards.Add(m.MacAddress);
            }

            // One background thread per board found. The threads are started 1024 ms apart and
            // never joined, so this method returns while they are still running.
            var workerThreads = new Thread[foundIOBoards.Count];

            _logger.InfoFormat("ParallelTest found: {0} boards, IDs:\n {1} Oldcount: {2}", foundIOBoards.Count, sb, oldCount);

            var threadIndex = 0;
            foreach (var m in foundIOBoards)
            {
                workerThreads[threadIndex] = new Thread(PTest)
                {
                    Name = "WorkerThread: " + m.FormattedValue,
                    IsBackground = true
                };
                Thread.Sleep(1024);
                // The formatted MAC string is passed, and PTest rebuilds a MACAddress from it.
                workerThreads[threadIndex].Start(m.FormattedValue);
                threadIndex++;
            }
        }

        public static void PTest(object macStr)
        {
            var mac = new MACAddress((string)macStr);

            // Boards that have not answered are logged and skipped. For the rest, RequestDetect
            // resets Responded, and the 12 s wait gives them time to reply before the IP is
            // logged.
            if (!DidIOBoardRespond(mac))
            {
                _logger.ErrorFormat("{0} did not respond.", mac.FormattedValue);
                return;
            }

            RequestDetect(mac);
            App.SafeSleep(12000);
            _logger.InfoFormat("Re-trying {0}", mac.FormattedValue);

            Console.WriteLine("A good a success: " + mac.FormattedValue);
            _logger.InfoFormat("{0} responded. IP Address: {1}", mac.FormattedValue, DetectedIOBoards[mac].IpInfo.IpAddress);
        }

        public static void BasicTest()
        {
            _logger.Info("Basic test begin...");

            _logger.Info("Checking test module...");
            Console.WriteLine("Basic test started.");
            // Checks one fixed MAC first, which only logs whether that MAC is known.
            DidIOBoardRespond(new MACAddress("AC3FA4BF2119"));
            RequestDetect();

            _logger.Info("Printing detected boards");
            App.SafeSleep(12000);

            // Every record is logged and then checked again through DidIOBoardRespond, which adds
            // its own log line.
            foreach (DetectResponseRecord d in DetectedIOBoards.Values)
            {
                string msg = string.Format("{0} Responded: {1} IP: {2} DHCP: {3}", d.MacAddress.FormattedValue, d.Responded, d.IpInfo.IpAddress, d.IpInfo.DHCPEnabled);
                _logger.Info(msg);

                DidIOBoardRespond(d.MacAddress);
            }

            if (DetectedIOBoards.Values.Count > 0)
            {
                _logger.InfoFormat("Yes more than 1!");

                // The first key in enumeration order is checked again, given another 12 s, and
                // then reset with RequestDetect before its stored address settings are logged.
                MACAddress m1 = DetectedIOBoards.Keys.First();

                DidIOBoardRespond(m1);

                App.SafeSleep(12000);

                RequestDetect(m1);

                _logger.InfoFormat("Module: {0} IP Address: {1} Subnet: {2} Gateway: {3} DHCP: {4}", m1.FormattedValue, DetectedIOBoards[m1].IpInfo.IpAddress, DetectedIOBoards[m1].IpInfo.Subnet, DetectedIOBoards[m1].IpInfo.Gateway, DetectedIOBoards[m1].IpInfo.DHCPEnabled);
            }
        }
        #endregion //Detector Test Methods
    }
}
