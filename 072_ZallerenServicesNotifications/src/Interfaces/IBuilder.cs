using System;
using System.Net;
using System.Threading.Tasks;
using Zalleren.Services.Notifications.Classes;

namespace Zalleren.Services.Notifications.Interfaces
{
    /// <summary>
    /// What both message kinds share; each With call returns the builder for chaining and
    /// SendAsync checks the message and queues it.
    /// </summary>
    public interface IBuilder
    {
        IBuilder WithCustomerIdentifier(string customerIdentifier);
        IBuilder WithLanguageIso(string languageIso);
        IBuilder WithTemplate(string template);
        IBuilder WithRecipients(string[] recipients);
        IBuilder WithData(NotificationDataDictionary data);
        IBuilder WithOnSuccess(Action<INotification, bool, string, HttpStatusCode> onSuccess);
        IBuilder WithOnFail(Action<INotification, bool, string, HttpStatusCode> onFail);
        Task<bool> SendAsync();
    }
}
