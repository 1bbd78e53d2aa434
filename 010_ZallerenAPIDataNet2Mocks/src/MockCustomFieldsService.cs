/*
 * Serves custom field names from a shared mock data store, first waiting the store's latency to
 * mimic a remote call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zalleren.APIData.Net2.Services;

namespace Zalleren.APIData.Net2.Mocks
{
    public class MockCustomFieldsService : MockService, ICustomFieldsService
    {
        public MockCustomFieldsService(MockDataStore datastore) : base(datastore)
        {
        }

        public async Task<CustomFieldName> GetByIdAsync(int? id)
        {
            await Task.Delay(Datastore.Latency);

            // A missing id raises the not-found exception instead of returning null, so the
            // default from SingleOrDefault below is never reached.
            if (Datastore.CustomFieldNames.All(c => c.Id != id))
            {
                throw new DataServiceDataNotFoundException();
            }

            // SingleOrDefault throws if two entries share this id.
            return await Task.FromResult(Datastore.CustomFieldNames.SingleOrDefault(u => u.Id.Equals(id)));
        }

        public async Task<IEnumerable<CustomFieldName>> GetAllAsync()
        {
            await Task.Delay(Datastore.Latency);

            return await Task.FromResult(Datastore.CustomFieldNames);
        }
    }
}
