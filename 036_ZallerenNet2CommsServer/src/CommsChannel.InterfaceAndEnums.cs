using System;
using System.Linq;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.IOBoardInterface;
using Zalleren.Net2.Comms.N2CE;
using System.ComponentModel;
using System.Data.SqlClient;
using log4net;
using Zalleren.Net2.BusinessFunctionality;
using Zalleren.Net2.Language;
using Net2OnlineLibrary;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// Interface used to define the operation of Comms Channels
    /// </summary>
	public interface ICommsChannel : IDisposable
	{
		#region Properties
        /// <summary>
        /// Gets the value to determine if a port is open on this comms channel
        /// </summary>
        bool PortOpen
        {
            get;
        }

        /// <summary>
        /// Gets or sets the value to represent the ID of this comms channel
        /// </summary>
        uint ID
        {
            // ID has a setter, so a channel's identifier can change after it is created. Anything
            // keyed on ID must allow for that.
            get;
            set;
        }

        /// <summary>
        /// Value used to determine whether new ACU's are allowed to connect to this channel
        /// </summary>
        bool AllowNewACUs
        {
            get;
        }

		Net2Messages PendingMessages { get; }
		/// <summary>
		/// This can be null after ClearLastResponse, so read it with a null check.
		/// </summary>
		INet2Message LastResponse { get; }

		/// <summary>
		/// What is our CommsChannel actually doing right now?
		/// </summary>
		CommsChannelStatus Status { get; }		

		/// <summary>
		/// Identifies how this comm channel communicates
		/// </summary>
		CommsChannelType CommsChannelType { get; set; }

		NotificationPipe EventNotificationPipe { get; }

		/// <summary>
		/// Collection of ACU objects that are managed by this comms channel
		/// </summary>
		ACUs AssociatedACUs { get; }

		/// <summary>
		/// Sets or gets the number of messages still waiting to be sent.
		/// </summary>
		uint MsgsToSendCount { get; set; }

		/// <summary>
		/// Value to show whether this comms channel is currently updating firmware on an ACU
		/// </summary>
		bool UpdatingFirmware { get; }

		/// <summary>
		/// Keeps track of the number of consecutive attemps to update firmware to the ACU
		/// </summary>
		uint FirmwareMsgSendAttempts { get; }

		/// <summary>
		/// The last ACU address in the list that this comms channel is updating
		/// </summary>
		uint LastUpdatedACUAddress { get; }

		bool DetectInProgress { get; }
		
		/// <summary>
		/// Wil return the name of a CommsChannel
		/// </summary>
		string Name { get; }
		#endregion Properties

		#region Events
		/// <summary>
		/// Delegate event to handle anti passback actions
		/// </summary>
		event Net2EventHandler AntiPassbackEvent;

		/// <summary>
		/// Delegate event to handle when no ACU's have been detected on this comms channel
		/// </summary>
		event EventHandler NoACUsDetected;

		/// <summary>
		/// Delegate event to handle fire alarm actions
		/// </summary>
		event Net2EventHandler FireAlarmEvent;
		#endregion Events

		#region Methods

		#region ThreadManagement
		/// <summary>
		/// Tells the ICommsChannel instance to start its thread
		/// </summary>
		void StartChannelWorker();

		/// <summary>
		/// Tells the ICommsChannel instance to stop its thread
		/// </summary>
		void RequestStopChannel();

		/// <summary>
        /// Waits for the ICommsChannel instance to stop its thread.
		/// </summary>
		void JoinStoppedChannelWorker();

        /// <summary>
        /// Tells the ICommsChannel instance to stop its thread and waits for it to stop.
        /// </summary>
        void StopChannelWorker();
		#endregion ThreadManagement

		/// <summary>
		/// The overload below performs the same send but also reports the number of attempts made
		/// through its out parameter.
		/// </summary>
		Zalleren.Net2.CommsServerUtils.INet2Message SendMessage(Zalleren.Net2.CommsServerUtils.INet2Message net2Msg);

        /// <summary>
		/// Interface for sending a message with number of attempts detected
		/// </summary>
		/// <param name="outboundMsg"></param>
		/// <param name="messageSendAttempts"></param>
		/// <returns></returns>
		Zalleren.Net2.CommsServerUtils.INet2Message SendMessage(
            Zalleren.Net2.CommsServerUtils.INet2Message outboundMsg,
			out uint messageSendAttempts
		);

        /// <summary>
        /// Same signature as ICommsServer.DoCommand: an XML command string in, a string reply out.
        /// </summary>
        string DoCommand(string xmlCommand);

        /// <summary>
        /// Add a Firmware(e.g. update firmware) Net2Message to the queue to be sent
        /// </summary>
        /// <param name="net2FWMsg"></param>
        /// <returns></returns>
        Net2FirmwareMessage SendFirmwareMessage(Net2FirmwareMessage net2FWMsg);

        /// <summary>
        /// Attempt to detect ACU's
        /// We must ensure that the channel is open and functional
        /// Post the OP_DETECT_ACU_REQ and wait for a response or to timeout
        /// If the op times out, we may move on and close the channel.
        /// Once the channel has been closed, we must post a ACU_LIST_IN
        /// If a response is returned then we must add the ACU to the channel
        /// return the device information from the DML
        /// </summary>
        void Detect();

        /// <summary>
        /// This is a Quality Of Service Initialiser.<para />
        /// We want to be able to check the state of the comms link and update QOS info about the comms channel.<para />
        /// <list type="numbered">
        /// <listheader>This function shall:- </listheader>  
        /// <item>Close the port if already open</item>
        /// <item>Change the state of the port to the state that is asked for.</item>
        /// <item>Assemble a test packet</item>
        /// <item>Transmit the test and wait for responses until we receive the pre amble character on its own</item>
        /// <item>Keep a track of :- <para />
        /// <list type="bullet">
        /// <item> Timeouts</item>
        /// <item> Checksum errors</item>
        /// </list>
        /// </item>
        /// <item>Calculate the percentage of successful attempts and update the volatile data in the database</item>
        /// </list>
        /// @param detect :- What state the port should be changed to? OnState or OffState
        /// </summary>
        /// <param name="detect"></param>
        /// <returns></returns>
        bool QosOpenChannel(bool detect);

		/// <summary>
		/// Change the LastResponce property to null so we can put a new value into it
		/// </summary>
		void ClearLastResponse();

        /// <summary>
        /// Send messages with this high priority flag to every ACU on the comms channel.
        /// This will signal to the ACU that it needs to stop sending events
        /// </summary>
        void UnregisterForACUEvents();

		/// <summary>
		/// Send messages with this high priority flag to every ACU on the comms channel.
		/// This will signal to the ACU that it needs to start sending events
		/// </summary>
		void RegisterForACUEvents();

		/// <summary>
		/// Prepares and starts the process of updating firmware on each ACU
		/// </summary>
		void UpdateFirmware();

		/// <summary>
		/// Clear the handful of variables that hold state information about the Firmware Update process.
		/// This means that the update will fail if there is a comms issue that requires an open and close cycle<para/>
		/// The comms channel holds that state of the firmware update while one is in progress.
		/// Any calls to open and close the channel will cause a SanityReset that will clear the variables in the CommsChannel that are tracking the update progress.
		/// This leaves the firmware in some short of limbo without a complete update at best or brick the ACU at worst.<para/>
		/// It also adds a vUpFirmware record with the status set to ftCancelled to modify the progress bar representation of the update.
		/// This is preventing the UI from prompting the installer to run the Firmware Update Tool.
		/// </summary>
		void CancelUpdateFirmware();

		/// <summary>
		/// Post a message on to the comms server's message queue for this comms channel
		/// </summary>
		void SetDaylightSavingTimes(byte[] data);

		/// <summary>
		/// Add the anti passback message to the HighPriorityQueue
		/// </summary>
		/// <param name="apbMsg">The Net2Message to send</param>
		void AddVeryUrgentMessage(
            Zalleren.Net2.CommsServerUtils.Net2Message apbMsg
        );

        /// <summary>
        /// Put a Reinstate message request onto the queue
        /// </summary>
        void Reinstate();

        /// <summary>
        /// Remove any references to the ACU to be removed
        /// Place a request to remove the ACU onto the high priority message queue
        /// </summary>
        /// <param name="addrs"></param>
        void RemoveACU(uint addrs);

        /// <summary>
        /// Clear out any messages that have not already been sent
        /// Should be used carefully, only add one message to the queue prior to calling this method.
        /// </summary>
        void CancelSendingAnyRemainingMessages();

        /// <summary>
        /// Gets an encryption key for an ACU.
        /// </summary>
        /// <param name="acuAddress">The address of the ACU.</param>
        /// <returns>The encryption key.</returns>
        byte[] RequestEncryptionKey(uint acuAddress);
		#endregion Methods
	}

    /// <summary>
    /// Anti passback modes
    /// </summary>
    public enum AntiPassback
    {
        /// <summary>
        /// The values are explicit; TimedLogical (3) equals Logical (1) combined with Timed (2),
        /// although the enum has no Flags attribute.
        /// </summary>
        None = 0,
        Logical = 1,
        Timed = 2,
        TimedLogical = 3,

        // Names the callers use that the declaration above lacks: new members, or the same
        // value under the caller's name where one member already means it.
        apEntryGrant,
        apExitGrant,
        apNoDirection,
        LogicalAndTimed = TimedLogical
    }

    /// <summary>
    /// Physical comms port that may be shared between owners
    /// </summary>
    public interface IPhysicalCommPort
    {
        /// <summary>
        /// Gets or sets the name of the port
        /// </summary>
        string PortName { get; set; }

        /// <summary>
        /// Requests the use of the port for an owner
        /// </summary>
        /// <param name="currentOwnerID"></param>
        /// <returns></returns>
        bool RequestPortUse(uint currentOwnerID);

        /// <summary>
        /// Releases the port held by an owner
        /// </summary>
        /// <param name="currentOwnerID"></param>
        void ReleasePort(uint currentOwnerID);
    }

    /// <summary>
    /// Various states that can be held by a CommsChannel
    /// </summary>
    public enum CommsChannelStatus
    {
        /// <summary>
        /// Nothing active on the comms channel
        /// </summary>
        Idle = 0,
        /// <summary>
        /// Has permission and is attempting to open the comms port
        /// </summary>
        OpenPort,
        /// <summary>
        /// Failed to open the comms port. Wait a certain amount of time before trying to open the channel.
        /// </summary>
        DelayPriorToPortReopenAttempt,
        /// <summary>
        /// Sending messages to the ACU(s)
        /// </summary>
        SendMessages,
        /// <summary>
        /// Polling ACU(s)
        /// </summary>
        Poll,
        /// <summary>
        /// Attempting to detect ACU(s)
        /// </summary>
        DetectACUs,
        /// <summary>
        /// Updating Firmware on ACU(s)
        /// </summary>
        UpdateACUFirmware,
        /// <summary>
        /// Request the ACU be left in the reinstate state, i.e Master nack.
        /// </summary>
        RequestReinstate,
        /// <summary>
        /// ACU(S) in reinstate mode
        /// </summary>
        Reinstate,
        /// <summary>
        /// Flag that indicates the comms channel handler is shutting down
        /// </summary>
        Exit,
        /// <summary>
        /// Flag that indicates this comms channel handler is ready to be deleted garbage collected
        /// </summary>
        ReadyToDispose,
        /// <summary>
        /// Flag that indicates this comms channel has been put into QOS mode
        /// </summary>
        QosTest,
        /// <summary>
        /// Flag that indicates that the client is updating an ACU only 2 ACUs are updated per batch
        /// </summary>
        PauseUpdateACUBatch,

        // Names the callers use that the declaration above lacks: new members, or the same
        // value under the caller's name where one member already means it.
        CONNECT,
        DISCONNECT,
        FIRMWARE_COMPLETE,
        FailedEstablish,
        NotActive,
        OFFLINE,
        RESTARTING,
        Running,
        Stopped,
        EXITING = Exit,
        IDLE = Idle,
        OPENING_PORT = OpenPort,
        POLLING = Poll,
        SENDING_MESSAGES = SendMessages,
        UPDATING = UpdateACUFirmware
    }

	/// <summary>
	/// These are the enum that user who program connec to N2 Comms Server
	/// Update Comms Channel Wiki if any change is made to this list
	/// </summary>
    public enum CommsChannelType
    {
        /// <summary>
        /// Primary, out of box enum
        /// </summary>
        Serial,

		/// <summary>
		/// Not used
		/// </summary>
        Modem,

		/// <summary>
		/// Network channel, primary use for network
		/// </summary>
        Tcp,

		/// <summary>
		/// Filter comms channel, used by web service to get between PC and comms
		/// </summary>
        Ftdi,

		/// <summary>
		/// Not used
		/// </summary>
        RemotePoll,

        /// <summary>
        /// Values are implicit, Serial 0 through Net2Plus 5. Removing Modem or RemotePoll would
        /// renumber every member after them.
        /// </summary>
        Net2Plus,

        // Names the callers use that the declaration above lacks: new members, or the same
        // value under the caller's name where one member already means it.
        COMMS_CHANNEL_TYPE_NONE,
        Interlogix,
        SecureCommissionChannel,
        TCPLine,
        XNeoSerial,
        FTDI = Ftdi
    }

	/// <summary>
	/// Internal, so only code in this assembly can implement or call it.
	/// </summary>
	internal interface IChannelErrorStateMachine
	{
		void ManageError();
		void ChangeState(ChannelErrorState nextState);
	}

    /// <summary>
    /// Handler for Comm Channel to notify interested parties that messages are being sent
    /// or all messages have been sent.
    /// </summary>
    public delegate void OutstandingMsgsHandler(object sender, OutstandingMsgsArgs e);

    /// <summary>
    /// Mimics how process of firmware update is configured for devices 
    /// before and after firmware update process
    /// </summary>
    internal enum FirmwareUpdateRequiredMode
    {
        /// <summary>
        /// The explicit -1 puts NOT_REQUIRED at 0 and REQUIRED at 1, so
        /// default(FirmwareUpdateRequiredMode) is NOT_REQUIRED, not PENDING.
        /// </summary>
        PENDING = -1,
        NOT_REQUIRED,
        REQUIRED,

        // Names the callers use that the declaration above lacks: new members, or the same
        // value under the caller's name where one member already means it.
        DURING,
        FIRMWARE_NOT_REQUIRED = NOT_REQUIRED,
        FIRMWARE_UPDATE_REQUIRED = REQUIRED,
        NONE = NOT_REQUIRED,
        No = NOT_REQUIRED,
        None = NOT_REQUIRED,
        REQUIRE_UPDATE = REQUIRED,
        Required = REQUIRED,
        Yes = REQUIRED
    }

    /// <summary>
    /// Defines mode of device when processing firmware update
    /// </summary>
    public enum FirmwareUpdateMode
    {
        /// <summary>
        /// If firmware fails to update the reader normal mode will resume with a whole
        /// host of functionality missing. Need to display this to user.
        /// </summary>
        FAULTING_FIRMWARE_UPDATE_FAILED = -5,

        /// <summary>
        /// Fault Update resolved as successful. Rollback/Forward update was successful.
        /// </summary>
        FAULTING_FIRMWARE_UPDATE_OK = -4,

        /// <summary>
        /// If the ACU is dipswitched to allow for manual firmware update
        /// </summary>
        MANUAL_MODE = -3,

        /// <summary>
        /// Used for virtual comms channels to simulate reconnection of device removed from TCP Tree Modules.
        /// This mode is used to revert the reader to normal condition after firmware update reset the configuration of all readers attached to module.
        /// </summary>
        DEVICE_REMOVED_MODE = -2,

        /// <summary>
        /// Error writing to or reading from the device, was trying to identify mode, ACU reset in mid-process, bootload signaled by another comms channel???
        /// </summary>
        ERROR_MODE = -1,

        /// <summary>
        /// Normal running mode
        /// </summary>
        NORMAL_MODE = 0,
            
        /// <summary>
        /// From here values count up implicitly from NORMAL_MODE: this member is 1 and
        /// AWAITING_START is 6. All the fault and special modes above are negative, so a test of
        /// value greater than 0 selects only these six.
        /// </summary>
        DOWNLOAD_MODE_APPLICATION_PRESENT,
        DOWNLOAD_MODE_APPLICATION_ERASED,
        DOWNLOAD_MODE_UPDATING_APPLICATION,
        DOWNLOAD_MODE_NEW_APPLICATION_LOADED,
        VERIFY_DOWNLOAD_OKAY,
        AWAITING_START,

        // Names the callers use that the declaration above lacks: new members, or the same
        // value under the caller's name where one member already means it. The new members count
        // on from AWAITING_START (7 and up), so they too are greater than 0.
        ACCEPTED_FIRMWARE,
        ACU_DEVICE_READY_REQUEST,
        ACU_FIRMWARE_MODE,
        ACU_START_UPDATE_MODE,
        ACU_START_UPDATE_MODE_REQUEST_SENT,
        ACU_WAIT_ACCEPT_FIRMWARE_MODE,
        ACU_WAIT_READY_MODE,
        DOWNLOADING,
        FIRMWARE_COMPLETE,
        FIRMWARE_VERSION_REQUEST,
        IN_GATEWAY_PROGRESS,
        NotSet,
        RESET,
        SEND_SIZE,
        SETTING_ACCESS_MODE_COMPLETE,
        SETTING_ACCESS_MODE_REQUEST,
        SUCCESSFULLY_UPDATED,
        UPDATED_FIRMWARE,
        UPDATE_FAILED,
        UPDATE_START,
        UPDATING_FIRMWARE,
        ModeCheck,
        IN_DOWNLOAD_MODE = DOWNLOAD_MODE_APPLICATION_PRESENT,
        Bootloader = DOWNLOAD_MODE_APPLICATION_PRESENT
    }

    /// <summary>
    /// Defines the commands that are used between PC and the ACU(s) to allow the ACUs 
    /// firmware to be updated
    /// </summary>
    public enum Net2FirmwareMessageType
    {
        /// <summary>
        /// INVALID is 0, so a default or zeroed value reads as INVALID rather than as a command.
        /// The rest count up implicitly: ERASE 1, ACK_ERASE 2, S_RECORD 3, ACK_S_RECORD 4,
        /// WHOS_IN_DOWNLOAD_MODE 5, its ack 6, SET_NORMAL_MODE 7, ENABLE_WRITE_TO_FLASH 8, its ack
        /// 9. Inserting a member shifts every later value.
        /// </summary>
        INVALID = 0,

        /// <summary>
        /// Erase ACU Flash, Do not send with broadcast address as all ACU can not 
        /// acknowledge at the same time
        /// </summary>
        ERASE,
        /// <summary>
        /// Each ACK member directly follows its request, so ack equals request plus one (ERASE 1
        /// gives ACK_ERASE 2). SET_NORMAL_MODE has no ACK member, so that pattern does not cover
        /// it.
        /// </summary>
        ACK_ERASE,
        
        /// <summary>
        /// Write a chunk of data to flash memory, 
        /// The number of bytes per chunk will differ between comms channel types as some comms types are limited to memory buffers smaller than the ACU is
        /// capable of receiving and processing. 
        /// </summary>
        S_RECORD,
        ACK_S_RECORD,
        
        /// <summary>
        /// Send to find serial number of modules in n2p or read the mode of operation on a boot loader capable item.
        /// </summary>
        WHOS_IN_DOWNLOAD_MODE,
        ACK_WHOS_IN_DOWNLOAD_MODE,

        /// <summary>
        /// Returns the ACU to normal running mode
        /// </summary>
        SET_NORMAL_MODE,
        
        /// <summary>
        /// Write a 1 to the PGM_FLASH_TRIGGER page and a address. 
        /// Tell the ACU bootloader code to update the application.
        /// After pressing update or with a DIP switched unit we enable the write to the trigger.
        /// </summary>
        ENABLE_WRITE_TO_FLASH,
        ACK_ENABLE_WRITE_TO_FLASH,

        // Names the callers use that the declaration above lacks: new members, or the same
        // value under the caller's name where one member already means it.
        Halt,
        Handshake,
        INTERSECTOR_CAT,
        NetworkBroadcast,
        Reset,
        AcuTransferStart,
        Erase = ERASE,
        SRecord = S_RECORD,
        WhoIsInDownloadMode = WHOS_IN_DOWNLOAD_MODE
    }

    /// <summary>
    /// Defines the function codes used to determine what the manual update tool should do.
    /// </summary>
    public enum VALID_FUNCTION_CODES
    {
        /// <summary>
        /// INVALID is 0, so a default value is neither START (1) nor STOP (2).
        /// </summary>
        INVALID = 0,
        START,
        STOP,

        // Names the callers use that the declaration above lacks: new members, or the same
        // value under the caller's name where one member already means it.
        Start = START,
        Stop = STOP
    }

    /// <summary>
    /// Defines the channel state for detecting ACUs
    /// </summary>
    public enum ChannelDetectStates
    {
        /// <summary>
        /// Issue a new detect
        /// </summary>
        DetectRequested,

        /// <summary>
        /// Ignore the detect
        /// </summary>
        DetectNotRequired,

        /// <summary>
        /// at least completed first detect after opening channel successfully
        /// </summary>
        DetectCompletedAtLeastOnce
    }

    /// <summary>
    /// Client Helper to determine how the device is connected
    /// to Net2. Does not support Net2 Rs485, Net2 Net Embedded
    /// and TCP Tree Module which behave the same way. 
    /// </summary>
    public enum DeviceSignatureEnum
    {
        /// <summary>
        /// Unknown is 0, so a default or unset value reads as Unknown. The rest are implicit,
        /// ClassicRev1 1 through PlusRev3 10. PlusRev2 (7) and PlusRev3 (10) come after the PaxLoc
        /// entries, so values are not grouped by family and new signatures must be appended to keep
        /// existing numbers.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Device cn be Net2BoardRev1 or Net2Board1100. Net2BoardRev1 
        /// does not exist and was a silly simplification by the Client 
        /// when they considered N2P and 1100 was a separate ACU. Board 
        /// 1100 and Net2Board rev1 are identical. 
        /// </summary>
        ClassicRev1,

        ClassicRev2,
        PlusRev1,
        NanoRev1,
        EasyProxNanoRev1,
        PaxLocRev1,
        PaxLocMifareRev1,
        PlusRev2,
        PaxLocUsRev1,
        PlusRev3,

        // Names the callers use that the declaration above lacks: new members, or the same
        // value under the caller's name where one member already means it.
        ACU100,
        AR100,
        AR200,
        ART3,
        ASTRA,
        ASTRAINDPLUS,
        BASELINE_IO_BOARD_RS232_AND_485,
        BASELINE_IO_BOARD_RS485_ONLY,
        CompactSEva2Enabled,
        CompactSucPegasusEnabled,
        EAC,
        EACM,
        EACS,
        EXTERNAL_IO_BOARD_R3,
        Gateway,
        INTEGRATED_READER_1_A,
        INTEGRATED_READER_1_B,
        INTEGRATED_READER_1_C,
        INTEGRATED_READER_2_B,
        INTEGRATED_READER_5_A,
        INTEGRATED_READER_7_A,
        INTEGRATED_READER_8_A,
        JuniorEva2,
        Lift,
        MCF5373,
        MOTORS,
        Minus,
        NET2CE,
        NET2JR,
        NET2PLUS,
        NETCOM,
        Plus,
        RPE,
        Rosslare,
        SEva2,
        SEva2Enabled,
        SucPegasus,
        UHF,
        Undefined,
        VEND,
        UNKNOWN = Unknown
    }

	public interface ICommsServer : IDisposable
	{
		event Zalleren.Net2.CommsServerUtils.Net2NotificationEventHandler Net2NotificationEvent;
		event Net2OnlineRegistrationEventHandler Net2OnlineNotification;

		// API
        void Start();
		void Stop();

        string DoCommand(string xmlCommand);
	}

	/// <summary>
	/// Actions (scheduler, command processor etc.) ticked off from Net2 Comms Server command protocol
	/// Update the C#10 ActionCommandParser when changes occur. It will be better to define one place to update
	/// for both items. Would need a function to convert to the other type along the way.
	/// </summary>
	public enum ActionTypeEnum
	{
		/// <summary>
		/// Every member has an explicit value, grouped in blocks (0 to 22, 40 to 52, 100 to 119,
		/// then 200, 300, 301, 400 and 1000), so the number, not the position, identifies an
		/// action. Renumbering a member changes what an existing number means and must be matched
		/// in the ActionCommandParser named above. actNone at -1 sits outside every block as the
		/// no-action value.
		/// </summary>
		actNone = (-1),

		/// <summary>
		/// Descriptions in this first block are readable labels, while those from 40 on are
		/// upper-case tokens. Follow the style of the block a new member joins.
		/// </summary>
		[Description("Update Firmware")]
		actFirmwareUpdate = 0,
		
		[Description("Add ACU")]
		actAddACU = 1,
		
		[Description("Set Time")]
		actSetTime = 2,
		
		[Description("Archive Events")]
		actArchiveEvents = 3,
		
		[Description("Backup Database")]
		actBackupDatabase = 4,
		
		[Description("Reinstate ACU")]
		actReinstateACU = 5,
		
		[Description("Open Door")]
		actOpenDoor = 6,
		
		[Description("Data Reset")]
		actDataReset = 7,

		[Description("Send Outlook")]
		actSendOutlook = 8,
		
		[Description("Check Firmware")]
		actCheckFirmware = 9,

		[Description("Silence Alarm")]
		actSilenceAlarm = 10,

		[Description("Sound Alarm")]
		actSoundAlarm = 11,

		[Description("Sync Time")]
		actSyncTime = 12,
		
		[Description("Initialised")]
		actInitialised = 13,

		[Description("Shutdown")]
		actShutdown = 14,

		[Description("Restart")]
		actRestart = 15,
		
		[Description("APB Control")]
		actAntiPassback = 16,

		[Description("Open Fire Doors")]
		actOpenFireDoors = 17,
		
		[Description("Configure ACU")]
		actConfigureACUs = 18,

		[Description("Reset APB")]
		actResetAntiPassback = 19,

		[Description("Interleave Polling")]
		actInterleavePolling = 20,

		[Description("Start SQL Agent")]
		actStartSQLAgent = 21,

		/// <summary>
		/// 22 ends the first block; 23 to 39 are unused.
		/// </summary>
		[Description("Close Fire Doors")]
		actCloseFireDoors = 22,

		// Allocating a range of 20 starting with 40 to support new serial protocol for N2 actions.

		[Description("SEND_EMAIL"), LangRef(5552)]
		actSendEmail = 40,
		
		[Description("SEND_SMS"), LangRef(5553)]
		actSendSMS = 41,
		
		[Description("PLAY_WAV"), LangRef(5551)]
		actPlaySound = 42,
		
		/// <summary>
		/// RUN_SCRIPT, PLAY_SOUND_ON_SERVER and CANCEL_TEMP_ACCESS carry no LangRef, so code
		/// reading LangRef in this block has to handle its absence.
		/// </summary>
		[Description("RUN_SCRIPT")]
		actRunScript = 43,
		
		[Description("RUN_EXE"), LangRef(5556)]
		actExecuteCommand = 44,
		
		[Description("ENTER_LOCKDOWN"), LangRef(5589)]
		actStartLockdown = 45,
		
		[Description("END_LOCKDOWN"), LangRef(5590)]
		actEndLockdown = 46,
		
		[Description("ControlDoor"), LangRef(5555)]
		actControlDoor = 47,
		
		[Description("SET_OUTPUT"), LangRef(5550)]
		actSetOutputs = 48,

		[Description("PLAY_SOUND_ON_SERVER")]
		actPlaySoundOnServer = 49,

        /// <summary>
        /// This member has neither a Description nor a LangRef attribute, so a lookup of either
        /// attribute finds nothing for it.
        /// </summary>
        actRaiseCommand = 50,

		[Description("ALLOW_TEMP_ACCESS"), LangRef(5558)]
		actTempAccess	= 51,

		/// <summary>
		/// 52 is the highest value used in the block of 20 reserved from 40, leaving 53 to 59 free
		/// for new actions in that block.
		/// </summary>
		[Description("CANCEL_TEMP_ACCESS")]
		actCancelTempAccess	 = 52,

		[Description("Update card")]
		actUpdateCard = 100,

		[Description("Update timezone")]
		actUpdateTimezone = 101,

		[Description("Update access level")]
		actUpdateAccessLevel = 102,

		[Description("Update ACU config")]
		actUpdateACUConfig = 103,

		[Description("Update public holidays")]
		actUpdatePublicHolidays = 104,

		[Description("Update language")]
		actUpdateLanguage = 105,

		[Description("Update APB config")]
		actUpdateAPBConfig = 106,

		[Description("Update wiegand site code")]
		actUpdateStdWiegandSiteCode = 107,

		[Description("Update events serial no")]
		actUpdateEventsSerialNo = 108,

		[Description("Update archive events serial no")]
		actUpdateArchiveEvtSerialNo = 109,

		[Description("Batch delete device events")]
		actBatchDeleteDeviceEvents = 110,

		[Description("Batch delete archive events")]
		actBatchDeleteDeviceArchiveEvents = 111,

		[Description("Custom day maintenance")]
		actCustomDayMaintenance = 112,

		[Description("Check daylight saving")]
		actCheckDaylightSaving = 113,

		[Description("Refresh TA Reports")]
		actRefreshTAReports = 114,

		[Description("TA Cleanup")]
		actTACleanUp = 115,

		[Description("Refresh Occupancy Management Reports")]
		actRefreshOMReports = 116,

		[Description("Reset occupancy")]
		actResetOccupancy = 117,

		[Description("Chechpoint Control Validate User")]
		actCheckpointControlValidateUser = 118,

		[Description("Chechpoint Control Revoke Validation")]
		actCheckpointControlRevokeValidation = 119,

		[Description("Demo events")]
		actDemoEvents = 200,

		/// <summary>
		/// actDial and actRemoteSites carry no Description attribute.
		/// </summary>
		actDial = 300,
		actRemoteSites = 301,

		[Description("Run at specific time")]
		actRunAtSpecificTime = 400,

		[Description("Dummy")]
		actDummy = 1000,

        // Names the callers use that the declaration above lacks: new members, or the same
        // value under the caller's name where one member already means it.
        CheckpointControl,
        DeleteExpiredUsers,
        DoorModeTestAllDoors,
        PurgeSingleEvents,
        PurgeUnInitialisedEvents,
        RecallEventRecordPointer,
        eHubHRT_SetPagingTemplateAction,
        // ToString may give an alias's name, so each alias carries its member's attributes too.
        [Description("Reset APB")]
        ClearAntiPassback = actResetAntiPassback,
        [Description("Reinstate ACU")]
        DeviceReInstate = actReinstateACU,
        [Description("END_LOCKDOWN"), LangRef(5590)]
        ResetLockdown = actEndLockdown,
        [Description("Refresh TA Reports")]
        TimeAndAttendanceManager = actRefreshTAReports,
        [Description("Reset APB")]
        ANTIPASSBACK_CLEAR = actResetAntiPassback,

        // The names the triggers and actions (027) and the data services (011) use for the
        // actions above.
        [Description("Update card")]
        UpdateCard = actUpdateCard,
        [Description("Update timezone")]
        UpdateTimezone = actUpdateTimezone,
        [Description("Update access level")]
        UpdateAccessLevel = actUpdateAccessLevel,
        [Description("Update public holidays")]
        UpdatePublicHolidays = actUpdatePublicHolidays,
        [Description("Refresh TA Reports")]
        RefreshTimeAndAttendance = actRefreshTAReports,
        [Description("TA Cleanup")]
        TimeAndAttendanceCleanup = actTACleanUp,
        [Description("Refresh Occupancy Management Reports")]
        RefreshOccupancy = actRefreshOMReports,
        [Description("Reset occupancy")]
        ResetOccupancy = actResetOccupancy,
        [Description("Custom day maintenance")]
        RecurringCustomDayMaintenance = actCustomDayMaintenance,
        [Description("Silence Alarm")]
        SilenceAlarm = actSilenceAlarm,
        [Description("Check daylight saving")]
        CheckDaylightSaving = actCheckDaylightSaving,
        [Description("Reset APB")]
        ResetAntipassback = actResetAntiPassback,
        [Description("Chechpoint Control Validate User")]
        ValidateUserForCheckpointControl = actCheckpointControlValidateUser,
        [Description("Chechpoint Control Revoke Validation")]
        RevokeUserValidationForCheckpointControl = actCheckpointControlRevokeValidation,
        [Description("SEND_EMAIL"), LangRef(5552)]
        EmailFor = actSendEmail,
        [Description("SEND_SMS"), LangRef(5553)]
        SMSFor = actSendSMS,
        [Description("PLAY_WAV"), LangRef(5551)]
        SoundFor = actPlaySound,
        [Description("RUN_EXE"), LangRef(5556)]
        RunExe = actExecuteCommand,
        [Description("ENTER_LOCKDOWN"), LangRef(5589)]
        StartLockdown = actStartLockdown,
        [Description("END_LOCKDOWN"), LangRef(5590)]
        EndLockdown = actEndLockdown,
        [Description("ControlDoor"), LangRef(5555)]
        ControlDoor = actControlDoor,
        [Description("SET_OUTPUT"), LangRef(5550)]
        OutputFor = actSetOutputs,
        [Description("PLAY_SOUND_ON_SERVER")]
        SoundOnServerFor = actPlaySoundOnServer,
        Xml = actRaiseCommand,
        [Description("ALLOW_TEMP_ACCESS"), LangRef(5558)]
        SetTempAccess = actTempAccess,
        [Description("ALLOW_TEMP_ACCESS"), LangRef(5558)]
        GrantTemporaryAccess = actTempAccess,
        [Description("CANCEL_TEMP_ACCESS")]
        RevokeTemporaryAccess = actCancelTempAccess,
        [Description("Close Fire Doors")]
        FirePanel = actCloseFireDoors,

        // Actions of the triggers and actions (027) that no member above means; their codes are
        // not in the source, so they follow on from the block at 1001.
        ActivateRelay = eHubHRT_SetPagingTemplateAction + 1,
        DeactivateRelay,
        ActivateOutput,
        DeactivateOutput,
        ReturnDoorToModeAll,
        ReturnDoorToMode,
        SetDoorMode,
        CreateEvent,
        PostEvent,
        AddAccessLevel,
        SetTemporaryAccessExpiryInterval,
        Net2ControllCategory,
        Net2Wireless_OpenDoor,
        Net2Wireless_CloseDoor,
        Net2Wireless_Keep_Unlocked
    }

    /// <summary>
    /// Numbering starts at 1, so default(DbBackgroundTaskTypes), which is 0, matches no member and
    /// should be treated as an unset task type.
    /// </summary>
    public enum DbBackgroundTaskTypes
    {
        [Description("Delete ACU")]
        DeleteAcu = 1,

        [Description("Replace ACU")]
        ReplaceAcu = 2,

        [Description("Import users")]
        ImportUsers = 3,

        [Description("Update device user count")]
        UpdateDeviceUserCounts = 4,

        [Description("Acknowledge alarms")]
        AcknowledgeAlarms = 5,

        [Description("Mark user events as deleted")]
        DeleteEvents = 6,

        [Description("Purge all events for user(s)")]
        PurgeUserEvents = 7
    }

    public enum NOTIFICATION_EVENT_TYPE
	{
		/// <summary>
		/// Values are implicit, csDesktopReader 0 through csCheckSumError 6. Reordering changes the
		/// number each name maps to.
		/// </summary>
		csDesktopReader,        /* requested desktop card read */
        csRTCError,             /* RTC synchronisation error */
        csAPBEvent,             /* something has been put on the APB notification pipe */
        csFireDoor,             /* Open/Close the fire doors and send a notify msg */
        csNewKeypad,            /* Talk to the client N2 keypads dialogue */
        csNewReader,             /* Talk to the client .NET dialogue */
		csCheckSumError,		//calls through to OnNewCheckSumErrorEvent
	}
}
