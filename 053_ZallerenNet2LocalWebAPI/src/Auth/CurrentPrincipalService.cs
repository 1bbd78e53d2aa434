/*
 * Reads client and user identifiers from claims on the calling thread's current principal.
 */
namespace Zalleren.Net2.LocalWebApi.Auth
{
    using System;
    using System.Linq;
    using System.Security.Claims;
    using System.Threading;
    using Zalleren.APIData.Net2;

    /// <summary>
    /// CurrentPrincipalService class
    /// </summary>
    public class CurrentPrincipalService : ICurrentPrincipalService
    {
        public string GetClientId()
        {
            // Requires a ClaimsIdentity with a "client" claim; only the first such claim is read.
            return (Thread.CurrentPrincipal.Identity as ClaimsIdentity).Claims.FirstOrDefault(c => c.Type == "client").Value;
        }
        public int? GetUserId()
        {
            var userClaim = (Thread.CurrentPrincipal.Identity as ClaimsIdentity).Claims.FirstOrDefault(c => c.Type == "user");
            // A missing user claim gives null; otherwise the text is parsed, so "42" gives 42.
            return userClaim == null ? (int?)null : Convert.ToInt32(userClaim.Value);
        }
    }
}
