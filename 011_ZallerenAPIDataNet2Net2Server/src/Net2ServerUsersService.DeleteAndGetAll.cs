/*
 * Deletes users or their tokens and reads lists of users, all through the shared _sqlClient with
 * _abortToken. Each delete method loads the user with GetByIdAsync and runs one SQL statement. It
 * then writes a Database / UserDeleted system event under the current principal's id, with
 * CreateUsername on the loaded user as its text. The read methods return the SQL client's
 * collections unchanged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using Zalleren.APIData.Net2.Net2Server.MappingProfiles;
using Zalleren.APIData.Net2.Net2Server.Utils;
using Zalleren.APIData.Net2.Services;
using Zalleren.APIData.Net2.Validators;
using Zalleren.APIData.Validators;
using Zalleren.Net2.Core;
using Zalleren.Net2.Language;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;
using Zalleren.APIData.Net2.Net2Server.Utils.ImageResampler;
using Zalleren.Net2.CommsServer;
using Zalleren.Net2.Core.Client;
using Zalleren.Net2.Utils;

namespace Zalleren.APIData.Net2.Net2Server
{
    public partial class Net2ServerUsersService : IUsersServiceLocal, IUsersService, IUserImageService, IUsersQueryService, IQueryDataService<User, int?>, IUserTokensService, IUserDoorAccessRightsService, IUserDepartmentsService, ICreateDataService<User, int?>, IDeleteUserService, IRemoveDataService<User, int?>, IUpdateDataService<User, int?>
    {
        /// <summary>
        /// Soft delete: runs SoftDeleteUser with the Deleted parameter set to 1 instead of removing
        /// rows.
        /// </summary>
        public async Task DeleteAsync(int userId)
        {
            // The user is read before the update so its details are at hand for the event text,
            // and a failing lookup stops the method before anything is written.
            var user = await GetByIdAsync(userId);
            var parameters = new Dictionary<string, object>
            {
                { DbParameters.UserId, userId },
                { DbParameters.Deleted, 1 }
            };

            await _sqlClient.ExecuteNonQueryAsync(Sql.Users.SoftDeleteUser, parameters, _abortToken);

            await _eventWriter.AddNewSystemEvent
            (
                _currentPrincipal.GetUserId().Value,
                SystemEventTypes.Database,
                SystemEventSubTypes.UserDeleted,
                CreateUsername(user)
            );
        }

        /// <summary>
        /// Hard delete: removes the user's rows (cards, access and individual details) rather than
        /// setting the Deleted flag, then logs it as a user deletion.
        /// </summary>
        public async Task DeleteUserPermanentlyAsync(int userId)
        {
            try
            {
                var user = await GetByIdAsync(userId);

                await _sqlClient.ExecuteNonQueryAsync(Sql.Users.DeleteUser, new Dictionary<string, object>
                {
                    { DbParameters.UserId, userId }
                }, _abortToken);

                await _eventWriter.AddNewSystemEvent
                (
                    _currentPrincipal.GetUserId().Value,
                    SystemEventTypes.Database,
                    SystemEventSubTypes.UserDeleted,
                    CreateUsername(user)
                );
            }
            catch (KeyNotFoundException)
            {
                // A KeyNotFoundException from any step inside the try is rethrown as the data
                // service's not-found exception; DeleteAsync has no such translation.
                throw new DataServiceDataNotFoundException();
            }
        }
        
        /// <summary>
        /// Looks up the token first, then the user, so both must exist before either SQL statement
        /// runs.
        /// </summary>
        public async Task DeleteUserTokensAsync(int userId, int tokenId)
        {
            var userToken = await GetUserTokenByTokenIdAsync(userId, tokenId);
            var user = await GetByIdAsync(userId);

            // Site tokens are deleted by facility code and every other token type by card number,
            // each scoped to this user id.
            if (userToken.TokenType == TokenType.Site)
            {
                var sql = Sql.Users.DeleteSitecodeToken;
                // The facility code is upper-cased with every "0X" removed, so "0x1A2B" becomes
                // "0X1A2B" and then "1A2B".
                await _sqlClient.ExecuteNonQueryAsync(sql, new Dictionary<string, object>
                {
                    { ModelProperties.UserToken.FacilityCode, userToken.TokenValue.ToUpperInvariant().Replace("0X", string.Empty) },
                    { DbParameters.UserId, userId }
                }, _abortToken);
            }
            else
            {
                // int.Parse throws on a non-numeric or out-of-range TokenValue, so the delete and
                // the event are then skipped.
                var sql = Sql.Users.DeleteCardToken;
                await _sqlClient.ExecuteNonQueryAsync(sql, new Dictionary<string, object>
                {
                    { ModelProperties.UserToken.CardNumber, int.Parse(userToken.TokenValue)},
                    { DbParameters.UserId, userId }
                }, _abortToken);
            }

            // Token removal is logged with the same UserDeleted subtype and username text as a
            // user deletion.
            await _eventWriter.AddNewSystemEvent
            (
                _currentPrincipal.GetUserId().Value,
                SystemEventTypes.Database,
                SystemEventSubTypes.UserDeleted,
                CreateUsername(user)
            );
        }

        public async Task<IEnumerable<User>> GetAllAsync()
        {
            var users = await _sqlClient.GetCollectionAsync<User>(Sql.Users.GetAll, _abortToken);
            return users;
        }

        /// <summary>
        /// The token id is bound under BindingNames.UserTokens.TokenId rather than a DbParameters
        /// name.
        /// </summary>
        public async Task<IEnumerable<User>> GetAllByTokenIdAsync(int tokenId)
        {
            var sql = Sql.Users.GetUsersByUserTokenId;
            var items = await _sqlClient.GetCollectionAsync<User>(sql, new Dictionary<string, object>
            {
                { BindingNames.UserTokens.TokenId, tokenId }
            }, _abortToken);
            return items;
        }
    }
}
