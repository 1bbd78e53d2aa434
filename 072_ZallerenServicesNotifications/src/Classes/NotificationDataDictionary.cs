using System.Collections.Generic;
using Zalleren.Services.Notifications.Exceptions;

namespace Zalleren.Services.Notifications.Classes;

/// <summary>
/// Notification Data Dictionary class
/// All keys in notification data must be in lowercase
/// When writing data we should make all keys in the dictionary lowercase
/// </summary>
/// <seealso cref="System.Collections.Generic.Dictionary{System.String, System.Object}" />
public class NotificationDataDictionary : Dictionary<string, object>
{
    /// <summary>
    /// Adds the specified key.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <param name="value">The value.</param>
    public new void Add(string key, string value)
    {
        // String values go through this lowercasing Add; other values use the object overload below.
        base.Add(key.ToLower(), value);
    }

    /// <summary>
    /// Adds the specified key with a value of any type.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <param name="value">The value.</param>
    public new void Add(string key, object value)
    {
        base.Add(key.ToLower(), value);
    }

    /// <summary>
    /// Determines whether the specified key contains key.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <returns>
    ///   <c>true</c> if the specified key contains key; otherwise, <c>false</c>.
    /// </returns>
    public new bool ContainsKey(string key)
    {
        // Lowercases the key before the lookup, so "Name" finds "name"; a null key throws on
        // ToLower.
        return base.ContainsKey(key.ToLower());
    }

    /// <summary>
    /// Gets or sets the <see cref="System.Object"/> with the specified key.
    /// </summary>
    /// <value>
    /// The <see cref="System.Object"/>.
    /// </value>
    /// <param name="key">The key.</param>
    public new object this[string key]
    {
        // Lookups use the current culture's ToLower, so the same key can map differently under
        // different cultures.
        get => base[key.ToLower()];
        set => base[key.ToLower()] = value;
    }

    /// <summary>
    /// Removes the specified key.
    /// </summary>
    /// <param name="key">The key.</param>
    public new bool Remove(string key)
    {
        return base.Remove(key.ToLower());
    }

    /// <summary>
    /// Tries the get value.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <param name="value">The value.</param>
    public new object TryGetValue(string key, out object value)
    {
        // Lowercases the key; a missing key sets value to null and returns false.
        return base.TryGetValue(key.ToLower(), out value);
    }
}
