#region Using Statements
using System;
using System.Text;
using System.Threading;
using log4net;
using System.Windows.Forms;
using System.Runtime.InteropServices;
#endregion

namespace Zalleren.DVR
{
    /// <summary>
    /// Discovers the details of the cameras attached to a TelvoTor DVR.
    /// </summary>
    internal class TelvoTorDiscovery
    {
        #region Private enumeration definitions from DLL
        /// <summary>
        /// Return type at initialization. Sytem is 0 or below if there is an error.
        /// </summary>
        private enum InitializeErrorCodes : int
        {
            /// <summary> No Error. </summary>
            DM3_OK = 0,
            /// <summary> Internal Error - Not Used </summary>
            DM3_ERROR_NOT_INITIALIZED = -1,
            /// <summary> Program has Reached its limit of connection </summary>
            DM3_ERROR_NO_SLOTS = -2,
            /// <summary> Not in use - Not Used </summary>
            DM3_ERROR_NOT_IN_USE = -4,
            /// <summary> You have tried to attempt a connection with a invalid slot </summary>
            DM3_ERROR_INVALID_SLOT = -5,
            /// <summary> Return when slot is corrupt. Should not see this value. </summary>
            DM3_ERROR_SLOT_CORRUPTED = -6,
            /// <summary> Internal Error - Not Used </summary>
            DM3_ERROR_FORM_CREATE_INSTANCE_ERROR = -30,
            /// <summary> Internal Error - Not Used </summary>
            DM3_ERROR_FORM_SET_VISIBLE_ERROR = -31,
            /// <summary> Internal Error - Not Used </summary>
            DM3_ERROR_FORM_SET_UNDECORATED_ERROR = -32,
            /// <summary> Internal Error - Not Used </summary>
            DM3_ERROR_FORM_SET_CAMERA_ERROR = -33,
            /// <summary> Internal Error - Not Used </summary>
            DM3_ERROR_FORM_SET_CAMERA_MASK_ERROR = -34,
            /// <summary> Internal Error - Not Used </summary>
            DM3_ERROR_FORM_STOP_AUDIORX_ERROR = -35,
            /// <summary> Internal Error - Not Used </summary>
            DM3_ERROR_FORM_STOP_AUDIOTX_ERROR = -36,
            /// <summary> Internal Error - Not Used </summary>
            DM3_ERROR_FORM_START_AUDIORX_ERROR = -37,
            /// <summary> Internal Error - Not Used </summary>
            DM3_ERROR_FORM_LIVE_ERROR = -38,
            /// <summary> Internal Error - Not Used </summary>
            DM3_ERROR_FORM_SET_DATA_ONLY_ERROR = -39,
            /// <summary> Internal Error - Not Used </summary>
            DM3_ERROR_FORM_BEGIN_UPDATE_ERROR = -40,
            /// <summary> Internal Error - Not Used </summary>
            DM3_ERROR_FORM_END_UPDATE_ERROR = -41,
            /// <summary> Internal Error - Not Used </summary>
            DM3_ERROR_FORM_CREATE_CONNECTION_ERROR = -42,
            /// <summary> Internal Error - Not Used </summary>
            DM3_ERROR_FORM_ADD_CONNECTION_ERROR = -43,
            /// <summary> Internal Error - Not Used </summary>
            DM3_ERROR_FORM_SET_USERNAME_ERROR = -44,
            /// <summary> Internal Error - Not Used </summary>
            DM3_ERROR_FORM_SET_PASSWORD_ERROR = -45,
            /// <summary> Internal Error - Not Used </summary>
            DM3_ERROR_FORM_SET_HOST_ERROR = -46,
            /// <summary> Internal Error - Not Used </summary>
            DM3_ERROR_FORM_SET_BOUNDS_ERROR = -47
        }
        /// <summary>
        /// Used at Runtime to pass status back from module
        /// </summary>
        private enum DM3_STATUS_CODE : int
        {
            /// <summary> Connected </summary>
            DM3_STATUS_CONNECTED = 0,
            /// <summary> Error connecting </summary>
            DM3_STATUS_CONNECT_ERROR = 1,
            /// <summary> Disconnected </summary>
            DM3_STATUS_DISCONNECTED = 2,
            /// <summary> Connection Timedout (10 seconds) </summary>
            DM3_STATUS_CONNECTION_TIMEOUT = 3,
            /// <summary> User selected camera </summary>
            DM3_STATUS_CAMERA_SELECTED = 4,
            DM3_STATUS_TELEM_CAMERA_SELECTED = 5,
            DM3_STATUS_QUAD_SELECTED = 6,
            DM3_STATUS_LOGON = 7,
            DM3_STATUS_LOGON_FAIL = 8,
            DM3_STATUS_LOGON_RETRY = 9,
            DM3_STATUS_LOGON_CANCELLED = 10,
            /// <summary> Mouse down. Use data to detect where it was pushed </summary>
            DM3_STATUS_MOUSE_DOWN = 11, // pick up the mouse down events
            /// <summary> Mouse Up. Use data to detect where it was released. </summary>
            DM3_STATUS_MOUSE_UP = 12,
            /// <summary> Mouse Enter if within fucking camera bounds </summary>
            DM3_STATUS_MOUSE_ENTER = 13,
            /// <summary> Self Explanatory </summary>
            DM3_STATUS_MOUSE_LEAVE = 14,
            /// <summary> Use data to detect where it was pushed </summary>
            DM3_STATUS_RIGHT_CLICK = 15,
            /// <summary> Return if server is busy. May be Deprecated </summary>
            DM3_STATUS_SERVER_BUSY = 16,
            DM3_STATUS_TELEM_STATE_CHANGE = 17,
            DM3_STATUS_STATUS_CHANGE = 18,
            DM3_STATUS_CLICK = 19,
            DM3_STATUS_DBL_CLICK = 20,
            DM3_STATUS_MCI_REPLY = 21,
            DM3_STATUS_CAM_FAIL = 22,
            /// <summary> Self Explanatory </summary>
            DM3_STATUS_ERROR = 23,
            /// <summary> Export progress used to update export progress bar </summary>
            DM3_STATUS_FILE_EXPORT_PROGRESS = 24,
            /// <summary> Export has completed successfully </summary>
            DM3_STATUS_FILE_EXPORT_COMPLETE = 25,
            /// <summary> Export has failed for any reason </summary>
            DM3_STATUS_FILE_EXPORT_ERROR = 26,
            /// <summary> Event filter has been initialiased </summary>
            DM3_STATUS_EVENT_FILTER_READY = 27,
            /// <summary> Used to update event search progress </summary>
            DM3_STATUS_EVENT_PROGRESS = 28,
            /// <summary> Event search has completed successfully </summary>
            DM3_STATUS_EVENT_LIST_READY = 29,
            /// <summary> Event callback when something fucks up </summary>
            DM3_STATUS_EVENT_ERROR = 30,
            /// <summary> CGI reply when CGI from PC to DVR </summary>
            DM3_STATUS_CGI_REPLY = 31,
            /// <summary> DVR settings for SMTP </summary>
            DM3_STATUS_EMAIL_SETTINGS = 32,
            /// <summary> This is for Replay Server that we don't support </summary>
            DM3_STATUS_REPLAY_SERVER = 33,
            /// <summary> Camera Details Callback. This is what we need </summary>
            DM3_STATUS_VIDEO_DETAILS = 34,
            /// <summary> Not Sure </summary>
            DM3_STATUS_RESTORED = 35,
            /// <summary> Not Sure at the moment when they say refused. Probably Deprecated </summary>
            DM3_STATUS_CONNECTION_REFUSED = 36,
            /// <summary> Self Explanatory </summary>
            DM3_STATUS_NOT_CONNECTED = 37
        }
        #endregion
        /// <summary>
        /// One logger is shared by all instances, named after this class.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #region Private Fields
        /// <summary>Camera Details Collection</summary>
        private CameraDetailCollection _detectedCameras = new CameraDetailCollection();
        /// <summary>Connection Slot. -1 means Invalid Connection.</summary>
        private int slot = -1;
        /// <summary>Sync object used to wait for the connection callback</summary>
        private readonly object _syncConnectObject = new object();
        #endregion

