/*
 * Holds one immutable record of a token event at an area: controller table index, area, time and
 * direction. Its key comes from AntiPassbackVerification.GetUserLocationKey and is used to store
 * and remove the record.
 */
namespace Zalleren.Net2.CommsServer
{
    using System;

    public class UserLocation
    {
        private readonly int _acuTableIndex;
        private readonly int _areaId;
        private readonly DateTime _eventTime;
        private readonly bool _isEntryEvent;

        public UserLocation(int acuTableIndex, int areaId, DateTime eventTime, bool isEntryEvent)
        {
            _acuTableIndex = acuTableIndex;
            _areaId = areaId;
            _eventTime = eventTime;
            _isEntryEvent = isEntryEvent;
        }

        /// <summary>
        /// Leaves table index and area at 0 and direction at false; MostRecentAreaEvent uses this
        /// instance as the "no event found" result.
        /// </summary>
        public UserLocation()
        {
            _eventTime = DateTime.MinValue;
        }

        public string UserLocationKey
        {
            // Computed on each read from the current fields, so it matches the key under which Add
            // stored the record.
            get { return AntiPassbackVerification.GetUserLocationKey(AcuTableIndex, AreaId, IsEntryEvent); }
        }

        public int AcuTableIndex
        {
            get { return _acuTableIndex; }
        }

        public int AreaId
        {
            get { return _areaId; }
        }

        public DateTime EventTime
        {
            get { return _eventTime; }
        }

        public bool IsEntryEvent
        {
            get { return _isEntryEvent; }
        }
    }
}
