using System.Collections.Concurrent;
using Microsoft.Extensions.Configuration;
using Zalleren.Services.Notifications.Exceptions;
using INotification = Zalleren.Services.Notifications.Interfaces.INotification;

namespace Zalleren.Services.Notifications.Classes;

/// <summary>
/// A thread safe class that stores INotifications
/// </summary>
/// <seealso cref="System.Collections.Concurrent.ConcurrentQueue{Zalleren.Services.Notifications.Interfaces.INotification}" />
/// <seealso cref="Zalleren.Services.Notifications.Interfaces.INotificationQueue" />
public class NotificationQueue<T> : ConcurrentQueue<T>, Interfaces.INotificationQueue<T>
{
    /// <summary>
    /// The capacity
    /// </summary>
    private readonly int _capacity;

    /// <summary>
    /// Initializes a new instance of the <see cref="NotificationQueue" /> class.
    /// </summary>
    /// <param name="configuration">The configuration.</param>
    public NotificationQueue(IConfiguration configuration)
    {
        // A missing or non-numeric setting falls back to 10; zero or a negative value makes every
        // Enqueue throw.
        if (!int.TryParse(configuration["Notification:Queue:Capacity"], out _capacity))
        {
            _capacity = 10;
        }
    }

    /// <summary>
    /// Adds the specified item.
    /// </summary>
    /// <param name="item">The item.</param>
    /// <exception cref="Zalleren.Services.Notifications.Exceptions.QueueCapacityReachedException"></exception>
    public new void Enqueue(T item)
    {
        // The check and the add are separate steps, so concurrent callers can push Count past the
        // capacity.
        if (Count >= _capacity)
        {
            throw new QueueCapacityReachedException();
        }

        // Calls made through a ConcurrentQueue reference bypass this capacity check, because the
        // method hides rather than overrides.
        base.Enqueue(item);
    }

    /// <summary>
    /// Exposes the inherited dequeue through the interface.
    /// </summary>
    bool Interfaces.INotificationQueue<T>.TryDequeue(out T notification)
    {
        return base.TryDequeue(out notification);
    }
}
