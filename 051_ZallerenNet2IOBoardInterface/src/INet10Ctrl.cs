using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Xml;
using System.Xml.Xsl;
using log4net;

using Zalleren.Net2.Language;
using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.IOBoardInterface
{
    /// <summary>
    /// Defines the interface for the Net10 Control object, typically used only by an IOBoardsCollection object 
    /// to manage Net10 devices.
    /// </summary>
   public interface INet10Ctrl
   {
      /// <summary>
      /// Used to respond to / display detected devices
      /// These methods connected to events through Xml file dependent upon communications protocol in use
      /// </summary>
      event Net10DetectedEventHandler    Net10DeviceDetectedEvent;
      /// <summary>
      /// Used to respond to / display detected device's heartbeats 
      /// These methods connected to events through Xml file dependent upon communications protocol in use
      /// </summary>
      event Net10HeartbeatEventHandler   Net10DeviceHeartbeatEvent;

      /// <summary>Used to respond to change in OnlineStatus of board
      /// These methods connected to events through Xml file dependent upon communications protocol in use</summary>
      event Net10GoneOfflineEventHandler    Net10DeviceGoneOfflineEvent;
      /// <summary>Used to respond to change in OnlineStatus of board 
      /// These methods connected to events through Xml file dependent upon communications protocol in use</summary>
      event Net10GoneOnlineEventHandler     Net10DeviceGoneOnlineEvent;

      /// <summary>Used to respond to changes in Input Pressed state of board's inputs 
      /// These methods connected to events through Xml file dependent upon communications protocol in use</summary>
      event Net10InputPressedEventHandler   Net10DeviceInputPressedEvent;
      /// <summary>Used to respond to changes in Input Released state of board's inputs 
      /// These methods connected to events through Xml file dependent upon communications protocol in use</summary>
      event Net10InputReleasedEventHandler  Net10DeviceInputReleasedEvent;
      /// <summary>Used to respond to new HW Event (card presented, input released) at a board 
      /// These methods connected to events through Xml file dependent upon communications protocol in use</summary>
      event Net10NewHWEventHandler          Net10NewHWEventEvent;
      /// <summary>Used to respond to new Events (card presented, input released) at a board 
      /// These methods connected to events through Xml file dependent upon communications protocol in use</summary>
      event Net10NewEventHandler          Net10NewEventEvent;
      /// <summary>Used to respond to reported completion of firmware update 
      /// These methods connected to events through Xml file dependent upon communications protocol in use</summary>
      event Net10FWUpdateCompleteEventHandler  Net10FWUpdateCompleteEvent;

      /// <summary>Detects devices on all permitted subnets (default is local subnet only)</summary>
      void Detect();
      /// <summary>returns the collection of devices</summary>
      IOBoardsCollection IOBoardsCollection { get; }
      /// <summary>Closes device and all sockets associated with it</summary>
      void Close();
    }

    #region Event Definitions
        #region Event Delegates (were in seperate files originally)
        // these definitions have been combined into this file (rather than being seperate
        // files as in previous versions of the Net10 IO Board integration) to make finding
        // the critical code in these classes easier 


        /// <summary>
        /// Delegate declaration for Net10DeviceDetected event.
        /// </summary>
        public delegate void Net10DetectedEventHandler(object sender, Net10AddressArgs e);

        /// <summary>
        /// Delegate declaration for DeviceHeartbeat event.
        /// </summary>
        public delegate void Net10HeartbeatEventHandler(object sender, System.EventArgs e);

        /// <summary>
        /// Delegate declaration for DeviceGoneOffline event.
        /// </summary>
        public delegate void Net10GoneOfflineEventHandler(object sender, System.EventArgs e);

        /// <summary>
        /// Delegate declaration for DeviceGoneOnline event.
        /// </summary>
        public delegate void Net10GoneOnlineEventHandler(object sender, System.EventArgs e);

        /// <summary>
        /// Net10OutputEnergised event delegate.
        /// </summary>
        public delegate void Net10OutputEnergisedEventHandler(object sender, HardwareEventArgs e);

        /// <summary>
        /// Net10OutputDeenergised event delegate.
        /// </summary>
        public delegate void Net10OutputDeenergisedEventHandler(object sender, HardwareEventArgs e);

        /// <summary>
        /// Net10InputPressed event delegate.
        /// </summary>
        public delegate void Net10InputPressedEventHandler(object sender, HardwareEventArgs e);

        /// <summary>
        /// Net10InputReleased event delegate.
        /// </summary>
        public delegate void Net10InputReleasedEventHandler(object sender, HardwareEventArgs e);

        /// <summary>
        /// Net10NewHWEvent event delegate.
        /// </summary>
        public delegate void Net10NewHWEventHandler(object sender, Net10NewHWEventArgs e);

        /// <summary>
        /// Net10FWUpdateComplete event delegate.
        /// </summary>
        public delegate void Net10FWUpdateCompleteEventHandler(object sender, FWUpdateEventArgs e);

        /// <summary>
        /// Net10NewEvent event delegate.
        /// </summary>
        public delegate void Net10NewEventHandler(object sender, System.EventArgs e);
        #endregion
    #endregion

   #region Communications packet definitions
   /// <summary>
   /// Defines all Communications Function codes
   /// </summary>
   public enum fnCode : int
   {
      /// <summary>logically should never occur</summary>
      NONE              = 0,
      /// <summary>an acknowledgement from the device that a function completed</summary>
      ACK               = 0x01,
      /// <summary>request that a label be returned</summary>
      GET_NAME          = 0x14,
      /// <summary>request that a device's label be set</summary>
      SET_NAME          = 0x16,
      /// <summary>request to energise a device's output</summary>
      ENERGISE_OUTPUT   = 0x64,
      /// <summary>request to de-energise a device's output</summary>
      DEENERGISE_OUTPUT = 0x66,
      /// <summary>request to set a device's outputs</summary>
      SET_OUTPUTS       = 0x68,
      /// <summary>request to return the state of a device's inputs</summary>
      GET_INPUT_STATE   = 0x6E,
      /// <summary>request to return the state of a device's outputs</summary>
      GET_OUTPUT_STATE  = 0x70,
      /// <summary>request to return the state of a device's inputs and outputs</summary>
      GET_IOSTATE       = 0x72,
      /// <summary>request to set a device's input configuration (what events to report)</summary>
      SET_INPUT_CONFIG  = 0x78,
      /// <summary>request to cause a device to beep</summary>
      BLEEP             = 0xC8,
      /// <summary>request to erase a single card from a NETBox</summary>
      ERASE_CARDS       = 0xFA,
      /// <summary>request to add a card to a NETBox</summary>
      ADD_CARDS         = 0xFC,
      /// <summary>request to erase all cards from a NETBox</summary>
      ERASE_ALL_CARDS   = 0xFE,
      /// <summary>request to configure a NETBox with card format etc (helps with card reading)</summary>
      CONFIG_READER     = 0x100,
      /// <summary>request to add a site code to a NETBox</summary>
      ADD_SITE_CODE     = 0x102,
      /// <summary>request to delete a site code from a NETBox</summary>
      DELETE_SITE_CODE  = 0x104,
      /// <summary>request to delete all cards of a specific site code</summary>
      ERASE_SITE_CARDS  = 0x106,
      /// <summary>request to set the clock on a NETBox</summary>
      SET_TIME          = 0x1F4,
      /// <summary>request to return clock information on a NETBox</summary>
      GET_TIME          = 0x1F6,
      /// <summary>request to return heartbeat information (IP and frequency etc) from a device</summary>
      GET_HEARTBEAT_OPTIONS = 0x3E8,
      /// <summary>request to set the heartbeat information (IP, frequency etc) on a device (reconfigures the device)</summary>
      SET_HEARTBEAT_OPTIONS = 0x3EA,
      /// <summary>request to return the IP information from a device</summary>
      GET_IP            = 0x3EC,
      /// <summary>command to reconfigure a devices MAC address</summary>
      SET_MAC_ADDRESS   = 0x3F0,
      /// <summary>for a NetBox Compact - this should not be used in PaUL</summary>
      FLASH_PROG        = 0x7D0,
      /// <summary>for a NetBox Compact - this should not be used in PaUL</summary>
      ERASE_BLOCKS      = 0x7D2,
      /// <summary>for a NetBox Compact - this should not be used in PaUL</summary>
      VERIFY_FLASH      = 0x7D4,
      /// <summary>request to reboot a device</summary>
      RESET_UNIT        = 0x7D6,
      /// <summary>important with techspec2.0 devices (NETBox 4 Outputs with Relay)</summary>
      GET_ACTIVE_BANK   = 0x7D8,
      /// <summary>command to configure a device to boot from bootloader (disable flash option byte setting)</summary>
      SET_BOOTSTRAP_MODE= 0x7DA,
      /// <summary>request to return system information stored in the flash - e.g. Production date</summary>
      GET_SYS_INFO      = 0x7DC,
      /// <summary>request to return a hash of the device's AES key</summary>
      GET_AES_KEY_HASH  = 0x9C4,
      /// <summary>request for device to generate a new A4 AES256 shared key and HMAC key.</summary>
      CREATE_AES_KEY    = 0x9C6,
      /// <summary>request for device to configure itself to use the A4 key pair stored in a non-destructible selection of flash.</summary>
      USE_AES_KEY       = 0x9C8,
      /// <summary>request for device to update its AES256 AB4 shared and HMAC keys.</summary>
      UPDATE_SHARED_KEY = 0xBB8,
      // Debug 
      /// <summary>legacy 1 request mainly for CompactNET - debug configuration</summary>
      DEBUG_CONFIG      = 0xA28,      
      /// <summary>v9.0, minimal reset system except for critical resources such as IP and flash.</summary>
      SELF_TEST         = 0xA2A,
      /// <summary>request that a device respond to a ping</summary>
      PING              = 0xF4246,

      // Names the IP IO board code (IPDevice, IOBoard) uses for the requests above.
      SET_OUTPUT        = ENERGISE_OUTPUT,
      CLEAR_OUTPUT      = DEENERGISE_OUTPUT,
      SET_MULTIPLE_OUTPUTS = SET_OUTPUTS,
      GET_INPUT_STATUS  = GET_INPUT_STATE,
      /// <summary>the output state request, which the IP IO board does not support</summary>
      NOT_SUPPORTED     = GET_OUTPUT_STATE,
      GET_IO_STATUS     = GET_IOSTATE,
      BUZZER            = BLEEP,
      ADD_CARD          = ADD_CARDS,
      ERASE_SITE_CODE   = ERASE_SITE_CARDS,
      /// <summary>the door open time is part of the reader configuration</summary>
      SET_DOOR_OPEN_TIME = CONFIG_READER,
      SET_CURRENT_TIME  = SET_TIME,
      SET_DEVICE_TIME   = SET_TIME,
      GET_DEVICE_TIME   = GET_TIME,
      GET_HEARTBEAT_INFO = GET_HEARTBEAT_OPTIONS,
      SET_HEARTBEAT_INFO = SET_HEARTBEAT_OPTIONS,
      NET_V4IP_GET      = GET_IP,
      UPDATE_PGC_PRIVATE_1_SET_MAC = SET_MAC_ADDRESS,
      FIRMWARE          = FLASH_PROG,
      BOOTSECTOR_ERASE  = ERASE_BLOCKS,
      BOOTSECTOR_FLASH  = VERIFY_FLASH,
      RESET_HARDWARE    = RESET_UNIT,
      /// <summary>returns the active bank and the board revision</summary>
      HTTP_BOARD_REVISION = GET_ACTIVE_BANK,
      BOOTSECTOR_SET_BOOTSTRAP_MODE = SET_BOOTSTRAP_MODE,
      HTTP_SYSINFO      = GET_SYS_INFO,
      IS_AESKEY_VALID   = GET_AES_KEY_HASH,
      UPDATE_USER_SECTOR_KERNAL_EKPORT_PUB_RSA_REQUEST = CREATE_AES_KEY,
      SET_SHAREDKEY     = UPDATE_SHARED_KEY,
      SET_DEBUG_FLAGS   = DEBUG_CONFIG,
      DATA_RESET        = SELF_TEST,
      PING_FROM_IOB     = PING
   }

   /// <summary>
   /// Outcome of a reply read by HwiTcpMessage.Load, which throws on an error reply.
   /// </summary>
   public enum messageResponse
   {
      /// <summary>no reply has been read</summary>
      RESP_NONE,
      /// <summary>the reply was read and its hash matched</summary>
      RESP_SUCCESS
   }
    #endregion


    #region Message structures

    /* Structures used in communications */
    internal struct OutputAttribs
    {
        /// <summary>
        /// Being a struct, this is copied on assignment, so changing a copy taken from an array or
        /// list leaves the stored entry as it was; write the changed value back.
        /// </summary>
        public int    outputID;
        /// <summary>
        /// Null in a default-constructed instance, so check it before use.
        /// </summary>
        public String name;
        /// <summary>
        /// Byte-sized to match GlobalDefs.OUTPUT_STATE_DEENERGISED (0), OUTPUT_STATE_ENERGISED (1)
        /// and OUTPUT_STATE_UNCHANGED (255); a default-constructed instance reads as de-energised.
        /// </summary>
        public byte   state;
        /// <summary>
        /// False by default, so an energised event is off until this is set.
        /// </summary>
        public bool   energisedEventEnabled;
        /// <summary>
        /// Kept separate from the energised flag, so either transition can be reported alone, both,
        /// or neither.
        /// </summary>
        public bool   deenergisedEventEnabled;
    }

    /* Structures used in communications */
    internal struct InputAttribs
    {
        /// <summary>
        /// Being a struct, this is copied on assignment, so changing a copy taken from an array or
        /// list leaves the stored entry as it was; write the changed value back.
        /// </summary>
        public int    inputID;
        /// <summary>
        /// Null in a default-constructed instance, so check it before use.
        /// </summary>
        public String name;
        /// <summary>
        /// Byte-sized to match GlobalDefs.INPUT_STATE_RELEASED (0), INPUT_STATE_PRESSED (1) and
        /// INPUT_STATE_UNCHANGED (255); a default-constructed instance reads as released.
        /// </summary>
        public byte   state;
        /// <summary>
        /// False by default, so a pressed event is off until this is set.
        /// </summary>
        public bool   pressedEventEnabled;
        /// <summary>
        /// Kept separate from the pressed flag, so either transition can be reported alone, both,
        /// or neither.
        /// </summary>
        public bool   releasedEventEnabled;
    }

    #endregion // Message structures
}
