using System;

namespace Zalleren.MilestoneControl
{
    /// <summary>
    /// Event arguments for the ConnectResponseReceivedEventHandler event
    /// </summary>
	internal class ConnectResponseReceivedEventArgs : EventArgs
	{
        /// <summary>
        /// Stores whether Eclipse has accepted the connection
        /// </summary>
        bool _connectionGranted;
        
        /// <summary>
        /// Constructor
        /// </summary>
        private ConnectResponseReceivedEventArgs()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="connectionGranted">Whether the connection has been accepted</param>
        internal ConnectResponseReceivedEventArgs(bool connectionGranted)
		{
			// The private parameterless constructor forces every instance to state explicitly
			// whether the connection was granted.
			_connectionGranted = connectionGranted;
		}

        /// <summary>
        /// Whether the connection has been accepted by Eclipse
        /// </summary>
        public bool ConnectionGranted
        {
            get { return _connectionGranted;}
            // Writable so that a handler can change the value after the event is raised, and later
            // readers of the same args will see that change.
            set { _connectionGranted = value; }
        }
	}
}
