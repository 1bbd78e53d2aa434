using Zalleren.APIData.Net2.Notifications;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Services
{
    /// <summary>
    /// Service for querying rollcall reports.
    /// </summary>
    public interface IRollCallReportsQueryService : IQueryDataService<RollCallReport, int?>
    {
        /// <summary>
        /// Get a summary of all users included in a given roll call report.
        /// </summary>
        /// <param name="rollCallReportId"></param>
        /// <returns></returns>
        Task<IEnumerable<RollCallReportItem>> GetRollCallReportItems(int rollCallReportId);

        /// <summary>
        /// Get the summary of a prescribed user in a given roll call report.
        /// </summary>
        /// <param name="rollCallReportId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        Task<RollCallReportItem> GetRollCallReportItem(int rollCallReportId, int userId);
    }
}
