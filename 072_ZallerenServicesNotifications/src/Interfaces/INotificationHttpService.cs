using System.Net;
using System.Threading.Tasks;

namespace Zalleren.Services.Notifications.Interfaces
{
    public interface INotificationHttpService
    {
        /// <summary>
        /// Sends the notification via HTTP.
        /// </summary>
        /// <param name="notification">The notification instance.</param>
        Task<(bool sent, string message, HttpStatusCode httpResponseCode)> SendNotification(INotification notification);
    }
}