        #region Public Fields
        /// <summary>
        /// Held in a field so the delegate stays reachable while the native library keeps its
        /// pointer. A collected delegate would leave the library calling freed code.
        /// </summary>
        public RegisterStatusDelegate statusCallBackDelegate;
        #endregion

        #region Public Properties
        /// <summary>
        /// Collection of Detected Cameras.
        /// </summary>
        public CameraDetailCollection Cameras
        {
            get
            {
                return _detectedCameras;
            }
        }
        #endregion

        #region Public Methods

        public void InitialiseDll()
        {
            try
            {
                _logger.Info("In InitialiseDLL");

                // The result is only logged; a negative value here does not stop the method.
                int error = DMImportedFunctions.Initialize();
                _logger.InfoFormat("DMImportedFunctions.Initialize returned: {0}", error);

                // The library stays initialised here; Connect shuts it down once it has finished.

                // Created before any slot exists so Connect can reuse it; Connect creates it if
                // this method was never called.
                statusCallBackDelegate = new RegisterStatusDelegate(this.StatusCallBackFunction);

                //create a connection slot/handle for use with the other API functions
                //nOriginX           = 0 - Specified the top-left X position of the embedded display window - Used for preview windows in Dedicated Micro's VideoXpert22
                //nOriginY           = 0 - Specified the top-left Y position of the embedded display window - Used for preview windows in Dedicated Micro's VideoXpert22
                //nWidth             = 0 - Specified the width of the embedded display window - Used for preview windows in Dedicated Micro's VideoXpert22
                //nHeight            = 0 - Specified the height of the embedded display window - Used for preview windows in Dedicated Micro's VideoXpert22
                //hNativeWindowHandle= null (zero) - This is the windows handle of the window you wish the library to embed the display in - If using null (zero), the library creates a native form to host it - See the libhelp.txt or the SDK help for more details
                //bCGI               = false - The library creates a normal connection (data with command/telemetry attached), if you wish to only use the CGI only connection, set this flag to TRUE

                slot = DMImportedFunctions.CreateConnection(0, 0, 0, 0, IntPtr.Zero, false);

                // CreateConnection returns a negative value on failure. That value is cast to
                // DVRExEnum and carried as the exception's HResult.
                if (slot < 0)
                {
                    throw new DVRException((DVRExEnum)slot);
                }
            }
            catch (System.Exception ex)
            {
                // slot is still -1 if the failure happened before CreateConnection returned, so
                // the logged name then reflects -1.
                _logger.Error("TelvoTor InitialiseSDK Error. Error: " + ((DVRExEnum)slot).ToString(), ex);

                throw;
            }
        }

