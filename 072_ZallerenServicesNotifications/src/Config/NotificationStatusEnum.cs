namespace Zalleren.Services.Notifications.Config;

/// <summary>
/// Pending until the worker has a final answer from the gateway.
/// </summary>
public enum NotificationStatusEnum
{
    Pending,
    SentToProvider,
    Failed
}
