using System.Runtime.InteropServices;

namespace Zalleren.Net2.Comms
{
    /// <summary>
    /// Defines the COM event source interface that Tcp and Udp raise Receive through.
    /// </summary>
    [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IReceiveEvent
    {
        /// <summary>
        /// Data received from the network.
        /// </summary>
        [DispId(1)]
        void Receive(string data, string remote_ip);
    }
}
