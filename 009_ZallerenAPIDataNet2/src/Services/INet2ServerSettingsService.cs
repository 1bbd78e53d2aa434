using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Services
{
    /// <summary>
    /// Service for querying Net2 server settings.
    /// </summary>
    public interface INet2ServerSettingsService
    {
        /// <summary>
        /// Gets a collection of server features and whether or not they're enabled.
        /// </summary>
        /// <returns>The server features</returns>
        Task<IDictionary<string, bool>> GetServerFeaturesAsync();

        /// <summary>
        /// Gets the a set of server properties
        /// </summary>
        /// <returns></returns>
        Task<ServerProperties> GetServerPropertiesAsync();
    }
}
