/*
 * Subclasses Web API's AuthorizeAttribute without overriding anything, so the base authorization
 * checks apply unchanged.
 */
namespace Zalleren.Net2.LocalWebApi.Auth
{
    using System.Security.Claims;
    using System.Security.Principal;
    using System.Web.Http;
    using System.Web.Http.Controllers;

    public class LocalWebApiAuthorizeAttribute : AuthorizeAttribute
    {
        public LocalWebApiAuthorizeAttribute()
        {
        }
    }
}
