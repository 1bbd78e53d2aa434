using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Services
{
    /// <summary>
    /// Service for managing User Tokens
    /// </summary>
    public interface IUserTokensService
    {
        /// <summary>
        /// Retrieves collection of user tokens for a user
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        Task<IEnumerable<UserToken>> GetUserTokensAsync(int userId);

        /// <summary>
        /// Gets a user token
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="tokenId"></param>
        /// <returns></returns>
        Task<UserToken> GetUserTokenByTokenIdAsync(int userId, int tokenId);

        /// <summary>
        /// Updates or ADDs a specific user token for a known user.
        /// JSON Body should be the updated UserToken description
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        Task UpdateUserTokenAsync(int userId, UserToken token);

        /// <summary>
        /// Deletes a user token for a given user
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="tokenId"></param>
        /// <returns></returns>
        Task DeleteUserTokenAsync(int userId, int tokenId);

        /// <summary>
        /// Add a token to a user
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        Task<UserToken> AddUserTokenAsync(int userId, UserToken token);
    }
}
