
/*
 * Base class that keeps a mock data store, set once when a subclass constructs it.
 */
namespace Zalleren.APIData.Net2.Mocks
{
    public class MockService
    {
        protected MockService(MockDataStore datastore)
        {
            Datastore = datastore;
        }

        protected MockDataStore Datastore { get; }
    }
}
