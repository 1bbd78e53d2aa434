/*
 * Drives one networked IO board through a shared request/reply message object and keeps the
 * board's database row in step with it. Board commands, apart from the UDP settings broadcast and
 * the TFTP upload, go through SendMessage or SendMessageNoResend, which lock the shared outbound
 * message, stamp a rising message ID and keep each thread's reply in thread-local storage for the
 * caller to parse as XML. Encrypted sends need an AES engine, installed either by GetAESKeyHash
 * from a stored key or by CreateAESKey through an RSA exchange. Firmware goes up either as a
 * streamed hex file or as a TFTP image. Setting OnlineStatus records the change and raises events
 * on the thread pool.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Reflection;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using log4net;

using Zalleren.Net2.Utils;
using Zalleren.Net2.Language;
using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.IOBoardInterface
{
    /// <summary>
    /// Abstract base for a board reached over IP; the database methods need ConnectionString and
    /// the Nsp_ procedure names set before they run, and encrypted sends need an AES engine
    /// installed first.
    /// </summary>
    public abstract class IPDevice : Device, IIPDevice
    {
        // variables
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Each database method opens its own SqlConnection from this string and disposes it before
        /// returning, so no connection is held between calls.
        /// </summary>
        private string _connectionString;
        /// <summary>
        /// Stored procedure names are assigned from outside through the matching properties; the
        /// save, status and session-key methods run whatever name is held here at call time.
        /// </summary>
        private string _nsp_UpdateIOBoard;
        private string _nsp_UpdateCurrentIP;
        private string _nsp_UpdateStatus;
        private string _nsp_AddSessionKey;
        /// <summary>
        /// ResetOfflineTimeout sets this to 16 on every heartbeat; the class reads and writes it
        /// only through the OfflineTimeout property.
        /// </summary>
        private int _offlineTimeout;
        /// <summary>
        /// Changed under _onlineStatusLock by the OnlineStatus setter, which also writes the
        /// database and raises events; SetOnlineStatusNoDbUpdate writes it directly and does none
        /// of that.
        /// </summary>
        private GlobalDefs.ONLINE_STATUS _onLineStatus;
        private GlobalDefs.CONFIGURATION_STATUS _status;
        /// <summary>
        /// Holds the single background thread started by RunCreateAESKey; a new call aborts the one
        /// held here before starting another.
        /// </summary>
        private Thread _threadCreateAESKey;
        public int _sharedKeyID;
        // status and settings
        private uint _msgID;
        // Each thread keeps its own XML document and reply, so a send on another thread never
        // replaces the one being read.
        private XmlDocument _xmlDoc { get => _xmlDocs.Value; set => _xmlDocs.Value = value; }
        private readonly ThreadLocal<XmlDocument> _xmlDocs = new ThreadLocal<XmlDocument>();

        // network
        private readonly MACAddress _macAddress;
        /// <summary>
        /// Current address of the board; the IPAddress setter also copies it into the outbound
        /// message, so sends always go to the address last set through that property.
        /// </summary>
        private IPAddress _ipAddress;
        private IPAddress _subnet;
        private IPAddress _gateway;
        /// <summary>
        /// The three static settings are loaded by ReadIPSettingsFromDB and written back by
        /// SaveAllSettingsToDb, which calls ToString on each and so needs all three non-null.
        /// </summary>
        private IPAddress _staticIPAddress;
        private IPAddress _staticSubnet;
        private IPAddress _staticGateway;
        private bool _useDHCP;
        /// <summary>
        /// The Port setter copies this into the outbound message, but GetHeartbeatOptions writes
        /// the field directly with the board's heartbeat port, so after that call this field and
        /// the port used for sending can differ.
        /// </summary>
        private uint _port;
        private uint _heartbeatRate;
        private IPAddress _notifyIPAddress;
        private string _hostName;

        // others;
        internal uint _rebootTimestamp;
        /// <summary>
        /// Receives the prior value each time RebootTimeStamp is set, so PreviousTimeStamp lags by
        /// exactly one assignment.
        /// </summary>
        private uint _lastRebootTimestamp;
        protected internal int _ipDeviceID;
        /// <summary>
        /// Becomes true once SaveCurrentIPAddrsToDb completes without an exception; nothing in the
        /// class sets it back to false.
        /// </summary>
        private bool _currentIPAddrsSavedToDb;
        /// <summary>
        /// Guards the shared outbound message and the message counter; CreateAESKey also takes it
        /// around a send, which works because Monitor locks are re-entrant on the same thread.
        /// </summary>
        private readonly object SendMessageLock = new object();
        private bool _requireConfigure;
        private readonly object _onlineStatusLock = new object();
        /// <summary>
        /// Updated from the ACTIVEBANK field by GetSystemInformation; UpdateFirmwareImagesRev2
        /// compares it before and after an upload to judge success.
        /// </summary>
        private uint _activeBank;
        
        //firmware versions
        public static int GEN2_FW_VER;
        public static int REQUIRED_FIRMWARE_VERSION_REV1;
        public static int REQUIRED_FIRMWARE_VERSION_REV2;
        public static uint PCB_REV1 = 0;

        /// <summary>Length of the AES key and IV block (16 + 16 bytes), and of a shared key.</summary>
        public const int USER_SECTOR_AES_KEY_SIZE = 32;
        /// <summary>Key container of the RSA key used to exchange the AES key with a board.</summary>
        public const string E2E_CONTAINER_NAME = StoreKey.KS_LOCATION;

        // AES256 variables
        private Aes _cipherAES;
        /// <summary>
        /// The live key and IV arrays are readonly and filled in place, so each new Aes engine
        /// receives these same array objects.
        /// </summary>
        private readonly byte[] _aesKey;
        private readonly byte[] _aesIV;
        /// <summary>
        /// GetAESKeyHash uses the default key, IV and key-block hash when the database holds no
        /// enabled key for the board.
        /// </summary>
        private readonly byte[] DEFAULT_AES_KEY;
        private readonly byte[] DEFAULT_AES_IV;
        private byte[] DEFAULT_AES_RANDOM_DATA;
        private readonly byte[] DEFAULT_KEYBLOCK_HASH;

        // candidates for AES encryption keys, iVs and random data
        private readonly byte[] _aesKeyCandidate;
        private readonly byte[] _aesIVCandidate;
        private readonly byte[] _aesRandDataCandidate;

        // messages
        private readonly HwiTcpMessage _outboundMessage;
        /// <summary>
        /// Backed by a ThreadLocal, so a caller reads the reply to its own last send even while
        /// another thread is sending.
        /// </summary>
        public HwiTcpMessage _responseMessage { get => _responseMessages.Value; set => _responseMessages.Value = value; }
        private readonly ThreadLocal<HwiTcpMessage> _responseMessages = new ThreadLocal<HwiTcpMessage>();

        // boot sequence
        private readonly string _bootsectorFile;

        /// <summary>
        /// Matches the first line of a firmware file: two hex digits each for the start and stop
        /// flash block, the names of two apps, and a 28-character base64 hash, which is the length
        /// base64 gives for 20 bytes.
        /// </summary>
        private const string IOB_FIRMWARE_PATTERN_HEADER = "<startblock>(?<START>[a-fA-F0-9]{2})</startblock><stopblock>(?<STOP>[a-fA-F0-9]{2})</stopblock><firstapp>(?<FIRSTAPP>\\w*(?x))</firstapp><secondapp>(?<SECONDAPP>\\w*(?x))</secondapp><hash>(?<HASH>[a-zA-Z0-9+/=]{28})</hash>";

        /// <summary>
        /// SetBootstrapMode sends the value of a member as hex through ToString("X"), which pads an
        /// int-based enum to eight digits.
        /// </summary>
        public enum BootStrapMode
        {
            Update = 253407963,
            Normal = 454117690,
        }
        /// <summary>
        /// Member names are what the firmware header's FIRSTAPP and SECONDAPP groups must hold for
        /// Enum.Parse to succeed; with a long base type, ToString("X") sends sixteen hex digits.
        /// </summary>
        public enum RunAppID : long
        {
            Block_40 = 962451546L,
            Block_41 = 1731451416L,
            Block_42 = 1457434146L,
            Block_43 = 2027151701L,
            Block_44 = 971309362L,
            Block_45 = 2076905909L,
            Block_46 = 502144369L,
            Block_47 = 830125337L,
            Block_48 = 594503544L,
            Block_49 = 454116228L,
            Block_4A = 348504534L,
            Block_4B = 1619777867L,
            Block_4C = 992179374L,
            Block_4D = 609502360L,
            Block_4E = 1074194954L,
            Block_4F = 348273997L,
            Block_50 = 343144352L,
            Block_51 = 221780331L,
            Block_52 = 81912897L,
            Block_53 = 1647766138L,
            Block_54 = 1675557069L,
            Block_55 = 785449242L,
            Block_56 = 49236282L,
            Block_57 = 595211589L,
            Block_58 = 733824931L,
            Block_59 = 24884814L,
            Block_5A = 837562327L,
            Block_5B = 1636965158L,
            Block_5C = 212651689L,
            Block_5D = 253429857L,
            Block_5E = 1111313908L,
            Block_5F = 65488365L,
        }

        //events

        #region GoneOnline events
        public event EventHandler GoneOnline;
        #endregion
        #region GoneOffline events
        /// <summary>
        /// Raised through InvokeGoneOffline on a thread-pool thread when OnlineStatus changes to
        /// OFFLINE.
        /// </summary>
        public event EventHandler GoneOffline;

        /// <summary>
        /// Called through QueueGoneOfflineEvent; copying the delegate first means a handler removed
        /// between the null check and the call cannot cause a NullReferenceException.
        /// </summary>
        protected internal void InvokeGoneOffline(EventArgs e)
        {
            EventHandler handler = GoneOffline; // Copy to a temporary variable to be thread-safe.
            if (handler != null)
                handler(this, e);
        }
        #endregion
        #region Heartbeat events
        /// <summary>
        /// Raised on a thread-pool thread by ResetOfflineTimeout each time a heartbeat resets the
        /// timeout.
        /// </summary>
        public event EventHandler Heartbeat;
        #endregion

        #region Firmware Update Progress events
        /// <summary>
        /// Delegates used to notify any subscribers of firmware update progress.  
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void FirmwareUpdateProgressEventHandler(object sender, FWUpdateEventArgs e);
        /// <summary>
        /// Within this class it is raised only by UpdateFirmwareImagesRev1, with a FAILURE status,
        /// when that update throws.
        /// </summary>
        public event FirmwareUpdateProgressEventHandler FirmwareUpdateProgressEvent;
        #endregion
       
        #region NewHWEvent events
        public delegate void Net10NewHWEventHandler(object sender, Net10NewHWEventArgs e);
        public event Net10NewHWEventHandler Net10NewHWEvent;
        #endregion

        #region NewEvent events
        public delegate void Net10NewEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Raised by OnNewEvent after RaiseOnlineStatusChanged has written an online-status history
        /// row.
        /// </summary>
        public event Net10NewEventHandler Net10NewEvent;
        #endregion

        /// <summary>
        /// A device not yet in the database (ID -1), offline, spoken to in plain text until its
        /// AES key is read. The boards' factory AES key, IV and key-block hash are not in the
        /// source: zero bytes stand in for them.
        /// </summary>
        protected IPDevice(MACAddress macAddress, IPAddress ipAddress, uint port)
        {
            _macAddress = macAddress;
            // The message object has to exist before the IPAddress and Port setters run below,
            // because both setters write into it; reversed, they would throw
            // NullReferenceException.
            _outboundMessage = new HwiTcpMessage(macAddress, null);
            IPAddress = ipAddress;
            Port = port;
            _ipDeviceID = -1;
            _onLineStatus = GlobalDefs.ONLINE_STATUS.OFFLINE;
            _status = GlobalDefs.CONFIGURATION_STATUS.UNKNOWN;

            // Allocated once at fixed sizes; later code copies bytes into these arrays rather than
            // replacing them, which the readonly fields require.
            _aesKey = new byte[16];
            _aesIV = new byte[16];
            _aesKeyCandidate = new byte[16];
            _aesIVCandidate = new byte[16];
            _aesRandDataCandidate = new byte[USER_SECTOR_AES_KEY_SIZE];
            DEFAULT_AES_KEY = new byte[16];
            DEFAULT_AES_IV = new byte[16];
            DEFAULT_AES_RANDOM_DATA = new byte[USER_SECTOR_AES_KEY_SIZE];
            DEFAULT_KEYBLOCK_HASH = new byte[20];

            // The registry lookup happens during construction, so a missing firmware section or
            // key affects every new device object, not just firmware updates.
            _bootsectorFile = RegistryFunctions.ReadStringFromRegistry(RegistryFunctions.GetRegistryKey(IOBoard.FIRMWARE_SECTION), IOBoard.FIRMWARE_BASE_PATH_KEY) + IOBoard.FIRMWARE_FILENAME_BOOTSECTOR;
        }

        #region properties
        public bool Detected { get; set; }

        protected internal string ConnectionString
        {
            get { return _connectionString; }
            set { _connectionString = value; }
        }

        /// <summary>
        /// Property to store the Stored Procedures
        /// </summary>
        protected internal string Nsp_IsIOBoardInDb { get; set; }

        /// <summary>
        /// Property to store the Stored Procedures
        /// </summary>
        protected internal string Nsp_UpdateIOBoard
        {
            get { return _nsp_UpdateIOBoard; }
            set { _nsp_UpdateIOBoard = value; }
        }
        /// <summary>
        /// Property to store the Stored Procedures
        /// </summary>
        protected internal string Nsp_UpdateCurrentIP
        {
            get { return _nsp_UpdateCurrentIP; }
            set { _nsp_UpdateCurrentIP = value; }
        }
        /// <summary>
        /// Property to store the Stored Procedures
        /// </summary>
        protected internal string Nsp_UpdateStatus
        {
            get { return _nsp_UpdateStatus; }
            set { _nsp_UpdateStatus = value; }
        }
        /// <summary>
        /// Property to store the Stored Procedures
        /// </summary>
        protected internal string Nsp_AddSessionKey
        {
            get { return _nsp_AddSessionKey; }
            set { _nsp_AddSessionKey = value; }
        }
        #endregion

        #region Setup Device 

        public virtual void SaveAllSettingsToDb()
        {
            using (SqlConnection conn = new SqlConnection(_connectionString))
            {
                conn.Open();

                using (SqlCommand dCmd = new SqlCommand(_nsp_UpdateIOBoard, conn))
                {
                    dCmd.CommandType = CommandType.StoredProcedure;
                    // The default host name is stored back into _hostName, so later saves reuse it
                    // rather than rebuilding it.
                    if (String.IsNullOrEmpty(_hostName))
                        _hostName = Lang.LoadString("IOB100_hostname") + "-" + _macAddress.Value;
                    SqlParameter[] _oSqlParams = new SqlParameter[]
                {
                    new SqlParameter("@id",SqlDbType.Int) {Direction = ParameterDirection.Output},
                    new SqlParameter("@serial_no", SqlDbType.NVarChar,17) {Value = _macAddress.FormattedValue},
                    new SqlParameter("@host_name", SqlDbType.NVarChar,63) {Value = _hostName},    
                    new SqlParameter("@dhcp_enabled", SqlDbType.Bit) {Value = _useDHCP},
                    new SqlParameter("@static_ip_address",   SqlDbType.NVarChar,16) {Value = _staticIPAddress.ToString()},
                    new SqlParameter("@static_subnet_mask",  SqlDbType.NVarChar,16) {Value = _staticSubnet.ToString()},
                    new SqlParameter("@static_gateway",  SqlDbType.NVarChar,16) {Value = _staticGateway.ToString()},
                    new SqlParameter("@reader_ip_address",   SqlDbType.NVarChar,16) {Value = _ipAddress.ToString()},
                    new SqlParameter("@reader_subnet_mask",  SqlDbType.NVarChar,16) {Value = _subnet.ToString()},
                    new SqlParameter("@reader_gateway",  SqlDbType.NVarChar,16) {Value = _gateway.ToString()},
                    new SqlParameter("@key_id",  SqlDbType.Int) {Value = _sharedKeyID},
                    new SqlParameter("@firmware_version", SqlDbType.NVarChar,8) {Value = FirmwareVersion},
                    new SqlParameter("@comments", SqlDbType.NVarChar,63) {Value = Lang.LoadString("IOB100_hostname") + "-" + _macAddress.Value},
                    new SqlParameter("@result", SqlDbType.Int) {Direction = ParameterDirection.ReturnValue}
                };
                    dCmd.Parameters.AddRange(_oSqlParams);
                    dCmd.UpdatedRowSource = UpdateRowSource.OutputParameters;
                    dCmd.ExecuteNonQuery();
                    // The cast requires the procedure to set @id; a DBNull output would make it
                    // throw InvalidCastException after the row was already written.
                    _ipDeviceID = (int)dCmd.Parameters["@id"].Value;
                }
            }
            _logger.Debug("CommsPass_ipDeviceID_found=" + _ipDeviceID.ToString());
        }

        public bool CurrentIPAddrsSavedToDb()
        {
            return _currentIPAddrsSavedToDb;
        }

        /// <summary>
        /// Updates the current address, subnet and gateway for the row named by _ipDeviceID, so it
        /// has to run after the device has an ID; the saved flag is set only when the procedure
        /// returns without throwing.
        /// </summary>
        public virtual void SaveCurrentIPAddrsToDb()
        {
            using (SqlConnection conn = new SqlConnection(_connectionString))
            {
                conn.Open();

                using (SqlCommand dCmd = new SqlCommand(_nsp_UpdateCurrentIP, conn))
                {
                    dCmd.CommandType = CommandType.StoredProcedure;
                    SqlParameter[] _oSqlParams = new SqlParameter[]
                {
                    new SqlParameter("@ipdevice_id", SqlDbType.Int) {Value = _ipDeviceID},
                    new SqlParameter("@reader_ip_address",   SqlDbType.NVarChar,16) {Value = _ipAddress.ToString()},
                    new SqlParameter("@reader_subnet_mask",  SqlDbType.NVarChar,16) {Value = _subnet.ToString()},
                    new SqlParameter("@reader_gateway",  SqlDbType.NVarChar,16) {Value = _gateway.ToString()}, 
                    new SqlParameter("@result", SqlDbType.Int) {Direction = ParameterDirection.ReturnValue}
                };
                    dCmd.Parameters.AddRange(_oSqlParams);
                    dCmd.ExecuteNonQuery();
                }

            }
            _currentIPAddrsSavedToDb = true;
            _logger.Debug("CommsPass_found_updated_current_ip_addrs_" + _ipDeviceID.ToString());
        }

        /// <summary>
        /// Status-only overload; it leaves the progress parameter out entirely.
        /// </summary>
        public void SaveStatusToDb(GlobalDefs.CONFIGURATION_STATUS status)
        {
            SaveStatusToDb(status, null);
        }
        /// <summary>
        /// Update the database with the new list of IP Device settings
        /// </summary>
        public void SaveStatusToDb(GlobalDefs.CONFIGURATION_STATUS status, int? progress)
        {
            using (var conn = new SqlConnection(_connectionString))
            {
                // The in-memory status changes before the connection opens, so it keeps the new
                // value even if the database write then fails.
                _status = status;
                conn.Open();

                using (var cmd = new SqlCommand(_nsp_UpdateStatus, conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add(new SqlParameter("@serial_no", SqlDbType.NVarChar, 17) { Value = MacAddress.FormattedValue });
                    cmd.Parameters.Add(new SqlParameter("@status_id", SqlDbType.Int) { Value = _status });

                    // With a null progress the @percentage_complete parameter is not added at all,
                    // rather than being sent as NULL.
                    if (progress != null)
                        cmd.Parameters.Add(new SqlParameter("@percentage_complete", SqlDbType.Int) { Value = progress });

                    cmd.ExecuteNonQuery();
                }
            }
        }
        /// <summary>
        /// Loads the DHCP flag and static settings for this MAC from the database; the current
        /// address fields stay untouched.
        /// </summary>
        public void ReadIPSettingsFromDB()
        {
            var strSQL = string.Format(Properties.GConst.SELECT_IOBOARD_BY_MAC, _macAddress.FormattedValue);

            using (var conn = new SqlConnection(_connectionString))
            {
                conn.Open();

                using (var cmd = new SqlCommand(strSQL, conn))
                {
                    cmd.Parameters.Add(new SqlParameter("@serial_no", SqlDbType.NVarChar, 17) { Value = _macAddress.FormattedValue });
                    using (var rdr = cmd.ExecuteReader())
                    {
                        // The Read result is not checked, so when no row matches, the first column
                        // access below throws instead of returning defaults.
                        rdr.Read();

                        // verify that it's the expected board.
                        if (_macAddress.FormattedValue != (string)rdr["serial_no"])
                            throw new Net10DbException("Server error: Found MAC/Serial Num. Address: 0x" + _macAddress.FormattedValue + " looking for: 0x" + (string)rdr["serial_no"]);

                        _useDHCP = (bool)rdr["dhcp_enabled"];
                        _staticSubnet = IPAddress.Parse((string)rdr["static_subnet_mask"]);
                        _staticIPAddress = IPAddress.Parse((string)rdr["static_ip_address"]);
                        _staticGateway = IPAddress.Parse((string)rdr["static_gateway"]);
                        rdr.Close();
                    }
                }                
            }
            
        }
        /// <summary>
        /// Returns true when the procedure's return value is 1 and false when it is 0; any value
        /// below 0 or above 1 throws DataException.
        /// </summary>
        public virtual bool IsDeviceInDb()
        {
            SqlParameter returnValue;
            using (var conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                using (var cmd = new SqlCommand(Nsp_IsIOBoardInDb, conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add(new SqlParameter("@serial_no", SqlDbType.NVarChar, 17) { Value = _macAddress.FormattedValue });
                    returnValue = cmd.Parameters.Add("@result", SqlDbType.Int);
                    returnValue.Direction = ParameterDirection.ReturnValue;
                    cmd.UpdatedRowSource = UpdateRowSource.OutputParameters;
                    cmd.ExecuteNonQuery();
                }
            }
            // -1 :  Multiple db entries: Major error!
            // 0 : No db entries.
            // 1 : 1 db entry
            if ((int)returnValue.Value > 1 || (int)returnValue.Value < 0) throw new System.Data.DataException("Server Error: Query for IO Board returns more than 2 entries matching MAC" + _macAddress.FormattedValue + ". Contact Zalleren Support!");
            return ((int)returnValue.Value == 1);
        }
        #endregion

        #region FW Update
        /// <summary>
        /// Passes the progress arguments to any subscribers on the calling thread.
        /// </summary>
        protected virtual void RaiseFirmwareUpdateProgressEvent(FWUpdateEventArgs e)
        {
            if (FirmwareUpdateProgressEvent != null) FirmwareUpdateProgressEvent(this, e);
        }
        protected virtual void OnNewHWEvent(Net10NewHWEventArgs e)
        {
            // raise the event if there's a subscriber
            if (Net10NewHWEvent != null)
            {
                Net10NewHWEvent(this, e);
            }
        }
        /// <summary>
        /// When nobody subscribes, the event is only logged rather than raised.
        /// </summary>
        protected virtual void OnNewEvent(EventArgs e)
        {
            // raise the event if there's a subscriber
            if (Net10NewEvent != null)
            {
                Net10NewEvent(this, e);
            }
            else
            {
                _logger.Info("CommsPassNetLockLockersUpdateevt");
            }
        }

        /// <summary>
        /// Uploads the Boot Sector Protection information and loads the firmware onto the device and then
        /// can optionally restart the device.
        /// </summary>
        /// <param name="filename">Filename to of the COD file</param>
        /// <param name="isBootloader">Whether this is the bootloader or app firmware type</param>
        /// <param name="runUploadedApp">Supply bootSector member variable as runID or runApp member variable as runID</param>
        private void UploadFirmware(string filename, bool isBootloader, bool runUploadedApp)
        {
            byte startBlock;
            byte endBlock;
            string hash;
            RunAppID newApp;
            RunAppID runApp;

            // LoadFirmwareUpdateFile erases the target blocks, puts the board into Update mode and
            // streams every data line before returning, so only verification and the mode switch
            // remain here.
            LoadFirmwareUpdateFile(filename, isBootloader, out startBlock, out endBlock, out hash, out newApp, out runApp);
            _logger.InfoFormat("CommsPass_Erasing_flashblocks_for" + MacAddress.FormattedValue);
            SaveStatusToDb(GlobalDefs.CONFIGURATION_STATUS.ERASING_FLASH_BLOCKS);
            try
            {
                // A lost connection during verification is logged and tolerated, so the bootstrap
                // mode is still switched back to Normal afterwards.
                VerifyFlash(startBlock, endBlock, true, hash);                
            }
            catch (HWInaccessibleException)
            {
                _logger.Info("CommsPass_WarnHWIErase");
            }

            _logger.InfoFormat("CommsPass_Erasing_flashBlks_done_for" + MacAddress.FormattedValue);
            // runUploadedApp picks the header's second app as the one to run, otherwise the first;
            // UpdateFirmwareImagesRev1 passes false for the boot sector and true for the
            // application.
            SetBootstrapMode(BootStrapMode.Normal, runUploadedApp ? runApp : newApp);
        }

        /// <summary>
        /// This method will enforce the revision 1 of the firmware update.
        /// If the firmware version is older than GEN2_FW_VER, the device
        /// will be upgraded to this firmware revision before the new firware
        /// is updated.
        /// </summary>
        /// <param name="firmwareUpdateFilename"></param>
        /// <returns></returns>
        public bool UpdateFirmwareImagesRev1(string firmwareUpdateFilename)
        {
            // False is returned both when the version text does not parse and when any step
            // throws; only a full pass sets it to true.
            bool success = false;

            try
            {
                // The version has its "V-" prefix removed and the rest must be a plain integer:
                // "V-12" gives 12, while "V-1.2" fails to parse and the method returns false
                // without uploading.
                int FirmwareVersionMajor;

                //get the latest software version
                if (int.TryParse(_firmwareVersion.Replace("V-", ""), out FirmwareVersionMajor))
                {
                    // If device firmware version is older than major range
                    // boostrap it to the protecting range
                    if (FirmwareVersionMajor < GEN2_FW_VER)
                    {
                        //Law 100 - Upgrade the Bootsector
                        _logger.InfoFormat("CommsPass_UPGR_device_with_boot_firmmware_" + MacAddress.FormattedValue);
                        // The boot sector goes up first for boards below GEN2_FW_VER; this call
                        // passes false, so the header's first app is left to run.
                        UploadFirmware(_bootsectorFile, true, false);
                    }

                    _logger.InfoFormat("CommsPass_UPGR_device_fw" + MacAddress.FormattedValue);
                    //Law 102 - Upgrade IOB Firmware
                    _logger.InfoFormat("CommsPass_resetting_device_before_upgrade_{0}", MacAddress.FormattedValue);
                    // The board is reset and given ten seconds before the application file is
                    // streamed to it.
                    Reset();
                    App.SafeSleep(10000);
                    _logger.InfoFormat("CommsPass_uploading_app_firmware_{0}", MacAddress.FormattedValue);
                    UploadFirmware(firmwareUpdateFilename, false, true);
                    success = true;
                }
            }
            catch (Exception ex)
            {
                // Any failure in either upload ends here: it is logged, a FAILURE progress event
                // carrying the device ID is raised, and false is returned.
                _logger.Error("CommsPass_FIRMWARE_CORRUPT", ex);
                RaiseFirmwareUpdateProgressEvent(new FWUpdateEventArgs(FWUpdateStatus.FAILURE, _ipDeviceID));
            }

            return success;
        }
        
        /// <summary>
        /// Reads a firmware file whose first line is the header matched by
        /// IOB_FIRMWARE_PATTERN_HEADER and whose following lines are sent one per FIRMWARE message;
        /// an empty file throws at the header read, and a header that does not match throws
        /// IOException before anything is sent.
        /// </summary>
        private void LoadFirmwareUpdateFile(string strFileName, bool updatingBootloader, out byte startBlock, out byte endBlock, out string hash, out RunAppID firstApp, out RunAppID secondApp)
        {
            var regexHeader = new Regex(IOB_FIRMWARE_PATTERN_HEADER, RegexOptions.IgnoreCase | RegexOptions.Multiline);

            // default to include bootsector
            startBlock = 0x00;
            endBlock = 0x00;
            hash = null;

            var strFileData = File.ReadAllLines(strFileName);
            // After the header is subtracted, this counts the data lines: a 201-line file gives
            // 200, which becomes the divisor for progress.
            var OriginalLength = strFileData.Length;

            // Don't count the hash
            OriginalLength -= 1;

            var currLine = 1;

            var match = regexHeader.Match(strFileData[0]);

            if (match.Success)
            {
                // Extract the block numbers from the header.
                startBlock = byte.Parse(match.Groups["START"].Value, NumberStyles.AllowHexSpecifier);
                endBlock = byte.Parse(match.Groups["STOP"].Value, NumberStyles.AllowHexSpecifier);
                // The blocks are erased before the app names are parsed, so an unknown app name
                // throws after the flash is already erased.
                EraseFlashBlocks(startBlock, endBlock);

                // Extract the ID of the first app to launch after the firmware is loaded. 
                secondApp = (RunAppID)Enum.Parse(typeof(RunAppID), match.Groups["SECONDAPP"].Value);
                hash = match.Groups["HASH"].Value;

                firstApp = (RunAppID)Enum.Parse(typeof(RunAppID), match.Groups["FIRSTAPP"].Value);
                // The board enters Update mode with the first app named before any data line is
                // sent.
                SetBootstrapMode(BootStrapMode.Update, firstApp);

                SaveStatusToDb(updatingBootloader ? GlobalDefs.CONFIGURATION_STATUS.UPLOADING_BOOTFIRMWARE : GlobalDefs.CONFIGURATION_STATUS.UPLOADING_APPFIRMWARE, 0);

                // Ends either after the last line or when App.ShuttingDown is set; in the second
                // case the method returns normally with lines unsent, and UploadFirmware still
                // goes on to verification.
                while (currLine < strFileData.Length && !App.ShuttingDown)
                {
                    // The log shows each line up to its last '!'; a line without '!' makes
                    // LastIndexOf return -1 and Substring throw ArgumentOutOfRangeException.
                    _logger.InfoFormat("CommsPass_FW_BLOCK_NO_sending_block_{0}_of_{1}_{2}", currLine, OriginalLength, strFileData[currLine].Substring(0, strFileData[currLine].LastIndexOf("!", StringComparison.Ordinal)));
                    // The line is sent unencrypted; SendMessage itself makes up to five attempts
                    // and throws when all fail.
                    SendMessage(fnCode.FIRMWARE, strFileData[currLine], false); // send the hex line


                    // Only increment the currline if the response data is the same Message ID
                    if (_responseMessage != null && _responseMessage.MessageID == _outboundMessage.MessageID)
                        currLine++;
                    else
                        _logger.Warn("CommsPass_warn_hw_response_not_match");

                    // Progress is saved on every fifth line; for 200 data lines, currLine 100
                    // gives 100 * 99 / 200 = 49 percent and currLine 200 gives 99, the highest
                    // value this loop records.
                    if (currLine % 5 == 0)
                    {
                        // Don't want to save the progress all the time in case there's a network problem.
                        // When the progress is 100% the status will change anyway.
                        var Progress = (currLine * 99) / OriginalLength;
                        SaveStatusToDb(updatingBootloader ? GlobalDefs.CONFIGURATION_STATUS.UPLOADING_BOOTFIRMWARE : GlobalDefs.CONFIGURATION_STATUS.UPLOADING_APPFIRMWARE, Progress);
                    }
                }
            }
            else
            {
                throw new IOException("CommsPass_SW_HX_FILE_bad_format");
            }
        }

        /// <summary>
        /// Sends a single unrepeated verify request naming the block range, a settings flag of "FF"
        /// or "00" chosen by setTini, and the base64 hash; block numbers go out as two hex digits,
        /// so block 74 becomes "4A".
        /// </summary>
        private void VerifyFlash(byte startBlock, byte endBlock, bool setTini, string b64Hash)
        {
            const string PATTERN = "<startblock>{0:X2}</startblock><stopblock>{1:X2}</stopblock><settingsblock>{2}</settingsblock><hash>{3}</hash><verify>{4}</verify>";
            string str_to_send = string.Format(PATTERN, startBlock, endBlock, setTini ? "FF" : "00", b64Hash, "1");
            byte[] bStr = Encoding.ASCII.GetBytes(str_to_send);
            uint outboundMessageTimeOut = OutboundMessageTimeOut;

            try
            {
                // if there are multiple devices connected, this may involve waiting for a serial reply.
                OutboundMessageTimeOut = 60000;
                SendMessageNoResend(fnCode.BOOTSECTOR_FLASH, bStr, true);
            }
            finally
            {
                OutboundMessageTimeOut = outboundMessageTimeOut;
            }
        }

        /// <summary>
        /// This method will enforce the revision 2 of the firmware update.
        /// If the firmware version is older than GEN2_FW_VER, the device
        /// will be upgraded to this firmware revision before the new firware
        /// is updated.
        /// </summary>
        /// <param name="firmwareUpdateFilename"></param>
        /// <returns></returns>
        public bool UpdateFirmwareImagesRev2(string firmwareUpdateFilename)
        {
            var success = false;

            try
            {
                var actBnk = _activeBank; // the box will restart when we upload to the inactive bank. saving this.

                var tftpClient = new TFTPClient(IPAddress.ToString());
                // The file name is a format string whose {0} becomes the inactive bank: with bank
                // 1 active, "fw{0}.bin" turns into "fw2.bin", and with any other active bank it
                // becomes "fw1.bin".
                var uploadFile = String.Format(firmwareUpdateFilename, actBnk == 1 ? 2 : 1);
                // The remote name is only the file name, while the local path is the full
                // formatted string.
                tftpClient.Put(System.IO.Path.GetFileName(uploadFile), uploadFile);
                // After a three-second wait, GetSystemInformation rereads ACTIVEBANK; the upload
                // counts as successful only if the active bank has changed.
                App.SafeSleep(3000);
                GetSystemInformation();
                if (_activeBank == actBnk)
                {
                    _logger.Error("CommsPass_ERR_active_bank_unchanged_after_upload");
                    return false;
                }
                success = true;
            }
            catch (Exception ex)
            {
                _logger.Error("CommsPass_ERR_tftp_upload", ex);
                success = false;
            }
            return success;
        }
        #endregion

        #region Socket handling
        /// <summary>
        /// Reads and writes the timeout of the single shared message, so a change applies to sends
        /// from every thread until it is set again.
        /// </summary>
        public uint OutboundMessageTimeOut
        {
            get
            {
                return _outboundMessage.Timeout;
            }
            set
            {
                _outboundMessage.Timeout = value;
            }
        }
        /// <summary>
        /// Refreshes system information, which also reseeds the message counter, and then stores
        /// the board's notify address, port and heartbeat rate; returns false after logging either
        /// a lost connection or any other exception.
        /// </summary>
        public bool GetHeartbeatOptions()
        {
            bool success = false;
            try
            {
                GetSystemInformation();
                /*
                The response should look something like this:
                <NOTIFYIP>0xC0,0xA8,0x00,0x00</NOTIFYIP><PORT>0x929F</PORT><HEARTBEATRATE>0x0000EA60</HEARTBEATRATE>
                */

                SendMessage(fnCode.GET_HEARTBEAT_INFO);
                _xmlDoc = new XmlDocument();
                _xmlDoc.LoadXml("<doc>" + _responseMessage.Data + "</doc>");
                _notifyIPAddress = parseHexIPAddrs(HwiTcpMessage.GetStringValue("NOTIFYIP", _xmlDoc));
                _port = HwiTcpMessage.GetUintValue("PORT", _xmlDoc);
                _heartbeatRate = HwiTcpMessage.GetUintValue("HEARTBEATRATE", _xmlDoc);
                // The thread's document is released once its values are read, so it does not stay
                // attached to this thread.
                _xmlDoc = null;
                success = true;
            }
            catch (HWInaccessibleException)
            {
                _logger.InfoFormat("CommsPass-GHIFIOB" + MacAddress.FormattedValue);
            }
            catch (Exception ex)
            {
                _logger.Error("CommsPass-GHIF EXC" + MacAddress.FormattedValue, ex);
            }
            return success;
        }

        private IPAddress parseHexIPAddrs(string hexIPAddrs)
        {
            var sb = new StringBuilder();
            sb.Append(byte.Parse(hexIPAddrs.Substring(0, 2), NumberStyles.AllowHexSpecifier));
            sb.Append(".");
            sb.Append(byte.Parse(hexIPAddrs.Substring(2, 2), NumberStyles.AllowHexSpecifier));
            sb.Append(".");
            sb.Append(byte.Parse(hexIPAddrs.Substring(4, 2), NumberStyles.AllowHexSpecifier));
            sb.Append(".");
            sb.Append(byte.Parse(hexIPAddrs.Substring(6, 2), NumberStyles.AllowHexSpecifier));
            return IPAddress.Parse(sb.ToString());
        }

        public virtual void SetHeartbeatOptions(IPAddress ipaddress, uint port, uint rate)
        {
            _logger.Info("SetHo");

            // Only dotted IPv4 text splits into four byte-sized parts; an IPv6 address fails in
            // byte.Parse or the index.
            string[] ipParts = ipaddress.ToString().Split(".".ToCharArray(), 4);

            var sb = new StringBuilder();
            for (int i = 0; i < 4; i++)
            {
                var b = byte.Parse(ipParts[i]);
                sb.Append(b.ToString("X2"));    
            }

            var str_to_send = System.Text.Encoding.ASCII.GetBytes("<NOTIFYIP>"+sb.ToString() + "</NOTIFYIP><PORT>" + port.ToString("X4") + "</PORT><HEARTBEATRATE>" + rate.ToString("X8") + "</HEARTBEATRATE>");
            SendMessage(fnCode.SET_HEARTBEAT_INFO, str_to_send);
        }

        /// <summary>
        /// Asks the board to ping the given IPv4 address, sent as the eight hex digits alone with
        /// no surrounding tags.
        /// </summary>
        public void RequestPing(IPAddress destIPAddrs)
        {
            var sb = new StringBuilder();
            string[] ipParts = destIPAddrs.ToString().Split(".".ToCharArray(), 4);
            for (int i = 0; i < 4; i++)
            {
                var b = byte.Parse(ipParts[i]);
                sb.Append(b.ToString("X2"));
            }
            var str_to_send = System.Text.Encoding.ASCII.GetBytes(sb.ToString());
            SendMessage(fnCode.PING_FROM_IOB, str_to_send);
        }
        /// <summary>
        /// A single unencrypted command; UpdateFirmwareImagesRev1 waits ten seconds after it before
        /// uploading.
        /// </summary>
        public void Reset()
        {
            _logger.InfoFormat("CommsPass_IOB100_reset" + MacAddress.FormattedValue);
            SendMessage(fnCode.RESET_HARDWARE);
        }
        public void DataReset()
        {
            _logger.Info("CommsPass_ResetFact_def");
            SendMessage(fnCode.DATA_RESET);
        }
        public void Beep()
        {
            _logger.Debug("CommsPass_BeepBuzzer");
            SendMessage(fnCode.BUZZER);
        }
        /// <summary>
        /// Runs CreateAESKey on a named background thread so the caller does not wait for the key
        /// exchange; an exception from the exchange is logged on that thread and never reaches the
        /// caller.
        /// </summary>
        public void RunCreateAESKey()
        {
            // An earlier key-creation thread is aborted before its replacement starts, so this
            // object tracks at most one.
            if (_threadCreateAESKey != null)
            {
                _threadCreateAESKey.Abort();
                _threadCreateAESKey = null; 
            }
            if (_threadCreateAESKey == null)
                _threadCreateAESKey = new Thread(
#pragma warning disable CA1416
() =>
{
    try
    {
        CreateAESKey();
    }
    catch (Exception ex)
    {
        _logger.Error("CommsPass_AES_create_failed_" + MacAddress.FormattedValue, ex);
    }
})
#pragma warning restore CA1416
                {
                    Name = "CommsPass_creating_AES",
                    IsBackground = true
                };
            _threadCreateAESKey.Start();
        }

        /// <summary>
        /// Debug configuration to be sent to reader
        /// </summary>
        /// <param name="DebugPrint">Weather or not to turn on debug print</param>
        public void DebugConfig(bool DebugPrint)
        {
            DebugConfig(DebugPrint, false, new IPAddress(0), 0);
        }

        /// <summary>
        /// Debug configuration to be sent to reader
        /// </summary>
        /// <param name="DebugPrint">Weather or not to turn on debug print</param>
        /// <param name="RemoteDebug">Weather or not to turn on debug print output via remote socket connection</param>
        /// <param name="ip">IP address for remote debug connection</param>
        /// <param name="port">Port for remote debug connection</param>
        public void DebugConfig(bool DebugPrint, bool RemoteDebug, IPAddress ip, uint port)
        {
            _logger.Debug("CommsPass_dbg_cfg");

            byte[] ipBytes = null;

            var sb = new StringBuilder();
            // Remote IP Address, even though we don't have it.
            sb.Append("<DEBUG>" + (DebugPrint ? "TRUE" : "FALSE") + "</DEBUG>");
            sb.Append("<DBGREMOTE>" + (RemoteDebug ? "TRUE" : "FALSE") + "</DBGREMOTE>");

            // Only the first four bytes are sent, so an IPv4 address is needed; the port goes out
            // as four hex digits, so 9000 becomes 2328.
            ipBytes = ip.GetAddressBytes();
            sb.Append("<DBGIPADDRS>" + ipBytes[0].ToString("X2") + ipBytes[1].ToString("X2") + ipBytes[2].ToString("X2") + ipBytes[3].ToString("X2") + "</DBGIPADDRS>");
            sb.Append("<PORT>" + port.ToString("X4") + "</PORT>");
            SendMessage(fnCode.SET_DEBUG_FLAGS, sb.ToString());
        }

        /// <summary>
        /// Stage 1 of the AES key setting. If anything fails, the AES key will be unknown to both IOB and software!
        /// This function should be called within a try/catch block!
        /// </summary>
        public void CreateAESKey()
        {
            // Sets up a new AES key with the board in stages: RSA public key out, encrypted key
            // material back, hash check, database save, switch on the board, then switch locally;
            // failure part way can leave the board and this side out of step.
            _logger.Debug("CommsPass_AES_reset");

            // The key container is emptied and rebuilt, so every run exchanges a new RSA key pair;
            // only the public modulus and exponent are sent.
            StoreKey.DeleteKeyFromContainer(E2E_CONTAINER_NAME);
            var RSAkey = StoreKey.Create_SaveInContainer(E2E_CONTAINER_NAME);
            RSAParameters RSAkeyInfo = RSAkey.ExportParameters(false);

            // Send the public RSA key to the IOB
            var str_to_send = Encoding.ASCII.GetBytes("<RSA_PUBLIC_MODULUS>" + Convert.ToBase64String(RSAkeyInfo.Modulus) + "</RSA_PUBLIC_MODULUS><RSA_PUBLIC_EXPONENT>" + Convert.ToBase64String(RSAkeyInfo.Exponent) + "</RSA_PUBLIC_EXPONENT>");
            string rsaResponseData;
            // The send and the read of its reply happen under one hold of the lock; SendMessage
            // takes the same lock again, which Monitor allows on the same thread.
            lock (SendMessageLock)
            {
                SendMessage(fnCode.UPDATE_USER_SECTOR_KERNAL_EKPORT_PUB_RSA_REQUEST, str_to_send);
                rsaResponseData = _responseMessage.Data;
            }

            var rsaXmlDoc = new XmlDocument();
            // The reply's RAND element is base64 ciphertext, decrypted with the RSA private key
            // with the OAEP flag off.
            rsaXmlDoc.LoadXml("<doc>" + rsaResponseData + "</doc>");
            var ciphertext = HwiTcpMessage.GetStringValue("RAND", rsaXmlDoc);
            var AESKeyMaterial = RSAkey.Decrypt(Convert.FromBase64String(ciphertext), false);
            _logger.Debug("CommsPass_AES_key_material_decrypted");

            // Layout of the decrypted material: bytes 0 to 15 are the key, 16 to 31 the IV, 32 to
            // 63 random data, and from 64 a SHA-1 hash of the first 64 bytes; fewer than 84 bytes
            // makes the hash check below run out of bounds.
            for (byte i = 0; i < 16; i++)
            {
                _aesKeyCandidate[i] = AESKeyMaterial[i];
                _aesIVCandidate[i] = AESKeyMaterial[i + 16];
            }
            for (byte i = 0; i < USER_SECTOR_AES_KEY_SIZE; i++)
            {
                _aesRandDataCandidate[i] = AESKeyMaterial[i + USER_SECTOR_AES_KEY_SIZE];
            }

            var sha = new SHA1CryptoServiceProvider();
            // Every byte of the computed hash must equal the copy sent by the board, otherwise
            // MessageHashException stops the exchange before anything is saved or switched.
            var keyhash = sha.ComputeHash(AESKeyMaterial, 0, 64);
            _logger.Debug(HexFunctions.ByteArrayToHexEncStr(keyhash));
            for (byte i = 0; i < keyhash.Length; i++)
            {
                if (keyhash[i] != AESKeyMaterial[i + 64])
                {
                    throw new MessageHashException();
                }
            }

            // The hash of the whole decrypted block, embedded hash included, is what identifies
            // the key to the database and to the board.
            var hashhash = sha.ComputeHash(AESKeyMaterial);
            var sb = new StringBuilder();

            // Only the first 64 bytes are stored, as 128 hex digits, which matches the size of
            // @key_data.
            for (byte i = 0; i < 64; i++)
                sb.Append(AESKeyMaterial[i].ToString("X2"));
            
            _logger.Debug("CommsPass_add_AES_server");

            SqlParameter returnValue;
            using (var conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                using (var cmd = new SqlCommand(_nsp_AddSessionKey, conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add(new SqlParameter("@serial_no", SqlDbType.NVarChar, 17) { Value = MacAddress.FormattedValue });
                    returnValue = cmd.Parameters.Add("@result", SqlDbType.Int);
                    returnValue.Direction = ParameterDirection.ReturnValue;
                    cmd.UpdatedRowSource = UpdateRowSource.OutputParameters;
                    cmd.Parameters.Add(new SqlParameter("@keyBlock", SqlDbType.Int) { Value = 0});
                    cmd.Parameters.Add(new SqlParameter("@key_data", SqlDbType.NVarChar, 128) { Value = sb.ToString() });
                    cmd.Parameters.Add(new SqlParameter("@sha1", SqlDbType.NVarChar, 40) { Value = HexFunctions.ByteArrayToHexEncStr(hashhash) });
                    cmd.ExecuteNonQuery();
                }
            }
            _logger.Debug("CommsPass_got_AES_server_" + _ipDeviceID.ToString());

            _logger.Debug("CommsPass_AES_using_new_AES");
            // The board is told to use the new key first, unencrypted; if that send throws, the
            // database already holds the new key but the local key is unchanged.
            UseAESKey(hashhash);
            _aesKeyCandidate.CopyTo(_aesKey, 0);
            _aesIVCandidate.CopyTo(_aesIV, 0);
            // From here on, encrypted sends use the new key, because the shared outbound message
            // receives the engine built from the newly copied key and IV.
            _cipherAES = new Aes(Aes.KeySize.AES256Size, _aesKey, _aesIV, USER_SECTOR_AES_KEY_SIZE);
            _outboundMessage.SetAESEngine = _cipherAES;

            _logger.Debug("CommsPass_AES_saving_AES");
            using (var conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                using (var dCmd = new SqlCommand("UPDATE dbo.tblIPDevices SET aes_updated_date = GETDATE() WHERE ipdevice_id= @ipdevice_id", conn))
                {
                    // The procedure's return value is used as the device ID for stamping the key
                    // update date.
                    dCmd.Parameters.Add(new SqlParameter("@ipdevice_id", SqlDbType.Int) { Value = returnValue.Value });
                    dCmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Ask IOB what the hash of the AES key is, and checks the database.
        /// Throws an exception if we don't have the right matching AES key in the database.
        /// </summary>
        public void GetAESKeyHash()
        {
            // Checks the key hash reported by the board against the database's enabled key, or the
            // default key when none is stored, and installs the matching key as the AES engine; a
            // mismatch throws AESKeyNotFoundException.
            byte[] currentDBKeyHash;
            byte[] currentKeyHash;
            byte[] keyData;
            var iobHashCorrect = false;
            string strSQL;

            _logger.InfoFormat("CommsPass_AES_get_hash_from_IOB", _macAddress.FormattedValue);

            // The hash request goes out unencrypted, since no key is agreed yet at this point.
            SendMessage(fnCode.IS_AESKEY_VALID);

            /* The response should look something like this:
                        <AESHASH>1234567890</AESHASH>
            */
            _xmlDoc = new XmlDocument();
            _xmlDoc.LoadXml("<doc>" + _responseMessage.Data + "</doc>");
            // The AESHASH element is base64; invalid text throws FormatException before the
            // database is queried.
            currentKeyHash = Convert.FromBase64String(HwiTcpMessage.GetStringValue("AESHASH", _xmlDoc));
            _xmlDoc = null;
            strSQL = "SELECT key_data,sha1 FROM dbo.tblCrypto_AES WHERE keyblock=0x42 AND keyid=(SELECT active_key_id from dbo.tblIPDevices WHERE serial_no=@serial_no) AND enabled=1"; //0x42 = 66dec = standard security x64 app. see firmware hashes const. 


            // Executes a query in the database to see if the AES key sha1 exists, if so it will grab the key data and use it
            using (var conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                using (var cmd = new SqlCommand(strSQL, conn))
                {
                    // The device row is matched by serial_no; the key_hash parameter is not used
                    // by the query.
                    cmd.Parameters.Add(new SqlParameter("@key_hash", SqlDbType.NVarChar) { Value = HexFunctions.ByteArrayToHexEncStr(currentKeyHash) });
                    cmd.Parameters.Add(new SqlParameter("@serial_no", SqlDbType.NVarChar, 17) { Value = _macAddress.FormattedValue });
                    using (var rdr = cmd.ExecuteReader())
                    {
                        // HasRows is true whenever the query returned any row, so only the first
                        // row's values are used.
                        rdr.Read();

                        // Hash exists within the database, so grab the key and build it up
                        if (rdr.HasRows)
                        {
                            currentDBKeyHash = HexFunctions.HexEncStrToByteArray((string)rdr["sha1"]);
                            keyData = HexFunctions.HexEncStrToByteArray((string)rdr["key_data"]);

                        }
                        else // Hash is unknown to IOB, so use the default key,  iv and seed hash
                        {
                            currentDBKeyHash = DEFAULT_KEYBLOCK_HASH;
                            keyData = new byte[DEFAULT_AES_KEY.Length + DEFAULT_AES_IV.Length];
                            DEFAULT_AES_KEY.CopyTo(keyData, 0);
                            DEFAULT_AES_IV.CopyTo(keyData, DEFAULT_AES_KEY.Length);
                        }
                        rdr.Close();
                    }
                }
                conn.Close();
            }
            var sb = new StringBuilder();
            // Arrays of different length never match; otherwise the loop stops at the first
            // differing byte, so a difference at index 3 leaves six hex digits in the log and the
            // check false.
            if (currentKeyHash.Length == currentDBKeyHash.Length)
            {
                int i = 0;
                for (; i < currentKeyHash.Length && currentKeyHash[i] == currentDBKeyHash[i]; i++) sb.Append(currentKeyHash[i].ToString("X2"));
                if (i == currentKeyHash.Length) iobHashCorrect = true;
            }
            _logger.Debug("CommsPass_AESKe_hash_" + sb);
            if (iobHashCorrect)
            {
                _logger.InfoFormat("CommsPass_AES_IOB_matches_for" , _macAddress.FormattedValue);
                // The first 16 bytes of the key data become the key and the next 16 the IV; the
                // key data stored by CreateAESKey is 64 bytes, so both fit.
                for (int i = 0; i < 16; i++)
                {
                    _aesKey[i] = keyData[i];
                    _aesIV[i] = keyData[i + 16];
                }
                // Instantiate the relevant AES Engine
                _cipherAES = new Aes(Aes.KeySize.AES256Size, _aesKey, _aesIV, USER_SECTOR_AES_KEY_SIZE);

                _outboundMessage.SetAESEngine = _cipherAES;
            }
            else
            {
                _logger.ErrorFormat("CommsPass_AES_err_IOB_wrong_aes_key", _macAddress.FormattedValue);

                throw new AESKeyNotFoundException("CommsPass_no_AES_IOB" + _ipDeviceID.ToString(CultureInfo.InvariantCulture));
            }
        }
        /// <summary>
        /// Sends the base64 text of the given hash, unencrypted, asking the board to switch to the
        /// key it identifies.
        /// </summary>
        public void UseAESKey(byte[] keyhash)
        {
            _logger.Debug("CommsPass_use_AES_key");
            var str_to_send = Encoding.ASCII.GetBytes(Convert.ToBase64String(keyhash));
            SendMessage(fnCode.USE_AES_KEY, str_to_send);
        }

        /// <summary>
        /// Updates the device with the latest shared key
        /// </summary>
        public void UpdateSharedKey()
        {
            // The preferred shared key is sent as ASCII bytes with encryption off.
            _logger.Debug("CommsPass_update_shared_key");
            var sharedKeyBytes = Encoding.ASCII.GetBytes(RemoteSharedKey.PreferedValue);
            SendMessage(fnCode.SET_SHAREDKEY, sharedKeyBytes);
        }

        #endregion

        #region properties
        public MACAddress MacAddress
        {
            get
            {
                return _macAddress;
            }
        }

        /// <summary>
        /// Setting the address also retargets the shared outbound message, so it affects sends on
        /// every thread.
        /// </summary>
        public IPAddress IPAddress
        {
            get
            {
                return _ipAddress;
            }
            set
            {
                _ipAddress = value;
                _outboundMessage.IPAddress = _ipAddress;
            }
        }

        public IPAddress Subnet
        {
            get
            {
                return _subnet;
            }
            set
            {
                _subnet = value;
            }
        }

        public IPAddress Gateway
        {
            get
            {
                return _gateway;
            }
            set
            {
                _gateway = value;
            }
        }

        public IPAddress StaticIPAddress
        {
            get
            {
                return _staticIPAddress;
            }
            set
            {
                _staticIPAddress = value;
            }
        }

        public IPAddress StaticSubnet
        {
            get
            {
                return _staticSubnet;
            }
            set
            {
                _staticSubnet = value;
            }
        }

        public IPAddress StaticGateway
        {
            get
            {
                return _staticGateway;
            }
            set
            {
                _staticGateway = value;
            }
        }

        /// <summary>
        /// Like IPAddress, the setter copies the port into the shared outbound message.
        /// </summary>
        public uint Port
        {
            get
            {
                return _port;
            }
            set
            {
                _port = value;
                _outboundMessage.Port = _port;
            }
        }

        public DeviceType Type
        {
            get
            {
                return m_Type;
            }
            set
            {
                m_Type = value;
            }
        }
        #endregion

        #region network functions

        /// <summary>
        /// The overloads without a flag send unencrypted; string data is ASCII-encoded, so
        /// characters outside ASCII go out as '?'.
        /// </summary>
        protected void SendMessage(fnCode function)
        {
            SendMessage(function, new byte[0], false);
        }
        protected void SendMessage(fnCode function, string strData)
        {
            SendMessage(function, Encoding.ASCII.GetBytes(strData), false);
        }
        protected void SendMessage(fnCode function, bool encryptionEnabled)
        {
            SendMessage(function, new byte[0], encryptionEnabled);
        }
        protected void SendMessage(fnCode function, string strData, bool encryptionEnabled)
        {
            SendMessage(function, Encoding.ASCII.GetBytes(strData), encryptionEnabled);
        }
        protected void SendMessage(fnCode function, byte[] data)
        {
            SendMessage(function, data, false);
        }
        /// <summary>
        /// Makes up to five attempts, 300 ms apart, each sending under SendMessageLock and storing
        /// the reply for this thread; the exception from the fifth failure is passed to the caller.
        /// </summary>
        protected void SendMessage(fnCode function, byte[] data, bool encryptionEnabled)
        {
            _logger.InfoFormat("CommsPass_Sending." + function + "online_status" + OnlineStatus);
            // Counts failed attempts; it also appears in the log messages as the attempt number.
            var i = 0;
            while (i < 5)
            {
                string msg;
                try
                {
                    try
                    {
                        // Ensure multi-threading access doesn't cause the AES IV's etc        
                        lock (SendMessageLock)
                        {
                            try
                            {
                                // Encryption is set for this send only and turned off in the
                                // finally block, so a later plain send cannot inherit it.
                                _outboundMessage.EnableAES = encryptionEnabled;
                                _outboundMessage.Data = Encoding.ASCII.GetString(data);
                                _outboundMessage.Function = function;
                                // Pre-increment: after GetSystemInformation sets the counter to
                                // 0x10, the next send carries ID 17.
                                _outboundMessage.MessageID = ++_msgID;

                                _responseMessage = _outboundMessage.Send();

                                // HTTP_SYSINFO replies are exempt from the ID check;
                                // GetSystemInformation reads the board's MSGID from that reply and
                                // reseeds the counter with it.
                                if (function != fnCode.HTTP_SYSINFO && _responseMessage.MessageID != _outboundMessage.MessageID)
                                {
                                    _logger.Info("CommsPass_msgID_mismatch");
                                    _logger.InfoFormat("CommsPass_response_data_{0}", _responseMessage.Data);
                                    _logger.ErrorFormat("CommsPass_msgID_wrong_from_{0}_with_IP_{1}_Subnet_{2}_Gateway_{3}_STATIC_IP_{4}_STATIC_Subnet_{5}_STATIC_Gateway_{6}_DHCP_{7}_while_issuing_fn_{8}_at_{9}_times_",
                                        MacAddress.FormattedValue, IPAddress, Subnet, Gateway, StaticIPAddress, StaticSubnet, StaticGateway, DHCPEnabled, function, i);
                                    throw new MessageIDWrongException("CommsPass-IOB100-MTWMsgID"
                                    + _outboundMessage.MessageID.ToString(CultureInfo.InvariantCulture) + "MsgIDIOB"
                                    + _responseMessage.MessageID.ToString(CultureInfo.InvariantCulture));
                                }
                            }
                            finally
                            {
                                _outboundMessage.EnableAES = false;
                            }
                        }
                    }
                    catch (HWInaccessibleException)
                    {
                        // A lost connection is logged with the full address picture and rethrown
                        // into the outer catch, which retries it like any other failure.
                        _logger.ErrorFormat("CommsPass_HWI_LOST_to_{0}_with_IP_{1}_Subnet_{2}_Gateway_{3}_STATIC_IP_{4}_STATIC_Subnet_{5}_STATIC_Gateway_{6}_DHCP_{7}_while_issuing_fn_{8}_at_{9}_times_",
                            MacAddress.FormattedValue, IPAddress, Subnet, Gateway, StaticIPAddress, StaticSubnet, StaticGateway, DHCPEnabled, function, i);
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    msg = String.Format("CommsPass_Problem_with_a_HWI_Command__{0}__{1}__{2}__msgID__{3}", function, MacAddress.FormattedValue, IPAddress, i);
                    // On the first failure only, a missing-IP-settings message triggers
                    // GetSystemInformation, which itself sends through this method before the
                    // retry.
                    if (ex.Message.Contains("CommsPass_Missing_IP_Settings."))
                    {
                        if (i == 0)
                            GetSystemInformation();
                    }
                    _logger.Info(msg, ex);

                    // The failure count is increased before the test, so the fifth failure
                    // rethrows without a further sleep; at most four 300 ms pauses happen in
                    // total.
                    if (++i >= 5) throw;
                    Thread.Sleep(300); // to give the board some time to collect itself
                    continue;
                }
                break;
            }
        }
        /// <summary>
        /// Makes a single attempt with the same locking, encryption reset and ID check as
        /// SendMessage; a failure goes straight to the caller, which VerifyFlash relies on for its
        /// long request.
        /// </summary>
        protected void SendMessageNoResend(fnCode function, byte[] data, bool encryptionEnabled)
        {
            _logger.InfoFormat("CommsPass_Sending." + function + "online_status" + OnlineStatus);
            try
            {
                // Ensure multi-threading access doesn't cause the AES IV's etc
                lock (SendMessageLock)
                {
                    try
                    {
                        _outboundMessage.EnableAES = encryptionEnabled;
                        _outboundMessage.Data = Encoding.ASCII.GetString(data);
                        _outboundMessage.Function = function;
                        _outboundMessage.MessageID = ++_msgID;

                        _responseMessage = _outboundMessage.Send();

                        if (function != fnCode.HTTP_SYSINFO && _responseMessage.MessageID != _outboundMessage.MessageID)
                        {
                            _logger.Info("CommsPass_msgID_mismatch");
                            _logger.InfoFormat("CommsPass_response_data_{0}", _responseMessage.Data);
                            _logger.ErrorFormat("CommsPass_msgID_wrong_from_{0}_with_IP_{1}_Subnet_{2}_Gateway_{3}_STATIC_IP_{4}_STATIC_Subnet_{5}_STATIC_Gateway_{6}_DHCP_{7}_while_issuing_fn_{8}",
                                MacAddress.FormattedValue, IPAddress, Subnet, Gateway, StaticIPAddress, StaticSubnet, StaticGateway, DHCPEnabled, function);
                            throw new MessageIDWrongException("CommsPass-IOB100-MTWMsgID"
                            + _outboundMessage.MessageID.ToString(CultureInfo.InvariantCulture) + "MsgIDIOB"
                            + _responseMessage.MessageID.ToString(CultureInfo.InvariantCulture));
                        }
                    }
                    finally
                    {
                        _outboundMessage.EnableAES = false;
                    }
                }
            }
            catch (HWInaccessibleException)
            {
                _logger.ErrorFormat("CommsPass_HWI_LOST_to_{0}_with_IP_{1}_Subnet_{2}_Gateway_{3}_STATIC_IP_{4}_STATIC_Subnet_{5}_STATIC_Gateway_{6}_DHCP_{7}_while_issuing_fn_{8}",
                        MacAddress.FormattedValue, IPAddress, Subnet, Gateway, StaticIPAddress, StaticSubnet, StaticGateway, DHCPEnabled, function);
                throw;
            }
            
        }
        public bool RequiresConfigure
        {
            get { return _requireConfigure; }
        }
        /// <summary>
        /// The local flag changes before the update runs, so it keeps the new value even if the
        /// database call throws.
        /// </summary>
        public void SetRequiresConfigInDatabase(bool requiresConfig)
        {
            _requireConfigure = requiresConfig;
            string strVal = requiresConfig ? "true" : "false";
            DataProvider.ExecuteNonQuery("UPDATE dbo.tblIPDevices SET require_configure = '" + strVal + "' where ipdevice_id = " + _ipDeviceID);
        }


        /// <summary>
        /// Adds an online-status history row and raises Net10NewEvent only for a device with an ID;
        /// ONLINE is stored as 1 and every other status as 2.
        /// </summary>
        public void RaiseOnlineStatusChanged(GlobalDefs.ONLINE_STATUS onlineStatus)
        {
            using (var conn = new SqlConnection(_connectionString))
            {
                conn.Open();
                if (_ipDeviceID != -1)
                {
                    using (var cmd = new SqlCommand("p_devices_addonlinestatuschanged", conn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.Add(new SqlParameter("@date", SqlDbType.DateTime) { Value = DateTime.Now });
                        cmd.Parameters.Add(new SqlParameter("@new_status", SqlDbType.Int) { Value = onlineStatus == GlobalDefs.ONLINE_STATUS.ONLINE ? 1 : 2 });
                        cmd.Parameters.Add(new SqlParameter("@ipdevice_id", SqlDbType.Int) { Value = _ipDeviceID });
                        cmd.Parameters.Add(new SqlParameter("@UserId", SqlDbType.Int) { Value = 0 });
                        cmd.Parameters.Add(new SqlParameter("@event_source", SqlDbType.Int) { Value = -1 });
                        cmd.Parameters.Add(new SqlParameter("@event_detail", SqlDbType.Int) { Value = -1 });
                        cmd.ExecuteNonQuery();
                    }
                    // raise online event change event
                    OnNewEvent(new EventArgs());
                }
            }
            
        }


        /// <summary>
        /// ONLINE is written as "ONLINE" and any other status as "OFFLINE"; without an ID the row
        /// is found by serial number among rows not deleted, otherwise by ID.
        /// </summary>
        public void UpdateOnlineStatusInDB(GlobalDefs.ONLINE_STATUS newStatus)
        {
            // this is called from the OnlineStatus == property assignment if 
            // the state is changing
            string newStatusString;
            if (newStatus == GlobalDefs.ONLINE_STATUS.ONLINE)
            {
                _logger.InfoFormat("CommsPass_IOB_going_online_with_mac_addr_{0}_IP_{1}", MacAddress.FormattedValue, IPAddress);
                
                newStatusString = "ONLINE";
            }
            else
            {
                _logger.InfoFormat("going_offline_with_mac_addr_{0}_IP_{1}", MacAddress.FormattedValue, IPAddress);
                
                newStatusString = "OFFLINE";
            }

            using (var conn = new SqlConnection(_connectionString))
            {
                conn.Open();

                if (_ipDeviceID == -1)
                {
                    using (var cmd = new SqlCommand("UPDATE dbo.tblIPDevices SET " + "online_status = @online_status " + "FROM dbo.tblIPDevices " + "WHERE serial_no = @serial_no AND deleted=0", conn))
                    {
                        cmd.Parameters.Add(new SqlParameter("@online_status", SqlDbType.NVarChar) { Value = newStatusString });
                        cmd.Parameters.Add(new SqlParameter("@serial_no", SqlDbType.NVarChar) { Value = _macAddress.FormattedValue });
                        cmd.ExecuteNonQuery();
                    }
                }
                else
                {
                    using (var cmd = new SqlCommand("UPDATE dbo.tblIPDevices " + "SET online_status = @online_status " + "FROM   dbo.tblIPDevices " + "WHERE  ipDevice_id = @ipdevice_id", conn))
                    {
                        cmd.Parameters.Add(new SqlParameter("@online_status", SqlDbType.NVarChar) { Value = newStatusString });
                        cmd.Parameters.Add(new SqlParameter("@ipdevice_id", SqlDbType.Int) { Value = _ipDeviceID });
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }
        #endregion


        #region ACE heart beat functions

        /// <summary>
        /// Static WaitCallback for the thread pool; catching everything matters because an
        /// unhandled exception on a pool thread ends the process.
        /// </summary>
        private static void QueueGoneOfflineEvent(Object ipDeviceObject)
        {
            try
            {
                ((IPDevice)ipDeviceObject).InvokeGoneOffline(EventArgs.Empty);
            }
            catch (Exception e)
            {
                _logger.Error("CommsPass-EGO unexpected exception occurred", e);
            }
        }

        /// <summary>
        /// Writes a dot to the console on each heartbeat and logs handler exceptions instead of
        /// letting them escape the pool thread.
        /// </summary>
        private void RaiseHeartBeatEvent(Object stateInfo)
        {
            try
            {
                var handlers = Heartbeat;
                System.Console.Write(".");
                if (handlers != null)
                {
                    Heartbeat(this, new EventArgs());
                }
                else
                {
                    _logger.Info("CommsPass_Heartbeat.Event.is.null");
                }
            }
            catch (Exception e)
            {
                _logger.Error("CommsPass_Unexpected_exception_in_RaiseHeartBeatEvent", e);
            }
        }
        /// <summary>
        /// Runs on a pool thread queued by the OnlineStatus setter when the status becomes ONLINE.
        /// </summary>
        private void RaiseGoneOnlinEvent(Object stateInfo)
        {
            try
            {
                if (GoneOnline != null)
                {
                    GoneOnline(this, new EventArgs());
                }
                else
                {
                    _logger.Info("CommsPass_GoneOnline.Event.is.null");
                }
            }
            catch (Exception e)
            {
                _logger.Error("CommsPass_Unexpected_exception_in_RaiseGoneOnlineEvent", e);
            }
        }
        /// <summary>
        /// On each heartbeat it resets the timeout to 16, queues the Heartbeat event and sets
        /// ONLINE; the setter does database work and raises GoneOnline only when the status
        /// actually changes.
        /// </summary>
        public void ResetOfflineTimeout()
        {
            // reset the device offline timeout with an online event notified
            // once we are online the device is resting, until offline declared
            OfflineTimeout = 16;
            ThreadPool.QueueUserWorkItem(RaiseHeartBeatEvent);
            OnlineStatus = GlobalDefs.ONLINE_STATUS.ONLINE;
        }
        #endregion

        #region HWI functions
        /// <summary>
        /// The MAC's Value text is sent as ASCII bytes, not as parsed binary.
        /// </summary>
        public void SetMacAddress(MACAddress macAddr)
        {
            var tmpBytes = Encoding.ASCII.GetBytes(macAddr.Value);
            SetMacAddress(tmpBytes);
        }

        public void SetMacAddress(byte[] macAddr)
        {
            SendMessage(fnCode.UPDATE_PGC_PRIVATE_1_SET_MAC, macAddr);
        }

        /// <summary>
        /// Builds a signed IP-settings datagram and sends it both straight to the board's current
        /// address and as a broadcast from every bindable IPv4 adapter, all on UDP port 2425.
        /// </summary>
        public void SetIPSettingsUDP(bool useDHCP, IPAddress ipaddress, IPAddress subnet, IPAddress gateway, string sharedKey)
        {
            _logger.InfoFormat("CommsPass_setting_ip_settings_udp_dhcp_" + useDHCP + "_ipaddr"
                + ipaddress + "_subnet mask" + subnet + "_gateway_" + gateway);

            // Calculate the shared key string using the IP Address for from the device.
            var sha = new SHA1CryptoServiceProvider();

            var udpClient = default(UdpClient);

            byte[] hash;
            var sb = new StringBuilder();

            sb.Append(sharedKey);
            sb.Append(ipaddress.GetAddressBytes()[0].ToString("X2"));
            sb.Append(ipaddress.GetAddressBytes()[1].ToString("X2"));
            sb.Append(ipaddress.GetAddressBytes()[2].ToString("X2"));
            sb.Append(ipaddress.GetAddressBytes()[3].ToString("X2"));
            sb.Append(subnet.GetAddressBytes()[0].ToString("X2"));
            sb.Append(subnet.GetAddressBytes()[1].ToString("X2"));
            sb.Append(subnet.GetAddressBytes()[2].ToString("X2"));
            sb.Append(subnet.GetAddressBytes()[3].ToString("X2"));
            sb.Append(gateway.GetAddressBytes()[0].ToString("X2"));
            sb.Append(gateway.GetAddressBytes()[1].ToString("X2"));
            sb.Append(gateway.GetAddressBytes()[2].ToString("X2"));
            sb.Append(gateway.GetAddressBytes()[3].ToString("X2"));
            sb.Append(useDHCP ? "ADC" : "FED");
            sb.Append(_macAddress.Value);
            sb.Append("TZQ");
            var tmpBytes = Encoding.ASCII.GetBytes(sb.ToString());
            hash = sha.ComputeHash(tmpBytes);
            
            // Removes the first 32 characters, which is exactly a shared key of
            // USER_SECTOR_AES_KEY_SIZE length; a shorter key would cut into the settings, and a
            // string under 32 characters makes Remove throw.
            sb.Remove(0, USER_SECTOR_AES_KEY_SIZE);
            sb.Insert(0, "CGB<EFWSK>");
            sb.Append("</EFWSK>");

            // Each hash byte becomes two characters, high nibble first: a byte of 0xAB looks up
            // entries 10 and 11 in HEX_CHARS, giving 40 characters for the 20-byte hash.
            for (var i = 0; i < 20; i++) { sb.Append(GlobalDefs.HEX_CHARS[hash[i] / 16]); sb.Append(GlobalDefs.HEX_CHARS[hash[i] % 16]); }
            sb.Append(".");
            _logger.Debug("CommsPass_NetPaxTWE " + sb);
            var all_network_adapters = NetworkFunctions.GetListOfBindableIPV4NetworkAdaptors();
            var data = Encoding.ASCII.GetBytes(sb.ToString());

            try
            {
                using (udpClient = new UdpClient(_ipAddress.ToString(), 2425))
                {
                    udpClient.Send(data, data.Length);
                }
            }
            catch (SocketException socketEx)
            {
                // AddressNotAvailable is ignored quietly and other socket errors are logged; the
                // broadcasts below are sent either way.
                if (socketEx.SocketErrorCode != SocketError.AddressNotAvailable)
                {
                    _logger.Error("CommsPass_NTWS_WARN_FAIL_TO_SEND");
                }
            }

            foreach (var adapter in all_network_adapters)
            {
                // Binding each adapter's own address with port 0 takes an ephemeral source port,
                // so the broadcast leaves on every interface; a failure on one adapter is logged
                // and the loop continues.
                using (udpClient = new UdpClient(new IPEndPoint(adapter.IPAddress, 0)))
                {
                    try
                    {
                        udpClient.Send(data, data.Length, new IPEndPoint(IPAddress.Broadcast, 2425));
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("CommsPass_NTWS_WARN_FAIL_TO_SEND2", ex);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the board's view of its DHCP flag and current and static addresses without
        /// touching this object's fields; every address element must be in the eight-hex-digit form
        /// parseHexIPAddrs reads.
        /// </summary>
        public DeviceV4IPInfo ReadIPSettings()
        {
            var returnedSettings = new DeviceV4IPInfo();
            SendMessage(fnCode.NET_V4IP_GET);
            _logger.Debug(_responseMessage.Data);
            _xmlDoc = new XmlDocument();
            _xmlDoc.LoadXml("<doc>" + _responseMessage.Data + "</doc>");
            // Only a DHCPENB value of exactly 1 counts as enabled.
            returnedSettings.DHCPEnabled = ((int)HwiTcpMessage.GetUintValue("DHCPENB", _xmlDoc) == 1);
            returnedSettings.IpAddress = parseHexIPAddrs(HwiTcpMessage.GetStringValue("IPADDRS", _xmlDoc));
            returnedSettings.Subnet = parseHexIPAddrs(HwiTcpMessage.GetStringValue("SUBNET", _xmlDoc));
            returnedSettings.Gateway = parseHexIPAddrs(HwiTcpMessage.GetStringValue("GATEWAY", _xmlDoc));
            returnedSettings.StaticIpAddress = parseHexIPAddrs(HwiTcpMessage.GetStringValue("STIPADDRS", _xmlDoc));
            returnedSettings.StaticSubnet = parseHexIPAddrs(HwiTcpMessage.GetStringValue("STSUBNET", _xmlDoc));
            returnedSettings.StaticGateway = parseHexIPAddrs(HwiTcpMessage.GetStringValue("STGATEWAY", _xmlDoc));
            _xmlDoc = null;
            _logger.Info("CommsPass_dev_ip_info_2P_" + returnedSettings.IpAddress);
            _logger.Info("CommsPass_dev_ip_info_2P_" + returnedSettings.Subnet);
            _logger.Info("CommsPass_dev_ip_info_2P_" + returnedSettings.Gateway);
            _logger.Info("CommsPass_dev_ip_info_2P_" + returnedSettings.StaticIpAddress);
            _logger.Info("CommsPass_dev_ip_info_2P_" + returnedSettings.StaticSubnet);
            _logger.Info("CommsPass_dev_ip_info_2P_" + returnedSettings.StaticGateway);
            _logger.Info("CommsPass_dev_ip_info_2P_" + returnedSettings.DHCPEnabled);
            return returnedSettings;
        }

        public GlobalDefs.CONFIGURATION_STATUS Status
        {
            get { return _status; }
            set { _status=value; }
        } 

        
        public bool DHCPEnabled
        {
            get { return _useDHCP; }
            set { _useDHCP = value; }
        }

        /// <summary>
        /// The board has no such setting here: reading logs a warning and returns true, and writing
        /// logs a warning and ignores the value.
        /// </summary>
        public bool ICMPDestinationUnreachable
        {
            get
            {
                _logger.Warn("CommsPass_ACE100_ignore_ICMP_DEST_UNREACH_REQ");
                return true;
            }
            set
            {
                _logger.Warn("CommsPass_ACE100_ignore_ICMP_DEST_UNREACH_SET");
            }
        }

        public bool ICMPEchoReply
        {
            get
            {
                _logger.Warn("CommsPass_ACE100_ignore_ICMP_ECHO_REQ");
                return true;
            }
            set
            {
                _logger.Warn("CommsPass_ACE100_ignore_ICMP_ECHO_SET");
            }
        }


        /// <summary>
        /// Repeats the system-information query until it succeeds, reseeding the message counter
        /// from MSGID and storing VERSION, then reads the bank and board revision with encryption
        /// on; returns the data of this thread's last reply, which after a successful revision
        /// query is that reply.
        /// </summary>
        public string GetSystemInformation()
        {
            _logger.InfoFormat("CommsPass_Getting_System_info_for__{0}", _macAddress.FormattedValue);
            int httpErrorCount = 0;
            bool systemInfoSuccess = false;
            while (!systemInfoSuccess)
            {
                try
                {
                    SendMessage(fnCode.HTTP_SYSINFO, false);  
                    _msgID = uint.Parse(_responseMessage.getDataField("MSGID"), NumberStyles.AllowHexSpecifier);
                    _firmwareVersion = _responseMessage.getDataField("VERSION");
                    _logger.InfoFormat("CommsPass_System_information_for" + MacAddress.FormattedValue + "_msgid_" + _msgID + "_version_" + _firmwareVersion);
                    try
                    {
                        // A refused revision query is not fatal: the revision becomes 0, the
                        // active bank keeps its old value and the call still counts as a success.
                        SendMessage(fnCode.HTTP_BOARD_REVISION, true);
                        _activeBank = uint.Parse(_responseMessage.getDataField("ACTIVEBANK"), NumberStyles.AllowHexSpecifier);
                        _boardRevision = uint.Parse(_responseMessage.getDataField("BOARDREVISION"), NumberStyles.AllowHexSpecifier);
                    }
                    catch (MessageErrorPresentException) { _boardRevision = 0; }
                    systemInfoSuccess = true; // its okay - the system info worked;
                }
                catch (MessageErrorPresentException ex)
                {
                    // The post-increment lets the first four refusals, counts 0 to 3, retry; the
                    // fifth rethrows. Each attempt is itself up to five sends inside SendMessage,
                    // and any other exception ends the loop at once.
                    if (httpErrorCount++ > 3)
                    {
                        _logger.ErrorFormat("CommsPass_GiS_make_sure_IOB_not_in_max_security_mode_or_incorrect_shared_key_{0}", _macAddress.FormattedValue);
                        throw;
                    }
                    _logger.Debug("CommsPass_Not_authorised_for", ex);
                }
            }
            return _responseMessage.Data;
        }


        /// <summary>
        /// Block numbers are sent as two hex digits and REBOOT is N, so the board is not restarted
        /// by the erase.
        /// </summary>
        public void EraseFlashBlocks(byte start, byte end)
        {
            var str_to_send = System.Text.Encoding.ASCII.GetBytes("<STARTBLOCK>" + start.ToString("X2") + "</STARTBLOCK><STOPBLOCK>" + end.ToString("X2") + "</STOPBLOCK><REBOOT>N</REBOOT>");
            SendMessage(fnCode.BOOTSECTOR_ERASE, str_to_send);
        }

        /// <summary>
        /// Not supported: the getter logs and returns 0, and the setter logs and discards the
        /// value.
        /// </summary>
        public int DefaultSubnet
        {
            get
            {
                _logger.Warn("CommsPass_not_supported_get_subnet");
                return 0;
            }
            set
            {
                _logger.Warn("CommsPass_not_supported_set_subnet");
            }
        }
        /// <summary>
        /// Just set the status without down 
        /// </summary>
        public void SetOnlineStatusNoDbUpdate(GlobalDefs.ONLINE_STATUS newOnlineStatus)
        {
            // Skips the lock, the database writes and the events that the OnlineStatus setter
            // performs.
            _onLineStatus = newOnlineStatus;
        }


        /// <summary>
        /// A change of value is written to the status column and the history table, and then an
        /// event is queued; errors in either database step are logged so the event still fires.
        /// </summary>
        public GlobalDefs.ONLINE_STATUS OnlineStatus
        {
            get
            {
                return _onLineStatus;
            }
            set
            {
                lock (_onlineStatusLock)
                {
                    if (_onLineStatus != value)
                    {
                        try
                        {
                            UpdateOnlineStatusInDB(value);
                        }
                        catch (Exception e)
                        {
                            _logger.Error("CommsPass-IOB1SOSUDBErr", e);
                        }
                        // Raise the OnlineStatusChange event
                        try
                        {
                            RaiseOnlineStatusChanged(value);
                        }
                        catch (Exception e)
                        {
                            _logger.Error("CommsPass_ACE100RSCEERR", e);
                        }

                        switch (value)
                        {
                            case GlobalDefs.ONLINE_STATUS.UNKNOWN:
                                // Do Nothing
                                break;

                            case GlobalDefs.ONLINE_STATUS.OFFLINE:
                                ThreadPool.QueueUserWorkItem(QueueGoneOfflineEvent, this);
                                break;

                            case GlobalDefs.ONLINE_STATUS.ONLINE:
                                ThreadPool.QueueUserWorkItem(RaiseGoneOnlinEvent);
                                break;

                            default:
                                // Reached only for a value outside the three known states, after
                                // both database writes; the throw skips the assignment below, so
                                // the stored status stays unchanged.
                                throw new ArgumentOutOfRangeException("CommsPass-OOREONLINESTAT");
                        }
                    }
                    // Also runs when the value is unchanged, where it has no effect.
                    _onLineStatus = value;
                }
            }
        }

        /// <summary>
        /// Reads the board's clock as separate fields; values that do not form a valid date make
        /// the DateTime constructor throw ArgumentOutOfRangeException, and the result's Kind is
        /// Unspecified.
        /// </summary>
        public DateTime DateTimeUTC
        {
            get
            {
            SendMessage(fnCode.GET_DEVICE_TIME);
            _xmlDoc = new XmlDocument();
            _xmlDoc.LoadXml("<doc>" + _responseMessage.Data + "</doc>");
                /*
                The response should look something like this:
                <YEAR>0x07D0</YEAR><MONTH>0x07</MONTH><DAY>0x1D</DAY><HOUR>0x0D</HOUR><MINUTE>0x15</MINUTE><SECOND>0x6C</SECOND>
                */
                var deviceTime = new DateTime((int)HwiTcpMessage.GetUintValue("YEAR", _xmlDoc),
                                    (int)HwiTcpMessage.GetUintValue("MONTH", _xmlDoc),
                                    (int)HwiTcpMessage.GetUintValue("DAY", _xmlDoc),
                                    (int)HwiTcpMessage.GetUintValue("HOUR", _xmlDoc),
                                    (int)HwiTcpMessage.GetUintValue("MINUTE", _xmlDoc),
                                    (int)HwiTcpMessage.GetUintValue("SECOND", _xmlDoc));
            _xmlDoc = null;
                return deviceTime;
            }
            set
            {
                // Fields are sent as they are in the given value with no time-zone conversion: the
                // year as four hex digits and the rest as two, so hour 13 becomes 0D and minute 45
                // becomes 2D.
                SendMessage(fnCode.SET_DEVICE_TIME, Encoding.ASCII.GetBytes("<YEAR>" + value.Year.ToString("X4") + "</YEAR><MONTH>" +
                                                                            value.Month.ToString("X2") + "</MONTH><DAY>" +
                                                                            value.Day.ToString("X2") + "</DAY><HOUR>" +
                                                                            value.Hour.ToString("X2") + "</HOUR><MINUTE>" +
                                                                            value.Minute.ToString("X2") + "</MINUTE><SECOND>" +
                                                                            value.Second.ToString("X2") + "</SECOND>"));
            }
        }

        public uint RebootTimeStamp
        {
            get
            {
                return _rebootTimestamp;
            }
            // Every assignment shifts the old value into the previous one, even when the new value
            // equals it.
            set
            {
                _lastRebootTimestamp = _rebootTimestamp;
                _rebootTimestamp = value;
                _logger.Info("rebot TS is" + _rebootTimestamp.ToString());
            }
        }

        public uint PreviousTimeStamp
        {
            get
            {
                return _lastRebootTimestamp;
            }
        }

        public string HostName
        {
            get { return _hostName; }
            set
            {
                // A value over 63 characters is rejected to fit the host-name column; a null value
                // throws NullReferenceException at the Length check.
                if (value.Length > 63)
                    throw new ArgumentException("CommsPass_host_name_media_access_control_" + 63, nameof(value));
                _hostName = value;
            }
        }


        /// <summary>
        /// Flag to indicate whether device is bound or not
        /// </summary>
        public bool Bound { get; set; }

        public int IPDeviceID
        {
            get { return _ipDeviceID; }
            // set with the ID is known
            set { _ipDeviceID = value; }
        }

        public IPAddress NotifyIPAddress
        {
            get { return _notifyIPAddress; }
        }

        public int OfflineTimeout
        {
            get { return _offlineTimeout; }
            set { _offlineTimeout = value; }
        }

        public uint HeartbeatRate
        {
            get { return _heartbeatRate; }
        }

        #region change ip and mac etc

        /// <summary>
        /// Switches the board's bootstrap mode and the app to run, both as hex through the enum "X"
        /// format: eight digits for the mode and sixteen for the long-based app ID.
        /// </summary>
        public void SetBootstrapMode(BootStrapMode mode, RunAppID runID)
        {
            _logger.Debug("CommsPass_setting_bootstrap"+mode.ToString()+". RunID=" + runID.ToString());
            var str_to_send = System.Text.Encoding.ASCII.GetBytes("<MODE>" + mode.ToString("X") + "</MODE><RUNID>" + runID.ToString("X") + "</RUNID>");
            SendMessage(fnCode.BOOTSECTOR_SET_BOOTSTRAP_MODE, str_to_send);
        }

        #endregion
        #endregion
    }
}
