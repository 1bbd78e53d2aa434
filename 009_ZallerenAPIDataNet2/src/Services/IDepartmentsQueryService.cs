using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Services
{
    /// <summary>
    /// Service for querying departments known by the system.
    /// </summary>
    public interface IDepartmentsQueryService : IQueryDataService<Department, int?>
    {
        /// <summary>
        /// Get the departments of a prescribed user
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        Task<IEnumerable<Department>> GetUsersDepartmentsAsync(int userId);
    }
}
