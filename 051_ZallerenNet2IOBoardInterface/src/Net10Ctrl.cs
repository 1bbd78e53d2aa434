/*
 * Keeps one shared registry of IO boards and ties it to the database, network detection and device
 * monitoring. Boards enter the collection in two ways: from HTServices rows through PreFillFromDB,
 * or from replies gathered by Detect. Detect writes what it finds back to that table and then
 * starts IPDeviceMonitor if it is not already listening. ConfigureBoundIOBoards and
 * ConfigureIOBoard both reload rows before starting configuration; the first runs the
 * configuration on thread-pool threads. The public Net10Device handler methods pass device
 * notifications on to subscribers of the matching events. Heartbeat, online and offline
 * notifications are passed on only after ConfigureIOBoard has run, because it sets the flag that
 * gates them.
 */
using Zalleren.Net2.CommsServerUtils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using log4net;
using Zalleren.Net2.Utils;
using App = Zalleren.Net2.Utils.App;

namespace Zalleren.Net2.IOBoardInterface
{
    /// <summary>
    /// Has only a private constructor, so the static Instance is the single object callers share
    /// through INet10Ctrl.
    /// </summary>
    public sealed class Net10Ctrl : INet10Ctrl
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Built by the static field initializer, which runs the constructor once. The connection
        /// string is read and the board collection exists before Instance is first returned.
        /// </summary>
        private static readonly Net10Ctrl _thisInstance = new Net10Ctrl();

        /// <summary>
        /// Created in the constructor with a reference back to this controller. Every load,
        /// detection and configuration path looks boards up here by MAC address or adds them here.
        /// </summary>
        private IOBoardsCollection _IOBoardsCollection;

        public static Net10Ctrl Instance
        {
            get { return _thisInstance; }
        }

        /// <summary>
        /// Serves as the connection string for each SqlConnection opened in this class. The Source
        /// property also reads and writes it.
        /// </summary>
        private string _connectionString;

        /// <summary>
        /// Backing delegate for Net10DeviceDetectedEvent; it is null while nobody is subscribed.
        /// </summary>
        private Net10DetectedEventHandler Net10DetectedEventEvent = null;

        public event Net10DetectedEventHandler Net10DeviceDetectedEvent
        {
            // Lock-free subscribe: snapshot the field, build the combined delegate, and publish it
            // with CompareExchange only if the field still holds the snapshot. If another thread
            // changed the field in between, CompareExchange returns that newer value and the loop
            // retries with it, so no concurrent subscription is lost. Delegates are immutable, so
            // a thread invoking an older snapshot is not disturbed.
            add
            {
                Net10DetectedEventHandler handler = null;
                Net10DetectedEventHandler stub;
                var oldHandler = Net10DetectedEventEvent;
                do
                {
                    stub = oldHandler;
                    handler = (Net10DetectedEventHandler) Delegate.Combine(oldHandler, value);
                    oldHandler = Interlocked.CompareExchange(ref Net10DetectedEventEvent, handler, stub);
                } while (oldHandler != stub);
            }

            // Same retry loop as add, but with Delegate.Remove. Removing a handler that is not
            // present leaves the list unchanged, and removing the last one stores null.
            remove
            {
                Net10DetectedEventHandler handler = null;
                Net10DetectedEventHandler stub;
                var oldHandler = Net10DetectedEventEvent;
                do
                {
                    stub = oldHandler;
                    handler = (Net10DetectedEventHandler) Delegate.Remove(oldHandler, value);
                    oldHandler = Interlocked.CompareExchange(ref Net10DetectedEventEvent, handler, stub);
                } while (oldHandler != stub);
            }
        }

        /// <summary>
        /// Backing delegate for heartbeat subscribers; it is invoked only while
        /// _net2DeviceHeartbeatEventEnabled is true.
        /// </summary>
        private Net10HeartbeatEventHandler Net10DeviceHeartbeatEventEvent = null;

        public event Net10HeartbeatEventHandler Net10DeviceHeartbeatEvent
        {
            // Uses the same compare-and-retry subscribe loop as Net10DeviceDetectedEvent, so
            // concurrent adds and removes on this event cannot overwrite each other.
            add
            {
                Net10HeartbeatEventHandler handler = null;
                Net10HeartbeatEventHandler stub;
                var oldHandler = Net10DeviceHeartbeatEventEvent;
                do
                {
                    stub = oldHandler;
                    handler = (Net10HeartbeatEventHandler) Delegate.Combine(oldHandler, value);
                    oldHandler = Interlocked.CompareExchange(ref Net10DeviceHeartbeatEventEvent, handler, stub);
                } while (oldHandler != stub);
            }

            remove
            {
                Net10HeartbeatEventHandler handler = null;
                Net10HeartbeatEventHandler stub;
                var oldHandler = Net10DeviceHeartbeatEventEvent;
                do
                {
                    stub = oldHandler;
                    handler = (Net10HeartbeatEventHandler) Delegate.Remove(oldHandler, value);
                    oldHandler = Interlocked.CompareExchange(ref Net10DeviceHeartbeatEventEvent, handler, stub);
                } while (oldHandler != stub);
            }
        }

