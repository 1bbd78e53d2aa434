using System.Runtime.InteropServices;

namespace Zalleren.Net2.DesktopReaderInterfaces
{
    /// <summary>
    /// COM events of the desktop reader client; the method names are the client's event names.
    /// </summary>
    [ComVisible(true)]
    [Guid("5E1A9C3D-2B47-4F86-A0D1-7C6E8B2F4A93")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDesktopReaderEvents
    {
        [DispId(1)]
        void DeviceConnectedEvent(int readerSerialNo, bool deviceWasConnected);

        [DispId(2)]
        void TokenReadEvent(int clockAndDataNo, int wiegandNo, short tokenType);
    }
}
