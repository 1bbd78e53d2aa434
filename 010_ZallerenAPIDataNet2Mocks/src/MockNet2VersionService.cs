/*
 * Returns the mock store's version string after simulating the store's configured latency.
 */
namespace Zalleren.APIData.Net2.Mocks;

using System.Threading.Tasks;
using Services;

public class MockNet2VersionService(MockDataStore datastore) : MockService(datastore), INet2VersionService
{
    public async Task<string> GetNet2Version()
    {
        // The version is read only after this wait ends.
        await Task.Delay(Datastore.Latency);

        return await Task.FromResult(Datastore.Net2Version);
    }
}