        /// <summary>
        /// Backing delegate for offline notifications. Like the online and heartbeat delegates, it
        /// is gated by _net2DeviceHeartbeatEventEnabled.
        /// </summary>
        private Net10GoneOfflineEventHandler Net10DeviceGoneOfflineEventEvent = null;

        public event Net10GoneOfflineEventHandler Net10DeviceGoneOfflineEvent
        {
            add
            {
                Net10GoneOfflineEventHandler handler = null;
                Net10GoneOfflineEventHandler stub;
                var oldHandler = Net10DeviceGoneOfflineEventEvent;
                do
                {
                    stub = oldHandler;
                    handler = (Net10GoneOfflineEventHandler) Delegate.Combine(oldHandler, value);
                    oldHandler = Interlocked.CompareExchange(ref Net10DeviceGoneOfflineEventEvent, handler, stub);
                } while (oldHandler != stub);
            }

            remove
            {
                Net10GoneOfflineEventHandler handler = null;
                Net10GoneOfflineEventHandler stub;
                var oldHandler = Net10DeviceGoneOfflineEventEvent;
                do
                {
                    stub = oldHandler;
                    handler = (Net10GoneOfflineEventHandler) Delegate.Remove(oldHandler, value);
                    oldHandler = Interlocked.CompareExchange(ref Net10DeviceGoneOfflineEventEvent, handler, stub);
                } while (oldHandler != stub);
            }
        }

        /// <summary>
        /// Backing delegate for online notifications, relayed by OnNet10DeviceGoneOnlineEvent under
        /// the same gate as offline and heartbeat.
        /// </summary>
        private Net10GoneOnlineEventHandler Net10DeviceGoneOnlineEventEvent = null;

        public event Net10GoneOnlineEventHandler Net10DeviceGoneOnlineEvent
        {
            add
            {
                Net10GoneOnlineEventHandler handler = null;
                Net10GoneOnlineEventHandler stub;
                var oldHandler = Net10DeviceGoneOnlineEventEvent;
                do
                {
                    stub = oldHandler;
                    handler = (Net10GoneOnlineEventHandler) Delegate.Combine(oldHandler, value);
                    oldHandler = Interlocked.CompareExchange(ref Net10DeviceGoneOnlineEventEvent, handler, stub);
                } while (oldHandler != stub);
            }

            remove
            {
                Net10GoneOnlineEventHandler handler = null;
                Net10GoneOnlineEventHandler stub;
                var oldHandler = Net10DeviceGoneOnlineEventEvent;
                do
                {
                    stub = oldHandler;
                    handler = (Net10GoneOnlineEventHandler) Delegate.Remove(oldHandler, value);
                    oldHandler = Interlocked.CompareExchange(ref Net10DeviceGoneOnlineEventEvent, handler, stub);
                } while (oldHandler != stub);
            }
        }

        /// <summary>
        /// Backing delegate for input-pressed notifications. When it is null,
        /// Net10DeviceInputPressed logs a warning instead of relaying.
        /// </summary>
        private Net10InputPressedEventHandler Net10DeviceInputPressedEventEvent = null;

        public event Net10InputPressedEventHandler Net10DeviceInputPressedEvent
        {
            add
            {
                Net10InputPressedEventHandler handler = null;
                Net10InputPressedEventHandler stub;
                var oldHandler = Net10DeviceInputPressedEventEvent;
                do
                {
                    stub = oldHandler;
                    handler = (Net10InputPressedEventHandler) Delegate.Combine(oldHandler, value);
                    oldHandler = Interlocked.CompareExchange(ref Net10DeviceInputPressedEventEvent, handler, stub);
                } while (oldHandler != stub);
            }

            remove
            {
                Net10InputPressedEventHandler handler = null;
                Net10InputPressedEventHandler stub;
                var oldHandler = Net10DeviceInputPressedEventEvent;
                do
                {
                    stub = oldHandler;
                    handler = (Net10InputPressedEventHandler) Delegate.Remove(oldHandler, value);
                    oldHandler = Interlocked.CompareExchange(ref Net10DeviceInputPressedEventEvent, handler, stub);
                } while (oldHandler != stub);
            }
        }

        /// <summary>
        /// Backing delegate for input-released notifications, with the same warn-when-empty
        /// handling as input pressed.
        /// </summary>
        private Net10InputReleasedEventHandler Net10DeviceInputReleasedEventEvent = null;

