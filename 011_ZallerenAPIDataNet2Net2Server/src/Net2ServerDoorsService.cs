/*
 * Reads door data for the Net2 server from SQL through the injected ISqlClient, and can change a
 * door's open time through DoorManager. Most query methods first call BuildParams: a null result
 * means the current principal has no positive user id, so the unrestricted SQL runs; otherwise the
 * permitted-access SQL runs with a userId parameter, and any extra parameters join that same
 * dictionary. Raw rows carrying an integer status flag are turned into DoorWithStatus objects by
 * testing the bits of DoorStatusFlags. A KeyNotFoundException from the client is rethrown as
 * DataServiceDataNotFoundException, and invalid input to SetDoorOpenTimeAsync becomes
 * DataServiceDataValidationException.
 */
namespace Zalleren.APIData.Net2.Net2Server
{
    using Net2Server.LocalApiInterfaces;
    using Newtonsoft.Json;
    using Net2Server.Sql;
    using Zalleren.Net2.Core;
    using Zalleren.APIData.Net2.Services;
    using Zalleren.Data.SqlClient;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    public class Net2ServerDoorsService : IDoorsService, IDoorsQueryService, IQueryDataService<Door, int?>, IDoorsServiceLocal
    {
        /// <summary>
        /// Passed to each SQL call made here, so cancelling it cancels the queries.
        /// </summary>
        private readonly CancellationToken _abortToken;
        private readonly ISqlClient _sqlClient;
        /// <summary>
        /// Supplies the user id that decides between the unrestricted and the permitted-access
        /// query sets.
        /// </summary>
        private readonly ICurrentPrincipalService _currentPrincipal;

        public Net2ServerDoorsService(ISqlClient sqlClient, CancellationToken abortToken, ICurrentPrincipalService currentPrincipal)
        {
            _abortToken = abortToken;
            _sqlClient = sqlClient;
            _currentPrincipal = currentPrincipal;
        }

        public async Task<Door> GetByIdAsync(int? id)
        {
            try
            {
                var sqlParams = BuildParams();
                // A null dictionary from BuildParams selects the unrestricted query, which takes
                // no userId parameter.
                var sql = sqlParams is null ? Sql.Doors.UnrestrictedAccess.GetById : Sql.Doors.OpenDoorPermittedAccess.GetById;
                // In the unrestricted case a fresh dictionary is made so the id can still be
                // added; in the permitted case the id sits beside userId.
                sqlParams ??= new Dictionary<string, object>();
                // nameof(id) makes the key the literal "id", so renaming the parameter changes the
                // SQL parameter name.
                sqlParams.Add(nameof(id), id);

                return await _sqlClient.GetSingleAsync<Door>(sql, sqlParams, _abortToken).ConfigureAwait(false);
            }
            catch (KeyNotFoundException)
            {
                // The code treats a KeyNotFoundException from GetSingleAsync as "no such door".
                throw new DataServiceDataNotFoundException();
            }
        }

        public async Task<IEnumerable<Door>> GetAllAsync()
        {
            var sqlParams = BuildParams();
            var sql = sqlParams is null ? Sql.Doors.UnrestrictedAccess.GetAll : Sql.Doors.OpenDoorPermittedAccess.GetAll;

            // sqlParams may be null here; it is passed on unchanged for the unrestricted query.
            return await _sqlClient.GetCollectionAsync<Door>(sql, sqlParams, _abortToken).ConfigureAwait(false);
        }

        public async Task<IEnumerable<Door>> GetDoorsInDoorGroupAsync(int doorGroupId)
        {
            try
            {
                var sqlParams = BuildParams();
                var sql = sqlParams is null ? Sql.Doors.UnrestrictedAccess.GetDoorsInDoorGroup : Sql.Doors.OpenDoorPermittedAccess.GetDoorsInDoorGroup;
                sqlParams ??= new Dictionary<string, object>();
                sqlParams.Add(nameof(doorGroupId), doorGroupId);

                var result = (await _sqlClient.GetCollectionAsync<Door>(sql, sqlParams, _abortToken).ConfigureAwait(false)).ToList();

                // An empty result can mean either that the group does not exist or that the user
                // can see none of its doors. The group lookup separates the two: a missing group
                // gives not found, while an existing group gives an empty list.
                if (result.FirstOrDefault() is null)
                {
                    try
                    {
                        const string DOORGROUP_SQL = "SELECT DoorGroup FROM tbl_DoorGroup WHERE DoorGroup_ID = @doorGroupId;";
                        // The returned group is discarded; only whether the lookup throws matters.
                        var _ = await _sqlClient.GetSingleAsync<DoorGroup>(DOORGROUP_SQL, new Dictionary<string, object>() { { nameof(doorGroupId) , doorGroupId } }, _abortToken).ConfigureAwait(false);
                    }
                    catch (KeyNotFoundException)
                    {
                        throw new DataServiceDataNotFoundException();
                    }
                }
                return result;
            }
            catch (KeyNotFoundException)
            {
                // Catches a KeyNotFoundException from the collection query itself.
                throw new DataServiceDataNotFoundException();
            }
        }

        public async Task<IEnumerable<Door>> GetDoorsInNoDoorGroupAsync()
        {
            var sqlParams = BuildParams();
            var sql = sqlParams is null ? Sql.Doors.UnrestrictedAccess.GetDoorsInNoDoorGroup : Sql.Doors.OpenDoorPermittedAccess.GetDoorsInNoDoorGroup;

            return await _sqlClient.GetCollectionAsync<Door>(sql, sqlParams, _abortToken).ConfigureAwait(false);
        }

        public async Task<DoorStatus> GetDoorStatusAsync(int doorId)
        {
            try
            {
                // BuildParams is not called here, so the status query is not filtered by the
                // current user.
                int statusFlag = await _sqlClient.GetSingleAsync<int>(
                    Sql.Doors.GetDoorStatusFlag,
                    new Dictionary<string, object>()
                    {
                        { nameof(doorId), doorId },
                    },
                    _abortToken
                ).ConfigureAwait(false);
                // Decoded the same way as the raw rows in CreateDoorsWithStatusFromRaw.
                return ParseDoorStatusFlag(statusFlag);
            }
            catch (KeyNotFoundException)
            {
                throw new DataServiceDataNotFoundException();
            }
        }

        public async Task<IEnumerable<DoorWithStatus>> GetDoorsInDoorGroupWithStatusAsync(int doorGroupId)
        {
            try
            {
                var sqlParams = BuildParams();
                var sql = sqlParams is null ? Sql.Doors.UnrestrictedAccess.GetDoorsInDoorGroupWithStatus : Sql.Doors.OpenDoorPermittedAccess.GetDoorsInDoorGroupWithStatus;
                sqlParams ??= new Dictionary<string, object>();
                sqlParams.Add(nameof(doorGroupId), doorGroupId);

                var result = (await _sqlClient.GetCollectionAsync<DoorWithStatusRaw>(sql, sqlParams, _abortToken).ConfigureAwait(false)).ToList();

                // Same empty-result check as in GetDoorsInDoorGroupAsync, so an unknown group
                // gives not found rather than an empty list.
                if (result.FirstOrDefault() is null)
                {
                    try
                    {
                        const string DOORGROUP_SQL = "SELECT DoorGroup FROM tbl_DoorGroup WHERE DoorGroup_ID = @doorGroupId;";
                        var _ = await _sqlClient.GetSingleAsync<DoorGroup>(DOORGROUP_SQL, new Dictionary<string, object>() { { nameof(doorGroupId), doorGroupId } }, _abortToken).ConfigureAwait(false);
                    }
                    catch (KeyNotFoundException)
                    {
                        throw new DataServiceDataNotFoundException();
                    }
                }
                // Converts the raw rows so that callers get decoded status booleans instead of the
                // integer flag.
                return CreateDoorsWithStatusFromRaw(result);
            }
            catch (KeyNotFoundException)
            {
                throw new DataServiceDataNotFoundException();
            }
        }

        public async Task<IEnumerable<DoorWithStatus>> GetDoorsInNoDoorGroupWithStatusAsync()
        {
            var sqlParams = BuildParams();
            var sql = sqlParams is null ? Sql.Doors.UnrestrictedAccess.GetDoorsInNoDoorGroupWithStatus : Sql.Doors.OpenDoorPermittedAccess.GetDoorsInNoDoorGroupWithStatus;

            var result = (await _sqlClient.GetCollectionAsync<DoorWithStatusRaw>(sql, sqlParams, _abortToken).ConfigureAwait(false)).ToList();

            return CreateDoorsWithStatusFromRaw(result);
        }

        public async Task<IEnumerable<DoorWithStatus>> GetAllDoorsWithStatus()
        {
            var sqlParams = BuildParams();
            var sql = sqlParams is null ? Sql.Doors.UnrestrictedAccess.GetAllWithStatus : Sql.Doors.OpenDoorPermittedAccess.GetAllWithStatus;

            var result = await _sqlClient.GetCollectionAsync<DoorWithStatusRaw>(sql, sqlParams, _abortToken).ConfigureAwait(false);

            return CreateDoorsWithStatusFromRaw(result);
        }

        ////////////////////////////////////
        // Helper Functions (not part of IDoorsService)
        ////////////////////////////////////

        private IEnumerable<DoorWithStatus> CreateDoorsWithStatusFromRaw(IEnumerable<DoorWithStatusRaw> rawValues)
        {
            // Builds a list eagerly, so the raw sequence is enumerated once and the result does
            // not re-run the conversion.
            var result = new List<DoorWithStatus>();

            foreach (var x in rawValues)
            {
                var newResult = new DoorWithStatus()
                {
                    Id = x.Id,
                    Name = x.Name,
                };

                newResult.Status = ParseDoorStatusFlag(x.StatusFlag);

                result.Add(newResult);
            }

            return result;
        }

        private DoorStatus ParseDoorStatusFlag(int statusFlag)
        {
            // Each bit is tested on its own. For example, a flag of 10 (8 | 2) gives
            // DoorContactClosed and PSUContactClosed true and every other property false, and 0
            // gives all false.
            return new DoorStatus()
            {
                IntruderAlarmArmed = (statusFlag & (int)DoorStatusFlags.IntruderAlarm) > 0,
                PSUContactClosed = (statusFlag & (int)DoorStatusFlags.PSUIsOK) > 0,
                TamperContactClosed = (statusFlag & (int)DoorStatusFlags.TamperStatusGood) > 0,
                DoorContactClosed = (statusFlag & (int)DoorStatusFlags.DoorContactClosed) > 0,
                AlarmTripped = (statusFlag & (int)DoorStatusFlags.AlarmTripped) > 0,
                DoorRelayOpen = (statusFlag & (int)DoorStatusFlags.DoorOpen) > 0,
            };
        }

        private Dictionary<string, object> BuildParams()
        {
            // A user id of zero or less returns null, which callers read as "use the unrestricted
            // queries".
            var userId = _currentPrincipal.GetUserId();
            if (userId <= 0)
                return null;
            // The key is "userId", the name of the local variable.
            return new Dictionary<string, object>()
            {
                { nameof(userId), userId },
            };
        }

        /// <summary>
        /// Every door as an entity carrying its door group (AccessAreas); a door in no group has
        /// no group id. Grouped, the doors come back per door group.
        /// </summary>
        public async Task<IEnumerable<IGroup>> GetDoorEntitiesAsync(bool? grouped)
        {
            // Reads door groups from the AccessAreas table, aliasing nID and szName to ID and Name
            // so they map onto DoorGroup.
            var doorGroups = await _sqlClient.GetCollectionAsync<DoorGroup>(@"SELECT [nID] as [ID], [szName] as [Name]
                        FROM [AccessAreas]", _abortToken).ConfigureAwait(false);
            var entities = new List<EntityBase>();
            foreach (var doorGroup in doorGroups)
            {
                // Each group runs its own door query through GetDoorsInDoorGroupAsync, so the user
                // filter applies. The .Value call throws if a group row has no id.
                var doors = await GetDoorsInDoorGroupAsync(doorGroup.Id.Value).ConfigureAwait(false);
                entities.AddRange(doors.Select(d => new EntityBase { Id = d.Id, Name = d.Name, GroupId = doorGroup.Id, GroupName = doorGroup.Name }));
            }
            var ungrouped = await GetDoorsInNoDoorGroupAsync().ConfigureAwait(false);
            // Ungrouped doors leave GroupId and GroupName unset, which is how a door in no group
            // is marked.
            entities.AddRange(ungrouped.Select(d => new EntityBase { Id = d.Id, Name = d.Name }));

            // grouped.Value throws InvalidOperationException if grouped is null; true hands the
            // flat list to DoorDataGroupingService.ToGroup.
            return grouped.Value ? DoorDataGroupingService.ToGroup(entities) : entities;
        }

        /// <summary>
        /// The Net2 server database holds no access-point entities, so none is found.
        /// </summary>
        public Task<IEnumerable<IGroup>> GetAccessPointEntitiesAsync(bool? grouped)
        {
            // The method is not async, so the exception is thrown at the call rather than stored
            // in a returned task.
            throw new DataServiceDataNotFoundException();
        }

        public async Task<bool> SetDoorOpenTimeAsync(int doorAddress, int newOpenTime, bool safeLimitOverride = true)
        {
            // The range check runs only when safeLimitOverride is false; with the default true,
            // any open time is passed through.
            if (!safeLimitOverride)
            {
                const int minSafeOpenTime = 3000;               // 3 Secs
                const int maxSafeOpenTime = (30 * 60 * 1000);   // 30 Mins

                // Both bounds are inclusive: 3000 and 1800000 pass, while 2999 or 1800001 is
                // rejected.
                if (newOpenTime < minSafeOpenTime || newOpenTime > maxSafeOpenTime)
                {
                    var errors = new Dictionary<string, string[]>();
                    errors.Add("", new[] { "Invalid Open Time. Please provide a value between 3000 and 1800000 milliseconds" });
                    throw new DataServiceDataValidationException(errors);
                }
            }

            try
            {
                // doorAddress is checked as a door id through GetByIdAsync, so under a restricted
                // user the door must also be visible to that user.
                await GetByIdAsync(doorAddress).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // Any exception from the lookup, not only not found, is reported as an invalid
                // door id.
                var errors = new Dictionary<string, string[]>();
                errors.Add("", new[] { "Invalid Door Id. Please provide a valid door Id" });
                throw new DataServiceDataValidationException(errors);
            }

            // The command is sent synchronously; its bool reports success.
            bool result = DoorManager.SetDoorOpenTime(doorAddress, newOpenTime);

            // A false result is turned into a validation exception, so the method never returns
            // false.
            if (!result)
            {
                var errors = new Dictionary<string, string[]>();
                errors.Add("", new[] { "Failed to execute command" });
                throw new DataServiceDataValidationException(errors);
            }

            // Reached only on success, so the value is always true here.
            return result;
        }

        /// <summary>
        /// Each member is a distinct power of two, so a status integer can combine several, and
        /// ParseDoorStatusFlag tests them one by one.
        /// </summary>
        [Flags]
        public enum DoorStatusFlags
        {
            /// <summary>
            /// With no bits set, every DoorStatus boolean comes out false.
            /// </summary>
            NoFlagSet = 0,

            IntruderAlarm = 1,
            PSUIsOK = 2,
            TamperStatusGood = 4,
            DoorContactClosed = 8,
            AlarmTripped = 16,
            DoorOpen = 32,

        }
    }
}
