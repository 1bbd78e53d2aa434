using System.Runtime.InteropServices;

namespace Zalleren.Net2.Comms
{
    /// <summary>
    /// Defines the ISystem COM interface: this machine's name and IPv4 addresses.
    /// </summary>
    [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISystem
    {
        /// <summary>
        /// Gets the machine name.
        /// </summary>
        [DispId(1)]
        string Name();
        /// <summary>
        /// Gets the machine's IPv4 addresses.
        /// </summary>
        [DispId(2)]
        string[] Addresses();
    }
}
