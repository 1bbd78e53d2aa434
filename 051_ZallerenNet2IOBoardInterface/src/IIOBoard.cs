using System;


namespace Zalleren.Net2.IOBoardInterface
{
	/// <summary>Base interface for an IP device</summary>
	public interface IDevice
	{
        /// <summary>
        /// Gets the Enabled status.
        /// </summary>
        bool IsEnabled { get; }

		/// <summary>Gets or sets the name assigned to this device.</summary>
		string Name { get; set; }
		/// <summary>Gets the Unique ID of the device (only valid after device has been contacted)</summary>
		string UniqueID{ get; }
        /// <summary>Allows external code to store config against a reference</summary>
        string Tag { get; set;}
        /// <summary>Gets the device PCB Revision, only valid if isEstablished returns true</summary>
        uint PCBRevision { get; }
        /// <summary>Gets or sets the device firmware version, zero if has never been contacted</summary>
        string FirmwareVersion { get; set;}
        /// <summary>Gets the date of construction (in text format) if known, else an empty string</summary>
        string ProductionDate { get; }
	}

	/// <summary>
    /// Defines the interface for an IO Board object, typically used to directly access I/O board functionality 
    /// rather than directly accessing lower-level IP control methods, like EnergiseOutput(), etc. </summary>
    /// <example>
    /// <para></para>
    /// <code>
    /// IOBoard.IInterface.OpenOutput(1, 2000);  // open output 1 for two seconds
    /// </code>
    /// </example>
    public interface IIOBoard : IIPDevice
	{
		/// <summary>Gets the current state of all inputs on this board</summary>
		Inputs	InputState		{ get; }
        /// <summary>Opens the specified output for 5 seconds</summary>
        /// <param name="outputIndex">0,1,2,3 or 4 (4 being the relay) to open</param>
        /// <returns>An IOBoard.CommandHandlerStatus object indicating success or otherwise of the operation</returns>
        IOBoard.CommandHandlerStatus OpenOutput(int outputIndex);
        /// <summary>Opens the specified output for a specified time</summary>
        /// <param name="outputIndex">0,1,2,3 or 4 (4 being the relay) to open</param>
        /// <param name="duration">length of time to open for in milliseconds</param>
        /// <returns>An IOBoard.CommandHandlerStatus object indicating success or otherwise of the operation</returns>
        IOBoard.CommandHandlerStatus OpenOutput(int outputIndex, int duration);
        /// <summary>Method to print a device's details</summary>
        /// <returns>a string containing the device's MAC, IP and device type</returns>
        string ToString();
    }


	/// <summary>"Top-level" interface for IP communications with all devices</summary>
	public interface IIOBoardsCollection : System.Collections.IEnumerator,  System.Collections.IEnumerable
	{
		/// <summary>
		/// Closes listening sockets, terminates threads etc (required for .NET to terminate)
		/// </summary>
		/// <remarks>Note that the proper ending to this function is CLOSED, but at this time of writing
		/// US spellings are still used and so this has been kept to maintain compatibility</remarks>
		void Close();


		/// <summary>Finds a specified board in list</summary>
		/// <param name="macAddr">mac address of board to find</param>
		/// <returns>a IIOBoard object or null if not found</returns>
		IOBoard GetIOBoard(Zalleren.Net2.CommsServerUtils.MACAddress macAddr);
		/// <summary>Finds a I/O board with the correct index</summary>
		/// <param name="i">index of board to find</param>
		/// <returns>a IIOBoard object or null if not found</returns>
		IOBoard GetIOBoard(int i);

