namespace Zalleren.Net2.CommsServer.Interfaces
{
    /// <summary>
    /// Checkpoint Control operations.
    /// </summary>
    public interface ICheckpointControl
    {
        /// <summary>
        /// Updates the access rights of a user.
        /// </summary>
        /// <param name="userid">The user to update.</param>
        /// <param name="preUpdateUserValidAccessLevel">Whether the user had a valid access level before the update.</param>
        void UpdateUserAccessRights(uint userid, bool preUpdateUserValidAccessLevel = false);

        /// <summary>
        /// Brings the checkpoint state up to date after users were changed in bulk (the data
        /// services call it after an image, removal or purge).
        /// </summary>
        void Checkpoint();
    }
}
