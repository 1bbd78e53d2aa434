/*
 * Reports one door's state as six independent flags; each is a plain bool, so a flag missing from
 * the JSON reads as false.
 */
namespace Zalleren.APIData.Net2
{
    public class DoorStatus
    {
        public bool IntruderAlarmArmed { get; set; }
        public bool PSUContactClosed { get; set; }
        public bool TamperContactClosed { get; set; }
        public bool DoorContactClosed { get; set; }
        public bool AlarmTripped { get; set; }
        public bool DoorRelayOpen { get; set; }
    }
}