        public void Connect(string host, string username, string password)
        {
            try
            {
                _logger.InfoFormat("Trying to Get Video Details for Connection: Host:{0}, Username:{1}", host, username);

                //create a connection slot/handle for use with the other API functions
                //nOriginX           = 0 - Specified the top-left X position of the embedded display window - Used for preview windows in Dedicated Micro's VideoXpert22
                //nOriginY           = 0 - Specified the top-left Y position of the embedded display window - Used for preview windows in Dedicated Micro's VideoXpert22
                //nWidth             = 0 - Specified the width of the embedded display window - Used for preview windows in Dedicated Micro's VideoXpert22
                //nHeight            = 0 - Specified the height of the embedded display window - Used for preview windows in Dedicated Micro's VideoXpert22
                //hNativeWindowHandle= null (zero) - This is the windows handle of the window you wish the library to embed the display in - If using null (zero), the library creates a native form to host it - See the libhelp.txt or the SDK help for more details
                //bCGI               = false - The library creates a normal connection (data with command/telemetry attached), if you wish to only use the CGI only connection, set this flag to TRUE

                slot = DMImportedFunctions.CreateConnection(0, 0, 0, 0, IntPtr.Zero, false);

                // This replaces any slot from InitialiseDll. That earlier slot is not destroyed
                // here.
                if (slot < 0)
                {
                    _logger.Error("Error Occurred. Slot: " + slot);
                    throw new DVRException((DVRExEnum)slot);
                }

                // Needed when InitialiseDll was not called first; registering a null delegate
                // would give the library no callback.
                if (statusCallBackDelegate == null)
                    statusCallBackDelegate = new RegisterStatusDelegate(this.StatusCallBackFunction);

                // Must be set before ConnectMulti so the library sends DM3_STATUS_VIDEO_DETAILS
                // once connected.
                DMImportedFunctions.GetDVRDetailsOnConnect(slot, true);
                // Registered before connecting so no status callback raised during the connection
                // is missed.
                DMImportedFunctions.RegisterStatusCallback(slot, statusCallBackDelegate);

                // The lock is held across ConnectMulti. A callback on another thread then blocks
                // until Wait releases the lock, so its Pulse cannot arrive before the wait begins.
                // A callback run on this same thread inside ConnectMulti re-enters the lock and
                // pulses too early, leaving Wait to run the full 30 seconds.
                lock (_syncConnectObject)
                {
                    // Display mode 1 and camera mask 1 are passed as fixed values. A negative
                    // return value releases the slot and the library and is raised as a
                    // DVRException.
                    int connectResult = DMImportedFunctions.ConnectMulti(slot, host, 1, 1, username, password);
                    if (connectResult < 0)
                    {
                        DMImportedFunctions.DestroyConnection(slot);
                        DMImportedFunctions.CleanUp();
                        throw new DVRException((DVRExEnum)connectResult);
                    }
                    // Returns after a Pulse from StatusCallBackFunction or after 30 seconds. The
                    // bool result is ignored, so a timeout is not an error and Cameras may simply
                    // be empty.
                    System.Threading.Monitor.Wait(_syncConnectObject, new System.TimeSpan(0, 0, 30));
                }

                //now we have finished with the connection - close is
                DMImportedFunctions.Disconnect(slot);
                // After this call the slot number is invalid. The field still holds it, so later
                // error logs show a stale value.
                DMImportedFunctions.DestroyConnection(slot);
                // Shuts the library down. Any later use needs the library initialised again.
                DMImportedFunctions.CleanUp();
            }
            catch (System.Exception ex)
            {
                // The cast turns a valid slot number into a DVRExEnum name, or into the bare
                // number when it matches no name.
                _logger.Error("Error Occurred whilst trying to connect to camera. Error: " + (DVRExEnum)slot, ex);
                throw;
            }
        }