        public event Net10InputReleasedEventHandler Net10DeviceInputReleasedEvent
        {
            add
            {
                Net10InputReleasedEventHandler handler = null;
                Net10InputReleasedEventHandler stub;
                var oldHandler = Net10DeviceInputReleasedEventEvent;
                do
                {
                    stub = oldHandler;
                    handler = (Net10InputReleasedEventHandler) Delegate.Combine(oldHandler, value);
                    oldHandler = Interlocked.CompareExchange(ref Net10DeviceInputReleasedEventEvent, handler, stub);
                } while (oldHandler != stub);
            }

            remove
            {
                Net10InputReleasedEventHandler handler = null;
                Net10InputReleasedEventHandler stub;
                var oldHandler = Net10DeviceInputReleasedEventEvent;
                do
                {
                    stub = oldHandler;
                    handler = (Net10InputReleasedEventHandler) Delegate.Remove(oldHandler, value);
                    oldHandler = Interlocked.CompareExchange(ref Net10DeviceInputReleasedEventEvent, handler, stub);
                } while (oldHandler != stub);
            }
        }

        /// <summary>
        /// Backing delegate for new-hardware notifications. Net10NewHWEvent invokes it inside a try
        /// block that logs any exception.
        /// </summary>
        private Net10NewHWEventHandler _net10NewHWEvent = null;

        public event Net10NewHWEventHandler Net10NewHWEventEvent
        {
            add
            {
                Net10NewHWEventHandler handler = null;
                Net10NewHWEventHandler stub;
                var oldHandler = _net10NewHWEvent;
                do
                {
                    stub = oldHandler;
                    handler = (Net10NewHWEventHandler) Delegate.Combine(oldHandler, value);
                    oldHandler = Interlocked.CompareExchange(ref _net10NewHWEvent, handler, stub);
                } while (oldHandler != stub);
            }

            remove
            {
                Net10NewHWEventHandler handler = null;
                Net10NewHWEventHandler stub;
                var oldHandler = _net10NewHWEvent;
                do
                {
                    stub = oldHandler;
                    handler = (Net10NewHWEventHandler) Delegate.Remove(oldHandler, value);
                    oldHandler = Interlocked.CompareExchange(ref _net10NewHWEvent, handler, stub);
                } while (oldHandler != stub);
            }
        }

        /// <summary>
        /// Backing delegate for Net10NewEventEvent. Net10NewEvent checks it for null before
        /// invoking, so an empty list does nothing.
        /// </summary>
        private Net10NewEventHandler _net10NewEvent = null;

        public event Net10NewEventHandler Net10NewEventEvent
        {
            add
            {
                Net10NewEventHandler handler = null;
                Net10NewEventHandler stub;
                var oldHandler = _net10NewEvent;
                do
                {
                    stub = oldHandler;
                    handler = (Net10NewEventHandler) Delegate.Combine(oldHandler, value);
                    oldHandler = Interlocked.CompareExchange(ref _net10NewEvent, handler, stub);
                } while (oldHandler != stub);
            }

            remove
            {
                Net10NewEventHandler handler = null;
                Net10NewEventHandler stub;
                var oldHandler = _net10NewEvent;
                do
                {
                    stub = oldHandler;
                    handler = (Net10NewEventHandler) Delegate.Remove(oldHandler, value);
                    oldHandler = Interlocked.CompareExchange(ref _net10NewEvent, handler, stub);
                } while (oldHandler != stub);
            }
        }

        /// <summary>
        /// Backing delegate for output-energised notifications; when it is empty, the relay only
        /// logs a warning.
        /// </summary>
        private Net10OutputEnergisedEventHandler Net10DeviceOutputEnergisedEventEvent = null;

        public event Net10OutputEnergisedEventHandler Net10DeviceOutputEnergisedEvent
        {
            add
            {
                Net10OutputEnergisedEventHandler handler = null;
                Net10OutputEnergisedEventHandler stub;
                var oldHandler = Net10DeviceOutputEnergisedEventEvent;
                do
                {
                    stub = oldHandler;
                    handler = (Net10OutputEnergisedEventHandler) Delegate.Combine(oldHandler, value);
                    oldHandler = Interlocked.CompareExchange(ref Net10DeviceOutputEnergisedEventEvent, handler, stub);
                } while (oldHandler != stub);
            }

            remove
            {
                Net10OutputEnergisedEventHandler handler = null;
                Net10OutputEnergisedEventHandler stub;
                var oldHandler = Net10DeviceOutputEnergisedEventEvent;
                do
                {
                    stub = oldHandler;
                    handler = (Net10OutputEnergisedEventHandler) Delegate.Remove(oldHandler, value);
                    oldHandler = Interlocked.CompareExchange(ref Net10DeviceOutputEnergisedEventEvent, handler, stub);
                } while (oldHandler != stub);
            }
        }

        /// <summary>
        /// Backing delegate for output-deenergised notifications; when it is empty, the relay only
        /// logs a warning.
        /// </summary>
        private Net10OutputDeenergisedEventHandler Net10DeviceOutputDeenergisedEventEvent = null;

