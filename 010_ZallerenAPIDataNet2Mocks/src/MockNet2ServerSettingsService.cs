/*
 * Mock server settings service that hands back the feature flags and server properties held in the
 * shared MockDataStore.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Zalleren.APIData.Net2.Services;

namespace Zalleren.APIData.Net2.Mocks
{
    public class MockNet2ServerSettingsService : MockService, INet2ServerSettingsService
    {
        public MockNet2ServerSettingsService(MockDataStore datastore) : base(datastore) { }

        public async Task<IDictionary<string, bool>> GetServerFeaturesAsync()
        {
            // Waits the store's configured Latency first, so each call completes only after that
            // delay.
            await Task.Delay(Datastore.Latency);
            return await Task.FromResult(Datastore.Net2ServerFeatures);
        }

        public async Task<ServerProperties> GetServerPropertiesAsync()
        {
            await Task.Delay(Datastore.Latency);
            return await Task.FromResult(Datastore.Net2ServerProperties);
        }
    }
}
