/*
 * Runs a background worker that watches for a USB desktop reader, reads tokens from it in a
 * rotating sequence of read commands, and raises events with the decoded token numbers. Start
 * creates the worker thread, which moves through the Disconnected, DiscoverDtr and PollingForToken
 * states. After each state step the worker rechecks the reader and the client connection, then
 * retunes the antenna when that is due. Polling sends the current read command, and
 * ExtractTokenData decodes a reply according to the command that produced it, using the Hitag,
 * EM4100 or Mifare number derivations. Connection changes reach subscribers through
 * DesktopReaderSupport from the state property's setter, and the worker disposes the reader when
 * it exits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using log4net;
using Zalleren.Net2.DesktopReaderInterfaces.Tokens;
using Zalleren.Net2.Utils;
using Zalleren.Net2.Utils.UsbReaderSupport;
using Microsoft.Win32;
using TokenTypes = Zalleren.Net2.DesktopReaderInterfaces.Tokens.TokenTypes;

namespace Zalleren.Net2.DesktopReaderSrv
{
    public partial class DtrServerStateMachine
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private DtrServerState _deskTopReaderServerState;
        /// <summary>
        /// The worker sleeps this long at the end of every loop pass, so a pass takes the time of
        /// its device commands plus this short pause.
        /// </summary>
        private readonly TimeSpan _pollDelay = TimeSpan.FromMilliseconds(1);
        /// <summary>
        /// Reader handle shared by discovery, polling and auto-tune. IsDtrConnected creates it, and
        /// it is disposed when the device is no longer mounted or when the worker stops. Null means
        /// no reader is open.
        /// </summary>
        private UsbReader _usbReader;
        /// <summary>
        /// Time after which HandleDisconnected and HandleDiscoverDtr act. The constructor sets it
        /// two seconds ahead, so the first discovery waits that long.
        /// </summary>
        private DateTime _dtrConnectedDue;
        private readonly TimeSpan _checkDtrConnectedEvery = TimeSpan.FromSeconds(2);
        /// <summary>
        /// Zero interval used for the check after every loop pass. Once that check runs, the next
        /// due time is the current time, so the following pass checks the device and client again.
        /// </summary>
        private readonly TimeSpan _checkDtrAndClientStillConnectedEvery = TimeSpan.FromSeconds(0);
        /// <summary>
        /// The constructor sets this to the construction time, so the first auto-tune runs on the
        /// first pass that finds a reader open.
        /// </summary>
        private DateTime _autoTuneDue;
        private readonly TimeSpan _autoTuneEvery = TimeSpan.FromMinutes(3);
        private Thread _dtrStateMachineWorkerThread;
        private bool _runStateMachineWorker;
        /// <summary>
        /// Read command for the next poll. It starts at the enum's default value, and DoPoll moves
        /// it into TokenReadSeq after the first poll.
        /// </summary>
        private BOARD_CMD _tokenReadMode;
        /// <summary>
        /// Read commands tried in turn, one per poll, so each listed kind of read is attempted once
        /// in every cycle of five polls.
        /// </summary>
        private static readonly List<BOARD_CMD> TokenReadSeq = new List<BOARD_CMD>
        {
            BOARD_CMD.CMD_ISO15693_INVENTORY,
            BOARD_CMD.CMD_EM4100_READ,
            BOARD_CMD.CMD_MF1_ANTICOLL,
            BOARD_CMD.CMD_SEARCH_UID,
            BOARD_CMD.CMD_MF1_SEL_AUTH_KEY_A
        };
        /// <summary>
        /// Cached length of TokenReadSeq, used by DoPoll to wrap its index back to the start.
        /// </summary>
        private static readonly int MaxTokenReadSeq = TokenReadSeq.Count;
        /// <summary>
        /// Raised after a token reply is decoded, carrying the token number, the type and an
        /// optional Wiegand number. It is invoked on the worker thread.
        /// </summary>
        public EventHandler<Net2TokenReadEventArgs> Net2TokenReadEvent;
        /// <summary>
        /// Raised each time a connection check runs, so a subscriber can verify its own client. It
        /// is invoked synchronously on the caller's thread.
        /// </summary>
        public EventHandler<EventArgs> Net2ClientConnectionCheckEvent;

        public DtrServerStateMachine()
        {
            _dtrConnectedDue = DateTime.Now.Add(_checkDtrConnectedEvery);
            _autoTuneDue = DateTime.Now.Add(TimeSpan.FromSeconds(0));
        }
        /// <summary>
        /// Setting a new state logs the change and reports connection changes. A move to
        /// Disconnected reports the current serial number as lost and clears it, unless the
        /// previous state is the enum's zero value or DiscoverDtr. A move from DiscoverDtr to
        /// PollingForToken reports the serial as connected. Assigning the same value only stores
        /// it.
        /// </summary>
        private DtrServerState DeskTopReaderServerState
        {
            get { return _deskTopReaderServerState; }
            set
            {
                if (value != _deskTopReaderServerState)
                {
                    _logger.InfoFormat("State {0} -> {1}", _deskTopReaderServerState, value);
                    if (value == DtrServerState.Disconnected)
                    {
                        if (_deskTopReaderServerState != default(DtrServerState) && _deskTopReaderServerState != DtrServerState.DiscoverDtr)
                        {
                            _logger.WarnFormat("DTR {0} Disconnected", _connectedBridgeSerialNumber);
                            DesktopReaderSupport.ReplyConnectionToSubscribers(false, _connectedBridgeSerialNumber);
                            // The serial is cleared after the notification, so the next connection
                            // starts from zero.
                            _connectedBridgeSerialNumber = 0;
                        }
                    }
                    else if (value == DtrServerState.PollingForToken && _deskTopReaderServerState == DtrServerState.DiscoverDtr)
                    {
                        _logger.InfoFormat("DTR {0} Connected", _connectedBridgeSerialNumber);
                        DesktopReaderSupport.ReplyConnectionToSubscribers(true, _connectedBridgeSerialNumber);
                    }
                }

                _deskTopReaderServerState = value;
            }
        }

        /// <summary>
        /// Creates a worker only if none exists or the previous one was told to stop. A stopped
        /// worker is joined first, so the old loop has finished before a new one starts. Calling
        /// Start while a worker is running only logs a warning.
        /// </summary>
        public void Start()
        {
            if (_dtrStateMachineWorkerThread == null || !_runStateMachineWorker)
            {
                if (_dtrStateMachineWorkerThread != null)
                {
                    _dtrStateMachineWorkerThread.Join();
                }
                _dtrStateMachineWorkerThread = new Thread(DtrStatemachineRunner)
                {
                    Name = "DtrStateMachineWorker",
                    IsBackground = true
                };

                _runStateMachineWorker = true;
                _dtrStateMachineWorkerThread.Start();
                _logger.Info("DTR StateMachine started.");
            }
            else 
            {
                _logger.Warn("Service already started!");
            }
        }
        
        /// <summary>
        /// Only clears the run flag and does not wait. The worker leaves its loop at the next
        /// check, after finishing its current pass, and its finally block disposes the reader.
        /// </summary>
        public void Stop()
        {
            _runStateMachineWorker = false;
        }

        /// <summary>
        /// Worker body. Each pass runs the handler for the current state, then a zero-interval
        /// connection check, then auto-tune, then the sleep. An exception ends the loop and is
        /// logged, and the finally block disposes any open reader.
        /// </summary>
        private void DtrStatemachineRunner()
        {
            try
            {
                // Starting in Disconnected means the first pass waits for _dtrConnectedDue before
                // discovery begins.
                DeskTopReaderServerState = DtrServerState.Disconnected;
                while (_runStateMachineWorker && !App.ShuttingDown)
                {
                    switch (DeskTopReaderServerState)
                    {
                        case DtrServerState.Disconnected:
                            DeskTopReaderServerState = HandleDisconnected();
                            break;
                        case DtrServerState.DiscoverDtr:
                            DeskTopReaderServerState = HandleDiscoverDtr(_checkDtrConnectedEvery);
                            break;
                        case DtrServerState.PollingForToken:
                            DeskTopReaderServerState = HandlePollingForToken();
                            break;
                        default:
                            // A state outside the three handled ones throws; the catch below logs
                            // it and the worker stops.
                            throw new ArgumentOutOfRangeException(string.Format("_deskTopReaderServerState is {0}", DeskTopReaderServerState));
                    }
                    // Runs after every state step and, once due, rechecks the client and the
                    // device and overrides the state. For example, in the pass where Disconnected
                    // becomes DiscoverDtr, this call opens the reader and moves straight to
                    // PollingForToken, which fires the connected notification. Because the
                    // interval is zero, the next pass repeats the check.
                    DeskTopReaderServerState = HandleDiscoverDtr(_checkDtrAndClientStillConnectedEvery);

                    // Auto-tune runs after the connection check, so it uses a reader the check has
                    // just opened and is skipped when the check has disposed it.
                    HandleAutoTuneAntenna();
                    Thread.Sleep(_pollDelay);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error occured in main worker loop, exitting", ex);
            }
            finally
            {
                _logger.Info("DTR StateMachine Has stopped.");
                if (_usbReader != null)
                {
                    _usbReader.Dispose();
                    _usbReader = null;
                }
            }
        }

        /// <summary>
        /// Stays in polling while DoPoll reports that the PWM command was sent. A failed send or an
        /// exception drops the state to Disconnected.
        /// </summary>
        private DtrServerState HandlePollingForToken()
        {
            return DoPoll() ? DtrServerState.PollingForToken : DtrServerState.Disconnected;
        }

        /// <summary>
        /// Returns the current state unchanged until _dtrConnectedDue. Once due, it raises the
        /// client check, probes the device, returns PollingForToken or Disconnected, and schedules
        /// the next check.
        /// </summary>
        private DtrServerState HandleDiscoverDtr(TimeSpan checkDtrConnectedEvery)
        {
            var retVal = DeskTopReaderServerState;
            if (DateTime.Now >= _dtrConnectedDue)
            {
                retVal = DtrServerState.Disconnected;

                // check for service client still connected
                CheckClientConnection();

                if (IsDtrConnected())
                {
                    retVal = DtrServerState.PollingForToken;
                }
                // The next check is timed from the end of this one, so time spent talking to the
                // device is not counted in the interval.
                _dtrConnectedDue = DateTime.Now.Add(checkDtrConnectedEvery);
            }
            return retVal;
        }

        /// <summary>
        /// Waits in Disconnected until _dtrConnectedDue and then moves to DiscoverDtr. It sends
        /// nothing to the device.
        /// </summary>
        private DtrServerState HandleDisconnected()
        {
            var retVal = DtrServerState.Disconnected;
            if (DateTime.Now >= _dtrConnectedDue)
            {
                retVal = DtrServerState.DiscoverDtr;
            }

            return retVal;
        }
        private int _connectedBridgeSerialNumber;
        private object IsConnectedLock = new object();
        /// <summary>
        /// Calls are serialized on IsConnectedLock. When the device is mounted, the reader is
        /// opened once and its serial number is read on every call. When the device is not mounted,
        /// the reader is disposed. The result is true only for a serial number above zero, so a
        /// reader that fails the serial query counts as disconnected.
        /// </summary>
        public bool IsDtrConnected()
        {
            bool retVal = false;
            lock (IsConnectedLock)
            {
                string deviceName;
                if (HIDDevice.IsDeviceMounted(0x1c7e, 1, out deviceName))
                {
                    if (_usbReader == null)
                    {
                        // The as cast yields null if the created object is not a UsbReader; that
                        // case is handled below.
                        _usbReader = HIDDevice.CreateDevice(typeof(UsbReader), deviceName) as UsbReader;
                    }
                    if (_usbReader != null)
                    {
                        _connectedBridgeSerialNumber = GetUsbReaderSerialNo(_usbReader);
                    }
                    else
                    {
                        _logger.Warn("MSR was null");
                        _connectedBridgeSerialNumber = 0;
                    }
                }
                else
                {
                    _connectedBridgeSerialNumber = 0;
                    if (_usbReader != null)
                    {
                        _usbReader.Dispose();
                        _usbReader = null;
                    }
                }

                // Every failure path above leaves the serial at zero, which makes the result
                // false.
                retVal = _connectedBridgeSerialNumber > 0;
            }

            return retVal;
        }

        /// <summary>
        /// Retunes at most once per _autoTuneEvery while a reader is open. The due time moves
        /// forward whenever an attempt ran, even if it failed or threw, so a failing tune is
        /// retried after three minutes rather than on every pass.
        /// </summary>
        private void HandleAutoTuneAntenna()
        {
            var autoTuneRan = false;
            try
            {
                if (_usbReader != null && DateTime.Now >= _autoTuneDue)
                {
                    autoTuneRan = true;
                    if(!AutoTuneUSBReader(_usbReader))
                        _logger.Warn("DTR Antenna AutoTune Failed");
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error while autotuning DTR antenna", ex);
            }
            finally
            {
                if (autoTuneRan)
                {
                    _autoTuneDue = DateTime.Now.Add(_autoTuneEvery);
                }
            }
        }

        /// <summary>
        /// Raises the check event when there is a subscriber and does nothing otherwise.
        /// </summary>
        public void CheckClientConnection()
        {
            if (Net2ClientConnectionCheckEvent != null)
            {
                Net2ClientConnectionCheckEvent.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Sends the board-info command and then the two ID commands in order. Only when all three
        /// sends succeed and the last reply is acknowledged does it build a 24-bit number from the
        /// first three reply bytes, most significant first. For example, bytes 0x01, 0x02, 0x03
        /// give 0x010203 = 66051. Every other path returns 0.
        /// </summary>
        private int GetUsbReaderSerialNo(UsbReader usbReader)
        {
            try
            {
                if (usbReader != null)
                {
                    if (usbReader.SendMessage(BOARD_CMD.CMD_BOARD_INF, new byte[0], false))
                    {
                        if (usbReader.SendMessage(BOARD_CMD.CMD_BOARD_ID1, new byte[0]))
                        {
                            if (usbReader.SendMessage(BOARD_CMD.CMD_BOARD_ID2, new byte[0]))
                            {
                                if (usbReader._reply._command == (int) ACK_CODE.ACK_RESP_OK)
                                {
                                    return usbReader._reply._data[0] * 0x10000 + usbReader._reply._data[1] * 0x100 + usbReader._reply._data[2];
                                }
                            }
                            else
                            {
                                _logger.Error("ID2");
                            }
                        }
                        else
                        {
                            _logger.ErrorFormat("ID1");
                        }
                    }
                    else
                    {
                        _logger.ErrorFormat("CMD_BOARD_INF failed");
                    }
                }
                else
                {
                    _logger.Error("usbReader is null");
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                _logger.Warn("Disposing as we are now unplugged");
                // Clearing the field makes the next IsDtrConnected call create a fresh reader, and
                // returning 0 makes this check report the reader as disconnected.
                _usbReader = null;
            }
            return 0;
        }

        /// <summary>
        /// Reads the current antenna value and writes a new gain derived from it. It returns true
        /// only when the gain command is acknowledged, and the result of the closing register write
        /// is not checked. Exceptions are logged and give false.
        /// </summary>
        private static bool AutoTuneUSBReader(UsbReader usbReader)
        {
            byte[] antennaLevel = null;
            byte[] closeRegisterWrite = null;
            byte[] openRegisterWrite = null;
            var retVal = false;
            try
            {
                _logger.Info("Performing Autotune");
                // The result of this send is ignored; the register read below decides whether
                // tuning continues.
                usbReader.SendMessage(BOARD_CMD.CMD_BOARD_INF, new byte[0], false);
                if (usbReader.SendMessage(BOARD_CMD.CMD_READ_RES_REG, new byte[0]))
                {
                    if (usbReader._reply._command == (int)ACK_CODE.ACK_RESP_OK)
                    {
                        var received = usbReader._reply._data[0];
                        _logger.InfoFormat("Current Antenna level is {0}", received);
                        antennaLevel = new byte[1];
                        // The new level is received * 2 + 0xFF kept to its low byte, which equals
                        // twice the value minus one, modulo 256. For example, received 64 gives
                        // 383 & 0xFF = 127, and received 0 gives 255.
                        antennaLevel[0] = (byte) (0xFF & (received * 2 + 0xFF));
                        openRegisterWrite = new byte[] { 0x0E, 0x01 };
                        closeRegisterWrite = new byte[] { 0x0E, 0x00 };

                        // The gain change is bracketed by two register writes: openRegisterWrite
                        // before it and closeRegisterWrite after it. The closing write is sent only
                        // when both earlier steps were acknowledged.
                        if (!usbReader.SendMessage(BOARD_CMD.CMD_TRAN_SET_REG, openRegisterWrite))
                        {
                            _logger.Error("CMD_TRAN_SET_REG failed");
                        }
                        else if (usbReader._reply._command != (int)ACK_CODE.ACK_RESP_OK)
                        {
                            _logger.Error("Error reading CMD_TRAN_SET_REG response");
                        }
                        else if (!usbReader.SendMessage(BOARD_CMD.CMD_ADJ_GAIN, antennaLevel))
                        {
                            _logger.Error("CMD_ADJ_GAIN failed");
                        }
                        else if (usbReader._reply._command != (int)ACK_CODE.ACK_RESP_OK)
                        {
                            _logger.Error("Failed to adjust DTR Antenna level");
                        }
                        else
                        {
                            usbReader.SendMessage(BOARD_CMD.CMD_TRAN_SET_REG, closeRegisterWrite);
                            retVal = true;
                            _logger.InfoFormat("Antenna level set to {0}", antennaLevel[0]);
                        }
                    }
                    else
                    {
                        _logger.Error("Error reading CMD_READ_RES_REG response");
                    }
                }
                else
                {
                    _logger.Error("Error issuing CMD_READ_RES_REG command");
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            finally
            {
                _logger.Info("Autotune Finished");
            }
            return retVal;
        }

        /// <summary>
        /// Reads four bytes from the offset, most significant first, as an unsigned value (the loop
        /// stops at LENGTH - 1) and returns the value in the given base. Base 2 results are
        /// zero-padded to 32 characters and base 16 results to 10; other bases are not padded. For
        /// example, bytes 00 00 01 0A in base 16 give "10a", which is padded to "000000010a".
        /// </summary>
        private static string GetUsbReaderDataOffset(byte[] buffer, int offset, int newBase)
        {
            const int LENGTH = 5;
            int count = 0;
            UInt32 numericValue = 0;

            //0..3
            for (int i = 0; i < LENGTH - 1; i++)
            {
                // Each step shifts the value up one byte and adds the next byte; offset advances
                // with the loop.
                numericValue = (UInt32) (numericValue*0x100 + buffer[offset++]);
            }

            string result = Convert.ToString(numericValue, newBase);

            if (newBase == 2)
            {
                count = 32;
            }
            else if (newBase == 16)
            {
                count = 10;
            }
            //prepend leading zeros
            if (count > 0)
            {
                while (result.Length != count)
                    result = "0" + result;
            }
            return result;
        }

        /// <summary>
        /// Takes the four reply bytes from index 1 as hex, converts them back to an unsigned value
        /// and then to decimal text, keeps at most the last ten digits, and parses the result. For
        /// example, bytes 00 01 E2 40 give 0x1E240 = 123456. A value above int.MaxValue fails
        /// TryParse, so 0 is returned.
        /// </summary>
        private static int DeriveEM4100TokenNo(UsbReader rdr)
        {
            var retVal = Convert.ToUInt32(GetUsbReaderDataOffset(rdr._reply._data, 1, 16), 16).ToString();
            var trimmedRetVal = retVal.TrimStart(new[] { '0' });
            var result = trimmedRetVal.Length > 10 ? trimmedRetVal.Substring(trimmedRetVal.Length - 10, 10).TrimStart(new[] { '0' }) : trimmedRetVal;
            int numvalue;
            int.TryParse(result, out numvalue);
            return numvalue;

        }

        /// <summary>
        /// Same decoding as the token number but one byte later, from index 2, parsed as a signed
        /// int. For example, bytes 00 00 30 39 give 12345. A failed parse returns 0.
        /// </summary>
        private static int DeriveEM4100WiegandNo(UsbReader rdr)
        {
            string result = Convert.ToInt32(GetUsbReaderDataOffset(rdr._reply._data, 2, 16), 16).ToString();
            int numericresult;
            int.TryParse(result.TrimStart(new[] { '0' }), out numericresult);
            return numericresult;
        }

        /// <summary>
        /// Builds a 32-bit value from the first four reply bytes, most significant first, and keeps
        /// its last six decimal digits. For example, 12 34 56 78 gives 0x12345678 = 305419896, so
        /// the token number is 419896.
        /// </summary>
        private static int DeriveMifareTokenNo(UsbReader rdr)
        {
            uint longValue = (uint)(rdr._reply._data[0] * 0x1000000 + rdr._reply._data[1] * 0x10000 + rdr._reply._data[2] * 0x100 + rdr._reply._data[3]);
            return (int)(longValue % 1000000);
        }

        /// <summary>
        /// Uses bytes 1 to 3 only, most significant first. For 12 34 56 78 that is 0x345678 =
        /// 3430008.
        /// </summary>
        private static int DeriveMifareWiegandNo(UsbReader rdr)
        {
            return rdr._reply._data[1] * 0x10000 + rdr._reply._data[2] * 0x100 + rdr._reply._data[3];
        }

        /// <summary>
        /// Returns false if the service key or its DisplayName is missing, or if the name differs.
        /// Otherwise it returns true, unless PAGE 6 ends with the given pattern and PAGE 08 also
        /// starts with the given pattern.
        /// </summary>
        private static bool IsReversionToModeOneRequired(IDictionary<string, string> pageSet)
        {
            // OpenSubKey with a single argument opens the key read-only and returns null when the
            // key is absent, which is checked next.
            var helpServiceKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\HELPSVC");
            if (helpServiceKey == null)
            {
                return false;
            }
            object displayName = helpServiceKey.GetValue("DisplayName");
            if (displayName == null)
            {
                return false;
            }
            if (Convert.ToString(displayName) != "Microsoft Help and Support")
            {
                return false;
            }
            if ((pageSet["PAGE 6"]).EndsWith("88 88 88 88"))
            {
                return (!(pageSet["PAGE 08"]).StartsWith("FF FF FF"));
            }
            return true;
        }
        /// <summary>
        /// Turns the first eight characters of hexData into four bytes, two characters per byte,
        /// and copies them into the buffer at the offset. For example, "0A1B2C3D" writes 0x0A,
        /// 0x1B, 0x2C, 0x3D. Fewer than eight characters, or a pair that is not hex, makes it
        /// throw.
        /// </summary>
        private static void SetUsbReaderDataOffset(byte[] buffer, int offset, IEnumerable<char> hexData)
        {
            var data = new byte[4];
            var hexChars = hexData.ToArray();
            for (var i = 0; i < data.Length; i++)
            {
                var charIndex = i*2;
                var byteHex = hexChars[charIndex].ToString() + hexChars[charIndex + 1];
                data[i] = Convert.ToByte(byteHex, 16);
            }
            Array.Copy(data, 0, buffer, offset, data.Length);
        }
        /// <summary>
        /// Builds a register block from the first four reply bytes and from values taken from the
        /// pages, then sends it with CMD_WRITE_REG_BLOCK4. The send result is not checked, and a
        /// reply that is not acknowledged is only logged.
        /// </summary>
        private static void RevertTokenToModeOne(IDictionary<string, string> pageSet, UsbReader reader)
        {
            var byteArray = new byte[6];
            Array.Copy(reader._reply._data, byteArray, 4);
            var newKey = pageSet["PAGE 4"];
            var newData = string.Concat((pageSet["PAGE 9"]).Substring(0, 4), "FF");
            SetUsbReaderDataOffset(byteArray, 4, newKey);
            SetUsbReaderDataOffset(byteArray, 10, newData);
            SetUsbReaderDataOffset(byteArray, 24, "B224");
            SetUsbReaderDataOffset(byteArray, 16, "1A1A2B3C5D5E");
            reader.SendMessage(BOARD_CMD.CMD_WRITE_REG_BLOCK4, byteArray);
            _logger.Info("Issued CMD_WRITE_REG_BLOCK4");
            if (reader._reply._command != (int) ACK_CODE.ACK_RESP_OK)
            {
                _logger.Error("Error issuing CMD_WRITE_REG_BLOCK4 command");
            }
        }

        /// <summary>
        /// Chooses a decoding from cardSecurity, which is characters 26 to 29 of PAGE 7. One value
        /// may first trigger the reversion write and then decodes PAGE 5 followed by PAGE 4. A
        /// second value decodes according to the card type. Any other value gives 0.
        /// </summary>
        private static int DeriveHitagTokenNo(IDictionary<string, string> pageSet, UsbReader attachedReader)
        {
            var cardSecurity = pageSet["PAGE 7"].Substring(26, 4);
            // Maps pattern strings to single hex digits. The table is passed to DeriveNet2No,
            // DeriveZallerenCardType and DeriveZallerenNo.
            var b2DPats = new Dictionary<string, string>
            {
                {"00 01 7E 7F", "0"},
                {"00 02 7E 7E", "1"},
                {"02 00 7E 7D", "2"},
                {"00 04 7E 7B", "3"},
                {"00 09 7E 76", "4"},
                {"02 04 7E 79", "5"},
                {"04 00 7E 75", "6"},
                {"03 04 7E 71", "7"},
                {"21 80 5E 7F", "8"},
                {"22 00 5E 7D", "9"},
                {"42 00 5E 7D", "A"},
                {"23 00 5E 7C", "B"},
                {"26 80 5E 79", "C"},
                {"C4 01 3E 7E", "D"},
                {"C7 21 3E 6E", "E"},
                {"C7 09 3E 76", "F"},
            };
            if (cardSecurity == "C1 1B 3E 64")
            {
                if (IsReversionToModeOneRequired(pageSet))
                {
                    _logger.Info("Board reversion to mode one required");
                    RevertTokenToModeOne(pageSet, attachedReader);
                }
                return DeriveNet2No(pageSet["PAGE 5"] + pageSet["PAGE 4"], b2DPats);
            }
            if (cardSecurity != "C0 18 3F 67")
            {
                return 0;
            }
            var result = DeriveZallerenCardType(b2DPats, pageSet);
            _logger.InfoFormat("Token type {0}", result);

            if (result == ZallerenCardTypes.Net2)
            {
                return DeriveZallerenNo(b2DPats, pageSet);
            }

            // For card types other than Net2, only the first 27 characters of the combined pages
            // are decoded.
            return DeriveNet2No((pageSet["PAGE 5"] + pageSet["PAGE 4"]).Substring(0, 27), b2DPats);
        }

        /// <summary>
        /// Walks the string in 23-character chunks while more than 23 characters remain from i,
        /// mapping each chunk to a digit through b2dPats. One chunk value is replaced by another
        /// when it appears first and for as long as it repeats. Two chunk values end the walk. An
        /// unmapped chunk ends the walk if the rest of the string is all '0', and otherwise returns
        /// 0. The digits are then left-padded to ten and the last ten are parsed.
        /// </summary>
        private static int DeriveNet2No(string pages4And5Bin, IDictionary<string, string> b2dPats)
        {

            // Input shorter than seven characters is rejected with 0 before the walk.
            if (pages4And5Bin.Length < 7)
            {
                _logger.ErrorFormat("Invalid HITAG bin line {0} not correct length", pages4And5Bin);
                return 0;
            }
            var net2No = new StringBuilder();
            var is2ND = false;
            // i advances by 23 per chunk, except that it jumps to 32 once twenty digits have been
            // collected.
            for (int i = 0; i < pages4And5Bin.Length - 23; )
            {
                var part = pages4And5Bin.Substring(i, 23);
                string rest;
                // is2ND records that the substitution started at the first chunk, so consecutive
                // repeats of that chunk are substituted too; the first different chunk clears it.
                if (i == 0 && part == "01 10 57 7F 67 E2 9D A8")
                {
                    _logger.Info("Possible SE Tag");
                    part = "80 08 7F 77 4F E4 B6 BD";
                    is2ND = true;
                }
                else if (is2ND)
                {
                    if (part == "01 10 57 7F 67 E2 9D A8")
                    {
                        part = "80 08 7F 77 4F E4 B6 BD";
                    }
                    else
                    {
                        is2ND = false;
                    }
                }

                if (!b2dPats.ContainsKey(part))
                {
                    rest = pages4And5Bin.Substring(i);
                    // A remainder made only of '0' characters is treated as a read with no data.
                    // The walk stops and keeps the digits already found.
                    if (String.Equals(new String('0', rest.Length), rest))
                    {
                        _logger.Info("Possible Unauthorised read");
                        break;
                    }
                    _logger.ErrorFormat("Token Data {0} does not map to valid net2 token, leftwise invalid sequence is {1}", pages4And5Bin, i);
                    return 0;
                }

                if (part == "01 10 78 7F 67 E1 86 65")
                    break;
                if (part == "01 10 80 7F 67 E1 80 88")
                    break;
                net2No.Append(b2dPats[part]);
                i = (net2No.Length == 20 ? 32 : i + 23);
            }

            // For example, digits "1234" become "0000001234" and parse as 1234; with more than ten
            // digits, only the last ten are kept.
            var unPaddedNumber = net2No.ToString().PadLeft(10, '0');
            return int.Parse(unPaddedNumber.Substring(unPaddedNumber.Length - 10));
        }
        /// <summary>
        /// The header is characters 23 to 25 of PAGE 4, and it is used only when it equals the
        /// first three characters of PAGE 1 and parses as an int. Each page string must be longer
        /// than 23 characters to be considered. In every other case the type is Zalleren.
        /// </summary>
        private static TokenTypes GetTokenType(IDictionary<string, string> pageSet)
        {
            const int OFFSET = 23;
            var pages4Onward = pageSet["PAGE 4"];
            var header = "";
            var pagesOthers = "";
            var pages1And2 = pageSet["PAGE 1"];
            if (pages4Onward.Length > OFFSET)
            {
                header = pages4Onward.Substring(OFFSET, 3);
            }
            if (pages1And2.Length > OFFSET)
            {
                pagesOthers = pages1And2.Substring(0, 3);
            }
            var retVal = TokenTypes.Zalleren;
            if (header.Length > 0 && header == pagesOthers)
            {
                int intHeader;
                if (int.TryParse(header, out intHeader))
                {
                    retVal = (TokenTypes)intHeader;
                } 
            }
            return retVal;
        }
        /// <summary>
        /// Logs the raw reply, decodes it according to the command that produced it, and then, if
        /// there is a subscriber, sends a PWM command and raises Net2TokenReadEvent. Only EM4100,
        /// UID search and Mifare reads set a Wiegand number; the inventory read leaves it null.
        /// </summary>
        private void ExtractTokenData(UsbReader usbReader)
        {
            TokenTypes tokenType = TokenTypes.Zalleren;
            int tokenNo = 0;
            int? wiegandNo = null;
            var buffString = string.Empty;
            _logger.InfoFormat("Token type {0} read in mode {1}", tokenType, _tokenReadMode);
            for (var i = 0; i < usbReader._reply._data.Length; i++)
            {
                buffString += string.Format("0x{0} ", usbReader._reply._data[i]);
            }
            _logger.InfoFormat("Raw returned from readers {0}", buffString);

            switch (_tokenReadMode)
            {
                case BOARD_CMD.CMD_ISO15693_INVENTORY:
                    // Four reply windows, starting at bytes 17, 24, 16 and 6, are each rendered
                    // twice: the even page in base 2 and the odd page in base 16.
                    var pageSet = new Dictionary<string, string>
                    {
                        { "PAGE 0", GetUsbReaderDataOffset(usbReader._reply._data, 17, 2) }, 
                        { "PAGE 1", GetUsbReaderDataOffset(usbReader._reply._data, 17, 16) }, 
                        { "PAGE 2", GetUsbReaderDataOffset(usbReader._reply._data, 24, 2) }, 
                        { "PAGE 3", GetUsbReaderDataOffset(usbReader._reply._data, 24, 16) }, 
                        { "PAGE 4", GetUsbReaderDataOffset(usbReader._reply._data, 16, 2) }, 
                        { "PAGE 5", GetUsbReaderDataOffset(usbReader._reply._data, 16, 16) }, 
                        { "PAGE 6", GetUsbReaderDataOffset(usbReader._reply._data, 6, 2) }, 
                        { "PAGE 7", GetUsbReaderDataOffset(usbReader._reply._data, 6, 16) }, 
                    };
                    tokenType = GetTokenType(pageSet);
                    tokenNo = DeriveHitagTokenNo(pageSet, usbReader);
                    break;
                case BOARD_CMD.CMD_SEARCH_UID:
                case BOARD_CMD.CMD_EM4100_READ:
                    // CMD_SEARCH_UID replies use the same decoding as EM4100 reads.
                    tokenType = TokenTypes.Zalleren;
                    tokenNo = DeriveEM4100TokenNo(usbReader);
                    wiegandNo = DeriveEM4100WiegandNo(usbReader);
                    break;
                case BOARD_CMD.CMD_MF1_ANTICOLL:
                case BOARD_CMD.CMD_MF1_SEL_AUTH_KEY_A:
                    tokenType = TokenTypes.Zalleren;
                    tokenNo = DeriveMifareTokenNo(usbReader);
                    wiegandNo = DeriveMifareWiegandNo(usbReader);
                    break;
                // An unlisted mode, such as the initial default, leaves token number 0, type
                // Zalleren and no Wiegand number, and the event is still raised with those values.
                default:
                    _logger.WarnFormat("Pollmode is {0} and invalid token type was read, fallback to zalleren", _tokenReadMode.ToString());
                    break;
            }
            _logger.InfoFormat("Token number:{0} Wiegand number:{1}", tokenNo, wiegandNo);

            if (Net2TokenReadEvent != null)
            {
                byte[] noise = { (byte)(10 + 10) };
                // Sent before the event is raised and only when there is a subscriber; its result
                // is not checked.
                usbReader.SendMessage(BOARD_CMD.CMD_SET_PWM, noise);
                Net2TokenReadEvent.Invoke(this, new Net2TokenReadEventArgs(tokenNo, tokenType, wiegandNo));
            }
        }

        /// <summary>
        /// Performs one poll: sets PWM, requests data with the current read command, decodes any
        /// token, optionally resets the buzzer, and then advances to the next read command. It
        /// returns true whenever the PWM command was sent, whether or not a token was present. An
        /// exception returns false, which drops the state to Disconnected.
        /// </summary>
        private bool DoPoll()
        {
            var retVal = false;
            _logger.DebugFormat("Polling");
            if (_usbReader != null)
            {
                var pwm = new byte[] {10};
                try
                {
                    if (_usbReader.SendMessage(BOARD_CMD.CMD_SET_PWM, pwm))
                    {
                        if (RequestDataFromReader(_usbReader, _tokenReadMode))
                        {
                            ExtractTokenData(_usbReader);

                            if (DesktopReaderSettings.ShouldSoundBuzzer)
                            {
                                // Sends a single zero byte after a decoded token when
                                // ShouldSoundBuzzer is set; a failed send is only logged.
                                if (!_usbReader.SendMessage(BOARD_CMD.CMD_SET_BUZZER, new byte[1]))
                                {
                                    _logger.Warn("Couldnt reset buzzer to off");
                                }
                            }
                        }

                        // Advances through the sequence cyclically. A mode not in the list gives
                        // IndexOf -1, so the next mode is index 0. For example, from
                        // CMD_MF1_SEL_AUTH_KEY_A at index 4, adding one gives 5, which wraps to 0,
                        // CMD_ISO15693_INVENTORY.
                        int nextModeIndex = TokenReadSeq.IndexOf(_tokenReadMode);
                        nextModeIndex += 1;
                        if (nextModeIndex >= MaxTokenReadSeq)
                            nextModeIndex = 0;
                        _tokenReadMode = TokenReadSeq[nextModeIndex];
                        retVal = true;
                    }
                }
                catch (Exception ex)
                {
                    _logger.Warn("Error occured sending usb command", ex);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns true only when the send succeeds, the reply is acknowledged and the reply
        /// carries at least 34 data bytes. A shorter acknowledged reply counts as no token.
        /// Exceptions are logged and give false.
        /// </summary>
        private static bool RequestDataFromReader(UsbReader rdr, BOARD_CMD req)
        {
            var retVal = false;
            try
            {
                if (rdr.SendMessage(req, new byte[0]))
                {
                    Console.WriteLine(rdr._reply._command);
                    if (rdr._reply._command == (int)ACK_CODE.ACK_RESP_OK)
                    {
                        retVal = rdr._reply._data.Length >= 34;
                    }
                }
                else
                {
                    _logger.Warn("Request to send message failed");
                }
            }
            catch (Exception ex)
            {
                _logger.Warn(ex);
            }
            return retVal;
        }
    }
}
