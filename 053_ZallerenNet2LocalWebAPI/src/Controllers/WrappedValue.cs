using Newtonsoft.Json;

namespace Zalleren.Net2.LocalWebAPI.Controllers
{
    /// <summary>
    /// Stands in for an obfuscator-renamed type that IsUserPermittedThroughDoor wraps a value in (a
    /// one-member anonymous type). The real type and its member name are not in the source, so the
    /// value goes out under the obfuscated type's key, "i".
    /// </summary>
    internal sealed class WrappedValue<T>
    {
        public WrappedValue(T value)
        {
            Value = value;
        }

        [JsonProperty("i")]
        public T Value { get; }
    }
}
