using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Services
{
    /// <summary>
    /// Service for updating access levels
    /// </summary>
    public interface IAccessLevelsUpdateService
    {

        /// <summary>
        /// Updates an access level
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        Task UpdateAsync(AccessLevelDetail item);

        /// <summary>
        /// Takes the summary AccessLevel rather than the AccessLevelDetail used by UpdateAsync.
        /// </summary>
        Task RenameAsync(AccessLevel item);
    }
}