        public event Net10OutputDeenergisedEventHandler Net10DeviceOutputDeenergisedEvent
        {
            add
            {
                Net10OutputDeenergisedEventHandler handler = null;
                Net10OutputDeenergisedEventHandler stub;
                var oldHandler = Net10DeviceOutputDeenergisedEventEvent;
                do
                {
                    stub = oldHandler;
                    handler = (Net10OutputDeenergisedEventHandler) Delegate.Combine(oldHandler, value);
                    oldHandler = Interlocked.CompareExchange(ref Net10DeviceOutputDeenergisedEventEvent, handler, stub);
                } while (oldHandler != stub);
            }

            remove
            {
                Net10OutputDeenergisedEventHandler handler = null;
                Net10OutputDeenergisedEventHandler stub;
                var oldHandler = Net10DeviceOutputDeenergisedEventEvent;
                do
                {
                    stub = oldHandler;
                    handler = (Net10OutputDeenergisedEventHandler) Delegate.Remove(oldHandler, value);
                    oldHandler = Interlocked.CompareExchange(ref Net10DeviceOutputDeenergisedEventEvent, handler, stub);
                } while (oldHandler != stub);
            }
        }

        /// <summary>
        /// Backing delegate for firmware-update-complete notifications. Net10FWUpdateComplete logs
        /// any exception raised while invoking it.
        /// </summary>
        private Net10FWUpdateCompleteEventHandler Net10FWUpdateCompleteEventEvent = null;

        public event Net10FWUpdateCompleteEventHandler Net10FWUpdateCompleteEvent
        {
            add
            {
                Net10FWUpdateCompleteEventHandler handler = null;
                Net10FWUpdateCompleteEventHandler stub;
                var oldHandler = Net10FWUpdateCompleteEventEvent;
                do
                {
                    stub = oldHandler;
                    handler = (Net10FWUpdateCompleteEventHandler) Delegate.Combine(oldHandler, value);
                    oldHandler = Interlocked.CompareExchange(ref Net10FWUpdateCompleteEventEvent, handler, stub);
                } while (oldHandler != stub);
            }

            remove
            {
                Net10FWUpdateCompleteEventHandler handler = null;
                Net10FWUpdateCompleteEventHandler stub;
                var oldHandler = Net10FWUpdateCompleteEventEvent;
                do
                {
                    stub = oldHandler;
                    handler = (Net10FWUpdateCompleteEventHandler) Delegate.Remove(oldHandler, value);
                    oldHandler = Interlocked.CompareExchange(ref Net10FWUpdateCompleteEventEvent, handler, stub);
                } while (oldHandler != stub);
            }
        }

        /// <summary>
        /// Gates the heartbeat, gone-online and gone-offline relays. It starts false and
        /// ConfigureIOBoard sets it true. Nothing in this class sets it back, so once any board has
        /// been configured, those three relays stay on for every board.
        /// </summary>
        public bool _net2DeviceHeartbeatEventEnabled = false;

        /// <summary>
        /// Runs once, from the static field initializer. The connection string is copied from
        /// DataProvider at that moment, so later changes there are not seen here unless Source is
        /// set.
        /// </summary>
        private Net10Ctrl()
        {
            _logger.Debug("ctor");
            _connectionString = string.Empty;
            _connectionString = DataProvider.ConnectionString;
            _IOBoardsCollection = new IOBoardsCollection(this);
        }

        /// <summary>
        /// Get the collection of known IOBoards.
        /// </summary>
        public IOBoardsCollection IOBoardsCollection
        {
            get { return _IOBoardsCollection; }
        }

        /// <summary>
        /// Stops the device monitor first, then closes the board collection.
        /// </summary>
        public void Close()
        {
            IPDeviceMonitor.Stop();
            _IOBoardsCollection.Close();
        }

