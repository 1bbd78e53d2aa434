using System;
using System.Runtime.InteropServices;

namespace Zalleren.DVR
{
    /// <summary>
    /// Values run in order from fastest rewind through live and play to fastest forward, so
    /// reordering members changes every numeric mode passed across the boundary.
    /// </summary>
    public enum DM3_MODE_STATE
    {
        /// <summary>
        /// Live is pinned at zero; the members after it take the next values in order, e.g. PLAY is
        /// 9 and NONE is 19.
        /// </summary>
        DM3_MODE_LIVE = 0,
        DM3_MODE_PAUSE,
        DM3_MODE_REWIND_x64,
        DM3_MODE_REWIND_x32,
        DM3_MODE_REWIND_x16,
        DM3_MODE_REWIND_x8,
        DM3_MODE_REWIND_x4,
        DM3_MODE_REWIND_x2,
        DM3_MODE_REWIND,
        DM3_MODE_PLAY,
        DM3_MODE_FORWARD,
        DM3_MODE_FORWARD_x2,
        DM3_MODE_FORWARD_x4,
        DM3_MODE_FORWARD_x8,
        DM3_MODE_FORWARD_x16,
        DM3_MODE_FORWARD_x32,
        DM3_MODE_FORWARD_x64,
        DM3_MODE_FRAME_ADVANCE,
        DM3_MODE_FRAME_REVIEW,
        DM3_MODE_NONE,
    };

    /// <summary>
    /// Low, medium and high take 0, 1 and 2; keep that order if these values are exchanged as
    /// numbers.
    /// </summary>
    public enum DM3_RESOLUTION_STATE
    {
        DM3_RESOLUTION_LOW = 0,
        DM3_RESOLUTION_MED,
        DM3_RESOLUTION_HI,
    };

    /// <summary>
    /// Error codes are all negative so they can share a return value with a non-negative slot
    /// number; zero and above mean success.
    /// </summary>
    public enum DVRExEnum
    {
        DLLNotInitialised = -1,
        NoRemainingFreeSlots = -2,
        CannotCreateDisplay = -3,
        SlotNotInUse = -4,
        InvalidSlotNumber = -5,
        IncorrectSlotStructure = -6,
        ConnectionAttemptFailed = -7,
        UnknownConnectionError = -8,
        CallBackError = -9,
    }

    /// <summary>
    /// Location and Dock are write-only so the host can position the control without this contract
    /// exposing any other Windows Forms member.
    /// </summary>
    public interface IDVRControl
    {
        // Ensure DVR software does not show controls (from executable command line)
        void HideControls();

        // Instruct the DVR software to login
        void Login(string host, int port, string userName, string password, int authenticationType);

        // Instruct the DVR software to play live video
        void ShowVideoLive(string CameraString);

        // Instruct the DVR software to play recoded video
        void ShowVideoPlayback(string CameraString, DateTime time);

        // Instruct the DVR software to show an image (to be used on alarm activation)
        void ShowPicture(string imageData);

        // Instruct the DVR software to write a description on on the screens
        void SetDescription(string description);
        System.Drawing.Point Location { set; }
        System.Windows.Forms.DockStyle Dock { set; }
    }

    /// <summary>
    /// The command to be carried out
    /// </summary>
    public enum TagParamType
    {
        //!< Unknown command type
        Invalid = 0,
        //!< Discover DVR on network (obsolete)
        Discover,
        //!< Login to host
        Login,
        //!< Change DVR configuration
        Config,
        //!< Get current DVR status
        Status,
        //!< Acquire cameras with video loss
        Loss,
        //!< Acquire cameras with motion detected
        Motion,
        //!< Connect to network DVR
        Connected,
        //!< Display live video from network DVR
        Live,
        //!< Display stored video from network DVR
        Stored,
        //!< Trigger DVR soft output (using wav file)
        SoftTrigger,
        //!< Trigger DVR one time input
        InputTrigger,
        //!< Login to host (Request sent to evAPI.dll)
        EvapiDisplay,
        //!< Search for motion events in historic video with multi-camera view
        SearchComplete
    };

    /// <summary>
    /// Payload data for TagParamDefaultReason
    /// 'Tag' member determines the structure in use
    /// </summary>
    public struct PayloadType
    {
        /// <summary>
        /// Primarily used for mask to filter data.Each bit is a camera enable/disable.
        /// bit 0 - camera 1,
        /// bit 1 - camera 2, etc.
        /// </summary>
        public uint Cameras;

