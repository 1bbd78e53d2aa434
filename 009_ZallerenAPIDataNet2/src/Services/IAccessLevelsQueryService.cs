using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Services
{
    /// <summary>
    /// Service for querying access levels
    /// </summary>
    public interface IAccessLevelsQueryService
    {
        /// <summary>
        /// Get all access levels in the system
        /// </summary>
        /// <returns>Collection of access levels</returns>
        Task<IEnumerable<AccessLevel>> GetAllAsync();

        /// <summary>
        /// Get a specific access level by its ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<AccessLevel> GetByIdAsync(int id);

        ///<summary>
        ///Get the details of a specific access level
        ///</summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<AccessLevelDetail> GetAccessLevelDetailAsync(int id);

        /// <summary>
        /// Get what areas are active for the users prescribed in this project.
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<ActiveArea>> GetActiveAreasAsync();
    }
}
