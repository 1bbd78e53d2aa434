/*
 * Shape of a queue notification: a code written and read as its enum name, plus a string value.
 */
namespace Net2OnlineLibrary
{
    public class Net2OnlineNotification
    {
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public NotificationCode NotificationCode { get; set; }
        public string Value { get; set; }
    }
}