        /// <summary>
        ///Time, seconds part.
        ///</summary>
        public int Time;

        //!<Time, milliseconds part.
        public ushort Ms;

        ///<summary>
        ///Any relevant data related to the message that doesn't make sense in integer form e.g. license string
        ///</summary>
        public byte Type;

        ///<summary>
        ///Any relevant data related to the message that doesn't make sense in integer form e.g. license string
        ///</summary>
        public byte Flags;

        //!< Source or reason data (if Reason or Event tag)
        public uint Trigger;

        //! Reserved data.
        public uint Reserved0;

        //! Reserved data.
        public uint Reserved1;

        //! Reserved data.
        public uint Reserved2;

        //! Reserved data.
        public uint Reserved3;
    }

    /// <summary>
    /// Optional callback function passing image and timestamp data after dvrRegisterImageDataFunction() applied
    /// Pin this to prevent garbage collection during callbacks
    /// </summary>
    public delegate void RegisterImageDataDelegate(
        int slot,                   //!< Dm3Live display instance
        int camera,                 //!< Camera number (default = 0)
        int hour,                   //!< Timestamp - hour
        int minute,                 //!< Timestamp - minute
        int second,                 //!< Timestamp - second
        int day,                    //!< Timestamp - day
        int month,                  //!< Timestamp - month
        int year,                   //!< Timestamp - year
        IntPtr cameraTitle,        //!< Camera title
        IntPtr latitude,           //!< GPS latitude
        IntPtr longitude,          //!< GPS longitude
        IntPtr speed,              //!< GPS speed
        IntPtr acceleration        //!< GPS acceleration
    );

    /// <summary>
    /// Optional callback function passing image, timestamp and raw image data after dvrRegisterImageDataExFunction() applied
    /// Pin this to prevent garbage collection during callbacks
    /// </summary>
    public delegate void RegisterImageDataExDelegate(
        int slot,                   //!< Dm3Live display instance
        int camera,                 //!< Camera number (default = 0)
        int hour,                   //!< Timestamp - hour
        int minute,                 //!< Timestamp - minute
        int second,                 //!< Timestamp - second
        int day,                    //!< Timestamp - day
        int month,                  //!< Timestamp - month
        int year,                   //!< Timestamp - year
        IntPtr cameraTitle,        //!< Camera title
        IntPtr latitude,           //!< GPS latitude
        IntPtr longitude,          //!< GPS longitude
        IntPtr speed,              //!< GPS speed
        IntPtr acceleration,       //!< GPS acceleration
        IntPtr raw                 //!< Raw image data
    );

    /// <summary>
    /// Optional callback function passing display connection status after dvrRegisterStatusFunction() applied
    /// Pin this to prevent garbage collection during callbacks
    /// </summary>
    public delegate void RegisterStatusDelegate(
        int Slot,                   //!< Dm3Live display instance
        int Reason,                 //!< Status reason tag for call
        int Data                    //!< Additional item of relevant data for query type
    );

    /// <summary>
    /// Optional callback function passing display connection status after dvrRegisterStatusFunction() applied
    /// Pin this to prevent garbage collection during callbacks
    /// </summary>
    public delegate void RegisterStoredVideoDelegate(
        int Slot,                   //!< Dm3Live display instance
        string Reason               //!< Stored video label
    );

    /// <summary>
    /// Field order is the layout, so adding or reordering fields changes what a native reader sees.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct MouseDetails
    {
        public int Button;
        public int ShiftState;
        public int XMousePos;
        public int YMousePos;
    }

    /// <summary>
    /// Bindings to the native OpnDVRLib library; struct layouts and enum values must match that
    /// library exactly.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Underlying type is uint and OK is zero; later members count up by one, so inserting or
        /// reordering a member shifts every code after it.
        /// </summary>
        public enum DVRResult : uint
        {
            OK = 0,
            InvalidHandle,
            InvalidOperation,
            InvalidParam,
            NotImplemented,
            UserError,
            PassError,
            OperationFail,
            SocketError,
            ConnectTimeout,
            SocketReadTimeout,
            ExistsConnection,
            NoExistConnection,
            SearchNoFile,
            NoImage,
            SearchSeekTime,
            AlreadyInUse,
            AlreadyOpen,
            NotOpened,
            PermissionDenied,
            ConnectionRefused,
            LocalSearch_Fail,
            LocalSearch_NoSearch,
            LocalSearch_NoLogin,
            LocalSearch_OnSetup,
            LocalSearch_OnMessageWnd,
            LocalSearch_OnSearch,
            LocalSearch_OutSearch
        }