        /// <summary>
        /// This method will Get triggered when the TelvoTor Dvr Library is finished collecting camera details.
        /// </summary>
        /// <param name="slot">Connection slot assigned when you created the connection handle</param>
        /// <param name="reason">Indicates cause if successful connection/disconnection/interrupt</param>
        /// <param name="data">User defined information on connection or interrupt</param>
        private void StatusCallBackFunction(int slot, int reason, int data)
        {
            // Set for the details reply, which ends the wait in Connect.
            bool detailsReceived = false;
            // Set for failure reasons, which also end the wait in Connect.
            bool failureReceived = false;

            try
            {
                // Reasons not listed here are ignored and do not wake Connect.
                switch (reason)
                {
                    // Disconnect, timeout and error all end the wait early, leaving the camera
                    // list as it is.
                    case (int)DM3_STATUS_CODE.DM3_STATUS_DISCONNECTED:
                    case (int)DM3_STATUS_CODE.DM3_STATUS_CONNECTION_TIMEOUT:
                    case (int)DM3_STATUS_CODE.DM3_STATUS_ERROR:
                        _logger.Error("StatusCallBackFunction returned error. Reason : " + reason);
                        failureReceived = true;
                        break;

                    case (int)DM3_STATUS_CODE.DM3_STATUS_VIDEO_DETAILS:                                                
                        
                        // For this reason the library passes a pointer to a ConnectionDetails
                        // block in the int data argument.
                        IntPtr cameras = new IntPtr(data);
                        
                        // A null pointer adds no cameras but still wakes Connect below.
                        if (cameras != IntPtr.Zero)
                        {
                            // Copies the native block into managed memory. The native memory stays
                            // owned by the library.
                            ConnectionDetails connection = (ConnectionDetails)Marshal.PtrToStructure(cameras, typeof(ConnectionDetails));

                            //loop through cameras
                            for (int iCam = 1; iCam <= connection.NumberOfCameras; iCam++)
                            {
                                //get camera title...

                                byte[] titleBytes = new byte[16];
                                // Titles are packed as fixed 16-byte records. Camera 3, for
                                // example, reads bytes 32 to 47.
                                for (int byteIndex = 0; byteIndex <= 15; byteIndex++)
                                {
                                    //convert to an array of bytes the camera title
                                    titleBytes[byteIndex] = connection.CameraTitles[(iCam - 1) * 16 + byteIndex];
                                }

                                //add to collection
                                _detectedCameras.AddCamera(
                                    new CameraDetail(iCam.ToString(),
                                    ByteArrayToStr(titleBytes),
                                    Convert.ToString(((connection.ViewableCamMask & Convert.ToInt64(Math.Pow(2, iCam - 1))) != 0) ? true : false)
                                    )
                                );
                            }
                        }

                        // Set even when no details arrived, so Connect never waits out the full
                        // timeout after this reply.
                        detailsReceived = true;
                        
                        break;
                }

                // Pulse must be called under the same lock Connect waits on, or Monitor throws.
                if (detailsReceived)
                    lock (_syncConnectObject)
                    {
                        System.Threading.Monitor.Pulse(_syncConnectObject);
                    }

                if (failureReceived)
                    lock (_syncConnectObject)
                    {                        
                        System.Threading.Monitor.Pulse(_syncConnectObject);
                    }

            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, ex);
                // The exception is logged only and not passed back into the native library.
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Converts TelvoTor Byte Array to a String.
        /// </summary>
        private static string ByteArrayToStr(byte[] dBytes)
        {
            // Converts one fixed 16-byte title record.
            string strTemp;

            System.Text.ASCIIEncoding oEnc = new System.Text.ASCIIEncoding();

            // ASCII decoding keeps trailing NUL padding, so short titles carry embedded '\0'
            // characters. Bytes above 127 become '?'.
            strTemp = oEnc.GetString(dBytes);
            //This is why h.264 cards are reporting with an endoced character in the title.
            strTemp = strTemp.Replace("\u0012", "");
            return strTemp;
        }
        #endregion
    }
    #region Imported Functions
    /// <summary>
    /// Class contains function definitions for all Dedicated Microns DVR library functions.
    /// These functions are documented in the SDK guide supplied by DM.
    /// </summary>
    public class DMImportedFunctions
    {
        /// <summary>
        /// Call this function once before using any of the other functions.  It starts the
        /// thread that handles all the windows messages for the dm3 dvr library.  If you don't
        /// have a thread that listens for windows messages this library will listen for you.
        /// Be aware that the library will quit when your application exits, so make sure to
        /// call the CleanUp function before exiting your application.
        /// </summary>
        /// <returns>Returns 0 on a successful initialization, a negative number on an error.</returns>
        [DllImport("netvuhd.dll")]
        public static extern int Initialize();

