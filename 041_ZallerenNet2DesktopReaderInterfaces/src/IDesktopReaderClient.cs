using System.Runtime.InteropServices;

namespace Zalleren.Net2.DesktopReaderInterfaces
{
    /// <summary>
    /// COM interface of the desktop reader client.
    /// </summary>
    [ComVisible(true)]
    [Guid("0C7E3B7A-6D2F-4E0B-9E0A-3B9F2C51D7A4")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDesktopReaderClient
    {
        [DispId(1)]
        void SubscribeToReaderService();

        [DispId(2)]
        void UnsubscribeFromReaderService();

        [DispId(3)]
        void AcceptTokenReadEvents(bool shouldSoundBuzzer);

        [DispId(4)]
        void StopTokenReadEvents();
    }
}
