using Zalleren.APIData.Net2.Services;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces
{
    /// <summary>
    /// Data source for this API provides data for various user records store in the Net2 Server
    /// Users could be staff, visitor or departments
    /// </summary>
    public interface IUsersServiceLocal:
        IUsersService,
        IUserImageService,
        IUsersQueryService,
        IQueryDataService<User, int?>,
        IUserTokensService,
        IUserDoorAccessRightsService,
        IUserDepartmentsService,
        ICreateDataService<User, int?>,
        IDeleteUserService,
        IRemoveDataService<User, int?>,
        IUpdateDataService<User, int?>
    {
        /// <summary>
        /// Gets a user with their access permissions (access level elements)
        /// </summary>
        /// <param name="userId">user id</param>
        Task<User> GetUsersWithAccessPermissions(int userId);


        /// <summary>
        /// Checks whether a staff user is allowed to open the door.
        /// </summary>
        /// <param name="userId">int: user id</param>
        /// <param name="acuAddress">int: ACU device address</param>
        /// <returns>bool: if true the user is permitted</returns>
        bool IsUserPermittedThroughDoor(int userId, int acuAddress, int acuSubAddress, System.DateTime datetime);
        /// <summary>
        /// Takes several user ids in one call, next to the removal form below.
        /// </summary>
        Task PurgeMultipleAsync(int[] userIds);
        Task RemoveMultipleAsync(int[] userIds);

        /// <summary>
        /// The forms the Local API's users controller (053) calls: the user lists as arrays, an
        /// update that returns the stored user, a create, and the tokens of a user.
        /// </summary>
        Task<User[]> GetUsersInDepartment(int departmentId);
        Task<User[]> GetUsersInNoDepartment();
        Task<User> UpdateUsers(int id, User user);
        Task<User> PostUser(User user);
        Task<System.Collections.Generic.IEnumerable<UserToken>> GetUserTokensByUserIdAsync(int userId);
    }
}
