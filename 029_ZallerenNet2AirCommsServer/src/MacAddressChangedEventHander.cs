/*
 * Defines an event-handler delegate taking a sender and MacAddressChangedEventArgs, following the
 * standard .NET event pattern.
 */
using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.AirCommsServer
{
    public delegate void MacAddressChangedEventHander(object sender, MacAddressChangedEventArgs e);
}
