/*
 * Extends the shared Net2 server settings contract with awaited calls for the current version, the
 * product type and the version history as strings.
 */
using Zalleren.APIData.Net2.Services;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces
{
    public interface IServerSettingsLocal :
        INet2ServerSettingsService
    {
        Task<string> GetCurrentVersionAsync();
        Task<string> GetProductTypeAsync();
        Task<IEnumerable<string>> GetVersionHistoryAsync();
    }
}
