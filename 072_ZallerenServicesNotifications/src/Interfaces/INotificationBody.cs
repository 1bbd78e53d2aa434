/*
 * Describes notification content as a settable template string, a LanguageIso string and a
 * NotificationDataDictionary.
 */
using Zalleren.Services.Notifications.Classes;

namespace Zalleren.Services.Notifications.Interfaces
{
    public interface INotificationBody
    {
        string Template { get; set; }
        string LanguageIso { get; set; }
        NotificationDataDictionary Data { get; set; }
    }
}
