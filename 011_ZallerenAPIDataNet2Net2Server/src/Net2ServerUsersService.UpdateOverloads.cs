/*
 * Updates one part of a stored user: its department, its door access permissions or one of its
 * tokens. Each overload loads the user with GetByIdAsync and validates the input. It then runs one
 * SQL update through _sqlClient with the shared _abortToken and logs a SubTableModified system
 * event under the current principal's id, naming the user via CreateUsername. Validation problems
 * surface as DataServiceDataValidationException, keyed by field name with short error codes.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using Zalleren.APIData.Net2.Net2Server.Domain;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;
using Zalleren.APIData.Net2.Net2Server.MappingProfiles;
using Zalleren.APIData.Net2.Net2Server.Sql;
using Zalleren.APIData.Net2.Services;
using Zalleren.APIData.Net2.Shared;
using Zalleren.APIData.Services;
using Zalleren.Data.SqlClient;
using Zalleren.Net2.Core;

namespace Zalleren.APIData.Net2.Net2Server
{
    public partial class Net2ServerUsersService : IUsersServiceLocal
    {
        public async Task UpdateAsync(int userId, Department department)
        {
            // The user is loaded before any write so CreateUsername has the record when the event
            // is logged afterwards.
            var user = await GetByIdAsync(userId);

            await ValidateDepartmentExists(department);

            var parameters = new Dictionary<string, object>
            {
                [Users.Id] = userId,
                [Users.DepartmentId] = department.Id
            };

            await _sqlClient.ExecuteNonQueryAsync(Users.UpdateUserDepartment, parameters, _abortToken);

            await _eventWriter.AddNewSystemEvent(_currentPrincipal.GetUserId().Value,
                SystemEventTypes.SubTableModified, SystemEventSubTypes.Department, CreateUsername(user));
        }

        public async Task UpdateAsync(int userId, DoorAccessPermissionSet permissions)
        {
            var user = await GetByIdAsync(userId);

            bool isSoftDelete;
            if (permissions.AccessLevels.Count > 0)
            {
                // Existence is checked against the first entry of AccessLevels only; individual
                // permissions are not looked up here.
                await ValidateAccessLevelExists(permissions.AccessLevels[0]);

                // The flag is true only when the set has neither access levels nor individual
                // permissions.
                isSoftDelete = false;
            }
            else if (permissions.IndividualPermissions.Count < 1)
            {
                isSoftDelete = true;
            }
            else
            {
                isSoftDelete = false;
            }

            var parameters = new Dictionary<string, object>
            {
                [UserAccessRights.UserId] = userId,
                [UserAccessRights.IsSoftdeleted] = isSoftDelete
            };

            // Called after the user id and soft-delete flag are set, so the one dictionary carries
            // every parameter the permission update script takes.
            parameters.AddPermissionParameters(permissions);

            await _sqlClient.ExecuteNonQueryAsync(Users.UpdateUserDoorAccessPermissions, parameters, _abortToken);

            await _eventWriter.AddNewSystemEvent(_currentPrincipal.GetUserId().Value,
                SystemEventTypes.SubTableModified, SystemEventSubTypes.DoorAccess, CreateUsername(user));

            // Runs after the database write and the event, so the checkpoint control is told about
            // rights that are already stored; the id is passed as uint.
            _checkpointControl.UpdateUserAccessRights((uint)userId, true);
        }

        public async Task UpdateAsync(int userId, UserToken token)
        {
            // token.Id.Value throws InvalidOperationException when the incoming token has no id;
            // the stored token is fetched so its type and value can be compared.
            var userToken = await GetUserTokenByTokenIdAsync(userId, token.Id.Value);
            var tokenUpdateScript = UserTokens.UpdateToken;
            var user = await GetByIdAsync(userId);

            var errors = new Dictionary<string, string[]>();

            // Both checks run before throwing, so one exception can report both fields; for
            // example, a stored value "1234" against an incoming "5678" adds TokenValue IMMUTABLE.
            if (userToken.TokenType == Enumerations.TokenTypes.Unspecified ||
                token.TokenType == Enumerations.TokenTypes.Unspecified)
                errors.Add(nameof(token.TokenType), new[] { "NOT_SET" });

            if (userToken.TokenValue != token.TokenValue)
                errors.Add(nameof(token.TokenValue), new[] { "IMMUTABLE" });

            if (errors.Count > 0)
                throw new DataServiceDataValidationException(errors);

            var parameters = new Dictionary<string, object>
            {
                [UserTokens.UserId] = userId,
                [UserTokens.TokenNumber] = int.Parse(token.TokenValue),
                [UserTokens.IsLost] = token.IsLost,
                [UserTokens.TokenType] = (int)token.TokenType
            };

            await _sqlClient.ExecuteNonQueryAsync(tokenUpdateScript, parameters, _abortToken);

            await _eventWriter.AddNewSystemEvent(_currentPrincipal.GetUserId().Value,
                SystemEventTypes.SubTableModified, SystemEventSubTypes.PrimaryCard, CreateUsername(user));
        }

        /// <summary>
        /// The fetched level is discarded; the call only serves to make GetSingleAsync throw
        /// KeyNotFoundException when no row matches. That exception is turned into a validation
        /// error keyed "accessLevelId", e.g. id 7 gives "NOT_FOUND:7".
        /// </summary>
        private async Task ValidateAccessLevelExists(int accessLevelId)
        {
            try
            {
                await _sqlClient.GetSingleAsync<AccessLevel>(AccessLevels.GetById, new Dictionary<string, object>
                {
                    [AccessLevels.Id] = accessLevelId
                }, _abortToken);
            }
            catch (KeyNotFoundException)
            {
                var errors = new Dictionary<string, string[]>();

                errors.Add(nameof(accessLevelId), new[] { string.Format("NOT_FOUND:{0}", accessLevelId) });

                throw new DataServiceDataValidationException(errors);
            }
        }
    }
}
