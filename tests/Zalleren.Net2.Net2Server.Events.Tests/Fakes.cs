/*
 * Test doubles for the event filters, with no network or database. FakeCommsServer raises comms
 * notifications on demand. FakeNotificationService records forwarded events and start and stop
 * counts, and raises control messages. FakeEventsRepository returns names and users derived from
 * its inputs.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zalleren.APIData.Net2.Notifications;
using Zalleren.Net2.CommsServer;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Net2Server.Events;

namespace Zalleren.Net2.Net2Server.Events.Tests
{
    /// <summary>Raises Net2NotificationEvent as the comms server does.</summary>
    internal class FakeCommsServer : ICommsServer
    {
        public event Net2NotificationEventHandler Net2NotificationEvent;
        public event Net2OnlineLibrary.Net2OnlineRegistrationEventHandler Net2OnlineNotification;
        /// <summary>
        /// With no subscriber the null-conditional call does nothing, so raising before Register is
        /// harmless.
        /// </summary>
        public void Raise(Net2Notification n) => Net2NotificationEvent?.Invoke(this, new Net2NotificationEventArgs(n));
        public void Start() { }
        public void Stop() { }
        public string DoCommand(string xmlCommand) => null;
        public void Dispose() { }
    }

    /// <summary>Records what the filters send and raises control messages as the hub would.</summary>
    internal class FakeNotificationService : INotificationService
    {
        public readonly List<object> Sent = new List<object>();
        /// <summary>
        /// Read by EventsProxyServerTests to check that the service was started and stopped once.
        /// </summary>
        public int Starts, Stops;
        public event EventHandler<ControlMessageEventArgs> OnControlEventReceived;
        public Task NotifyEventAsync(object notificationEvent) { Sent.Add(notificationEvent); return Task.CompletedTask; }
        public Task Start() { Starts++; return Task.CompletedTask; }
        public Task Stop() { Stops++; return Task.CompletedTask; }
        /// <summary>
        /// Each control message carries a single property, key to value, which is how the tests
        /// pass flags and report ids.
        /// </summary>
        public void Control(EventTopics topic, ControlMessageTypes type, string key, object value) =>
            OnControlEventReceived?.Invoke(this, new ControlMessageEventArgs
            {
                ControlMessage = new ControlMessage { EventTopic = topic, ControlMessageType = type, MessageProperties = new Dictionary<string, object> { { key, value } } }
            });
    }

    internal class FakeEventsRepository : IEventsRepository
    {
        /// <summary>
        /// Builds the name from address and sub-address, e.g. "area 5/1".
        /// </summary>
        public string GetAreaName(int acuAddress, int acuSubAddress) => $"area {acuAddress}/{acuSubAddress}";
        /// <summary>
        /// Returns the token number plus 1 as the user id, so card 1234 maps to user 1235.
        /// </summary>
        public EventUser GetEventUser(int acuAddress, int acuSubAddress, int eventType, int tokenNumber) =>
            new EventUser { UserId = tokenNumber + 1, UserName = "user" };
    }
}
