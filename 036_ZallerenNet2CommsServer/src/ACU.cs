/*
 * Models one access control unit on a comms channel, keyed by a read-only address. It keeps online
 * state, status byte, hardware type/revision and firmware-update flags in memory, and writes
 * changes through ACUDAO, DataProvider and Net2EventDAO. Online changes come either directly or
 * from the offline counter: ResetOfflineCounter marks the unit online after a successful exchange,
 * and IncrementOfflineCounter marks it offline once the count passes Settings.OfflineCounterLimit.
 * Changes to Online, Status and the fire-alarm auto reset are reported to subscribers through the
 * three events. ToXML and Signature derive a flat XML record and a device signature from the
 * stored fields.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Text;

using log4net;

using Zalleren.Net2.Comms.N2CE;
using Zalleren.Net2.CommsServer.DataAccess;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;


namespace Zalleren.Net2.CommsServer
{
  public class ACU : PseudoSerializableBase
  {
    #region --- Event Handler Interfaces ---

    public event EventHandler ACUOnlineStatusChangedEvent;

    public event EventHandler ACUStatusChangedEvent;

    public event EventHandler ACUFireAlarmResetEvent;

    #endregion

    #region --- Properties ---

    public bool SkipACU
    {
      get;
      set;
    }

    public ulong TestCount
    {
      get;
      set;
    }

    /// <summary>
    /// Lazily defaults to "No Name " plus the address, e.g. "No Name 5" for address 5, and caches
    /// that string in _name.
    /// </summary>
    public string Name
    {
      get
      {
        if (_name == null)
        {
          _name = "No Name " + Address;
        }
        return _name;
      }
      set 
      { 
        _name = value; 
      }
    }

    #endregion

    #region --- Constructors ---

    /// <summary>
    /// Leaves the address at 0 but still loads both firmware flags from the database.
    /// </summary>
    public ACU()
    {
      Init();
    }

    public ACU(uint address)
    {
      _address = address;
      Init();
    }

    /// <summary>
    /// Passing false skips Init, so no database reads happen and the firmware flags keep their
    /// default values until read or set.
    /// </summary>
    public ACU(uint address, bool init)
    {
      _address = address;
      if (init)
      { 
        Init(); 
      }
    }

    public ACU(uint address, ICommsChannel commsChannel)
    {
      _address = address;
      _commsChannel = commsChannel;
      Init();
    }

    #endregion


    /// <summary>
    /// Loads the firmware update mode and pending flag so they match the database on construction.
    /// </summary>
    private void Init()
    {
      GetFirmwareUpdateModeFromDB();
      GetFirmwareUpdatePendingModeFromDB();
    }


    public void GetFirmwareUpdateModeFromDB()
    {
      _firmwareUpdateMode = ACUDAO.GetFirmwareUpdateModeFromDB(this);
    }

    public void GetFirmwareUpdatePendingModeFromDB()
    {
      _firmwareUpdatePending = ACUDAO.GetACUFirmwareUpdatePending(Address);
    }

    #region --- Properties ---

    public uint Address
    {
      get { return _address; }
    }


    public uint PollingSlot { get; set; }


    public ICommsChannel CommsChannel
    {
      get { return _commsChannel; }
      set { _commsChannel = value; }
    }


    public DateTime LastCommunication
    {
      get { return _lastCommunication; }
      set { _lastCommunication = value; }
    }


    /// <summary>
    /// On an actual change, ForceOnlineStatus writes the database and event log before subscribers
    /// are notified. Assigning the current value does nothing beyond the field write.
    /// </summary>
    public bool Online
    {
      get
      {
        return _online;
      }
      set
      {
        if (value != _online)
        {
          ForceOnlineStatus(value);
          RaiseACUOnlineStatusChangedEvent();
        }
        _online = value;
      }
    }


    /// <summary>
    /// Changes only the in-memory flag: no database write, event log entry or event.
    /// </summary>
    protected internal void SetOnline(bool online)
    {
      _online = online;
    }


    public bool IsAccessible
    {
      get { return _acuAccessible; }
    }


    /// <summary>
    /// Marks the unit accessible in memory and sets isAccessible on the IOBoard row whose ioBoardID
    /// equals this address.
    /// </summary>
    public void SetAccessible()
    {
      _acuAccessible = true;

			DataProvider.ExecuteNonQuery(string.Format(CultureInfo.InvariantCulture, "update IOBoard set isAccessible = 1 where ioBoardID = {0}", Address));
    }


    public FirmwareUpdateMode FirmwareUpdateMode
    {
      // The first getter call rereads the mode from the database even if Init already loaded it,
      // because Init does not set _firmwareUpdateModeReadFromDB. Later calls use the cached value.
      get
      {
        if (!_firmwareUpdateModeReadFromDB)
        {
          _firmwareUpdateMode = ACUDAO.GetFirmwareUpdateModeFromDB(this);
          _firmwareUpdateModeReadFromDB = true;
        }
        _logger.InfoFormat("Firmware mode for ACU {1} retrieved from DB: {0}", _firmwareUpdateMode, _address);
        return _firmwareUpdateMode;
      }
      set
      {
        // The first assignment always persists, even if the value matches the cached one, because
        // _firmwareUpdateModeCommitted starts false. After that, only real changes are written.
        if (value != _firmwareUpdateMode || !_firmwareUpdateModeCommitted)
        {
          _firmwareUpdateMode = value;
          ACUDAO.SetFirmwareUpdateMode(_address, _firmwareUpdateMode);
          _firmwareUpdateModeCommitted = true;
          _logger.InfoFormat("Firmware mode for ACU {1} set to: {0}", _firmwareUpdateMode, _address);
        }
      }
    }

    internal FirmwareUpdateRequiredMode FirmwareUpdatePending
    {
      get
      {
        // Unless the cached value is PENDING, each read goes back to the database.
        if (_firmwareUpdatePending != FirmwareUpdateRequiredMode.PENDING )
        {
          _firmwareUpdatePending = ACUDAO.GetACUFirmwareUpdatePending(_address);
        }
        return _firmwareUpdatePending;
      }
      set
      {
        if (value != _firmwareUpdatePending)
        {
          _firmwareUpdatePending = value;
          // PENDING is kept in memory only. Other values are stored as a boolean that is true only
          // when the enum's numeric value is 1.
          if (_firmwareUpdatePending != FirmwareUpdateRequiredMode.PENDING)
            ACUDAO.SetACUFirmwareUpdatePending(_address, (int)value == 1);
        }
      }
    }

    /// <summary>
    /// Same database and event-log work as the Online setter, without raising
    /// ACUOnlineStatusChangedEvent.
    /// </summary>
    public void SetOnlineStatusNoEventRaised(bool online)
    {
      if (online != _online)
      {
        ForceOnlineStatus(online);
      }
      _online = online;
    }


    /// <summary>
    /// Writes the new state to the database and logs an ACUOnline or ACUOffline event, even when
    /// the state has not changed. Failures are only logged, not thrown.
    /// </summary>
    public void ForceOnlineStatus(bool online)
    {
      _online = online;
      _logger.DebugFormat("Trying to set ACU as {0}", _online);

      // Update database with new, online, status
      if (!ACUDAO.SetOnlineStatus(_address, _online))
      {
        _logger.InfoFormat(@"Updated DB: ACU {0} status = {1}", _address);
      }

      // Add change to event log
      Net2Event net2Event = new Net2Event(_address);
      net2Event.EventType = (_online) ? Net2EventTypes.ACUOnline : Net2EventTypes.ACUOffline;

      if (!Net2EventDAO.WriteEventToDB(net2Event))
      {
        _logger.Warn(@"Unable to log online/offline status event");
      }
    }


    public int Version
    {
      get { return _version; }
      set { _version = value; }
    }


    public int Type
    {
      get { return _type; }
      set { _type = value; }
    }


    public int? Revision
    {
      get { return _revision; }
      set { _revision = value; }
    }


    public byte Status
    {
      get { return _status; }
      set
      {
        // Only a changed value triggers the event, the database update and the fire-alarm check.
        // The event is raised after the field is set, so handlers see the new Status.
        if (value != _status)
        {
          _status = value;
          RaiseACUStatusChangedEvent();
          // Update database with new ACU status value for the Status Monitor
          ACUDAO.UpdateDatabaseRecord(this);

          // The reset event fires only when the unit has auto reset configured and
          // ACUDAO.FireAlarmAutoReset returns 1.
          if (ACUDAO.HasFireAlarmAutoReset(this))
          {
            if (ACUDAO.FireAlarmAutoReset(this) == 1)
            {
              RaiseACUFireAlarmResetEvent();
            }
          }
        }
      }
    }

    public bool RespondedToLastDetect { get; set; }


    public byte ActiveBank { get; set; }


    public IN2CE EncryptionLibrary { get; set; }
    #endregion

    #region --- Methods ---
    public void ResetOfflineCounter()
    {
      _logger.DebugFormat(@"Trying to reset offline count on ACU {0} [{1}]", _address, _offlineCounter);
      // Used after successful communication
      // Reset the counter so its ready the next time communication drops off
      Online = true;										// Doesn't raise the online event if it is already set
      LastCommunication = System.DateTime.Now;					// Update the last communication
      _offlineCounter = 0; 															// Reset the offline counter
    }


    public void IncrementOfflineCounter()
    {
      _logger.DebugFormat(@"Trying to increment offline counter on ACU {0} [{1}]", _address, _offlineCounter);
      // The test uses the value before the increment. With a limit of 3, successive calls test 0,
      // 1, 2, 3, 4, so the fifth call without a reset marks the unit offline.
      uint offlineCounter = _offlineCounter++;
      if (offlineCounter > Settings.OfflineCounterLimit)
      {
        Online = false;													// This raises an event when the status is different
        _logger.DebugFormat(@"Set this ACU as OFFLINE: {0}", _address);
        // Restarts counting, so a unit that stays silent goes through another full run of calls
        // before the next offline check fires again.
        _offlineCounter = 0;
      }
    }


    /// <summary>
    /// Builds one Acu element with a child per field, in a fixed order. CommsChannel must be set,
    /// because its ID is read. A null Revision produces an empty element.
    /// </summary>
    public string ToXML()
    {
      StringBuilder buildResult = new StringBuilder(EVENT_XML_START_TAG);

      // Add the tags
      AppendValue(buildResult, "LastCommunication", _lastCommunication.ToString(CultureInfo.InvariantCulture));
      AppendValue(buildResult, "Type", _type.ToString(CultureInfo.InvariantCulture));
      AppendValue(buildResult, "Online", _online.ToString(CultureInfo.InvariantCulture));
      AppendValue(buildResult, "Version", _version.ToString(CultureInfo.InvariantCulture));
      AppendValue(buildResult, "Address", _address.ToString(CultureInfo.InvariantCulture));
			AppendValue(buildResult, "CommsChannel", _commsChannel.ID.ToString(CultureInfo.InvariantCulture));
			AppendValue(buildResult, "Revision", (_revision.HasValue) ? _revision.Value.ToString(CultureInfo.InvariantCulture) : "");

      // End XML string
      buildResult.Append(EVENT_XML_END_TAG);

      return buildResult.ToString();
    }

    public DeviceSignatureEnum Signature
    {
      // Maps the numeric type and Revision to a signature. An unknown type, a null Revision, or an
      // unlisted revision all leave UNKNOWN.
      get
      {
        DeviceSignatureEnum result = DeviceSignatureEnum.UNKNOWN;
        switch ((DeviceType)_type)
        {
          case DeviceType.BASE_LINE_IO_BOARD:
            switch (Revision)
            {
              case 1:
                result = DeviceSignatureEnum.BASELINE_IO_BOARD_RS485_ONLY;
                break;
              case 2:
                result = DeviceSignatureEnum.BASELINE_IO_BOARD_RS232_AND_485;
                break;

            }
            break;
          case DeviceType.EXTERNAL_IO_BOARD:
            switch (Revision)
            {
              case 1:
                result = DeviceSignatureEnum.EXTERNAL_IO_BOARD_R3;
                break;
            }
            break;
          case DeviceType.INTEGRATED_READER_1:
            // Shifted by one, so revisions 1, 2 and 3 map to A, B and C. A null Revision stays
            // null after the subtraction and reaches the default branch, which logs an error.
            switch (Revision - 1)
            {
              case 0:
                result = DeviceSignatureEnum.INTEGRATED_READER_1_A;
                break;
              case 1:
                result = DeviceSignatureEnum.INTEGRATED_READER_1_B;
                break;
              case 2:
                result = DeviceSignatureEnum.INTEGRATED_READER_1_C;
                break;
              default:
                _logger.ErrorFormat("Unknown R1 reader revision number, '{0}', on pigeon '{1}'", Revision, Address);
                break;
            }
            break;
          case DeviceType.INTEGRATED_READER_2:
            switch (Revision)
            {
              case 1:
                result = DeviceSignatureEnum.INTEGRATED_READER_2_B;
                break;
            }
            break;
          case DeviceType.INTEGRATED_READER_5:
            switch (Revision)
            {
              case 1:
                result = DeviceSignatureEnum.INTEGRATED_READER_5_A;
                break;
            }
            break;
          case DeviceType.INTEGRATED_READER_7:
            switch (Revision)
            {
              case 1:
                result = DeviceSignatureEnum.INTEGRATED_READER_7_A;
                break;
            }
            break;
          case DeviceType.INTEGRATED_READER_8:
            switch (Revision)
            {
              case 1:
                result = DeviceSignatureEnum.INTEGRATED_READER_8_A;
                break;
            }
            break;
        }
        return result;
      }
    }

    #endregion
    #region --- Private Event Invocators ---

    /// <summary>
    /// With no subscribers, the change is only logged with the unit's address. The database work
    /// has already been done by the caller.
    /// </summary>
    private void RaiseACUOnlineStatusChangedEvent()
    {
      if (ACUOnlineStatusChangedEvent != null)
      {
        ACUOnlineStatusChangedEvent(this, new EventArgs());
      }
      else
      {
        _logger.InfoFormat(@"ACUOnlineStatusChangedEventHandler == NULL ACU {0}", _address);
      }
    }


    private void RaiseACUStatusChangedEvent()
    {
      if (ACUStatusChangedEvent != null)
      {
        ACUStatusChangedEvent(this, new EventArgs());
      }
      else
      {
        _logger.Info(@"ACUStatusChangedEventHandler == NULL ");
      }
    }

    internal void RaiseACUFireAlarmResetEvent()
    {
      if (ACUFireAlarmResetEvent != null)
      {
        ACUFireAlarmResetEvent(this, new EventArgs());
      }
      else
      {
        _logger.Info(@"ACUFireAlarmResetEventHandler == NULL ");
      }
    }

    #endregion

    #region --- Logger ---
    /// <summary>
    /// Named after the declaring type, so log output from every instance shares one logger.
    /// </summary>
    private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    #endregion


    #region --- Local Variables ---
    private string _name;

    private ICommsChannel _commsChannel;
    private const string _commsChannelTag = "CommsChannel";

    private bool _online;
    private const string _onlineTag = "Online";

    private bool _acuAccessible;

    private int _version;
    private const string _versionTag = "Version";

    private int _type;
    private const string _typeTag = "Type";

    private int? _revision;
    private const string _revisionTag = "Revision";
    
    private DateTime _lastCommunication;
    private const string _lastCommunicationTag = "LastCommunication";

    private readonly uint _address;
    private const string _addressTag = "Address";

    /// <summary>
    /// Counts consecutive missed communications between resets. It is zeroed by ResetOfflineCounter
    /// and after the unit is marked offline.
    /// </summary>
    private uint _offlineCounter;

    private byte _status; /*Collection of attribute values*/
    #endregion

    /// <summary>
    /// Cached firmware mode. _firmwareUpdateModeCommitted forces the first set to be written, and
    /// _firmwareUpdateModeReadFromDB limits getter reads from the database to one.
    /// </summary>
    FirmwareUpdateMode _firmwareUpdateMode;
    bool _firmwareUpdateModeCommitted = false;
    bool _firmwareUpdateModeReadFromDB;
    FirmwareUpdateRequiredMode _firmwareUpdatePending;

    #region XML MEMBERS
    /// <summary>
    /// Wraps the fields written by ToXML.
    /// </summary>
    private const string EVENT_XML_START_TAG = @"<Acu>";
    private const string EVENT_XML_END_TAG = @"</Acu>";
    #endregion
  }
}
