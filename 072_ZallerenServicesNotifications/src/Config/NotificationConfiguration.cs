/*
 * Exposes the classic .NET Framework appSettings through the Microsoft.Extensions IConfiguration
 * interface. The constructor copies every appSettings entry into an in-memory configuration root,
 * and both the indexer and GetSection then answer from that root.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Primitives;
using Zalleren.Services.Notifications.Exceptions;

namespace Zalleren.Services.Notifications.Config;

/// <summary>
/// Notification configuration.
/// </summary>
/// <seealso cref="Microsoft.Extensions.Configuration.IConfiguration" />
public class NotificationConfiguration : IConfiguration
{
    private readonly IConfigurationRoot _jsonConfig;

    /// <summary>
    /// Initializes a new instance of the <see cref="NotificationConfiguration" /> class from the application settings.
    /// </summary>
    public NotificationConfiguration()
    {
        var builder = new Microsoft.Extensions.Configuration.ConfigurationBuilder();
        NameValueCollection appSettings = ConfigurationManager.AppSettings;

        // Each key gets its own in-memory source, and a colon in a key such as
        // Notification:Queue:Capacity becomes a section path, so GetSection("Notification:Queue")
        // can reach it.
        foreach (var key in appSettings.AllKeys)
        {
            builder.AddInMemoryCollection(new Dictionary<string, string> { { key, appSettings[key] } });
        }

        // The values are copied once here, so later changes to appSettings are not seen.
        _jsonConfig = builder.Build();
    }

    /// <summary>
    /// Get configuration property base on given key value
    /// </summary>
    public string this[string key]
    {
        get => GetValue(key);
        set => throw new NotImplementedException(nameof(value));
    }

    IEnumerable<IConfigurationSection> IConfiguration.GetChildren()
    {
        throw new NotImplementedException();
    }

    IChangeToken IConfiguration.GetReloadToken()
    {
        throw new NotImplementedException();
    }

    IConfigurationSection IConfiguration.GetSection(string key) => _jsonConfig.GetSection(key);

    /// <summary>
    /// Returns null for a missing key, which NotificationQueue's int.TryParse turns into its
    /// default capacity of 10.
    /// </summary>
    private string GetValue(string key) => _jsonConfig[key];
}
