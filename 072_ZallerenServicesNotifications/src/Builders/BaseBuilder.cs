/*
 * Holds the values the email and SMS builders share. The With methods only store a value and
 * return the same builder, so one instance is set up by chaining and then sent. SendAsync checks
 * the fields in a fixed order, then lets the subclass check each recipient. It builds a TDto with
 * a copy of the recipient array, lets the subclass add its own fields through Fill, and passes the
 * result to INotificationService.AddToQueueAsync, whose task it returns.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Zalleren.Services.Notifications.Classes;
using Zalleren.Services.Notifications.Config;
using Zalleren.Services.Notifications.Dtos;
using Zalleren.Services.Notifications.Exceptions;
using Zalleren.Services.Notifications.Interfaces;

namespace Zalleren.Services.Notifications.Builders;

/// <summary>
/// Collects what both message kinds share; SendAsync checks it, fills the kind's DTO and hands it
/// to the service's queue.
/// </summary>
public abstract class BaseBuilder<TDto> : IBuilder where TDto : BaseNotificationDto, new()
{
    private readonly INotificationService _notificationService;
    private readonly IConfiguration _configuration;

    /// <summary>
    /// These stay null until the matching With call. SendAsync requires all of them except the two
    /// callbacks, which may stay null.
    /// </summary>
    protected string CustomerIdentifier;
    protected string LanguageIso;
    protected string Template;
    protected string[] Recipients;
    protected NotificationDataDictionary Data;
    protected Action<INotification, bool, string, HttpStatusCode> OnSuccess;
    protected Action<INotification, bool, string, HttpStatusCode> OnFail;

    protected BaseBuilder(INotificationService notificationService, IConfiguration configuration)
    {
        _notificationService = notificationService;
        _configuration = configuration;
    }

    public IBuilder WithCustomerIdentifier(string customerIdentifier) { CustomerIdentifier = customerIdentifier; return this; }
    public IBuilder WithLanguageIso(string languageIso) { LanguageIso = languageIso; return this; }
    public IBuilder WithTemplate(string template) { Template = template; return this; }
    public IBuilder WithRecipients(string[] recipients) { Recipients = recipients; return this; }
    public IBuilder WithData(NotificationDataDictionary data) { Data = data; return this; }
    public IBuilder WithOnSuccess(Action<INotification, bool, string, HttpStatusCode> onSuccess) { OnSuccess = onSuccess; return this; }
    public IBuilder WithOnFail(Action<INotification, bool, string, HttpStatusCode> onFail) { OnFail = onFail; return this; }

    /// <summary>
    /// Throws the matching Missing*/TooMany*/Invalid* exception before anything is queued.
    /// </summary>
    public Task<bool> SendAsync()
    {
        // The checks run in this order, so a builder missing several values reports the customer
        // identifier first; text that is only whitespace counts as missing.
        if (string.IsNullOrWhiteSpace(CustomerIdentifier))
            throw new MissingCustomerIdentifierException();
        if (string.IsNullOrWhiteSpace(Template))
            throw new MissingTemplateException();
        if (string.IsNullOrWhiteSpace(LanguageIso))
            throw new MissingLanguageConfigurationException();
        if (Data == null)
            throw new MissingDataException();
        if (Recipients == null || Recipients.Length == 0)
            throw new MissingRecipientsException();
        // The limit applies only where it is configured.
        if (int.TryParse(_configuration[ConfigurationKeys.MaxRecipients], out var maxRecipients) && Recipients.Length > maxRecipients)
            throw new TooManyRecipientsException();
        // The first invalid recipient throws, so nothing is queued and later recipients are not
        // checked.
        foreach (var recipient in Recipients)
            ValidateRecipient(recipient);

        // Recipients.ToArray copies the array, so changing the caller's array after SendAsync does
        // not change the queued message.
        var notification = new TDto
        {
            To = Recipients.ToArray(),
            Body = new BaseNotificationBodyDto { Template = Template, LanguageIso = LanguageIso, Data = Data },
            CustomerIdentifier = CustomerIdentifier,
            SuccessCallback = OnSuccess,
            FailureCallback = OnFail
        };
        // Fill runs after the shared fields are set, so a subclass sees them and can add its own
        // fields.
        Fill(notification);

        return _notificationService.AddToQueueAsync(notification);
    }

    protected abstract void ValidateRecipient(string recipient);

    /// <summary>
    /// By default nothing is added; EmailBuilder keeps this default.
    /// </summary>
    protected virtual void Fill(TDto notification) { }
}
