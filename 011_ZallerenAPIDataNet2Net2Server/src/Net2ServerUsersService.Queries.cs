/*
 * Reads users and their related data from the server database through a shared SQL client, passing
 * each query a dictionary of named parameters and the class's abort token. Single-row reads that
 * fail with KeyNotFoundException are rethrown as DataServiceDataNotFoundException, so callers see
 * one not-found type. The full-user read joins the user row, tokens, door access permissions and
 * departments into one UserFull. The permissions lookup first runs the id lookup, so an unknown
 * user fails before any permission query runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zalleren.APIData;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;
using Zalleren.APIData.Net2.Net2Server.Sql;
using Zalleren.APIData.Net2.Services;


namespace Zalleren.APIData.Net2.Net2Server
{
    /// <summary>
    /// This class implements the talk to the server for all of the methods that are in the server section.
    /// </summary>
    public partial class Net2ServerUsersService :
        IUsersServiceLocal,
        IUsersService,
        IUserImageService,
        IUsersQueryService,
        IQueryDataService<User, int?>,
        IUserTokensService,
        IUserDoorAccessRightsService,
        IUserDepartmentsService,
        ICreateDataService<User, int?>,
        IDeleteUserService,
        IRemoveDataService<User, int?>,
        IUpdateDataService<User, int?>
    {
        /// <summary>
        /// Gets a user by id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>
        /// The user.
        /// </returns>
        /// <exception cref="DataServiceDataNotFoundException">Thrown when the user does not exist.</exception>
        public async Task<User> GetByIdAsync(int? id)
        {
            // Only a KeyNotFoundException from the single-row read is translated here; any other
            // exception reaches the caller unchanged.
            try
            {
                return await _sqlClient.GetSingleAsync<User>(
                    Users.GetById,
                    new Dictionary<string, object>
                    {
                        { "@UserID", id },
                    },
                    _abortToken);
            }
            catch (KeyNotFoundException)
            {
                // Callers of the data-service interfaces catch this type instead of the SQL
                // client's KeyNotFoundException.
                throw new DataServiceDataNotFoundException();
            }
        }

        /// <summary>
        /// Gets a user by id.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns>
        /// The user.
        /// </returns>
        async Task<UserFull> IUsersService.GetByIdAsync(int userId)
        {
            // This version has no try/catch, so a missing user is not translated into
            // DataServiceDataNotFoundException here.
            var user = await _sqlClient.GetSingleAsync<User>(
                Users.GetById,
                new Dictionary<string, object>
                {
                    { "@UserID", userId },
                },
                _abortToken);

            // Tokens are awaited before the permission lookup starts, so the two do not overlap.
            var tokens = await GetUserTokensAsync(userId);

            // The task is started but not awaited, so it can run while the departments query below
            // executes. Its value is taken through Result when UserFull is built, and any failure
            // in it surfaces at that point.
            var doorAccessPermissionSet = GetDoorAccessPermissionsByUser(userId);

            // The user may belong to several departments, but only the first row is kept below,
            // and First() throws InvalidOperationException if the collection is empty.
            var departments = await _sqlClient.GetCollectionAsync<Department>(
                    Departments.GetUsersDepartments,
                    new Dictionary<string, object>
                    {
                        { "@UserID", userId },
                    },
                    _abortToken);

            // Local copy of DataItem fields and addition of related data.
            return new UserFull
            {
                Id = user.Id,
                FirstName = user.FirstName,
                MiddleName = user.MiddleName,
                LastName = user.LastName,
                ExpiryDate = user.ExpiryDate,
                ActivateDate = user.ActivateDate,
                PIN = user.PIN,
                Telephone = user.Telephone,
                Extension = user.Extension,
                Fax = user.Fax,
                IsAntiPassbackUser = user.IsAntiPassbackUser,
                IsAlarmUser = user.IsAlarmUser,
                IsLockdownExempt = user.IsLockdownExempt,
                HasImage = user.HasImage,
                CustomFields = user.CustomFields,
                DoorAccessPermissionSet = doorAccessPermissionSet.Result,
                Department = departments.First(),
                UserTokens = tokens.ToArray(),
            };
        }

        /// <summary>
        /// Gets the DoorAccessPermissions by user.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns>
        /// The set of door access permissions.
        /// </returns>
        public async Task<DoorAccessPermissionSet> GetDoorAccessPermissionsByUser(
            int userId)
        {
            // The result is discarded; the call is made only so that an unknown id throws
            // DataServiceDataNotFoundException before any permission query runs.
            await GetByIdAsync(userId);

            var permissions = new DoorAccessPermissionSet();

            // Each query is awaited before the next one starts, so access levels and individual
            // permissions are read one after another rather than at the same time.
            var accessLevelsTask = _sqlClient.GetCollectionAsync<int>(
                    Users.UserAccessLevels,
                    new Dictionary<string, object>
                    {
                        { "@UserID", userId },
                    },
                    _abortToken);

            // Access levels come back as plain ids and are copied into a list on the set.
            permissions.AccessLevels = (await accessLevelsTask).ToList();

            var individualTask = _sqlClient.GetCollectionAsync<DoorAccessRight>(
                    Users.UserIndividualPermissions,
                    new Dictionary<string, object>
                    {
                        { "@UserID", userId },
                    },
                    _abortToken);

            // Individual door rights are stored beside the access levels, so the returned set
            // carries both kinds of permission.
            permissions.IndividualPermissions =
                (await individualTask).ToList();

            return permissions;
        }

        /// <summary>
        /// Gets the users token.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <param name="tokenId">The token identifier.</param>
        /// <returns>
        /// The UserToken.
        /// </returns>
        async Task<UserToken> IUserTokensService.GetUserToken(int userId, int tokenId)
        {
            // Both the user id and the token id are passed to the query. When no row matches, the
            // caller gets DataServiceDataNotFoundException.
            try
            {
                return await _sqlClient.GetSingleAsync<UserToken>(
                    Users.UserTokenById,
                    new Dictionary<string, object>
                    {
                        { "@UserID", userId },
                        { "@TokenID", tokenId },
                    },
                    _abortToken);
            }
            catch (KeyNotFoundException)
            {
                throw new DataServiceDataNotFoundException();
            }
        }

        /// <summary>
        /// This explicit interface implementation can be called only through IUserImageService. The
        /// etag is passed to the query together with the user id.
        /// </summary>
        async Task<ETagResult<ImageData>> IUserImageService.GetUserImage(
            int userId,
            string etag)
        {
            try
            {
                var sqlParameters = new Dictionary<string, object>
                {
                    { "@UserId", userId },
                };
                // A null etag is sent as DBNull.Value, so the query receives a SQL NULL rather
                // than a .NET null parameter value.
                if (etag is null)
                {
                    sqlParameters.Add("@ETag", DBNull.Value);
                }
                else
                {
                    sqlParameters.Add("@ETag", etag);
                }

                // The query result is returned as an ETagResult wrapping the image data. A missing
                // row becomes DataServiceDataNotFoundException in the catch below.
                return await _sqlClient.GetSingleAsync<ETagResult<ImageData>>(
                    Users.GetUserImage,
                    sqlParameters,
                    _abortToken);
            }
            catch (KeyNotFoundException)
            {
                throw new DataServiceDataNotFoundException();
            }
        }
    }
}
