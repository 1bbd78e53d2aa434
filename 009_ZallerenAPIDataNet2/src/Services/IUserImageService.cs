using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Services
{
    /// <summary>
    /// Service for obtaining User Photo.
    /// </summary>
    public interface IUserImageService
    {
        /// <summary>
        /// Gets the User Profile Image if it's been updated.
        /// </summary>
        /// <param name="userId">Unique Identifier for the user.</param>
        /// <param name="etag"></param>
        /// <returns></returns>
        Task<ETagResult<ImageData>> GetUserImageAsync(int userId, string etag);

        /// <summary>
        /// Sets a User Profile Image
        /// </summary>
        /// <param name="userId">Unique identifier for the user.</param>
        /// <param name="imageData"></param>
        /// <returns></returns>
        Task<ETagResult<ImageData>> SetUserImageAsync(int userId, ImageData imageData);

        /// <summary>
        /// Deletes a User Profile Image
        /// </summary>
        /// <param name="userId">Unique Identifier for the user.</param>
        /// <returns></returns>
        Task DeleteUserImageAsync(int userId);
    }
}
