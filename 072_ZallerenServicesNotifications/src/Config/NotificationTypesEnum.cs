/*
 * The two kinds of message a notification can be.
 */
namespace Zalleren.Services.Notifications.Config;

public enum NotificationTypesEnum
{
    EMAIL,
    SMS
}
