using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Services
{
    /// <summary>
    /// Service for querying Net2 Users
    /// </summary>
    public interface IUsersQueryService : IQueryDataService<User, int?>
    {
        /// <summary>
        /// Gathers all information about a user based on their Net2 ID
        /// </summary>
        /// <param name="userId">The unique identifier of the user</param>
        /// <returns>The users information from a sequenced API call</returns>
        Task<UserFull> GetFullUserInformation(int userId);

        /// <summary>
        /// Gets all users in a prescribed department
        /// </summary>
        /// <param name="departmentId"></param>
        /// <returns></returns>
        Task<IEnumerable<User>> GetUsersInDepartmentAsync(int departmentId);

        /// <summary>
        /// Gets all users in no department
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<User>> GetUsersInNoDepartmentAsync();

        /// <summary>
        /// Gets all BasicUser data.
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<User>> GetAllUsersSummaryInfoAsync();
    }
}
