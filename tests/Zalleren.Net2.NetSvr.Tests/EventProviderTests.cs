/*
 * Checks __CMain_EventProvider against NetSvrStandIn. Handlers added to an event are called in
 * order with the same ref string, so a change made by one handler is seen by the next and by the
 * server. A removed handler no longer receives the server's events, and after Dispose the
 * remaining one stops receiving them too.
 */
using System.Collections.Generic;
using NetSvr;
using Xunit;
using Zalleren.Net2.NetSvr;

// The server's events reach .NET handlers through __CMain_EventProvider, here advised on the
// NetSvr stand-in's connection point.
public class EventProviderTests
{
    [Fact]
    public void EachHandlerGetsTheEventAndItsReplyReachesTheServer()
    {
        var server = new NetSvrStandIn();
        __CMain_Event events = new __CMain_EventProvider(server);
        var seen = new List<string>();
        // The first handler appends "!" to the ref argument, which is why the second sees
        // "<Notify/>!" and the server's command comes back changed.
        events.Net2NotificationEvent += (ref string a) => { seen.Add("first:" + a); a += "!"; };
        events.Net2NotificationEvent += (ref string a) => seen.Add("second:" + a);

        var command = "<Notify/>";
        server.RaiseNet2NotificationEvent(ref command);

        Assert.Equal(new[] { "first:<Notify/>", "second:<Notify/>!" }, seen);
        Assert.Equal("<Notify/>!", command);
    }

    [Fact]
    public void ARemovedHandlerIsUnadvisedAndOtherEventsDoNotReachIt()
    {
        var server = new NetSvrStandIn();
        var provider = new __CMain_EventProvider(server);
        __CMain_Event events = provider;
        var seen = new List<string>();
        __CMain_Net2NotificationEventEventHandler removed = (ref string a) => seen.Add("removed");
        events.Net2NotificationEvent += removed;
        events.Net2NotificationEvent += (ref string a) => seen.Add("kept");
        events.UpdateStatus += (ref string a) => seen.Add("status");

        events.Net2NotificationEvent -= removed;
        var command = "x";
        server.RaiseNet2NotificationEvent(ref command);

        Assert.Equal(new[] { "kept" }, seen);
        // After Dispose the same raise adds nothing, so the handler that was still attached has
        // been unadvised as well.
        provider.Dispose();
        server.RaiseNet2NotificationEvent(ref command);
        Assert.Equal(new[] { "kept" }, seen);
    }
}
