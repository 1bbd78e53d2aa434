using System.Threading.Tasks;
using Zalleren.APIData.Net2.Services;

namespace Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces
{
    /// <summary>
    /// Access levels of the Local API: the cloud access-level service plus adding a new level.
    /// </summary>
    public interface IAccessLevelsServiceLocal : IAccessLevelsService
    {
        Task<AccessLevelDetail> AddNewAccessLevelAsync(AccessLevelDetail accessLevelDetail);
    }
}
