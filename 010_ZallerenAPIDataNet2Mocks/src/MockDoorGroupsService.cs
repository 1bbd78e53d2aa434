/*
 * Serves door groups from an in-memory mock data store, delaying each result by the store's
 * latency to mimic a remote call.
 */
using System.Collections.Generic;
using System.Linq;
using Zalleren.APIData.Net2.Services;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Mocks
{
    public class MockDoorGroupsService : MockService, IDoorGroupsService
    {
        public MockDoorGroupsService(MockDataStore datastore) : base(datastore) { }

        public async Task<DoorGroup> GetByIdAsync(int? id)
        {
            // An empty store also throws, and the check runs before the delay, so a missing id
            // fails immediately.
            if(Datastore.DoorGroups.All(i => i.Id != id))
            {
                throw new DataServiceDataNotFoundException();
            }

            await Task.Delay(Datastore.Latency);

            // SingleOrDefault throws if two groups share the id.
            return await Task.FromResult(Datastore.DoorGroups.SingleOrDefault(dg => dg.Id.Equals(id)));
        }

        public async Task<IEnumerable<DoorGroup>> GetAllAsync()
        {
            await Task.Delay(Datastore.Latency);
            return await Task.FromResult(Datastore.DoorGroups);
        }
    }
}
