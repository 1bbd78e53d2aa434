/*
 * Declares how custom days and their types are managed. Adding, reading and renaming are awaited
 * and return the stored record; deleting runs synchronously and reports a bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces
{
    public interface ICustomDayServiceLocal
    {
        Task<CustomDay> AddNewCustomDayAsync(CustomDay newCustomDay);
        Task<CustomDayType> AddNewCustomDayTypeAsync(string customDayTypeName);
        bool DeleteCustomDay(int id);
        /// <summary>
        /// Takes a type id, not a custom day id.
        /// </summary>
        bool DeleteCustomDayByTypeId(int id);
        bool DeleteCustomDayType(int customDayTypeId);
        Task<CustomDay> GetCustomDayByIdAsync(int id);
        Task<List<CustomDay>> GetCustomDaysAsync();
        Task<CustomDayType> GetCustomDayTypeByIdAsync(int id);
        Task<List<CustomDayType>> GetAllDayTypesAsync();
        Task<CustomDay> RenameCustomDayAsync(int id, string name);
        Task<CustomDayType> RenameCustomDayTypeAsync(int typeID, string newName);
    }
}
