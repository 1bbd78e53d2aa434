/*
 * Lets a COM client discover the cameras on a video server. The client sets connection details
 * through write-only properties, then calls Connect, which picks a discovery helper by server
 * type, connects it with the stored details and keeps that helper's camera list. dvrTypeInt must
 * be set before InitialiseDLL or Connect, because both branch on the server type it sets. Cameras
 * and CameraCount expose whichever list was stored last.
 */
using DVR.OnSSISDk;
using System;
using System.Runtime.InteropServices;

namespace Zalleren.DVR
{
    [Guid("3CDA7CF8-C62D-427b-9C69-31334BE411CD")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class DVRDiscovery : _DVRDiscovery
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private CameraDetailCollection _detectedCameras = new CameraDetailCollection();
        private string _host = "";
        private string _username = "";
        private string _password = "";
        private int _port = 0;
        private int _authenticationType = 0;
        private int _dvrTypeInt = 0;
        /// <summary>
        /// Until dvrTypeInt is set, this holds the enum member whose value is 0.
        /// </summary>
        private CameraServerType _dvrType;

        public CameraDetailCollection Cameras
        {
            get { return _detectedCameras; }
        }

        /// <summary>
        /// Only the NetVu and XProtect types run any setup here; every other type leaves this
        /// method as a no-op.
        /// </summary>
        public void InitialiseDLL()
        {
            //We only need to initialise the environment for XProtect.

            if (_dvrType == CameraServerType.DedictedMicrosNetVu)
            {

                _logger.Info("Getting Initialise DLL for Netvu");
                new TelvoTorDiscovery().InitialiseDll();
            }

            if (_dvrType == CameraServerType.MilestoneXProtect)
            {
                VideoOS.Platform.SDK.Environment.Initialize();
            }
        }
        public bool Connect()
        {
            try
            {
                switch (_dvrType)
                {
                    case CameraServerType.MilestoneXProtect:
                    // OnSSI takes the same path as XProtect, and these are the only types that
                    // pass the authentication type.
                    case CameraServerType.OnSSI:
                        MilestoneDiscovery milestoneDiscovery = new MilestoneDiscovery();
                        milestoneDiscovery.Connect(_host, _username, _password, _authenticationType);
                        _detectedCameras = milestoneDiscovery.Cameras;
                        break;
                    case CameraServerType.DedictedMicrosNetVu:
                        TelvoTorDiscovery telvoTorDiscovery = new TelvoTorDiscovery();
                        telvoTorDiscovery.Connect(_host, _username, _password);
                        _detectedCameras = telvoTorDiscovery.Cameras;
                        break;
                    case CameraServerType.ExacqCameraServer:
                        ExacqDiscovery exqDiscovery = new ExacqDiscovery();
                        // Exacq is the only type that uses the port.
                        exqDiscovery.Connect(_host, _username, _password, _port);
                        _detectedCameras = exqDiscovery.Cameras;
                        break;
                    // An unmatched type is only logged, so Connect still returns true and keeps
                    // the previous camera list.
                    default:
                        _logger.Error("Unknown DVR Type : " + _dvrType);
                        break;
                }

                return true;
            }
            catch (Exception ex)
            {
                _logger.Error("Error connecting to DVR: " + _host + " on Port " + _port, ex);
                return false;
            }
        }

        public int CameraCount { get { return _detectedCameras.Count; } }

        public string host
        {
            set { this._host = value; }
        }

        public string username
        {
            set { this._username = value; }
        }

        public string password
        {
            set { this._password = value; }
        }

        public int port
        {
            set { this._port = value; }
        }

        public int authenticationType
        {
            set { this._authenticationType = value; }
        }

        public int dvrTypeInt
        {
            // The cast does not check the value, so an integer that matches no member reaches the
            // default branch in Connect.
            set { this._dvrTypeInt = value; _dvrType = (CameraServerType)this._dvrTypeInt; }
        }



    }
}
