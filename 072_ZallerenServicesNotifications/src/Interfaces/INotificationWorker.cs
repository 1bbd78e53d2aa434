/*
 * Worker contract: start it asynchronously with a cancellation token, then ask whether it is
 * running.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Zalleren.Services.Notifications.Interfaces
{
    public interface  INotificationWorker
    {
        bool IsWorkerRunning();
        Task StartNotificationWorker(CancellationToken cancellationToken);
    }
}
