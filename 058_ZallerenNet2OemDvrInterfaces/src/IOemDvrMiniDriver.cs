using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Zalleren.Net2.OemDvrInterfaces
{
    /// <summary>
    /// The contract a DVR supplier's plug-in (a public type whose name contains OemDvrMiniDriver)
    /// implements for the unidriver.
    /// </summary>
    public interface IOemDvrMiniDriver
    {
        /// <summary>
        /// the supplier's name shown to the user; null or empty leaves the plug-in out
        /// </summary>
        String GetSupplierIdentity();

        /// <summary>
        /// checks the user name and password against the remote DVR
        /// </summary>
        OemDvrStatus VerifyDvrCredentials(OemDvrConnection cnInfo);

        /// <summary>
        /// adds the cameras the remote DVR offers to camList
        /// </summary>
        OemDvrStatus GetListOfCameras(OemDvrConnection cnInfo, List<OemDvrCamera> camList);

        /// <summary>
        /// plays the requested footage on the given surface
        /// </summary>
        OemDvrStatus PlayFootage(OemDvrConnection cnInfo, OemDvrFootageRequest pbInfo, Panel pbSurface);

        /// <summary>
        /// pauses, fast-forwards or rewinds the footage started by PlayFootage
        /// </summary>
        OemDvrStatus ControlFootage(OemDvrPlaybackFunction pbFunction, UInt32 speed);
    }
}
