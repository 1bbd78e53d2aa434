/*
 * Declares the handler signature for close-connection events: the sender, then
 * CloseConnectionEventArgs.
 */
namespace Zalleren.Net2.Net2SvrComms.EventHandlers
{
    public delegate void CloseConnectionEventHandler(object sender, CloseConnectionEventArgs e);
}
