/*
 * Runs user lookups and deletions as named SQL statements through the shared SQL client, each
 * passing the service's abort token. Lookups that can miss catch the client's KeyNotFoundException
 * and rethrow DataServiceDataNotFoundException, so callers see a single not-found error type.
 * Single-user removal loads the user before purging, which gives the not-found check and keeps the
 * user's details for the system event written afterward.
 */
using AutoMapper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Zalleren.APIData.Net2.Logging;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;
using Zalleren.APIData.Net2.Net2Server.Models;
using Zalleren.APIData.Net2.Net2Server.Sql;
using Zalleren.APIData.Net2.Services;
using Zalleren.APIData.Services;
using Zalleren.Comms.MercuryService;
using Zalleren.Net2.CommsServer.Database;
using Zalleren.Net2.CommsServer.DataDefinition;
using Zalleren.Net2.CommsServer.Globals;
using Zalleren.Net2.CommsServer.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Net2Server
{
    public partial class Net2ServerUsersService : IUsersServiceLocal, IUsersService, IUserImageService, IUsersQueryService, IQueryDataService<User, int?>, IUserTokensService, IUserDoorAccessRightsService, IUserDepartmentsService, ICreateDataService<User, int?>, IDeleteUserService, IRemoveDataService<User, int?>, IUpdateDataService<User, int?>
    {      
        public async Task<IEnumerable<User>> GetUsersNotInDepartments()
        {
            return await _sqlClient.GetCollectionAsync<User>(Users.GetUsersInNoDepartment, _abortToken);
        }

        public async Task<IEnumerable<User>> GetUsersInDepartment(int departmentId)
        {
            try
            {
                // The department is fetched only as an existence check: an unknown id throws here
                // and becomes not-found, instead of the next query returning an empty list.
                var department = await _sqlClient.GetSingleAsync<Department>(Departments.GetById, new Dictionary<string, object>() { { "@DepartmentID", departmentId } }, _abortToken);
                return await _sqlClient.GetCollectionAsync<User>(Users.GetUsersInDepartment, new Dictionary<string, object>() { { "@Id", departmentId } }, _abortToken);
            }
            catch (KeyNotFoundException)
            {
                throw new DataServiceDataNotFoundException();
            }
        }

        #region Simple Sql Calls
        public async Task RemoveAsync(int userId)
        {
            User user;
            try
            {
                // Loading first means a missing user ends the call before any purge runs.
                user = await _sqlClient.GetSingleAsync<User>(Users.GetById, new Dictionary<string, object>() { { "@Id", userId } }, _abortToken);
            }
            catch (KeyNotFoundException)
            {
                throw new DataServiceDataNotFoundException();
            }

            var paramDictionary = new Dictionary<string, object>() { { "@Id", userId } };
            await _sqlClient.ExecuteNonQueryAsync(Users.PurgeUser, paramDictionary, _abortToken);
            
            // The event is written only after the purge completes, and its name comes from the
            // user loaded before the purge. Nullable Value throws if the principal has no user id.
            await _eventWriter.AddNewSystemEvent(_currentPrincipal.GetUserId().Value, SystemEventTypes.Data, SystemEventSubTypes.UserDeleted, CreateUsername(user));
        }

        public async Task<IEnumerable<UserToken>> GetAssociatedTokens(int userId)
        {
            var user = await GetByIdAsync((int?)userId);
            var userTokens = await _sqlClient.GetCollectionAsync<UserToken>(Users.UserTokens, new Dictionary<string, object>() { { "@UserId", userId } }, _abortToken);

            return userTokens;
        }

        public async Task RemoveRangeAsync(int[] userIds)
        {
            // All ids go in one comma-separated parameter, e.g. [3, 7, 9] becomes "3,7,9".
            var ids = string.Join(",", userIds);

            var paramDictionary = new Dictionary<string, object>()
            {
                { "@Ids", ids },
                { "@OpMode", (int)0 },
                { "@UserId", _currentPrincipal.GetUserId() }
            };
            // Unlike RemoveAsync, this path checks no ids first and writes no system event.
            await _sqlClient.ExecuteNonQueryAsync(Sql.Users.DeleteUsersArray, paramDictionary, _abortToken);
        }

        public async Task<User> GetByIdAsync(int userId)
        {
            try
            {
                // The int? cast picks the nullable overload, so this method does not call itself.
                var user = await GetByIdAsync((int?)userId);
                user.DoorAccessPermissionSet = await GetDoorAccessPermissionsByUser(userId);

                return user;
            }
            catch (Exception)
            {
                // Any failure becomes not-found, including one from the permissions fetch.
                throw new DataServiceDataNotFoundException();
            }
        }
        #endregion Simple Sql Calls
    }
}
