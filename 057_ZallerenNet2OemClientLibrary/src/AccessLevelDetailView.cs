/*
 * Copies one access-level detail row into a read-only object. The constructor reads all eight
 * columns once into private fields, and each property simply returns its field. Because the values
 * are ints, shorts and immutable strings, later edits to the source row do not show through this
 * view.
 */
namespace Zalleren.Net2.OemClientLibrary
{
    internal class AccessLevelDetailView : IAccessLevelDetailView
    {

        private int _accessLevelId;

        private string _accessLevelName;

        private int _timezoneId;

        private string _timezoneName;

        private int _areaId;

        private string _areaName;

        private int _address;

        private short _subAddr;

        /// <summary>
        /// The row must not be null, or the first column read throws. The row is not kept, only its
        /// values.
        /// </summary>
        public AccessLevelDetailView(AccessLevelDetailSet.AccessLevelDetailRow thisDetail)
        {
            _accessLevelId = thisDetail.AccessLevelID;
            _accessLevelName = thisDetail.AccessLevelName;
            _timezoneId = thisDetail.TimezoneID;
            _timezoneName = thisDetail.TimezoneName;
            _areaId = thisDetail.AreaID;
            _areaName = thisDetail.AreaName;
            _address = thisDetail.Address;
            _subAddr = thisDetail.SubAddr;
        }

        public int AccessLevelId
        {
            get
            {
                return _accessLevelId;
            }
        }

        public string AccessLevelName
        {
            get
            {
                return _accessLevelName;
            }
        }

        public int TimezoneId
        {
            get
            {
                return _timezoneId;
            }
        }

        public string TimezoneName
        {
            get
            {
                return _timezoneName;
            }
        }

        public int AreaId
        {
            get
            {
                return _areaId;
            }
        }

        public string AreaName
        {
            get
            {
                return _areaName;
            }
        }

        public int Address
        {
            get
            {
                return _address;
            }
        }

        /// <summary>
        /// Typed as short rather than int, so it keeps the width of the row's SubAddr column.
        /// </summary>
        public short SubAddr
        {
            get
            {
                return _subAddr;
            }
        }

    }
}
