using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Services
{
    /// <summary>
    /// Service for querying distinct Net2 entities.
    /// </summary>
    public interface ITimezonesService
    {
        /// <summary>
        /// Gets a collection of all Timezones
        /// </summary>
        /// <returns>All timezones</returns>
        Task<IEnumerable<Timezone>> GetAllAsync();

        /// <summary>
        /// Gets a Timezone by its ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<Timezone> GetByIdAsync(int id);

        /// <summary>
        /// Gets the timezone info from a supplied Timezone Id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<TimezoneDetail> GetTimezoneDetailAsync(int id);

        /// <summary>
        /// Gets a collection of all Day Types
        /// </summary>
        /// <returns>All Day Types</returns>
        Task<IEnumerable<CustomDayType>> GetDayTypesAsync();

        /// <summary>
        /// Gets a Day Type by its ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<CustomDayType> GetDayTypeAsync(int id);

        /// <summary>
        /// Remove a time zone with the prescribed Id
        /// </summary>
        /// <param name="id">The ID of the timezone</param>
        /// <returns></returns>
        Task RemoveAsync(int id);

        /// <summary>
        /// Add a timezone
        /// </summary>
        /// <param name="timezone">The time zone detail</param>
        /// <returns></returns>
        Task<TimezoneDetail> AddAsync(TimezoneDetail timezone);

        /// <summary>
        /// Update a time zone with the prescribed Id
        /// </summary>
        /// <param name="id">The ID of the timezone</param>
        /// <param name="timezone">The time zone detail</param>
        /// <returns></returns>
        Task<TimezoneDetail> UpdateAsync(int id, TimezoneDetail timezone);
    }
}
