/*
 * Adds to RollCallReportSafeUser a user id that Json.NET neither writes nor reads.
 */
using Newtonsoft.Json;

namespace Zalleren.APIData.Net2.Net2Server
{
    internal class RollCallReportSafeUserEx : RollCallReportSafeUser
    {
        // User Id
        [JsonIgnore] public int UserId
        {
            get; set;
        }

    }
}
