using System;

namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// Lockdown state of one door within its door group.
    /// </summary>
    public class LockdownSummary
    {
        public String DoorGroupName { get; set; }
        public Int32 Address { get; set; }
        public String Name { get; set; }
        /// <summary>
        /// The type of device as determined by <see cref="AcuModels"/>
        /// </summary>
        public Int32 DeviceTypeID { get; set; }
        /// <summary>
        /// Name of the device type, alongside the numeric DeviceTypeID.
        /// </summary>
        public String DeviceType { get; set; }
        /// <summary>
        /// The current state of lockdown at the door. False = off, True = on.
        /// </summary>
        public Boolean LockdownStatus { get; set; }
        /// <summary>
        /// Kept apart from LockdownStatus, which holds the door's own lockdown state.
        /// </summary>
        public bool Active { get; set; }
        /// <summary>
        /// Was the door expected to lock at the time of the lockdown command
        /// </summary>
        public bool Expected { get; set; }
        /// <summary>
        /// Did the command sent for the door have a successful response
        /// </summary>
        public bool Success { get; set; }
    }
}
