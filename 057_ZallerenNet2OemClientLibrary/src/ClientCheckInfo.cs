using System;

namespace Zalleren.Net2.OemClientLibrary
{
    /// <summary>
    /// Per-client record of a server connection, its callbacks and whether it wants events.
    /// </summary>
    internal class ClientCheckInfo
    {
#region Public Properties

        public Func<bool> ServerInfoCallBack { get; set; } // callback function for ClientServer status

        public Func<bool> DisconnectCallBack { get; set; } // callback function when client server disconnects.

        public Func<bool> ReconnectCallBack { get; set; } // callback function when client server reconnects.

        public string ServerName { get; set; }

        /// <summary>
        /// The time this client's connection was last checked.
        /// </summary>
        public DateTime LastChecked { get; set; }

        public bool WantsEvents { get; set; }

        public bool IsConnected { get; set; }

        public int InstanceSeq { get; set; } // InstanceSeq to distinguish 2 instances of same class opening Host connection to same server.

#endregion
    }
}
