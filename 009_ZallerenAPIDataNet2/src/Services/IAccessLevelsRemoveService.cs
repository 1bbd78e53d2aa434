using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Services
{
    /// <summary>
    /// Service for removing access levels
    /// </summary>
    public interface IAccessLevelsRemoveService
    {
        /// <summary>
        /// Remove an access level
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task RemoveAsync(int id);
    }
}