        /// <summary>
        /// Call this function to create a connection handle.  This handle is what is used by all
        /// other functions to identify the connection you are acting on.
        /// </summary>
        /// <param name="x">(int) Specifies the X position of the playback window.</param>
        /// <param name="y">(int) Specifies the Y position of the playback window.</param>
        /// <param name="Width">(int) Specifies the width of the playback window.</param>
        /// <param name="Height">(int) specifies the height of the playback window.</param>
        /// <param name="WindowHandle">(int) A window handle to use for the playback window, or
        /// zero to use the library's response window.</param>
        /// <returns>(int) Returns a connection "slot" number on a successful connection,
        /// returns a negative number on a failed connection.</returns>
        [DllImport("netvuhd.dll")]
        public static extern int CreateConnection(int x, int y, int Width, int Height, IntPtr WindowHandle, bool cgi);

        /// <summary>
        /// Call this function to move or resize the playback window when using a window handle
        /// to embed the playback window in another window (IE VideoXpert).
        /// </summary>
        /// <param name="Slot">(int) This is the slot returned by CreateConnection</param>
        /// <param name="x">(int) Specifies the X position of the playback window.</param>
        /// <param name="y">(int) Specifies the Y position of the playback window.</param>
        /// <param name="Width">(int) specifies the width of the playback window.</param>
        /// <param name="Height">(int) specifies the height of the playback window.</param>
        /// <returns>Always returns zero.</returns>
        [DllImport("netvuhd.dll")]
        public static extern int ResizeAndPositionWindow(int Slot, int x, int y, int Width, int Height);

        /// <summary>
        /// Returns which quadrant is currently active but only in MODE_QUAD (2)
        /// </summary>
        /// <param name="Slot">(int) This is the slot returned by CreateConnectionSlot</param>
        /// <returns>Returns 0 if slot is invalid, otherwise the active quadrant (1, 2, 3,or 4)</returns>
        [DllImport("netvuhd.dll")]
        public static extern int GetActiveQuadrant(int Slot);

