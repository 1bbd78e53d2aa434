/*
 * Keeps one shared, process-wide table of Air Bridge channels keyed by 64-bit MAC value, and
 * discovers bridges on the network over UDP. The first read of Instance builds the table from the
 * AirBridges database rows, opens a channel for each one, and starts a background thread that asks
 * every channel to check its connection about every 71 seconds. Detection goes through each stored
 * shared-key row in turn: it starts a UDP listener thread, broadcasts Discover and Admin from each
 * adaptor, collects replies for a few seconds, then parses the ImHere replies and writes them to
 * the database through a stored procedure. Code that adds or removes entries takes
 * InstanceModificationLock.
 */
namespace Zalleren.Net2.AirCommsServer
{
  using log4net;
  using Microsoft.Win32;
  using Zalleren.Net2.CommsServerUtils;
  using Zalleren.Net2.Language;
  using Zalleren.Net2.OccurrenceController;
  using Zalleren.Net2.Utils;
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Data.SqlClient;
  using System.Globalization;
  using System.Net;
  using System.Net.Sockets;
  using System.Reflection;
  using System.Text;
  using System.Text.RegularExpressions;
  using System.Threading;

  /// <summary>
  /// Singleton dictionary of channels keyed by MAC value; its constructor is private, so callers
  /// reach it only through Instance.
  /// </summary>
  public class AirChannels : Dictionary<ulong, IAirChannel>, IAirChannels
  {
    /// <summary>
    /// Regex for one ImHere reply, with named groups for each field; the four dotted-quad groups
    /// accept only octets from 0 to 255.
    /// </summary>
    private const string PatternImHere = @"<EABO><Command>ImHere</Command><Parameters><Name>(?<Name>[0-9a-zA-Z_-]*)</Name><Addrs>(?<IPAddress>(?<First>2[0-4]\d|25[0-5]|[01]?\d\d?)\.(?<Second>2[0-4]\d|25[0-5]|[01]?\d\d?)\.(?<Third>2[0-4]\d|25[0-5]|[01]?\d\d?)\.(?<Fourth>2[0-4]\d|25[0-5]|[01]?\d\d?))</Addrs><SubAddrs>(?<SubIPAddress>(?<SubFirst>2[0-4]\d|25[0-5]|[01]?\d\d?)\.(?<SubSecond>2[0-4]\d|25[0-5]|[01]?\d\d?)\.(?<SubThird>2[0-4]\d|25[0-5]|[01]?\d\d?)\.(?<SubFourth>2[0-4]\d|25[0-5]|[01]?\d\d?))</SubAddrs><ChannelMac>(?<ChannelMac>\d*)</ChannelMac><Status>(?<Status>\w+)</Status><PubVer>(?<PubVer>[0-9a-zA-Z._-]*)</PubVer><AppVer>(?<AppVer>[0-9a-zA-Z._-]*)</AppVer><BootVer>(?<BootVer>[0-9a-zA-Z._-]*)</BootVer><HwVer>(?<HwVer>[0-9a-zA-Z._-]*)</HwVer></Parameters></EABO>";
    private static readonly object _instanceCreationLock = new object();
    /// <summary>
    /// Public so that other code changing the dictionary can take the same lock used by add, remove
    /// and MAC re-keying here.
    /// </summary>
    public static readonly object InstanceModificationLock = new object();
    private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    private static AirChannels _instance;
    /// <summary>
    /// Set to true once the first Instance call has finished Init and logged every entry; Dispose
    /// does not reset it.
    /// </summary>
    public static bool HasBeenInited { get; private set; }

    /// <summary>
    /// Setting: where Discover and Admin go from a non-loopback adaptor; the broadcast address
    /// unless set otherwise.
    /// </summary>
    public static IPAddress DiscoverAddress = IPAddress.Broadcast;

