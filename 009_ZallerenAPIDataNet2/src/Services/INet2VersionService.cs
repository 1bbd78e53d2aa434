using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Services
{
    /// <summary>
    /// Service for obtaining the Net2 Server Version
    /// </summary>
    public interface INet2VersionService
    {
        /// <summary>
        /// Gets the Version of the Net2 Server
        /// </summary>
        /// <returns></returns>
        Task<string> GetNet2Version();
    }
}
