/*
 * A dictionary of IAirChannel keyed by ulong, with one bulk bridge-detection call.
 */
using System.Collections.Generic;

namespace Zalleren.Net2.AirCommsServer
{
    public interface IAirChannels : IDictionary<ulong, IAirChannel>
    {
        void DetectAirBridgesUsingAllKeys();
    }
}