    /// <summary>
    /// Listener for the scan of the current key row; it is replaced on each row and set to null
    /// after an abort or a Dispose.
    /// </summary>
    private Thread _detectListeningThread;
    private Thread _connectionMaintenanceWorker;
    private bool _disposed;
    /// <summary>
    /// ID column of the key row being scanned; ProcessDetectResponses stores it as
    /// AssignedSharedKeyId for each bridge that replies.
    /// </summary>
    private int _keyIndex;
    private bool _localAirBridgeSrvDetected;
    /// <summary>
    /// Loop flag for the listener thread. The scanning thread clears it after the collection
    /// window, which makes the listener stop reading and parse what it has.
    /// </summary>
    private bool _runDetectListeningThread;
    /// <summary>
    /// Set by the listener once its socket is bound; the scanner waits for it, up to 3 seconds,
    /// before sending anything.
    /// </summary>
    private bool _listenerReady;
    /// <summary>
    /// Makes only the first detection run pause for one second.
    /// </summary>
    private bool _pausedInitiallyForLocalBridge;

    private AirChannels()
    {
      _logger.Info("AirChannels Constructor");
    }

    /// <summary>
    /// Creates the table lazily under _instanceCreationLock and runs Init while holding the lock.
    /// Init reads Instance again on the same thread; this works because Monitor locks are reentrant
    /// and _instance is assigned before Init runs, so the nested call returns the half-built object
    /// and does not build a second one.
    /// </summary>
    public static IAirChannels Instance
    {
      get
      {
        lock (_instanceCreationLock)
        {
          if (_instance == null)
          {
            _instance = new AirChannels();
            _instance.Init();
            foreach (var pair in _instance)
            {
              _logger.InfoFormat("Instance: {0} connected: {1}", EUI64MAC.AddressToFormattedValue(pair.Key), pair.Value.IsConnected);
            }
            _logger.Info("Finished Printing IAirChannel.");
            HasBeenInited = true;
          }
          return _instance;
        }
      }
    }

    /// <summary>
    /// Loads the stored bridges first, then starts the maintenance thread only if none is running.
    /// That thread blocks on Instance until the outer getter releases its lock.
    /// </summary>
    private void Init()
    {
      GetAirBridgesFromDatabase();
      if (_connectionMaintenanceWorker == null)
      {
        _connectionMaintenanceWorker = new Thread(MaintainConnections)
        {
          Name = "AirBridge_Connectivity_Maintenance_Thread",
          IsBackground = true
        };
        _connectionMaintenanceWorker.Start();
      }
    }

    public void DetectAirBridgesUsingAllKeys()
    {
      DetectAirBridgesUsingAllKeys(null);
    }

