/*
 * Event data pairing the previous and the replacement EUI64MAC of one change; both values are
 * fixed at construction and can only be read afterwards.
 */
using Zalleren.Net2.CommsServerUtils;
using System;

namespace Zalleren.Net2.AirCommsServer
{
    public class MacChangedEventArgs : EventArgs
    {
        public EUI64MAC OldMac { get; private set; }

        public EUI64MAC NewMac { get; private set; }

        public MacChangedEventArgs(EUI64MAC oldMac, EUI64MAC newMac)
        {
            OldMac = oldMac;
            NewMac = newMac;

        }
    }
}
