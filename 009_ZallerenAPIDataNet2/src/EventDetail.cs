/*
 * Records an event against a user, typed by the system event and subtype enums, with free-text
 * details.
 */
namespace Zalleren.APIData.Net2
{
    public class EventDetail
    {
        public int UserId { get; set; }
        public SystemEventTypes SystemEventID { get; set; }
        public SystemEventSubTypes SystemEventSubTypeID { get; set; }
        public string EventDetails { get; set; }
    }
}
