/*
 * Carries a notification's template, language code and data. JsonProperty fixes the camel-case
 * JSON names, and Data uses NotificationDataDictionary, whose own Add and indexer lowercase keys.
 */
using Newtonsoft.Json;
using Zalleren.Services.Notifications.Classes;
using Zalleren.Services.Notifications.Interfaces;

namespace Zalleren.Services.Notifications.Dtos;

public class BaseNotificationBodyDto : INotificationBody
{
    [JsonProperty("template")]
    public string Template { get; set; }

    [JsonProperty("languageIso")]
    public string LanguageIso { get; set; }

    [JsonProperty("data")]
    public NotificationDataDictionary Data { get; set; }
}
