/*
 * Contract for recording one system event against a user id, with a type, a subtype and free-text
 * detail.
 */
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Services
{
    public interface IEventWriterService
    {
        /// <summary>
        /// Type and subtype are separate enums, so any pairing of their values is accepted.
        /// </summary>
        Task AddNewSystemEvent(int userId, SystemEventTypes eventType, SystemEventSubTypes subEventType, string eventDetail);
    }
}
