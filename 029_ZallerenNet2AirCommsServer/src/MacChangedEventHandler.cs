using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// Handler signature for IAirChannel.MacChanged, passing MacChangedEventArgs to subscribers.
    /// </summary>
    public delegate void MacChangedEventHandler(object sender, MacChangedEventArgs e);
}
