/*
 * Wraps an extended event header and exposes its entry fields, reading the header again on every
 * property access rather than copying values.
 */
using System;

namespace Zalleren.Net2.CommsServerUtils
{
    public class Net2EntryExtendedEvent
    {
        private readonly Net2ExtendedEventHeader _primaryEvent;

        public Net2EntryExtendedEvent(Net2ExtendedEventHeader primaryEvent)
        {
            _primaryEvent = primaryEvent;
        }

        public uint MonitorId
        {
            get { return _primaryEvent.CardNumber; }
        }

        public uint DeviceId
        {
            get
            {
                // GetData returns an empty string when the field is absent, so TryParse fails and
                // DeviceId becomes 0, as it also does for non-numeric text.
                if (UInt32.TryParse(_primaryEvent.GetData(TlvType.DeviceId), out var id))
                {
                    return id;
                }

                return 0;
            }
        }

        public string DeviceName
        {
            get { return _primaryEvent.GetData(TlvType.DeviceName); }
        }

        public string MediaFilename
        {
            get { return _primaryEvent.GetData(TlvType.Photo); }
        }

        public DateTime EventDateTime
        {
            get { return _primaryEvent.EventDateTime; }
        }
    }
}
