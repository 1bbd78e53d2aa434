/*
 * An event row as a data item, with the device, card number, user, event type and subtype, linked
 * event and priority, plus the device's address, peripheral, IO board and door group.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Zalleren.APIData.Net2
{
    public class EventLocal : DataItem<int?>
    {
        /// <summary>
        /// Keeps the offset along with the event time.
        /// </summary>
        public DateTimeOffset EventTime { get; set; }
        public override int? Id { get; set; }
        public string DeviceName { get; set; }
        public int? CardNo { get; set; }
        public int? EventType { get; set; }
        public string EventDescription { get; set; }
        public int? EventSubType { get; set; }
        public string EventDetails { get; set; }
        public int? LinkedEvent { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string Surname { get; set; }
        public int? UserID { get; set; }
        public int? Priority { get; set; }
        public int? Address { get; set; }
        public int? PeripheralID { get; set; }
        public int? IOBoardID { get; set; }
        public int? DoorGroupID { get; set; }
        /// <summary>
        /// This is a plain bool, so it reads as false when the value is absent from the JSON.
        /// </summary>
        public bool DeviceDeleted { get; set; }
    }
}
