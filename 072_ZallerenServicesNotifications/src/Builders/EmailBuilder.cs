/*
 * Builds email notifications; only the recipient check differs from the shared builder.
 */
using System;
using System.Net.Mail;
using Microsoft.Extensions.Configuration;
using Zalleren.Services.Notifications.Dtos;
using Zalleren.Services.Notifications.Exceptions;
using Zalleren.Services.Notifications.Interfaces;

namespace Zalleren.Services.Notifications.Builders;

public class EmailBuilder : BaseBuilder<EmailNotificationDto>, IEmailBuilder
{
    public EmailBuilder(INotificationService notificationService, IConfiguration configuration)
        : base(notificationService, configuration)
    {
    }

    /// <summary>
    /// Each recipient must be a plain email address (no display name).
    /// </summary>
    protected override void ValidateRecipient(string recipient)
    {
        try
        {
            if (new MailAddress(recipient).Address == recipient)
                return;
        }
        catch (Exception)
        {
        }

        throw new InvalidRecipientException(recipient);
    }
}
