using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Services
{
    /// <summary>
    /// Service for querying Roll Call reports
    /// </summary>
    public interface IRollCallReportsService : IRollCallReportsQueryService, IQueryDataService<RollCallReport, int?>, ICreateDataService<RollCallReport, int?>
    {
        /// <summary>
        /// Add a mark safe record
        /// </summary>
        /// <param name="rollCallReportId"></param>
        /// <param name="userId"></param>
        /// <param name="safeUser"></param>
        /// <returns></returns>
        Task<RollCallReportSafeUser> AddSafeUserRecordAsync(int rollCallReportId, int userId, RollCallReportSafeUser safeUser);

        /// <summary>
        /// Delete a mark safe record
        /// </summary>
        /// <param name="rollCallReportId"></param>
        /// <param name="userId"></param>
        /// <param name="markedSafeByUserId"></param>
        /// <returns></returns>
        Task DeleteSafeUserRecordAsync(int rollCallReportId, int userId, int markedSafeByUserId);

        /// <summary>
        /// Get's a list of muster points for the prescribed Roll Call Report
        /// </summary>
        /// <param name="rollCallReportId"></param>
        /// <returns></returns>
        Task<IEnumerable<MusterPoint>> GetRollCallReportMusterPoints(int rollCallReportId);
    }
}