        /// <summary>
        /// Runs one network detection round and merges the replies into the collection and the
        /// database. Every known board is first marked undetected. After the round, Detected is
        /// true only for boards that replied; silent boards keep their entries but stay false.
        /// </summary>
        public void Detect()
        {
            string logMsg = default(string);
            StringBuilder sourceToUpdate = new StringBuilder();

            foreach (IOBoard ioBoard in IOBoardsCollection)
            {
                ioBoard.Detected = false;
            }

            // The detector gets a fixed 500 ms window to gather replies. The finally block stops
            // reply processing even if the request or the wait throws.
            try
            {
                IOBoardDetector.RequestDetect();
                _logger.Info("Sent Detect Request");
                App.SafeSleep(500);
            }
            finally
            {
                IOBoardDetector.CeaseProcessingDetectResponses();
            }

            _logger.Info("Processing Detect Responses");

            // Only entries whose Responded flag is set are merged; the rest are skipped without
            // touching the collection or the database.
            foreach (var iobDetect in IOBoardDetector.DetectedIOBoards.Values)
            {
                if ( ! iobDetect.Responded) continue;

                logMsg = string.Format(
                    "Detected IOBoard: {0}, {1}, {2}, {3}",
                    iobDetect.MacAddress.FormattedValue,
                    iobDetect.Responded,
                    iobDetect.IpInfo.IpAddress,
                    iobDetect.IpInfo.DHCPEnabled
                    );
                _logger.Info(logMsg);

                {
                    // A null result is handled as the board already being known: the existing
                    // board is fetched by MAC, and its IP address, Detected flag and Source are
                    // refreshed. When Add returns a board, its IP address comes from the Add
                    // arguments.
                    var iob = _IOBoardsCollection.Add(iobDetect.MacAddress, iobDetect.IpInfo.IpAddress);
                    if (iob == null)
                    {
                        iob = IOBoardsCollection.GetIOBoard(iobDetect.MacAddress);
                        iob.Detected = true;
                        iob.IPAddress = iobDetect.IpInfo.IpAddress;
                        iob.Source = Source;
                    }

                    // Subnet and gateway are refreshed on both the new-board and existing-board
                    // paths.
                    iob.Subnet = iobDetect.IpInfo.Subnet;
                    iob.Gateway = iobDetect.IpInfo.Gateway;
                    if (iob.StaticIPAddress == null) { iob.StaticIPAddress = IPAddress.Any; }
                    if (iob.StaticGateway == null) { iob.StaticGateway = IPAddress.Any; }
                    if (iob.StaticSubnet == null) { iob.StaticSubnet = IPAddress.Any; }
                    iob.Detected = true;
                    // Each board's settings are saved here, before the HostName update after the
                    // loop, which matches rows on the same formatted MAC value.
                    iob.SaveAllSettingsToDb();

                    // Builds a quoted list of MACs, each followed by a comma. For example, two
                    // boards A and B give 'A','B', and the trailing comma is trimmed after the
                    // loop.
                    sourceToUpdate.Append(string.Format(
                    CultureInfo.InvariantCulture,
                    "'{0}',",
                    iobDetect.MacAddress.FormattedValue));
                }
            }

            // Runs only when at least one board replied. Dropping the last character turns
            // 'A','B', into 'A','B', so the statement reads IN ('A','B') and sets HostName equal
            // to IP_Address for just those rows.
            if (sourceToUpdate.Length > 1)
            {
                sourceToUpdate.Remove(sourceToUpdate.Length - 1, 1);
                DataProvider.ExecuteNonQuery(String.Format(
                    CultureInfo.InvariantCulture,
                    "UPDATE HTServices SET HostName = IP_Address WHERE Device_Mac_Address IN ({0})",
                    sourceToUpdate));
            }

            // Starts the monitor after detection if it is not yet listening; PreFillFromDB may
            // already have started it.
            if (!IPDeviceMonitor.IsListening)
            {
                IPDeviceMonitor.Start();
            }
        }

        /// <summary>
        /// Pre fill the IOBoardCollection from the database for all IOBoards.
        /// </summary>
        public void PreFillFromDB()
        {
            // A null MAC selects every HTServices row instead of filtering on one device.
            PreFillFromDB(null);
        }