    /// <summary>
    /// A null adaptor scans every bindable IPv4 adaptor; a given adaptor limits the sends to that
    /// one. Time per key row is about 3 s at most to wait for the listener, two rounds each
    /// followed by 1 s, a 4 s reply window, and up to 2 s for the join.
    /// </summary>
    private void DetectAirBridgesUsingAllKeys(NetworkAdaptor networkAdaptor)
    {
      _logger.Info("Detect Air Bridges Using All Keys: Starts now");

      if (!_pausedInitiallyForLocalBridge)
      {
        _pausedInitiallyForLocalBridge = true;
        App.SafeSleep(1000);
      }

      // Clears rows whose Type is neither 0 nor 2 before the scan, so every bridge written by
      // ProcessDetectResponses with Type 1 comes from this run.
      DataProvider.ExecuteNonQuery("delete from AirBridges where Type <> 0 and Type <> 2");

      // Key rows are read oldest ValidFromDate first, so a bridge that answers under several keys
      // is written last with the newest matching key index.
      var reader = new DataTableReader(DataProvider.GetDataSet("SELECT * FROM AirBridgeSecurityKeys ORDER BY ValidFromDate ASC").Tables[0]);
      DateTime terminateAt = default(DateTime), now = default(DateTime);
      while (reader.Read() && !App.ShuttingDown)
      {
        int keysColumnOrdinal = reader.GetOrdinal("ID");
        _keyIndex = reader.GetInt32(keysColumnOrdinal);
        keysColumnOrdinal = reader.GetOrdinal("KeysPart1");

        _logger.InfoFormat("Keys row - assigning key index '{0}'", _keyIndex);
        // The key text comes from KeysPart1 and is set before the listener starts and before any
        // Discover or Admin is sent for this row.
        RemoteSharedKey.PreferedValue = reader.GetString(keysColumnOrdinal);
        // Cleared for each key row; only replies parsed under the current key can set it again.
        _localAirBridgeSrvDetected = false;

        _logger.Info("Starting DetectAirBridgeListener thread...");

        _detectListeningThread = new Thread(DetectAirBridgeListenerWorker);
        _detectListeningThread.IsBackground = true;
        _detectListeningThread.Name = "DetectAirBridgeListenerWorker_" + _detectListeningThread.Name;

        _listenerReady = false;
        _runDetectListeningThread = true;
        _detectListeningThread.Start();

        now = DateTime.Now;
        terminateAt = now.AddMilliseconds(3000);

        // Polls once per millisecond until the listener reports its socket bound, or until 3 s
        // pass. An early return on shutdown leaves the listener to exit through App.ShuttingDown.
        while (!_listenerReady && DateTime.Now.Ticks < terminateAt.Ticks)
        {
          if (App.ShuttingDown)
          {
            return;
          }
          Thread.Sleep(1);
        }

        // Each adaptor is sent two rounds, 1 s apart.
        for (int attempt = 0; attempt < 2; ++attempt)
        {
          if (networkAdaptor == null)
          {
            foreach (NetworkAdaptor adaptor in IPFunctions.GetListOfBindableIpv4NetworkAdaptors())
            {
              if (App.ShuttingDown)
              {
                return;
              }
              DetectAirBridgesUsingCurrentKey(adaptor);
            }
          }
          else
          {
            DetectAirBridgesUsingCurrentKey(networkAdaptor);
          }
          Thread.Sleep(1000);
        }

        _logger.Info("Stopping DetectAirBridgeListener thread...");
        now = DateTime.Now;
        // Keeps the listener collecting for 4 more seconds after the last send; replies are parsed
        // only after _runDetectListeningThread is cleared below.
        long terminateMarker = now.Ticks + TimeSpan.FromMilliseconds(4000).Ticks;
        do
        {
          Thread.Sleep(30);
          now = DateTime.Now;
        }
        while (now.Ticks < terminateMarker && !App.ShuttingDown);
        _runDetectListeningThread = false;
        // Join waits up to 2 s for the listener to parse and store replies; if it does not finish,
        // the thread is aborted and the reference is dropped.
        if (!_detectListeningThread.Join(2000))
        {
          _logger.Warn("It took longer than 2 additional seconds for Detect Thread to finish. Aborted actively to better ensure clean reboot.");
          _detectListeningThread.Abort();
          _detectListeningThread = null;
        }

        _logger.Info("Found received response, terminated DetectAirBridgeListener thread");
      }
      // The registry marker is written only after every key row has been processed; a shutdown
      // return in the loop skips it.
      RegistryFunctions.WriteStringToRegistry(Registry.LocalMachine, RegistryFunctions.GetRegistryKey(@"Software\Zalleren Access\net2.0\zalleren"), "AirBridgeStatus", "Scanned");
      _logger.InfoFormat("Detect Air Bridges Using All Keys: Finished verified");
    }

