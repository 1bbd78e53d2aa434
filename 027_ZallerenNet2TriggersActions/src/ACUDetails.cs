/*
 * Holds the settings for one top-level access control unit and the action to take on it. The unit
 * is a Hardware row with a non-zero, non-null DeviceType and a ParentId of 0. The address
 * constructor reads only that row's DeviceEnabled flag into Active. Type is queried lazily by
 * Address the first time it is read. The remaining properties are plain values that callers set.
 */
using System;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.TriggersActions
{
    class ACUDetails
    {
        #region Constructor
        public ACUDetails()
        {

        }

        public ACUDetails(int address)
        {
            using (var dsACU = DataProvider.GetDataSet("SELECT acu.DeviceEnabled FROM Hardware acu WHERE acu.DeviceType != 0 AND acu.DeviceType IS NOT NULL AND acu.ParentId = 0 AND acu.Address=" + address))
            {
                // If no unit matches the address, Active keeps its default of false.
                if (dsACU.Tables[0].Rows.Count > 0)
                {
                    var triggers = dsACU.Tables[0].Rows[0];
                    this.Active = Convert.ToBoolean(triggers["DeviceEnabled"]);
                }
            }
        }
        #endregion

        #region Properties
        internal int Address { get; set; }

        internal int RelayId { get; set; }

        internal DeviceType Type
        {
            get
            {
                // A zero _type means not yet loaded. The query excludes DeviceType 0, so a value
                // loaded from a matching row is cached and not queried again.
                if (_type == default(DeviceType))
                {
                    // Uses the Address property, which this class never sets itself, so callers
                    // must assign it before the first read.
                    _type = (DeviceType)DataProvider.ExecuteScalar(
                        String.Format("SELECT acu.DeviceType FROM Hardware acu, Hardware reader WHERE acu.Address = {0} AND acu.DeviceType != 0 AND acu.DeviceType IS NOT NULL AND acu.ParentId = 0", Address), -1);
                }

                return _type;
            }
            set { _type = value; }
        }
        DeviceType _type;

        internal bool Active { get; set; }
        internal DoorStatusFlagEnum StatusFlag { get; set; }
        internal ReaderActionEnum ReaderAction { get; set; }
        internal int DoorOpenTime { get; set; }
        internal bool LockdownStatus { get; set; }
        internal RelayActionEnum Action { get; set; }

        internal TimeIntervalEnum Interval { get; set; }
        internal Int64 Duration { get; set; }
        internal long DurationInMilliseconds { get; set; }
        #endregion
    }
}
