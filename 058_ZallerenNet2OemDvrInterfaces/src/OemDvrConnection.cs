using System;

namespace Zalleren.Net2.OemDvrInterfaces
{
    /// <summary>
    /// Immutable holder of connection details; values are stored exactly as passed, with no checks
    /// for null, empty host or zero port.
    /// </summary>
    public class OemDvrConnection
    {
        public String HostName { get; private set; }
        public UInt32 Port { get; private set; }
        public String UserId { get; private set; }
        /// <summary>
        /// Kept as plain text in memory for the lifetime of the object.
        /// </summary>
        public String Password { get; private set; }

        /// <summary>
        /// prepares details needed to connect to a remote DVR installation
        /// </summary>
        /// <param name="server">hostname of the DVR server instance</param>
        /// <param name="port">network port number the DVR software server-side is listening to</param>
        /// <param name="user">username required for the remote system to authenticate the user</param>
        /// <param name="pwd">password required for the remote system to authenticate the user</param>
        public OemDvrConnection(String server, UInt32 port, String user, String pwd)
        {
            this.HostName = server;
            this.UserId = user;
            this.Port = port;
            this.Password = pwd;
        }
    }
}