    private static void DetectAirBridgesUsingCurrentKey(NetworkAdaptor networkAdaptor)
    {
      _logger.Info("Detect Air Bridges Using Current Key: Preparing broadcast");
      _logger.InfoFormat("Detect Air Bridges Using Current Key: Starts now. IP : {0}, Subnet : {1}, port : {2}", networkAdaptor.IPAddress, networkAdaptor.Subnet, AirChannel.AirbridgeMultipurposePort);
      // Binding to the adaptor's own address with port 0 takes an ephemeral source port and makes
      // the packets leave from that adaptor.
      using (var udpClient = new UdpClient(new IPEndPoint(networkAdaptor.IPAddress, 0)))
      {
        string message = AirChannel.CreateUpdOutboundMessage(UdpAirBridgeCommands.Discover);
        byte[] sendBytes = Encoding.ASCII.GetBytes(message);
        var remoteEndPoint = new IPEndPoint(IPAddress.IsLoopback(networkAdaptor.IPAddress) ? IPAddress.Loopback : DiscoverAddress, AirChannel.AirbridgeMultipurposePort);
        try
        {
          _logger.Info("Detect Air Bridges Using Current Key: Sends 'Discover' now");
          // A failed send is logged and does not stop the Admin send that follows.
          udpClient.Send(sendBytes, sendBytes.Length, remoteEndPoint);
        }
        catch (Exception ex)
        {
          _logger.Error("General exception while sending 'Discover' packet:", ex);
        }

        // The 10 ms gap separates the Discover datagram from the Admin one.
        System.Threading.Thread.Sleep(10);

        message = AirChannel.CreateUpdOutboundMessage(UdpAirBridgeCommands.Admin);
        sendBytes = Encoding.ASCII.GetBytes(message);
        try
        {
          _logger.Info("Detect Air Bridges Using Current Key: Sends 'Admin' now");
          udpClient.Send(sendBytes, sendBytes.Length, remoteEndPoint);
        }
        catch (Exception ex)
        {
          _logger.Info(ex.ToString());
        }
      }
    }

