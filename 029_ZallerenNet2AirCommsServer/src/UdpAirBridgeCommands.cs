namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// Sent over UDP, so broadcast addresses may reach several bridges at once.
    /// </summary>
    public enum UdpAirBridgeCommands
    {
        Wakeup,    // PC will wake up a Bridge with the specified IP address (which may be a broadcast address)
        Shutup,    // PC will shut up a Bridge with the specified IP address (which may be a broadcast address) 
        Whosthere, // PC wil discover any Bridges on the local network
        Configure,     // PC will change the 'frequency' & 'power' test mode settings

        // Names the callers use that the declaration above lacks.
        Discover = Whosthere,
        Admin = Configure + 1,
        SetDhcpSettings
    }
}
