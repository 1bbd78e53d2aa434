using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Services
{
    /// <summary>
    /// Service for querying/triggering lockdowns within the system.
    /// </summary>
    public interface ILockdownService
    {
        /// <summary>
        /// Gets a summary of the lockdowns configured in the system
        /// </summary>
        /// <returns>A collection of lockdowns configured</returns>
        Task<IEnumerable<LockdownSummary>> GetLockdownSummaryAsync();

        /// <summary>
        /// Gets the current system-wide lockdown status
        /// </summary>
        /// <returns>The lockdown status</returns>
        Task<LockdownStatus> GetLockdownStatusAsync();
        
        /// <summary>
        /// Gets a boolean value indicating whether or not lockdown rules exist (for showing links to view/edit lockdowns)
        /// </summary>
        /// <returns>Whether or not lockdown rules exist</returns>
        Task<LockdownRulesExist> LockdownRulesExistAsync();
    }
}