    /// <summary>
    /// Turns one regex match into an insert-or-update call. Enum.Parse needs Status to name a
    /// BRIDGE_CONNECTION_STATE member; if it does not, it throws into the listener's general
    /// handler.
    /// </summary>
    private void ProcessDetectResponses(Match response)
    {
      string revKeyIdUsed = null, pubVer = null, bootVer = null, hardVer = null;

      string body = response.ToString();
      bool isLocalBridgeSrv = false;
      _logger.Info(body);

      var bridgeConnectionState = (BRIDGE_CONNECTION_STATE)Enum.Parse(typeof(BRIDGE_CONNECTION_STATE), response.Groups["Status"].Value);
      string macAddressAsText = response.Groups["ChannelMac"].Value;
      string bridgeIpAddress = response.Groups["IPAddress"].Value;

      if (bridgeIpAddress.Equals("0.0.0.0"))
      {
        _logger.Warn("Air Bridge responded without a usable IP address, ignoring.");
        return;
      }

      string subnet = response.Groups["SubIPAddress"].Value;

      pubVer = response.Groups["PubVer"].Value;
      revKeyIdUsed = response.Groups["Name"].Value;
      bootVer = response.Groups["BootVer"].Value;
      hardVer = response.Groups["HwVer"].Value;
      _logger.InfoFormat("Air Bridge key name: {0}, boot version: {1}, hardware version: {2}", revKeyIdUsed, bootVer, hardVer);

      if (bridgeIpAddress.Equals(IPAddress.Loopback.ToString()))
      {
        _localAirBridgeSrvDetected = true;
        isLocalBridgeSrv = true;
        _logger.InfoFormat("This system is running as local bridge server. IPAddress:[{0}] with MAC:[{1}]", bridgeIpAddress, macAddressAsText);
        _logger.InfoFormat("Resetting subnet for local bridge server to: {0} ", macAddressAsText);
        subnet = "255.0.0.0";
      }
      else
      {
        _logger.InfoFormat("This system is running as local bridge client. IPAddress:[{0}] ", bridgeIpAddress);
      }

      // ChannelMac is digits only, so ulong.Parse takes it as decimal. An empty capture or a value
      // above ulong.MaxValue throws.
      var eui64MAC = new EUI64MAC(ulong.Parse(response.Groups["ChannelMac"].Value));

      // A MAC that decodes to serial number 0 is not stored.
      if (eui64MAC.SerialNumber == 0)
      {
        return;
      }

      // Non-local bridges pass null for IsLocal and IsLocBridge. Type 1 is what the delete at the
      // start of detection removes and what PopulateBridgeRecords reads back.
      SqlParameter[] storedProcedureParams = new[]
      {
        new SqlParameter("SerialNumber", SqlDbType.Int){ Value = eui64MAC.SerialNumber },
        new SqlParameter("MACAddress", SqlDbType.NVarChar, 30){ Value = eui64MAC.FormattedValue },
        new SqlParameter("Description", SqlDbType.NVarChar, 128){ Value = Lang.LoadStringParam(17789, eui64MAC.SerialNumber) },
        new SqlParameter("Type", SqlDbType.Bit){ Value = 1 },
        new SqlParameter("Status", SqlDbType.Int){ Value = (int)bridgeConnectionState },
        new SqlParameter("IPAddr", SqlDbType.NVarChar, 15){ Value = bridgeIpAddress },
        new SqlParameter("Model", SqlDbType.NVarChar, 15){ Value = subnet },
        new SqlParameter("IsLocal", SqlDbType.Bit){ Value = isLocalBridgeSrv ? (object)true : null },
        new SqlParameter("Revision", SqlDbType.Bit){ Value = 1 },
        new SqlParameter("AssignedSharedKeyId", SqlDbType.Int){ Value = _keyIndex },
        new SqlParameter("IsScanned", SqlDbType.Bit){ Value = 0 },
        new SqlParameter("PublicVersion", SqlDbType.NVarChar, 8){ Value = pubVer },
        new SqlParameter("BootVersion", SqlDbType.NVarChar, 8){ Value = bootVer },
        new SqlParameter("HardwareVersion", SqlDbType.NVarChar, 8){ Value = hardVer },
        new SqlParameter("IsLocBridge", SqlDbType.Int){ Value = isLocalBridgeSrv ? (object)1 : null },
        new SqlParameter("RevKeyIDUsed", SqlDbType.NVarChar, 8){ Value = revKeyIdUsed }
      };

      // The log shows the first fourteen parameters in order; IsLocBridge and RevKeyIDUsed are not
      // included.
      string text = string.Format(
        CultureInfo.InvariantCulture,
        "Scanning and updating Air Bridge.\r\n" +
        "  SerialNumber: {0}\r\n" +
        "  MacAddress: {1}\r\n" +
        "  Description: {2}\r\n" +
        "  Type: {3}\r\n" +
        "  Status: {4}\r\n" +
        "  IpAddress: {5}\r\n" +
        "  Model: {6}\r\n" +
        "  IsLocal: {7}\r\n" +
        "  Revision: {8}\r\n" +
        "  AssignedSharedKeyId: {9}\r\n" +
        "  IsScanned: {10}\r\n" +
        "  PublicVersion: {11}\r\n" +
        "  BootVersion: {12}\r\n" +
        "  HardwareVersion: {13}",
        storedProcedureParams[0].Value,
        storedProcedureParams[1].Value,
        storedProcedureParams[2].Value,
        storedProcedureParams[3].Value,
        storedProcedureParams[4].Value,
        storedProcedureParams[5].Value,
        storedProcedureParams[6].Value,
        storedProcedureParams[7].Value,
        storedProcedureParams[8].Value,
        storedProcedureParams[9].Value,
        storedProcedureParams[10].Value,
        storedProcedureParams[11].Value,
        storedProcedureParams[12].Value,
        storedProcedureParams[13].Value);
      _logger.Info(text);

      DataProvider.ExecuteNonQuery("I_S_INSERTORUPDATE_AIRBRIDGE", storedProcedureParams);
    }

