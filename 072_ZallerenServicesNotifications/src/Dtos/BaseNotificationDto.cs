using Newtonsoft.Json;
using Zalleren.Services.Notifications.Config;
using Zalleren.Services.Notifications.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;

namespace Zalleren.Services.Notifications.Dtos;

/// <summary>
/// Base for both message kinds; only To and Body go into the JSON, the rest is queue bookkeeping
/// and callbacks.
/// </summary>
public class BaseNotificationDto : INotification
{
    /// <summary>Initializes a new instance of the <see cref="BaseNotificationDto" /> class.</summary>
    public BaseNotificationDto()
    {
    }

    [JsonProperty("to")]
    public string[] To { get; set; }

    [JsonProperty("body")]
    public INotificationBody Body { get; set; }

    [JsonIgnore]
    public string CustomerIdentifier { get; set; }

    [JsonIgnore]
    public NotificationTypesEnum TypeOfMessage { get; set; }

    [JsonIgnore]
    public DateTime QueuedDateTime { get; set; }

    [JsonIgnore]
    public DateTime ProcessedDateTime { get; set; }

    [JsonIgnore]
    public NotificationStatusEnum Status { get; set; }

    [JsonIgnore]
    public Action<INotification, bool, string, HttpStatusCode> SuccessCallback { get; set; }

    [JsonIgnore]
    public Action<INotification, bool, string, HttpStatusCode> FailureCallback { get; set; }

    /// <summary>
    /// Determines whether the specified <see cref="object" />, is equal to this instance.
    /// </summary>
    /// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
    /// <returns><c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.</returns>
    public override bool Equals(object obj)
    {
        if (obj is not BaseNotificationDto objNotification)
        {
            return false;
        }

        // Recipient order is ignored, so {"b","a"} equals {"a","b"}; language, status and type are
        // not compared.
        return To.OrderBy(a => a).ToArray().SequenceEqual(objNotification.To.OrderBy(a => a).ToArray()) &&
               string.Equals(Body.Template, objNotification.Body.Template) &&
               DictionariesEqual(Body.Data, objNotification.Body.Data);
    }

    /// <summary>
    /// Determines whether two dictionaries hold the same keys with equal values.
    /// </summary>
    /// <typeparam name="TKey">The type of the key.</typeparam>
    /// <typeparam name="TValue">The type of the value.</typeparam>
    /// <param name="first">The first.</param>
    /// <param name="second">The second.</param>
    private static bool DictionariesEqual<TKey, TValue>(IDictionary<TKey, TValue> first, IDictionary<TKey, TValue> second)
    {
        // Covers both dictionaries being null, which then count as equal.
        if (ReferenceEquals(first, second))
        {
            return true;
        }

        // A count mismatch ends the check early, so a missing key need only be looked for one way.
        if ((first == null) || (second == null) || (first.Count != second.Count))
        {
            return false;
        }

        var valueComparer = EqualityComparer<TValue>.Default;

        foreach (var kvp in first)
        {
            // The lookup goes through the second dictionary's own key comparer.
            if (!second.TryGetValue(kvp.Key, out var secondValue))
            {
                return false;
            }

            // Values compare with their default equality, so two different arrays holding the same
            // items are unequal.
            if (!valueComparer.Equals(kvp.Value, secondValue))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>Serves as a hash function for a particular type.</summary>
    /// <returns>
    /// A hash code for the current <see cref="T:System.Object"></see>.
    /// </returns>
    public override int GetHashCode()
    {
        // Built from the sorted recipients and the template, so Equals-equal notifications share a
        // hash code.
        unchecked
        {
            var hash = 17;
            foreach (var recipient in To?.OrderBy(a => a) ?? Enumerable.Empty<string>())
            {
                hash = (hash * 31) + (recipient?.GetHashCode() ?? 0);
            }

            hash = (hash * 31) + (Body?.Template?.GetHashCode() ?? 0);
            return hash;
        }
    }
}
