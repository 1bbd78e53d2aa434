using System;
using System.Runtime.InteropServices;

namespace Zalleren.Net2.Comms
{
    /// <summary>
    /// Defines the ITcp COM interface.
    /// </summary>
    [ComVisible(true), Guid("0D9D0D17-C504-4ED6-9FEE-2348C2E58F3B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ITcp
    {
        /// <summary>
        /// Enable or disable reuse of addresses (System.Net.Sockets.SocketOptionName.ReuseAddress).
        /// </summary>
        [DispId(1)]
        bool ReuseAddress { set; }
        /// <summary>
        /// Sets the read and write timeout in milliseconds.
        /// </summary>
        [DispId(2)]
        int Timeout { set; }
        /// <summary>
        /// Connects to the specified host and port.
        /// </summary>
        /// <param name="host">An IP address or domain name.</param>
        /// <returns>True if the connection is successful, otherwise false.</returns>
        [DispId(3)]
        bool Connect(string host, int port);
        /// <summary>
        /// Sends data to the connected device.
        /// </summary>
        /// <param name="data">Data to send.</param>
        /// <returns>True if successful, otherwise false.</returns>
        [DispId(4)]
        bool Send(string data);
        /// <summary>
        /// Closes the connection to the currently connected device.
        /// </summary>
        [DispId(5)]
        void Close();
        /// <summary>
        /// Gets the current state of the communications.
        /// </summary>
        [DispId(6)]
        int State { get; }
        /// <summary>
        /// Registers an event handler for received data.
        /// </summary>
        [DispId(7)]
        event ReceiveHandler Receive;
        /// <summary>
        /// Sets the character encoding — must be called before use with non-ASCII data, otherwise the default encoding will be used.
        /// </summary>
        /// <param name="encoding">A valid value for [Encoding.GetEncoding Method (String)](https://docs.microsoft.com/en-us/dotnet/api/system.text.encoding.getencoding?view=netcore-3.1#System_Text_Encoding_GetEncoding_System_String_)</param>
        [DispId(8)]
        void SetEncoding(string encoding);
    }
}