		/// <summary>Adds a board to the collection</summary>
		/// <param name="macAddress">MAC of board to add</param>
        /// <param name="ipAddress">IP Address of board, null if unknown or if DHCP</param>
		/// <returns>the IIOBoard object added or null if already existed (already existed is probably unlikely)</returns>
        IOBoard Add(Zalleren.Net2.CommsServerUtils.MACAddress macAddress, System.Net.IPAddress ipAddress);
		/// <summary>Removes a specified board from the collection</summary>
		/// <param name="macAddr">MAC Address of board to remove</param>
		/// <returns>true if the board was in the list and removed, else false</returns>
		bool Remove(Zalleren.Net2.CommsServerUtils.MACAddress macAddr);
        #region Event Generators from Net10Ctrl
        /// <summary>Responds to Net10DetectedEvent event of a IOBoards object</summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">arguments for the event</param>
		void Net10_Detected(object sender, Net10AddressArgs e);
        /// <summary>
        /// Responds to GoneOffline event of a Net10Ctrl object 
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">event args</param>
        void Net10_GoneOffline(object sender, System.EventArgs e);
        /// <summary>
        /// Responds to GoneOnline event of a Net10Ctrl object 
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">event args</param>
        void Net10_GoneOnline(object sender, System.EventArgs e);
        /// <summary>Responds to Net10InputPressedEvent event of a IOBoards object</summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">arguments for the event</param>
        void Net10_InputPressed(object sender, HardwareEventArgs e);
        /// <summary>Responds to Net10InputReleasedEvent event of a IOBoards object</summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">arguments for the event</param>
        void Net10_InputReleased(object sender, HardwareEventArgs e);
        /// <summary>Responds to Net10HeartbeatEvent event of a IOBoards object</summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">arguments for the event</param>
        void Net10_Heartbeat(object sender, System.EventArgs e);
        /// <summary>Responds to Net10FWUpdateCompleteEvent event of a IOBoards object</summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">arguments for the event</param>
        void Net10_FirmwareUpdateComplete(object sender, FWUpdateEventArgs e);
        #endregion

    }

	/// <summary>Base interface for an IP device</summary>
	public interface IIPDevice : IDevice
	{
        /// <summary>
        /// Fired when a device is detected on the network (in response to a device detect message)
        /// </summary>
        event System.EventHandler GoneOnline;
        /// <summary>
        /// Fired when a device has ceased to be detected on the network for a certain amount of time
        /// </summary>
        event System.EventHandler GoneOffline;
        /// <summary>
        /// Fired when a heartbeat from the device is detected
        /// </summary>
        event System.EventHandler Heartbeat;
        /// <summary>
        /// Fired when the device has reported that it has completed a firmware update
        /// </summary>
        event IPDevice.FirmwareUpdateProgressEventHandler FirmwareUpdateProgressEvent;

		/// <summary>Sets the heartbeat options for this device</summary>
		/// <param name="ipaddress">IP address that the device should send heartbeats to</param>
		/// <param name="port">port that the device should send heartbeats to</param>
		/// <param name="rate">rate in milliseconds at which to send heartbeats</param>
		void SetHeartbeatOptions(System.Net.IPAddress ipaddress, uint port, uint rate);
		/// <summary>Erases a group of flash blocks on the device</summary>
		/// <param name="blockNumberStart">block number of first block to erase</param>
		/// <param name="blockNumberEnd">block number of last block to erase</param>
		void EraseFlashBlocks(byte blockNumberStart, byte blockNumberEnd);
        /// <summary>Resets this device</summary>
        void Reset();
        /// <summary>Beeps this device</summary>
        void Beep();
        /// <summary>MAC Address of device</summary>
        Zalleren.Net2.CommsServerUtils.MACAddress MacAddress { get; }
        /// <summary>IP Address of device</summary>
        System.Net.IPAddress IPAddress { get; set;}
        /// <summary>Subnet of device</summary>
        System.Net.IPAddress Subnet { get; set;}
        /// <summary>Gateway of device</summary>
        System.Net.IPAddress Gateway { get; set;}
        /// <summary>Static IP of device</summary>
        System.Net.IPAddress StaticIPAddress { get; set;}
        /// <summary>Static Subnet of device</summary>
        System.Net.IPAddress StaticSubnet { get; set;}
        /// <summary>Static Gateway of device</summary>
        System.Net.IPAddress StaticGateway { get; set;}
        /// <summary>Port device is on</summary>
        uint Port { get; set;}
        /// <summary>Type of device</summary>
        Zalleren.Net2.CommsServerUtils.DeviceType Type { get; set;}
        /// <summary>Resets timeout for device</summary>
        void ResetOfflineTimeout();
        /// <summary>Status of configuration</summary>
        GlobalDefs.CONFIGURATION_STATUS Status { get; set;}
        /// <summary>Indicates whether DHCP is in use</summary>
        bool DHCPEnabled {get; set;}
        /// <summary>Indicates whether ICMP Destination Unreachable messages are in use</summary>
        bool ICMPDestinationUnreachable {get; set;}
        /// <summary>Indicates whether ICMP Echo Reply messages are in use</summary>
        bool ICMPEchoReply {get; set;}
        /// <summary>Index of Subnet that device was found on</summary>
        int DefaultSubnet { get; set;}
        /// <summary>Status of online detection of device</summary>
        GlobalDefs.ONLINE_STATUS OnlineStatus { get; }
	}


}
