using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Services
{
    /// <summary>
    /// Service for creating and modifying access levels
    /// </summary>
    public interface IAccessLevelsCreateService
    {
        /// <summary>
        /// Add an access level
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        Task<AccessLevelDetail> AddAsync(AccessLevelDetail item);
    }
}
