/*
 * Keeps a per-async-flow copy of a string dictionary in a static AsyncLocal, so values set by
 * CreateContextStore are seen by code awaited or started after it in that flow. GetValue returns
 * null when no store was created or the key is absent.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Zalleren.Comms
{
    /// <inheritdoc cref="IServiceContextProvider" />
    /// <inheritdoc cref="IServiceContextCreator" />
    public class ServiceContext : IServiceContextProvider, IServiceContextCreator
    {
        private static readonly AsyncLocal<ConcurrentDictionary<string, string>> ContextStore 
            = new AsyncLocal<ConcurrentDictionary<string, string>>();

        /// <inheritdoc />
        public string GetValue(string key)
        {
            string value = null;

            ContextStore.Value?.TryGetValue(key, out value);

            return value;
        }

        /// <inheritdoc />
        public void CreateContextStore(IDictionary<string, string> store)
        {
            ContextStore.Value = new ConcurrentDictionary<string, string>(store);
        }
    }
}
