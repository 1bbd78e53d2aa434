namespace Zalleren.Net2.Comms
{
    /// <summary>
    /// Fires an event when data is received from the network.
    /// </summary>
    /// <param name="data">Data received from the network.</param>
    /// <param name="remote_ip">Remote device IP address.</param>
    public delegate void ReceiveHandler(string data, string remote_ip);
}
