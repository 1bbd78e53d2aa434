using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Net2Server
{
    /// <summary>
    /// The IUsersServiceLocal members the Local API's users controller (053) calls under the names
    /// of its version, joined to the members of this class that do the work (GetUsersInDepartment and
    /// GetUsersNotInDepartments in Net2ServerUsersService.SimpleSqlCalls.cs are the other versions of the lists).
    /// </summary>
    public partial class Net2ServerUsersService
    {
        /// <inheritdoc />
        public async Task<User[]> GetUsersInDepartment(int departmentId) => (await GetUsersInDepartmentAsync(departmentId)).ToArray();

        /// <inheritdoc />
        public async Task<User[]> GetUsersInNoDepartment() => (await GetUsersInNoDepartmentAsync()).ToArray();

        /// <inheritdoc />
        public async Task<User> UpdateUsers(int id, User user)
        {
            await UpdateAsync(id, user);
            return await GetByIdAsync(id);
        }

        /// <inheritdoc />
        public Task<User> PostUser(User user) => AddUser(user);

        /// <inheritdoc />
        public Task<IEnumerable<UserToken>> GetUserTokensByUserIdAsync(int userId) => GetUserTokensAsync(userId);
    }
}
