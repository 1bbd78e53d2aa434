/*
 * Enumerable queue contract whose element type is the generic parameter INotification, not the
 * interface of that name.
 */
using System.Collections.Generic;

namespace Zalleren.Services.Notifications.Interfaces
{
    public interface INotificationQueue<INotification> : IEnumerable<INotification>
    {
        void Enqueue(INotification notification);
        bool TryDequeue(out INotification notification);
    }
}
