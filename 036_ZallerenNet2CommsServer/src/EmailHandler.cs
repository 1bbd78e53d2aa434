using log4net;
using Microsoft.Extensions.Configuration;
using Zalleren.Net2.Language;
using Zalleren.Net2.Utils;
using Zalleren.Services.Notifications.Classes;
using Zalleren.Services.Notifications.Config;
using Zalleren.Services.Notifications.Interfaces;
using Zalleren.Services.Notifications.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// Owns one notification pipeline per instance; the queue, worker and service are built once
    /// and share one configuration and one cancellation token.
    /// </summary>
    public class EmailHandler
    {
        static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        private readonly INotificationHttpService _notificationHttpService;

        private IServiceAuthentication _serviceAuthentication;
        private NotificationService _notificationService;
        private NotificationQueue<INotification> _notificationQueue;
        private NotificationWorker _NotificationWorker;
        private HttpClient httpClient;

        private CancellationToken CancellationToken => _cancellationTokenSource.Token;

        /// <summary>
        /// Matched against the full culture name, so a region-specific name such as "de-DE" is not
        /// found here and falls through to the two-letter map.
        /// </summary>
        private static readonly HashSet<string> supportedCultures = new HashSet<string>
        {
            "en", "de", "da", "nl", "et", "fi", "fr", "lv", "lt", "nb", "pt", "sv", "es"
        };

        /// <summary>
        /// Maps a two-letter language to the code the service expects; only "no" differs, being
        /// sent as "nb".
        /// </summary>
        private static readonly Dictionary<string, string> languageToCultureMap = new Dictionary<string, string>
        {
            { "en", "en" },
            { "de", "de" },
            { "da", "da" },
            { "nl", "nl" },
            { "et", "et" },
            { "fi", "fi" },
            { "fr", "fr" },
            { "lv", "lv" },
            { "lt", "lt" },
            { "no", "nb" },
            { "nb", "nb" },
            { "pt", "pt" },
            { "sv", "sv" },
            { "es", "es" }
        };



        public EmailHandler()
        {
            IConfiguration config = EmailConfigFactory.CreateConfig();

            httpClient = new HttpClient();

            _serviceAuthentication = new ServiceAuthentication();
            _serviceAuthentication.SetCredentials("YOUR_SECRET_KEY");

            _notificationHttpService = new NotificationHttpService(config, httpClient, _serviceAuthentication);

            // Order matters: the worker takes the queue, and the service takes both, so each must
            // exist before the next is built.
            _notificationQueue = new NotificationQueue<INotification>(config);
            _NotificationWorker = new NotificationWorker(_notificationQueue, config, _notificationHttpService);
            _notificationService = new NotificationService(config, _notificationQueue, _NotificationWorker, CancellationToken);
        }

        /// <summary>
        /// Asynchronously sends an email using the specified template, recipients, and notification data.
        /// </summary>
        /// <param name="templateName">The name of the email template to use.</param>
        /// <param name="notificationData">Dictionary containing key-value pairs for notification data.</param>
        /// <param name="recipients">Array of email addresses to whom the notification is to be sent.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public async Task SendEmailAsync(string templateName, string[] recipients, Dictionary<string, string> notificationData)
        {

            // Copies the caller's pairs into the service's own dictionary type; a null
            // notificationData throws here before anything is queued.
            NotificationDataDictionary notificationDataDict = new NotificationDataDictionary();

            foreach (var kvp in notificationData)
            {
                notificationDataDict.Add(kvp.Key, kvp.Value);
            }

            // The language is resolved at send time from the current UI culture, not when the
            // handler was built.
            await _notificationService.EmailNotification
                .WithCustomerIdentifier(RegistryFunctions.ReadStringFromRegistry("KiHoeF3raph7jieGBru5", "9Jat7tIhransecR7l3mo"))
                .WithLanguageIso(GetLanguageIso())
                .WithTemplate(templateName)
                .WithRecipients(recipients)
                .WithData(notificationDataDict)
                .WithOnSuccess(SuccessAction)
                .WithOnFail(FailAction)
                .SendAsync();

        }

        /// <summary>
        /// Retrieves the ISO language code for the current culture settings.
        /// </summary>
        /// <returns>A string representing the ISO language code for the current culture.</returns>
        private string GetLanguageIso()
        {
            // Any failure reading the culture is logged and swallowed, so a send always gets a
            // language and falls back to "en".
            try
            {
                CultureInfo currentCulture = Lang.GetCulture();

                if (currentCulture != null)
                {
                    // Tries the full name first, then the two-letter name: for "de-DE" the first
                    // check fails and "de" maps to "de"; for a culture whose two-letter name is
                    // "no", the result is "nb".
                    if (supportedCultures.Contains(currentCulture.Name))
                    {
                        _logger.Debug($"Using full culture name: {currentCulture.Name}");
                        return currentCulture.Name;
                    }
                    else if (languageToCultureMap.TryGetValue(currentCulture.TwoLetterISOLanguageName, out string mappedCulture))
                    {
                        _logger.Debug($"Mapped two-letter ISO language name '{currentCulture.TwoLetterISOLanguageName}' to {mappedCulture}");
                        return mappedCulture;
                    }
                    else
                    {
                        _logger.Warn($"Unsupported culture '{currentCulture.Name}' and unmapped two-letter ISO language name '{currentCulture.TwoLetterISOLanguageName}'. Defaulting to 'en'.");
                    }
                }
                else
                {
                    _logger.Warn("Current culture is not set. Defaulting to 'en'.");
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Error retrieving culture settings: {ex.Message}", ex);
            }
            return "en";
        }


        /// <summary>
        /// Handles the actions to be performed when a notification is sent successfully.
        /// </summary>
        /// <param name="notification">The notification object.</param>
        /// <param name="success">Indicates whether the notification was sent successfully.</param>
        /// <param name="message">The message associated with the notification.</param>
        /// <param name="statusCode">The HTTP status code of the notification response.</param>
        private void SuccessAction(INotification notification, bool success, string message, System.Net.HttpStatusCode statusCode)
        {
            string notificationType = Enum.GetName(typeof(NotificationTypesEnum), (int)notification.TypeOfMessage);
            DateTime notificationTime = notification.QueuedDateTime;
            // Only the time of day of queuing is logged; the date is dropped.
            TimeSpan timeToSendNotification = notificationTime.TimeOfDay;

            string statusText = success ? "successful" : "unsuccessful";

            _logger.Info(timeToSendNotification + " - " + statusText + " - send notification of type '" + notificationType + "' - " + message);
        }

        /// <summary>
        /// Handles the actions to be performed when a notification fails to send.
        /// </summary>
        /// <param name="notification">The notification object.</param>
        /// <param name="success">Indicates whether the notification was sent successfully.</param>
        /// <param name="message">The message associated with the notification.</param>
        /// <param name="statusCode">The HTTP status code of the notification response.</param>
        private void FailAction(INotification notification, bool success, string message, System.Net.HttpStatusCode statusCode)
        {

            string notificationType = Enum.GetName(typeof(NotificationTypesEnum), (int)notification.TypeOfMessage);
            DateTime notificatioTime = notification.QueuedDateTime;
            TimeSpan timeToSendNotification = notificatioTime.TimeOfDay;

            string statusText = success ? "successful" : "unsuccessful";

            // Resolved again when the failure is reported, so it reflects the culture at that
            // moment, which may differ from the one used for the send.
            string language = GetLanguageIso();

            _logger.Info((timeToSendNotification + " - " + statusText + " - fail to send notification of type '" + notificationType + "' - " + message + " - " + language));

        }

        /// <summary>
        /// Obscures the email address by masking certain parts.
        /// </summary>
        /// <param name="email">The email address to be obscured.</param>
        /// <returns>The obscured email address.</returns>
        public string ObscureEmail(string email)
        {
            string obscuredEmail = "";

            // The address must contain '@'; the local part is everything before the first '@' and
            // the domain is the text up to the next '@'.
            var parts = email.Split('@');
            var localPart = parts[0];
            var domainPart = parts[1];

            // The first and last characters are kept, and any digit between them becomes "4", so
            // "ab12cd" becomes "ab44cd".
            for (int i = 0; i < localPart.Length; i++)
            {
                char c = localPart[i];
                if (i == 0 || i == localPart.Length - 1)
                {
                    obscuredEmail += c;
                }
                else
                {
                    if (char.IsDigit(c))
                    {
                        obscuredEmail += "4";
                    }
                    else
                    {
                        obscuredEmail += c;
                    }
                }
            }

            // Only the first and last dot-separated sections are kept; for "mail.example.com" the
            // result is "m***.com" and the middle section is dropped.
            var domainSections = domainPart.Split('.');
            var domainName = domainSections[0];
            var tld = domainSections.Length > 1 ? domainSections[domainSections.Length - 1] : "";

            // An empty domain name yields an empty string, leaving just "." and the TLD after the
            // '@'.
            var firstLetterOfDomain = domainName.Length > 0 ? domainName[0] + new string('*', domainName.Length - 1) : "";

            return obscuredEmail + "@" + firstLetterOfDomain + "." + tld;
        }

    }
}
