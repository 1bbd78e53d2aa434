/*
 * Exposes DVR library and camera lookups to COM clients through a dual interface whose dispatch
 * IDs are fixed by the attributes.
 */
using System.Runtime.InteropServices;

namespace Zalleren.Legacy
{
    /// <summary>
    /// OEM DVR interface.
    /// </summary>
    [Guid("2F061AA5-B2EB-489B-93C5-FA3A7E4A4BD2"),
    InterfaceType(ComInterfaceType.InterfaceIsDual),
    System.ComponentModel.Description("OEM DVR Interface"),
    ComVisible(true)]
    public interface IOemDvr
    {
        /// <summary>
        /// Changing a DispId or the member order alters the contract that already compiled COM
        /// clients rely on.
        /// </summary>
        [DispId(1)]
        string FirstAssemblyDll();
        [DispId(2)]
        string NextAssemblyDll();
        [DispId(3)]
        string DvrDescriptionforDllName(string dllName);
        [DispId(4)]
        string DvrDllNameforDescription(string oemDescription);
        [DispId(5)]
        bool RequestCameraList(
            string dllName,
            string hostName,
            int port,
            string userId,
            string password);
        [DispId(6)]
        string NextCameraId();
        [DispId(7)]
        string CameraNameForId(string cameraId);

    }
}
