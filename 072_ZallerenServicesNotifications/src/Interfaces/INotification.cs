using System;
using System.Net;
using Zalleren.Services.Notifications.Config;

namespace Zalleren.Services.Notifications.Interfaces
{
    /// <summary>
    /// A queued email or SMS: what goes to the gateway (To, Body) and the queue's bookkeeping and
    /// callbacks.
    /// </summary>
    public interface INotification
    {
        string[] To { get; set; }
        INotificationBody Body { get; set; }
        string CustomerIdentifier { get; set; }
        NotificationTypesEnum TypeOfMessage { get; set; }
        DateTime QueuedDateTime { get; set; }
        DateTime ProcessedDateTime { get; set; }
        NotificationStatusEnum Status { get; set; }
        Action<INotification, bool, string, HttpStatusCode> SuccessCallback { get; set; }
        Action<INotification, bool, string, HttpStatusCode> FailureCallback { get; set; }
    }
}