        /// <summary>
        /// Pre fill the IOBoardCollection from the database for a single IOBoard.
        /// </summary>
        /// <param name="mac">Device Mac</param>
        public void PreFillFromDB(MACAddress mac)
        {
            // boundObj and onlineStatus are reused for each row, and each is reset before use, so
            // one row's values never carry into the next.
            object boundObj = null;
            GlobalDefs.ONLINE_STATUS onlineStatus = GlobalDefs.ONLINE_STATUS.OFFLINE;
            string sqlSelect = "";

            // With a MAC, the query is parameterised on its formatted value, so only rows stored
            // in that format for that board come back.
            if (mac == null)
            {
                sqlSelect = "SELECT * FROM HTServices";
            }
            else
            {
                sqlSelect = "SELECT * FROM HTServices WHERE Device_Mac_Address = @MacAddress";
            }

            try
            {
                using (var sqlConnection = new System.Data.SqlClient.SqlConnection(_connectionString))
                {
                    sqlConnection.Open();

                    using (var sqlCommand = new System.Data.SqlClient.SqlCommand(sqlSelect, sqlConnection))
                    {
                        if (mac != null)
                        {
                            sqlCommand.Parameters.AddWithValue("@MacAddress", mac.FormattedValue);
                        }

                        using (System.Data.SqlClient.SqlDataReader reader = sqlCommand.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Each row has its own try block. A row whose columns fail to cast
                                // or parse is logged and skipped, and the reader moves on to later
                                // rows.
                                try
                                {
                                    MACAddress deviceMac = new MACAddress((string)reader["Device_Mac_Address"]);

                                    // For an unknown MAC, a new board is built from the row, its
                                    // IO is configured and it is added. For a known MAC, the
                                    // existing board is updated in place, so references already
                                    // held to it keep seeing current values.
                                    if (!_IOBoardsCollection.ContainsKey(deviceMac))
                                    {
                                        // The port is always GlobalDefs.DEFAULT_IO_BOARD_PORT
                                        // rather than a column value. FirmwareVersion goes through
                                        // ToString, so a DBNull column gives an empty string
                                        // instead of a cast failure.
                                        var iob = new IOBoard(
                                            deviceMac,
                                            IPAddress.Parse((string)reader["IP_Address"]),
                                            GlobalDefs.DEFAULT_IO_BOARD_PORT)
                                        {
                                            HostName = (string)reader["HostName"],
                                            Subnet = IPAddress.Parse((string)reader["Subnet_Mask"]),
                                            Gateway = IPAddress.Parse((string)reader["Default_Gateway"]),
                                            StaticIPAddress = IPAddress.Parse((string)reader["Static_IP_Address"]),
                                            StaticSubnet = IPAddress.Parse((string)reader["Static_Subnet_Mask"]),
                                            StaticGateway = IPAddress.Parse((string)reader["Static_Default_Gateway"]),
                                            DHCPEnabled = (bool)reader["DHCP_Enabled"],
                                            Bound = (bool)reader["Bound"],
                                            _sharedKeyID = (int)reader["Shared_Key_ID"],
                                            IPDeviceID = (int)reader["HTServicesID"],
                                            Status = (GlobalDefs.CONFIGURATION_STATUS)(int)reader["Status"],
                                            FirmwareVersion = reader["FirmwareVersion"].ToString(),
                                            Source = Source
                                        };

                                        // Online status follows the Bound column: true gives
                                        // ONLINE, and false or DBNull gives OFFLINE.
                                        onlineStatus = GlobalDefs.ONLINE_STATUS.OFFLINE;
                                        boundObj = reader["Bound"];

                                        if (boundObj != DBNull.Value)
                                        {
                                            onlineStatus = ((bool)boundObj) ? GlobalDefs.ONLINE_STATUS.ONLINE : GlobalDefs.ONLINE_STATUS.OFFLINE;
                                        }

                                        // IO is configured before the board is added to the
                                        // collection.
                                        iob.ConfigureIO(true);

                                        _IOBoardsCollection.Add(iob);

                                        // When the monitor is already listening, the row's status
                                        // is applied without a database write. Otherwise the
                                        // monitor is started instead, and the row's status is not
                                        // applied to this board.
                                        if (IPDeviceMonitor.IsListening)
                                        {
                                            iob.SetOnlineStatusNoDbUpdate(onlineStatus);
                                        }
                                        else
                                        {
                                            IPDeviceMonitor.Start();
                                        }
                                    }
                                    else
                                    {
                                        // Status, FirmwareVersion and Source keep their current
                                        // values; only addressing, binding and the two IDs are
                                        // refreshed from the row.
                                        var iob = _IOBoardsCollection.GetIOBoard(deviceMac);
                                        iob.HostName = (string)reader["HostName"];
                                        iob.IPAddress = IPAddress.Parse((string)reader["IP_Address"]);
                                        iob.Subnet = IPAddress.Parse((string)reader["Subnet_Mask"]);
                                        iob.Gateway = IPAddress.Parse((string)reader["Default_Gateway"]);
                                        iob.StaticIPAddress = IPAddress.Parse((string)reader["Static_IP_Address"]);
                                        iob.StaticSubnet = IPAddress.Parse((string)reader["Static_Subnet_Mask"]);
                                        iob.StaticGateway = IPAddress.Parse((string)reader["Static_Default_Gateway"]);
                                        iob.DHCPEnabled = (bool)reader["DHCP_Enabled"];
                                        iob.Bound = (bool)reader["Bound"];
                                        iob._sharedKeyID = (int)reader["Shared_Key_ID"];
                                        iob.IPDeviceID = (int)reader["HTServicesID"];

                                        boundObj = reader["Bound"];
                                        onlineStatus = GlobalDefs.ONLINE_STATUS.OFFLINE;

                                        if (boundObj != DBNull.Value)
                                        {
                                            onlineStatus = ((bool)boundObj) ? GlobalDefs.ONLINE_STATUS.ONLINE : GlobalDefs.ONLINE_STATUS.OFFLINE;
                                        }

                                        // Unlike the new-board branch, the status here is applied
                                        // whether or not the monitor is listening.
                                        iob.SetOnlineStatusNoDbUpdate(onlineStatus);
                                    }
                                }
                                catch (Exception e)
                                {
                                    _logger.Error("PreFillFromDB", e);
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Data.SqlClient.SqlException sqle)
            {
                // Only SqlException from opening, querying or reading is caught here. Boards added
                // from earlier rows remain in the collection.
                _logger.Error("PreFillFromDB", sqle);
            }
        }

        /// <summary>
        /// Internal pass-through that hands a board to IPDeviceMonitor.AddIPDevice.
        /// </summary>
        internal void AddDeviceToDeviceMonitor(IOBoard device)
        {
            IPDeviceMonitor.AddIPDevice(device);
        }

        internal void RemoveDeviceFromDeviceMonitor(IOBoard device)
        {
            // Internal pass-through that hands a board to IPDeviceMonitor.RemoveIPDevice.
            IPDeviceMonitor.RemoveIPDevice(device);
        }

        /// <summary>
        /// Marks unbound rows UNBOUND, reloads every row, then queues configuration of each bound
        /// board on the thread pool. The method returns once the work is queued, not when
        /// configuration finishes.
        /// </summary>
        public void ConfigureBoundIOBoards()
        {
            using (var connection = new System.Data.SqlClient.SqlConnection(_connectionString))
            {
                connection.Open();

                // Only rows with Bound = 0 change; bound rows keep their stored Status. The enum
                // value is sent through a SmallInt parameter.
                using (var command =
                    new System.Data.SqlClient.SqlCommand("UPDATE HTServices SET Status = @Status WHERE Bound = 0",
                        connection))
                {
                    command.CommandType = System.Data.CommandType.Text;
                    command.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Status",
                        System.Data.SqlDbType.SmallInt));
                    command.Parameters["@Status"].Value = GlobalDefs.CONFIGURATION_STATUS.UNBOUND;
                    command.ExecuteNonQuery();
                }
            }

            // The reload follows the update, so boards newly built from rows read the UNBOUND
            // status just written. Boards already loaded keep their Status, because the
            // existing-board branch does not refresh it.
            PreFillFromDB();

            foreach (IOBoard iob in _IOBoardsCollection)
            {
                try
                {
                    _logger.InfoFormat("MAC {0} Bound {1}", iob.MacAddress.FormattedValue, iob.Bound);

                    if (iob.Bound)
                    {
                        // Each bound board gets its own work item, so boards are configured
                        // concurrently and in no fixed order. The call matches ConfigureIOBoard's
                        // call with updateFirmware true.
                        ThreadPool.QueueUserWorkItem(QueueConfigStart, new ConfigStartInfo(iob));
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(e.ToString());
                }
            }
        }

        /// <summary>
        /// Carries one board as the thread-pool state object, which QueueConfigStart casts back to
        /// reach the board.
        /// </summary>
        private class ConfigStartInfo
        {
            public IOBoard Iob;

            public ConfigStartInfo(IOBoard iob)
            {
                Iob = iob;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. Every exception is caught and logged, because an unhandled
        /// exception on a pool thread would end the process.
        /// </summary>
        private void QueueConfigStart(object stateInfo)
        {
            try
            {
                ((ConfigStartInfo)stateInfo).Iob.StartConfigure(true,false);
            }
            catch (Exception e)
            {
                _logger.Error("QueueConfigStart: ", e);
            }
        }

        /// <summary>
        /// Reloads one board's row, looks the board up and starts its configuration on the calling
        /// thread. It first turns on the heartbeat, online and offline relays for all boards, so
        /// they stay on even if configuration then fails.
        /// </summary>
        public void ConfigureIOBoard(MACAddress mac, bool updateFirmware)
        {
            IOBoard iob = null;

            try
            {
                _net2DeviceHeartbeatEventEnabled = true;
                // The board is reloaded before it is looked up, so configuration uses the latest
                // stored settings and finds a board that was stored but not yet loaded.
                PreFillFromDB(mac);
                iob = IOBoardsCollection.GetIOBoard(mac);
                iob.StartConfigure(updateFirmware, false);
            }
            catch (HWInaccessibleException)
            {
                // Only HWInaccessibleException becomes an ERROR_PROCESSING status saved to the
                // database; other exceptions reach the caller.
                iob.SaveStatusToDb(GlobalDefs.CONFIGURATION_STATUS.ERROR_PROCESSING);
            }
        }

        /// <summary>
        /// Relays detection notifications. Any exception raised while invoking the subscribers is
        /// logged instead of reaching the caller.
        /// </summary>
        public void Net10DeviceDetected(object sender, Net10AddressArgs e)
        {
            try
            {
                Net10DetectedEventEvent(sender, e);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Logs and swallows any exception from the offline relay, so a failing subscriber does not
        /// reach the caller.
        /// </summary>
        public void Net10DeviceGoneOffline(object sender, EventArgs e)
        {
            try
            {
                OnNet10DeviceGoneOfflineEvent(sender, e);
            }
            catch (Exception ex)
            {
                _logger.Error("Net10DeviceGoneOffline: ", ex);
            }
        }

        /// <summary>
        /// Raises the event only when there are subscribers and the gate flag is on; otherwise the
        /// notification is dropped without logging.
        /// </summary>
        private void OnNet10DeviceGoneOfflineEvent(object sender, EventArgs newEventArgs)
        {
            if (Net10DeviceGoneOfflineEventEvent != null)
            {
                if (_net2DeviceHeartbeatEventEnabled == true)
                {
                    Net10DeviceGoneOfflineEventEvent(sender, newEventArgs);
                }
            }
        }


        /// <summary>
        /// Wraps the online relay the same way as the offline one, logging any exception instead of
        /// passing it on.
        /// </summary>
        public void Net10DeviceGoneOnline(object sender, EventArgs e)
        {
            try
            {
                OnNet10DeviceGoneOnlineEvent(sender, e);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Same gate as offline and heartbeat: subscribers must exist and
        /// _net2DeviceHeartbeatEventEnabled must be true.
        /// </summary>
        private void OnNet10DeviceGoneOnlineEvent(object sender, EventArgs newEventArgs)
        {
            if (Net10DeviceGoneOnlineEventEvent != null)
            {
                if (_net2DeviceHeartbeatEventEnabled == true)
                {
                    Net10DeviceGoneOnlineEventEvent(sender, newEventArgs);
                }
            }
        }


        /// <summary>
        /// Logs the input ID, then relays; with no subscribers only a warning is logged. Unlike the
        /// offline and online relays, this method does not catch exceptions from subscribers, so
        /// they reach the caller.
        /// </summary>
        public void Net10DeviceInputPressed(object sender, HardwareEventArgs e)
        {
            _logger.Info("Net10DeviceInputPressed - " + e.ID.ToString());

            if (Net10DeviceInputPressedEventEvent != null)
            {
                Net10DeviceInputPressedEventEvent(sender, e);
            }
            else
            {
                _logger.Warn("No Receivers Connected");
            }
        }

        /// <summary>
        /// Logs the input ID and relays a release the same way as a press, with no exception
        /// handling of its own.
        /// </summary>
        public void Net10DeviceInputReleased(object sender, HardwareEventArgs e)
        {
            _logger.Info("Net10DeviceInputReleased - " + e.ID.ToString());

            if (Net10DeviceInputReleasedEventEvent != null)
            {
                Net10DeviceInputReleasedEventEvent(sender, e);
            }
            else
            {
                _logger.Warn("No Receivers Connected");
            }
        }

        /// <summary>
        /// Logs the output ID and relays an energised output; with no subscribers it only warns.
        /// </summary>
        public void Net10DeviceOutputEnergised(object sender, HardwareEventArgs e)
        {
            _logger.Info("Net10DeviceOutputEnergised - " + e.ID.ToString());

            if (Net10DeviceOutputEnergisedEventEvent != null)
            {
                Net10DeviceOutputEnergisedEventEvent(sender, e);
            }
            else
            {
                _logger.Warn("No Receivers Connected");
            }
        }

        /// <summary>
        /// Logs the output ID and relays a deenergised output; with no subscribers it only warns.
        /// </summary>
        public void Net10DeviceOutputDeenergised(object sender, HardwareEventArgs e)
        {
            _logger.Info("Net10DeviceOutputDeenergised - " + e.ID.ToString());

            if (Net10DeviceOutputDeenergisedEventEvent != null)
            {
                Net10DeviceOutputDeenergisedEventEvent(sender, e);
            }
            else
            {
                _logger.Warn("No Receivers Connected");
            }
        }

        /// <summary>
        /// Heartbeats have no try block here, so an exception from a subscriber reaches the caller.
        /// </summary>
        public void Net10DeviceHeartbeat(object sender, EventArgs e)
        {
            OnNet10DeviceHeartbeatEvent(sender, e);
        }

        /// <summary>
        /// Passes heartbeats on only when there are subscribers and ConfigureIOBoard has turned the
        /// gate on.
        /// </summary>
        private void OnNet10DeviceHeartbeatEvent(object sender, EventArgs newEventArgs)
        {
            if (Net10DeviceHeartbeatEventEvent != null)
            {
                if (_net2DeviceHeartbeatEventEnabled == true)
                {
                    Net10DeviceHeartbeatEventEvent(sender, newEventArgs);
                }
            }
        }

        /// <summary>
        /// Any exception raised while invoking the firmware-complete subscribers is logged and not
        /// rethrown.
        /// </summary>
        public void Net10FWUpdateComplete(object sender, FWUpdateEventArgs e)
        {
            try
            {
                Net10FWUpdateCompleteEventEvent(sender, e);
            }
            catch (Exception ex)
            {
                _logger.Error("Net10FWUpdateComplete: ", ex);
            }
        }

        /// <summary>
        /// Any exception raised while invoking the new-hardware subscribers is logged and not
        /// rethrown.
        /// </summary>
        public void Net10NewHWEvent(object sender, Net10NewHWEventArgs e)
        {
            try
            {
                _net10NewHWEvent(sender, e);
            }
            catch (Exception ex)
            {
                _logger.Error("Net10NewHWEvent: ", ex);
            }
        }

        /// <summary>
        /// Checks for subscribers inside the try, so an empty list does nothing and any subscriber
        /// exception is logged.
        /// </summary>
        public void Net10NewEvent(object sender, EventArgs e)
        {
            try
            {
                if (_net10NewEvent != null)
                {
                    _net10NewEvent(sender, e);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Net10NewEvent: ", ex);
            }
        }

        /// <summary>
        /// Reads and writes the same field this class uses as its connection string. PreFillFromDB
        /// and Detect copy its value into boards' Source, and setting it changes the database that
        /// later loads and updates here connect to.
        /// </summary>
        public string Source
        {
            get { return _connectionString; }
            set { _connectionString = value; }
        }
    }
}
