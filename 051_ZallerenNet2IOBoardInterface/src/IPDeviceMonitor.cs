/*
 * Receives UDP heartbeat datagrams from IO boards on port 44332, parses them and updates the
 * matching registered IOBoard, keyed by the MAC text from the message. Start opens the socket
 * through ListenForNotification and starts two background loops that run while _listenerActive is
 * true. The receive callback copies each datagram into a locked queue, and a worker thread drains
 * that queue every 10 ms through ProcessHeartbeat. OfflineMonitor counts down each bound board's
 * OfflineTimeout and marks the board offline when it reaches zero. Stop clears the flag, which
 * ends both loops, and closes the socket.
 */
using Zalleren.Net2.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Zalleren.Net2.IOBoardInterface
{
  public static class IPDeviceMonitor
  {
    private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Named groups: 12 hex digits of MAC, 8 of IP, 8 of last reboot time, one inputs-changed bit
    /// and one outputs-changed bit, then optional 4-bit input and output states.
    /// </summary>
    private const string PATTERN_HEART_BEAT = "<Net10><Info>(?<MAC>[a-fA-F0-9]{12})(?<IP>[a-fA-F0-9]{8})(?<LASTREBOOT>[a-fA-F0-9]{8})(?<INPUTSCHANGED>[0-1]{1})(?<OUTPUTSCHANGED>[0-1]{1})(?<INPUTSTATES>[0-1]{4})?(?<OUTPUTSTATES>[0-1]{4})?</Info></Net10>";
    /// <summary>
    /// Heartbeats for MACs that are not in this map are logged and ignored.
    /// </summary>
    private static readonly Dictionary<string, IOBoard> _registeredIpDevices = new Dictionary<string, IOBoard>();
    private static byte[] _rxBuffer;
    private static Socket _rxSocket;
    private static IPEndPoint _rxLocalEndPoint;
    private static SocketAsyncEventArgs _rxSocketEventArgs;
    private static bool _listenerActive = false;    
    private static readonly object StartStopLock = new object();
    /// <summary>
    /// The receive callback fills this queue and the ProcessHeartbeat thread empties it; every
    /// access that goes through the helpers below takes _rxMsgQueueLock.
    /// </summary>
    private static readonly Queue<byte[]> _udpRxMessageQueue = new Queue<byte[]>();
    private static readonly object _rxMsgQueueLock = new object();

    private static void AddNewRxMsg(byte[] rawMessage)
    {
      lock (_rxMsgQueueLock)
      {
        _udpRxMessageQueue.Enqueue(rawMessage);
      }
    }

    /// <summary>
    /// Returns false with a null message when the queue is empty, so the polling loop just sleeps
    /// and retries.
    /// </summary>
    private static bool TryGetNextRxMsg(out byte[] rawMessage)
    {
      lock (_rxMsgQueueLock)
      {
        if (_udpRxMessageQueue.Count > 0)
        {
          try
          {
            rawMessage = _udpRxMessageQueue.Dequeue();

            return true;
          }
          catch (Exception)
          {
            _logger.Info("Error dequeueing 3rd level UDP Rx Message");
            rawMessage = null;
            return false;
          }
        }

        rawMessage = null;
        return false;
      }
    }

    public static bool IsListening
    {
      get
      {
        return _listenerActive;
      }
    }
    
    /// <summary>
    /// Start does nothing while the listener is already active, so repeated calls do not open a
    /// second socket or start extra threads.
    /// </summary>
    public static void Start()
    {
      lock (StartStopLock)
      {
        if (!(_listenerActive))
          {
            ListenForNotification();                  
            new Thread(OfflineMonitor) { Name = "Net10.OfflineMonitor", IsBackground = true }.Start();
            _logger.Info("IO Board listener: Started");
          }                                
      }      
    }

    /// <summary>
    /// Clearing _listenerActive ends the polling loop and OfflineMonitor on their next check.
    /// Closing the socket makes the pending receive complete, and the callback then does not re-arm
    /// because the flag is false.
    /// </summary>
    public static void Stop()
    {
      lock (StartStopLock)
      {
        if (_rxSocket != null)
        {
          _listenerActive = false;

          try
          {
            _rxSocket.Close();
          }
          catch (SocketException)
          {
            _logger.Debug("Exception caught closing socket");
          }
         }
        _udpRxMessageQueue.Clear();
        _logger.Info("IO Board listener: Stopped");
      }
    }

    private static void ListenForNotification()
    {
      try
      {
        if (!(App.ShuttingDown))
        {
          // The flag is set before the polling thread starts, because that thread's loop exits as
          // soon as it sees the flag false.
          _listenerActive = true;//Enable for Listener

          _logger.Info("Stating listener");

          (new Thread(
            delegate ()
            {
              while (!(App.ShuttingDown || !_listenerActive))
              {
                ProcessHeartbeat();
                Thread.Sleep(10);
              }
            }
          ) { IsBackground = true }).Start();

          _rxSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
          // ReuseAddress lets the bind succeed when another socket already holds the port.
          _rxSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
          _rxLocalEndPoint = new IPEndPoint(IPAddress.Any, 44332);
          _rxSocket.Bind(_rxLocalEndPoint);
          _rxBuffer = new byte[GlobalDefs.BUFFER_SIZE]; // a heartbeat is up to 66 characters
          _rxSocketEventArgs = new SocketAsyncEventArgs();
          _rxSocketEventArgs.SetBuffer(_rxBuffer, 0, GlobalDefs.BUFFER_SIZE);
          _rxSocketEventArgs.Completed += new EventHandler<SocketAsyncEventArgs>(IOBoardHeartbeatReceiveComplete);
          // ReceiveAsync returns false when it completes synchronously, and then the Completed
          // event is not raised. The handler is called directly so the datagram is still processed
          // and the next receive is armed.
          if (!_rxSocket.ReceiveAsync(_rxSocketEventArgs))
          {
            IOBoardHeartbeatReceiveComplete(_rxSocket, _rxSocketEventArgs);
          }

          _logger.Info("Now listening for UDP packets");

          _logger.Info("Listener stopped");
        }
      }
      catch (SocketException SockEx)
      {
        _logger.Error("Socket Exception", SockEx);
      }
      catch (Exception ex)
      {
        _logger.Error("ListenForNotification error", ex);
      }
    }

    /// <summary>
    /// Each completion queues the received bytes and then re-arms the receive on the same event
    /// args, so only one receive is ever pending. A failed receive is re-armed without queuing
    /// anything. The early return in that branch keeps the finally block from re-arming a second
    /// time.
    /// </summary>
    private static void IOBoardHeartbeatReceiveComplete(object sender, SocketAsyncEventArgs e)
    {
      if (e.SocketError != SocketError.Success)
      {
        if (!App.ShuttingDown && _listenerActive && !_rxSocket.ReceiveAsync(e))
        {
          IOBoardHeartbeatReceiveComplete(sender, e);
        }
        return;
      }

      try
      {
        if (e.BytesTransferred > 0)
        {
          byte[] rawRx = null;

          if (e.BytesTransferred > 0)
          {
            rawRx = new byte[e.BytesTransferred];
            if (rawRx.Length != 0)
            {
              // Only BytesTransferred bytes are copied, because the shared _rxBuffer is
              // overwritten by the next receive.
              Array.Copy(e.Buffer, e.Offset, rawRx, 0, e.BytesTransferred);
              AddNewRxMsg(rawRx);
            }
          }
        }

        return;
      }
      catch (ObjectDisposedException)
      {
        _logger.Info("Rx Socket Is Closed");
      }
      catch (Exception ex)
      {
        _logger.Error("OnReceiveComplete error", ex);
      }
      finally
      {
        // The finally block also runs after the return in the try block, so the successful path
        // re-arms here.
        if (!App.ShuttingDown)
        {
          if (_listenerActive && !_rxSocket.ReceiveAsync(e))
          {
            IOBoardHeartbeatReceiveComplete(sender, e);
          }
        }
      }
      return;
    }    

    private static void ProcessHeartbeat()
    {
      if (!App.ShuttingDown)
      {
        byte[] rx = null;

        if (TryGetNextRxMsg(out rx))
        {
          try
          {
            // A new Regex is built for each message. IgnoreCase also accepts lower-case tags and
            // hex digits.
            string strMessage = Encoding.ASCII.GetString(rx);
            Regex regex = new Regex(PATTERN_HEART_BEAT, RegexOptions.IgnoreCase | RegexOptions.Multiline);
            Match match = regex.Match(strMessage);
                       
            if (match.Success)
            {
              string _macAddr = match.Groups["MAC"].Value;

              _logger.DebugFormat("Parsing Heartbeat from board [ {0} ]", _macAddr);

              IOBoard ioboard;
              if (_registeredIpDevices.TryGetValue(_macAddr, out ioboard))
              {
                // The reboot time is read as hex, so "0000012C" gives 300.
                ioboard._rebootTimestamp = uint.Parse(match.Groups["LASTREBOOT"].Value, NumberStyles.HexNumber);

                byte[] buff = Zalleren.Net2.Utils.HexFunctions.HexEncStrToByteArray(match.Groups["IP"].Value);
                // The first four decoded bytes are joined with dots to form a dotted IPv4 address.
                IPAddress _ipAddress = IPAddress.Parse("" + buff[0] + "." + buff[1] + "." + buff[2] + "." + buff[3]);

                // The address is stored and saved when it changed or has not been saved yet, but
                // only for boards whose IPDeviceID is not -1.
                if (!ioboard.IPAddress.Equals(_ipAddress) || !ioboard.CurrentIPAddrsSavedToDb())
                {
                  if (ioboard.IPDeviceID != -1)
                  {
                    ioboard.IPAddress = _ipAddress;
                    ioboard.SaveCurrentIPAddrsToDb();
                  }
                }

                // Every recognised heartbeat from a registered board restarts its countdown in
                // OfflineMonitor.
                ioboard.ResetOfflineTimeout();

                if (ioboard.Status == GlobalDefs.DEVICE_STATUS.ONLINE)
                {
                  _logger.DebugFormat("Board [ {0} ] Online: Firmware [ {1} ]", ioboard.MacAddress.FormattedValue, ioboard.FirmwareVersion);

                  // The firmware string loses its dots before the number compare: "1.04" becomes
                  // 104, which is above 103, so either changed flag queues a full IO query. "1.03"
                  // becomes 103, so only the inputs flag is checked and only inputs are queried.
                  if (int.Parse(ioboard.FirmwareVersion.Replace(".", "")) > 103)
                  {
                    if ((match.Groups["INPUTSCHANGED"].Value.Equals("1")) || (match.Groups["OUTPUTSCHANGED"].Value.Equals("1")))
                    {
                      _logger.InfoFormat("Board [ {0} ] Input/Output changed: Send Query", ioboard.MacAddress.FormattedValue);
                      ioboard.QueueGetIOState();
                    }
                  }
                  else
                  {
                    if (match.Groups["INPUTSCHANGED"].Value.Equals("1"))
                    {
                      _logger.InfoFormat("Board [ {0} ] Output changed: Send Query", ioboard.MacAddress.FormattedValue);
                      ioboard.QueueGetInputState();
                    }
                  }
                  ioboard._rebootTimestamp = uint.Parse(match.Groups["LASTREBOOT"].Value, NumberStyles.HexNumber);
                }
                else
                {
                  _logger.DebugFormat("IP device [ {0} ] is already online", _macAddr);
                }
              }
              else
              {
                _logger.DebugFormat("Unregistered IP device [ {0} ] is broadcasting its IP address", _macAddr);
              }
            }
            else
            {
              _logger.Info("Unrecognised data received");
            }
          }
          catch (Exception ex)
          {
            _logger.DebugFormat("Error in ProcessHeartbeat: [ {0} ]", ex.Message);
          }
        }
      }
    }

    /// <summary>
    /// Each pass decrements OfflineTimeout by one for every bound board and then sleeps 410 ms, so
    /// a timeout of N lasts roughly N times 410 ms without a heartbeat. If the dictionary changes
    /// during enumeration, the pass is abandoned and the loop starts again without sleeping.
    /// </summary>
    private static void OfflineMonitor()
    {
      try
      {
        while (!(App.ShuttingDown) && _listenerActive)
        {
          try
          {
            foreach (IOBoard ioboard in _registeredIpDevices.Values)
            {
              if (ioboard.Bound)
              {
                if (ioboard.OfflineTimeout > 0)
                {
                  ioboard.OfflineTimeout -= 1;
                  Console.WriteLine("OfflineTimeout = " + ioboard.OfflineTimeout + " - " + ioboard.MacAddress.FormattedValue + " - " + ioboard.IPAddress);
                }
                else
                {
                  ioboard.OnlineStatus = GlobalDefs.ONLINE_STATUS.OFFLINE;
                }
              }
            }

            Thread.Sleep(410);
          }
          catch (InvalidOperationException)
          {
            _logger.Debug("Device List was modified while enumerating");
          }
        }

        _logger.Error("OfflineMonitor Thread Loop Exited.");
      }
      catch (Exception ex)
      {
        _logger.Error("OfflineMonitor Exception", ex);
      }

      _logger.Debug("Exiting IPDevice Offline monitor");

    }
    
    /// <summary>
    /// An existing entry with the same MAC is removed first, so the latest registered IOBoard
    /// replaces the earlier one instead of Add throwing on a duplicate key.
    /// </summary>
    public static void AddIPDevice(IOBoard ioboard)
    {
      //check that the IOBoard is not already in the list
      if (_registeredIpDevices.ContainsKey(ioboard.MacAddress.Value))
      {
        _registeredIpDevices.Remove(ioboard.MacAddress.Value);
      }

      _registeredIpDevices.Add(ioboard.MacAddress.Value, ioboard);           
    }


    /// <summary>
    /// Removing a MAC that is not registered does nothing.
    /// </summary>
    public static void RemoveIPDevice(IOBoard ioboard)
    {
      if (_registeredIpDevices.ContainsKey(ioboard.MacAddress.Value))
      {
        _registeredIpDevices.Remove(ioboard.MacAddress.Value);
      }
    }

  }

  public class modGConst
  {
    /// <summary>
    /// Each description|pattern pair is one choice in a file dialog filter.
    /// </summary>
    internal const string gstrNet10FlashFilter = "All Files (*.*)|*.*|Net-10 Firmware update file (*.hex)|*.hex";
    /// <summary>
    /// In the Intel HEX format, each record begins with a colon.
    /// </summary>
    internal const string gINTELHEADERSTART = ":";

    /// <summary>
    /// The values 0x00, 0x01, 0x02 and 0x04 match the Intel HEX record types for data, end of file,
    /// extended segment address and extended linear address. REC_INVALID uses 99, which is not one
    /// of those types.
    /// </summary>
    public enum REC_TYPE : int
    {
      REC_DATA = 0x00,
      REC_EOF = 0x01,
      REC_EX_SEG_ADDRS = 0x02,
      REC_EX_LIN_ADDRS = 0x04,
      REC_INVALID = 99
    };
  }

  /// <summary>
  /// Pairs a board's MAC text with an IP address.
  /// </summary>
  public class Net10AddressArgs : EventArgs
  {
    public string MacAddr;
    public IPAddress IPAddr;
  }

  public class Net10NewHWEventArgs : EventArgs
  {
    public uint EventID;
    public uint DateTime;
    public uint UserID;

    public ushort Category;
    public ushort Type;

    public byte OverWriteChk;
    /// <summary>
    /// Data is allocated with three bytes up front, so it is never null on a new instance.
    /// </summary>
    public byte[] Data = new Byte[3];
  }

  /// <summary>
  /// id and ioBoardID start at -1 and type starts as UndefinedEventType, so an unset value can be
  /// told apart from a real one.
  /// </summary>
  public class HardwareEventArgs : EventArgs
  {
    private int id = -1;
    private int ioBoardID = -1;
    private EventType type = EventType.UndefinedEventType;
    private uint index;
    EventSubType eventSubType;

    public HardwareEventArgs()
      : base()
    {
    }

    /// <summary>
    /// Only index and id are set here. ioBoardID stays -1 until IOBoardID is assigned.
    /// </summary>
    public HardwareEventArgs(uint index, int id)
      : base()
    {
      this.index = index;
      this.id = id;
    }

    public uint Index
    {
      get { return index; }
      set { index = value; }
    }

    public int IOBoardID
    {
      get { return ioBoardID; }
      set { ioBoardID = value; }
    }

    public int ID
    {
      get { return id; }
      set { id = value; }
    }

    public EventType Type
    {
      get { return type; }
      set { type = value; }
    }

    public EventSubType SubType
    {
      get { return eventSubType; }
      set { eventSubType = value; }
    }
  }
}
