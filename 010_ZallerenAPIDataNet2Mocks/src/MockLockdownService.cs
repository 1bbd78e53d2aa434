using System.Collections.Generic;
using System.Threading.Tasks;
using Zalleren.APIData.Net2.Services;

namespace Zalleren.APIData.Net2.Mocks
{
    /// <summary>
    /// The mock lockdown service.
    /// </summary>
    public class MockLockdownService : MockService, ILockdownService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MockLockdownService"/> class.
        /// </summary>
        /// <param name="datastore">
        /// The datastore.
        /// </param>
        public MockLockdownService(MockDataStore datastore)
            : base(datastore)
        {
        }

        /// <inheritdoc/>
        public async Task<LockdownStatus> GetLockdownStatusAsync()
        {
            // Each call waits Datastore.Latency before answering, so callers see a response time
            // like a real service; every method here reads the latency at call time, so changing
            // it on the datastore affects later calls.
            await Task.Delay(Datastore.Latency);
            return await Task.FromResult(Datastore.LockdownStatus);
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<LockdownSummary>> GetLockdownSummaryAsync()
        {
            await Task.Delay(Datastore.Latency);
            // The stored summary is returned as is, not copied.
            return await Task.FromResult(Datastore.LockdownSummary);
        }

        /// <inheritdoc/>
        public async Task<LockdownRulesExist> LockdownRulesExistAsync()
        {
            await Task.Delay(Datastore.Latency);
            // Both flags are always true regardless of datastore contents, so code under test
            // always sees start and end rules present.
            return await Task.FromResult(new LockdownRulesExist { Activate = true, Deactivate = true });
        }
    }
}
