/*
 * Exposes email and SMS builders, plus an async method that queues a notification and returns a
 * bool result.
 */
using System.Threading.Tasks;

namespace Zalleren.Services.Notifications.Interfaces
{
    public interface INotificationService
    {
        IEmailBuilder EmailNotification { get; }
        ISmsBuilder SMSNotification { get; }

        Task<bool> AddToQueueAsync(INotification notification);
    }
}
