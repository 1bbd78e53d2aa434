/*
 * Pairs a message type and an event topic with a bag of named values of any type.
 */
using System.Collections.Generic;

namespace Zalleren.APIData.Net2.Notifications
{
    public class ControlMessage
    {
        public ControlMessageTypes ControlMessageType { get; set; }
        public EventTopics EventTopic { get; set; }
        public IDictionary<string, object> MessageProperties { get; set; }
    }
}
