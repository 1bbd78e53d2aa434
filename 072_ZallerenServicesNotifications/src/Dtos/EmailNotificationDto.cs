using Zalleren.Services.Notifications.Config;

namespace Zalleren.Services.Notifications.Dtos;

/// <summary>
/// Sets the message type at construction so callers never set it.
/// </summary>
public class EmailNotificationDto : BaseNotificationDto
{
    /// <summary>
    /// Initializes a new instance of the <see cref="EmailNotificationDto" /> class.
    /// </summary>
    public EmailNotificationDto() => TypeOfMessage = NotificationTypesEnum.EMAIL;
}
