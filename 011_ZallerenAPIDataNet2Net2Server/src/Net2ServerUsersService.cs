/*
 * Carries out user and user-image reads and writes for the server by handing each call to
 * DataAccess with the shared SQL client. Every method wraps its work in a try/catch that rethrows
 * through MapException.Map, so callers see mapped exceptions. Writes pick Mode.Live or Mode.Guard
 * from the current principal and call Checkpoint only after the write returns. No method awaits
 * anything, so each runs synchronously and returns an already-completed task holding the result or
 * the mapped exception.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;
using Zalleren.APIData.Net2.Net2Server.MappingProfiles;
using Zalleren.APIData.Net2.Services;
using Zalleren.Data.SqlClient;
using Zalleren.Net2.CommsServer.Interfaces;
using Zalleren.Net2.Core;
using Zalleren.Net2.Language;

namespace Zalleren.APIData.Net2.Net2Server
{
    /// <inheritdoc />
    public partial class Net2ServerUsersService : IUsersServiceLocal
    {
        /// <summary>
        /// Passed to the reads, the image calls and the purge-time lookup. The remove and purge
        /// calls themselves are not given it.
        /// </summary>
        readonly CancellationToken _abortToken;
        readonly ISqlClient _sqlClient;
        /// <summary>
        /// Used only by the summary-info query.
        /// </summary>
        readonly int _pinLength;
        readonly ICurrentPrincipalService _currentPrincipal;
        readonly IEventWriterService _eventWriter;
        /// <summary>
        /// Checkpoint is called once after each successful write. If the write throws, the
        /// exception skips it.
        /// </summary>
        readonly ICheckpointControl _checkpointControl;

        /// <inheritdoc />
        public Net2ServerUsersService(ISqlClient sqlClient, CancellationToken abortToken, IEventWriterService eventWriter, int pinLength, ICurrentPrincipalService currentPrincipal, ICheckpointControl checkpointControl)
        {
            _abortToken = abortToken;
            _sqlClient = sqlClient;
            _eventWriter = eventWriter;
            _pinLength = pinLength;
            _currentPrincipal = currentPrincipal;
            _checkpointControl = checkpointControl;
        }

        /// <inheritdoc />
        public async Task<ETagResult<ImageData>> GetUserImageAsync(int userId, string etag)
        {
            try
            {
                // The caller's etag goes straight to the data layer, which builds the ETagResult.
                return DataAccess.GetUserImage(_sqlClient, userId, _abortToken, etag);
            }
            catch (Exception exception)
            {
                // The user id is passed as context so the mapped exception can name the item.
                throw MapException.Map(exception, userId);
            }
        }

        /// <inheritdoc />
        public async Task<ETagResult<ImageData>> SetUserImageAsync(int userId, ImageData imageData)
        {
            try
            {
                // The mode is read from the principal on every call, so the same service instance
                // can write in either mode.
                var isLive = Net2ServerUtilities.GetIsLive(_currentPrincipal);
                var result = DataAccess.DoSetUserImage(_sqlClient, userId, imageData, _abortToken, isLive ? Mode.Live : Mode.Guard);

                // The checkpoint comes after the write so that a failed write never triggers one.
                _checkpointControl.Checkpoint();

                return result;
            }
            catch (Exception exception)
            {
                throw MapException.Map(exception, userId);
            }
        }

        /// <inheritdoc />
        public async Task DeleteUserImageAsync(int userId)
        {
            try
            {
                var isLive = Net2ServerUtilities.GetIsLive(_currentPrincipal);
                // Deleting is an update with a null image rather than a separate delete call. This
                // also records the chosen mode.
                DataAccess.DoUpdateUserImage(_sqlClient, userId, _abortToken, null, isLive ? Mode.Live : Mode.Guard);

                _checkpointControl.Checkpoint();
            }
            catch (Exception exception)
            {
                throw MapException.Map(exception, userId);
            }
        }

        /// <inheritdoc />
        public async Task<User> GetByIdAsync(int? id)
        {
            try
            {
                // A null id makes .Value throw InvalidOperationException inside the try, so it
                // comes back mapped like any data error.
                return DataAccess.GetUser(_sqlClient, id.Value, _abortToken);
            }
            catch (Exception exception)
            {
                throw MapException.Map(exception, id);
            }
        }

        /// <inheritdoc />
        public async Task<IEnumerable<User>> GetAllAsync()
        {
            try
            {
                return DataAccess.GetUsers(_sqlClient, _abortToken);
            }
            catch (Exception exception)
            {
                // There is no single id here, so the literal "all items" is the context for the
                // mapped exception.
                throw MapException.Map(exception, "all items");
            }
        }

        /// <inheritdoc />
        public async Task<IEnumerable<User>> GetUsersInDepartmentAsync(int departmentId)
        {
            try
            {
                return DataAccess.GetUsersInDepartment(_sqlClient, departmentId, _abortToken);
            }
            catch (Exception exception)
            {
                throw MapException.Map(exception, departmentId);
            }
        }

        /// <inheritdoc />
        public async Task<IEnumerable<User>> GetUsersInNoDepartmentAsync()
        {
            try
            {
                return DataAccess.GetUsersInNoDepartment(_sqlClient, _abortToken);
            }
            catch (Exception exception)
            {
                throw MapException.Map(exception, "all items");
            }
        }
        
        /// <inheritdoc />
        public async Task<IEnumerable<User>> GetAllUsersSummaryInfoAsync()
        {
            try
            {
                // The PIN length goes to the query together with the client and token.
                return DataAccess.GetUsersSummaryInfo(_sqlClient, _pinLength, _abortToken);
            }
            catch (Exception exception)
            {
                throw MapException.Map(exception, "all items");
            }
        }

        /// <inheritdoc />
        public async Task RemoveAsync(int? userId)
        {
            try
            {
                var isLive = Net2ServerUtilities.GetIsLive(_currentPrincipal);
                // Unlike the image writes, this removal is not given the abort token.
                DataAccess.RemoveUser(_sqlClient, userId.Value, isLive ? Mode.Live : Mode.Guard);
                _checkpointControl.Checkpoint();
            }
            catch (Exception exception)
            {
                throw MapException.Map(exception, userId);
            }
        }

        /// <inheritdoc />
        public async Task PurgeAsync(int userId)
        {
            try
            {
                // The purge request is logged before the existence check, so a request for a
                // missing user is still logged.
                _eventWriter.WriteEntry(string.Format(Catalog.GetString($"{Net2ServerStrings.RequestToPurge} User."), userId), Net2ServerLogEvents.Information);
                var isLive = Net2ServerUtilities.GetIsLive(_currentPrincipal);
                // The lookup uses the principal's mode, but PurgeUser below is called without one.
                var users = DataAccess.GetUser(_sqlClient, userId, _abortToken, isLive ? Mode.Live : Mode.Guard);
                // If the user is not found, the method returns without purging or checkpointing,
                // and no exception is raised.
                if (users == null)
                    return;
                DataAccess.PurgeUser(_sqlClient, userId);
                _checkpointControl.Checkpoint();
            }
            catch (Exception exception)
            {
                throw MapException.Map(exception, userId);
            }
        }

        /// <inheritdoc />
        public async Task PurgeMultipleAsync(int[] userIds)
        {
            try
            {
                // The id array, not a single id, is passed as the format argument.
                _eventWriter.WriteEntry(string.Format(Catalog.GetString($"{Net2ServerStrings.RequestToPurge} User."), userIds), Net2ServerLogEvents.Information);
                DataAccess.PurgeMultipleUsers(_sqlClient, userIds);
                _checkpointControl.Checkpoint();
            }
            catch (Exception exception)
            {
                // A batch has no single id, so 0 is passed as the context.
                throw MapException.Map(exception, 0);
            }
        }

        /// <inheritdoc />
        public async Task RemoveMultipleAsync(int[] userIds)
        {
            try
            {
                var isLive = Net2ServerUtilities.GetIsLive(_currentPrincipal);
                // The batch removal gets only the client and the ids. After it returns, one
                // checkpoint covers the whole batch.
                DataAccess.RemoveMultipleUsers(_sqlClient, userIds);
                _checkpointControl.Checkpoint();
            }
            catch (Exception exception)
            {
                throw MapException.Map(exception, 0);
            }
        }
    }
}
