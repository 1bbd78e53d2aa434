using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Services
{
    /// <summary>
    /// Service for querying distinct Net2 entities.
    /// </summary>
    public interface IReportsQueryService : IQueryDataService<Report, int?>
    {
        /// <summary>
        /// Obtains a collection of the reports available to the user authenticated
        /// </summary>
        /// <param name="groupId">The ID of the group that the reports should be limited to</param>
        /// <returns>Collection of Report</returns>
        Task<IEnumerable<Report>> GetAllAsync(int? groupId = null);

        /// <summary>
        /// Gets the report results for a specified domain object
        /// </summary>
        /// <param name="id"></param>
        /// <param name="offset"></param>
        /// <param name="limit"></param>
        /// <returns></returns>
        Task<IEnumerable<IEnumerable<string>>> GetReportItemsByIdAsync(int id, int offset, int limit);
    }
}