        /// <summary>
        /// The result DVRConnectSite gives for a rejected password.
        /// </summary>
        public const DVRResult ERROR_INVALID_PASSWORD = DVRResult.PassError;

        /// <summary>
        /// Mirrors the Windows TIME_ZONE_INFORMATION layout; both names are fixed arrays of 32
        /// UTF-16 units, and they must hold exactly 32 elements before marshalling.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct TimeZoneInformation
        {
            public Int32 Bias;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public Int16[] StandardName;
            public SystemTime StandardDate;
            public Int32 StandardBias;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public Int16[] DaylightName;
            public SystemTime DaylightDate;
            public Int32 DaylightBias;
        }

        /// <summary>
        /// Pack of zero keeps the platform default packing; eight 16-bit fields give a 16-byte
        /// block matching the Windows SYSTEMTIME.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.None, Pack = 0)]
        public struct SystemTime
        {
            public Int16 wYear;
            public Int16 wMonth;
            public Int16 wDayOfWeek;
            public Int16 wDay;
            public Int16 wHour;
            public Int16 wMinute;
            public Int16 wSecond;
            public Int16 wMilliseconds;
        }

        /// <summary>
        /// cbSize should be set to the marshalled size of this struct before DVRGetSiteInfo is
        /// called.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DVRSiteInfo
        {
            public int cbSize;

            /// <summary>
            /// The host name is an inline buffer of 51 characters including the terminator, so at
            /// most 50 characters come back.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 51)]
            public string szHost;

            public int nPort;

            public int nCameraCount;

            /// <summary>
            /// Uses int rather than bool so the field keeps the 4-byte native BOOL width.
            /// </summary>
            public int bIsPal;

            /// <summary>
            /// A 16-bit field between ints; sequential layout pads after it so that the next int
            /// stays aligned.
            /// </summary>
            public Int16 wMaxFrame;

            public int dwSiteVersion;

            public TimeZoneInformation TimeZoneInfo;
        }

        /// <summary>
        /// cbSize should be set to the marshalled size of this struct before DVRGetCameraInfo is
        /// called.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DVRCameraInfo
        {
            public int cbSize;

            /// <summary>
            /// Both flags are int so they keep the 4-byte native BOOL width.
            /// </summary>
            public int bUseCamera;

            public int bUsePanTilt;

            /// <summary>
            /// The position name is an inline buffer of 15 characters including the terminator, so
            /// at most 14 characters come back.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string lpszPositionName;

            public int dwSensorBit;
        }

        // bool			APIENTRY	DVRInitLibrary			(bool isWindowApp);
        [DllImport("OpnDVRLib")]
        public static extern bool DVRInitLibrary(bool isWindowApp);

        // int				APIENTRY	DVROpenConnection2		(int deviceType);
        [DllImport("OpnDVRLib")]
        public static extern int DVROpenConnection2(int deviceType);

        // void			APIENTRY	DVRSetInstallCode		(int handle, int installCode, int subInstallCode);
        [DllImport("OpnDVRLib")]
        public static extern void DVRSetInstallCode(int handle, int installCode, int subInstallCode);

        // int				APIENTRY	DVRConnectSite			(int handle, LPCTSTR siteIP, int sitePort, LPCTSTR userID, LPCTSTR password, int aReadTimeOut);
        [DllImport("OpnDVRLib")]
        public static extern DVRResult DVRConnectSite(int handle, string siteIP, int sitePort, string userID, string password, int aReadTimeOut);

        // int				APIENTRY	DVRCloseConnection		(int handle);
        [DllImport("OpnDVRLib")]
        public static extern DVRResult DVRCloseConnection(int handle);

        // int				APIENTRY	DVRGetSiteInfo			(int handle, LPDVRSITEINFO lpSiteInfo);
        [DllImport("OpnDVRLib")]
        public static extern DVRResult DVRGetSiteInfo(int handle, ref DVRSiteInfo lpSiteInfo);

        // int				APIENTRY	DVRGetCameraInfo		(int handle, int cameraNo, LPDVRCAMERAINFO lpCameraInfo);
        [DllImport("OpnDVRLib")]
        public static extern DVRResult DVRGetCameraInfo(int handle, int cameraNo, ref DVRCameraInfo lpCameraInfo);
    }
}