    /// <summary>
    /// Gathers every datagram that arrives while the flag is set into one growing buffer, and
    /// parses the whole buffer once after the flag is cleared. A reply split across datagrams can
    /// therefore still match, and several replies in one buffer each give a separate match.
    /// </summary>
    private void DetectAirBridgeListenerWorker()
    {
      _logger.Info("Listening for Air Bridge Connections Now.");
      var data = new byte[0];
      int receivedBytes = 0;
      int available = 0;
      Socket socket = null;
      try
      {
        socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        // Replies are expected on port 7070 on every local interface; the Discover sender uses a
        // different, ephemeral port.
        var localEndPoint = new IPEndPoint(IPAddress.Any, 7070);
        socket.Bind(localEndPoint);
        _listenerReady = true; // signal the UDP socket has been opened, and the client can start transmitting...
        while (!App.ShuttingDown && _runDetectListeningThread)
        {
          try
          {
            do
            {
              if (App.ShuttingDown)
              {
                return;
              }
              // Waits at most one microsecond per poll and then checks Available, so this loop
              // spins until data arrives, the flag is cleared, or shutdown begins.
              socket.Poll(1, SelectMode.SelectRead);
              available = socket.Available;
            }
            while (available <= 0 && _runDetectListeningThread);

            if (available > 0)
            {
              // Grows the buffer and appends at the current end. Example: after a 300-byte packet
              // the buffer is 300 bytes; a second 250-byte packet resizes it to 550 and is read in
              // at offset 300.
              Array.Resize(ref data, receivedBytes + available);
              EndPoint tempRemoteEndPoint = new IPEndPoint(IPAddress.Any, 0);
              socket.ReceiveFrom(data, receivedBytes, available, SocketFlags.None, ref tempRemoteEndPoint);
              receivedBytes += available;
              _logger.DebugFormat("received udp packet of size: {0}", available);
            }
            else
            {
              _logger.Info("received buffer left Empty.");
            }
          }
          catch (Exception ex)
          {
            _logger.Error("error before processing server responses", ex);
          }
        }
        _logger.InfoFormat("All client datagram(s) received. received size {0}", receivedBytes);
        string received = Encoding.ASCII.GetString(data);

        _logger.InfoFormat("Replied result of packet received: {0}", received);

        // Each ImHere block in the combined text is processed in order; text that does not match
        // is ignored, and an empty result is only logged.
        MatchCollection matches = Regex.Matches(received, PatternImHere, RegexOptions.None);
        if (matches.Count == 0)
        {
          _logger.WarnFormat("Match not found from response from client. payload:{0} ", received);
        }

        foreach (Match response in matches)
        {
          ProcessDetectResponses(response);
        }

        _logger.InfoFormat("Is a local bridge being used on this system? {0}", _localAirBridgeSrvDetected);
      }
      catch (SocketException ex)
      {
        // This one error code is logged as a socket closed during shutdown; any other socket error
        // is logged as an error.
        if (ex.ErrorCode == 10038)
        {
          _logger.Warn("UDP Socket deliberately closed during shutdown, ignoring.");
        }
        else
        {
          _logger.ErrorFormat("Socket Error code:{0} while detecting. Exception:{1}", ex.ErrorCode, ex);
        }
      }
      catch (Exception ex)
      {
        _logger.Error("General exception while connecting to  Air Bridge:", ex);
      }
      finally
      {
        // The socket is closed on every path, including the early return on shutdown.
        if (socket != null)
        {
          socket.Close();
        }
        GC.Collect();
        _logger.Info("Detected Air Bridge Servers");
      }
    }

    /// <summary>
    /// Flags a bridge for a shared-key update when its stored key ID differs from the highest ID in
    /// the key store; a matching ID does nothing.
    /// </summary>
    private static void RequestSharedKeyUpdateIfRequired(uint serialNumber, int keyIndex)
    {
      if (keyIndex != RemoteSharedKey.GetMaxSharedKeyID())
      {
        var storedProcedureParams = new[] {
          new SqlParameter("SerialNumber", SqlDbType.Int){ Value = serialNumber },
        };
        DataProvider.ExecuteNonQuery("I_S_FLAG_AIRBRIDGE_FOR_SHAREDKEY_UPDATE", storedProcedureParams);
        _logger.InfoFormat("flagged air bridge device with serial number {0} for shared key update.", serialNumber);
      }
    }

