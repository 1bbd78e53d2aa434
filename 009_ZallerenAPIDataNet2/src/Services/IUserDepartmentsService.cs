using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Services
{
    /// <summary>
    /// Service for use in managing User Departments
    /// </summary>
    public interface IUserDepartmentsService
    {
        /// <summary>
        /// Assign a user department
        /// </summary>
        /// <param name="userId">The User ID</param>
        /// <param name="departments">The department to be assigned</param>
        /// <returns></returns>
        Task UpdateUserDepartmentsAsync(int userId, Department departments);

        /// <summary>
        /// Delete the user department
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        Task DeleteUserDepartmentAsync(int userId);
    }
}
