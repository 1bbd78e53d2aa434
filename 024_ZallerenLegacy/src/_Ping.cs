using System.Runtime.InteropServices;

namespace Zalleren.Legacy
{
    /// <summary>
    /// Use this interface to ping a device for information
    /// </summary>
    [Guid("7DF787AF-978E-471e-84AE-D6EAC6749B2F"),
    InterfaceType(ComInterfaceType.InterfaceIsDual),
    ComVisible(true)]
    public interface _Ping
    {
        /// <summary>
        /// Send a query to a device and it will reply with information which is populated in a PingResponse object
        /// </summary>
        /// <param name="ipAddress">IP address of target object</param>
        /// <returns>PingResponse object populated with the information retrived</returns>
        PingResponse PingDevice(string ipAddress);
    }
}
