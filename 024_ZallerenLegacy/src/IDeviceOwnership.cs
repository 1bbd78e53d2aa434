using System.Runtime.InteropServices;

namespace Zalleren.Legacy
{
    /// <summary>
    /// Device ownership interface.
    /// </summary>
    [Guid("5B0E7C3A-2D41-4F7E-9C8B-1A6F3E2D4C5B"),
    InterfaceType(ComInterfaceType.InterfaceIsDual),
    System.ComponentModel.Description("Device ownership interface"),
    ComVisible(true)]
    public interface IDeviceOwnership
    {
        [DispId(1)]
        string RijndaelEncrypt(string plain);
        [DispId(2)]
        string RijndaelDecrypt(string encrypted);
    }
}
