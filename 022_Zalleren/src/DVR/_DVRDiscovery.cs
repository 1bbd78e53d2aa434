/*
 * Declares a dispatch-only COM interface for reaching a DVR. Connect takes no arguments, so host,
 * port, credentials, authentication and device type reach it only through write-only properties.
 */
using System;
using System.Runtime.InteropServices;

namespace Zalleren.DVR
{
    [Guid("925E4919-9AD6-49d7-98DC-D8F102B9608F")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _DVRDiscovery
    {
        CameraDetailCollection Cameras { get; }
        bool Connect();
        Int32 CameraCount { get; }
        string host { set; }
        int port { set; }
        string username { set; }
        string password { set; }
        int authenticationType { set; }
        int dvrTypeInt { set; }
        void InitialiseDLL();
    }
}
