using Newtonsoft.Json;
using Zalleren.Services.Notifications.Config;
using System.Collections.Generic;

namespace Zalleren.Services.Notifications.Dtos;

/// <summary>
/// Sets the message type to SMS; adds the country code and provider settings to the JSON.
/// </summary>
public class SmsNotificationDto : BaseNotificationDto
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SmsNotificationDto" /> class.
    /// </summary>
    public SmsNotificationDto() => TypeOfMessage = NotificationTypesEnum.SMS;

    [JsonProperty("ToCountryCode")]
    public string ToCountryCode { get; set; }

    /// <summary>
    /// Serialized under the key "Provider", with the same casing as the property name.
    /// </summary>
    [JsonProperty("Provider")]
    public Dictionary<string, string> Provider { get; set; }
}
