/*
 * Serves area groups from a shared in-memory MockDataStore, waiting the store's Latency before
 * each answer to simulate a remote data service.
 */
using Zalleren.APIData.Net2.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zalleren.APIData;

namespace Zalleren.APIData.Net2.Mocks
{
    public class MockAreaGroupsService : MockService, IAreaGroupsService
    {
        public MockAreaGroupsService(MockDataStore datastore) : base(datastore) { }

        public async Task<AreaGroup> GetByIdAsync(int? id)
        {
            // A missing id throws before any delay; an empty store also throws, since All is true
            // on no elements.
            if (Datastore.AreaGroups.All(a => a.Id != id))
            {
                throw new DataServiceDataNotFoundException();
            }

            await Task.Delay(Datastore.Latency);

            // SingleOrDefault throws if two groups share the id.
            return await Task.FromResult(Datastore.AreaGroups.SingleOrDefault(u => u.Id.Equals(id)));
        }

        public async Task<IEnumerable<AreaGroup>> GetAllAsync()
        {
            await Task.Delay(Datastore.Latency);
            return await Task.FromResult(Datastore.AreaGroups);
        }
    }
}
