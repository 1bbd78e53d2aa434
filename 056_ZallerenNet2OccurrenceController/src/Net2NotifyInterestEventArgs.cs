/*
 * Event argument wrapping one INet2Notify, exposed read-only through DeviceNotify.
 */
using System;
using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.OccurrenceController
{
    // ReSharper disable once UnusedType.Global
    public class Net2NotifyInterestEventArgs : EventArgs
    {
        public INet2Notify DeviceNotify { get; private set; }

        public Net2NotifyInterestEventArgs(INet2Notify nextEvt)
        {
            DeviceNotify = nextEvt;
        }
    }
}
