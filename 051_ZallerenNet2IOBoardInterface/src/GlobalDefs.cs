// Define all Global Enumerations used, plus any definitions used by
// multiple classes.

namespace Zalleren.Net2.IOBoardInterface
{
    /// <summary>
    /// Defines global constants shared by more than one class
    /// </summary>
    public static class GlobalDefs
    {
        /// <summary>Values for ONLINE status of devices</summary>
        public enum ONLINE_STATUS
        {
            /// <summary>device is offline</summary>
            OFFLINE = -1,
            /// <summary>online status is unknown</summary>
            UNKNOWN = 0,
            /// <summary>device is online</summary>
            ONLINE = 1
        }
        /// <summary>Values stored in Status property</summary>
        public enum CONFIGURATION_STATUS
        {
            /// <summary>STATUS is unknown</summary>
            UNKNOWN = -1,

            /// <summary>Device has not been configured</summary>
            UNCONFIGURED = 0,
            /// <summary>Device is in process of being configured</summary>
            CONFIGURING = 20,
            /// <summary>Device IP address is being configured</summary>
            CONFIGURING_IP = 40,
            /// <summary>Device heartbeat parameters are being configured</summary>
            CONFIGURING_HB = 60,
            /// <summary>Device IO configuration is being applied</summary>
            CONFIGURING_IO = 80,
            /// <summary>Device has been configured</summary>
            CONFIGURED = 100,
            /// <summary>Firmware on device is in process of being updated</summary>
            UPDATING_FIRMWARE = 200,
            /// <summary>Bootloader on device is in process of being updated</summary>
            UPDATING_BOOTLOADER = 201,
            /// <summary>Main application on device is in process of being updated</summary>
            UPDATING_MAIN_APP = 202,
            /// <summary>Application on device is in process of being verified</summary>
            VERIFYING_APPLICATION = 210,
            /// <summary>Device is unable to be configured for some unknown reason</summary>
            UNABLE_TO_CONFIGURE = 1000,
            /// <summary>Device is unable to be configured as the AES ID specified was not found in the AES Key file</summary>
            UNABLE_TO_CONFIGURE_AES_KEY_NOT_FOUND = 1001,
            /// <summary>Device requires configuring though no longer has AES key, so can no longer be configured</summary>
            REQUIRES_CONFIG = 1002,
            /// <summary>Device is unable to be contacted via TCP</summary>
            DEVICE_UNREACHABLE_VIA_TCP = 1003,

            // Names the IP IO board code uses.
            /// <summary>Device is not bound to this server</summary>
            UNBOUND = 1,
            /// <summary>Device system and network information is being read</summary>
            READING_IOBOARD_INFO = 30,
            /// <summary>Device heartbeats and IO are being set up; a configured board keeps this status</summary>
            INITIALISING = 90,
            /// <summary>Device has been identified (beeped) and its status synchronised</summary>
            SYNCHRONISED = 110,
            /// <summary>Firmware on device is being updated</summary>
            FIRMWARE_UPDATED = UPDATING_FIRMWARE,
            /// <summary>Bootloader image is being uploaded</summary>
            UPLOADING_BOOTFIRMWARE = UPDATING_BOOTLOADER,
            /// <summary>Application image is being uploaded</summary>
            UPLOADING_APPFIRMWARE = UPDATING_MAIN_APP,
            /// <summary>Flash blocks are being erased before an upload</summary>
            ERASING_FLASH_BLOCKS = 205,
            /// <summary>Configuration stopped because the hardware could not be reached</summary>
            ERROR_PROCESSING = UNABLE_TO_CONFIGURE,
            /// <summary>Device did not come back at its static address</summary>
            UNREACHABLE = DEVICE_UNREACHABLE_VIA_TCP,
            /// <summary>A configuration step failed</summary>
            COMMS_INCIDENT = 1004
        }

        /// <summary>Configuration status values that tell how a device is running</summary>
        public static class DEVICE_STATUS
        {
            /// <summary>A configured board: the status a successful configuration ends with</summary>
            public const CONFIGURATION_STATUS ONLINE = CONFIGURATION_STATUS.INITIALISING;
        }

        // Reserve IP ports for our devices (not all devices might support them all)
        /// <summary>default TCP port for device connections</summary>
        public const int DEFAULT_CONNECTION_PORT = 6480;
        /// <summary>TCP port of an IP IO board (as IOBoardsCollection.Add creates boards)</summary>
        public const uint DEFAULT_IO_BOARD_PORT = 10;
        /// <summary>default UDP port for heartbeats from device</summary>
        public const uint DEFAULT_HEARTBEAT_PORT = 6481;
        /// <summary>default rate for heartbeats from device in milliseconds</summary>
        public const uint DEFAULT_HEARTBEAT_RATE = 1000;
        /// <summary>default port for UDP announcements from device</summary>
        public const int DEFAULT_ANNOUNCE_PORT = 6482;
        /// <summary>default port for UDP reply to device</summary>
        public const int DEFAULT_ANNOUNCE_REPLY_PORT = 6483;

        /// <summary>
        /// Size of buffer for events and other internal data
        /// </summary>
        public const int BUFFER_SIZE = 2048;

        /// <summary>
        /// Number of milliseconds between changes of ONLINE STATUS of a device
        /// </summary>
        public const int DEVICE_MONITOR_INTERVAL = 1000;    // 1 second

        /// <summary>
        /// Defines output states used by OpenOutput
        /// </summary>
        public const byte OUTPUT_STATE_DEENERGISED = 0;
        /// <summary>
        /// Defines output states used by OpenOutput
        /// </summary>
        public const byte OUTPUT_STATE_ENERGISED = 1;
        /// <summary>
        /// Defines output states used by OpenOutput
        /// </summary>
        public const byte OUTPUT_STATE_UNCHANGED = 255;

        /// <summary>
        /// Defines state of an input for purpose of an event or command
        /// </summary>
        public const byte INPUT_STATE_RELEASED = 0;
        /// <summary>
        /// Defines state of an input for purpose of an event or command
        /// </summary>
        public const byte INPUT_STATE_PRESSED = 1;
        /// <summary>
        /// Defines state of an input for purpose of an event or command
        /// </summary>
        public const byte INPUT_STATE_UNCHANGED = 255;

        /// <summary>used by card format reversal code</summary>
        public static char[] HEX_CHARS = {'0' , '1' , '2' , '3' , '4' , '5' , '6' , '7' , '8' , '9' , 'A' , 'B' , 'C' , 'D' , 'E' , 'F'};
    }
}
