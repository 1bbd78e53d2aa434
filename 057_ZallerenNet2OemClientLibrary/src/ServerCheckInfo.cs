using System;

namespace Zalleren.Net2.OemClientLibrary
{
    // Information used to keep track of server connection status.
    internal class ServerCheckInfo
    {
#region Public Properties

        public string ServerName { get; set; }

        /// <summary>
        /// The time between checks of this server.
        /// </summary>
        public int CheckInterval { get; set; }

        /// <summary>
        /// The time at which this server is next due to be checked.
        /// </summary>
        public DateTime NextCheckTime { get; set; }

        public DateTime LastChecked { get; set; }

        public bool IsConnected { get; set; }

#endregion
    }
}