    private static void GetAirBridgesFromDatabase()
    {
      // A registry channel above 0 overrides every bridge's stored frequency channel when it is
      // connected; 0 keeps each record's own value.
      byte channelDefault = AirChannel.GetRegistryBridgeChannelDefault();
      if (channelDefault > 0)
      {
        _logger.InfoFormat("Custom bridge channel = [{0}]", channelDefault);
      }

      _logger.Info("GetAirBridgesFromDatabase: Starting ...");
      // Every stored bridge is reset to status 0 before the channels are opened again.
      DataProvider.ExecuteNonQuery("UPDATE AirBridges SET Status = 0");

      List<AirBridgeDbRecord> bridgeRecords = PopulateBridgeRecords();
      foreach (AirBridgeDbRecord nextBridge in bridgeRecords)
      {
        try
        {
          ulong macAddress = EUI64MAC.MacTextToMacAddress(nextBridge.MacAddress);
          // Skips MACs already in the table, so running this again adds only new rows and
          // Dictionary.Add is not given a duplicate.
          if (!Instance.ContainsKey(macAddress))
          {
            ConnectBridgeAndAddToCollection(channelDefault, nextBridge, macAddress);
          }
        }
        catch (Exception ex)
        {
          // A bad MAC text or a failed connect is logged, and the remaining records are still
          // processed.
          _logger.Error("Bridge record error", ex);
        }
      }
      bridgeRecords.Clear();
      _logger.Info("GetAirBridgesFromDatabase: ... Finished");
    }

    public static bool ConnectBridgeAndAddToCollection(byte defaultChannel, AirBridgeDbRecord nextBridge, ulong macAddress)
    {
      IAirChannel newBridgeObject;
      bool openSucceeded;
      // Example: a default of 5 with a record channel of 11 gives channel 5; a default of 0 gives
      // 11.
      byte channel = defaultChannel == 0 ? nextBridge.FreqChannel : defaultChannel;

      newBridgeObject = new AirChannel(nextBridge.IpAddress, new EUI64MAC(macAddress), channel);
      // Subscribes before opening, so a MAC change reported during OpenChannel is already re-keyed
      // by NewTcpChannelMacChanged.
      newBridgeObject.MacChanged += NewTcpChannelMacChanged;
      openSucceeded = newBridgeObject.OpenChannel();

      _logger.InfoFormat("Added '{0}' ({1} - {2})(mac - ip), open succeeded: {3}, frequency channel '{4}'.", macAddress, nextBridge.MacAddress, nextBridge.IpAddress, openSucceeded, nextBridge.FreqChannel);

      // The entry is added even when OpenChannel fails; the maintenance thread later retries the
      // connection. Add throws if the MAC is already present.
      lock (InstanceModificationLock)
      {
        Instance.Add(macAddress, newBridgeObject);
      }

      RequestSharedKeyUpdateIfRequired(EUI64MAC.MacAddressToSerialNumber(macAddress), nextBridge.SharedKeyId);

      return openSucceeded;
    }

    private void MaintainConnections()
    {
      try
      {
        _logger.Info("Started Maintaining Air Channel Connections.");
        int count = 0;
        while (!App.ShuttingDown)
        {
          // count goes up once per one-second sleep, so a connection pass runs after 71 sleeps,
          // about every 71 seconds, with the first one about 71 seconds after start.
          if (count >= 71)
          {
            count = 0;
            try
            {
              // This loop runs without InstanceModificationLock, so an add or remove during the
              // pass makes the enumerator throw; the pass then ends and the next one comes 71
              // seconds later.
              foreach (var nextBridge in Instance.Values)
              {
                if (App.ShuttingDown)
                {
                  break;
                }

                nextBridge.NetBridge.HandleConnectionAndReconnection();
              }
            }
            catch (InvalidOperationException)
            {
              _logger.Warn("The state of the list has been changed after the enumerator was created.");
            }
            catch (Exception exception)
            {
              _logger.Error(exception);
            }
          }

          Thread.Sleep(1000);
          ++count;
        }
      }
      finally
      {
        _logger.Info("Maintaining Air Channel Connections Stopped");
        // Clearing the field lets a later Init start a new maintenance thread.
        _connectionMaintenanceWorker = null;
      }
    }

    /// <summary>
    /// Unknown MACs are ignored. The channel is closed outside the lock, then removed under the
    /// lock after a second ContainsKey check, in case another thread removed it in between. Casting
    /// to IDictionary reaches the dictionary's Remove through the IAirChannels-typed Instance.
    /// </summary>
    public static void CloseBridgeAndRemoveFromCollection(ulong macAddress)
    {
      if (!Instance.ContainsKey(macAddress))
      {
        return;
      }

      try
      {
        uint bridgeSerial = EUI64MAC.MacAddressToSerialNumber(macAddress);
        _logger.InfoFormat("About to remove: {0}", bridgeSerial);
        Instance[macAddress].CloseChannel();
        lock (InstanceModificationLock)
        {
          if (Instance.ContainsKey(macAddress))
          {
            ((IDictionary<ulong, IAirChannel>) Instance).Remove(macAddress);
          }
        }

        _logger.InfoFormat("Finished removing: {0}", bridgeSerial);
      }
      catch (Exception ex)
      {
        _logger.Error(ex);
      }
    }

