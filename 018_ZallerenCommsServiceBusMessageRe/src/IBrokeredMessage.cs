using System;
using System.Collections.Generic;

namespace Zalleren.Comms.ServiceBusMessageResponse
{
    /// <summary>
    /// Models the Azure Service Bus BrokeredMessage class to provide indirect access to mocking in testing environments.
    /// </summary>
    public interface IBrokeredMessage
    {
        /// <summary>
        /// Specifies the message-identifier that enables an application to
        /// identify a message uniquely. The message identifier is a free-form
        /// string and can reflect a GUID or an identifier derived from the
        /// application context.
        /// </summary>
        string MessageId { get; set; }
        /// <summary>
        /// Gets a collection of key/value pairs that can be used for property promotion and filtering in Microsoft Azure Service Bus.
        /// </summary>
        IDictionary<string, object> Properties { get; }
        /// <summary>
        /// Specifies the session identifier for a session-aware entity.
        /// </summary>
        string SessionId { get; set; }
        /// <summary>
        /// Specifies the message's time-to-live value. The message's time-to-live value is
        /// the span of time that the message is valid. The message expires after the time-to-live
        /// value is exceeded. This value is the relative duration after which the message
        /// expires, starting from the instant the message has been accepted and stored
        /// by the broker, as captured in enqueuedTimeUtc. When not set explicitly,
        /// the assumed value is the DefaultTimeToLive for the respective queue or topic.
        /// </summary>
        TimeSpan TimeToLive { get; set; }
        /// <summary>
        /// Gets or sets a string value set by the application to identify the session that this message is a reply to. Specifies a session identifier that an application-specific reply-to endpoint uses to group messages belonging to the same session.
        /// </summary>
        string ReplyToSessionId { get; set; }
        /// <summary>
        /// Deserializes the body of the received message into an object of the specified type by using the default serializer.
        /// </summary>
        /// <typeparam name="T">The object type to which to deserialize the body. The type must be adherent to the data contract as specified in [Using Data Contracts](msdn.microsoft.com/en-us/library/ms733127.aspx) You can use the <see cref="T:System.Runtime.Serialization.DataContractAttribute" />, <see cref="T:System.Runtime.Serialization.DataMemberAttribute" />, and <see cref="T:System.Runtime.Serialization.EnumMemberAttribute" /> attributes to make your types data-contract compliant.</typeparam>
        /// <returns>The deserialized message body in the provided generic type.</returns>
        T GetBody<T>();
        /// <summary>
        /// Marks a message as complete and removes it from the queue.
        /// </summary>
        void Complete();
    }
}
