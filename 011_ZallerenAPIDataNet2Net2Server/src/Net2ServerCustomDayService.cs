/*
 * Manages custom day types and custom days. Reads run query templates from CustomDays through the
 * injected SQL client, and writes go through static CustomDayManager calls, after which the saved
 * record is usually re-read by name and returned. Most type operations and both by-name lookups
 * first run two guards, a licence product-type check and a conversion-record check. Failures
 * surface as DataServiceDataValidationException carrying a field-keyed dictionary of error codes.
 * The cancellation token fixed at construction is passed to every async SQL call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;
using Zalleren.APIData.Net2.Net2Server.Sql;
using Zalleren.Net2.Core;
using Zalleren.Net2.Utils;

namespace Zalleren.APIData.Net2.Net2Server
{
    public class Net2ServerCustomDayService : ICustomDayServiceLocal
    {
        private readonly Zalleren.Data.SqlClient.ISqlClient _sqlClient;
        /// <summary>
        /// Fixed per instance, so every query this service makes shares one cancellation scope.
        /// </summary>
        private readonly CancellationToken _abortToken;
        /// <summary>
        /// Supplies the user id passed to CustomDayManager when days are added or removed and when
        /// types are removed; renames do not pass it.
        /// </summary>
        private readonly ICurrentPrincipalService _currentPrincipal;
    
        public Net2ServerCustomDayService(Zalleren.Data.SqlClient.ISqlClient sqlClient, CancellationToken abortToken, ICurrentPrincipalService currentPrincipal)
        {
            _sqlClient = sqlClient;
            _abortToken = abortToken;
            _currentPrincipal = currentPrincipal;
        }


        /// <summary>
        /// Throws FEATURE_NOT_AVAILABLE under "General" for any product type other than Net2Pro.
        /// </summary>
        private void CheckForNet2Pro()
        {
            if (Licencing.GetProductType() != Licencing.ProductType.Net2Pro)
            {
                var errors = new Dictionary<string, string[]>();
                errors.Add("General", new[] { "FEATURE_NOT_AVAILABLE" });
                throw new DataServiceDataValidationException(errors);
            }
        }

        /// <summary>
        /// Runs a synchronous scalar query through DataProvider rather than the async client, so it
        /// ignores _abortToken, and throws for any returned value other than 0.
        /// </summary>
        private void CheckForNet2Classics()
        {
            if (DataProvider.ExecuteScalar("SELECT ID FROM S_SysOps WHERE Name = 'Conversion'", -1) != 0)
            {
                var errors = new Dictionary<string, string[]>();
                errors.Add("General", new[] { "CUSTOM_DAY_NOT_SUPPORTED_ON_RUNNING_CONVERSION" });
                throw new DataServiceDataValidationException(errors);
            }
        }
        /// <summary>
        /// Has no guards and returns every type as a list; GetCustomDayTypeByIdAsync filters this
        /// result in memory.
        /// </summary>
        public async Task<List<CustomDayType>> GetAllDayTypesAsync()
        {
            var dayTypesResponse =  await _sqlClient.GetCollectionAsync<CustomDayType>(CustomDays.GetAllDayTypes, _abortToken);

            return dayTypesResponse.ToList();
        }

        public async Task<CustomDayType> GetCustomDayTypeByIdAsync(int id)
        {
            CheckForNet2Pro();
            CheckForNet2Classics();
            List<CustomDayType> customDayTypes = await GetAllDayTypesAsync();
            try
            {
                // Single throws both when no type matches and when several do, and the catch
                // reports either case as CUSTOM_DAY_TYPE_DOES_NOT_EXIST.
                return customDayTypes.Single(i => i.Id == id);
            }
            catch
            {
                var errors = new Dictionary<string, string[]>();
                errors.Add("General", new[] { "CUSTOM_DAY_TYPE_DOES_NOT_EXIST" });
                throw new DataServiceDataValidationException(errors);
            }
        }

        public async Task<CustomDayType> GetCustomDayTypeByName(string name)
        {
            CheckForNet2Pro();
            CheckForNet2Classics();

            // Doubling single quotes keeps the name inside a quoted SQL literal in the template,
            // e.g. O'Neil becomes O''Neil; a null name formats as an empty string.
            var request = string.Format(CustomDays.GetCustomDayTypeByName, name?.Replace("'", "''"));
            
            // Whatever GetSingleAsync yields for no match is returned unchanged.
            return await _sqlClient.GetSingleAsync<CustomDayType>(request, _abortToken);
        }

        public async Task<CustomDayType> RenameCustomDayTypeAsync(int typeID, string newName)
        {
            CheckForNet2Pro();
            CheckForNet2Classics();
            // The name check and the rename are separate steps with nothing tying them together in
            // this method.
            bool customDayNameInUse = await IsCustomTypeNameInUse(typeID, newName);

            if (!customDayNameInUse)
            {
                CustomDayManager.RenameCustomDayType(typeID, newName);
                // The renamed type is re-read by its new name, not by typeID.
                return await GetCustomDayTypeByName(newName);
            }
            else
            {
                Dictionary<string, string[]> errors = new Dictionary<string, string[]>();
                errors.Add("General", new[] { "CUSTOM_DAY_TYPE_DOES_NOT_EXIST" });
                throw new DataServiceDataValidationException(errors);
            }
        }

        private async Task<bool> IsCustomTypeNameInUse(int typeID, string newName)
        {
            // Formats the escaped name and the type id into one template and reads a single scalar
            // back.
            var request = string.Format(CustomDays.IsCustomDayTypeNameInUse, newName?.Replace("'", "''"), typeID);
            var sqlResponse = await _sqlClient.ExecuteScalarAsync(request, _abortToken);
            // The scalar is unboxed straight to int, so any other result type throws here; any
            // nonzero value counts as in use.
            if ((int)sqlResponse != 0)
            {
                return true;
            }
            return false;
        }

        public async Task<CustomDayType> AddNewCustomDayTypeAsync(string customDayTypeName)
        {
            CheckForNet2Pro();
            CheckForNet2Classics();
            // A false result is reported as CUSTOM_DAY_TYPE_ALREADY_EXISTS under "TypeName".
            var success = CustomDayManager.AddCustomDayType(customDayTypeName);

            if (success)
            {
                return await GetCustomDayTypeByName(customDayTypeName);
            }
            else
            {
                Dictionary<string, string[]> errors = new Dictionary<string, string[]>();
                errors.Add("TypeName", new[] { "CUSTOM_DAY_TYPE_ALREADY_EXISTS" });
                throw new DataServiceDataValidationException(errors);
            }
        }

        /// <summary>
        /// Runs no licence guards and checks the id range, use, and removal result in that order;
        /// it can only return true, because false throws.
        /// </summary>
        public bool DeleteCustomDayType(int customDayTypeId)
        {
            // Ids up to 15 are refused outright, e.g. 15 throws and 16 goes on to the in-use
            // check.
            if (customDayTypeId <= 15)
            {
                Dictionary<string, string[]> errors = new Dictionary<string, string[]>();
                errors.Add("CustomDayTypeId", new[] { "CUSTOM_DAY_TYPE_CANNOT_BE_REMOVED" });
                throw new DataServiceDataValidationException(errors);
            }

            var isCustomDayTypeInUse = CustomDayManager.IsCustomDayTypeInUse(customDayTypeId);
            if (isCustomDayTypeInUse)
            {
                Dictionary<string, string[]> errors = new Dictionary<string, string[]>();
                errors.Add("CustomDayTypeId", new[] { "CUSTOM_DAY_TYPE_NOT_ASSIGNED_TO_ANY_CUSTOM_DAYS" });
                throw new DataServiceDataValidationException(errors);
            }

            var removalResult = CustomDayManager.RemoveCustomDayType(customDayTypeId, _currentPrincipal.GetUserId().Value);
            if (!removalResult)
            {
                Dictionary<string, string[]> errors = new Dictionary<string, string[]>();
                errors.Add("CustomDayTypeId", new[] { "DELETE_FAILED" });
                throw new DataServiceDataValidationException(errors);
            }

            return removalResult;
        }


        /// <summary>
        /// Runs no guards, unlike the by-name lookup.
        /// </summary>
        public async Task<List<CustomDay>> GetCustomDaysAsync()
        {
            var customDaysResponse = await _sqlClient.GetCollectionAsync<CustomDay>(CustomDays.GetCustomDays, _abortToken);
            return customDaysResponse.ToList();
        }

        public async Task<CustomDay> GetCustomDayByIdAsync(int id)
        {
            var customDaysResponse = await _sqlClient.GetCollectionAsync<CustomDay>(CustomDays.GetCustomDays, _abortToken);
            // Filtering happens in memory after loading every day; SingleOrDefault throws
            // InvalidOperationException on duplicate ids, and that exception is not caught here.
            var customDay = customDaysResponse.ToList().SingleOrDefault(i => i.Id == id);
            if (customDay != null)
            {
                return customDay;
            }

            var errors = new Dictionary<string, string[]>();
            errors.Add("General", new[] { "CUSTOM_DAY_DOES_NOT_EXIST" });
            throw new DataServiceDataValidationException(errors);
        }

        public async Task<CustomDay> AddNewCustomDayAsync(CustomDay newCustomDay)
        {
            // Guards run only for type ids above 15.
            if (newCustomDay.CustomDayTypeID > 15)
            {
                CheckForNet2Pro();
                CheckForNet2Classics();
            }

            // For example, 7 throws NO_CUSTOM_DAY_TYPE, 0 passes with no guards, and 20 passes
            // after the guards; negative ids also pass both checks.
            if (newCustomDay.CustomDayTypeID <= 15 && newCustomDay.CustomDayTypeID != 0)
            {
                Dictionary<string, string[]> errors = new Dictionary<string, string[]>();
                errors.Add("Name", new[] { "NO_CUSTOM_DAY_TYPE" });
                throw new DataServiceDataValidationException(errors);
            }

            var success = CustomDayManager.AddCustomDay(
                newCustomDay.Date,
                newCustomDay.Name,
                newCustomDay.CustomDayTypeID,
                newCustomDay.Repeated,
                _currentPrincipal.GetUserId().Value);


            if (success)
            {
                // The lookup by name reruns both guards, so even a type-0 day is subject to them
                // at this point.
                return await GetCustomDayByName(newCustomDay.Name);
            }
            else
            {
                Dictionary<string, string[]> errors = new Dictionary<string, string[]>();
                errors.Add("Name", new[] { "CUSTOM_DAY_NAME_ALREADY_EXISTS" });
                throw new DataServiceDataValidationException(errors);
            }
        }

        public bool DeleteCustomDay(int id)
        {
            // The id is formatted into a complete delete statement, and the statement itself is
            // what CustomDayManager.RemoveCustomDay receives.
            var request = string.Format(CustomDays.DeleteCustomDayById, id);
            var success = CustomDayManager.RemoveCustomDay(request, _currentPrincipal.GetUserId().Value);
            if (!success)
            {
                Dictionary<string, string[]> errors = new Dictionary<string, string[]>();
                errors.Add("id", new[] { "id_does_not_exist" });
                throw new DataServiceDataValidationException(errors);
            }
            return success;
        }


        /// <summary>
        /// Works like DeleteCustomDay but selects by type id, and failure raises
        /// DataServiceDataNotFoundException with no error dictionary.
        /// </summary>
        public bool DeleteCustomDayByTypeId(int id)
        {
            var request = string.Format(CustomDays.DeleteCustomDayByTypeId, id);
            var success = CustomDayManager.RemoveCustomDay(request, _currentPrincipal.GetUserId().Value);
            if (!success)
            {
                throw new DataServiceDataNotFoundException();
            }
            return success;
        }



        public async Task<CustomDay> RenameCustomDayAsync(int id, string name)
        {
            CheckForNet2Pro();
            CheckForNet2Classics();
            // A false result is reported as CUSTOM_DAY_NAME_ALREADY_EXISTS under "Name".
            var success = CustomDayManager.RenameCustomDay(id, name);

            if (success)
            {
                // The result is re-read by the new name, so it is the row found by that name
                // rather than a lookup by id.
                return await GetCustomDayByName(name);
            }
            else
            {
                Dictionary<string, string[]> errors = new Dictionary<string, string[]>();
                errors.Add("Name", new[] { "CUSTOM_DAY_NAME_ALREADY_EXISTS" });
                throw new DataServiceDataValidationException(errors);
            }
        }

        public async Task<CustomDay> GetCustomDayByName(string name)
        {
            CheckForNet2Pro();
            CheckForNet2Classics();

            // Escapes quotes the same way as GetCustomDayTypeByName before formatting the
            // template.
            var request = string.Format(CustomDays.GetCustomDayByName, name?.Replace("'", "''"));

            return await _sqlClient.GetSingleAsync<CustomDay>(request, _abortToken);
        }
    }
}
