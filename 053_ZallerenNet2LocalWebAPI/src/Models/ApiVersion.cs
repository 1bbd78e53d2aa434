namespace Zalleren.Net2.LocalWebApi.Models
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// One version of the Local Web API and the route prefix its controllers use (api/v1/...).
    /// </summary>
    public class ApiVersion
    {
        public int Version { get; set; }

        public string Prefix { get; set; }

        /// <summary>
        /// Every version from 1 up to and including <paramref name="currentVersion"/>.
        /// </summary>
        public static IEnumerable<ApiVersion> History(int currentVersion)
        {
            return Enumerable.Range(1, currentVersion).Select(v => new ApiVersion { Version = v, Prefix = $"api/v{v}" }).ToList();
        }
    }
}