        /// <summary>
        /// This function is prebably redundant now and is only used in MODE_QUAD (2), this function was designed for,
        /// but not used by, the TelvoTor Control Center. This function sets the currently active quadrant in
        /// the playback window.  This is so when the ChangeCamera function is used you can decide which quadrant the
        /// camera will be applied to.
        /// </summary>
        /// <param name="Slot">(int) This is the slot returned by CreateConnectionSlot</param>
        /// <param name="Quadrant">(int) This is the quadrant you wish to make active, 1, 2, 3, or 4</param>
        [DllImport("netvuhd.dll")]
        public static extern void SetActiveQuadrant(int Slot, int Quadrant);

        /// <summary>
        /// This function is used to disconnect from the dvr.
        /// </summary>
        /// <param name="Slot">(int) This is the slot returned by CreateConnectionSlot</param>
        [DllImport("netvuhd.dll")]
        public static extern void Disconnect(int Slot);

        /// <summary>
        /// This function is used to destroy a connection slot. Once this function is called the slot number
        /// becomes invalid. Call this function before exiting your program.
        /// </summary>
        /// <param name="Slot">(int) This is the slot returned by CreateConnectionSlot</param>
        [DllImport("netvuhd.dll")]
        public static extern void DestroyConnection(int Slot);

        /// <summary>
        /// This function is used to display the playback window.
        /// </summary>
        /// <param name="Slot">(int) This is the slot returned by CreateConnectionSlot.</param>
        [DllImport("netvuhd.dll")]
        public static extern void ShowDisplayForm(int Slot);

        /// <summary>
        /// This function is used to hide the playback window.
        /// </summary>
        /// <param name="Slot">(int) This is the slot returned by CreateConnectionSlot</param>
        [DllImport("netvuhd.dll")]
        public static extern void HideDisplayForm(int Slot);

        /// <summary>
        /// This function is used to change the mode that the playback window is operating in.
        /// </summary>
        /// <param name="Slot">(int) This is the slot returned by CreateConnectionSlot</param>
        /// <param name="Mode">(int) MODE_SINGLE (1) the playback window will display a single
        /// camera start playback from it's current position, MODE_QUAD (2) the playback window will
        /// display four cameras and start playback from it's current position.</param>
        [DllImport("netvuhd.dll")]
        public static extern void ChangeMode(int Slot, int Mode);

        /// <summary>
        /// Use this function to pause/play/fast-forward/rewind - it uses
        /// the DM_DISPLAY_FF, DM_DISPLAY_RW, DM_DISPLAY_PAUSE, DM_DISPLAY_PLAY enums
        /// </summary>
        /// <param name="Slot">(int) This is the slot returned by CreateConnectionSlot</param>
        /// <param name="DisplayMode">(int) DM_DISPLAY_FF = 0
        ///		DM_DISPLAY_RW = 1
        ///		DM_DISPLAY_PLAY = 2 
        ///		DM_DISPLAY_PAUSE = 3</param>
        [DllImport("netvuhd.dll")]
        public static extern void ChangeDisplayMode(int Slot, int DisplayMode);

        /// <summary>
        /// Use this function to change the camera you are viewing in a playback window
        /// </summary>
        /// <param name="Slot">(int) This is the slot returned by CreateConnectionSlot</param>
        /// <param name="DisplayMode">(int) Value to show either single camera or quad view
        /// <param name="Quadrant">(int) Quadrant 1 = Top Left, 2 = Top Right, 3 = Bottom Left, 4 = Bottom Right. Only used in multicamera mode (i.e.  DisplayMode = 2)
        /// <param name="Camera">(int) Camera number to be viewed
        [DllImport("netvuhd.dll")]
        public static extern void ChangeCameraMulti(int Slot, int DisplayMode, int Quadrant, int Camera);

