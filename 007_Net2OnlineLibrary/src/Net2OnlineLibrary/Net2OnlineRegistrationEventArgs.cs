/*
 * Event data for registration progress: the notification stage reached and the id of the
 * registration it concerns, both set by the constructor.
 */
using System;

namespace Net2OnlineLibrary
{
    public class Net2OnlineRegistrationEventArgs : EventArgs
    {
        public NotificationType NotificationType { get; set; }
        public string RegistrationId { get; set; }

        public Net2OnlineRegistrationEventArgs(NotificationType type, string registrationId)
        {
            this.NotificationType = type;
            this.RegistrationId = registrationId;
        }
    }
}
