/*
 * Serves the API version history from a single GET endpoint under the versions route prefix.
 */
using System.Web.Http;
using Zalleren.Net2.LocalWebApi.Constants;
using Zalleren.Net2.LocalWebApi.Models;

namespace Zalleren.Net2.LocalWebAPI.Controllers
{
    /// <summary>
    ///     Manages the API versions
    /// </summary>
    [RoutePrefix(RoutePrefixes.Versions)]
    public class VersionsController : ApiController
    {
        [HttpGet]
        [Route(Routes.Versions.GetVersions)]
        public IHttpActionResult GetVersions()
        {
            // Replies 200 with whatever ApiVersion.History returns for the argument 1.
            return Ok(ApiVersion.History(1));
        }
    }
}
