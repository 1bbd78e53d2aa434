/*
 * Event data carrying one EUI64MAC address, set once in the constructor and read-only afterwards.
 */
using System;
using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.AirCommsServer
{
    public class MacAddressChangedEventArgs : EventArgs
    {
        public EUI64MAC MacAddress { get; private set; }

        public MacAddressChangedEventArgs(EUI64MAC mac)
        {
            MacAddress = mac;
        }
    }
}