        /// <summary>
        /// Use this function to go to connect to a DVR
        /// </summary>
        /// <param name="Slot">(int) Connection Slot Identifier</param>
        /// <param name="IPAddress">Ip Address of the Host</param>
        /// <param name="DisplayMode">Single or Multi View</param>
        /// <param name="CameraMask">Camera Mask (i.e "DVR 1 CH 1", "DVR 1 CH 2"</param>
        /// <param name="UserName">Username</param>
        /// <param name="Password">Password</param>
        /// <returns>-1 if fails, non negative number if success</returns>
        [DllImport("netvuhd.dll")]
        public static extern int ConnectMulti(int Slot, string IPAddress, int DisplayMode, int CameraMask, string UserName, string Password);

        /// <summary>
        /// This function is used to clean up all memory and shut down the library.
        /// You must call this function before exiting your application if you
        /// called the Initialize function.
        /// </summary>
        [DllImport("netvuhd.dll", EntryPoint = "Finalize")]
        public static extern void CleanUp();

        /// <summary>
        /// This function moves the playback of the playback window to the nominated position.
        /// When it moves it pauses there so you have a single image at to look at.
        /// </summary>
        /// <param name="slot">(int) This is the slot returned by CreateConnectionSlot</param>
        /// <param name="year">(int) 4 digit year, eg 2006</param>
        /// <param name="month">(int) 1 - 12</param>
        /// <param name="day">(int) 1 - 31</param>
        /// <param name="hour">(int) 0 - 23</param>
        /// <param name="minute">(int) 0 - 59</param>
        /// <param name="second">(int) 0 - 59</param>
        [DllImport("netvuhd.dll")]
        public static extern void GotoTimeAndPause(int slot, int year, int month, int day, int hour, int minute, int second);

        /// <summary>
        /// Call this function to enable status callback event reporting to Dvr Library from
        /// Application.
        /// </summary>
        /// <param name="Slot">(int) This is the slot returned by CreateConnectionSlot</param>
        /// <param name="CallBack">(object) This is a pointer to a function that handles the
        /// callbacks you will receive in your StatusCallBackFunction</param>
        [DllImport("netvuhd.dll")]
        public static extern void RegisterStatusCallback(int Slot, RegisterStatusDelegate CallBack);

        /// <summary>
        /// (EXPERIMENTAL) This function can be used to capture mouse events inside the embedded video window and send
        /// them to your application via the RegisterStatusCallback function that returns reasons codes of:
        ///     DM3_STATUS_MOUSE_DOWN (11) - returned when the user clicks on the mouse key down
        ///     DM3_STATUS_MOUSE_UP (12) - returned when the user releases the mouse key
        ///     DM3_STATUS_MOUSE_ENTER (13) = returned when the user moves the mouse into the camera viewing area
        ///     DM3_STATUS_MOUSE_LEAVE (14) = returned when the user moves the mouse out of the camera viewing area
        ///     DM3_STATUS_RIGHT_CLICK (15) = returned when the user hits the right mouse key
        ///     DM3_STATUS_CLICK (19) = returned on a left mouse button click
        ///     DM3_STATUS_DBL_CLICK (20) = returned when the user double left mouse clicks
        /// Note that if you enable mouseclick capture, the existing right click menu, and motion detect menu,
        /// will no longer work unless they return a mouse 'leave' event back to the library.
		/// </summary>
		/// <param name="Slot">(int) This is the slot returned by CreateConnectionSlot</param>
		/// <param name="Enable">(boolean) Enables/Disables the mouse listener</param>
		[DllImport("netvuhd.dll")]
        public static extern void MouseListener(int Slot, bool Enable);

        /// <summary>
        /// Use this function to go to connect to a DVR
        /// </summary>
        /// <param name="Slot">(int) Connection Slot Identifier</param>
		/// <param name="IPAddress">Ip Address of the Host</param>
        /// <param name="Camera">(int) Camera number to connect to; negatives for normal, positives for telemetry</param>
		/// <param name="UserName">Username</param>
		/// <param name="Password">Password</param>
		[DllImport("netvuhd.dll")]
		public static extern int Connect1(int Slot, string IPAddress, int Camera, string UserName, string Password);

        /// <summary>
        /// Instructs library to obtain camera titles and other info on connection
        /// </summary>
        /// <param name="Slot">(int) Connection Slot Identifier</param>
        /// <param name="CallBack">Enables information to be returned in callback (status file)</param>
        [DllImport("netvuhd.dll")]
        public static extern void GetDVRDetailsOnConnect(int Slot, bool CallBack);
    }
    #endregion
}
