using System;
using System.Runtime.InteropServices;

namespace Zalleren.Net2.Comms
{
    /// <summary>
    /// Defines the IUdp COM interface.
    /// </summary>
    [ComVisible(true), Guid("D8C5BCD6-9788-42D1-93F3-59D84B0E53E4"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IUdp
    {
        /// <summary>
        /// Sets the read and write timeout in milliseconds.
        /// </summary>
        [DispId(1)]
        int Timeout { set; }
        /// <summary>
        /// Open the connection to the specified local address and port number.
        /// </summary>
        /// <param name="address">The IP address of the network interface.</param>
        /// <param name="port">The port number.</param>
        /// <returns>True if the connection was opened successfully, otherwise false.</returns>
        [DispId(2)]
        bool Open(string address, int port);
        /// <summary>
        /// Sends the specified string data to the specified IP address and port.
        /// </summary>
        /// <param name="data">Data to send.</param>
        /// <param name="destination">An IP address or domain name.</param>
        /// <param name="port">Destination port (0 - 65535.)</param>
        /// <returns>The number of bytes sent, otherwise -1.</returns>
        [DispId(3)]
        int Send(string data, string destination, int port);
        /// <summary>
        /// Closes the connection.
        /// </summary>
        [DispId(4)]
        void Close();
        /// <summary>
        /// Registers an event handler for received data.
        /// </summary>
        [DispId(5)]
        event ReceiveHandler Receive;
        /// <summary>
        /// Sets the character encoding — must be called before use with non-ASCII data, otherwise the default encoding will be used.
        /// </summary>
        /// <param name="encoding">A valid value for <see href="https://docs.microsoft.com/en-us/dotnet/api/system.text.encoding.getencoding?view=netcore-3.1#System_Text_Encoding_GetEncoding_System_String_">Encoding.GetEncoding Method (String)</see>.</param>
        [DispId(6)]
        void SetEncoding(string encoding);
        /// <summary>
        /// Sends raw bytes rather than encoded text, so the SetEncoding choice does not apply. The
        /// data is typed object because an IDispatch scripting host passes arrays as variants; what
        /// arrives is usually a SAFEARRAY, and its element type depends on the caller. The
        /// destination takes an IP address or domain name and the port is 0 to 65535, as for Send.
        /// The return value follows Send's convention: the number of bytes sent, otherwise -1.
        /// </summary>
        [DispId(7)]
        int SendBytes(object data, string destination, int port);
    }
}
