using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Services
{
    /// <summary>
    /// Service for querying Access points known by the system.
    /// </summary>
    public interface IDoorsQueryService : IQueryDataService<Door, int?>
    {
        /// <summary>
        /// Get all doors configured in door group specified.
        /// </summary>
        /// <param name="doorGroupId"></param>
        /// <returns></returns>
        Task<IEnumerable<Door>> GetDoorsInDoorGroupAsync(int doorGroupId);

        /// <summary>
        /// Get all doors configured in no door group.
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<Door>> GetDoorsInNoDoorGroupAsync();

        /// <summary>
        /// Get all doors configured in door group specified with their operational status.
        /// </summary>
        /// <param name="doorGroupId"></param>
        /// <returns></returns>
        Task<IEnumerable<DoorWithStatus>> GetDoorsInDoorGroupWithStatusAsync(int doorGroupId);

        /// <summary>
        /// Get all doors configured in no door group with their operational status.
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<DoorWithStatus>> GetDoorsInNoDoorGroupWithStatusAsync();

        /// <summary>
        /// Get all doors in the system with their operational status.
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<DoorWithStatus>> GetAllDoorsWithStatus();

        /// <summary>
        /// Get the DoorStatus for the specified door Id.
        /// </summary>
        /// <param name="doorId"></param>
        /// <returns></returns>
        Task<DoorStatus> GetDoorStatusAsync(int doorId);

        /// <summary>
        /// Get the doors that are known by the project as selectable IGroup
        /// </summary>
        /// <param name="grouped">True if the return result should be limited to door groups exclusively</param>
        /// <returns>The doors that are known by the project as selectable IGroup</returns>
        Task<IEnumerable<IGroup>> GetDoorEntitiesAsync(bool? grouped);

        /// <summary>
        /// Get the Access Points that are known by the project as a selectable IGroup
        /// </summary>
        /// <param name="grouped">True if the return result should be limited to door groups exclusively</param>
        /// <returns>The Access Points that are known by the project as a selectable IGroup</returns>
        Task<IEnumerable<IGroup>> GetAccessPointEntitiesAsync(bool? grouped);
    }
}
