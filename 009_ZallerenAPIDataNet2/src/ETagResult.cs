/*
 * Pairs a value of any reference type with its ETag string.
 */
using Newtonsoft.Json;

namespace Zalleren.APIData.Net2
{
    public class ETagResult<T> where T : class
    {
        public T Value { get; set; }

        public string ETag { get; set; }

        /// <summary>
        /// Kept out of the JSON because it is computed: it is true exactly when Value is non-null.
        /// </summary>
        [JsonIgnore]
        public bool HasChanged { get { return Value != null; } }
    }
}
