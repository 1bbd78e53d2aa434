using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Services
{
    /// <summary>
    /// Service for authorizing access to the RESTful API
    /// </summary>
    public interface IApiAuthorizationService
    {
        /// <summary>
        /// Authorizes an access request using username and password combination
        /// </summary>
        /// <param name="accessRequest"></param>
        /// <returns>An authorization response</returns>
        Task<AuthorizationResponse> RequestApiAccessAsync(AuthorizationRequest accessRequest);

        /// <summary>
        /// Revokes an existing access grant
        /// </summary>
        /// <param name="refreshToken"></param>
        /// <returns></returns>
        Task RevokeApiAccessAsync(string refreshToken);

    }
}
