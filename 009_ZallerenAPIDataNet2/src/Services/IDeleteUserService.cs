using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Services
{
    /// <summary>
    /// Service for deleting Net2 User
    /// </summary>
    public interface IDeleteUserService : IRemoveDataService<User, int?>
    {
        /// <summary>
        /// Deletes a user and their events from the Net2 system.
        /// </summary>
        /// <param name="userId">The ID of the user to delete</param>
        /// <returns></returns>
        Task PurgeAsync(int userId);
    }
}
