using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Services
{
    /// <summary>
    /// Service for reading/manipulating user door access rights.
    /// </summary>
    public interface IUserDoorAccessRightsService
    {
        /// <summary>
        /// Gets information on what access level the user has within what door
        /// </summary>
        /// <param name="userId"></param>
        /// <returns>The user's permission set for doors</returns>
        Task<DoorAccessPermissionSet> GetDoorAccessPermissionsByUser(int userId);

        /// <summary>
        /// Update a specific user's door access permissions.
        /// </summary>
        /// <param name="permissions">The complete desired set of door access permissions for the user.</param>
        /// <param name="userId"></param>
        /// <returns></returns>
        Task UpdateUserDoorAccessPermissions(int userId, DoorAccessPermissionSet permissions);
    }
}