    /// <summary>
    /// Reads Type 0 and Type 1 rows ordered by serial number; a row that AirBridgeDbRecord cannot
    /// build from is logged and skipped, so the list may be shorter than the row count.
    /// </summary>
    private static List<AirBridgeDbRecord> PopulateBridgeRecords()
    {
      var bridgeRecords = new List<AirBridgeDbRecord>();
      using (var con = new SqlConnection(DataProvider.ConnectionString))
      {
        con.Open();
        using (var cmd = new SqlCommand("SELECT SerialNumber,Port,FreqChannel,Type,Description,IPAddr,MACaddress,EncryptionOn,AssignedSharedKeyId,IsScanned,IsLocBridge,Status,Model,BluetoothOn,AntBallastOn,Terminal_Commands,Revision,PublicVersion,BootVersion,HardwareVersion FROM AirBridges WHERE (Type=0 OR Type=1) ORDER BY SerialNumber", con))
        using (var dataReader = cmd.ExecuteReader())
        {
          while (dataReader.Read())
          {
            try
            {
              var bridge = new AirBridgeDbRecord(dataReader);
              bridgeRecords.Add(bridge);
            }
            catch (Exception ex)
            {
              _logger.Error("Exception whilst reading a record", ex);
            }
          }
        }
      }
      return bridgeRecords;
    }

    /// <summary>
    /// Moves a channel to its new MAC key only when the old key exists and the new one is free;
    /// otherwise the table is left as it is. Every Nano whose current channel has the new serial
    /// number is then pointed at the channel under the new key and bound again.
    /// </summary>
    private static void NewTcpChannelMacChanged(object sender, MacChangedEventArgs e)
    {
      IAirChannel newTcpChannel;
      lock (InstanceModificationLock)
      {
        if (Instance.ContainsKey(e.OldMac.Value))
        {
          if (!Instance.ContainsKey(e.NewMac.Value))
          {
            _logger.InfoFormat("Moving air channel from MAC {0} to {1}",
              e.OldMac, e.NewMac.FormattedValue);
            newTcpChannel = Instance[e.OldMac.Value];
            Instance.Add(e.NewMac.Value, newTcpChannel);
            ((IDictionary<ulong, IAirChannel>) Instance).Remove(e.OldMac.Value);
          }
        }
      }
      try
      {
        foreach (var nano in Nanos.Instance.Values)
        {
          var bridgeSerial = nano.UsingAirChannel.Eui64MacAddress.SerialNumber;
          if (bridgeSerial.Equals(e.NewMac.SerialNumber))
          {
            // If the new key is not in the table, this lookup throws, and the catch below ends the
            // loop over the remaining Nanos.
            nano.UsingAirChannel = Instance[e.NewMac.Value];
            nano.Bind();
          }
        }
      }
      catch (Exception ex)
      {
        _logger.Error("Exception in NewTcpChannelMacChanged", ex);
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Stops and joins any running listener, aborting it after 2 s, and clears _instance so the
    /// next Instance read builds and initialises a new table. The maintenance thread is not stopped
    /// here. _disposed is set even when called with disposing false.
    /// </summary>
    private void Dispose(bool disposing)
    {
      if (!_disposed)
      {
        if (disposing)
        {
          _runDetectListeningThread = false;
          if (_detectListeningThread != null)
          {
            if (!_detectListeningThread.Join(2000))
            {
              _detectListeningThread.Abort();
              _logger.ErrorFormat("A stuck detectListening thread abort caused.");
            }
            _detectListeningThread = null;
          }
          _instance = null;
        }
      }

      _disposed = true;
    }
  }
}
